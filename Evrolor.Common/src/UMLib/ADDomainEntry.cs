namespace UMLib
{
    /// <summary>
    /// An Active Directory domain to browse, with the server and the account to bind with (no
    /// account: the current Windows credentials).
    /// </summary>
    public class ADDomainEntry
    {
        public string Domain { get; set; }

        public string ServerName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DNSHostName { get; set; }

        public string LDAPServiceName { get; set; }

        public string DefaultNamingContext { get; set; }

        public bool IsrootDSE { get; set; }
    }
}
