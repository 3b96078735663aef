namespace EvroLor.UserManagement
{
    /// <summary>
    /// One right: its ID (the UM4Right description), a text for the user and whether it is
    /// granted.
    /// </summary>
    public class Authorisation
    {
        public string ID { get; set; }

        public string Description { get; set; }

        public bool Allowed { get; set; }
    }
}
