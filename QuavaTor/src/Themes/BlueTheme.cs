/*
 * Holds one color palette as string constants, each a hex code or a named color, for panels, flex
 * grid headers, button states and the ribbon. Every field is static readonly, so the values are
 * fixed once the class is initialized and are read without an instance.
 */
namespace QuavaTor.Themes
{
    public static class BlueTheme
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

        /// <summary>
        /// This differs from DefaultTheme's value, while all other panel, grid and ribbon colors
        /// here equal DefaultTheme's.
        /// </summary>
        public static readonly string FlexGridPanelsColor = "#DFEEFF";
        




        /// <summary>
        /// All four button background colors are the same value, unlike the other palettes, where
        /// they step from light to dark.
        /// </summary>
        public static readonly string ButtonBackgroundColor1 = "#0078D7";
        public static readonly string ButtonBackgroundColor2 = "#0078D7";
        public static readonly string ButtonBackgroundColor3 = "#0078D7";
        public static readonly string ButtonBackgroundColor4 = "#0078D7";

        public static readonly string ButtonForeground = "White";

        public static readonly string ButtonBorderBrush1 = "White";

        /// <summary>
        /// On mouse-over the colors invert: the background turns White, and the text and border
        /// take the base button color #0078D7.
        /// </summary>
        public static readonly string ButtonBackgroundIsMouseOverTrue = "White";
        public static readonly string ButtonForegroundIsMouseOverTrue = "#0078D7";
        public static readonly string ButtonBorderBrushIsMouseOverTrue = "#0078D7";

        public static readonly string ButtonBackgroundIsEnabledFalse = "#81BCEA";
        public static readonly string ButtonForegroundIsEnabledFalse = "#E1DFDF";
        public static readonly string ButtonBorderBrushIsEnabledFalse = "#EBE9E9";

        public static readonly string ButtonBorderBrushIsIsPressedTrue = "#0078D7";


        public static readonly string RibbonBaseBackgroundColor = "#FFDFE9F5";

    }
}
