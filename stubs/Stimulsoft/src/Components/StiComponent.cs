// Stand-in for Stimulsoft.Report.Components: the components a report is built from (position and size in centimetres).
using System.Collections.Generic;
using Stimulsoft.Base.Drawing;

namespace Stimulsoft.Report.Components
{
    public abstract class StiComponent
    {
        public string Name { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public virtual double Width { get; set; }
        public double Height { get; set; }

        internal RectangleD ClientRectangle
        {
            get { return new RectangleD(Left, Top, Width, Height); }
            set
            {
                Left = value.X;
                Top = value.Y;
                Width = value.Width;
                Height = value.Height;
            }
        }
    }

    public class StiComponentsCollection : List<StiComponent>
    {
    }

    /// <summary>A component that holds other components, placed relative to its own top left corner.</summary>
    public abstract class StiContainer : StiComponent
    {
        public StiComponentsCollection Components { get; } = new StiComponentsCollection();
    }

    public abstract class StiBand : StiContainer
    {
    }

    /// <summary>Printed at the top of every page.</summary>
    public class StiPageHeaderBand : StiBand
    {
    }

    /// <summary>Printed at the bottom of every page.</summary>
    public class StiPageFooterBand : StiBand
    {
    }

    /// <summary>Printed once, at the top of the first page.</summary>
    public class StiReportTitleBand : StiBand
    {
    }

    /// <summary>
    /// Printed once for each row of its data source, or once when it has none. It grows to hold
    /// its components.
    /// </summary>
    public class StiDataBand : StiBand
    {
        public bool NewPageBefore { get; set; }
        public bool NewPageAfter { get; set; }

        /// <summary>Name of the data source the band walks through (set by a loaded template).</summary>
        internal string DataSourceName { get; set; }
    }

    /// <summary>Header, footer or group bands of a loaded template: printed once where they stand.</summary>
    internal class StiStaticBand : StiBand
    {
    }
}
