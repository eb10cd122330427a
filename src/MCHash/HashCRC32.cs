/*
 * Computes the standard reflected CRC-32 of a string's ASCII bytes. GetCRC32Str rebuilds the
 * shared lookup table on every call, so nothing has to be set up first.
 */
using System.Text;

namespace MCHash
{
    class HashCRC32
    {
        /// <summary>
        /// Holds 256 entries, one for each byte value, and each entry is a 32-bit value stored in a
        /// ulong.
        /// </summary>
        protected static ulong[] Crc32Table;

        public static void GetCRC32Table()
        {
            Crc32Table = new ulong[256];
            ulong ultemp;
            for (int i = 0; i < 256; i++)
            {
                ultemp = (ulong)i;
                for (int j = 8; j > 0; j--)
                {
                    if ((ultemp & 1) == 1)
                        ultemp = (ultemp >> 1) ^ 0xEDB88320;
                    else
                        ultemp >>= 1;
                }
                Crc32Table[i] = ultemp;
            }
        }

        public static ulong GetCRC32Str(string sInputString)
        {
            GetCRC32Table();

            byte[] buffer = Encoding.ASCII.GetBytes(sInputString);
            ulong dwCrc32 = 0xFFFFFFFF;

            int len = buffer.Length;
            for (int i = 0; i < len; i++)
            {
                // Each byte is XORed with the low 8 bits of the running value to index the table.
                // For example, "123456789" ends at 0xCBF43926.
                dwCrc32 = ((dwCrc32) >> 8) ^ Crc32Table[(buffer[i]) ^ ((dwCrc32) & 0x000000FF)];
            }
            return (dwCrc32 ^ 0xFFFFFFFF);
        }
    }
}
