using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;

namespace EvroLor.Utils.Licence
{
    /// <summary>
    /// The licence the program runs under: the newest suite licence of the database, read and
    /// checked as LizenzDB.ReadLicFile checks a licence file (signature, then decryption). A
    /// database without a readable licence runs as demo: every product and module until the demo
    /// limit, which counts from the day the database was first asked for it
    /// (global parameter Licens_FullSuiteDemoStartDate).
    /// </summary>
    public static class LicensManager
    {
        /// <summary>
        /// Length of the demo period in days.
        /// </summary>
        public const int DemoTage = 30;

        private const string FullSuiteDemoStartDate = "Licens_FullSuiteDemoStartDate";
        private const string DateFormat = "s";

        private const string SQL_SELECT_NEUSTE_LIZENZ = "SELECT TOP 1 licData FROM SuiteLicense WHERE productID = 2 ORDER BY licenseID DESC";
        private const string SQL_COUNT_LIZENZEN = "SELECT COUNT(*) FROM SuiteLicense WHERE productID = 2";

        private static readonly object syncRoot = new object();
        private static Lizenz activeLicense;

        public static ProduktList ActiveApplication { get; set; }

        /// <summary>
        /// The licence read last; read from the database at the first use.
        /// </summary>
        public static Lizenz ActiveLicense
        {
            get
            {
                lock (syncRoot)
                {
                    if (activeLicense == null)
                    {
                        ResetLicense();
                    }
                    return activeLicense;
                }
            }
        }

        /// <summary>
        /// True while no licence has been read (no database yet).
        /// </summary>
        public static bool IsLicenceNull()
        {
            return activeLicense == null;
        }

        /// <summary>
        /// Reads the newest licence of the database and checks it; without a licence that passes
        /// the checks the demo licence applies. If the database can't be read, nothing is licensed.
        /// </summary>
        public static void ResetLicense()
        {
            lock (syncRoot)
            {
                try
                {
                    byte[] licData = ReadNewestLicence();
                    Lizenz lic = licData == null ? null : ReadLicence(licData);
                    if (lic == null)
                    {
                        DateTime limit = GetDemoValidityLimit(FullSuiteDemoStartDate, false);
                        lic = Lizenz.Demo(limit.AddDays(-DemoTage), limit);
                    }
                    activeLicense = lic;
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                    activeLicense = Lizenz.Empty();
                }
            }
        }

        /// <summary>
        /// True when the database holds no suite licence.
        /// </summary>
        public static bool IsSuitelicensesEmpty()
        {
            SqlCommand cmdRead = new SqlCommand();
            cmdRead.CommandTimeout = 300;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdRead.Connection = connection;
                cmdRead.CommandText = SQL_COUNT_LIZENZEN;
                connection.Open();
                return Convert.ToInt32(cmdRead.ExecuteScalar()) == 0;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 0 when the decrypted licence text is a licence for the active application that has not
        /// expired; 1 when the text is no licence, 2 when it does not hold the active application,
        /// 3 when the active application's licence has expired.
        /// </summary>
        public static int IsLicKorrekt(string licStr)
        {
            Lizenz lic = Lizenz.Parse(licStr);
            if (lic == null)
            {
                return 1;
            }
            if (lic.GetModulsFrom(ActiveApplication).Count == 0)
            {
                return 2;
            }
            if (!lic.GetValidityAlways(ActiveApplication) && DateTime.Now > lic.GetValidityLimit(ActiveApplication))
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// The end of the demo period whose start date the global parameter demoDate holds. The
        /// start is today when the parameter is not set yet (the first start of the database) or
        /// when isReset asks for a new period; it is then saved.
        /// </summary>
        public static DateTime GetDemoValidityLimit(string demoDate, bool isReset)
        {
            DateTime start;
            string value = SQLResourcesDB.GetGlobalParameter(demoDate, false);
            if (isReset || !DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
            {
                start = DateTime.Now.Date;
                SQLResourcesDB.SetGlobalParameter(demoDate, start.ToString(DateFormat, CultureInfo.InvariantCulture));
            }
            return start.Date.AddDays(DemoTage);
        }

        private static byte[] ReadNewestLicence()
        {
            SqlCommand cmdRead = new SqlCommand();
            cmdRead.CommandTimeout = 300;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdRead.Connection = connection;
                cmdRead.CommandText = SQL_SELECT_NEUSTE_LIZENZ;
                connection.Open();
                object data = cmdRead.ExecuteScalar();
                return data == null || data == DBNull.Value ? null : (byte[])data;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// The licence of the stored licence file, or null when it fails the checks of
        /// LizenzDB.ReadLicFile or IsLicKorrekt's reading.
        /// </summary>
        private static Lizenz ReadLicence(byte[] licData)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            try
            {
                File.WriteAllBytes(file, licData);
                return Lizenz.Parse(LizenzDB.ReadLicFile(file));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                return null;
            }
            finally
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
