using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.DAL;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests
{
    [Collection("Database")]
    public class AppLogManagerTests
    {
        [Fact]
        public void LoggingWithoutReachableDatabaseGoesToTheFileAndDoesNotThrow()
        {
            // The connection string is static and shared. Restoring it in finally keeps later
            // tests in the collection on the real database even when an assertion fails.
            string saved = Contect.ConnectionString;
            try
            {
                // A loopback port nothing listens on.
                Contect.ConnectionString = "Data Source=127.0.0.1,1;User ID=x;Password=y;Connect Timeout=2";
                string marker = "marker " + Guid.NewGuid();
                // Neither call may throw while the database is unreachable. The entries land in
                // the log file instead.
                AppLogManager.Error(new InvalidOperationException(marker), LogAppModul.SyncService);
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 1, 100, marker, "", 0, false);

                Assert.Contains(marker, File.ReadAllText(AppLogManager.LogFilePath));
                // With no database, the job query returns an empty list instead of throwing.
                Assert.Empty(AppLogManager.GetLogsFromJob(0));
            }
            finally
            {
                Contect.ConnectionString = saved;
            }
        }

        [Fact]
        public void TheLogWindowShowsTheNewEntriesAndAllOfTheChosenJob()
        {
            // WndProtokoll.RefreshLogsInMonitoring: the entries since the last refresh of every
            // kind (GetLogs), or all entries of the job chosen in the report planning (GetLogsFromJob).
            DateTimeOffset seit = DateTimeOffset.Now.AddSeconds(-2);
            string marker = "Protokoll " + Guid.NewGuid();
            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.SyncService, 1, 100, marker + " Dienst", "", 0);
            AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SyncService, 1, 100, marker + " Auftrag", "", 4711);

            // The window starts two seconds back, so both entries written above fall inside it.
            // Other tests' entries may appear too, hence Contains.
            List<LogData> neu = Facade.Instance.GetLogs(seit, errorShov: true, infoShov: true, important: true);
            Assert.Contains(neu, l => l.Message == marker + " Dienst");
            Assert.Contains(neu, l => l.Message == marker + " Auftrag" && l.JobId == 4711);
            // Filtered by marker because the shared database may already hold other entries for
            // the same job.
            Assert.Equal(new[] { marker + " Auftrag" }, Facade.Instance.GetLogsFromJob(4711).Select(l => l.Message).Where(m => m.StartsWith(marker)));
        }
    }
}
