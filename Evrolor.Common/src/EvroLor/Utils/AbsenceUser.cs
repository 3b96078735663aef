using System;
using System.Collections.Generic;
using System.Globalization;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// A user of the absence management: the user with personal data, employment, work days,
    /// deputies and leave figures.
    /// </summary>
    public class AbsenceUser : User
    {
        public AbsenceUser()
        {
        }

        /// <summary>
        /// A user picked by ID, with an empty unit for the caller to fill in (the department
        /// window sets its name and ID).
        /// </summary>
        public AbsenceUser(ulong id, string surName, string firstName) : base(id, surName, firstName)
        {
            OrgUnit = new AbsenceOrganisationalUnit();
        }

        public string PersonalNumber { get; set; }

        public string Position { get; set; }

        public Gender Gender { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// False for a deleted user.
        /// </summary>
        public bool Visible { get; set; }

        public bool HasPassword { get; set; }

        /// <summary>
        /// True once the user has logged in (or a service acting for it has been let in).
        /// </summary>
        public bool Authenticated { get; set; }

        public bool SubstitutionRequired { get; set; }

        public int ObligatorySubstitutionNumber { get; set; }

        public bool IstUrlaubsTeilAbzugAktiv { get; set; }

        /// <summary>
        /// The notes on the user (memo column); the part after the "&lt;PUBLIC&gt;" marker is shown
        /// to others.
        /// </summary>
        public string Memo { get; set; } = string.Empty;

        /// <summary>
        /// How many approvals an entry of the user needs (1: the first approver's).
        /// </summary>
        public int EntryApprovalCount { get; set; } = 1;

        /// <summary>
        /// Whether the user's entry types need approval as set for the user, not as the default.
        /// </summary>
        public bool UserDefinedApproval { get; set; }

        /// <summary>
        /// The date the user's leave of a year expires by default (the day and month count).
        /// </summary>
        public DateTime? DefaultVacationExpiryDate { get; set; }

        /// <summary>
        /// Whether the logged-in user may edit the special leave of the employee last shown in
        /// the employee information panel (set by that panel).
        /// </summary>
        public bool HatRechteSonderUrlaub { get; set; }

        /// <summary>
        /// The projects (date lists) the user is assigned to, as the planner grid's tooltips show
        /// them; filled by the grid.
        /// </summary>
        public DateListCollection ActualProjects { get; set; }

        public AbsenceUser DefaultDeputy { get; set; }
        public AbsenceUser DefaultDeputy2 { get; set; }
        public AbsenceUser DefaultDeputy3 { get; set; }
        public AbsenceUser DefaultDeputy4 { get; set; }
        public AbsenceUser DefaultDeputy5 { get; set; }

        /// <summary>
        /// Users that must not be absent at the same time as this one.
        /// </summary>
        public List<AbsenceUser> ExclusionUsers { get; set; } = new List<AbsenceUser>();

        public UserAttributeList Attributes { get; set; } = new UserAttributeList();

        public WorkDayList WorkDays { get; set; } = new WorkDayList();

        /// <summary>
        /// The holiday list of the user's region.
        /// </summary>
        public Datelist DefaultHolidayDateList { get; set; }

        public CalendarDateList ActualRegionHolidays { get; set; } = new CalendarDateList();

        public CalendarEntryList ActualCalendarEntries { get; set; } = new CalendarEntryList();

        public decimal DefaultAnnualLeave { get; set; }

        public decimal ActualPrevYearLeave { get; set; }

        public decimal ActualLeaveInDaysApplied { get; set; }

        /// <summary>
        /// The unit of the user, as the absence management knows it.
        /// </summary>
        public new AbsenceOrganisationalUnit OrgUnit
        {
            get { return base.OrgUnit as AbsenceOrganisationalUnit; }
            set { base.OrgUnit = value; }
        }

        /// <summary>
        /// The user's id in the absence management.
        /// </summary>
        public ulong AbsId
        {
            get { return ID; }
        }

        /// <summary>
        /// "Surname, First name", for lists sorted by surname.
        /// </summary>
        public string UserFullName2
        {
            get { return string.IsNullOrEmpty(FirstName) ? SurName : SurName + ", " + FirstName; }
        }

        /// <summary>
        /// Completed years of life today.
        /// </summary>
        public int Age
        {
            get
            {
                DateTime today = DateTime.Today;
                int age = today.Year - Birthday.Year;
                if (Birthday.Date > today.AddYears(-age))
                {
                    age--;
                }
                return age;
            }
        }

        /// <summary>
        /// The day of the week the birthday falls on this year, in the current culture.
        /// </summary>
        public string WeekDay
        {
            get
            {
                int year = DateTime.Today.Year;
                int day = Math.Min(Birthday.Day, DateTime.DaysInMonth(year, Birthday.Month));
                return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(new DateTime(year, Birthday.Month, day).DayOfWeek);
            }
        }

        /// <summary>
        /// The sign of the zodiac of the birthday.
        /// </summary>
        public string ZodiacSign
        {
            get
            {
                int md = Birthday.Month * 100 + Birthday.Day;
                if (md >= 321 && md <= 419) return "Widder";
                if (md >= 420 && md <= 520) return "Stier";
                if (md >= 521 && md <= 621) return "Zwillinge";
                if (md >= 622 && md <= 722) return "Krebs";
                if (md >= 723 && md <= 822) return "Löwe";
                if (md >= 823 && md <= 922) return "Jungfrau";
                if (md >= 923 && md <= 1022) return "Waage";
                if (md >= 1023 && md <= 1121) return "Skorpion";
                if (md >= 1122 && md <= 1221) return "Schütze";
                if (md >= 1222 || md <= 119) return "Steinbock";
                if (md >= 120 && md <= 218) return "Wassermann";
                return "Fische";
            }
        }

        /// <summary>
        /// True when the user is employed on the day: on or after the entry date and, when a
        /// retirement date is set, not after it.
        /// </summary>
        public bool CheckEmployment(DateTime day)
        {
            DateTime? entryDate = EntryDate;
            if (entryDate.HasValue && day.Date < entryDate.Value.Date)
            {
                return false;
            }
            if (RetirementDate != DateTime.MinValue && day.Date > RetirementDate.Date)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the user works on that day of the week.
        /// </summary>
        public bool IsWorkDay(DayOfWeek day)
        {
            return WorkDays.WeekDays.Contains(day);
        }

        /// <summary>
        /// The working minutes of that day of the week, 0 for a day off.
        /// </summary>
        public int WorkTimeOnDay(DayOfWeek day)
        {
            WorkDay workDay = WorkDays.Find(d => d.DayOfWeek == day);
            return workDay != null ? workDay.WorkTime : 0;
        }
    }
}
