using System;

namespace LordaTra
{
    // The 6 hex digits that start every message and give its total length (counting themselves)
    public static class MessageLength
    {
        // Length as 6 upper-case hex digits, e.g. 7 gives "000007"
        public static string ToHex(this int length)
        {
            return length.ToString("X6");
        }

        public static string ToHex(this long length)
        {
            return length.ToString("X6");
        }

        // Hex digits back to a number, e.g. "00003F" gives 63 and "A" gives 10
        public static long FromHex(this string hex)
        {
            return Convert.ToInt64(hex, 16);
        }
    }
}
