/*
 * Holds a green palette as static readonly color strings for panels, flex grid headers, button
 * states and the ribbon, using the same field names as the other theme classes. Unlike BlueTheme
 * and DefaultTheme it is not a static class, yet every field is static, so instances made through
 * the public constructor carry no data of their own.
 */
namespace QuavaTor.Themes
{
    public class GreenTheme
    {
        public GreenTheme() { }

        public static readonly string AllPanelsTop = "#D7F3D6";
        public static readonly string AllPanelsBottom = "#A3E99F";
        public static readonly string BottomPanelsForButton = "#0FA60F";
        public static readonly string BottomStatusBarBackgraund = "#0FA60F";
        public static readonly string GroupBoxBorderBrush = "#89A195";


        public static readonly string FlexGridTopHeadre_TopLine = "#E5FEE4";
        public static readonly string FlexGridTopHeadre_BottomLine = "#C8FBC5";
        public static readonly string FlexGridTopHeadre_DaysLine = "#DBE6D5";
        public static readonly string FlexGridTopHeadre_HeuteTagColor = "#7A8B6B";
        public static readonly string FlexGridUnsichtbarMitarbeiterForeground = "#738671";
        public static readonly string FlexGridBackground = "#96EB92"; //für column und rowHeader

        public static readonly string FlexGridPanelsColor = "#D5F2D4";




        /// <summary>
        /// Button background colors darken from the first to the fourth, and the fourth is reused
        /// below for the mouse-over text, the mouse-over border and the pressed border.
        /// </summary>
        public static readonly string ButtonBackgroundColor1 = "#57d557";
        public static readonly string ButtonBackgroundColor2 = "#42CC42";
        public static readonly string ButtonBackgroundColor3 = "#31C231";
        public static readonly string ButtonBackgroundColor4 = "#059405";

        public static readonly string ButtonForeground = "#D8FFDF";

        public static readonly string ButtonBorderBrush1 = "#D8FFDF";

        public static readonly string ButtonBackgroundIsMouseOverTrue = "#D8FFDF";
        public static readonly string ButtonForegroundIsMouseOverTrue = "#059405";
        public static readonly string ButtonBorderBrushIsMouseOverTrue = "#059405"; 

        /// <summary>
        /// The leading alpha byte makes the disabled background a translucent form of
        /// ButtonBackgroundColor1.
        /// </summary>
        public static readonly string ButtonBackgroundIsEnabledFalse = "#7357d557";
        public static readonly string ButtonForegroundIsEnabledFalse = "#7E7E7E";
        public static readonly string ButtonBorderBrushIsEnabledFalse = "#EBE9E9";

        public static readonly string ButtonBorderBrushIsIsPressedTrue = "#059405";


        public static readonly string RibbonBaseBackgroundColor = "#BCFAB9";

    }
}
