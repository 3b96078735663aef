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

        /// <summary>
        /// The loaded values that belong to this property.
        /// </summary>
        public List<PropertyWerte> PrWerte
        {
            get { return PropertyWerte.propertyWerte.FindAll(w => w.PropertyId == PropertyId); }
        }
    }
}
