/*
 * Turns DateTime values into text chosen by the converter parameter, reads such text back, and
 * offers a helper that places a time string on a given day. Convert keeps a placeholder of dots
 * and spaces when the parameter is unknown or the value is null, except for three parameters that
 * have their own null text. ConvertBack picks either exact day-first patterns or culture-based
 * parsing, and returns null for text it cannot parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuavaTor.Services.Converters {

  public class FormatingDateTime : IValueConverter {
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      var retValue = "  .  .    ";

      // A parameter not listed below leaves the placeholder unchanged.
      var oPara = (string)parameter;
      if (value != null) {
        DateTime date = (DateTime)value;
        switch (oPara) {
          case ("DateAndMonthIsSet"):
            // The month name comes from the binding culture, so this text differs between
            // languages.
            retValue = string.Format(culture, "{0:MMM dd}", date);
            break;

          case ("FullDateIsSet"):
            retValue = string.Format(culture, "{0:dd.MM.yyyy}", date);
            break;

          case ("Time24"):
            retValue = string.Format(culture, "{0:HH:mm}", date);
            break;

          case ("ToLongDateString"):
            retValue = $"{date.ToLongDateString()}";
            break;

          case ("DateAndMonthIsEmpty"):
            retValue = "  .  .    ";
            break;

          case ("FullDateTime"):
            retValue = string.Format(culture, "{0:dd.MM.yyyy HH:mm:ss}", date); 
            break;

          case ("ToShortDateString"):
            retValue = date.ToShortDateString();
            break;

          case ("ToShortDateString2"):
            retValue = date.ToShortDateString();
            break;

          case ("g_ToString"):
            retValue = date.ToString("g");
            break;

          case ("MonthYear"):
            retValue = date.ToString("MMMM, yyyy");
            break;
        }
      } else{
        // Only these parameters replace the placeholder when there is no date.
        switch (oPara) {
          case ("Time24"):
            retValue = "";
            break;
          case ("MonthYear"):
            retValue = "-";
            break;
          case ("ToShortDateString2"):
            retValue = "-";
            break;
        }
      }
      return retValue;
    }

    public Object ConvertBack(Object value, Type targetTypes, Object parameter, CultureInfo culture) {
      var dateString = (string)value;
      IFormatProvider parseCulture = CultureInfo.CurrentCulture;
      string[] dayFirstFormats = null;
      switch (((string)parameter)) {
        case ("DateAndMonthIsSet"):
          // The text carries no year, so the current year is added before parsing with the binding
          // culture.
          dateString = dateString + " " + DateTime.Now.Year;
          parseCulture = culture;
          break;

        case ("FullDateIsSet"):
          // "dd.MM.yyyy" text is day first in every culture, so it is read with that pattern.
          dayFirstFormats = new[] { "d.M.yyyy", "d.M.yy" };
          break;

        case ("Time24"):
          break;

        case ("ToLongDateString"):
          break;

        case ("DateAndMonthIsEmpty"):
          break;

        case ("FullDateTime"):
          dayFirstFormats = new[] { "d.M.yyyy H:m:s", "d.M.yyyy H:m", "d.M.yyyy" };
          break;
      }
      DateTime date;
      // Exact patterns use the binding culture and allow extra whitespace; the other cases parse
      // with the current culture, where a time-only string such as Time24 text gets today's date.
      if (dayFirstFormats != null
          ? !DateTime.TryParseExact(dateString, dayFirstFormats, culture, DateTimeStyles.AllowWhiteSpaces, out date)
          : !DateTime.TryParse(dateString, parseCulture, DateTimeStyles.None, out date)) {
        return null;
      }

      return date;
    }

    public static DateTime? ConvertTimeStringToDateTime(string timeString, DateTime datum) {
      DateTime? retValue = null;

      // Blank or whitespace-only text means no time and yields null; text that is not a time span
      // throws.
      if (!timeString.Trim().Equals(string.Empty)) {
        TimeSpan time;
        if (!TimeSpan.TryParse(timeString, out time)) {
          throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("");
        }

        // Seconds and smaller parts are dropped, so "7:45:30" on a given day becomes 07:45:00 of
        // that day.
        retValue = new DateTime(datum.Year, datum.Month, datum.Day, time.Hours, time.Minutes, 0, 0);
      }

      return retValue;
    }
  }
}
