/*
 * Data holder for one entry of an assignment list: the constructor sets only the display name,
 * while callers fill in the brushes, flags and a free tag object.
 */
using System.Windows.Media;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Eintrag einer Zuweisungsliste
    /// </summary>
    public class zuweisungItem
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="text">Anzeigename</param>
        public zuweisungItem(string text)
        {
            this.name = text;
        }

        public string name { get; set; }

        public SolidColorBrush foreground { get; set; }

        public SolidColorBrush background { get; set; }

        public bool active { get; set; }

        public bool check { get; set; }

        public bool checkable { get; set; }

        public object tag { get; set; }
    }
}
