using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A stored file: a report, a template or a logo, with its owner and what it is for.
    /// </summary>
    public class LargeData
    {
        public ulong dataId { get; set; }

        public string name { get; set; }

        public string subject { get; set; }

        public byte[] data { get; set; }

        public BerichteFileTyp FileTyp { get; set; }

        public BericteContextTyp ContextTyp { get; set; }

        /// <summary>
        /// The report type (BerichtTyp as number) or DOWNLOAD_TEMPLATE.
        /// </summary>
        public int BerichtTyp { get; set; }

        public ulong OwnerId { get; set; }

        public DateTime ErstelltAm { get; set; }
    }
}
