/*
 * Plain data holder for a user record: numeric id, two name strings and a SID string.
 */
using System.Security.Principal;

namespace QuavaTor
{
    internal class DomainUser
    {
        public ulong UserId { get; set; }
        public string UserName { get; set; }
        public string Samname { get; set; }
        public string SID { get; set; }
        public DomainUser()
        {

        }
    }
}
