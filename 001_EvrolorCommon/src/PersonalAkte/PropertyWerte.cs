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
    }
}
