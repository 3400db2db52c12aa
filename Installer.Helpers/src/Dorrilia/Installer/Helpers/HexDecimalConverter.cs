/*
 * Converts between int values and uppercase hexadecimal strings that carry no prefix.
 */
using System;

namespace Dorrilia.Installer.Helpers
{
    public class HexDecimalConverter
    {
        public static string DecimalToHex(int dec)
        {
            // Negative values give their two's-complement form, so -1 becomes "FFFFFFFF".
            return dec.ToString("X");
        }

        public static int HexToDecimal(string hex)
        {
            // HexNumber does not accept a "0x" prefix, so strings like those built in ReturnError
            // must have it removed first; "FFFFFFFF" parses back to -1.
            return Int32.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }
    }
}
