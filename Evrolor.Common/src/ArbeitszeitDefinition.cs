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
        public ArbeitszeitDefinition()
        {
        }

        /// <summary>
        /// A new definition for weekDay, valid from today, active and shown, with the hours and
        /// leave deduction that the department's work days give that weekday (0 hours, 100 %
        /// deduction when the department has none for it), counted in full.
        /// </summary>
        public ArbeitszeitDefinition(WorkDayList abteilungWorkDays, WorkWeekDay weekDay)
        {
            WeekDay = weekDay;
            ValidFrom = DateTime.Today;
            Prozentual = 100;
            AbzugProzent = 100;
            Aktiv = true;
            IsVisible = true;
            IsSomethingChanged = true;
            if (abteilungWorkDays != null)
            {
                foreach (WorkDay day in abteilungWorkDays)
                {
                    if (day.WeekDay == weekDay)
                    {
                        WorkTime = day.WorkTime / 60.0;
                        AbzugProzent = day.AbzugProzent;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The stored ID; null while the definition is not saved.
        /// </summary>
        public ulong? Id { get; set; }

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
        /// Whether the leave-deduction field is shown for the definition.
        /// </summary>
        public bool IsAbzugVisibility { get; set; }

        /// <summary>
        /// The hours that count: WorkTime reduced to Prozentual percent (8 h at 50 % gives 4).
        /// </summary>
        public double BerechnenSt
        {
            get { return WorkTime * Prozentual / 100; }
        }

        /// <summary>
        /// A copy of the definition with all its values.
        /// </summary>
        public ArbeitszeitDefinition Clone()
        {
            return (ArbeitszeitDefinition)MemberwiseClone();
        }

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
                case DayOfWeek.Monday: return WorkWeekDay.Monday;
                case DayOfWeek.Tuesday: return WorkWeekDay.Tuesday;
                case DayOfWeek.Wednesday: return WorkWeekDay.Wednesday;
                case DayOfWeek.Thursday: return WorkWeekDay.Thursday;
                case DayOfWeek.Friday: return WorkWeekDay.Friday;
                case DayOfWeek.Saturday: return WorkWeekDay.Saturday;
                default: return WorkWeekDay.Sunday;
            }
        }
    }
}
