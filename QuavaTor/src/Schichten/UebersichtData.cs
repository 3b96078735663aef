/*
 * Models the rows and cells of an overview grid: a row carries a label, a department flag, two
 * position numbers and an observable list of cells. Each cell holds display text, a background
 * brush, font weight, tooltip and flags. The cell constructor turns an optional packed ARGB
 * integer into a WPF brush and falls back to white.
 */
using EvroLor.Utils;
using System.Collections.ObjectModel;
using System.Windows;

namespace QuavaTor.Schichten
{
    public class UebersichtZeile
    {
        public string Bezeichnung { get; set; } = "";
        public bool IsAbteilung { get; set; }
        public int GlobalCounterPosition { get; set; }
        public int NumberRow { get; set; }
        /// <summary>
        /// Starts as an empty collection, so cells can be added without a null check.
        /// </summary>
        public ObservableCollection<UebersichtZelle> Zellen { get; set; } = new ObservableCollection<UebersichtZelle>();
    }
    public class UebersichtZelle : ObservableObject
    {
        public string Text { get; set; } = string.Empty;
        public System.Windows.Media.Brush Background { get; set; }
        public FontWeight fontWeight { get; set; } = FontWeights.Normal;
        public bool MitSchichtVerbunden { get; set; } = true;

        public bool Feiertag { get; set; }
        public bool Arbeitszeit { get; set; } = true;
        public string Tooltip { get; set; } = string.Empty;
        public UebersichtZelle(string text, int? color)
        {
            Text = text;

            if (color != null)
            {
                // The integer is read as packed ARGB, so -65536 (0xFFFF0000) gives A=255, R=255,
                // G=0, B=0, which is opaque red.
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb((int)color);
                // Copies each channel into a WPF color, because WPF brushes take
                // System.Windows.Media.Color.
                System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
                Background = new System.Windows.Media.SolidColorBrush(mediaColor);
            }
            else
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }

        /// <summary>
        /// Leaves Background null, unlike the other constructor, which always sets a brush.
        /// </summary>
        public UebersichtZelle()
        {
        }
    }
}
