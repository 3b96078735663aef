namespace EvroLor.Common.Core
{
    /// <summary>
    /// Credentials of a login with login name and password.
    /// </summary>
    public class ManuellLoginAkkreditiv
    {
        public string Name { get; set; }

        public string Passwort { get; set; }
    }
}
