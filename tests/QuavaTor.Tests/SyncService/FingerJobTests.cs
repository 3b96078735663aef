using System;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.API.FP9200;
using EvroLor.Utils.SyncService;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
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
            FingerTerminal terminal = FingerTerminal.At("terminal-lager");
            terminal.MachineId = 7;
            Facade.Instance.ConnectFingerReader(new FingerReader { IPAddress = "terminal-lager", MachineId = 7, Name = "Lager Eingang" });
            ulong employee = Staff.NewUser("Lagerist", 0, 0);
            DateTimeOffset punch = new DateTimeOffset(DateTime.Today.AddHours(7).AddMinutes(58));
            terminal.Punch(employee, BuchungTyp.Login, punch);

            Assert.True(Facade.Instance.AddFingerJob());
            host.Cycle();

            ZeiterfassungZeitstempel stamp = Assert.Single(SingletonBusinessFacade.Instance.getZeitstempelFuerNurTag(employee, punch.AddHours(-1), punch.AddHours(1)));
            Assert.Equal(punch, stamp.TimeStamp);
            Assert.True(stamp.IstStart);
            Assert.False(ServiceHost.Queued(SyncServiceJobs.FingerPeriod, "FingerJob"));
        }
    }
}
