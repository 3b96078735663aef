/*
 * Builds a resource key from two parts and a fallback text, looks it up through SuiteI18N.Res, and
 * returns the fallback when nothing is found.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.Services.Converters { 
  public class GetStringFromResources : IMultiValueConverter {
    public Object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture) {
      string retVal;

      var paraPart1 = value[0].ToString();
      var controlName = value[1].ToString();
      // A null third value makes "False" both the key suffix and the returned text.
      var fallback = "False";
      if (value[2] != null) {
        fallback = value[2].ToString();
      }

      var paraFallback = string.Empty;
      string[] splitChar = { " ", "\t", "\r" };
      // Spaces, tabs and carriage returns are removed for the key, so "Lbl", "Save" and "Save
      // file" give "LblSaveSavefile"; the returned fallback keeps its spaces.
      var words = fallback.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
      foreach (var word in words) {
        paraFallback += word;
      }

      retVal = SuiteI18N.Res($"{paraPart1}{controlName}{paraFallback}", null);

      if (retVal == null)
        retVal = fallback;

      return retVal;
    }

    Object[] IMultiValueConverter.ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
