/*
 * Exercises the licence rules on the shared database. After ResetLicense, a database without suite
 * licences runs a demo that ends 30 days after the demo start date stored as a global parameter. A
 * start date moved 31 days back licenses no module. A licence file whose signature does not fit is
 * refused on reading and, once uploaded anyway, leaves the demo in force. Tests that change the
 * start date or the stored licence restore it and call ResetLicense again in finally, so the
 * restored state takes effect.
 */
using System;
using System.IO;
using System.Text;
using Evrolor.Common;
using EvroLor.Utils;
using ICSharpCode.SharpZipLib.Zip;
using QuavaTor.Businnes;
using Xunit;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace QuavaTor.Tests.Business
{
    [Collection("Database")]
    public class LizenzTests
    {
        /// <summary>
        /// Read anew on each access, so it follows whichever start ran last.
        /// </summary>
        private static ProduktList Anwendung
        {
            get { return Facade.Instance.GetActiveAplication(); }
        }

        [Fact]
        public void NewDatabaseRunsInTheDemoPeriod()
        {
            Facade.Instance.ResetLicense();

            Assert.Equal(ProduktList.ZEITERFASSUNG, Anwendung);
            Assert.True(Facade.Instance.IsSuitelicensesEmpty());
            Assert.True(Facade.Instance.IsDemoLicens(Anwendung));
            Assert.False(Facade.Instance.GetValidityAlways(Anwendung));
            // The start date is stored in the sortable "s" format; the expected demo end is that
            // date plus 30 days.
            DateTime start = DateTime.ParseExact(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate.Description(), false), "s", null);
            Assert.Equal(start.AddDays(30), Facade.Instance.GetValidityLimit(Anwendung));
            Assert.Equal(start.AddDays(30), Facade.Instance.GetDemoValidityLimit(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate));
            Assert.True(Facade.Instance.GetValidityLimit(Anwendung) > DateTime.Now);
            Assert.True(Facade.Instance.IsSchichtenModulAktiviert());
            Assert.Equal(0, Facade.Instance.GetActiveUserCount(Anwendung));
        }

        [Fact]
        public void ExpiredDemoPeriodLicensesNothing()
        {
            string key = UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate.Description();
            string start = Facade.Instance.GetGlobalParameter(key, false);
            try
            {
                // Moving the start 31 days back puts the 30-day end one day in the past.
                Facade.Instance.SetGlobalParameter(key, DateTime.Today.AddDays(-31).ToString("s"));
                Facade.Instance.ResetLicense();

                Assert.True(DateTime.Now > Facade.Instance.GetValidityLimit(Anwendung));
                Assert.False(Facade.Instance.IsSchichtenModulAktiviert());
                Assert.False(Facade.Instance.IsZeiterfassungAktiviert());
            }
            finally
            {
                Facade.Instance.SetGlobalParameter(key, start);
                Facade.Instance.ResetLicense();
            }
        }

        /// <summary>
        /// A licence file whose signature does not fit its licence text.
        /// </summary>
        private static string FalscheLizenzdatei()
        {
            // A unique .lic file in the temp folder, which the caller deletes.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
            {
                // Each pair is an entry name and the UTF-8 text written into that entry.
                foreach (string[] entry in new[] { new[] { "lic.mu", "bGl6ZW56" }, new[] { "lpk.xu", "<RSAKeyValue/>" }, new[] { "lsv.mu", "c2lnbmF0dXI=" } })
                {
                    zip.PutNextEntry(new ZipEntry(entry[0]));
                    byte[] data = Encoding.UTF8.GetBytes(entry[1]);
                    zip.Write(data, 0, data.Length);
                }
            }
            return file;
        }

        [Fact]
        public void InvalidLicenceFileIsRefused()
        {
            string file = FalscheLizenzdatei();
            try
            {
                ApplicationException ex = Assert.Throws<ApplicationException>(() => Facade.Instance.ReadLicFile(file));
                Assert.Equal("MsgFehlerhafteSignaturOderLizenz", ex.Message);
                // The check returns an int, and 1 is the result for this plain text that is no
                // licence.
                Assert.Equal(1, Facade.Instance.IsLicKorrekt("keine Lizenz"));

                // Stored anyway, the file does not become the licence: the demo stays.
                Assert.True(Facade.Instance.UploadLic(file));
                Facade.Instance.ResetLicense();
                // The uploaded file is stored, so the suite licences are no longer empty, yet the
                // demo licence still applies.
                Assert.False(Facade.Instance.IsSuitelicensesEmpty());
                Assert.True(Facade.Instance.IsDemoLicens(Anwendung));
            }
            finally
            {
                // Removes the stored licence, recomputes the licence state, then deletes the temp
                // file.
                Facade.Instance.DeleteLic();
                Facade.Instance.ResetLicense();
                File.Delete(file);
            }
        }
    }
}
