using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// The permissions of the logged-in user: for whom MySicherGruppen were last loaded.
    /// </summary>
    public class UserSicherheit
    {
        public static UserSicherheit SicherheitInstance { get; } = new UserSicherheit();

        private UserSicherheit()
        {
        }

        public ulong? LoggedUserId { get; set; }

        public List<SicherGruppe> MySicherGruppen
        {
            get { return SicherGruppe.MySicherGruppen; }
        }
    }
}
