/*
 * Reads TimeTableType rows through ADO.NET and maps them to Artikel, ZeitTyp or TimeTableType
 * objects. Each method opens its own SqlConnection from SingletoneDBConnection.Instance, sets
 * SQL_COMMAND_TIME_OUT and a typed parameter, and closes the connection in finally. Any exception
 * inside the try is logged with AppLogManager.Error, including those the method throws itself. It
 * is then rethrown as the local SystemException with message key FehlerDbZeittypGet, so query
 * failures reach callers as that type.
 */
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace Evrolor.CommonDatabase
{
    public class ZeitTypDB : BaseDB
    {
        /// <summary>
        /// No isEnabled filter, unlike SQL_SELECT_ARTIKEL, so ErmittleZeittypMitId also finds
        /// disabled types.
        /// </summary>
        public const string SQL_SELECT_ZEITTYP =
        "SELECT * FROM TimeTableType WHERE timeTableTypeID = @TTT_ID ";

        public const string SQL_SELECT_ARTIKEL =
        "SELECT * FROM TimeTableType WHERE timeTableTypeID = @TTT_ID AND isEnabled = 1";

        public const string SQL_SELECT_ZEITTYP_4_USER =
        "SELECT * FROM TimeTableType, Time_User_Type WHERE [TimeTableType].timeTableTypeID = [Time_User_Type].typeId AND [TimeTableType].isEnabled = 1 AND [TimeTableType].isVisible = 1 AND [Time_User_Type].deleted = 0 AND [Time_User_Type].userId = @USR_ID";

        /// <summary>
        /// Returns null when the ID has no row or the type is disabled; only the first row is read.
        /// </summary>
        public static Artikel ErmittleArtikel(
            int artikelId,
            string locale)
        {
            Artikel artikel = null;

            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var sqlConn = SingletoneDBConnection.Instance.connectionString;
            using (var connection = new SqlConnection(sqlConn))
            {
                try
                {
                    command.Connection = connection;
                    command.CommandText = SQL_SELECT_ARTIKEL;
                    command.Parameters.Add("@TTT_ID", System.Data.SqlDbType.Int).Value = artikelId;

                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            artikel = new Artikel();
                            bool isAbsence = (bool)reader["isAbsence"];
                            bool isOutOfOffice = (bool)reader["isOutOfOffice"];
                            string timeTableTypeName = (string)reader["timeTableType"];
                            string timeTableTypeName_DE = (string)CheckNull(reader["timeTableType_DE"], null);

                            artikel.ID = artikelId;
                            artikel.IsAbsence = isAbsence;
                            artikel.IsOutOfOffice = isOutOfOffice;
                            // The German name is used only when it exists and locale equals DE
                            // ignoring case; locale de-DE, for example, gets timeTableType.
                            if (timeTableTypeName_DE != null && locale != null &&
                                locale.Equals("DE", StringComparison.InvariantCultureIgnoreCase))
                            {
                                artikel.Name = timeTableTypeName_DE;
                            }
                            else
                            {
                                artikel.Name = timeTableTypeName;
                            }

                            // Article number and Wawi ID are read only for imported rows, other
                            // rows keep their defaults; the direct casts need a non-null string
                            // and a bigint, or the InvalidCastException is wrapped below.
                            bool istWawi_Import = (bool)reader["isWawiImported"];
                            if (istWawi_Import)
                            {
                                artikel.ArtikelNummer = (string)reader["artikelnummer"];
                                artikel.WawiID = (long)reader["wawiID"];
                            }
                            // Leaves the loop after the first row.
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e);
                    throw new SystemException("FehlerDbZeittypGet", e);
                }
                finally
                {
                    connection.Close();
                }
            }
            return artikel;
        }

        /// <summary>
        /// Unlike ErmittleArtikel, this throws when nothing is found and reads every returned row,
        /// so a later row would overwrite earlier values.
        /// </summary>
        public static ZeitTyp ErmittleZeittypMitId(
        int zeittypId, string locale)
        {
            ZeitTyp result = null;

            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var sqlConn = SingletoneDBConnection.Instance.connectionString;
            using (var connection = new SqlConnection(sqlConn))
            {
                try
                {
                    command.Connection = connection;
                    command.CommandText = SQL_SELECT_ZEITTYP;
                    command.Parameters.Add("@TTT_ID", System.Data.SqlDbType.Int).Value = zeittypId;

                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    if (reader.HasRows)
                    {
                        result = new ZeitTyp();
                        while (reader.Read())
                        {
                            bool is_ausserhalb = (bool)reader["isOutOfOffice"];
                            string name = (string)reader["timeTableType"];
                            string name_de = (string)CheckNull(reader["timeTableType_DE"], null);

                            result.Id = zeittypId;
                            result.Ausserhalb = is_ausserhalb;

                            // The two later branches both assign the base name, so the result is
                            // the German name only when it is non-null and locale is DE.
                            if (name_de != null && locale != null &&
                                locale.Equals("DE", StringComparison.InvariantCultureIgnoreCase))
                            {
                                result.Bezeichnung = name_de;
                            }
                            else if (name_de != null)
                            {
                                result.Bezeichnung = name;
                            }
                            else
                            {
                                result.Bezeichnung = name;
                            }

                            // Unboxing needs a non-null bigint; the long is then converted to
                            // ulong, which in an unchecked context turns -1 into
                            // 18446744073709551615.
                            result.WawiId = (ulong)(long)reader["wawiID"];
                        }
                    }
                    else
                    {
                        // Thrown inside the try, so the catch wraps it: callers get
                        // SystemException with this ApplicationException as InnerException.
                        throw new ApplicationException("FehlerDbZeittypGet");
                    }
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e);
                    throw new SystemException("FehlerDbZeittypGet", e);
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Same query and mapping as GetTimeTypes4User, but the user comes from the logged-in
        /// employee; that lookup runs inside the try, so its failure is also wrapped.
        /// </summary>
        public static IEnumerable<TimeTableType> GetTimeTypes4ActUser()
        {
            var result = new List<TimeTableType>();

            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var sqlConn = SingletoneDBConnection.Instance.connectionString;
            using (var connection = new SqlConnection(sqlConn))
            {
                try
                {
                    // TYPE_ID holds the employee's ID and is bound to @USR_ID.
                    ulong TYPE_ID = LoginDB.ErmittleEingeloggtenMitarbeiter().ID;

                    command.Connection = connection;
                    command.CommandText = SQL_SELECT_ZEITTYP_4_USER;
                    command.Parameters.Add("@USR_ID", System.Data.SqlDbType.BigInt).Value = TYPE_ID;

                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    // With no rows the list stays empty; null is never returned.
                    if (reader.HasRows)
                    {
                        TimeTableType type = null;
                        while (reader.Read())
                        {
                            // The colors use as int?, so DBNull gives null instead of throwing;
                            // Name always takes timeTableType, as no locale is involved.
                            type = new TimeTableType
                            {
                                ID = (int)reader["timeTableTypeID"],
                                Name = (string)reader["timeTableType"],
                                IsAbsence = (bool)reader["isAbsence"],
                                IsOutOfOffice = (bool)reader["isOutOfOffice"],
                                IsEnabled = (bool)reader["isEnabled"],
                                IsVisible = (bool)reader["isVisible"],
                                IsCustom = (bool)reader["isCustom"],
                                BackColor = reader["BackColor"] as int?,
                                ForeColor = reader["ForeColor"] as int?,
                            };
                            result.Add(type);
                        }
                    }
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e);
                    throw new SystemException("FehlerDbZeittypGet", e);
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
		}

		/// <summary>
		/// Returns an empty list when the user has no enabled, visible type with an undeleted
		/// assignment.
		/// </summary>
		public static IEnumerable<TimeTableType> GetTimeTypes4User(ulong userId)
		{
			var result = new List<TimeTableType>();

			SqlCommand command = new SqlCommand();
			command.CommandTimeout = SQL_COMMAND_TIME_OUT;
			var sqlConn = SingletoneDBConnection.Instance.connectionString;
			using (var connection = new SqlConnection(sqlConn))
			{
				try
				{
					command.Connection = connection;
					command.CommandText = SQL_SELECT_ZEITTYP_4_USER;
					command.Parameters.Add("@USR_ID", System.Data.SqlDbType.BigInt).Value = userId;

					connection.Open();
					SqlDataReader reader = command.ExecuteReader();

					if (reader.HasRows)
					{
						TimeTableType type = null;
						while (reader.Read())
						{
							type = new TimeTableType
							{
								ID = (int)reader["timeTableTypeID"],
								Name = (string)reader["timeTableType"],
								IsAbsence = (bool)reader["isAbsence"],
								IsOutOfOffice = (bool)reader["isOutOfOffice"],
								IsEnabled = (bool)reader["isEnabled"],
								IsVisible = (bool)reader["isVisible"],
								IsCustom = (bool)reader["isCustom"],
								BackColor = reader["BackColor"] as int?,
								ForeColor = reader["ForeColor"] as int?,
							};
							result.Add(type);
						}
					}
				}
				catch (Exception e)
				{
					AppLogManager.Error(e);
					throw new SystemException("FehlerDbZeittypGet", e);
				}
				finally
				{
					connection.Close();
				}
			}
			return result;
		}
	}
}
