/*
 * Joins the first two bound values with an ampersand, so "a" and "b" give "a&b".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuavaTor.Services.Converters { 
  public class StringAddition : IMultiValueConverter {
    public Object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture) {
      String retVal = String.Empty;
      // At least two non-null values are needed; any further values are ignored.
      for (var i = 0; i < 2; i++)
      {
        retVal += value[i].ToString()+"&";
      }
      // Removes the trailing ampersand left by the loop.
      retVal = retVal.Substring(0,retVal.Length-1);
      return retVal;
    }

    Object[] IMultiValueConverter.ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
