/*
 * Moves license data between a zipped license file, the SuiteLicense table and the user counts.
 * UploadLic stores the raw file bytes under productID 2, and DeleteLic deletes by that same value.
 * Two count queries split visible users with userID > 0 into those with a login credential and
 * those without one. ReadLicFile opens the file as a zip archive, verifies the signature of the
 * encrypted text and only then decrypts it. Database failures are logged and rethrown as the
 * data-layer ApplicationException with a message key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Licence;
using System.IO;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// All members are static. The command timeout constant and the tracking-parameter helper are
    /// not declared here, so they come from BaseDB.
    /// </summary>
    public class LizenzDB : BaseDB
    {
        #region sql statements

        /// <summary>
        /// Einfügen der Daten in die Datenbank
        /// </summary>
        private static string SQL_INSERT_LIZENZ = @"INSERT INTO SuiteLicense (licData, productID, erstelltUserID, erstelltAm) VALUES (@LIC_BYTE, 2, @ERSTELLT_USER_ID, @ERSTELLT_DATUM)";

        /// <summary>
        /// Löschen der Lizenz
        /// </summary>
        private static string SQL_DELETE_LIZENZ = "DELETE FROM SuiteLicense WHERE productID = 2";

        /// <summary>
        /// AktiveUser zählen für SAM
        /// </summary>
        private static string SQL_SELECT_COUNT_AKTIVE_BENUTZER =
            @"SELECT Count(*) AS activeUserCount " +
            @"FROM [User] " +
            @"WHERE ((loginPassword IS NOT NULL AND LEN(loginPassword) > 0) OR (ntsid IS NOT NULL AND LEN(ntsid) > 0) OR isoCardId > 0) " +
            @"AND userID > 0 AND visible = '1' AND appVisible = '1'";

        /// <summary>
        /// PassiveUser zählen für SAM
        /// </summary>
        private static string SQL_SELECT_COUNT_PASSIVE_BENUTZER =
            @"SELECT COUNT(*) AS passiveUserCount " +
            @"FROM [User] " +
            @"WHERE NOT((loginPassword IS NOT NULL AND LEN(loginPassword) > 0) OR (ntsid IS NOT NULL AND LEN(ntsid) > 0) OR isoCardId > 0) " +
            @"AND userID > 0 AND visible = '1' AND appVisible = '1'";

        #endregion

        #region public methods (lizenz)

        /// <summary>
        /// Löschen der Lizenz
        /// </summary>
        public static void DeleteLic()
        {
            SqlCommand cmdIns = new SqlCommand();
            cmdIns.CommandTimeout = LizenzDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmdIns.Connection = connection;
                // Removes every SuiteLicense row with productID 2, the same value
                // SQL_INSERT_LIZENZ writes, so every stored license for it is removed, not just
                // the latest.
                cmdIns.CommandText = LizenzDB.SQL_DELETE_LIZENZ;

                // Verbindung öffnen
                connection.Open();

                //Änderungen in die Datenbank übernehmen
                cmdIns.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new ApplicationException("MsgFehlerBeiEntfernenDerLizenzAusDatenbank", ex);
            }
            finally
            {
                // Verbindung schließen
                connection.Close();
            }
        }

        /// <summary>
        /// AktiveUser für den SAM
        /// </summary>
        /// <returns>Die Anzahl der aktiven Benutzer oder -1</returns>
        public static int GetUsedActiveUserCount()
        {
            // Stays -1 only if the reader yields no row or a NULL count. COUNT(*) without GROUP BY
            // always returns one row, so -1 is a fallback, not the usual result.
            int activeUser = -1;
            SqlCommand cmdRead = new SqlCommand();
            cmdRead.CommandTimeout = LizenzDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                Cryptor pcr = new Cryptor();

                cmdRead.Connection = connection;
                // Counts users with a non-empty loginPassword, a non-empty ntsid or isoCardId > 0.
                // Under SQL three-valued logic, a user with an empty password and ntsid but a NULL
                // isoCardId makes the condition UNKNOWN. That user is not counted here, and since
                // NOT UNKNOWN is still UNKNOWN, not in the passive count either.
                cmdRead.CommandText = LizenzDB.SQL_SELECT_COUNT_AKTIVE_BENUTZER;

                // Verbindung öffnen
                connection.Open();

                SqlDataReader reader = cmdRead.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        object oAU = reader["activeUserCount"];
                        if (oAU == null || oAU == DBNull.Value)
                        {
                            break;
                        }

                        // COUNT(*) yields an SQL int, which unboxes directly to int.
                        activeUser = (int)oAU;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new ApplicationException("MsgFehlerBeiZaehlenAktiveBenutzer", ex);
            }
            finally
            {
                // Verbindung schließen
                connection.Close();
            }

            return activeUser;
        }

        /// <summary>
        /// PassiveUser für den SAM
        /// </summary>
        /// <returns>Die Anzahl der passiven Benutzer oder -1</returns>
        public static int GetUsedPassiveUserCount()
        {
            int passiveUser = -1;
            SqlCommand cmdRead = new SqlCommand();
            cmdRead.CommandTimeout = LizenzDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                Cryptor pcr = new Cryptor();

                cmdRead.Connection = connection;
                // This query is the exact negation of the active condition, with the same
                // visibility filters. A row therefore falls into at most one of the two counts,
                // and rows whose condition is UNKNOWN fall into neither.
                cmdRead.CommandText = LizenzDB.SQL_SELECT_COUNT_PASSIVE_BENUTZER;

                // Verbindung öffnen
                connection.Open();

                SqlDataReader reader = cmdRead.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        object oPU = reader["passiveUserCount"];
                        if (oPU == null || oPU == DBNull.Value)
                        {
                            break;
                        }

                        passiveUser = (int)oPU;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new ApplicationException("MsgFehlerBeiZaehlenPassiveBenutzer", ex);
            }
            finally
            {
                // Verbindung schließen
                connection.Close();
            }

            return passiveUser;
        }

        /// <summary>
        /// Lizenz in die Datenbank schreiben
        /// </summary>
        /// <param name="filename">Die Lizenzdatei</param>
        /// <returns>Erfolgreich-Flag</returns>
        public static bool UploadLic(string filename)
        {
            bool successflag = false;
            SqlCommand cmdIns = new SqlCommand();
            cmdIns.CommandTimeout = LizenzDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                // The whole file is read into memory and stored unmodified, as the same zip bytes
                // that ReadLicFile parses. A missing or unreadable file fails here, before the
                // database is touched, and leaves through the wrapped exception.
                byte[] data = File.ReadAllBytes(filename);

                cmdIns.Connection = connection;
                cmdIns.CommandText = LizenzDB.SQL_INSERT_LIZENZ;
                cmdIns.Parameters.Add("@LIC_BYTE", SqlDbType.VarBinary).Value = data;
                // Adds only the creation tracking, matching the @ERSTELLT_USER_ID and
                // @ERSTELLT_DATUM placeholders of the insert.
                LizenzDB.AddTrackingDataInsertOnly(cmdIns);

                // Verbindung öffnen
                connection.Open();

                //Änderungen in die Datenbank übernehmen
                cmdIns.ExecuteNonQuery();
                // Set only after the insert succeeds. Every failure throws, so the method either
                // returns true or does not return at all.
                successflag = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new ApplicationException("MsgFehlerBeiUploadDerLizenzInDatenbank", ex);
            }
            finally
            {
                // Verbindung schließen
                connection.Close();
            }

            return successflag;
        }

        /// <summary>
        /// Lizenzdatei auslesen
        /// </summary>
        /// <param name="filename">Die Lizenzdatei</param>
        /// <returns>Die entschlüsselte Lizenz</returns>
        public static string ReadLicFile(string filename)
        {
            // The archive must hold three entries. lic.mu holds the text that is later decrypted,
            // lpk.xu the key text given to the verifier, and lsv.mu the text checked against
            // lic.mu.
            FileStream stream = File.OpenRead(filename);
            ZipFile file = new ZipFile(stream);
            // One 4096-byte buffer is reused by all three copies. It sets the chunk size only, not
            // a limit on entry size.
            byte[] buffer = new byte[4096];

            ZipEntry se1 = file.GetEntry("lic.mu");
            MemoryStream blockLines = new MemoryStream();
            // Only the copy is guarded. Failures while opening the file, the archive or an entry
            // stream happen outside these try blocks and are not logged or wrapped here.
            Stream ins = file.GetInputStream(se1);
            try
            {
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(ins, blockLines, buffer);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                blockLines.Dispose();
                ins.Dispose();
                throw new ApplicationException("MsgFehlerhafteSignaturOderLizenz", ex);
            }
            // The copy leaves the position at the end of the memory stream. Without rewinding,
            // ReadToEnd would return an empty string. The same holds for the two entries below.
            blockLines.Seek(0, SeekOrigin.Begin);
            string encryptedLic = (new StreamReader(blockLines)).ReadToEnd();
            blockLines.Dispose();

            ZipEntry se2 = file.GetEntry("lpk.xu");
            MemoryStream key = new MemoryStream();
            Stream ins1 = file.GetInputStream(se2);
            try
            {
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(ins1, key, buffer);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                key.Dispose();
                ins1.Dispose();
                throw new ApplicationException("MsgFehlerhafteSignaturOderLizenz", ex);
            }
            key.Seek(0, SeekOrigin.Begin);
            string privKey = (new StreamReader(key)).ReadToEnd();
            key.Dispose();

            ZipEntry se = file.GetEntry("lsv.mu");
            MemoryStream verifier = new MemoryStream();
            Stream ins2 = file.GetInputStream(se);
            try
            {
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(ins2, verifier, buffer);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                verifier.Dispose();
                ins2.Dispose();
                throw new ApplicationException("MsgFehlerhafteSignaturOderLizenz", ex);
            }
            verifier.Seek(0, SeekOrigin.Begin);
            string licVerifier = (new StreamReader(verifier)).ReadToEnd();
            verifier.Dispose();

            // The key text from lpk.xu configures the verifier. VerifyText then checks the lic.mu
            // text against the lsv.mu contents.
            EvrolorRSAVerifier x2 = new EvrolorRSAVerifier(privKey);
            bool gr = x2.VerifyText(encryptedLic, licVerifier);

            // Decryption runs only after a successful check, so an altered lic.mu is rejected
            // before Cryptor sees it.
            if (!gr)
            {
                AppLogManager.Error("FEHLERHAFTE SIGNATUR ODER LIZENZ");
                throw new ApplicationException("MsgFehlerhafteSignaturOderLizenz");
            }

            Cryptor cr = new Cryptor();
            // This class never writes the decrypted text to the database; UploadLic stores the raw
            // file instead.
            string plainLic = cr.Decrypt(encryptedLic);

            stream.Dispose();

            return plainLic;
        }

        #endregion
    }
}
