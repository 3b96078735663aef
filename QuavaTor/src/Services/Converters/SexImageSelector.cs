/*
 * Picks a person icon for a WPF multi-binding from three bound values: a gender at index 0, a
 * status at index 1 and an alias flag at index 2. The alias flag is checked first, then male, then
 * female, and anything else gets the unknown-gender icons. Each image is a relative URI under
 * /Images/ built from an ImageNames value's Description text. Converting back always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Core;

namespace QuavaTor.Services.Converters {

  public class SexImageSelector : IMultiValueConverter {
    /// <summary>
    /// The array needs at least three entries. Index 0 must hold a boxed Gender, because null or
    /// another type throws on the unboxing cast, while indexes 1 and 2 may be null.
    /// </summary>
    public Object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture) {
      // value[0] is read as three different Gender enums. A Male or Female match in any of them
      // decides the icon.
      var oParaSex1 = (Gender)value[0];
      var oParaSex2 = (Gender)value[0];
      var oParaSex3 = (Gender)value[0];
      // A null status counts as active; only false selects the passive icons.
      var oStatus = (bool?)value[1];

      BitmapImage imgSource;

      // The alias flag takes precedence over both gender and status.
      var isFromAlias = (bool?)value[2];
      // Only an explicit true selects the alias icon; null or false falls through to the gender
      // checks.
      if (isFromAlias == true) {
        imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageUserAlias.Description(), UriKind.Relative));
      } else if (oParaSex1 == Gender.MALE || oParaSex2 == Gender.MALE || oParaSex3 == Gender.MALE) {
        if (oStatus == false) {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageMalePassive.Description(), UriKind.Relative));
        } else {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageMaleActive.Description(), UriKind.Relative));
        }
      } else if (oParaSex1 == Gender.FEMALE || oParaSex2 == Gender.FEMALE || oParaSex3 == Gender.FEMALE) {
        if (oStatus == false) {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageFemalePassive.Description(), UriKind.Relative));
        } else {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageFemaleActive.Description(), UriKind.Relative));
        }
      } else {
        if (oStatus == false) {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageGenderUnknownPassive.Description(), UriKind.Relative));
        } else {
          imgSource = new BitmapImage(new Uri("/Images/" + ImageNames.SexAndStatusImageGenderUnknownActive.Description(), UriKind.Relative));
        }
      }
      return imgSource;
    }

    /// <summary>
    /// This is an explicit interface implementation that always throws, so writing a value back
    /// through this converter fails.
    /// </summary>
    Object[] IMultiValueConverter.ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
