/*
 * Holds the baseline palette as static readonly color strings, either named colors or hex codes,
 * covering panels, flex grid headers, button states and the ribbon. It shares its panel, grid and
 * ribbon values with BlueTheme except FlexGridPanelsColor, and differs mainly in its gray buttons.
 */
namespace QuavaTor.Themes
{
    public static class DefaultTheme
    {
        public static readonly string AllPanelsTop = "#E2EFFF";
        public static readonly string AllPanelsBottom = "#96C4FF";
        public static readonly string BottomPanelsForButton = "#0078D7";
        public static readonly string BottomStatusBarBackgraund = "#FF4A9CE7";
        public static readonly string GroupBoxBorderBrush = "#9EA0A0";


        public static readonly string FlexGridTopHeadre_TopLine = "#D3E4FB";
        public static readonly string FlexGridTopHeadre_BottomLine = "#97BAEA";
        public static readonly string FlexGridTopHeadre_DaysLine = "#E4ECF7";
        public static readonly string FlexGridTopHeadre_HeuteTagColor = "#b3b3b3";
        public static readonly string FlexGridUnsichtbarMitarbeiterForeground = "Gray";
        public static readonly string FlexGridBackground = "#96C4FF"; //für column und rowHeader

        public static readonly string FlexGridPanelsColor = "#E2EFFF";





        /// <summary>
        /// The four button background colors step from light to darker gray.
        /// </summary>
        public static readonly string ButtonBackgroundColor1 = "#F3F3F3";
        public static readonly string ButtonBackgroundColor2 = "#EBEBEB";
        public static readonly string ButtonBackgroundColor3 = "#DDDDDD";
        public static readonly string ButtonBackgroundColor4 = "#CDCDCD";

        public static readonly string ButtonForeground = "Black";

        public static readonly string ButtonBorderBrush1 = "Silver";

        /// <summary>
        /// Mouse-over keeps Black text and swaps the background to Silver, the same value used for
        /// the normal border.
        /// </summary>
        public static readonly string ButtonBackgroundIsMouseOverTrue = "Silver";
        public static readonly string ButtonForegroundIsMouseOverTrue = "Black";
        public static readonly string ButtonBorderBrushIsMouseOverTrue = "#dfe0e2";

        public static readonly string ButtonBackgroundIsEnabledFalse = "White";
        /// <summary>
        /// Eight hex digits put an alpha byte before the RGB value, so this disabled text is a
        /// partly transparent black.
        /// </summary>
        public static readonly string ButtonForegroundIsEnabledFalse = "#73000000";
        public static readonly string ButtonBorderBrushIsEnabledFalse = "#EBE9E9";

        public static readonly string ButtonBorderBrushIsIsPressedTrue = "#CDCDCD";


        public static readonly string RibbonBaseBackgroundColor = "#FFDFE9F5";

    }
}
