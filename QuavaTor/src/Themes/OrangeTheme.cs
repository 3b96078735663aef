/*
 * Holds an orange palette in the same field layout as the other theme classes, with every value a
 * static readonly hex color string for panels, flex grid headers, button states and the ribbon.
 * The public parameterless constructor creates an instance that holds no state of its own, since
 * all members are static.
 */
namespace QuavaTor.Themes
{
    public class OrangeTheme
    {
        public OrangeTheme() { }

        public static readonly string AllPanelsTop = "#FFEFDC";
        public static readonly string AllPanelsBottom = "#FFE2BF";
        public static readonly string BottomPanelsForButton = "#FFA540";
        public static readonly string BottomStatusBarBackgraund = "#FFA540";
        public static readonly string GroupBoxBorderBrush = "#C2AE9E";


        public static readonly string FlexGridTopHeadre_TopLine = "#FFD5A7";
        public static readonly string FlexGridTopHeadre_BottomLine = "#FFCC94";
        public static readonly string FlexGridTopHeadre_DaysLine = "#FFECDB";
        public static readonly string FlexGridTopHeadre_HeuteTagColor = "#FFC799";
        /// <summary>
        /// GreenTheme uses the same value for this field.
        /// </summary>
        public static readonly string FlexGridUnsichtbarMitarbeiterForeground = "#738671";
        public static readonly string FlexGridBackground = "#FFD9AE"; //für column und rowHeader

        public static readonly string FlexGridPanelsColor = "#FFECD6";




        public static readonly string ButtonBackgroundColor1 = "#FFC483";
        public static readonly string ButtonBackgroundColor2 = "#FFBA6D";
        public static readonly string ButtonBackgroundColor3 = "#FFA33D";
        public static readonly string ButtonBackgroundColor4 = "#FF9825";

        /// <summary>
        /// The foreground, the normal border and the mouse-over background share one light color,
        /// while the mouse-over text and border take ButtonBackgroundColor4, so hovering swaps the
        /// two.
        /// </summary>
        public static readonly string ButtonForeground = "#FFEDDA";

        public static readonly string ButtonBorderBrush1 = "#FFEDDA";

        public static readonly string ButtonBackgroundIsMouseOverTrue = "#FFEDDA";
        public static readonly string ButtonForegroundIsMouseOverTrue = "#FF9825";
        public static readonly string ButtonBorderBrushIsMouseOverTrue = "#FF9825";

        /// <summary>
        /// The extra leading byte is alpha, making this a translucent ButtonBackgroundColor1.
        /// </summary>
        public static readonly string ButtonBackgroundIsEnabledFalse = "#73FFC483";
        public static readonly string ButtonForegroundIsEnabledFalse = "#7E7E7E";
        public static readonly string ButtonBorderBrushIsEnabledFalse = "#EBE9E9";

        public static readonly string ButtonBorderBrushIsIsPressedTrue = "#FF9825";


        public static readonly string RibbonBaseBackgroundColor = "#FFEAD0";

    }
}
