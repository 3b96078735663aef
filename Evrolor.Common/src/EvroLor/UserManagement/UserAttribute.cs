using System.Collections.Generic;

namespace EvroLor.UserManagement
{
    /// <summary>
    /// An attribute of the users (built-in or custom): its name, label, type and, on a user, its
    /// value.
    /// </summary>
    public class UserAttribute
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The .NET type name of the value, e.g. "System.String".
        /// </summary>
        public string DataType { get; set; }

        public bool Locked { get; set; }

        public bool Visible { get; set; }

        public List<UserAttributePredefinedValue> PossibleValues { get; set; } = new List<UserAttributePredefinedValue>();

        public UserAttribute()
        {
        }

        public UserAttribute(int id, string name, string label, string value)
        {
            ID = id;
            Name = name;
            Label = label;
            Value = value;
        }
    }
}
