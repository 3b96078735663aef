using System;

namespace Evrolor.Common
{
    /// <summary>
    /// Conversions and display of durations.
    /// </summary>
    public static class TimeSpanUtil
    {
        /// <summary>
        /// Hours as a fraction (7.5) to a TimeSpan, to the tick; TimeSpan.FromHours would round
        /// to milliseconds.
        /// </summary>
        public static TimeSpan FromDoubleHours(double stunden)
        {
            return TimeSpan.FromTicks((long)Math.Round(stunden * TimeSpan.TicksPerHour));
        }

        /// <summary>
        /// Rounds to whole minutes, halves away from zero (29.5 s round up to 1 min).
        /// </summary>
        public static TimeSpan RoundMinutes(TimeSpan dauer)
        {
            return TimeSpan.FromMinutes(Math.Round(dauer.TotalMinutes, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Hours and minutes ("7:30", "-1:05", "30:00"), or with industrieZeit decimal hours in
        /// the current culture ("7,50"). Seconds are cut off.
        /// </summary>
        public static string getTimespanFormatted(TimeSpan dauer, bool industrieZeit)
        {
            if (industrieZeit)
            {
                return dauer.TotalHours.ToString("0.00");
            }
            string vorzeichen = dauer < TimeSpan.Zero ? "-" : "";
            TimeSpan betrag = dauer.Duration();
            return vorzeichen + ((long)betrag.TotalHours).ToString() + ":" + betrag.Minutes.ToString("00");
        }

        /// <summary>
        /// Hours given as a number (5.25) shown as getTimespanFormatted shows them ("5:15").
        /// </summary>
        public static string GetTimespanFormatted(decimal stunden, bool industrieZeit)
        {
            return getTimespanFormatted(FromDoubleHours((double)stunden), industrieZeit);
        }

        /// <summary>
        /// Hours and minutes without a sign for positive values ("7:30", "-1:05").
        /// </summary>
        public static string ToHourMinuteString(TimeSpan dauer)
        {
            return getTimespanFormatted(dauer, false);
        }

        /// <summary>
        /// A balance in hours and minutes with its sign: "+7:30", "-1:05", "0:00".
        /// </summary>
        public static string ToSignedHourMinuteString(this TimeSpan dauer)
        {
            string text = getTimespanFormatted(dauer, false);
            return dauer > TimeSpan.Zero ? "+" + text : text;
        }
    }
}
