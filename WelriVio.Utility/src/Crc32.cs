/*
 * Computes a 32-bit cyclic redundancy checksum. The constructor fills a 256-entry lookup table
 * once, and each checksum then folds in one input byte per table lookup, so every public method
 * relies on that table.
 */
#region Using directives

using System;
using System.Text;

#endregion

namespace WelriVio.Utility
{
    // CRC32: Poly = 0xEDB88320
    internal class Crc32
    {
        private readonly uint[] _table;

        /// <summary>
        /// Constructor
        /// </summary>
        public Crc32()
        {
            uint poly = 0xedb88320u;
            _table = new uint[256];

            // Each entry is the remainder of one byte value after eight right shifts, applying the
            // polynomial whenever the bit shifted out is 1.
            for (uint i = 0; i < _table.Length; ++i)
            {
                uint temp = i;
                for (int j = 8; j > 0; --j)
                {
                    if ((temp & 1) == 1)
                    {
                        temp = (temp >> 1) ^ poly;
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                _table[i] = temp;
            }
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            // Because the register starts at all ones and is inverted at the end, an empty array
            // yields ~0xFFFFFFFF, which is 0.
            uint crc = 0xffffffff;
            foreach (byte b in bytes)
            {
                byte index = (byte)(((crc) & 0xff) ^ b);
                crc = (uint)((crc >> 8) ^ _table[index]);
            }
            return ~crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
  
        public string HexString(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            uint hash = ComputeChecksum(bytes);
            // "X" adds no leading zeros, so a checksum of 0x0000ABCD becomes "ABCD".
            return hash.ToString("X");
        }
    }
}
