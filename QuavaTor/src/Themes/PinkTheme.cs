/*
 * Holds a pink palette as static readonly color strings, either hex codes or the named color
 * White, for panels, flex grid headers, button states and the ribbon. Instances can be created
 * through the public constructor but contain nothing, because every member is static.
 */
namespace QuavaTor.Themes
{
    public class PinkTheme
    {
        public PinkTheme() { }

        public static readonly string AllPanelsTop = "#FEEAF5";
        public static readonly string AllPanelsBottom = "#F8C7E3";
        public static readonly string BottomPanelsForButton = "#E996C5";
        public static readonly string BottomStatusBarBackgraund = "#E996C5";
        public static readonly string GroupBoxBorderBrush = "#957F8B";


        public static readonly string FlexGridTopHeadre_TopLine = "#FEF8FC";
        public static readonly string FlexGridTopHeadre_BottomLine = "#F6D1E5";
        public static readonly string FlexGridTopHeadre_DaysLine = "#D9D5D8";
        public static readonly string FlexGridTopHeadre_HeuteTagColor = "#856779";       
        public static readonly string FlexGridUnsichtbarMitarbeiterForeground = "#85717C";
        /// <summary>
        /// This has the same value as AllPanelsBottom, and BlueTheme and DefaultTheme pair these
        /// two fields the same way.
        /// </summary>
        public static readonly string FlexGridBackground = "#F8C7E3"; //für column und rowHeader

        public static readonly string FlexGridPanelsColor = "#F1E3EB";




        public static readonly string ButtonBackgroundColor1 = "#FCCEE8";
        public static readonly string ButtonBackgroundColor2 = "#EBB2D2";
        public static readonly string ButtonBackgroundColor3 = "#E190BE";
        public static readonly string ButtonBackgroundColor4 = "#D972AC";

        public static readonly string ButtonForeground = "White";

        public static readonly string ButtonBorderBrush1 = "White";

        public static readonly string ButtonBackgroundIsMouseOverTrue = "White";
        /// <summary>
        /// Mouse-over text and border use #E082B7, which matches none of the four background
        /// colors, whereas GreenTheme and OrangeTheme reuse their ButtonBackgroundColor4 here.
        /// </summary>
        public static readonly string ButtonForegroundIsMouseOverTrue = "#E082B7";
        public static readonly string ButtonBorderBrushIsMouseOverTrue = "#E082B7";

        /// <summary>
        /// The leading alpha byte turns ButtonBackgroundColor1 into a translucent disabled
        /// background.
        /// </summary>
        public static readonly string ButtonBackgroundIsEnabledFalse = "#99FCCEE8";
        public static readonly string ButtonForegroundIsEnabledFalse = "#7E7E7E";
        public static readonly string ButtonBorderBrushIsEnabledFalse = "#EBE9E9";

        public static readonly string ButtonBorderBrushIsIsPressedTrue = "#D972AC";

        public static readonly string RibbonBaseBackgroundColor = "#F0D3E4";

    }
}
