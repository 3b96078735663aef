using System;
using System.IO;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.DAL;
using Xunit;

namespace QuavaTor.Tests
{
    [Collection("Database")]
    public class AppLogManagerTests
    {
        [Fact]
        public void LoggingWithoutReachableDatabaseGoesToTheFileAndDoesNotThrow()
        {
            string saved = Contect.ConnectionString;
            try
            {
                // A loopback port nothing listens on.
                Contect.ConnectionString = "Data Source=127.0.0.1,1;User ID=x;Password=y;Connect Timeout=2";
                string marker = "marker " + Guid.NewGuid();
                AppLogManager.Error(new InvalidOperationException(marker), LogAppModul.SyncService);
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 1, 100, marker, "", 0, false);

                Assert.Contains(marker, File.ReadAllText(AppLogManager.LogFilePath));
                Assert.Empty(AppLogManager.GetLogsFromJob(0));
            }
            finally
            {
                Contect.ConnectionString = saved;
            }
        }
    }
}
