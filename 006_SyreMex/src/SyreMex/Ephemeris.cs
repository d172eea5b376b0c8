namespace SyreMex
{
    /// <summary>The solar-system object chosen in the ephemeris tab (index in its object list).</summary>
    public class Ephemeris
    {
        public int ObjectIndex;

        public Ephemeris(int ObjectIndex)
        {
            this.ObjectIndex = ObjectIndex;
        }
    }
}
