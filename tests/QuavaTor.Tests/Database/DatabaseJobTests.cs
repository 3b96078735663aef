/*
 * Runs the static BaseDB operations against the server and database of the shared DatabaseFixture.
 * It checks schema lookups, that an existing database is not created again, creation of a demo
 * database, connection tests, the three outcomes of the stored procedure test, the database list,
 * backup, the owner change and the index rebuild. An unreachable loopback port is used for the
 * failure cases.
 */
using System.IO;
using System.Linq;
using EvroLor.AbsenceManagement;
using EvroLor.DataManagement;
using Evrolor.CommonDatabase;
using EvroLor.Utils.Data.DAL;
using Xunit;

namespace QuavaTor.Tests.Database
{
    /// <summary>
    /// The database jobs of the connection and new-database windows: create, test, list, back up.
    /// </summary>
    [Collection("Database")]
    public class DatabaseJobTests
    {
        private readonly DatabaseFixture db;

        /// <summary>
        /// xUnit passes in the fixture of the "Database" collection, which gives the server, the
        /// names, the connection strings and the data folder.
        /// </summary>
        public DatabaseJobTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void ANewDatabaseHasTheSchemaAndIsNotCreatedTwice()
        {
            Assert.True(BaseDB.ExistiertDbTabelle("User"));
            Assert.True(BaseDB.ExistiertDbTabelle("TimeTable"));
            Assert.True(BaseDB.ExistiertDbSpalte("User", "loginPassword"));
            // The negative lookups show that the checks answer false for a name that is not there,
            // not only true for every name.
            Assert.False(BaseDB.ExistiertDbSpalte("User", "kennwort"));
            Assert.False(BaseDB.ExistiertDbTabelle("Kennwort"));

            // The fixture database already exists, so creating it again answers false.
            Assert.False(BaseDB.NeueDatenbankErstellen(db.Server, db.DatabaseName, DatabaseFixture.User, DatabaseFixture.Password, false));
        }

        [Fact]
        public void ADatabaseWithDemoDataHoldsTheDemoDepartment()
        {
            // The last argument true fills the new database with demo data.
            Assert.True(BaseDB.NeueDatenbankErstellen(db.Server, "QuavaTorDemo", DatabaseFixture.User, DatabaseFixture.Password, true));

            Assert.Contains("QuavaTorDemo", BaseDB.GetDatenbanken(BaseDB.BuildConnectionString(db.Server, DatabaseFixture.User, DatabaseFixture.Password)));
            AbsenceManager demo = new AbsenceManager(DbEngine.MSSQLServer, db.ConnectionStringOf("QuavaTorDemo"));
            Assert.Contains(demo.GetOrganisationalUnitList()[0].OrganisationalUnits, u => u.Name == "Vertrieb");
            // Only users with a positive ID are counted, and the demo data holds three of them.
            Assert.Equal(3, demo.GetUserList(1, 0).Count(u => u.ID > 0));
        }

        [Fact]
        public void TestConnectionAnswersTrueForTheDatabaseAndFalseForAServerThatIsNotThere()
        {
            Assert.True(BaseDB.TestConnection(db.ConnectionString));
            Assert.True(BaseDB.TestConnectionOnlyServer(db.Server, DatabaseFixture.User, DatabaseFixture.Password));

            // A loopback port nothing listens on.
            string nowhere = "127.0.0.1,1";
            // Connect Timeout=2 keeps the failed attempt on port 1 short.
            Assert.False(BaseDB.TestConnection(BaseDB.BuildConnectionString(nowhere, "X", "sa", "x") + ";Connect Timeout=2"));
            Assert.False(BaseDB.TestConnectionOnlyServer(nowhere, "sa", "x"));
        }

        [Fact]
        public void TestStoredProcTellsAMissingProcedureFromAFailingServer()
        {
            // TestStoredProc has three outcomes: true for a scripted database, false for a missing
            // procedure and null when the server cannot be reached.
            Assert.True(BaseDB.TestStoredProc(db.ConnectionString));

            // A database made without the scripts has no procedure GetGlobalParameter (error 2812).
            Assert.True(Contect.CreateDataBase(db.Server, "Leer", DatabaseFixture.User, DatabaseFixture.Password));
            Assert.False(BaseDB.TestStoredProc(db.ConnectionStringOf("Leer")));

            Assert.Null(BaseDB.TestStoredProc(BaseDB.BuildConnectionString("127.0.0.1,1", "X", "sa", "x") + ";Connect Timeout=2"));
        }

        [Fact]
        public void TheDatabasesOfTheServerAreListedWithoutTheSystemOnes()
        {
            var names = BaseDB.GetDatenbanken(BaseDB.BuildConnectionString(db.Server, DatabaseFixture.User, DatabaseFixture.Password));

            Assert.Contains(db.DatabaseName, names);
            // System databases such as master are left out of the list.
            Assert.DoesNotContain("master", names);
        }

        [Fact]
        public void DBSichernWritesTheBackupIntoTheServersBackupFolder()
        {
            string folder = BaseDB.DBSichern();

            // The backup goes into the Backup folder under the server's data folder, and that
            // folder path is returned.
            Assert.Equal(Path.Combine(db.DataFolder, "Backup"), folder);
            // Backup files are named after the database, followed by a dash and any suffix, with
            // the .bak extension.
            string[] files = Directory.GetFiles(folder, db.DatabaseName + "-*.bak");
            Assert.NotEmpty(files);
            Assert.True(new FileInfo(files[0]).Length > 0);
        }

        [Fact]
        public void TheDatabaseOwnerCanBeSetToSa()
        {
            Assert.True(BaseDB.SetSADBOwner(db.ConnectionString));
        }

        [Fact]
        public void TheIndexesOfAllTablesAreRebuilt()
        {
            Assert.True(QuavaTor.Businnes.Facade.Instance.IndexesRebuild());
        }
    }
}
