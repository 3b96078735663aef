using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Evrolor.Common;
using Evrolor.Common.Core;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The rules of calendar entries: who may make which change of status, the checks before an
    /// entry is saved (rights, deputies, leave left, qualifications), the days an entry counts and
    /// what a colleague may see of it.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Text of a refusal because the year of the entry is locked; the program shows its own
        /// message for it.
        /// </summary>
        internal const string LOCKED_YEAR_ERROR = "LockedYearErr";

        private static readonly string[] ApprovedStates = { CalendarEntryChangeTypes.APPROVAL, CalendarEntryChangeTypes.PARTIALAPPROVAL, CalendarEntryChangeTypes.DEPUTYAPPROVAL };
        private static readonly string[] DeletedStates = { CalendarEntryChangeTypes.CANCELATION, CalendarEntryChangeTypes.CANCELAPPROVAL, CalendarEntryChangeTypes.DISAPPROVAL, CalendarEntryChangeTypes.DEPUTYDISAPPROVAL };

        /// <summary>
        /// The users informed by messages of the last saved change.
        /// </summary>
        private readonly List<string> informedUsers = new List<string>();

        /// <summary>
        /// Whether the logged-in user may make the change on the entry in its stored status. A
        /// refusal puts "LockedYearErr" into message for a locked year; any other reason goes into
        /// message only with withMsg (then also into the action messages) or when not test, as
        /// for a save. A test without withMsg only asks, e.g. which statuses the entry dialog
        /// offers. This check changes nothing either way.
        /// </summary>
        public bool CheckCalendarEntryAction(CalendarEntry calEntry, string calEntryChange, bool withMsg, ref string message, bool test)
        {
            string reason = RefusalOf(calEntry, calEntryChange);
            if (reason == null)
            {
                return true;
            }
            if (withMsg || !test || reason == LOCKED_YEAR_ERROR)
            {
                message = reason;
            }
            if (withMsg && reason != LOCKED_YEAR_ERROR)
            {
                InsertActionInfo(new ActionMessageEX { ActionType = AType.INFORMATION, ShortText = reason, LongText = reason, AssociatedUser = calEntry.User });
            }
            return false;
        }

        /// <summary>
        /// How the logged-in user cancels the entry: CANCELATION directly (entries not yet
        /// approved, own entries that need no approval, and the approvers), CANCELAPPLICATION when
        /// an approved entry has to be cancelled by the approver, empty when the user may not.
        /// </summary>
        public string CheckIfCancelOrCancelApplication(CalendarEntry calEntry)
        {
            AbsenceUser owner = calEntry.User ?? EntryUser(calEntry.UserID, null);
            string status = calEntry.ID > 0 ? ReadLastStatus(calEntry.ID) : calEntry.ActualStatus;
            if (DeletedStates.Contains(status))
            {
                return string.Empty;
            }
            if (MayApproveEntriesOf(owner))
            {
                return CalendarEntryChangeTypes.CANCELATION;
            }
            if (!MayEditEntriesOf(owner))
            {
                return string.Empty;
            }
            bool approved = ApprovedStates.Contains(status) || status == CalendarEntryChangeTypes.CANCELAPPLICATION;
            if (!approved || !ApprovalSettingFor(owner.ID, calEntry.Type).ApprovalNeeded)
            {
                return CalendarEntryChangeTypes.CANCELATION;
            }
            return CalendarEntryChangeTypes.CANCELAPPLICATION;
        }

        private string RefusalOf(CalendarEntry entry, string change)
        {
            AbsenceUser owner = entry.User ?? EntryUser(entry.UserID, null);
            if (IsLockedYear(entry.EntryStart.Year) || IsLockedYear(entry.EntryEnd.Year))
            {
                return LOCKED_YEAR_ERROR;
            }
            string status = entry.ID > 0 ? ReadLastStatus(entry.ID) : null;
            bool isNew = entry.ID == 0;
            bool fresh = status == null || status == CalendarEntryChangeTypes.CREATE || status == CalendarEntryChangeTypes.PLAN;
            bool open = status == CalendarEntryChangeTypes.APPLICATION || status == CalendarEntryChangeTypes.PARTIALAPPROVAL || status == CalendarEntryChangeTypes.DEPUTYAPPROVAL;
            bool deleted = DeletedStates.Contains(status);
            bool owns = owner.ID == LoggedUser.ID;
            string notAllowed = Text("Sie dürfen diese Änderung an dem Eintrag nicht vornehmen.", "You may not make this change to the entry.");
            string wrongState = Text("Der Eintrag hat dafür nicht den richtigen Status.", "The entry does not have the status for this.");
            switch (change)
            {
                case CalendarEntryChangeTypes.CREATE:
                    if (!isNew)
                    {
                        return wrongState;
                    }
                    return MayEditEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.CHANGE:
                case CalendarEntryChangeTypes.DELETE:
                    if (isNew)
                    {
                        return wrongState;
                    }
                    return MayEditEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.PLAN:
                    if (!fresh)
                    {
                        return wrongState;
                    }
                    return MayEditEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.APPLICATION:
                    if (!fresh && status != CalendarEntryChangeTypes.APPLICATION)
                    {
                        return wrongState;
                    }
                    if (!MayEditEntriesOf(owner))
                    {
                        return notAllowed;
                    }
                    if ((entry.Deputy == null || entry.Deputy.ID == 0) && ApprovalSettingFor(owner.ID, entry.Type).DeputyNeeded)
                    {
                        return Text("Für diesen Eintrag ist eine Vertretung anzugeben.", "This entry needs a deputy.");
                    }
                    return null;
                case CalendarEntryChangeTypes.APPROVAL:
                    if (!fresh && !open && status != CalendarEntryChangeTypes.CANCELAPPLICATION && status != CalendarEntryChangeTypes.APPROVAL)
                    {
                        return wrongState;
                    }
                    return MayApproveEntriesOf(owner) || (owns && !ApprovalSettingFor(owner.ID, entry.Type).ApprovalNeeded) ? null : notAllowed;
                case CalendarEntryChangeTypes.PARTIALAPPROVAL:
                    if (status != CalendarEntryChangeTypes.APPLICATION && status != CalendarEntryChangeTypes.DEPUTYAPPROVAL)
                    {
                        return wrongState;
                    }
                    return MayApproveEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.DISAPPROVAL:
                    if (isNew || deleted)
                    {
                        return wrongState;
                    }
                    return MayApproveEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.DEPUTYAPPROVAL:
                case CalendarEntryChangeTypes.DEPUTYDISAPPROVAL:
                    if (status != CalendarEntryChangeTypes.APPLICATION && status != CalendarEntryChangeTypes.PARTIALAPPROVAL)
                    {
                        return wrongState;
                    }
                    return entry.isDeputy(LoggedUser.ID) || IsAdministrator() ? null : notAllowed;
                case CalendarEntryChangeTypes.CANCELAPPLICATION:
                    if (isNew || deleted || status == CalendarEntryChangeTypes.CANCELAPPLICATION)
                    {
                        return wrongState;
                    }
                    return MayEditEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.CANCELAPPROVAL:
                    if (status != CalendarEntryChangeTypes.CANCELAPPLICATION)
                    {
                        return wrongState;
                    }
                    return MayApproveEntriesOf(owner) ? null : notAllowed;
                case CalendarEntryChangeTypes.CANCELATION:
                    if (isNew || deleted)
                    {
                        return wrongState;
                    }
                    return CheckIfCancelOrCancelApplication(entry) == CalendarEntryChangeTypes.CANCELATION ? null : notAllowed;
                default:
                    return Text("Unbekannte Änderung: ", "Unknown change: ") + change;
            }
        }

        internal bool IsAdministrator()
        {
            return LoggedUser.ID == 0 || LoggedUser.HasAuthorisation(UM4Right.ADMIN.Description()) || LoggedUser.HasAuthorisation(UM4Right.AllRights.Description());
        }

        /// <summary>
        /// The administrator and the leaders and assistants responsible for the user decide on
        /// the user's entries; on their own entries only when managers may approve their own
        /// (global MANAGER_CAN_APPROVE_OWN_ENTRIES).
        /// </summary>
        internal bool MayApproveEntriesOf(User user)
        {
            if (IsAdministrator())
            {
                return true;
            }
            if (user.ID == LoggedUser.ID)
            {
                return GetGlobalParameter(UM4GlobaleEinstellung.MANAGER_CAN_APPROVE_OWN_ENTRIES.Description(), true) == "1"
                    && GetLeaderOrgUnitOfUser(LoggedUser.ID, 3).Count > 0;
            }
            return GetResponsibleUsersForUser(user).Any(u => u.ID == LoggedUser.ID);
        }

        /// <summary>
        /// Own entries, those of users the logged-in user decides on, and with the right to do so
        /// those of colleagues.
        /// </summary>
        internal bool MayEditEntriesOf(User user)
        {
            return user.ID == LoggedUser.ID || MayApproveEntriesOf(user)
                || LoggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description())
                || LoggedUser.HasAuthorisation(UM4Right.EditAllAbsenceOfThisOrgUnit.Description());
        }

        /// <summary>
        /// The level a global "..._ACTION" parameter asks for: "0" none, "2" forbid, else warn.
        /// </summary>
        private EntryCreationWarningLevel ActionLevel(UM4GlobaleEinstellung parameter)
        {
            string value = GetGlobalParameter(parameter.Description(), true);
            if (value == "0")
            {
                return EntryCreationWarningLevel.OK;
            }
            return value == "2" ? EntryCreationWarningLevel.FORBIDDEN : EntryCreationWarningLevel.BOOKING_CAN_CONTINUE;
        }

        private EntryCreationWarningLevel Warn(EntryCreationWarningLevel level, AbsenceUser user, string text)
        {
            if (level != EntryCreationWarningLevel.OK)
            {
                InsertActionInfo(new ActionMessageEX { ActionType = level == EntryCreationWarningLevel.FORBIDDEN ? AType.INFORMATION : AType.QUESTION, ShortText = text, LongText = text, AssociatedUser = user });
            }
            return level;
        }

        /// <summary>
        /// Whether the logged-in user may book the entry for entryUser: the right to book for the
        /// user, the user's employment (OUTSIDE_OF_EMPLOYMENT_DATES) and the users who must not be
        /// absent at the same time (COLLIDES_WITH_ABSENCE_EXCLUSIONS_ACTION); users booked in the
        /// same go (seriesUsers) do not count as colliding.
        /// </summary>
        public EntryCreationWarningLevel TestEntryCreateRights(CalendarEntry calendarEntryTemplate, AbsenceUser entryUser, IEnumerable<User> seriesUsers)
        {
            if (!MayEditEntriesOf(entryUser))
            {
                return Warn(EntryCreationWarningLevel.FORBIDDEN, entryUser, string.Format(Text("Sie dürfen für {0} keine Einträge anlegen.", "You may not make entries for {0}."), entryUser.UserFullName));
            }
            EntryCreationWarningLevel level = EntryCreationWarningLevel.OK;
            if (!entryUser.CheckEmployment(calendarEntryTemplate.EntryStart) || !entryUser.CheckEmployment(calendarEntryTemplate.EntryEnd))
            {
                level |= Warn(ActionLevel(UM4GlobaleEinstellung.OUTSIDE_OF_EMPLOYMENT_DATES), entryUser,
                    string.Format(Text("Der Eintrag liegt außerhalb der Beschäftigungszeit von {0}.", "The entry lies outside the employment of {0}."), entryUser.UserFullName));
            }
            if (calendarEntryTemplate.Type != null && calendarEntryTemplate.Type.IsAbsence)
            {
                HashSet<ulong> together = new HashSet<ulong>((seriesUsers ?? new User[0]).Select(u => u.ID));
                foreach (AbsenceUser excluded in GetExclusionUsers(entryUser.ID).Where(u => !together.Contains(u.ID)))
                {
                    if (ReadEntriesOfUser(excluded.ID, calendarEntryTemplate.EntryStart.Date, EndOfDay(calendarEntryTemplate.EntryEnd)).Any(e => !e.IsDeleted && e.Type.IsAbsence && e.ID != calendarEntryTemplate.ID && e.collidesWith(calendarEntryTemplate, true)))
                    {
                        level |= Warn(ActionLevel(UM4GlobaleEinstellung.COLLIDES_WITH_ABSENCE_EXCLUSIONS_ACTION), entryUser,
                            string.Format(Text("{0} ist in dieser Zeit abwesend.", "{0} is absent at that time."), excluded.UserFullName));
                    }
                }
            }
            return level;
        }

        /// <summary>
        /// Whether a leave entry takes more days than the user has left in its year (requested
        /// leave counts too when CALCULATE_LEAVE_REQUESTS is set): then a question the user may
        /// answer with "don't ask again", and booking can continue.
        /// </summary>
        public EntryCreationWarningLevel EntryExceeds(CalendarEntry calEntryTemplate, AbsenceUser usr)
        {
            if (!IsLeaveType(calEntryTemplate.Type))
            {
                return EntryCreationWarningLevel.OK;
            }
            int year = calEntryTemplate.EntryStart.Year;
            VacationYearStatistics statistics = GetVacationYearStatisticsForUserWithIDAddMissing(usr.ID, year, AbsenceManagementUtil.EndOfYear(year));
            decimal left = statistics.LeaveRemaining;
            if (GetGlobalParameter(UM4GlobaleEinstellung.CALCULATE_LEAVE_REQUESTS.Description(), true) == "1")
            {
                left -= statistics.LeaveSubtractionsRequestedEndYear;
            }
            CalendarEntry probe = calEntryTemplate.DeepClone();
            probe.User = usr;
            probe.UserID = usr.ID;
            decimal days = EntryDaysCalculate(probe).Sum(d => d.DayMultiplier);
            if (calEntryTemplate.ID > 0)
            {
                left += statistics.UserEntries.Where(e => e.ID == calEntryTemplate.ID && !e.IsDeleted).Sum(e => e.UrlaubsAbZug);
            }
            if (days <= left)
            {
                return EntryCreationWarningLevel.OK;
            }
            string text = string.Format(Text("Der Eintrag nimmt {0:0.##} Urlaubstage, {1} hat im Jahr {2} noch {3:0.##}.", "The entry takes {0:0.##} days of leave, {1} has {3:0.##} left in {2}."), days, usr.UserFullName, year, left);
            InsertActionInfo(new ActionMessageEX { ActionType = AType.QUESTION, ShortText = text, LongText = text, AssociatedUser = usr, dontAskTyp = ActionMessageTyp.entryExceedsLimit });
            return EntryCreationWarningLevel.BOOKING_CAN_CONTINUE;
        }

        /// <summary>
        /// Whether a deputy of the entry is absent while the entry lasts
        /// (COLLIDES_WITH_DEPUTY_ACTION); deputyEntryList holds the deputies' entries.
        /// </summary>
        public EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser, CalendarEntryList deputyEntryList)
        {
            EntryCreationWarningLevel level = EntryCreationWarningLevel.OK;
            foreach (AbsenceUser deputy in DeputiesOf(calEntry))
            {
                if (deputyEntryList.Any(e => e.UserID == deputy.ID && e.ID != calEntry.ID && !e.IsDeleted && e.Type != null && e.Type.IsAbsence && e.collidesWith(calEntry, true)))
                {
                    level |= Warn(ActionLevel(UM4GlobaleEinstellung.COLLIDES_WITH_DEPUTY_ACTION), entryUser,
                        string.Format(Text("Die Vertretung {0} ist in dieser Zeit abwesend.", "The deputy {0} is absent at that time."), deputy.UserFullName));
                }
            }
            return level;
        }

        public EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser)
        {
            CalendarEntryList deputyEntries = new CalendarEntryList();
            foreach (AbsenceUser deputy in DeputiesOf(calEntry))
            {
                deputyEntries.AddRange(ReadEntriesOfUser(deputy.ID, calEntry.EntryStart.Date, EndOfDay(calEntry.EntryEnd)));
            }
            return TestForDeputyCollisions(calEntry, entryUser, deputyEntries);
        }

        /// <summary>
        /// The other direction: whether the entry's user is the deputy of a colleague who is
        /// absent at the same time.
        /// </summary>
        public EntryCreationWarningLevel TestForDeputyCollisionsRG(CalendarEntry calEntry)
        {
            if (calEntry.Type == null || !calEntry.Type.IsAbsence)
            {
                return EntryCreationWarningLevel.OK;
            }
            AbsenceUser user = calEntry.User ?? EntryUser(calEntry.UserID, null);
            EntryCreationWarningLevel level = EntryCreationWarningLevel.OK;
            foreach (CalendarEntry other in GetCalendarEntriesOfDeputies(new[] { user }, calEntry.EntryStart, calEntry.EntryEnd, true, true, false))
            {
                if (other.ID != calEntry.ID && !other.IsDeleted && other.Type.IsAbsence && other.collidesWith(calEntry, true))
                {
                    level |= Warn(ActionLevel(UM4GlobaleEinstellung.COLLIDES_WITH_DEPUTY_ACTION), user,
                        string.Format(Text("{0} vertritt in dieser Zeit {1}.", "{0} is the deputy of {1} at that time."), user.UserFullName, other.User.UserFullName));
                }
            }
            return level;
        }

        private static IEnumerable<AbsenceUser> DeputiesOf(CalendarEntry entry)
        {
            return new[] { entry.Deputy, entry.Deputy2, entry.Deputy3, entry.Deputy4, entry.Deputy5 }.Where(d => d != null && d.ID != 0 && d.ID != entry.UserID);
        }

        /// <summary>
        /// Whether enough holders of each qualification stay present on the days when the users
        /// are absent for the given spans: a qualification with an availability of n percent needs
        /// n percent of its holders present. The qualifications short of that go to errors;
        /// withMessages also tells the user. The level follows DOES_NOT_FULFILL_QUALIFICATIONS_ACTION.
        /// </summary>
        public EntryCreationWarningLevel TestSkillAttendanceOnDates(List<DateTime> dates, Dictionary<ulong, List<Tuple<DateTime, DateTime>>> userExclusionsTimespans, ref List<Skill> errors, bool withMessages)
        {
            if (errors == null)
            {
                errors = new List<Skill>();
            }
            foreach (Skill skill in GetSkills().Where(s => s.Active && s.Availability > 0))
            {
                List<ulong> holders = GetSkillDistribution(skill).Select(p => p.Key.ID).ToList();
                if (holders.Count == 0)
                {
                    continue;
                }
                foreach (DateTime day in dates.Select(d => d.Date).Distinct())
                {
                    int absent = 0;
                    foreach (ulong holder in holders)
                    {
                        List<Tuple<DateTime, DateTime>> spans;
                        bool willBeAbsent = userExclusionsTimespans != null && userExclusionsTimespans.TryGetValue(holder, out spans) && spans.Any(s => s.Item1.Date <= day && s.Item2.Date >= day);
                        if (willBeAbsent || ReadEntriesOfUser(holder, day, EndOfDay(day)).Any(e => !e.IsDeleted && e.Type.IsAbsence))
                        {
                            absent++;
                        }
                    }
                    if ((holders.Count - absent) * 100 < skill.Availability * holders.Count)
                    {
                        if (!errors.Any(s => s.ID == skill.ID))
                        {
                            errors.Add(skill);
                        }
                        break;
                    }
                }
            }
            if (errors.Count == 0)
            {
                return EntryCreationWarningLevel.OK;
            }
            EntryCreationWarningLevel level = ActionLevel(UM4GlobaleEinstellung.DOES_NOT_FULFILL_QUALIFICATIONS_ACTION);
            if (withMessages)
            {
                Warn(level, null, Text("Nicht genug anwesend mit: ", "Not enough present with: ") + string.Join(", ", errors.Select(s => s.Name)));
            }
            return level;
        }

        /// <summary>
        /// The days of the entry and what each counts: 1 for a work day of the user, 0.5 for a
        /// half day, a holiday its subtraction value, 0 for days off and days outside employment;
        /// with the partial deduction of the user a work day counts its percentage.
        /// </summary>
        public List<CalendarEntryDay> EntryDaysCalculate(CalendarEntry calEntry)
        {
            AbsenceUser user = calEntry.User ?? EntryUser(calEntry.UserID, null);
            return CalculateEntryDays(calEntry, DayRulesOf(user));
        }

        internal class DayRules
        {
            public AbsenceUser User;
            public Dictionary<DayOfWeek, WorkDay> WorkDays = new Dictionary<DayOfWeek, WorkDay>();
            public List<CalendarDate> Holidays = new List<CalendarDate>();
        }

        /// <summary>
        /// The user's work days (Monday to Friday when none are set) and holidays.
        /// </summary>
        internal DayRules DayRulesOf(AbsenceUser user)
        {
            DayRules rules = new DayRules { User = user };
            foreach (WorkDay day in (user.ID == 0 ? new WorkDayList() : GetUserWorkDays(user)).Where(d => d.WorkTime > 0))
            {
                rules.WorkDays[(DayOfWeek)((int)day.WeekDay % 7)] = day;
            }
            if (rules.WorkDays.Count == 0)
            {
                for (int weekDay = 1; weekDay <= 5; weekDay++)
                {
                    rules.WorkDays[(DayOfWeek)weekDay] = new WorkDay((WorkWeekDay)weekDay, 480);
                }
            }
            rules.Holidays = GetHolidayListOfUser(user);
            return rules;
        }

        internal static List<CalendarEntryDay> CalculateEntryDays(CalendarEntry entry, DayRules rules)
        {
            List<CalendarEntryDay> days = new List<CalendarEntryDay>();
            for (DateTime day = entry.EntryStart.Date; day <= entry.EntryEnd.Date; day = day.AddDays(1))
            {
                decimal multiplier = 0m;
                WorkDay workDay;
                if (rules.User.CheckEmployment(day) && rules.WorkDays.TryGetValue(day.DayOfWeek, out workDay))
                {
                    multiplier = 1m;
                    CalendarDate holiday = rules.Holidays.FirstOrDefault(h => h.GetHolidayValue(day.Year) == day);
                    if (holiday != null)
                    {
                        multiplier = holiday.VacationSubtractionValue;
                    }
                    if (entry.GetEntryDayTime(day) != CalendarEntry.DayTimeAllDay)
                    {
                        multiplier *= 0.5m;
                    }
                    if (rules.User.IstUrlaubsTeilAbzugAktiv && workDay.AbzugProzent > 0)
                    {
                        multiplier = multiplier * workDay.AbzugProzent / 100m;
                    }
                }
                days.Add(new CalendarEntryDay { DayDate = day, DayMultiplier = multiplier });
            }
            return days;
        }

        /// <summary>
        /// Makes room for collidingEntry in adjustedEntry: the part before stays in the entry, the
        /// part after becomes a new entry with the same status, an entry wholly covered is
        /// cancelled. Returns the ID of the adjusted entry, 0 when they do not collide.
        /// </summary>
        public ulong AdjustCollidingEntry(CalendarEntry adjustedEntry, CalendarEntry collidingEntry)
        {
            if (adjustedEntry.ID == 0 || !adjustedEntry.collidesWith(collidingEntry, true))
            {
                return 0;
            }
            string message = string.Empty;
            CalendarEntry stored = GetCalendarEntryByID(adjustedEntry.ID, true);
            string status = stored.ActualStatus;
            bool before = stored.EntryStart.Date < collidingEntry.EntryStart.Date || (stored.EntryStart.Date == collidingEntry.EntryStart.Date && collidingEntry.IsFirstDayAfternoon() && !stored.IsFirstDayAfternoon());
            bool after = stored.EntryEnd.Date > collidingEntry.EntryEnd.Date || (stored.EntryEnd.Date == collidingEntry.EntryEnd.Date && collidingEntry.GetEntryDayTime(collidingEntry.EntryEnd) == CalendarEntry.DayTimeMorning && stored.GetEntryDayTime(stored.EntryEnd) == CalendarEntry.DayTimeAllDay);
            if (!before && !after)
            {
                SetCalendarEntry(stored, CalendarEntryChangeTypes.CANCELATION, false, ref message, false, "", null, false, true, null, true);
                return stored.ID;
            }
            if (after)
            {
                CalendarEntry rest = stored.DeepClone();
                rest.ID = 0;
                rest.ChangeEntries = new List<CalendarEntryChange>();
                if (collidingEntry.GetEntryDayTime(collidingEntry.EntryEnd) == CalendarEntry.DayTimeMorning)
                {
                    rest.EntryStart = collidingEntry.EntryEnd.Date;
                    rest.StartNachmittag = true;
                }
                else
                {
                    rest.EntryStart = collidingEntry.EntryEnd.Date.AddDays(1);
                    rest.StartNachmittag = false;
                }
                NormaliseDayTime(rest);
                SetCalendarEntry(rest, CalendarEntryChangeTypes.CREATE, false, ref message, false, "", null, false, true, null, false);
                if (!string.IsNullOrEmpty(status) && status != CalendarEntryChangeTypes.CREATE)
                {
                    SetCalendarEntry(rest, status, false, ref message, false, "", null, false, true, null, false);
                }
            }
            if (before)
            {
                if (collidingEntry.IsFirstDayAfternoon())
                {
                    stored.EntryEnd = collidingEntry.EntryStart.Date;
                    stored.EndVormittag = true;
                }
                else
                {
                    stored.EntryEnd = collidingEntry.EntryStart.Date.AddDays(-1);
                    stored.EndVormittag = false;
                }
                NormaliseDayTime(stored);
            }
            else
            {
                stored.EntryStart = collidingEntry.GetEntryDayTime(collidingEntry.EntryEnd) == CalendarEntry.DayTimeMorning ? collidingEntry.EntryEnd.Date : collidingEntry.EntryEnd.Date.AddDays(1);
                stored.StartNachmittag = collidingEntry.GetEntryDayTime(collidingEntry.EntryEnd) == CalendarEntry.DayTimeMorning;
                NormaliseDayTime(stored);
            }
            SetCalendarEntry(stored, CalendarEntryChangeTypes.CHANGE, false, ref message, false, "", null, false, true, null, true);
            return stored.ID;
        }

        /// <summary>
        /// A one-day entry keeps its half day in the day time, a longer one in the flags.
        /// </summary>
        private static void NormaliseDayTime(CalendarEntry entry)
        {
            if (entry.EntryStart.Date == entry.EntryEnd.Date)
            {
                if (entry.StartNachmittag)
                {
                    entry.EntryDayTime = new CalendarEntryDayTime(CalendarEntry.DayTimeAfternoon, CalendarEntry.DayTimeAfternoon);
                }
                else if (entry.EndVormittag)
                {
                    entry.EntryDayTime = new CalendarEntryDayTime(CalendarEntry.DayTimeMorning, CalendarEntry.DayTimeMorning);
                }
                entry.StartNachmittag = false;
                entry.EndVormittag = false;
            }
            else
            {
                entry.EntryDayTime = new CalendarEntryDayTime(CalendarEntry.DayTimeAllDay, CalendarEntry.DayTimeAllDay);
            }
        }

        /// <summary>
        /// The entry as the logged-in user may see it: a sickness entry of a colleague the user is
        /// not responsible for (without the right to see all sickness) shows only as absence, its
        /// comment hidden. Types that ignore the visibility are always shown.
        /// </summary>
        public CalendarEntry ReplaceWithAbsencePresence(CalendarEntry calEntry)
        {
            if (calEntry.Type == null || calEntry.Type.IgnoreVisibleALTA || !calEntry.Type.IsSickness || calEntry.UserID == LoggedUser.ID
                || LoggedUser.HasAuthorisation(UM4Right.ViewAllAbsenceSicknessInfo.Description()) || MayApproveEntriesOf(calEntry.User ?? EntryUser(calEntry.UserID, null)))
            {
                return calEntry;
            }
            CalendarEntry shown = calEntry.DeepClone();
            shown.Type = new CalendarEntryType
            {
                ID = calEntry.Type.ID,
                AbsName = calEntry.Type.IsAbsence ? Text("Abwesend", "Absent") : Text("Anwesend", "Present"),
                ClassLabel = new CalendarEntryClass(Text("Abwesenheit", "Absence"), calEntry.Type.IsAbsence ? "ABSENCE" : "PRESENCE"),
                IsAbsence = calEntry.Type.IsAbsence,
                VisibleInApp = calEntry.Type.VisibleInApp,
                ForeColor = calEntry.Type.ForeColor,
                BackColor = unchecked((int)0xFFC0C0C0),
                prioritaet = calEntry.Type.prioritaet
            };
            shown.Comment = null;
            return shown;
        }

        /// <summary>
        /// Empties the action messages and the list of informed users.
        /// </summary>
        public void ClearActionMessageList()
        {
            lock (actionMessageList)
            {
                actionMessageList.Clear();
            }
            lock (informedUsers)
            {
                informedUsers.Clear();
            }
        }

        /// <summary>
        /// The users the last change informed, by name, separated by commas.
        /// </summary>
        public string GetHasBeenInformed()
        {
            lock (informedUsers)
            {
                return string.Join(", ", informedUsers);
            }
        }

        /// <summary>
        /// Presence of the user on the day for the out-of-office reply: 0 away all day (an
        /// absence of an out-of-office type, or no work day), 1 present, 2 away only in the
        /// morning, 3 away only in the afternoon.
        /// </summary>
        public int UserOOFPresenteTime(AbsenceUser user, DateTime searchDate)
        {
            DateTime day = searchDate.Date;
            DayRules rules = DayRulesOf(user);
            if (!rules.WorkDays.ContainsKey(day.DayOfWeek) || rules.Holidays.Any(h => h.GetHolidayValue(day.Year) == day && h.VacationSubtractionValue == 0m))
            {
                return 0;
            }
            bool morning = false;
            bool afternoon = false;
            foreach (CalendarEntry entry in ReadEntriesOfUser(user.ID, day, EndOfDay(day)))
            {
                if (entry.IsDeleted || !entry.Type.OutOfOfficeMail || !(entry.IsCompleted || entry.IsApplication))
                {
                    continue;
                }
                string part = entry.GetEntryDayTime(day);
                morning |= part != CalendarEntry.DayTimeAfternoon;
                afternoon |= part != CalendarEntry.DayTimeMorning;
            }
            if (morning && afternoon)
            {
                return 0;
            }
            if (morning)
            {
                return 2;
            }
            return afternoon ? 3 : 1;
        }
    }
}
