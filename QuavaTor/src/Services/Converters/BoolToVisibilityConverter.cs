/*
 * Maps a bool to Visibility for bindings; null or any non-bool value gives Collapsed, and back
 * only Visibility.Visible gives true (anything else gives false).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuavaTor.Services.Converters
{
    /// <summary>
    /// true gives Visible, anything else Collapsed; back: Visible gives true.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
