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

        /// <summary>
        /// The groups being edited: those of the edited user, or all shared groups when no user's
        /// groups are loaded (SicherGruppe.UserSicherGruppen null).
        /// </summary>
        public List<SicherGruppe> UserSicherGruppen
        {
            get { return SicherGruppe.UserSicherGruppen ?? SicherGruppe.AllSicherGruppen; }
        }

        /// <summary>
        /// The group chosen in the security tab.
        /// </summary>
        public SicherGruppe UserSicherGruppeSelected { get; set; }

        /// <summary>
        /// Whether a group of the logged-in user grants the permission (or all permissions) on
        /// the area as a whole.
        /// </summary>
        public bool IstErlaubt(SicherProperty property, Berechtigungen berechtigung)
        {
            foreach (SicherGruppe gruppe in MySicherGruppen)
            {
                foreach (KontextItem kontext in KontextItem.AllKontext)
                {
                    if (kontext.SicherGruppeId == gruppe.SicherGruppeId && kontext.Property == property && kontext.KontextId == 0
                        && kontext.BerechtigungenValue.Exists(b => b.IsChecked && (b.Item == Berechtigungen.Alles || b.Item == berechtigung)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
