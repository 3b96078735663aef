/*
 * Provides a XAML markup extension that turns an enum type into an array of value and description
 * pairs, such as an items source for a list. The constructor rejects null, and the EnumType setter
 * unwraps Nullable<T> and rejects non-enum types. ProvideValue lists every value from
 * Enum.GetValues with the text of its DescriptionAttribute, or the value's name when the attribute
 * is absent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace QuavaTor.Services
{
    public class EnumerationExtension : MarkupExtension
    {
        private Type _enumType;

        public EnumerationExtension(Type enumType)
        {        
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            EnumType = enumType;
        }

        public Type EnumType
        {
            get { return _enumType; }
            private set
            {
                if (_enumType == value)
                {
                    return;
                }

                // A nullable enum such as Nullable<T> is accepted; the underlying enum type is
                // what gets stored and enumerated.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                {
                    throw new ArgumentException("Type must be an Enum.");
                }

                _enumType = enumType;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var enumValues = Enum.GetValues(EnumType);

            return (from object enumValue in enumValues
                    select new EnumerationMember
                    {
                        Value = enumValue,
                        Description = GetDescription(enumValue)
                    }).ToArray();
        }

        private string GetDescription(object enumValue)
        {
            // Finds the field named by the value's ToString and reads only the first
            // DescriptionAttribute declared directly on it.
            var descriptionAttribute = EnumType
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute != null
                ? descriptionAttribute.Description
                : enumValue.ToString();
        }

        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }
    }
}
