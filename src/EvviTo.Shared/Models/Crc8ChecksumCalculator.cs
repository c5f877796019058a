namespace EvviTo.Shared
{
    /// <summary>
    /// Table-driven CRC-8 with polynomial 0xD5, starting value 0, no final XOR and no bit
    /// reflection.
    /// </summary>
    public class Crc8ChecksumCalculator : IChecksumCalculator
    {

        // 11010101
        private const byte crc8Poly = 0xD5;
        private byte[] table = new byte[256];

        public Crc8ChecksumCalculator()
        {
            // Each table[n] is the CRC of the single byte n. The build works in an int and casts
            // to byte at the end, so bits shifted above bit 7 are dropped and never affect the
            // result.
            GenerateTable();
        }

        /// <summary>
        /// Calculates the CRC.
        /// </summary>
        /// <returns>The CR.</returns>
        /// <param name="input">Input.</param>
        public byte CalculateChecksum(byte[] input)
        {
            // An empty input returns 0.
            byte result = 0x00;
            foreach (byte bite in input)
            {
                // One table lookup per input byte. For a single byte n this gives table[n].
                result = table[result ^ bite];
            }

            return result;
        }

        /// <summary>
        /// Generates the CRC table. We generate it once and store the array instead
        /// of generating the Table dynamically when calculating the CRC value of 
        /// a byte array. 
        /// </summary>
        private void GenerateTable()
        {
            // for each possible value of n

            for (int n = 0; n < 256; n++)
            {
                // store value of n in tableByte
                int tableByte = n;

                // loops from 0 - 7 until byte is completely shifted
                for (int j = 0; j < 8; j++)
                {

                    // Here we check if the first bit of our byte is set. To
                    // acces the first byte we use an Bitmask 10000000 = 128.
                    // This works regardless of which endianness the system is using.

                    if ((tableByte & 0x80) != 0)
                    {
                        // tableByte shifted to the left by one place, then XOR
                        // with divisor if the first bit is set. This is the
                        // key algorithm at work.
                        tableByte = (tableByte << 1) ^ crc8Poly;
                    }
                    else
                    {
                        // the first bit is not set, so we just shift to the left
                        // by one place
                        tableByte <<= 1;
                    }
                }
                // store the newly calculated CRC byte in position n of the table array
                table[n] = (byte)tableByte;
            }
        }
    }
}
