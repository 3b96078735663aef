using System;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using MimeKit;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using QuavaTor.Tests.Zeiterfassung;
using Xunit;

namespace QuavaTor.Tests.SyncService
{
    [Collection("Database")]
    public class KernArbeitszeitJobTests : IDisposable
    {
        private readonly ServiceHost host;

        public KernArbeitszeitJobTests(DatabaseFixture db)
        {
            host = new ServiceHost(db);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void AnEmployeeNotClockedInDuringCoreTimeIsReportedToTheLeaderUntilClockedIn()
        {
            Staff staff = Staff.NewDepartment("Werkstatt");
            MailJobTests.SetEmail(staff.LeaderId, "werkstatt.leitung@firma.test");
            Mitarbeiter ma = CoreTimeAllDay(staff.UnitId, staff.EmployeeId);
            bool zeAktiv = SetTimeTracking(true);
            try
            {
                Facade.Instance.AddKernArbeitsZeit_Sofort();
                host.Cycle();

                Assert.Equal(KernArbeitsZeitStatus.Abwesend, Facade.Instance.GetLastKernStatus(staff.EmployeeId).Status);
                MimeMessage mail = Assert.Single(host.MailsTo("werkstatt.leitung@firma.test"));
                Assert.Equal("Kernarbeitszeit: Test WerkstattKraft", mail.Subject);

                ZeTestDaten.Buche(ma, DateTime.Now.AddMinutes(-1), true);
                Facade.Instance.AddKernArbeitsZeit_Sofort();
                host.Cycle();

                Assert.Equal(KernArbeitsZeitStatus.Anwesend, Facade.Instance.GetLastKernStatus(staff.EmployeeId).Status);
                Assert.Single(host.MailsTo("werkstatt.leitung@firma.test"));
            }
            finally
            {
                SetTimeTracking(zeAktiv);
            }
        }

        /// <summary>
        /// The employee works on every day of the week and its department has time tracking on
        /// and core time the whole day (as far as the window's time pickers reach: 00:01 to
        /// 23:59), so that it holds now; the employee's own settings are left as the employee
        /// window leaves them; no time stamp yet.
        /// </summary>
        internal static Mitarbeiter CoreTimeAllDay(int unitId, ulong employeeId)
        {
            AbsenceUser user = MitarbeiterDB.GetUser(employeeId, false, false, false, false, true);
            user.WorkDays = new WorkDayList();
            foreach (WorkWeekDay tag in new[] { WorkWeekDay.Monday, WorkWeekDay.Tuesday, WorkWeekDay.Wednesday, WorkWeekDay.Thursday, WorkWeekDay.Friday, WorkWeekDay.Saturday, WorkWeekDay.Sunday })
            {
                user.WorkDays.Add(new WorkDay(tag, 480));
            }
            WorkDaysDB.SetUserWorkDays(user);
            DepartmentTimeTracking(unitId, ZeTestDaten.AktivSeit, 1 / 60.0, 23 + 59 / 60.0);
            return MitarbeiterDB.GetMitarbeiter(employeeId, true);
        }

        /// <summary>
        /// WndAbteilung: its settings loaded (Aktualisieren(true)), the general switch unticked
        /// (Aktualisieren(false) shows the unit's own values), time tracking ticked with its start
        /// and the core time entered, saved (saveZE).
        /// </summary>
        internal static void DepartmentTimeTracking(int unitId, DateTime since, double? coreFrom = null, double? coreTo = null)
        {
            AbteilungEinstellungen geladen = Facade.Instance.ErmittleAbteilungsEinstellungenHierarchisch((ulong)unitId);
            AbteilungEinstellungen einstellungen = Facade.Instance.GetAbteilungEinstellungenForTemp((ulong)unitId, false, geladen.SwitchUberstundenEinstellungen);
            einstellungen.ZeiterfassungAktiv = true;
            einstellungen.ZeiterfassungAktivSeit = new DateTimeOffset(since);
            einstellungen.Kernarbeitszeit1Von = coreFrom;
            einstellungen.Kernarbeitszeit1Bis = coreTo;
            Assert.True(Facade.Instance.AbteilungEinstellungenSpeichern(einstellungen, new Abteilung(unitId, "")));
        }

        /// <summary>
        /// ucZeGlobaleEinstellungen: time tracking switched on or off, saved, the caches read
        /// again; returns how it was.
        /// </summary>
        internal static bool SetTimeTracking(bool on)
        {
            GlobaleEinstellungen global = Facade.Instance.ErmittleGlobaleEinstellungen();
            bool before = global.ZeiterfassungAktiv;
            global.ZeiterfassungAktiv = on;
            Assert.True(Facade.Instance.GlobaleEinstellungenSpeichern(global));
            Facade.Instance.CacheUpdate_Globale();
            return before;
        }
    }
}
