/*
 * Computes CRC-32 one bit at a time, without a lookup table, and returns the 32-bit value widened
 * to ulong.
 */
namespace LordaTra
{
    public static class CRC
    {
        // Standard CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320), e.g. "123456789" gives 0xCBF43926
        public static ulong calculateCRC32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = ((crc & 1) != 0) ? ((crc >> 1) ^ 0xEDB88320) : (crc >> 1);
                }
            }
            // The upper 32 bits are always zero.
            return ~crc;
        }
    }
}
