/*
 * Loads colour themes into the WPF application's resource dictionary and fills the per-theme
 * colour table that sits behind Facade.Instance. LoadThemeSQLTabele compares the stored row count
 * with the number of ThemeKeyEnum members times one fewer than the number of ThemesEnum members.
 * If the counts differ, the table is empty or a refresh is requested, it clears the table and
 * writes the Green, Pink, Orange and Blue colours from their static theme classes. GetTheme reads
 * each key's colour for one theme back through the Facade, stores it in App.Current.Resources
 * under the key's name, and lets a user setting override FlexGridPanelsColor. It switches to
 * SetDefaultTheme for Default or when any colour string comes back blank.
 */
using QuavaTor.Businnes;
using System;
using System.Windows;
using System.Windows.Media;

namespace QuavaTor.Themes
{
    public static class ThemeManager
    {
        /// <summary>
        /// Applies one theme by writing one Color resource per ThemeKeyEnum member, in the order
        /// Enum.GetValues returns them (ascending underlying value). For any theme other than
        /// Default, the colours come only from Facade lookups keyed by the theme's int value and
        /// the member's name.
        /// </summary>
        public static void GetTheme(ThemesEnum theme)
        {
            // Default never goes to the Facade, which matches LoadThemeSQLTabele never storing
            // rows for it.
            if (theme == ThemesEnum.Default)
            {
                SetDefaultTheme();
                return;
            }

            // A single blank colour is enough to treat the whole theme as absent, so a partly
            // stored theme is never shown mixed with defaults.
            bool themeExists = true;
            // If the loop breaks, the keys already processed stay in Resources with this theme's
            // colours until SetDefaultTheme overwrites them below.
            foreach (ThemeKeyEnum themeKey in Enum.GetValues(typeof(ThemeKeyEnum)))
            {
                // The lookup key is the enum member's ToString(), the same string
                // LoadThemeSQLTabele stores. Renaming a member leaves the row count unchanged, so
                // only a call with refres set rewrites the rows under the new name.
                string colorStr = Businnes.Facade.Instance.GetThemeColor((int)theme, themeKey.ToString());
                // Null, empty and whitespace-only strings all count as missing and end the loop.
                if (string.IsNullOrWhiteSpace(colorStr))
                {
                    themeExists = false;
                    break;
                }

                // ConvertFromString returns object, so the cast to Color is needed. A string it
                // cannot parse throws out of GetTheme instead of being treated as missing. The
                // indexer adds the key or replaces the resource already stored under it.
                App.Current.Resources[themeKey.ToString()] = (Color)ColorConverter.ConvertFromString(colorStr);

                // This string comparison is true only for the FlexGridPanelsColor member. The
                // stored colour was already written above, so it stays in place whenever the
                // override below does not apply.
                if (themeKey.ToString().Equals(ThemeKeyEnum.FlexGridPanelsColor.ToString()))
                {
                    int val;
                    // The setting name is built from the theme's name, for example
                    // "ColorFlexGridPanels_Green". A missing or non-numeric setting makes TryParse
                    // return false and keeps the table colour.
                    if (int.TryParse(Businnes.Facade.Instance.GetUserSettings(@"ColorFlexGridPanels_" + theme.ToString()), out val))
                    {
                        Color vl;
                        // The int is read as packed ARGB with alpha in the highest byte. For
                        // example, -16744448 is 0xFF008000 and unpacks to A 255, R 0, G 128, B 0,
                        // so any opaque colour is stored as a negative number.
                        System.Drawing.Color col = System.Drawing.Color.FromArgb(val);
                        // System.Drawing.Color and System.Windows.Media.Color are different types,
                        // so the four channels are copied into the WPF Color that the resources
                        // hold.
                        vl = Color.FromArgb(col.A, col.R, col.G, col.B);
                        // This replaces the value written for this key a few lines above, so the
                        // user's choice wins over the table colour for this theme only.
                        App.Current.Resources[themeKey.ToString()] = vl;
                    }
                }
            }

            // Reached when a colour was blank. Every key that SetDefaultTheme lists is then
            // overwritten with its default.
            if (!themeExists)
            {
                SetDefaultTheme();
            }
        }

        /// <summary>
        /// Writes the built-in DefaultTheme colour strings straight into App.Current.Resources
        /// without reading the Facade table. The keys are listed by hand, so a member added to
        /// ThemeKeyEnum must also be added here. Otherwise that key keeps whatever colour it held
        /// before a fallback.
        /// </summary>
        public static void SetDefaultTheme()
        {
            // Each line parses a colour string from DefaultTheme, casts the result to a WPF Color
            // and stores it under the enum member's name, replacing any earlier theme's value.
            App.Current.Resources[ThemeKeyEnum.AllPanelsTop.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.AllPanelsTop);
            App.Current.Resources[ThemeKeyEnum.AllPanelsBottom.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.AllPanelsBottom);
            App.Current.Resources[ThemeKeyEnum.BottomPanelsForButton.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.BottomPanelsForButton);
            App.Current.Resources[ThemeKeyEnum.BottomStatusBarBackgraund.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.BottomStatusBarBackgraund);
            App.Current.Resources[ThemeKeyEnum.GroupBoxBorderBrush.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.GroupBoxBorderBrush);
            App.Current.Resources[ThemeKeyEnum.FlexGridTopHeadre_TopLine.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridTopHeadre_TopLine);
            App.Current.Resources[ThemeKeyEnum.FlexGridTopHeadre_BottomLine.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridTopHeadre_BottomLine);
            App.Current.Resources[ThemeKeyEnum.FlexGridTopHeadre_DaysLine.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridTopHeadre_DaysLine);
            App.Current.Resources[ThemeKeyEnum.FlexGridTopHeadre_HeuteTagColor.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridTopHeadre_HeuteTagColor);
            App.Current.Resources[ThemeKeyEnum.FlexGridUnsichtbarMitarbeiterForeground.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridUnsichtbarMitarbeiterForeground);
            App.Current.Resources[ThemeKeyEnum.FlexGridBackground.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridBackground);
            // GetTheme's user override never touches this default value. A default theme always
            // uses the DefaultTheme panel colour, whatever is saved under a ColorFlexGridPanels_
            // setting.
            App.Current.Resources[ThemeKeyEnum.FlexGridPanelsColor.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.FlexGridPanelsColor);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundColor1.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundColor1);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundColor2.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundColor2);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundColor3.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundColor3);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundColor4.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundColor4);
            App.Current.Resources[ThemeKeyEnum.ButtonForeground.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonForeground);
            App.Current.Resources[ThemeKeyEnum.ButtonBorderBrush1.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBorderBrush1);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundIsMouseOverTrue.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundIsMouseOverTrue);
            App.Current.Resources[ThemeKeyEnum.ButtonForegroundIsMouseOverTrue.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonForegroundIsMouseOverTrue);
            App.Current.Resources[ThemeKeyEnum.ButtonBorderBrushIsMouseOverTrue.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBorderBrushIsMouseOverTrue);
            App.Current.Resources[ThemeKeyEnum.ButtonBackgroundIsEnabledFalse.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBackgroundIsEnabledFalse);
            App.Current.Resources[ThemeKeyEnum.ButtonForegroundIsEnabledFalse.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonForegroundIsEnabledFalse);
            App.Current.Resources[ThemeKeyEnum.ButtonBorderBrushIsEnabledFalse.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBorderBrushIsEnabledFalse);
            App.Current.Resources[ThemeKeyEnum.ButtonBorderBrushIsIsPressedTrue.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.ButtonBorderBrushIsIsPressedTrue);
            // This is the last key written. Keys of ThemeKeyEnum that are not listed here are not
            // reset.
            App.Current.Resources[ThemeKeyEnum.RibbonBaseBackgroundColor.ToString()] = (Color)ColorConverter.ConvertFromString(DefaultTheme.RibbonBaseBackgroundColor);
        }

        /// <summary>
        /// Seeds the Facade colour table with one row per theme and key for the four stored themes.
        /// It runs only when the row count looks wrong or refres is true, so repeated calls with a
        /// complete table do nothing.
        /// </summary>
        public static void LoadThemeSQLTabele(bool refres = false)
        {
            // The expected row count leaves out one ThemesEnum member, which fits Default never
            // being stored here. For example, 26 keys and 5 themes would give 26 × (5 − 1) = 104
            // rows. Every ThemesEnum member other than Default needs its own block below for the
            // count to match.
            int countkaysFromEnumThemeKeyEnum = Enum.GetNames(typeof(ThemeKeyEnum)).Length * (Enum.GetNames(typeof(ThemesEnum)).Length - 1);
            // The current row count as reported by the Facade, compared only as a total. The check
            // does not notice a row with the wrong colour or a stale key name.
            int c = Facade.Instance.NummberOfRecords();
            // A count too low (for example after a write failed part-way) or too high both cause a
            // full rewrite, and refres forces one even when the count matches.
            if (c != countkaysFromEnumThemeKeyEnum || c == 0 || refres)
            {
                // ClearAll runs only when rows exist, so the rewrite below always starts from an
                // empty table and cannot leave duplicates of old rows.
                if (c > 0)
                {
                    Facade.Instance.ClearAll();
                }
                #region Green
                // One variable is reused for all four blocks. Each SetThemeColor call below stores
                // the theme as its int value, which is the same form GetTheme passes to
                // GetThemeColor.
                ThemesEnum tekusaTema;
                tekusaTema = ThemesEnum.Green;
                // Each call stores one row made of the theme's int value, the key's name and the
                // colour string from the theme class. The strings are not parsed here, so a bad
                // colour only shows up when GetTheme converts it.
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsTop.ToString(), GreenTheme.AllPanelsTop);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsBottom.ToString(), GreenTheme.AllPanelsBottom);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomPanelsForButton.ToString(), GreenTheme.BottomPanelsForButton);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomStatusBarBackgraund.ToString(), GreenTheme.BottomStatusBarBackgraund);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.GroupBoxBorderBrush.ToString(), GreenTheme.GroupBoxBorderBrush);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_TopLine.ToString(), GreenTheme.FlexGridTopHeadre_TopLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_BottomLine.ToString(), GreenTheme.FlexGridTopHeadre_BottomLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_DaysLine.ToString(), GreenTheme.FlexGridTopHeadre_DaysLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_HeuteTagColor.ToString(), GreenTheme.FlexGridTopHeadre_HeuteTagColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridUnsichtbarMitarbeiterForeground.ToString(), GreenTheme.FlexGridUnsichtbarMitarbeiterForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridBackground.ToString(), GreenTheme.FlexGridBackground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridPanelsColor.ToString(), GreenTheme.FlexGridPanelsColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor1.ToString(), GreenTheme.ButtonBackgroundColor1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor2.ToString(), GreenTheme.ButtonBackgroundColor2);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor3.ToString(), GreenTheme.ButtonBackgroundColor3);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor4.ToString(), GreenTheme.ButtonBackgroundColor4);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForeground.ToString(), GreenTheme.ButtonForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrush1.ToString(), GreenTheme.ButtonBorderBrush1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsMouseOverTrue.ToString(), GreenTheme.ButtonBackgroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsMouseOverTrue.ToString(), GreenTheme.ButtonForegroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsMouseOverTrue.ToString(), GreenTheme.ButtonBorderBrushIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsEnabledFalse.ToString(), GreenTheme.ButtonBackgroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsEnabledFalse.ToString(), GreenTheme.ButtonForegroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsEnabledFalse.ToString(), GreenTheme.ButtonBorderBrushIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsIsPressedTrue.ToString(), GreenTheme.ButtonBorderBrushIsIsPressedTrue);
                // This ends the Green rows. Each block must write every ThemeKeyEnum member, or
                // GetTheme finds a blank colour for that theme and falls back to the default.
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.RibbonBaseBackgroundColor.ToString(), GreenTheme.RibbonBaseBackgroundColor);
                #endregion
                #region Pink
                // The Pink rows use the same key list, in the same order, with colours from
                // PinkTheme.
                tekusaTema = ThemesEnum.Pink;
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsTop.ToString(), PinkTheme.AllPanelsTop);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsBottom.ToString(), PinkTheme.AllPanelsBottom);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomPanelsForButton.ToString(), PinkTheme.BottomPanelsForButton);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomStatusBarBackgraund.ToString(), PinkTheme.BottomStatusBarBackgraund);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.GroupBoxBorderBrush.ToString(), PinkTheme.GroupBoxBorderBrush);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_TopLine.ToString(), PinkTheme.FlexGridTopHeadre_TopLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_BottomLine.ToString(), PinkTheme.FlexGridTopHeadre_BottomLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_DaysLine.ToString(), PinkTheme.FlexGridTopHeadre_DaysLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_HeuteTagColor.ToString(), PinkTheme.FlexGridTopHeadre_HeuteTagColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridUnsichtbarMitarbeiterForeground.ToString(), PinkTheme.FlexGridUnsichtbarMitarbeiterForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridBackground.ToString(), PinkTheme.FlexGridBackground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridPanelsColor.ToString(), PinkTheme.FlexGridPanelsColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor1.ToString(), PinkTheme.ButtonBackgroundColor1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor2.ToString(), PinkTheme.ButtonBackgroundColor2);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor3.ToString(), PinkTheme.ButtonBackgroundColor3);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor4.ToString(), PinkTheme.ButtonBackgroundColor4);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForeground.ToString(), PinkTheme.ButtonForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrush1.ToString(), PinkTheme.ButtonBorderBrush1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsMouseOverTrue.ToString(), PinkTheme.ButtonBackgroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsMouseOverTrue.ToString(), PinkTheme.ButtonForegroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsMouseOverTrue.ToString(), PinkTheme.ButtonBorderBrushIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsEnabledFalse.ToString(), PinkTheme.ButtonBackgroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsEnabledFalse.ToString(), PinkTheme.ButtonForegroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsEnabledFalse.ToString(), PinkTheme.ButtonBorderBrushIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsIsPressedTrue.ToString(), PinkTheme.ButtonBorderBrushIsIsPressedTrue);
                // This ends the Pink rows, with the same number of keys as the Green block so that
                // the total row count works out.
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.RibbonBaseBackgroundColor.ToString(), PinkTheme.RibbonBaseBackgroundColor);
                #endregion
                #region Orange
                // The Orange rows use the same key list with colours from OrangeTheme.
                tekusaTema = ThemesEnum.Orange;
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsTop.ToString(), OrangeTheme.AllPanelsTop);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsBottom.ToString(), OrangeTheme.AllPanelsBottom);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomPanelsForButton.ToString(), OrangeTheme.BottomPanelsForButton);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomStatusBarBackgraund.ToString(), OrangeTheme.BottomStatusBarBackgraund);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.GroupBoxBorderBrush.ToString(), OrangeTheme.GroupBoxBorderBrush);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_TopLine.ToString(), OrangeTheme.FlexGridTopHeadre_TopLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_BottomLine.ToString(), OrangeTheme.FlexGridTopHeadre_BottomLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_DaysLine.ToString(), OrangeTheme.FlexGridTopHeadre_DaysLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_HeuteTagColor.ToString(), OrangeTheme.FlexGridTopHeadre_HeuteTagColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridUnsichtbarMitarbeiterForeground.ToString(), OrangeTheme.FlexGridUnsichtbarMitarbeiterForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridBackground.ToString(), OrangeTheme.FlexGridBackground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridPanelsColor.ToString(), OrangeTheme.FlexGridPanelsColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor1.ToString(), OrangeTheme.ButtonBackgroundColor1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor2.ToString(), OrangeTheme.ButtonBackgroundColor2);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor3.ToString(), OrangeTheme.ButtonBackgroundColor3);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor4.ToString(), OrangeTheme.ButtonBackgroundColor4);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForeground.ToString(), OrangeTheme.ButtonForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrush1.ToString(), OrangeTheme.ButtonBorderBrush1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsMouseOverTrue.ToString(), OrangeTheme.ButtonBackgroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsMouseOverTrue.ToString(), OrangeTheme.ButtonForegroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsMouseOverTrue.ToString(), OrangeTheme.ButtonBorderBrushIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsEnabledFalse.ToString(), OrangeTheme.ButtonBackgroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsEnabledFalse.ToString(), OrangeTheme.ButtonForegroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsEnabledFalse.ToString(), OrangeTheme.ButtonBorderBrushIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsIsPressedTrue.ToString(), OrangeTheme.ButtonBorderBrushIsIsPressedTrue);
                // This ends the Orange rows. Any key added to ThemeKeyEnum needs a line in this
                // block and in each of the other three blocks.
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.RibbonBaseBackgroundColor.ToString(), OrangeTheme.RibbonBaseBackgroundColor);
                #endregion
                #region Blue
                // The Blue block is the last one written. If a write before it stops the method,
                // the table is left short, and the count check rewrites it on the next call.
                tekusaTema = ThemesEnum.Blue;
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsTop.ToString(), BlueTheme.AllPanelsTop);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.AllPanelsBottom.ToString(), BlueTheme.AllPanelsBottom);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomPanelsForButton.ToString(), BlueTheme.BottomPanelsForButton);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.BottomStatusBarBackgraund.ToString(), BlueTheme.BottomStatusBarBackgraund);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.GroupBoxBorderBrush.ToString(), BlueTheme.GroupBoxBorderBrush);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_TopLine.ToString(), BlueTheme.FlexGridTopHeadre_TopLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_BottomLine.ToString(), BlueTheme.FlexGridTopHeadre_BottomLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_DaysLine.ToString(), BlueTheme.FlexGridTopHeadre_DaysLine);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridTopHeadre_HeuteTagColor.ToString(), BlueTheme.FlexGridTopHeadre_HeuteTagColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridUnsichtbarMitarbeiterForeground.ToString(), BlueTheme.FlexGridUnsichtbarMitarbeiterForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridBackground.ToString(), BlueTheme.FlexGridBackground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.FlexGridPanelsColor.ToString(), BlueTheme.FlexGridPanelsColor);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor1.ToString(), BlueTheme.ButtonBackgroundColor1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor2.ToString(), BlueTheme.ButtonBackgroundColor2);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor3.ToString(), BlueTheme.ButtonBackgroundColor3);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundColor4.ToString(), BlueTheme.ButtonBackgroundColor4);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForeground.ToString(), BlueTheme.ButtonForeground);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrush1.ToString(), BlueTheme.ButtonBorderBrush1);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsMouseOverTrue.ToString(), BlueTheme.ButtonBackgroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsMouseOverTrue.ToString(), BlueTheme.ButtonForegroundIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsMouseOverTrue.ToString(), BlueTheme.ButtonBorderBrushIsMouseOverTrue);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBackgroundIsEnabledFalse.ToString(), BlueTheme.ButtonBackgroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonForegroundIsEnabledFalse.ToString(), BlueTheme.ButtonForegroundIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsEnabledFalse.ToString(), BlueTheme.ButtonBorderBrushIsEnabledFalse);
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.ButtonBorderBrushIsIsPressedTrue.ToString(), BlueTheme.ButtonBorderBrushIsIsPressedTrue);
                // This is the final row. A full run writes four times as many rows as this block
                // has lines, and that total equals the expected count only when the blocks cover
                // every ThemeKeyEnum member.
                Facade.Instance.SetThemeColor((int)tekusaTema, ThemeKeyEnum.RibbonBaseBackgroundColor.ToString(), BlueTheme.RibbonBaseBackgroundColor);
                #endregion
            }
        }
    }
}
