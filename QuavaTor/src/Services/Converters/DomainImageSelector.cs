/*
 * One-way WPF converter that turns an ImageNames value into a bitmap loaded from the relative
 * /Images/ folder, using the text that Description() returns for that value as the file name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using EvroLor.Utils;
using QuavaTor.Core;

namespace QuavaTor.Services.Converters {

  public class DomainImageSelector : IValueConverter {
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      return new BitmapImage(new Uri("/Images/" + ((ImageNames)value).Description(), UriKind.Relative));
    }

    Object IValueConverter.ConvertBack(Object value, Type targetTypes, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
