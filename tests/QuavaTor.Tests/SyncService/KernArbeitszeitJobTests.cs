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
            Mitarbeiter ma = CoreTimeAllDay(staff.EmployeeId);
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
        /// The employee has core time the whole day on every day of the week, so that it holds
        /// now, and time tracking on (own settings), with no time stamp yet.
        /// </summary>
        internal static Mitarbeiter CoreTimeAllDay(ulong employeeId)
        {
            AbsenceUser user = MitarbeiterDB.GetUser(employeeId, false, false, false, false, true);
            user.WorkDays = new WorkDayList();
            foreach (WorkWeekDay tag in new[] { WorkWeekDay.Monday, WorkWeekDay.Tuesday, WorkWeekDay.Wednesday, WorkWeekDay.Thursday, WorkWeekDay.Friday, WorkWeekDay.Saturday, WorkWeekDay.Sunday })
            {
                user.WorkDays.Add(new WorkDay(tag, 480));
            }
            WorkDaysDB.SetUserWorkDays(user);
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(employeeId, true);
            EinstellungenDB.MitarbeiterEinstellungenSpeichern(new MitarbeiterEinstellungen
            {
                SwitchAlgemeinEinstellungen = false,
                SwitchUberstundenEinstellungen = false,
                ZeiterfassungAktiv = true,
                ZeiterfassungAktivSeit = new DateTimeOffset(ZeTestDaten.AktivSeit),
                Kernarbeitszeit1Von = 0,
                Kernarbeitszeit1Bis = 24,
                KernArbeitszeit_MailSenden = true,
                UeberstundenVerfall = 0
            }, ma);
            return ma;
        }

        /// <summary>
        /// Switches time tracking on or off in the global settings; returns how it was.
        /// </summary>
        internal static bool SetTimeTracking(bool on)
        {
            GlobaleEinstellungen global = Facade.Instance.ErmittleGlobaleEinstellungen();
            bool before = global.ZeiterfassungAktiv;
            global.ZeiterfassungAktiv = on;
            // The settings dialog always stores an expiry; a new database has none yet.
            global.UeberstundenVerfall = global.UeberstundenVerfall ?? 0;
            Assert.True(Facade.Instance.GlobaleEinstellungenSpeichern(global));
            return before;
        }
    }
}
