// Stand-in for the EWS Managed API: property definitions (schema and extended MAPI properties), property sets and extended property values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class PropertyDefinitionBase
    {
    }

    /// <summary>A property of the item schema, known by name.</summary>
    public class PropertyDefinition : PropertyDefinitionBase
    {
        internal PropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Start = new PropertyDefinition("Start");
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType mapiType)
        {
            PropertySet = propertySet;
            Name = name;
            MapiType = mapiType;
        }

        public DefaultExtendedPropertySet PropertySet { get; }
        public string Name { get; }
        public MapiPropertyType MapiType { get; }

        /// <summary>Brings a value to the property's MAPI type: bool for Boolean, long for Long (a string is parsed).</summary>
        internal object Convert(object value)
        {
            switch (MapiType)
            {
                case MapiPropertyType.Boolean:
                    return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                default:
                    // Every MAPI type other than Boolean is turned into a long here, String
                    // included, so non-numeric text throws a FormatException; the real API keeps
                    // each MAPI type in its own .NET type, such as a string for String.
                    return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
        }

        public static bool operator ==(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a is null || b is null)
                return false;
            return a.PropertySet == b.PropertySet && a.MapiType == b.MapiType && string.Equals(a.Name, b.Name, StringComparison.Ordinal);
        }

        public static bool operator !=(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as ExtendedPropertyDefinition;
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode() ^ (int)MapiType;
        }
    }

    public class ExtendedProperty
    {
        internal ExtendedProperty(ExtendedPropertyDefinition definition, object value)
        {
            PropertyDefinition = definition;
            Value = value;
        }

        public ExtendedPropertyDefinition PropertyDefinition { get; }
        public object Value { get; internal set; }
    }

    public class ExtendedPropertyCollection : IEnumerable<ExtendedProperty>
    {
        private readonly List<ExtendedProperty> properties = new List<ExtendedProperty>();

        internal void Set(ExtendedPropertyDefinition definition, object value)
        {
            var existing = properties.Find(p => p.PropertyDefinition == definition);
            if (existing != null)
                existing.Value = value;
            else
                properties.Add(new ExtendedProperty(definition, value));
        }

        internal bool TryGetValue(ExtendedPropertyDefinition definition, out object value)
        {
            var existing = properties.Find(p => p.PropertyDefinition == definition);
            value = existing?.Value;
            return existing != null;
        }

        public IEnumerator<ExtendedProperty> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PropertySet
    {
        public PropertySet()
        {
            Properties = new List<PropertyDefinitionBase>();
        }

        public PropertySet(params PropertyDefinitionBase[] additionalProperties)
        {
            Properties = new List<PropertyDefinitionBase>(additionalProperties ?? new PropertyDefinitionBase[0]);
        }

        internal List<PropertyDefinitionBase> Properties { get; }
    }
}
