/*
 * Inverts a boolean for WPF bindings. Convert unboxes value as bool and returns its negation, and
 * any cast failure, such as null or non-bool input, becomes a generic Exception. ConvertBack
 * throws NotSupportedException, so bindings must not write back.
 */
using System;
using System.Windows.Data;

namespace QuavaTor.Services.Converters
{
    public class BoolToNotBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool b = (bool)value;
                return !b;
            }
            catch
            {
                throw new Exception("BoolToNotBool Converter error");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
