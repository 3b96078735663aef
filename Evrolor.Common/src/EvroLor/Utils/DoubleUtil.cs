using System.Globalization;

namespace EvroLor.Utils
{
    public static class DoubleUtil
    {
        /// <summary>
        /// The number with the given count of decimals in the culture of the LCID, e.g. 12.5 with
        /// LCID 1031 and 1 decimal gives "12,5".
        /// </summary>
        public static string getDoubleFormatted(decimal value, int lcid, int decimals)
        {
            return value.ToString("F" + decimals, new CultureInfo(lcid));
        }
    }
}
