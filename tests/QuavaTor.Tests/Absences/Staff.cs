using System;
using System.Drawing;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// A department with a leader and an employee, both with passwords, and the entries the
    /// employee books, as the program's dialogs make them.
    /// </summary>
    internal sealed class Staff
    {
        public const string Password = "Urlaub1";

        public int UnitId;
        public ulong LeaderId;
        public ulong EmployeeId;

        public static Staff NewDepartment(string name)
        {
            Staff staff = new Staff();
            staff.UnitId = AbteilungDB.SetOrganisationalUnit(new AbsenceOrganisationalUnit
            {
                ID = -1,
                Name = name,
                Parent = AbteilungDB.GetAbteilung(0),
                ForeColor = Color.Black,
                BackColor = Color.White
            });
            staff.LeaderId = NewUser(name + "Leitung", staff.UnitId, 2);
            staff.EmployeeId = NewUser(name + "Kraft", staff.UnitId, 0);
            return staff;
        }

        /// <summary>
        /// WndMitarbeiter(unitId).Speichern: a new employee (entry today, no leaving date) made in
        /// its unit and saved with its password; then put at the level in the unit.
        /// </summary>
        public static ulong NewUser(string surname, int unitId, int level)
        {
            AbsenceUser user = new AbsenceUser { OrgUnit = Facade.Instance.GetAbteilung(unitId), EntryDate = DateTime.Today, Visible = true, AppVisible = true };
            user.SurName = surname;
            user.FirstName = "Test";
            user.LoginName = surname.ToLower();
            ulong id = Facade.Instance.AddEmtyUser(user.SurName, user.FirstName);
            Facade.Instance.SetUserOrganisationalUnit(id, unitId, UnitUserType.User, 0, 0, false);
            user.ID = id;
            user.OrgUnit = Facade.Instance.GetUser(id, false, false, false, false, true).OrgUnit;
            Assert.NotEqual(0UL, Facade.Instance.SetUser(user, Password));
            Assert.True(MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = id, OrgUnitLevel = level, UserType = UnitUserType.None }, new OrganisationalUnit { ID = unitId }));
            return id;
        }

        public static void LoginAs(ulong userId)
        {
            string message = "";
            Assert.True(LoginDB.AuthentifiziereBenutzer(userId, userId == 0 ? "" : Password, ref message), message);
        }

        public static CalendarEntryType TypeOfClass(string calClass)
        {
            return CalendarEntryDB.GetCalendarEntryTypes().First(t => t.CalClass == calClass && !t.IsDeleted);
        }

        /// <summary>
        /// A new whole-day entry of the class for the user, written as the entry dialog does: CREATE,
        /// then the chosen status.
        /// </summary>
        public static ulong Book(ulong userId, string calClass, DateTime start, DateTime end, string status)
        {
            return Book(userId, TypeOfClass(calClass), start, end, status);
        }

        public static ulong Book(ulong userId, CalendarEntryType type, DateTime start, DateTime end, string status)
        {
            CalendarEntry entry = new CalendarEntry
            {
                User = MitarbeiterDB.GetUser(userId),
                UserID = userId,
                Type = type,
                EntryStart = start,
                EntryEnd = end,
                EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
            };
            string message = "";
            entry.ID = CalendarEntryDB.SetCalendarEntry(entry, "CREATE", ref message, true, false, "", null);
            Assert.True(entry.ID > 0, message);
            System.Threading.Thread.Sleep(20);
            Assert.Equal(entry.ID, CalendarEntryDB.SetCalendarEntry(entry, status, ref message, true, false, "", null));
            return entry.ID;
        }

        /// <summary>
        /// The change of status the lists of the program make on a stored entry.
        /// </summary>
        public static ulong Decide(ulong entryId, string change, ref string message)
        {
            System.Threading.Thread.Sleep(20);
            CalendarEntry entry = CalendarEntryDB.GetCalendarEntryByID(entryId);
            return CalendarEntryDB.SetCalendarEntry(entry, change, ref message);
        }
    }
}
