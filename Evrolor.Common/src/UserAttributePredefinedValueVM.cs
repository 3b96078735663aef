using EvroLor.UserManagement;

namespace Evrolor.Common
{
    /// <summary>
    /// A value a user attribute may take, as the attribute lists offer it: the stored value and
    /// the text shown (the translation, else the value).
    /// </summary>
    public class UserAttributePredefinedValueVM : UserAttributePredefinedValue
    {
        public UserAttributePredefinedValueVM()
        {
        }

        public UserAttributePredefinedValueVM(UserAttributePredefinedValue value)
        {
            Value = value.Value;
            TranslatedValue = value.TranslatedValue;
        }

        public string predefindedValue
        {
            get { return string.IsNullOrEmpty(TranslatedValue) ? Value : TranslatedValue; }
        }
    }
}
