/*
 * Turns DateTimeOffset values into text picked by the converter parameter, one way only. A null
 * value gives the dotted placeholder unless the parameter asks for an infinity sign, an empty
 * string or a dash instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuavaTor.Services.Converters {

  public class FormatingDateTimeOffset : IValueConverter {
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      var retValue = "  .  .    ";

      if (value != null) {
        var date = (DateTimeOffset)value;
        // Apart from g_ToString, these formats print the clock time as stored at the value's own
        // offset.
        switch (((string)parameter)) {
          case ("DateAndMonthIsSet"):
            retValue = string.Format(culture, "{0:MMM dd}", date);
            break;

          case ("FullDateIsSet"):
            retValue = string.Format(culture, "{0:dd.MM.yyyy}", date);
            break;

          case ("DateAndMonthIsEmpty"):
            retValue = "  .  .    ";
            break;

            case ("FullDateWithInfinity"):
            retValue = string.Format(culture, "{0:dd.MM.yyyy}", date);
            break;
            case ("FullDateOrEmpty"):
            retValue = string.Format(culture, "{0:dd.MM.yyyy}", date);
            break;

          case ("g_ToString"):
            // The value is shifted to the machine's local time before the general short date and
            // time format is applied.
            retValue = date.LocalDateTime.ToString("g");
            break;

          case ("MonthYear"):
            retValue = date.ToString("MMMM, yyyy");
            break;
        }
      } else {
        switch (((string)parameter)) {
          case ("FullDateWithInfinity"):
            retValue = $"∞";
            break;
          case ("FullDateOrEmpty"):
            retValue = $"";
            break;
          case ("MonthYear"):
            retValue = $"-";
            break;
        }
      }
      return retValue;
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
