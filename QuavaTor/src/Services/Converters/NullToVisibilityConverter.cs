/*
 * One-way converter that shows an element when the bound value is null and collapses it, freeing
 * its layout space, for any other value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuavaTor.Services.Converters {
  public class NullToVisibilityConverter : IValueConverter {
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      return (value == null) ? Visibility.Visible : Visibility.Collapsed;
    }
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
