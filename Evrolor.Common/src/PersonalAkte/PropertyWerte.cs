using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// A value of a personnel-file property, e.g. one document type.
    /// </summary>
    public class PropertyWerte
    {
        public static List<PropertyWerte> propertyWerte { get; } = new List<PropertyWerte>();

        public int PropertyWerteId { get; set; }

        public int PropertyId { get; set; }

        public string Name { get; set; }

        public string Beschreibung { get; set; }

        public PropertyWerte()
        {
        }

        /// <summary>
        /// A value being edited, not yet among the loaded ones.
        /// </summary>
        public PropertyWerte(int propertyWerteId, int propertyId, string name)
        {
            PropertyWerteId = propertyWerteId;
            PropertyId = propertyId;
            Name = name;
        }

        /// <summary>
        /// A value that joins the loaded ones (propertyWerte); ID 0 is stored as a new one.
        /// </summary>
        public PropertyWerte(int propertyWerteId, int propertyId, string name, string beschreibung)
            : this(propertyWerteId, propertyId, name)
        {
            Beschreibung = beschreibung;
            propertyWerte.Add(this);
        }
    }
}
