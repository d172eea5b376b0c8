namespace File_converter.SER_Classes
{
    /// <summary>
    /// Brings 16-bit little-endian samples of 11, 12, 14 or 16 significant bits to 15 bits (0 to
    /// 32767), the range the FITS export stores. For example, 4095 in Mono12 becomes 32760.
    /// </summary>
    static class FormatConverter
    {
        public static byte[] m_ConvertMono11ToMono15(byte[] buffer) { return m_Shift(buffer, 4); }
        public static byte[] m_ConvertMono12ToMono15(byte[] buffer) { return m_Shift(buffer, 3); }
        public static byte[] m_ConvertMono14ToMono15(byte[] buffer) { return m_Shift(buffer, 1); }
        public static byte[] m_ConvertMono16ToMono15(byte[] buffer) { return m_Shift(buffer, -1); }

        /// <summary>
        /// A positive shift moves each sample left, a negative one right.
        /// </summary>
        private static byte[] m_Shift(byte[] buffer, int shift)
        {
            byte[] result = new byte[buffer.Length];
            for (int i = 0; i + 1 < buffer.Length; i += 2)
            {
                int value = buffer[i] | (buffer[i + 1] << 8);
                value = shift > 0 ? value << shift : value >> -shift;
                result[i] = (byte)value;
                result[i + 1] = (byte)(value >> 8);
            }
            return result;
        }
    }
}
