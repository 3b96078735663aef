using System.Drawing;

namespace Evrolor.Common
{
    /// <summary>
    /// One cell of a calendar report: a left (or full-day) part and a right part, each with
    /// text and colours. A new cell is an active working day, black on white, in 8 pt.
    /// </summary>
    public class CellForBericht
    {
        public string TextL { get; set; }

        public string TextR { get; set; }

        public Color BackgroundL { get; set; } = Color.White;

        public Color BackgroundR { get; set; } = Color.White;

        public Color ForegroundL { get; set; } = Color.Black;

        public Color ForegroundR { get; set; } = Color.Black;

        public float fontSize { get; set; } = 8f;

        public FontStyle fontStyle { get; set; } = FontStyle.Regular;

        public bool IsActiv { get; set; } = true;

        public bool IsWorkDay { get; set; } = true;

        public bool IsEmpty { get; set; }

        public bool isGanzday { get; set; }

        public bool IsMorning { get; set; }

        public bool IsAfternoon { get; set; }

        public bool IsStellvertreterL { get; set; }

        public bool IsStellvertreterR { get; set; }

        public int orgUnitId { get; set; }
    }
}
