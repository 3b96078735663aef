using System;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// A start and an end time of day (Von/Bis). An empty pair has neither.
    /// </summary>
    public class UhrzeitPaar
    {
        public DateTime? Von { get; set; }

        public DateTime? Bis { get; set; }

        public UhrzeitPaar()
        {
        }

        public UhrzeitPaar(DateTime von, DateTime bis)
        {
            Von = von;
            Bis = bis;
        }

        /// <summary>
        /// A pair from times that may be missing (e.g. empty input fields).
        /// </summary>
        public UhrzeitPaar(DateTime? von, DateTime? bis)
        {
            Von = von;
            Bis = bis;
        }

        /// <summary>
        /// A pair counts only when both times are set.
        /// </summary>
        public bool IstGueltig()
        {
            return Von.HasValue && Bis.HasValue;
        }

        /// <summary>
        /// Minutes from Von to Bis by clock time; an end before the start runs over midnight
        /// (22:00-06:00 gives 480). An incomplete pair gives 0.
        /// </summary>
        public decimal GetMinuten()
        {
            if (!IstGueltig())
            {
                return 0m;
            }
            TimeSpan dauer = Bis.Value.TimeOfDay - Von.Value.TimeOfDay;
            if (dauer < TimeSpan.Zero)
            {
                dauer = dauer.Add(TimeSpan.FromDays(1));
            }
            return (decimal)dauer.TotalMinutes;
        }
    }
}
