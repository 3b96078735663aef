/*
 * Checks the state that the suite start leaves on the shared database, then checks that the
 * sync-service start takes over the same database. The finally block starts the suite again on the
 * fixture's connection string. Later tests therefore find the suite application active with the
 * administrator, ID 0, logged in, which is what the first test asserts.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Business
{
    [Collection("Database")]
    public class AppStartTests
    {
        private readonly DatabaseFixture db;

        public AppStartTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void SuiteStartRanToTheEnd()
        {
            // The suite update marks the database version it started from only when it succeeded;
            // SetDBInfo is the last step.
            Assert.Equal(Facade.Instance.GetDBVersion().ToString(), Facade.Instance.GetGlobalParameter("SUITE_DB_VERSION_BEFORE_UPDATE", false));
            Assert.Equal(db.DatabaseName, Facade.Instance.datenbank);
            Assert.Equal(db.Server, Facade.Instance.server);
            Assert.Equal(ProduktList.ZEITERFASSUNG, Facade.Instance.GetActiveAplication());
            Assert.Equal(0UL, Facade.Instance.GetLoggedUser().ID);
        }

        [Fact]
        public void SyncServiceStartsOnTheSameDatabase()
        {
            try
            {
                SyncServiceInstanceManager.AppStart(db.ConnectionString);

                Assert.Equal(ProduktList.ZEITERFASSUNG_SYNCSERVICE, Facade.Instance.GetActiveAplication());
                // Both singletons must refer to the same object after the sync-service start.
                Assert.Same(SingletoneUM.Instance.am, Evrolor.Zeiterfassung.Database.SingletoneUM4.Instance.am);
                Assert.True(Facade.Instance.GetLoggedUser().Authenticated);
            }
            finally
            {
                SuiteInstanceManager.AppStart(db.ConnectionString);
            }
        }
    }
}
