using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// A permission group of the personnel files. A new group joins the groups of the logged-in
    /// user (furLogged) or those of the user being edited.
    /// </summary>
    public class SicherGruppe
    {
        public static List<SicherGruppe> MySicherGruppen { get; } = new List<SicherGruppe>();

        /// <summary>
        /// The groups of the user being edited; null while all shared groups are edited (a new
        /// group then joins AllSicherGruppen).
        /// </summary>
        public static List<SicherGruppe> UserSicherGruppen { get; set; } = new List<SicherGruppe>();

        /// <summary>
        /// The name of the group that can be neither edited nor deleted in the security tab;
        /// null: no group is kept that way.
        /// </summary>
        public static string adminGruppeName { get; set; }

        public static List<SicherGruppe> AllSicherGruppen { get; } = new List<SicherGruppe>();

        public int SicherGruppeId { get; set; }

        public SicherGruppeTyp Typ { get; }

        public string Name { get; private set; }

        /// <summary>
        /// The user an own group belongs to.
        /// </summary>
        public ulong? UserId { get; }

        public SicherGruppe(SicherGruppeTyp typ, string name, ulong? userId, bool furLogged)
        {
            Typ = typ;
            Name = name;
            UserId = userId;
            if (furLogged)
            {
                MySicherGruppen.Add(this);
            }
            else if (UserSicherGruppen != null)
            {
                UserSicherGruppen.Add(this);
            }
            else
            {
                AllSicherGruppen.Add(this);
            }
        }

        /// <summary>
        /// An own group is shown under the name of its user.
        /// </summary>
        public void SetUserName(string name)
        {
            Name = name;
        }
    }
}
