using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuavaTor.Schichten
{
    /// <summary>
    /// One 15-minute row of the week-times grid (WndWochentermine): its time and, per weekday,
    /// whether the time profile's working time covers it. The grid generates its columns from
    /// the visible properties: the time first, then Monday to Sunday.
    /// </summary>
    public class TerminEinheitDef
    {
        public DateTime Time { get; set; }

        public bool MontagAusgewaehlt { get; private set; }
        public bool DienstagAusgewaehlt { get; private set; }
        public bool MittwochAusgewaehlt { get; private set; }
        public bool DonnerstagAusgewaehlt { get; private set; }
        public bool FreitagAusgewaehlt { get; private set; }
        public bool SamstagAusgewaehlt { get; private set; }
        public bool SonntagAusgewaehlt { get; private set; }

        [Browsable(false)]
        public DateTime? BaseTime { get; set; }

        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(false)]
        public int Row { get; set; }

        /// <summary>
        /// Takes the weekday flags keyed by (int)DayOfWeek; a missing day stays unselected.
        /// </summary>
        public void SetSelected(Dictionary<int, bool> wochentage)
        {
            MontagAusgewaehlt = IsSet(wochentage, DayOfWeek.Monday);
            DienstagAusgewaehlt = IsSet(wochentage, DayOfWeek.Tuesday);
            MittwochAusgewaehlt = IsSet(wochentage, DayOfWeek.Wednesday);
            DonnerstagAusgewaehlt = IsSet(wochentage, DayOfWeek.Thursday);
            FreitagAusgewaehlt = IsSet(wochentage, DayOfWeek.Friday);
            SamstagAusgewaehlt = IsSet(wochentage, DayOfWeek.Saturday);
            SonntagAusgewaehlt = IsSet(wochentage, DayOfWeek.Sunday);
        }

        private static bool IsSet(Dictionary<int, bool> wochentage, DayOfWeek tag)
        {
            bool selected;
            return wochentage != null && wochentage.TryGetValue((int)tag, out selected) && selected;
        }
    }
}
