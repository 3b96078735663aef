using System;
using System.Drawing;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace QuavaTor.Tests.Zeiterfassung
{
    /// <summary>
    /// Employees with time tracking, made the way the program makes them: the user as the tests of
    /// the user management make it, put into a department of its own, the work days (Monday to Friday) through WorkDaysDB, the settings through
    /// EinstellungenDB; each in its own department so that its break rules are its own.
    /// </summary>
    internal static class ZeTestDaten
    {
        public static readonly DateTime AktivSeit = new DateTime(2023, 1, 1);

        public static SingletonBusinessFacade Ze
        {
            get { return SingletonBusinessFacade.Instance; }
        }

        public static Mitarbeiter NeuerMitarbeiter(string name, int minutenProTag = 480, Action<MitarbeiterEinstellungen> einstellungen = null)
        {
            AbsenceOrganisationalUnit abteilung = new AbsenceOrganisationalUnit
            {
                ID = -1,
                Name = "Abteilung " + name,
                Parent = AbteilungDB.GetAbteilung(0),
                ForeColor = Color.Black,
                BackColor = Color.White
            };
            int abteilungId = AbteilungDB.SetOrganisationalUnit(abteilung);

            ulong id = UserManagement.Employees.Create(name);
            MitarbeiterDB.SetUserOrganisationalUnit(new EvroLor.UserManagement.User { ID = id, OrgUnitLevel = 0, UserType = EvroLor.UserManagement.UnitUserType.None },
                new EvroLor.UserManagement.OrganisationalUnit { ID = abteilungId });
            AbsenceUser user = MitarbeiterDB.GetUser(id, false, false, false, false, true);
            user.WorkDays = new WorkDayList();
            foreach (WorkWeekDay tag in new[] { WorkWeekDay.Monday, WorkWeekDay.Tuesday, WorkWeekDay.Wednesday, WorkWeekDay.Thursday, WorkWeekDay.Friday })
            {
                user.WorkDays.Add(new WorkDay(tag, minutenProTag));
            }
            WorkDaysDB.SetUserWorkDays(user);

            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(id, true);
            MitarbeiterEinstellungen me = new MitarbeiterEinstellungen
            {
                SwitchAlgemeinEinstellungen = false,
                SwitchUberstundenEinstellungen = false,
                ZeiterfassungAktiv = true,
                ZeiterfassungAktivSeit = new DateTimeOffset(AktivSeit),
                MinusstundenVerrechnen = true,
                UeberstundenVerfall = 0
            };
            if (ma.ID == 0 || ma.OrgUnit == null || ma.OrgUnit.ID != abteilungId)
            {
                throw new InvalidOperationException("the test employee was not made in its own department");
            }
            einstellungen?.Invoke(me);
            EinstellungenDB.MitarbeiterEinstellungenSpeichern(me, ma);
            Ze.CacheUpdate_Mitarbeiter(id);
            return MitarbeiterDB.GetMitarbeiter(id, true);
        }

        /// <summary>
        /// Books a start or end of the type for the employee as the terminal does.
        /// </summary>
        public static long Buche(Mitarbeiter ma, DateTime zeitpunkt, bool istStart, int typ = 0)
        {
            LoginInfo login = new LoginInfo { LoggedUser = Ze.GetUserByID((long)ma.ID, true), TimeStamp = new DateTimeOffset(zeitpunkt) };
            TimeTableEntryRequest request = new TimeTableEntryRequest
            {
                UserID = ma.ID,
                TimeStamp = new DateTimeOffset(zeitpunkt),
                IsStart = istStart,
                TypeID = typ
            };
            return Ze.SetManualTimeStamp(login, request, "Test").Value;
        }

        public static AuswertungMonatsberichtTagDto Tag(Mitarbeiter ma, DateTime tag)
        {
            return Ze.ErmittleTagesdaten(ma, tag, null, null, null, null, null, null, null, null);
        }
    }
}
