/*
 * Converts an int to uppercase hex without a 0x prefix, and back; negative values use two's
 * complement, e.g. -1 ↔ FFFFFFFF.
 */
using System.Globalization;

namespace Installer.Helpers
{
    public class HexDecimalConverter
    {
        public static string DecimalToHex(int dec)
        {
            return dec.ToString("X");
        }
        public static int HexToDecimal(string hex)
        {
            return int.Parse(hex, NumberStyles.HexNumber);
        }
    }
}
