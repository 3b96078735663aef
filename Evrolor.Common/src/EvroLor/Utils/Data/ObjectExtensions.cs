/*
 * Turns raw column values and text into typed values when reading, and turns null into DBNull when
 * writing. Every reader first checks IsEmpty, so null and DBNull both take the null or default
 * path. Most OrDefault methods just apply ?? to their OrNull counterpart, while ToLongOrDefault
 * and ToDateTimeOffsetOrDefault convert on their own. Conversions use the invariant culture, so
 * results do not depend on the thread's culture, and any conversion exception becomes null or the
 * default.
 */
using System;
using System.Globalization;

namespace EvroLor.Utils.Data
{
    /// <summary>
    /// Conversions of values read from a data reader (or parsed from text). DBNull and null give
    /// the default or null; a value that cannot be converted gives the default or null as well.
    /// </summary>
    public static class ObjectExtensions
    {
        private static bool IsEmpty(object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// Maps null to DBNull.Value for use as a SqlParameter value; any other value, DBNull
        /// included, passes through unchanged.
        /// </summary>
        public static object ToObjectOrDBNull(this object value)
        {
            return value ?? DBNull.Value;
        }

        public static string ToStringOrNull(this object value)
        {
            // The invariant culture keeps numbers culture-free: a double 1.5 gives "1.5" even
            // where the current culture writes "1,5".
            return IsEmpty(value) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string ToStringOrDefault(this object value, string defaultValue = "")
        {
            return ToStringOrNull(value) ?? defaultValue;
        }

        public static bool? ToBoolOrNull(this object value)
        {
            if (IsEmpty(value))
                return null;
            try
            {
                // Strings must read true or false (in any case), so the string "1" throws
                // FormatException and yields null, while numeric types give true for anything
                // non-zero.
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool ToBoolOrDefault(this object value, bool defaultValue = false)
        {
            return ToBoolOrNull(value) ?? defaultValue;
        }

        public static int? ToIntOrNull(this object value)
        {
            if (IsEmpty(value))
                return null;
            try
            {
                // Convert.ToInt32 rounds fractions to even (2.5 gives 2, 3.5 gives 4);
                // out-of-range values throw OverflowException and text such as "2.5" throws
                // FormatException, and both give null.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static int ToIntOrDefault(this object value, int defaultValue = 0)
        {
            return ToIntOrNull(value) ?? defaultValue;
        }

        public static long ToLongOrDefault(this object value, long defaultValue = 0)
        {
            if (IsEmpty(value))
                return defaultValue;
            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static ulong? ToULongOrNull(this object value)
        {
            if (IsEmpty(value))
                return null;
            try
            {
                // Negative input such as -1 overflows here, so ToULongOrNull gives null and
                // ToULongOrDefault gives its default.
                return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ulong ToULongOrDefault(this object value, ulong defaultValue = 0)
        {
            return ToULongOrNull(value) ?? defaultValue;
        }

        public static float? ToFloatOrNull(this object value)
        {
            if (IsEmpty(value))
                return null;
            try
            {
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static float ToFloatOrDefault(this object value, float defaultValue = 0)
        {
            return ToFloatOrNull(value) ?? defaultValue;
        }

        public static DateTime? ToDateTimeOrNull(this object value)
        {
            if (IsEmpty(value))
                return null;
            if (value is DateTimeOffset)
                return ((DateTimeOffset)value).DateTime;
            try
            {
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static DateTime ToDateTimeOrDefault(this object value, DateTime defaultValue = default(DateTime))
        {
            return ToDateTimeOrNull(value) ?? defaultValue;
        }

        public static DateTimeOffset ToDateTimeOffsetOrDefault(this object value, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            if (IsEmpty(value))
                return defaultValue;
            if (value is DateTimeOffset)
                return (DateTimeOffset)value;
            // An Unspecified or Local DateTime gets the machine's local offset; a Utc one gets
            // offset zero.
            if (value is DateTime)
                return new DateTimeOffset((DateTime)value);
            DateTimeOffset parsed;
            // A string without an offset is read as local time; any other type, such as a number,
            // gives the default.
            if (value is string && DateTimeOffset.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return parsed;
            return defaultValue;
        }
    }
}
