/*
 * Tests the fingerprint terminal jobs. The finger job pulls punches from a FingerTerminal and
 * books them as time stamps. The daily delete keeps the terminal's records when one punch cannot
 * be booked. The employees assigned to a reader are stored, changed and removed. Each test
 * connects a reader whose address and machine id match the terminal set up for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.API.FP9200;
using EvroLor.Utils.SyncService;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using QuavaTor.Tests.Zeiterfassung;
using Xunit;

namespace QuavaTor.Tests.SyncService
{
    [Collection("Database")]
    public class FingerJobTests : IDisposable
    {
        private readonly ServiceHost host;

        public FingerJobTests(DatabaseFixture db)
        {
            host = new ServiceHost(db);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheFingerJobBooksAPunchOfTheTerminalAsATimeStamp()
        {
            ServiceHost.Setting(SyncSettingsTyp.Finger, SyncSettingsEnum.Enabled, "True");
            // Terminal and reader carry the same address and machine id 7, so the job reads the
            // punch from this terminal.
            FingerTerminal terminal = FingerTerminal.At("terminal-lager");
            terminal.MachineId = 7;
            Facade.Instance.ConnectFingerReader(new FingerReader { IPAddress = "terminal-lager", MachineId = 7, Name = "Lager Eingang" });
            ulong employee = Staff.NewUser("Lagerist", 0, 0);
            // A punch at 07:58 today in local time, compared exactly with the stamp read back.
            DateTimeOffset punch = new DateTimeOffset(DateTime.Today.AddHours(7).AddMinutes(58));
            terminal.Punch(employee, BuchungTyp.Login, punch);

            // AddFingerJob must report success; the cycle then runs the queued job.
            Assert.True(Facade.Instance.AddFingerJob());
            host.Cycle();

            // Searches one hour either side of the punch; Single fails on a missing or duplicate
            // stamp, and a Login punch must book as a start.
            ZeiterfassungZeitstempel stamp = Assert.Single(SingletonBusinessFacade.Instance.getZeitstempelFuerNurTag(employee, punch.AddHours(-1), punch.AddHours(1)));
            Assert.Equal(punch, stamp.TimeStamp);
            Assert.True(stamp.IstStart);
            // After the run, no job of this type named FingerJob may remain queued.
            Assert.False(ServiceHost.Queued(SyncServiceJobs.FingerPeriod, "FingerJob"));
        }

        [Fact]
        public void TheDailyDeleteLeavesThePunchesOnTheTerminalWhenOneCouldNotBeBooked()
        {
            ServiceHost.Setting(SyncSettingsTyp.Finger, SyncSettingsEnum.Enabled, "True");
            FingerTerminal terminal = FingerTerminal.At("terminal-werkstatt");
            terminal.MachineId = 8;
            FingerReader reader = new FingerReader { IPAddress = "terminal-werkstatt", MachineId = 8, Name = "Werkstatt" };
            Facade.Instance.ConnectFingerReader(reader);
            // The last punch of May was still on the terminal when May was closed.
            Mitarbeiter worker = ZeTestDaten.NeuerMitarbeiter("Werkstatt");
            // Closing the month for the worker and then punching on its last day leaves a punch
            // that falls in a closed month.
            SingletonBusinessFacade.Instance.MonatsabschlussSpeichern(worker, new DateTime(2023, 5, 1), null, "Mai", new List<ZuschlagProTag>());
            terminal.Punch(worker.ID, BuchungTyp.Logout, new DateTimeOffset(new DateTime(2023, 5, 31, 17, 0, 0)));
            try
            {
                // The daily delete job queued at the service's start reaches its hour.
                SyncServiceJob delete = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.FingerPeriod).Single(j => j.ContextTyp == FingerSyncJobKontextTyp.DeleteRecords);
                delete.NextTermin = DateTimeOffset.Now.AddMinutes(-1);
                Facade.Instance.UpdateSyncJob(delete);
                host.Cycle();

                FingerManager manager = new FingerManager();
                // Reads the records straight from the terminal; the worker's one record must still
                // be there after the delete job ran.
                manager.GetCheckinout(reader);
                Assert.Single(manager.buchungList, b => b.UserId == worker.ID);
            }
            finally
            {
                // Disconnects the reader even when an assert fails, so its address does not stay
                // connected.
                Facade.Instance.RemoveFingerReader(Facade.Instance.GetConnectedFingerReaders().Single(r => r.IPAddress == "terminal-werkstatt"));
            }
        }

        [Fact]
        public void EmployeesAddedToAFingerReaderAreKeptForItUntilRemoved()
        {
            // TabSyncServicesEinstellungen, the employees of the chosen reader: those added are
            // saved for it (SaveFingerPersonToSQL), the list is read again
            // (GetUsersOfDeficeFromSQL), one taken off is deleted (DeleteFingerPersonToSQL).
            Facade.Instance.ConnectFingerReader(new FingerReader { IPAddress = "terminal-buero", MachineId = 9, Name = "Buero" });
            ulong erste = Staff.NewUser("Fingerbuero", 0, 0);
            ulong zweite = Staff.NewUser("Fingerempfang", 0, 0);
            foreach (ulong id in new[] { erste, zweite })
            {
                // Each person is saved for machine id 9 together with the employee record loaded
                // through the Facade.
                Facade.Instance.SaveFingerPersonToSQL(9, new FingerPerson(id) { mitarbeiter = Facade.Instance.GetMitarbeiter(id, false) });
            }
            // EmployeeId comes back as bytes; the first eight are read as an Int64 and cast to
            // ulong, then sorted, so the store's order does not matter.
            Assert.Equal(new[] { erste, zweite }, Facade.Instance.GetFingerPersonOfDevice(9).Select(p => (ulong)BitConverter.ToInt64(p.EmployeeId, 0)).OrderBy(i => i));

            // Saved again with a card number beyond the 32-bit range.
            FingerPerson mitKarte = new FingerPerson(zweite) { mitarbeiter = Facade.Instance.GetMitarbeiter(zweite, false) };
            // 4,000,000,000 is above Int32.MaxValue (2,147,483,647) but fits a UInt32, so the card
            // id must round-trip above the signed 32-bit range.
            mitKarte.SetCardId(4000000000UL);
            // Saving the same employee again must change the stored person, not add a second one,
            // as the Single below requires.
            Facade.Instance.SaveFingerPersonToSQL(9, mitKarte);
            Assert.Equal(4000000000UL, Facade.Instance.GetFingerPersonOfDevice(9).Single(p => BitConverter.ToInt64(p.EmployeeId, 0) == (long)zweite).CardId);

            // Removing the first person leaves only the second for the device.
            Facade.Instance.DeleteFingerPersonToSQL(9, erste);
            Assert.Equal(new[] { zweite }, Facade.Instance.GetFingerPersonOfDevice(9).Select(p => (ulong)BitConverter.ToInt64(p.EmployeeId, 0)));
        }
    }
}
