/*
 * Reads customer rows from the TimeKunde table into Kunde objects through two static query methods
 * that follow the same pattern. Each opens its own SqlConnection from the connection string held
 * by SingletoneDBConnection and runs one of the SQL constants with the inherited
 * SQL_COMMAND_TIME_OUT. It then maps the id, wawiID, bezeichnung and aktiv columns and closes the
 * connection in finally. Any failure is logged via AppLogManager and rethrown as the Zeiterfassung
 * SystemException carrying a message key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace Evrolor.CommonDatabase
{
    public class KundenDB : BaseDB
    {
        #region SQL

        /// <summary>
        /// Every query here filters on id &gt; 0, so rows with id 0 or below never reach callers.
        /// </summary>
        public const string SQL_SELECT_ALLE_KUNDEN = @"SELECT * FROM TimeKunde WHERE id > 0";

        public const string SQL_SELECT_ALLE_AKTIVEN_KUNDEN =
            @"SELECT * FROM TimeKunde WHERE id > 0 AND aktiv = 1";

        /// <summary>
        /// Matches only an active customer, so an inactive or unknown id yields no row.
        /// </summary>
        public const string SQL_SELECT_KUNDE = @"SELECT * FROM TimeKunde WHERE id > 0 AND aktiv = 1 AND id = @KD_ID";

        #endregion SQL

        #region Methods

        /// <summary>
        /// nurAktive picks which query runs; when no rows match, the returned list is empty rather
        /// than null.
        /// </summary>
        public static List<Kunde> GetAlleKunden(bool nurAktive)
        {
            List<Kunde> liKunden = new List<Kunde>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                
                if (nurAktive)
                {
                    cmd.CommandText = SQL_SELECT_ALLE_AKTIVEN_KUNDEN;
                }
                else
                {
                    cmd.CommandText = SQL_SELECT_ALLE_KUNDEN;
                }
                

                conn.Open();

                SqlDataReader dataReader = cmd.ExecuteReader();

                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        Kunde kunde = new Kunde();

                        // These direct casts expect non-null values of the matching column types;
                        // a DBNull or different type throws InvalidCastException, which the catch
                        // below logs and wraps.
                        kunde.ID = (long)dataReader["id"];
                        kunde.WawiID = (long)dataReader["wawiID"];

                        kunde.Bezeichnung = (string)dataReader["bezeichnung"];
                        kunde.Aktiv = (bool)dataReader["aktiv"];

                        liKunden.Add(kunde);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbGetAlleKunden", ex);
            }
            finally
            {
                // Runs on success and on failure alike, so the connection is closed even when the
                // wrapped exception propagates.
                conn.Close();
            }

            return liKunden;
        }


        /// <summary>
        /// Returns null when no active customer with this id exists.
        /// </summary>
        public static Kunde GetKunde(UInt64 kundeId)
        {
            Kunde kunde = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn; 
                cmd.CommandText = SQL_SELECT_KUNDE;
                cmd.Parameters.Add("@KD_ID", System.Data.SqlDbType.BigInt).Value = kundeId;

                conn.Open();

                SqlDataReader dataReader = cmd.ExecuteReader();

                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        kunde = new Kunde();

                        kunde.ID  = (long)dataReader["id"];
                        kunde.WawiID  = (long)dataReader["wawiID"];

                        kunde.Bezeichnung = (string)dataReader["bezeichnung"];
                        kunde.Aktiv = (bool)dataReader["aktiv"]; 
                    
                        // Leaves the loop after the first row, so at most one Kunde is built even
                        // if several rows matched.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbGetKunden", ex);
            }
            finally
            {
                conn.Close();
            }

            return kunde;
        }

        #endregion Methods
    }
}
