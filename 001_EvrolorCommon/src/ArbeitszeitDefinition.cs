using System;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// A user's working time on one weekday, valid from ValidFrom: WorkTime hours, of which
    /// Prozentual percent count; AbzugProzent is the part a leave day on it deducts.
    /// </summary>
    public class ArbeitszeitDefinition
    {
        public ulong Id { get; set; }

        public ulong userID { get; set; }

        public WorkWeekDay WeekDay { get; set; }

        /// <summary>
        /// Hours (stored in whole minutes).
        /// </summary>
        public double WorkTime { get; set; }

        public DateTime? ValidFrom { get; set; }

        public double Prozentual { get; set; }

        public int AbzugProzent { get; set; }

        public bool Aktiv { get; set; }

        public bool HistArbeitszeitDef { get; set; }

        public bool IsSomethingChanged { get; set; }

        public bool IsVisible { get; set; }

        public bool IsReadyForDelete { get; set; }

        /// <summary>
        /// WorkTime in whole minutes, as stored (7.5 h gives 450).
        /// </summary>
        public int WorkTimeInMinuten()
        {
            return (int)Math.Round(WorkTime * 60);
        }

        /// <summary>
        /// The minutes that count: WorkTime reduced to Prozentual percent (8 h at 50 % gives 240).
        /// </summary>
        public int? BerechnetTimeInMinuten()
        {
            return (int)Math.Round(WorkTime * 60 * Prozentual / 100);
        }

        public static WorkWeekDay TransformToWorkWeekDay(DayOfWeek tag)
        {
            switch (tag)
            {
                case DayOfWeek.Monday: return WorkWeekDay.Montag;
                case DayOfWeek.Tuesday: return WorkWeekDay.Dienstag;
                case DayOfWeek.Wednesday: return WorkWeekDay.Mittwoch;
                case DayOfWeek.Thursday: return WorkWeekDay.Donnerstag;
                case DayOfWeek.Friday: return WorkWeekDay.Freitag;
                case DayOfWeek.Saturday: return WorkWeekDay.Samstag;
                default: return WorkWeekDay.Sonntag;
            }
        }
    }
}
