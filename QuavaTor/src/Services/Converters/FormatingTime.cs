/*
 * Converts between hours as a number and "h:mm" text, both ways. Example: 7.5 gives "7:30", and
 * "-1:15" gives -1.25 back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuavaTor.Services.Converters
{
    /// <summary>
    /// Hours (a number, e.g. 7.5) shown as hours and minutes ("7:30"); null gives "0:00".
    /// </summary>
    public class FormatingTime : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is converted with the invariant culture, so a string value must use "." as
            // its decimal point.
            double hours = value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // Minutes are rounded over the absolute value: 0.999 hours is 59.94 minutes, which
            // rounds to 60 and shows "1:00". The sign is put back in front, so -1.25 gives 75
            // minutes and "-1:15".
            int minutes = (int)Math.Round(Math.Abs(hours) * 60);
            return string.Format("{0}{1}:{2:00}", hours < 0 ? "-" : "", minutes / 60, minutes % 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string ?? string.Empty).Trim();
            bool negative = text.StartsWith("-");
            string[] parts = text.TrimStart('-').Split(':');
            // Empty text gives 0, and ":30" gives 0.5; text that isn't a number makes double.Parse
            // throw a FormatException.
            double hours = parts.Length > 0 && parts[0].Length > 0 ? double.Parse(parts[0], CultureInfo.InvariantCulture) : 0;
            double minutes = parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            double result = hours + minutes / 60;
            return negative ? -result : result;
        }
    }
}
