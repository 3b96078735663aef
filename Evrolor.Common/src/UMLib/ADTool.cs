using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using EvroLor.Utils.Data.BL;

namespace UMLib
{
    /// <summary>
    /// The domains of the Active Directory forest and the domain the user last chose.
    /// </summary>
    public static class ADTool
    {
        private const int UF_ACCOUNTDISABLE = 0x2;

        public static ADDomainEntry CurrentDomain { get; set; }

        public static string CurrentDomainUserName { get; set; }

        public static string CurrentDomainPassword { get; set; }

        /// <summary>
        /// The domains of the forest this machine belongs to, read with the given account or,
        /// without one, with the current Windows credentials. Empty when no domain can be reached.
        /// </summary>
        public static List<ADDomainEntry> GetDomains(string userName = null, string password = null)
        {
            List<ADDomainEntry> domains = new List<ADDomainEntry>();
            try
            {
                DirectoryContext context = string.IsNullOrEmpty(userName)
                    ? new DirectoryContext(DirectoryContextType.Forest)
                    : new DirectoryContext(DirectoryContextType.Forest, userName, password);
                foreach (Domain domain in Forest.GetForest(context).Domains)
                {
                    domains.Add(new ADDomainEntry
                    {
                        Domain = domain.Name,
                        UserName = string.IsNullOrEmpty(userName) ? null : userName,
                        Password = password
                    });
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
            return domains;
        }

        /// <summary>
        /// Whether the account is enabled, read from its userAccountControl flags.
        /// </summary>
        public static bool IsAccountActive(int userAccountControl)
        {
            return (userAccountControl & UF_ACCOUNTDISABLE) == 0;
        }
    }
}
