namespace EvroLor.Utils
{
    /// <summary>
    /// Reads numbers from setting texts (written with ToString in the current culture); a blank
    /// text or one that is no number gives null.
    /// </summary>
    public static class StringExtensions
    {
        public static double? ToNullableDouble(this string value)
        {
            double result;
            return double.TryParse(value, out result) ? result : (double?)null;
        }

        public static int? ToNullableInt(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : (int?)null;
        }
    }
}
