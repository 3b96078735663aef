/*
 * Reads and writes the user-defined employee properties through DbBefehl in three tables: the
 * property definitions of one program, the choices a property offers, and each user's value with
 * its expiry date and mailing job link. Every read maps rows through ReadProperty, ReadMetaValue
 * or an inline lambda, and single-row lookups take the first row or null. Every write builds a
 * named-parameter command, adds the shared parameters from AddPropertyParameters or AddValueKey
 * plus the tracking parameters, and runs it through DbBefehl.Execute. Inserts that need the new ID
 * pass true and convert the returned identity. The job link is written only by
 * AddSyncJobID2Property and is left untouched by later saves of the value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using EvroLor.Utils.Property;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// The user-defined properties of the employees (UserProperty), the values a List property
    /// offers (UserPropertyPredefinedValue) and each user's value with its expiry date and
    /// mailing job (UserPropertyValue, one row per user and property).
    /// </summary>
    public class PropertyDB : BaseDB
    {
        /// <summary>
        /// Ordered by ID, so the list keeps the order the properties were created in; hidden
        /// properties are included because IsVisible is not filtered.
        /// </summary>
        private const string SQL_SELECT_PROPERTYS = "SELECT * FROM UserProperty WHERE appType = @APP_TYPE ORDER BY propertyId";

        private const string SQL_SELECT_PROPERTY = "SELECT * FROM UserProperty WHERE propertyId = @PROPERTY_ID";

        /// <summary>
        /// Names both the created and the changed user and date, so the caller has to supply all
        /// four tracking parameters, not only the created pair.
        /// </summary>
        private const string SQL_INSERT_PROPERTY = "INSERT INTO UserProperty (name, appType, dataType, isVisible, hasMailingActive, mailTemplateId, "
            + "recipient, frequencyType, numFrequency, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@NAME, @APP_TYPE, @DATA_TYPE, "
            + "@IS_VISIBLE, @HAS_MAILING_ACTIVE, @MAIL_TEMPLATE_ID, @RECIPIENT, @FREQUENCY_TYPE, @NUM_FREQUENCY, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, "
            + "@GEAENDERT_USER_ID, @GEAENDERT_DATUM)" + SQL_SELECT_SCOPE_IDENTITY;

        /// <summary>
        /// appType and dataType can be rewritten here as well; only the created columns stay as
        /// they were.
        /// </summary>
        private const string SQL_UPDATE_PROPERTY = "UPDATE UserProperty SET name = @NAME, appType = @APP_TYPE, dataType = @DATA_TYPE, isVisible = @IS_VISIBLE, "
            + "hasMailingActive = @HAS_MAILING_ACTIVE, mailTemplateId = @MAIL_TEMPLATE_ID, recipient = @RECIPIENT, frequencyType = @FREQUENCY_TYPE, "
            + "numFrequency = @NUM_FREQUENCY, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE propertyId = @PROPERTY_ID";

        private const string SQL_SELECT_PREDEFINED_VALUES = "SELECT * FROM UserPropertyPredefinedValue WHERE propertyId = @PROPERTY_ID ORDER BY propertyValueId";

        private const string SQL_INSERT_PREDEFINED_VALUE = "INSERT INTO UserPropertyPredefinedValue (propertyId, value) VALUES (@PROPERTY_ID, @VALUE)"
            + SQL_SELECT_SCOPE_IDENTITY;

        private const string SQL_UPDATE_PREDEFINED_VALUE = "UPDATE UserPropertyPredefinedValue SET value = @VALUE WHERE propertyValueId = @PROPERTY_VALUE_ID";

        private const string SQL_DELETE_PREDEFINED_VALUE = "DELETE FROM UserPropertyPredefinedValue WHERE propertyValueId = @PROPERTY_VALUE_ID";

        /// <summary>
        /// Removes the whole row, so the expiry date and the syncJobId go with the value.
        /// </summary>
        private const string SQL_DELETE_VALUE = "DELETE FROM UserPropertyValue WHERE userId = @USER_ID AND propertyId = @PROPERTY_ID";

        private const string SQL_INSERT_VALUE = "INSERT INTO UserPropertyValue (userId, propertyId, value, expiryDate, erstelltUserID, erstelltAm, geaendertUserID, "
            + "geaendertAm) VALUES (@USER_ID, @PROPERTY_ID, @VALUE, @EXPIRY_DATE, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        /// <summary>
        /// One batch does the upsert: when a row for the user and property exists only value,
        /// expiryDate and the changed columns are updated, so syncJobId survives; otherwise the
        /// plain insert runs, which needs the created parameters too.
        /// </summary>
        private const string SQL_SAVE_VALUE = "IF EXISTS (SELECT * FROM UserPropertyValue WHERE userId = @USER_ID AND propertyId = @PROPERTY_ID) "
            + "UPDATE UserPropertyValue SET value = @VALUE, expiryDate = @EXPIRY_DATE, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM "
            + "WHERE userId = @USER_ID AND propertyId = @PROPERTY_ID "
            + "ELSE " + SQL_INSERT_VALUE;

        /// <summary>
        /// Touches only an existing row; it never creates one, which is why AddSyncJobID2Property
        /// can report a missing value.
        /// </summary>
        private const string SQL_UPDATE_SYNC_JOB_ID = "UPDATE UserPropertyValue SET syncJobId = @SYNC_JOB_ID WHERE userId = @USER_ID AND propertyId = @PROPERTY_ID";

        private const string SQL_SELECT_VALUES_OF_USER = "SELECT * FROM UserPropertyValue WHERE userId = @USER_ID";

        /// <summary>
        /// No uniqueness of syncJobId is enforced by the query; GetMetaValueOfSyncJob simply takes
        /// the first row returned.
        /// </summary>
        private const string SQL_SELECT_VALUE_OF_SYNC_JOB = "SELECT * FROM UserPropertyValue WHERE syncJobId = @SYNC_JOB_ID";

        /// <summary>
        /// The visible and hidden properties of one program, without values.
        /// </summary>
        public static List<Property> GetPropertys(PropertyAppType appType)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_PROPERTYS);
            cmd.Parameters.Add("@APP_TYPE", SqlDbType.Int).Value = (int)appType;
            // ReadProperty casts every column directly, so a NULL in any of them makes the read
            // fail instead of yielding a default.
            return DbBefehl.Read(cmd, "FehlerDbGetPropertys", ReadProperty);
        }

        /// <summary>
        /// The property with that ID, null when there is none.
        /// </summary>
        public static Property GetPropertyWithPropertyID(int propertyId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_PROPERTY);
            cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = propertyId;
            List<Property> result = DbBefehl.Read(cmd, "FehlerDbGetPropertyWithPropertyID", ReadProperty);
            // An unknown ID gives an empty list and therefore null, not an exception.
            return result.Count > 0 ? result[0] : null;
        }

        /// <summary>
        /// Stores a new property and returns its ID.
        /// </summary>
        public static int SaveNewProperty(Property property)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_PROPERTY);
            AddPropertyParameters(cmd, property);
            // SQL_INSERT_PROPERTY uses both the created and the changed tracking parameters, so
            // AddTrackingDataInsert has to add all four for the insert to run.
            AddTrackingDataInsert(cmd);
            // Convert.ToInt32 rather than a cast accepts whichever numeric type the returned
            // identity arrives as.
            return Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbSaveNewProperty", true));
        }

        public static void UpdateProperty(Property property)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_PROPERTY);
            AddPropertyParameters(cmd, property);
            // Named parameters make the order irrelevant, so the key can be added after the shared
            // ones.
            cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = property.propertyId;
            AddTrackingDataUpdate(cmd);
            DbBefehl.Execute(cmd, "FehlerDbUpdateProperty", false);
        }

        public static List<PropertyPredefinedValue> GetPredefinedValue(int propertyId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_PREDEFINED_VALUES);
            cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = propertyId;
            // The value column is cast without a DBNull check, so a stored choice must never be
            // NULL; AddPredefinedValue and UpdatePredefinedValue keep that by storing an empty
            // string for null.
            return DbBefehl.Read(cmd, "FehlerDbGetPredefinedValue", r => new PropertyPredefinedValue
            {
                PropertyValueId = (int)r["propertyValueId"],
                predefindedValue = (string)r["value"]
            });
        }

        /// <summary>
        /// Stores a new choice of the property and returns its ID.
        /// </summary>
        public static int AddPredefinedValue(PropertyPredefinedValue value, int propertyId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_PREDEFINED_VALUE);
            cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = propertyId;
            cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value.predefindedValue ?? string.Empty;
            // The new ID comes from the identity select appended to the insert, which Execute
            // returns when its last argument is true.
            return Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbAddPredefinedValue", true));
        }

        public static void UpdatePredefinedValue(PropertyPredefinedValue value)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_PREDEFINED_VALUE);
            cmd.Parameters.Add("@PROPERTY_VALUE_ID", SqlDbType.Int).Value = value.PropertyValueId;
            cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value.predefindedValue ?? string.Empty;
            DbBefehl.Execute(cmd, "FehlerDbUpdatePredefinedValue", false);
        }

        /// <summary>
        /// Deletes only the choice itself; user values that hold the same text in UserPropertyValue
        /// stay as they are.
        /// </summary>
        public static void DeletePredefinedValue(int propertyValueId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_PREDEFINED_VALUE);
            cmd.Parameters.Add("@PROPERTY_VALUE_ID", SqlDbType.Int).Value = propertyValueId;
            DbBefehl.Execute(cmd, "FehlerDbDeletePredefinedValue", false);
        }

        /// <summary>
        /// Removes the user's value of the property with its expiry date and job link.
        /// </summary>
        public static void DeleteValueOfProperty(ulong userId, int propertyId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_VALUE);
            AddValueKey(cmd, userId, propertyId);
            DbBefehl.Execute(cmd, "FehlerDbDeleteValueOfProperty", false);
        }

        /// <summary>
        /// Stores a value for a user who has none for the property yet, without expiry date.
        /// </summary>
        public static void AddValueOfProperty(ulong userId, int propertyId, string value)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_VALUE);
            AddValueKey(cmd, userId, propertyId);
            // A null value is stored as NULL here, unlike property and choice names, which become
            // empty strings.
            cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = (object)value ?? DBNull.Value;
            cmd.Parameters.Add("@EXPIRY_DATE", SqlDbType.DateTimeOffset).Value = DBNull.Value;
            AddTrackingDataInsert(cmd);
            // This is a bare insert with no existence check and no catch, so a second call for the
            // same user and property behaves however the table's keys decide;
            // AddOrUpdateValueOfProperty is the variant that checks first.
            DbBefehl.Execute(cmd, "FehlerDbAddValueOfProperty", false);
        }

        /// <summary>
        /// Stores the user's value and expiry date, keeping the job link of a value already stored.
        /// True when the value is stored; an error is logged and gives false.
        /// </summary>
        public static bool AddOrUpdateValueOfProperty(ulong userId, int propertyId, string value, DateTimeOffset? expiryDate)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SAVE_VALUE);
            AddValueKey(cmd, userId, propertyId);
            cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = (object)value ?? DBNull.Value;
            // A missing expiry date clears any date stored before, because the update branch
            // always writes expiryDate.
            cmd.Parameters.Add("@EXPIRY_DATE", SqlDbType.DateTimeOffset).Value = expiryDate.HasValue ? (object)expiryDate.Value : DBNull.Value;
            AddTrackingDataInsert(cmd);
            // The catch matches only the project's own SystemException alias; any other exception
            // type still leaves the method.
            try
            {
                DbBefehl.Execute(cmd, "FehlerDbAddOrUpdateValueOfProperty", false);
                return true;
            }
            catch (SystemException)
            {
                return false;
            }
        }

        /// <summary>
        /// Links the mailing job to the user's value; false when the user has no value of the
        /// property.
        /// </summary>
        public static bool AddSyncJobID2Property(ulong userId, int propertyId, int syncJobId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_SYNC_JOB_ID);
            AddValueKey(cmd, userId, propertyId);
            cmd.Parameters.Add("@SYNC_JOB_ID", SqlDbType.Int).Value = syncJobId;
            // Execute without the scalar flag returns the affected row count: a user with no
            // stored value of the property gives 0 and thus false, one existing row gives 1 and
            // true.
            return (int)DbBefehl.Execute(cmd, "FehlerDbAddSyncJobID2Property", false) > 0;
        }

        /// <summary>
        /// All values the user has stored.
        /// </summary>
        public static List<PropertyMetaValue> GetMetaValueOfUser(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_VALUES_OF_USER);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            // An empty list means the user has no values; userId is not read back into the result,
            // since the caller already has it.
            return DbBefehl.Read(cmd, "FehlerDbGetMetaValueOfUser", ReadMetaValue);
        }

        /// <summary>
        /// The value the mailing job watches, null when no value is linked to it.
        /// </summary>
        public static PropertyMetaValue GetMetaValueOfSyncJob(int syncJobId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_VALUE_OF_SYNC_JOB);
            cmd.Parameters.Add("@SYNC_JOB_ID", SqlDbType.Int).Value = syncJobId;
            List<PropertyMetaValue> result = DbBefehl.Read(cmd, "FehlerDbGetMetaValueOfSyncJob", ReadMetaValue);
            // When several rows carry the same job ID the query has no ORDER BY, so which row
            // comes first is not fixed.
            return result.Count > 0 ? result[0] : null;
        }

        /// <summary>
        /// Shared by both property reads so the list and the single lookup map columns identically.
        /// </summary>
        private static Property ReadProperty(SqlDataReader reader)
        {
            return new Property
            {
                propertyId = (int)reader["propertyId"],
                Name = (string)reader["name"],
                appType = (PropertyAppType)(int)reader["appType"],
                DataType = (PropertyDataType)(int)reader["dataType"],
                IsVisible = (bool)reader["isVisible"],
                HasMailingActive = (bool)reader["hasMailingActive"],
                MailTemplateID = (int)reader["mailTemplateId"],
                Recipient = (int)reader["recipient"],
                FrequencyType = (int)reader["frequencyType"],
                NumFrequency = (int)reader["numFrequency"]
            };
        }

        /// <summary>
        /// Only value, expiryDate and syncJobId may be NULL; each maps to null, while propertyId
        /// must be present.
        /// </summary>
        private static PropertyMetaValue ReadMetaValue(SqlDataReader reader)
        {
            return new PropertyMetaValue
            {
                propertyId = (int)reader["propertyId"],
                value = reader["value"] == DBNull.Value ? null : (string)reader["value"],
                expiryDate = reader["expiryDate"] == DBNull.Value ? (DateTimeOffset?)null : (DateTimeOffset)reader["expiryDate"],
                syncJobID = reader["syncJobId"] == DBNull.Value ? (int?)null : (int)reader["syncJobId"]
            };
        }

        private static void AddPropertyParameters(SqlCommand cmd, Property property)
        {
            // An empty string is stored in place of a null name.
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = property.Name ?? string.Empty;
            cmd.Parameters.Add("@APP_TYPE", SqlDbType.Int).Value = (int)property.appType;
            cmd.Parameters.Add("@DATA_TYPE", SqlDbType.Int).Value = (int)property.DataType;
            cmd.Parameters.Add("@IS_VISIBLE", SqlDbType.Bit).Value = property.IsVisible;
            cmd.Parameters.Add("@HAS_MAILING_ACTIVE", SqlDbType.Bit).Value = property.HasMailingActive;
            cmd.Parameters.Add("@MAIL_TEMPLATE_ID", SqlDbType.Int).Value = property.MailTemplateID;
            cmd.Parameters.Add("@RECIPIENT", SqlDbType.Int).Value = property.Recipient;
            cmd.Parameters.Add("@FREQUENCY_TYPE", SqlDbType.Int).Value = property.FrequencyType;
            cmd.Parameters.Add("@NUM_FREQUENCY", SqlDbType.Int).Value = property.NumFrequency;
        }

        /// <summary>
        /// The user ID is stored as BigInt through an unchecked cast, so IDs above long.MaxValue
        /// would be written as negative numbers; every value statement relies on this same pair as
        /// its key.
        /// </summary>
        private static void AddValueKey(SqlCommand cmd, ulong userId, int propertyId)
        {
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = propertyId;
        }
    }
}
