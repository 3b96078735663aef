/*
 * Reads and writes property definitions, their predefined list values and per-user values through
 * the static PropertyDB layer, and ties a stored value that has an expiry date to a sync job
 * reached through Facade.Instance. List-typed properties get their predefined values loaded on
 * read and reconciled on save by SavePredefinedValue. User values arrive as strings in
 * PropertyMetaValue records and are parsed into the typed field that matches DataType, with false,
 * 0 or empty text as fallbacks. Every member is static and the class keeps no state of its own;
 * NextTermin is read from the sync job whenever a property carries a syncJobID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Property;
using Evrolor.Common;

namespace QuavaTor.Businnes.Service
{
    public class PropertyService
    {
        /// <summary>
        /// Loads all properties of the app type. Only List-typed ones trigger a second query each
        /// for their predefined values, so other types keep whatever PropertyDB set.
        /// </summary>
        public static List<Property> GetPropertys(PropertyAppType appType)
        {
            List<Property> result = PropertyDB.GetPropertys(appType);
            foreach (Property iProperty in result)
            {
                if (iProperty.DataType == PropertyDataType.List)
                {
                    iProperty.ListPredefinedValue = PropertyDB.GetPredefinedValue(iProperty.propertyId);
                }
            }
            return result;
        }

        /// <summary>
        /// The property is inserted first because its returned id is the key under which the
        /// predefined values are stored. The same id is the method's result.
        /// </summary>
        public static int SaveNewProperty(Property newProperty)
        {
            int result = PropertyDB.SaveNewProperty(newProperty);
            if (newProperty.DataType == PropertyDataType.List)
            {
                SavePredefinedValue(newProperty.ListPredefinedValue, result);
            }
            return result;
        }

        /// <summary>
        /// The action for each entry is chosen by its flags in this order: the delete flag is
        /// checked before the id. An id of 0 without that flag means the entry is not stored yet,
        /// and any other id is an update.
        /// </summary>
        static void SavePredefinedValue(List<PropertyPredefinedValue> predefinedValues, int propertyId)
        {
            foreach (PropertyPredefinedValue iValue in predefinedValues)
            {
                if (iValue.IsForDelete)
                {
                    PropertyDB.DeletePredefinedValue(iValue.PropertyValueId);
                }
                else if (iValue.PropertyValueId == 0)
                {
                    // The new id is written back into the entry so that a later save of the same
                    // object updates it instead of inserting a second copy.
                    iValue.PropertyValueId = PropertyDB.AddPredefinedValue(iValue, propertyId);
                }
                else
                {
                    PropertyDB.UpdatePredefinedValue(iValue);
                }
            }
        }
        public static void UpdateProperty(Property property)
        {
            PropertyDB.UpdateProperty(property);
            if (property.DataType == PropertyDataType.List)
            {
                SavePredefinedValue(property.ListPredefinedValue, property.propertyId);
            }
            // Removes entries flagged for deletion from the in-memory list so the caller's object
            // matches what was just stored. This runs for every data type, after the save.
            property.ListPredefinedValue = property.ListPredefinedValue.FindAll(v => !v.IsForDelete);
        }

        /// <summary>
        /// Replaces rather than edits: the user's old value for this property is deleted before the
        /// new one is added.
        /// </summary>
        public static void SavePropertyValue(ulong userId, int propertyId, string propertyValue)
        {
            PropertyDB.DeleteValueOfProperty(userId, propertyId);
            PropertyDB.AddValueOfProperty(userId, propertyId, propertyValue);
        }

        /// <summary>
        /// Sync handling runs only if storing the value and expiry date succeeded. An existing job
        /// is updated. Without one, a job is created only when mailing is active and an expiry date
        /// is set, and its id is then linked to the stored value. NextTermin is refreshed only when
        /// that sync step reports success.
        /// </summary>
        public static void SavePropertyValue(ulong userID, Property property, string lang)
        {
            bool propResult =  PropertyDB.AddOrUpdateValueOfProperty(userID, property.propertyId, property.StringValue, property.ExpiryDate);
            bool syncSignal = false;
            if (propResult)
            {
                // Wenn eine synchronisierung aktiv ist und das Datum geändert wird => Synchronisierung muss angepasst werden
                if(property.syncJobID != null)
                {
                    syncSignal = Facade.Instance.UpdateExpiryDateSyncJob(property, lang);

                }
                // Wenn keine Synchronisierung aktiv ist aber E-Mails an Support verschickt werden sollen => Mailing des Ablaufdatums einrichten
                else if (property.HasMailingActive)
                {
                    if(property.ExpiryDate != null)
                    {
                        int syncid = Facade.Instance.InsertExpiryDateSyncJob(userID, property, lang);
                        // A returned id of 0 or less counts as no job created, so syncSignal stays
                        // false and nothing is linked.
                        if(syncid > 0)
                        {
                            syncSignal = PropertyDB.AddSyncJobID2Property(userID, property.propertyId, syncid);
                            if(syncSignal)
                            {
                                property.syncJobID = syncid;
                            }
                        }
                    }
                }
                
                if(syncSignal)
                {
                    property.NextTermin = Facade.Instance.GetSyncServiceJob((int)property.syncJobID).NextTermin;
                }
            }
        }

        /// <summary>
        /// Returns null when the sync job has no meta value, or when that value's property id no
        /// longer resolves to a property.
        /// </summary>
        public static Property GetPropertyForSyncJob(int syncJobID)
        {
            var metaValue = PropertyDB.GetMetaValueOfSyncJob(syncJobID);
            if (metaValue == null) return null;

            var property = PropertyDB.GetPropertyWithPropertyID(metaValue.propertyId);
            if(property == null) return null;

            AssignPropertyValues(property, metaValue);

            return property;
        }

        /// <summary>
        /// Parsing failures fall back to defaults. For example, the value "yes" for a Boolean gives
        /// false, "abc" for a Number gives 0, and a null Text gives an empty string. Data types not
        /// listed leave the value fields untouched. ValueIsChanged is reset so the loaded state
        /// counts as unchanged.
        /// </summary>
        private static void AssignPropertyValues(Property property, PropertyMetaValue metaValue)
        {
            switch (property.DataType)
            {
                case PropertyDataType.Boolean:
                    property.BoolValue = (Boolean.TryParse(metaValue.value, out var bool_value) ? bool_value : false);
                    break;
                case PropertyDataType.Number:
                    property.NumValue = (Decimal.TryParse(metaValue.value, out var num_value) ? num_value : 0);
                    break;
                case PropertyDataType.Text:
                    property.TextValue = metaValue.value ?? String.Empty ;
                    break;
                case PropertyDataType.List:
                    property.ListValueId = (Int32.TryParse(metaValue.value, out var list_value) ? list_value : 0);
                    property.ListPredefinedValue = PropertyDB.GetPredefinedValue(property.propertyId);
                    break;
                default:
                    break;
            }

            property.ExpiryDate = metaValue.expiryDate;
            property.syncJobID = metaValue.syncJobID;

            property.NextTermin = property.syncJobID == null ? null : Facade.Instance.GetSyncServiceJob((int)property.syncJobID).NextTermin;
            property.ValueIsChanged = false;
        }

        public static List<UserAttributeVM> GetPropertysForTemplate(ulong userID)
        {
            // Only visible properties of the EvroLorPortable app type reach the template. Each
            // gives the placeholder key NAME.NAME in upper case, e.g. "Size" becomes "SIZE.NAME".
            List<Property> propertys = GetPropertysWithValue(userID, PropertyAppType.EvroLorPortable);
            List<UserAttributeVM> usercuslist = new List<UserAttributeVM>();
            foreach (Property prop in propertys)
            {
                UserAttributeVM usercustem = new UserAttributeVM()
                {
                    Name = prop.Name.ToUpper() + ".NAME",
                    Value = prop.Name ?? ""
                };
                usercuslist.Add(usercustem);
            }
            return usercuslist;
        }

        /// <summary>
        /// With userId 0, the visible properties come back without user values or predefined lists.
        /// Otherwise one query fetches all of the user's meta values, and each property takes the
        /// first record with its propertyId. A property with no record gets false, 0, an empty
        /// string or list id 0.
        /// </summary>
        public static List<Property> GetPropertysWithValue(ulong userId, PropertyAppType appType)
        {
            List<Property> results = PropertyDB.GetPropertys(appType);
            results = results.FindAll(r => r.IsVisible).ToList();
            if (userId == 0) return results;

            List<PropertyMetaValue> metaValues = PropertyDB.GetMetaValueOfUser(userId);
            foreach (Property property in results)
            {
                if (property.DataType == PropertyDataType.List)
                {
                    property.ListPredefinedValue = PropertyDB.GetPredefinedValue(property.propertyId);
                }
                switch (property.DataType)
                {
                    case PropertyDataType.Boolean:
                        bool boolvalue = false;
                        if (metaValues.Any(m => m.propertyId == property.propertyId))
                            if (!bool.TryParse(metaValues.Find(m => m.propertyId == property.propertyId).value, out boolvalue))
                                boolvalue = false;

                        property.BoolValue = boolvalue;
                        break;
                    case PropertyDataType.Number:
                        decimal numbervalue = 0;
                        if (metaValues.Any(m => m.propertyId == property.propertyId))
                            if (!decimal.TryParse(metaValues.Find(m => m.propertyId == property.propertyId).value, out numbervalue))
                                numbervalue = 0;

                        property.NumValue = numbervalue;
                        break;
                    case PropertyDataType.Text:
                        if (metaValues.Any(m => m.propertyId == property.propertyId))
                            property.TextValue = metaValues.Find(m => m.propertyId == property.propertyId).value;
                        else
                            property.TextValue = "";
                        break;
                    case PropertyDataType.List:
                        int listvalue = 0;
                        if (metaValues.Any(m => m.propertyId == property.propertyId))
                            if (!int.TryParse(metaValues.Find(m => m.propertyId == property.propertyId).value, out listvalue))
                                numbervalue = 0;

                        property.ListValueId = listvalue;
                        break;
                }
                // Properties without a stored value get a null expiry date and sync job id, which
                // makes NextTermin null on the next line.
                property.ExpiryDate = metaValues.Find(m => m.propertyId == property.propertyId)?.expiryDate;
                property.syncJobID = (metaValues.Find(m => m.propertyId == property.propertyId)?.syncJobID);
                property.NextTermin = property.syncJobID == null ? null : Facade.Instance.GetSyncServiceJob((int)property.syncJobID).NextTermin;
                property.ValueIsChanged = false;
            }
            return results;
        }
    }
}
