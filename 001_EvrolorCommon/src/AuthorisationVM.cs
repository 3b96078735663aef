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

        public string Description { get; }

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

        public bool IsChanged { get; set; }

        public bool ThroughInheritance { get; set; }

        public string SourceOfInheritance { get; set; }

        public AuthorisationVM(string id, string description)
        {
            ID = id;
            Description = description;
        }

        public AuthorisationVM(string id, string description, bool allowed) : this(id, description)
        {
            this.allowed = allowed;
        }
    }
}
