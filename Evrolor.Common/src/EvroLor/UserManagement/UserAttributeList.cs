using System.Collections.Generic;

namespace EvroLor.UserManagement
{
    public class UserAttributeList : List<UserAttribute>
    {
        /// <summary>
        /// The value of the attribute with that name; "" when there is none or it has no value.
        /// </summary>
        public string GetAttributeValue(string name)
        {
            UserAttribute attribute = Find(a => a.Name == name);
            return attribute?.Value ?? "";
        }
    }
}
