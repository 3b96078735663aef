namespace EvroLor.Common.Core
{
    /// <summary>
    /// Credentials of a login with the user's ID and password.
    /// </summary>
    public class DirektLoginAkkreditiv
    {
        public ulong ID { get; set; }

        public string Passwort { get; set; }
    }
}
