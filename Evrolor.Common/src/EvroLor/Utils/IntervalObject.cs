using System;
using System.Collections.Generic;
using EvroLor.Utils.SyncService;
using EvroLor.Utils.SyncService;

namespace EvroLor.Utils
{
    /// <summary>
    /// When a job of the sync service runs: its interval with the settings of that interval
    /// (days, day of month, date, and the time of day as hours, e.g. 7.5 for 07:30), and the
    /// period a report covers relative to the run.
    /// </summary>
    public class IntervalObject
    {
        private Interval interval;

        /// <summary>
        /// The interval; a change raises IntervalTypChanged (sender: this object, no arguments).
        /// </summary>
        public Interval Interval
        {
            get { return interval; }
            set
            {
                if (!Equals(interval, value))
                {
                    interval = value;
                    IntervalTypChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IntervalTypChanged;

        /// <summary>
        /// The interval's name as shown to the user.
        /// </summary>
        public string IntervalName { get; set; }

        public BerichtRelativeView RelativeView { get; set; }

        /// <summary>
        /// The stored period of a report with RelativeView Fixe.
        /// </summary>
        public DateTime SettingVom { get; set; }
        public DateTime SettingVondBis { get; set; }

        public DateTime SettingEinmalTag { get; set; }
        public double SettingEinmalUm { get; set; }

        public double SettingTaglichUm { get; set; }

        public bool SettingIsMontag { get; set; }
        public bool SettingIsDienstag { get; set; }
        public bool SettingIsMitwoch { get; set; }
        public bool SettingIsDonnerstag { get; set; }
        public bool SettingIsFreitag { get; set; }
        public bool SettingIsSamstag { get; set; }
        public bool SettingIsSonntag { get; set; }
        public double SettingWochentlichUm { get; set; }

        public int SettingTagVonMonat { get; set; }
        public double SettingMonatlichUm { get; set; }

        public DateTime SettingJahrlichTag { get; set; }
        public double SettingJahrlichUm { get; set; }

        /// <summary>
        /// The next run of the job. A job that runs once (Sofort, Einmal) has a first run only:
        /// Sofort now, Einmal on its day; when firstTermin says the job has run in this pass
        /// there is no next one and the result is null. Repeating jobs run next at the first
        /// of their times after now. Date-driven jobs (OUTDATEORBIRTHDAY) have no next run.
        /// </summary>
        public DateTimeOffset? GetNexttermin(bool firstTermin = false)
        {
            DateTime now = DateTime.Now;
            switch (Interval)
            {
                case Interval.Sofort:
                    return firstTermin ? (DateTimeOffset?)null : new DateTimeOffset(now);
                case Interval.Einmal:
                    return firstTermin ? (DateTimeOffset?)null : new DateTimeOffset(At(SettingEinmalTag, SettingEinmalUm));
                case Interval.Täglich:
                    {
                        DateTime next = At(now, SettingTaglichUm);
                        return new DateTimeOffset(next > now ? next : next.AddDays(1));
                    }
                case Interval.Wöchentlich:
                    for (int i = 0; i <= 7; i++)
                    {
                        DateTime next = At(now.AddDays(i), SettingWochentlichUm);
                        if (next > now && IsDaySelected(next.DayOfWeek))
                        {
                            return new DateTimeOffset(next);
                        }
                    }
                    return null;
                case Interval.Monatlich:
                    {
                        DateTime next = DayOfMonth(now.Year, now.Month);
                        if (next <= now)
                        {
                            DateTime nextMonth = now.AddMonths(1);
                            next = DayOfMonth(nextMonth.Year, nextMonth.Month);
                        }
                        return new DateTimeOffset(next);
                    }
                case Interval.Jährlich:
                    {
                        DateTime next = DayOfYear(now.Year);
                        if (next <= now)
                        {
                            next = DayOfYear(now.Year + 1);
                        }
                        return new DateTimeOffset(next);
                    }
                default:
                    return null;
            }
        }

        public bool IsCurrentMonth
        {
            get { return RelativeView == BerichtRelativeView.DiesenMonat; }
        }

        public bool IsLastMonth
        {
            get { return RelativeView == BerichtRelativeView.VorigenMonat; }
        }

        /// <summary>
        /// First day of the period the report covers when it runs today.
        /// </summary>
        public DateTime GetVon()
        {
            return Zeitraum(DateTime.Today).Key;
        }

        /// <summary>
        /// Last day of the period the report covers when it runs today.
        /// </summary>
        public DateTime GetBis()
        {
            return Zeitraum(DateTime.Today).Value;
        }

        private KeyValuePair<DateTime, DateTime> Zeitraum(DateTime heute)
        {
            DateTime montag = heute.AddDays(-(((int)heute.DayOfWeek + 6) % 7));
            DateTime monat = new DateTime(heute.Year, heute.Month, 1);
            DateTime jahr = new DateTime(heute.Year, 1, 1);
            switch (RelativeView)
            {
                case BerichtRelativeView.DiesesJahr:
                    return Spanne(jahr, jahr.AddYears(1));
                case BerichtRelativeView.LetztesJahr:
                    return Spanne(jahr.AddYears(-1), jahr);
                case BerichtRelativeView.DiesenMonat:
                    return Spanne(monat, monat.AddMonths(1));
                case BerichtRelativeView.VorigenMonat:
                    return Spanne(monat.AddMonths(-1), monat);
                case BerichtRelativeView.DieseWoche:
                    return Spanne(montag, montag.AddDays(7));
                case BerichtRelativeView.LetzteWoche:
                    return Spanne(montag.AddDays(-7), montag);
                case BerichtRelativeView.Heute:
                    return Spanne(heute, heute.AddDays(1));
                case BerichtRelativeView.Gestern:
                    return Spanne(heute.AddDays(-1), heute);
                default:
                    return new KeyValuePair<DateTime, DateTime>(SettingVom.Date, SettingVondBis.Date);
            }
        }

        private static KeyValuePair<DateTime, DateTime> Spanne(DateTime von, DateTime bisAusschliesslich)
        {
            return new KeyValuePair<DateTime, DateTime>(von, bisAusschliesslich.AddDays(-1));
        }

        private static DateTime At(DateTime day, double hours)
        {
            return day.Date.AddHours(hours);
        }

        private DateTime DayOfMonth(int year, int month)
        {
            int day = Math.Max(1, Math.Min(SettingTagVonMonat, DateTime.DaysInMonth(year, month)));
            return At(new DateTime(year, month, day), SettingMonatlichUm);
        }

        private DateTime DayOfYear(int year)
        {
            int day = Math.Min(SettingJahrlichTag.Day, DateTime.DaysInMonth(year, SettingJahrlichTag.Month));
            return At(new DateTime(year, SettingJahrlichTag.Month, day), SettingJahrlichUm);
        }

        private bool IsDaySelected(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return SettingIsMontag;
                case DayOfWeek.Tuesday: return SettingIsDienstag;
                case DayOfWeek.Wednesday: return SettingIsMitwoch;
                case DayOfWeek.Thursday: return SettingIsDonnerstag;
                case DayOfWeek.Friday: return SettingIsFreitag;
                case DayOfWeek.Saturday: return SettingIsSamstag;
                default: return SettingIsSonntag;
            }
        }
    }
}
