// Stand-in for Stimulsoft.Report.Components.StiPage: a page of the report with its paper size, orientation and 1 cm margins.
using System.Drawing.Printing;

namespace Stimulsoft.Report.Components
{
    public enum StiPageOrientation
    {
        Portrait,
        Landscape
    }

    public class StiPage : StiContainer
    {
        /// <summary>
        /// Margins are a fixed 1 cm on every side in this stub, whereas Stimulsoft's StiPage has a
        /// Margins property that can be set.
        /// </summary>
        internal const double Margin = 1.0;

        public StiPage()
        {
            Name = "Page1";
            PaperSize = PaperKind.A4;
            Orientation = StiPageOrientation.Portrait;
        }

        public PaperKind PaperSize { get; set; }
        public StiPageOrientation Orientation { get; set; }

        /// <summary>Width of the printable area: the paper width less the left and right margins.</summary>
        public override double Width
        {
            get { return PaperWidth - 2 * Margin; }
            set { }
        }

        internal double PrintableHeight => PaperHeight - 2 * Margin;

        internal double PaperWidth => Orientation == StiPageOrientation.Landscape ? PaperLength : PaperBreadth;
        internal double PaperHeight => Orientation == StiPageOrientation.Landscape ? PaperBreadth : PaperLength;

        private double PaperBreadth
        {
            get
            {
                switch (PaperSize)
                {
                    case PaperKind.A3: return 29.7;
                    case PaperKind.A5: return 14.8;
                    case PaperKind.Letter:
                    case PaperKind.Legal: return 21.59;
                    default: return 21.0;
                }
            }
        }

        private double PaperLength
        {
            get
            {
                switch (PaperSize)
                {
                    case PaperKind.A3: return 42.0;
                    case PaperKind.A5: return 21.0;
                    case PaperKind.Letter: return 27.94;
                    case PaperKind.Legal: return 35.56;
                    default: return 29.7;
                }
            }
        }
    }

    public class StiPagesCollection : System.Collections.Generic.List<StiPage>
    {
    }
}
