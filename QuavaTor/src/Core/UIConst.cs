/*
 * Shared grid colours: hex strings for holiday, workday, free-day, line and selection colours,
 * plus the brush for a selected cell.
 */
using QuavaTor.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuavaTor.Core
{
    public static class UIConst
    {
        public const string STANDARD_BACKGROUND_COLOR_FEIERTAG = "#FFFA92";
        public const string STANDARD_FLEXGRID_COLOR_WORKDAYSG = "#C6D9F0";
        public const string STANDARD_FLEXGRID_COLOR_FREEDAYS = "#8DB3E2";
        public const string STANDARD_FLEXGRID_COLOR_LINECOLOR = "#548DD4";
        public const string STANDARD_FLEXGRID_COLOR_SELECTION = "#FF0000";

        /// <summary>
        /// This field is static but not readonly, so assigning to it changes the brush for every
        /// later reader.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush STANDARD_FLEXGRID_BACKGROUND_COLOR_SELECTED_CELL = System.Windows.Media.Brushes.Yellow;
    }
}
