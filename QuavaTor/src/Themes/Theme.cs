/*
 * Pairs a display name string with a ThemesEnum value; the constructor sets both, and either can
 * be changed later.
 */
using System.Windows;

namespace QuavaTor.Themes
{
    public class Theme
    {
        public string themeName { get; set; }
        public ThemesEnum theme { get; set; }

        public Theme(string name, ThemesEnum t)
        {
            themeName = name;
            theme = t;
        }
    }
}
