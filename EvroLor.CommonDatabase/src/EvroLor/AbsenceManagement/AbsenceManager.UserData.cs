/*
 * Reads and writes the data kept about a user beside its record: attribute definitions and each
 * user's attribute values, skills with their categories, and the custom fields an entry type asks
 * for. Reading methods open one connection, fill a list from one or more readers and close the
 * connection in a finally block. Writing methods go through ExecuteNonQuery or ExecuteScalar with
 * Param-built parameters, and user-level values are upserted by trying an UPDATE first and
 * inserting only when no row changed. Attribute writes drop the user from AbsenceUserManagerStatic
 * or refresh it, while skills, skill categories and custom fields are only flagged with isDeleted
 * instead of being removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// What is kept about a user besides its record: attributes (locked ones the program
    /// defines, custom ones the customer adds), skills with their categories and the fields an
    /// entry type asks for.
    /// </summary>
    public partial class AbsenceManager
    {
        private const string SQL_SELECT_ATTRIBUTES = "SELECT * FROM Attribute WHERE locked = @LOCKED ORDER BY attributeID";
        private const string SQL_SELECT_ATTRIBUTE_VALUES = "SELECT * FROM AttributePredefinedValue ORDER BY attributeID, [value]";
        private const string SQL_SELECT_USER_ATTRIBUTE_VALUES = "SELECT attributeID, [value] FROM User_Has_Attribute WHERE userID = @USER_ID";
        private const string SQL_SELECT_ATTRIBUTE_ID_BY_NAME = "SELECT attributeID FROM Attribute WHERE [name] = @NAME";
        private const string SQL_UPDATE_USER_ATTRIBUTE = "UPDATE User_Has_Attribute SET [value] = @VALUE WHERE userID = @USER_ID AND attributeID = @ATTRIBUTE_ID";
        private const string SQL_INSERT_USER_ATTRIBUTE = "INSERT INTO User_Has_Attribute (userID, attributeID, [value]) VALUES (@USER_ID, @ATTRIBUTE_ID, @VALUE)";
        private const string SQL_UPDATE_LOCKED_ATTRIBUTE = "UPDATE Attribute SET label = @LABEL, visible = @VISIBLE WHERE attributeID = @ATTRIBUTE_ID";
        /// <summary>
        /// The SELECT SCOPE_IDENTITY() after each INSERT makes ExecuteScalar return the new row's
        /// ID, which the Set methods convert to int.
        /// </summary>
        private const string SQL_INSERT_ATTRIBUTE = "INSERT INTO Attribute ([name], label, dataType, locked, visible) VALUES (@NAME, @LABEL, @DATA_TYPE, @LOCKED, @VISIBLE);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_ATTRIBUTE = "UPDATE Attribute SET [name] = @NAME, label = @LABEL, dataType = @DATA_TYPE, locked = @LOCKED, visible = @VISIBLE WHERE attributeID = @ATTRIBUTE_ID";
        private const string SQL_DELETE_ATTRIBUTE_VALUES = "DELETE FROM AttributePredefinedValue WHERE attributeID = @ATTRIBUTE_ID";
        private const string SQL_INSERT_ATTRIBUTE_VALUE = "INSERT INTO AttributePredefinedValue (attributeID, [value], translatedValue) VALUES (@ATTRIBUTE_ID, @VALUE, @TRANSLATED)";
        private const string SQL_DELETE_USER_ATTRIBUTES = "DELETE FROM User_Has_Attribute WHERE attributeID = @ATTRIBUTE_ID";
        /// <summary>
        /// The locked = 0 condition means a locked attribute never matches, so the delete reports 0
        /// rows for it and DeleteCustomAttribute then does nothing further.
        /// </summary>
        private const string SQL_DELETE_ATTRIBUTE = "DELETE FROM Attribute WHERE attributeID = @ATTRIBUTE_ID AND locked = 0";
        private const string SQL_SELECT_CUSTOM_FIELDS = "SELECT * FROM CalendarEntryUserField WHERE calendarEntryTypeID = @TYPE_ID AND isDeleted = 0 ORDER BY position, calendarEntryUserFieldID";
        private const string SQL_INSERT_CUSTOM_FIELD = "INSERT INTO CalendarEntryUserField (calendarEntryTypeID, fieldName, position, description, isMandatory, listOfValues, udfClass) VALUES (@TYPE_ID, @NAME, @POSITION, @DESCRIPTION, @MANDATORY, @LIST_VALUES, @CLASS);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_CUSTOM_FIELD = "UPDATE CalendarEntryUserField SET calendarEntryTypeID = @TYPE_ID, fieldName = @NAME, position = @POSITION, description = @DESCRIPTION, isMandatory = @MANDATORY, listOfValues = @LIST_VALUES, udfClass = @CLASS WHERE calendarEntryUserFieldID = @FIELD_ID";
        /// <summary>
        /// Fields, skills and categories are hidden with isDeleted = 1 instead of being removed,
        /// and the SELECTs above skip such rows.
        /// </summary>
        private const string SQL_DELETE_CUSTOM_FIELD = "UPDATE CalendarEntryUserField SET isDeleted = 1 WHERE calendarEntryUserFieldID = @FIELD_ID";
        private const string SQL_SELECT_SKILL_CATEGORIES = "SELECT * FROM SkillCategory WHERE isDeleted = 0 ORDER BY [name]";
        private const string SQL_SELECT_SKILLS = "SELECT * FROM Skill WHERE isDeleted = 0 ORDER BY [name]";
        private const string SQL_SELECT_USER_SKILL_IDS = "SELECT skillID FROM User_Has_Skill WHERE userID = @USER_ID";
        private const string SQL_INSERT_SKILL = "INSERT INTO Skill ([name], skillCategoryID, active, availability) VALUES (@NAME, @CATEGORY_ID, @ACTIVE, @AVAILABILITY);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_SKILL = "UPDATE Skill SET [name] = @NAME, skillCategoryID = @CATEGORY_ID, active = @ACTIVE, availability = @AVAILABILITY WHERE skillID = @SKILL_ID";
        private const string SQL_INSERT_SKILL_CATEGORY = "INSERT INTO SkillCategory ([name]) VALUES (@NAME);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_SKILL_CATEGORY = "UPDATE SkillCategory SET [name] = @NAME WHERE skillCategoryID = @CATEGORY_ID";
        private const string SQL_DELETE_SKILL = "UPDATE Skill SET isDeleted = 1 WHERE skillID = @SKILL_ID";
        private const string SQL_DELETE_SKILL_CATEGORY = "UPDATE SkillCategory SET isDeleted = 1 WHERE skillCategoryID = @CATEGORY_ID";
        /// <summary>
        /// SetUserSkill always runs this delete first, so a user never gets two rows for one skill.
        /// </summary>
        private const string SQL_DELETE_USER_SKILL = "DELETE FROM User_Has_Skill WHERE userID = @USER_ID AND skillID = @SKILL_ID";
        private const string SQL_INSERT_USER_SKILL = "INSERT INTO User_Has_Skill (userID, skillID) VALUES (@USER_ID, @SKILL_ID)";

        /// <summary>
        /// The defined attributes, the locked (program) or the custom ones, with their
        /// predefined values.
        /// </summary>
        public UserAttributeList GetAttributeList(bool locked)
        {
            UserAttributeList attributes = new UserAttributeList();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_ATTRIBUTES, connection);
                command.Parameters.Add("@LOCKED", SqlDbType.Bit).Value = locked;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    attributes.Add(new UserAttribute((int)reader["attributeID"], (string)reader["name"], reader["label"] as string, null)
                    {
                        DataType = reader["dataType"] as string,
                        Locked = (bool)reader["locked"],
                        Visible = (bool)reader["visible"]
                    });
                }
                // The first reader must be closed before the second command runs, because a
                // SqlConnection without multiple active result sets allows only one open reader.
                reader.Close();
                reader = NewCommand(SQL_SELECT_ATTRIBUTE_VALUES, connection).ExecuteReader();
                while (reader.Read())
                {
                    // All predefined values are read, not only those of the requested kind; a
                    // value whose attribute is not in the list finds null and is skipped.
                    UserAttribute attribute = attributes.Find(a => a.ID == (int)reader["attributeID"]);
                    if (attribute != null)
                    {
                        attribute.PossibleValues.Add(new UserAttributePredefinedValue { Value = (string)reader["value"], TranslatedValue = reader["translatedValue"] as string });
                    }
                }
            }
            finally
            {
                connection.Close();
            }
            return attributes;
        }

        /// <summary>
        /// The locked or the custom attributes with the user's values ("" where it has none).
        /// The values are always read from the database, so refresh changes nothing.
        /// </summary>
        public UserAttributeList GetUserAttributes(ulong userId, bool locked, bool refresh)
        {
            // The definitions are read on their own connection before this one opens, so the list
            // holds every attribute of the kind even where the user has no value.
            UserAttributeList attributes = GetAttributeList(locked);
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_USER_ATTRIBUTE_VALUES, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                // Keyed by attribute ID; should the table hold two rows for the same attribute,
                // the one read last wins.
                Dictionary<int, string> values = new Dictionary<int, string>();
                while (reader.Read())
                {
                    values[(int)reader["attributeID"]] = reader["value"] as string;
                }
                foreach (UserAttribute attribute in attributes)
                {
                    string value;
                    // Both a missing row and a stored NULL give ""; for example, attribute 5 with
                    // no row and attribute 6 stored as NULL both end up with Value "".
                    attribute.Value = values.TryGetValue(attribute.ID, out value) ? value ?? "" : "";
                }
            }
            finally
            {
                connection.Close();
            }
            return attributes;
        }

        /// <summary>
        /// Upsert: the UPDATE changes 0 rows when the user has no value for the attribute yet, and
        /// only then is a row inserted; the same parameter array serves both statements and the
        /// result is always true.
        /// </summary>
        public bool SetUserAttribute(ulong userId, UserAttribute attribute)
        {
            SqlParameter[] keys = { Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID), Param("@VALUE", SqlDbType.NVarChar, attribute.Value) };
            if (ExecuteNonQuery(SQL_UPDATE_USER_ATTRIBUTE, keys) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_USER_ATTRIBUTE, keys);
            }
            // The user is dropped from AbsenceUserManagerStatic after the write, so that store
            // does not keep the user as it was before.
            AbsenceUserManagerStatic.RemoveItem(userId);
            return true;
        }

        /// <summary>
        /// Only the user's ID is used; the rest of the AbsenceUser is ignored.
        /// </summary>
        public bool SetUserAttribute(AbsenceUser user, UserAttribute attribute)
        {
            return SetUserAttribute(user.ID, attribute);
        }

        /// <summary>
        /// Sets the user's value of the attribute with that name; false when there is none.
        /// </summary>
        public bool SetUserAttributeByName(ulong userId, string attributeName, string value)
        {
            // The predefined attribute "mail" is the address of the user's record.
            if (attributeName == PredefinedUserAttribute.mail.Description())
            {
                // The mail attribute is written into the email column of the user's record through
                // SQL_UPDATE_USER_FLAG, with the column name formatted into the statement, and no
                // User_Has_Attribute row is touched.
                AbsenceUserManagerStatic.RemoveItem(userId);
                // True only when a user row was changed, so an unknown user ID gives false.
                return ExecuteNonQuery(string.Format(SQL_UPDATE_USER_FLAG, "email"), Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@VALUE", SqlDbType.NVarChar, value)) > 0;
            }
            // ExecuteScalar returns the first column of the first row, so if several attributes
            // share the name the first one found is used; null means no attribute has this name.
            object id = ExecuteScalar(SQL_SELECT_ATTRIBUTE_ID_BY_NAME, Param("@NAME", SqlDbType.NVarChar, attributeName));
            if (id == null)
            {
                return false;
            }
            // The name also serves as the label here because SetUserAttribute only reads the
            // attribute's ID and Value.
            return SetUserAttribute(userId, new UserAttribute(Convert.ToInt32(id), attributeName, attributeName, value));
        }

        /// <summary>
        /// Saves the label and visibility of a locked attribute (its name and type stay).
        /// </summary>
        public void SetLockedAttribute(UserAttribute attribute)
        {
            // Only label and visibility are written, so a locked attribute's name and data type
            // cannot be changed through here.
            ExecuteNonQuery(SQL_UPDATE_LOCKED_ATTRIBUTE, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID), Param("@LABEL", SqlDbType.NVarChar, attribute.Label), Param("@VISIBLE", SqlDbType.Bit, attribute.Visible));
        }

        /// <summary>
        /// Creates (ID 0 or below) or saves a custom attribute with its predefined values.
        /// </summary>
        public void SetCustomAttribute(UserAttribute attribute)
        {
            // One parameter array serves both the INSERT and the UPDATE; the INSERT ignores
            // @ATTRIBUTE_ID, and a null Name falls back to the Label.
            SqlParameter[] values =
            {
                Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID), Param("@NAME", SqlDbType.NVarChar, attribute.Name ?? attribute.Label),
                Param("@LABEL", SqlDbType.NVarChar, attribute.Label), Param("@DATA_TYPE", SqlDbType.VarChar, attribute.DataType),
                Param("@LOCKED", SqlDbType.Bit, attribute.Locked), Param("@VISIBLE", SqlDbType.Bit, attribute.Visible)
            };
            if (attribute.ID <= 0)
            {
                // The new ID is written back into the attribute, because the predefined values
                // below are stored under it.
                attribute.ID = Convert.ToInt32(ExecuteScalar(SQL_INSERT_ATTRIBUTE, values));
            }
            else
            {
                ExecuteNonQuery(SQL_UPDATE_ATTRIBUTE, values);
            }
            // Predefined values are replaced as a whole: all stored ones are deleted and the
            // current ones inserted, so a null or empty PossibleValues leaves the attribute
            // without any.
            ExecuteNonQuery(SQL_DELETE_ATTRIBUTE_VALUES, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID));
            foreach (UserAttributePredefinedValue value in attribute.PossibleValues ?? new List<UserAttributePredefinedValue>())
            {
                ExecuteNonQuery(SQL_INSERT_ATTRIBUTE_VALUE, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID), Param("@VALUE", SqlDbType.NVarChar, value.Value), Param("@TRANSLATED", SqlDbType.NVarChar, value.TranslatedValue));
            }
        }

        /// <summary>
        /// Deletes a custom attribute with its values (locked attributes stay).
        /// </summary>
        public void DeleteCustomAttribute(UserAttribute attribute)
        {
            // The values are only cleaned up when the attribute row was really deleted; a locked
            // or unknown attribute gives 0 rows and leaves everything as it was.
            if (ExecuteNonQuery(SQL_DELETE_ATTRIBUTE, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID)) > 0)
            {
                ExecuteNonQuery(SQL_DELETE_ATTRIBUTE_VALUES, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID));
                // The values users hold for the attribute go too, then the whole user store is
                // refreshed, because every user may have had one.
                ExecuteNonQuery(SQL_DELETE_USER_ATTRIBUTES, Param("@ATTRIBUTE_ID", SqlDbType.Int, attribute.ID));
                AbsenceUserManagerStatic.Refresh();
            }
        }

        /// <summary>
        /// The fields an entry type asks for, in their order.
        /// </summary>
        public CustomFieldList GetUserDefinedFields(CalendarEntryType type)
        {
            CustomFieldList fields = new CustomFieldList();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_CUSTOM_FIELDS, connection);
                // Only fields not marked deleted are read, ordered by position and, for equal
                // positions, by their ID.
                command.Parameters.Add("@TYPE_ID", SqlDbType.Int).Value = type.ID;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL listOfValues becomes an empty string, as SetCustomField also stores
                    // it.
                    fields.Add(new CustomField
                    {
                        ID = (int)reader["calendarEntryUserFieldID"],
                        Name = (string)reader["fieldName"],
                        Position = (int)reader["position"],
                        CalendarEntryTypeID = (int)reader["calendarEntryTypeID"],
                        Description = reader["description"] as string,
                        IsMandatory = (bool)reader["isMandatory"],
                        ListOfValues = reader["listOfValues"] as string ?? string.Empty,
                        UDFClass = reader["udfClass"] as string
                    });
                }
            }
            finally
            {
                connection.Close();
            }
            return fields;
        }

        /// <summary>
        /// Saves a field of its entry type (a new one for ID 0, which then gets its ID).
        /// </summary>
        public bool SetCustomField(CustomField field)
        {
            // The field's own ID is not in this list, because the INSERT has no @FIELD_ID; it is
            // appended below only for the UPDATE.
            List<SqlParameter> values = new List<SqlParameter>
            {
                Param("@TYPE_ID", SqlDbType.Int, field.CalendarEntryTypeID),
                Param("@NAME", SqlDbType.NVarChar, field.Name),
                Param("@POSITION", SqlDbType.Int, field.Position),
                Param("@DESCRIPTION", SqlDbType.NVarChar, field.Description),
                Param("@MANDATORY", SqlDbType.Bit, field.IsMandatory),
                Param("@LIST_VALUES", SqlDbType.NVarChar, field.ListOfValues ?? string.Empty),
                Param("@CLASS", SqlDbType.VarChar, field.UDFClass)
            };
            if (field.ID <= 0)
            {
                // The ID from SCOPE_IDENTITY is written back into the field, and success means it
                // came back positive.
                field.ID = Convert.ToInt32(ExecuteScalar(SQL_INSERT_CUSTOM_FIELD, values.ToArray()));
                return field.ID > 0;
            }
            values.Add(Param("@FIELD_ID", SqlDbType.Int, field.ID));
            // False when no field has this ID.
            return ExecuteNonQuery(SQL_UPDATE_CUSTOM_FIELD, values.ToArray()) > 0;
        }

        /// <summary>
        /// Deletes a field (values already entered for it stay with their entries).
        /// </summary>
        public bool DeleteCustomFields(CustomField field)
        {
            // Returns false when no field row with this ID was found.
            return ExecuteNonQuery(SQL_DELETE_CUSTOM_FIELD, Param("@FIELD_ID", SqlDbType.Int, field.ID)) > 0;
        }

        public SkillCategoryList GetSkillCategories()
        {
            SkillCategoryList categories = new SkillCategoryList();
            SqlConnection connection = GetConnection();
            try
            {
                connection.Open();
                // Only categories not marked deleted are read, ordered by name.
                SqlDataReader reader = NewCommand(SQL_SELECT_SKILL_CATEGORIES, connection).ExecuteReader();
                while (reader.Read())
                {
                    categories.Add(new SkillCategory { ID = (int)reader["skillCategoryID"], Name = (string)reader["name"] });
                }
            }
            finally
            {
                connection.Close();
            }
            return categories;
        }

        public SkillList GetSkills()
        {
            // Categories are read first on their own connection so each skill can be given its
            // category object.
            SkillCategoryList categories = GetSkillCategories();
            SkillList skills = new SkillList();
            SqlConnection connection = GetConnection();
            try
            {
                connection.Open();
                SqlDataReader reader = NewCommand(SQL_SELECT_SKILLS, connection).ExecuteReader();
                while (reader.Read())
                {
                    // The column may be NULL; the as cast then yields null instead of throwing.
                    int? categoryId = reader["skillCategoryID"] as int?;
                    // When the category is unknown or marked deleted, the skill gets a bare
                    // category carrying only its ID, or 0 for NULL; for example, a skill in
                    // deleted category 7 gets new SkillCategory { ID = 7 }.
                    skills.Add(new Skill
                    {
                        ID = (int)reader["skillID"],
                        Name = (string)reader["name"],
                        Active = (bool)reader["active"],
                        Availability = (int)reader["availability"],
                        Category = categories.Find(c => c.ID == categoryId) ?? new SkillCategory { ID = categoryId ?? 0 }
                    });
                }
            }
            finally
            {
                connection.Close();
            }
            return skills;
        }

        /// <summary>
        /// The skills the user has.
        /// </summary>
        public SkillList GetUserSkills(ulong userId)
        {
            // The IDs are collected and the connection closed before GetSkills opens its own
            // connections.
            HashSet<int> ids = new HashSet<int>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_USER_SKILL_IDS, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ids.Add((int)reader["skillID"]);
                }
            }
            finally
            {
                connection.Close();
            }
            SkillList skills = new SkillList();
            // Filtering through GetSkills drops skills marked deleted even when the user is still
            // linked to them, and keeps the name order.
            skills.AddRange(GetSkills().Where(s => ids.Contains(s.ID)));
            return skills;
        }

        /// <summary>
        /// Creates (ID 0 or below) or saves a skill and returns its ID.
        /// </summary>
        public int SetSkill(Skill skill)
        {
            // A missing category or an ID of 0 or below is stored as NULL rather than as 0.
            int? categoryId = skill.Category != null && skill.Category.ID > 0 ? skill.Category.ID : (int?)null;
            SqlParameter[] values =
            {
                Param("@SKILL_ID", SqlDbType.Int, skill.ID), Param("@NAME", SqlDbType.NVarChar, skill.Name), Param("@CATEGORY_ID", SqlDbType.Int, categoryId),
                Param("@ACTIVE", SqlDbType.Bit, skill.Active), Param("@AVAILABILITY", SqlDbType.Int, skill.Availability)
            };
            if (skill.ID <= 0)
            {
                // The new ID is only returned; skill.ID itself is left unchanged, so the caller
                // must take it from the result.
                return Convert.ToInt32(ExecuteScalar(SQL_INSERT_SKILL, values));
            }
            ExecuteNonQuery(SQL_UPDATE_SKILL, values);
            return skill.ID;
        }

        /// <summary>
        /// Creates (ID 0 or below) or renames a skill category and returns its ID.
        /// </summary>
        public int SetSkillCategory(SkillCategory category)
        {
            if (category.ID <= 0)
            {
                // Like SetSkill, the new ID is returned and category.ID is not updated.
                return Convert.ToInt32(ExecuteScalar(SQL_INSERT_SKILL_CATEGORY, Param("@NAME", SqlDbType.NVarChar, category.Name)));
            }
            ExecuteNonQuery(SQL_UPDATE_SKILL_CATEGORY, Param("@CATEGORY_ID", SqlDbType.Int, category.ID), Param("@NAME", SqlDbType.NVarChar, category.Name));
            return category.ID;
        }

        public void DeleteSkill(Skill skill)
        {
            // The skill is only flagged; User_Has_Skill rows stay, and GetUserSkills filters the
            // skill out through GetSkills.
            ExecuteNonQuery(SQL_DELETE_SKILL, Param("@SKILL_ID", SqlDbType.Int, skill.ID));
        }

        public void DeleteSkillCategory(SkillCategory category)
        {
            // Skills in the category keep its ID; GetSkills then gives them a bare category with
            // that ID.
            ExecuteNonQuery(SQL_DELETE_SKILL_CATEGORY, Param("@CATEGORY_ID", SqlDbType.Int, category.ID));
        }

        /// <summary>
        /// Gives the user the skill (skill.Active) or takes it away.
        /// </summary>
        public bool SetUserSkill(ulong userId, Skill skill)
        {
            // Deleting first makes both branches end in a defined state: with Active one link row
            // exists, without it none; the result is always true.
            ExecuteNonQuery(SQL_DELETE_USER_SKILL, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@SKILL_ID", SqlDbType.Int, skill.ID));
            if (skill.Active)
            {
                ExecuteNonQuery(SQL_INSERT_USER_SKILL, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@SKILL_ID", SqlDbType.Int, skill.ID));
            }
            return true;
        }
    }
}
