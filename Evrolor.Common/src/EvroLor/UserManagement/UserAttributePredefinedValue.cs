namespace EvroLor.UserManagement
{
    /// <summary>
    /// One value a user attribute may take, with its text in the user's language (null when
    /// there is none).
    /// </summary>
    public class UserAttributePredefinedValue
    {
        public string Value { get; set; }

        public string TranslatedValue { get; set; }
    }
}
