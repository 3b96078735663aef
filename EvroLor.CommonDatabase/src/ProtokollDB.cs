/*
 * Reads two kinds of log records from SQL Server and returns them as in-memory lists.
 * GetProtokolle starts from a fixed TimeLog query and appends category and date conditions taken
 * from a LogFilter. GetChangeLogs picks one of four fixed LogChange queries, depending on which
 * filters hold their "all" values. Both open a new connection from the string held by
 * SingletoneDBConnection, which must be set before either is called, and close it in a finally
 * block. Any failure is logged through AppLogManager and rethrown wrapped in the project's
 * SystemException, so a caller never receives a partly filled list.
 */
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.ChangeLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
    public class ProtokollDB : BaseDB
    {
        //--------------SQL -------------
        private const string SQL_SELECT_LOGS = "SELECT * FROM TimeLog WHERE content LIKE '%' + @TEXT + '%' ";


        /// <summary>
        /// Returns the matching TimeLog rows in whatever order the server delivers them, since no
        /// ORDER BY is added; no matches give an empty collection, not null.
        /// </summary>
        public static ObservableCollection<Protokoll> GetProtokolle(LogFilter filter )
        {
            ObservableCollection<Protokoll> liste = new ObservableCollection<Protokoll>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connDB = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connDB;
                
                string sql = SQL_SELECT_LOGS;
                // Text absichern
                if(filter.Text == null )
                {
                    // This assignment changes the caller's filter object, so a filter passed in
                    // with a null Text reads "" after the call.
                    filter.Text = "";
                }
                cmd.Parameters.Add("@TEXT", System.Data.SqlDbType.NVarChar).Value = filter.Text;

                // A category of -1 selects both Error and Info entries; any other value is
                // compared directly. Category numbers go into the SQL text as integers taken from
                // the enum, not as parameters.
                if ((int)filter.Kategorie == -1 )
                {
                    sql += " AND (kategorieID = " + ((int)LogKategorie.Error).ToString() + " OR kategorieID = " +  ((int)LogKategorie.Info).ToString() + ")";
                }
                else {
                    sql += " AND kategorieID = " + ((int)filter.Kategorie).ToString();
                }

                // Von and Bis are inclusive bounds on erstelltAm, and either can be null to leave
                // that side open. Each parameter is added only when its condition is appended, so
                // the SQL text and the parameter list stay in step.
                if ( filter.Von != null )
                {
                    sql += " AND erstelltAm >= @VON";
                    cmd.Parameters.Add("@VON", System.Data.SqlDbType.DateTime).Value = filter.Von.Value;
                }
                if (filter.Bis != null)
                {
                    sql += " AND erstelltAm <= @BIS";
                    cmd.Parameters.Add("@BIS", System.Data.SqlDbType.DateTime).Value = filter.Bis.Value;
                }

                cmd.CommandText = sql;
                connDB.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    Protokoll lg = null;
                    while (reader.Read())
                    {
                        lg = new Protokoll();
                        // Each column is cast directly, so a NULL or a column of another type
                        // throws InvalidCastException, which ends in the catch below.
                        // kontextTypID, kontextID and erstelltUserID must come back as 64-bit
                        // integers for these casts.
                        lg.Text = (string)reader["content"];
                        lg.Kategorie = (LogKategorie)(int)reader["kategorieID"];
                        lg.KontextTyp = (LogKontextTyp)(Int64)reader["kontextTypID"];
                        lg.KontextId = (UInt64)(Int64)reader["kontextID"];
                        lg.Benutzer = (UInt64)(Int64)reader["erstelltUserID"];
                        lg.Datum = (DateTime)reader["erstelltAm"];
                        liste.Add(lg);
                    }
                }
            }
            catch (Exception e)
            {
                // The original exception is logged before wrapping, so it is recorded even if the
                // caller only looks at the wrapper.
                AppLogManager.Error(e, LogAppModul.CommonDB);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetOrganisationName", e);

            }

            finally
            {
                // Runs both on success and after the rethrow, so the connection is closed on every
                // path.
                connDB.Close();
            }
            return liste;

        }
        /// <summary>
        /// Returns LogChange rows for one type, optionally narrowed by sub-type and property, with
        /// AlleTypen and AlleEigenschaften acting as "no filter" values. Example: sub-type
        /// AlleTypen with a concrete property selects SQLSelecLogBy2a, which filters on typ and
        /// property only.
        /// </summary>
        public static List<ChangeLog> GetChangeLogs(ChangeLogTyp logTyp, ChangeLogSubTyp logSubTyp, ChangeLogProperty logProperty)
        {
            string SQLSelecLogBy3 = "SELECT * FROM LogChange WHERE typ = @TYP AND subTyp = @SUB_TYP AND property = @PROPERTY";
            string SQLSelecLogBy2 = "SELECT * FROM LogChange WHERE typ = @TYP AND subTyp = @SUB_TYP";
            string SQLSelecLogBy2a = "SELECT * FROM LogChange WHERE typ = @TYP AND property = @PROPERTY";
            string SQLSelecLogBy1 = "SELECT * FROM LogChange WHERE typ = @TYP";
            List<ChangeLog> liste = new List<ChangeLog>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connDB = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connDB;
                cmd.Parameters.Add("@TYP", System.Data.SqlDbType.Int).Value = (int)logTyp;
                // The four branches cover every combination of sub-type set or not and property
                // set or not; the final else is the case where both are set and all three
                // conditions apply.
                if ((int)logSubTyp != (int)ChangeLogSubTyp.AlleTypen && (int)logProperty == (int)ChangeLogProperty.AlleEigenschaften)
                {
                    cmd.CommandText = SQLSelecLogBy2;
                    cmd.Parameters.Add("@SUB_TYP", System.Data.SqlDbType.Int).Value = (int)logSubTyp;
                }
                else if ((int)logSubTyp == (int)ChangeLogSubTyp.AlleTypen && (int)logProperty != (int)ChangeLogProperty.AlleEigenschaften)
                {
                    cmd.CommandText = SQLSelecLogBy2a;
                    // The property is compared by its enum member name as text, while type and
                    // sub-type are compared as integers.
                    cmd.Parameters.Add("@PROPERTY", System.Data.SqlDbType.NVarChar).Value = logProperty.ToString();
                }
                else if ((int)logSubTyp == (int)ChangeLogSubTyp.AlleTypen && (int)logProperty == (int)ChangeLogProperty.AlleEigenschaften)
                {
                    cmd.CommandText = SQLSelecLogBy1;
                }
                else
                {
                    cmd.CommandText = SQLSelecLogBy3;
                    cmd.Parameters.Add("@SUB_TYP", System.Data.SqlDbType.Int).Value = (int)logSubTyp;
                    cmd.Parameters.Add("@PROPERTY", System.Data.SqlDbType.NVarChar).Value = logProperty.ToString();
                }

                
                connDB.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        ChangeLog log = new ChangeLog();
                        log.logId = Convert.ToInt32(reader["logId"]);
                        log.App = (ChangeLogApp)Convert.ToInt32(reader["app"]);
                        log.Typ = (ChangeLogTyp)Convert.ToInt32(reader["typ"]);
                        int? subTyp = (reader["subTyp"]).ToIntOrNull();
                        // If the helper returns no integer for subTyp, the entry gets Undefiniert
                        // instead.
                        if (subTyp != null)
                        {
                            log.SubTyp = (ChangeLogSubTyp)subTyp;
                        }
                        else
                        {
                            log.SubTyp = ChangeLogSubTyp.Undefiniert;
                        }
                        
                        log.Property = ChangeLogProperty.Undefiniert;
                        log.ContextId = (reader["contextId"]).ToULongOrNull();
                        // Convert.ToString turns a NULL parameters, changedAdress or comment
                        // column into an empty string. Convert.ToInt32 and Convert.ToUInt32 throw
                        // on a NULL logId, app, typ or changedUserId.
                        log.Parameters = Convert.ToString(reader["parameters"]);
                        // OldValue and NewValue keep the raw reader values, so an empty column
                        // arrives as DBNull.Value rather than null.
                        log.OldValue = reader["oldValue"];
                        log.NewValue = reader["newValue"];
                        log.ChangedUserId = Convert.ToUInt32(reader["changedUserId"]);
                        log.ChangedTime = (reader["changedTime"]).ToDateTimeOffsetOrDefault();
                        log.ChangedAdress = Convert.ToString(reader["changedAdress"]);
                        log.Comment = Convert.ToString(reader["comment"]);
                        liste.Add(log);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.CommonDB);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetOrganisationName", e);
            }

            finally
            {
                connDB.Close();
            }
            return liste;
        }


    }
}
