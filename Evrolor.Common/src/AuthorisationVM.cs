namespace Evrolor.Common
{
    /// <summary>
    /// A right as shown in the rights lists: whether it is allowed, whether that comes from a
    /// parent unit (and which), and whether it was changed since loading.
    /// </summary>
    public class AuthorisationVM
    {
        private bool allowed;

        public string ID { get; }

        public string Description { get; private set; }

        /// <summary>
        /// 0 for a right of the user management, 1 for an extra right of the time tracking.
        /// </summary>
        public int RightTyp { get; set; }

        /// <summary>
        /// Changing the value marks the right as changed.
        /// </summary>
        public bool Allowed
        {
            get { return allowed; }
            set
            {
                if (allowed != value)
                {
                    IsChanged = true;
                }
                allowed = value;
            }
        }

        /// <summary>
        /// The right for a three-state view: null when it comes from a parent unit, else whether
        /// it is allowed.
        /// </summary>
        public bool? AllowedVM
        {
            get { return ThroughInheritance ? (bool?)null : Allowed; }
        }

        public bool IsChanged { get; set; }

        public bool ThroughInheritance { get; set; }

        public string SourceOfInheritance { get; set; }

        /// <summary>
        /// The right as the user management stores it (unit and user rights).
        /// </summary>
        public static implicit operator EvroLor.UserManagement.Authorisation(AuthorisationVM vm)
        {
            return new EvroLor.UserManagement.Authorisation { ID = vm.ID, Description = vm.Description, Allowed = vm.Allowed };
        }

        public AuthorisationVM(string id, string description)
        {
            ID = id;
            Description = description;
        }

        /// <summary>
        /// Replaces the description, e.g. with its translation.
        /// </summary>
        public void setDescription(string description)
        {
            Description = description;
        }

        public AuthorisationVM(string id, string description, bool allowed) : this(id, description)
        {
            this.allowed = allowed;
        }
    }
}
