using EvroLor.UserManagement;

namespace Evrolor.Common
{
    /// <summary>
    /// A user attribute as edited in the attribute lists.
    /// </summary>
    public class UserAttributeVM : UserAttribute
    {
        /// <summary>
        /// The two texts of the yes/no choice the attribute lists show (yes first).
        /// </summary>
        public string[] cboYesNo { get; } = new string[2];

        public UserAttributeVM()
        {
        }

        public UserAttributeVM(UserAttribute attribute) : base(attribute.ID, attribute.Name, attribute.Label, attribute.Value)
        {
            DataType = attribute.DataType;
            Locked = attribute.Locked;
            Visible = attribute.Visible;
            PossibleValues = attribute.PossibleValues;
        }

        /// <summary>
        /// locked: the attribute comes from the list of locked (built-in) attributes.
        /// </summary>
        public UserAttributeVM(UserAttribute attribute, bool locked) : this(attribute)
        {
            Locked = locked;
        }
    }
}
