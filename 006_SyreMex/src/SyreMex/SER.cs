namespace SyreMex
{
    /// <summary>
    /// SyreMex writes SER files through the file converter's SER (004_Fileconverter/src/SER.cs).
    /// </summary>
    public class SER : File_converter.SER
    {
    }
}
