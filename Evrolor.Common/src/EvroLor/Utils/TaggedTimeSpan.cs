using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A named period read from a calendar file (an iCal event), with the address it links to.
    /// </summary>
    public class TaggedTimeSpan
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Tag { get; set; }

        public string Url { get; set; }
    }
}
