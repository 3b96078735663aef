using System;
using System.IO;
using System.Linq;
using System.Net;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using GalriNex;
using MimeKit;
using netDumbster.smtp;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;

namespace QuavaTor.Tests.SyncService
{
    /// <summary>
    /// The sync service as Program.Main starts it, on the test database: SyncServiceInstanceManager
    /// .AppStart, ServiceCycler.loginInfo, SetServicePath (which queues the daily jobs); its cycles
    /// are run one at a time (StartTimer runs one at once, StopTimer keeps the timer from running
    /// more). The SMTP host is a netDumbster server on a free loopback port, which the SMTP settings
    /// of the service point at. The Exchange
    /// stand-in keeps its servers' store files in a folder of the host's own (EWS_STANDIN_DATA).
    /// </summary>
    internal sealed class ServiceHost : IDisposable
    {
        private static SimpleSmtpServer smtp;
        private readonly ProduktList previousApplication;

        public readonly string ExchangeFolder = Path.Combine(Path.GetTempPath(), "QuavaTorEws-" + Guid.NewGuid().ToString("N"));

        public ServiceHost(DatabaseFixture db) : this(db.ConnectionString)
        {
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_ISANYSMTPENABLED, "True");
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_ISSMTPENABLED_1, "True");
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMTPSERVER_1, IPAddress.Loopback.ToString());
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMTPPORT_1, smtp.Configuration.Port.ToString());
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_1, "dienst@firma.test");
            Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERNAME_1, "Sync-Dienst");

            // The first cycle on a host makes its row in SyncServices; the admin tab switches it on.
            Cycle();
            EvroLor.Utils.SyncService.SyncService me = Facade.Instance.GetMySyncService();
            if (me.Activity != SyncServiceActivity.Start)
            {
                me.Activity = SyncServiceActivity.Start;
                Facade.Instance.UpdateSyncService(me);
            }
        }

        /// <summary>The service on the database as it starts: nothing set, not switched on.</summary>
        public ServiceHost(string connectionString)
        {
            previousApplication = LizenzService.GetActiveAplication();
            SyncServiceInstanceManager.AppStart(connectionString);
            ServiceCycler.loginInfo = new Evrolor.Zeiterfassung.Data.LoginInfo();
            new ServiceCycler().SetServicePath(AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("EWS_STANDIN_DATA", ExchangeFolder);
            if (smtp == null)
            {
                smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
            }
            smtp.ClearReceivedEmail();
        }

        public int SmtpPort
        {
            get { return smtp.Configuration.Port; }
        }

        public static void Setting(SyncSettingsTyp typ, SyncSettingsEnum name, string value, int contextId = 0)
        {
            Facade.Instance.SaveSyncServiceSetting(new SyncSetting(typ, contextId, name.ToString(), value));
        }

        /// <summary>One cycle of the service, as its timer runs it.</summary>
        public void Cycle()
        {
            ServiceCycler cycler = new ServiceCycler();
            cycler.StartTimer();
            cycler.StopTimer();
        }

        /// <summary>The mails the SMTP host received for the address, parsed.</summary>
        public MimeMessage[] MailsTo(string address)
        {
            return smtp.ReceivedEmail
                .Where(m => m.ToAddresses.Any(a => string.Equals(a.Address, address, StringComparison.OrdinalIgnoreCase)))
                .Select(m => MimeMessage.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(m.Data))))
                .ToArray();
        }

        /// <summary>Whether a job of the kind is still in SyncJobs (queued, running or stopped).</summary>
        public static bool Queued(SyncServiceJobs typ, string name)
        {
            return Facade.Instance.GetJobOfTyp_All(typ).Any(j => j.Name == name);
        }

        public void Dispose()
        {
            LizenzService.SetActiveApplication(previousApplication);
            Environment.SetEnvironmentVariable("EWS_STANDIN_DATA", null);
            try
            {
                Directory.Delete(ExchangeFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
