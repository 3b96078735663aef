using System;
using System.ComponentModel;
using System.Reflection;

namespace EvroLor.Utils
{
    public static class EnumUtil
    {
        /// <summary>
        /// The text of the value's Description attribute, or the value's name when it has none.
        /// Rights, settings and report types are stored and translated by these texts.
        /// </summary>
        public static string Description(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null)
                {
                    return attribute.Description;
                }
            }
            return value.ToString();
        }
    }
}
