using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// A property of the personnel files (e.g. the document type), with its possible values.
    /// </summary>
    public class Property
    {
        public static List<Property> AllPropertys { get; } = new List<Property>();

        public int PropertyId { get; set; }

        public string Name { get; set; }

        public SystemDocTyp SystemTyp { get; set; }

        public PropertyDataTyp DataTyp { get; set; }

        public string Beschreibung { get; set; }

        public Property()
        {
        }

        /// <summary>
        /// A property being edited, not yet among the loaded ones.
        /// </summary>
        public Property(string name, PropertyDataTyp dataTyp)
        {
            Name = name;
            DataTyp = dataTyp;
        }

        /// <summary>
        /// A property that joins the loaded ones (AllPropertys); ID 0 is stored as a new one.
        /// </summary>
        public Property(int propertyId, SystemDocTyp systemTyp, string name, PropertyDataTyp dataTyp, string beschreibung)
        {
            PropertyId = propertyId;
            SystemTyp = systemTyp;
            Name = name;
            DataTyp = dataTyp;
            Beschreibung = beschreibung;
            AllPropertys.Add(this);
        }

        public void Rename(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The loaded values that belong to this property.
        /// </summary>
        public List<PropertyWerte> PrWerte
        {
            get { return PropertyWerte.propertyWerte.FindAll(w => w.PropertyId == PropertyId); }
        }
    }
}
