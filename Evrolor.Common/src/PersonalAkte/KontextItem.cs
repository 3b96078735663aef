/*
 * Turns stored permission rows into a checked list of permissions for one group on one context;
 * the four public constructors only choose area, context id and name for the private one, which
 * needs BerechtigungenItem.BerechtigungenList filled first.
 */
using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// The permissions of a group on one context: a whole area (KontextId 0), a folder, a
    /// property or a document type. A new context joins AllKontext, with each permission
    /// checked when it is stored for exactly this group, area and context.
    /// </summary>
    public class KontextItem
    {
        public static List<KontextItem> AllKontext { get; } = new List<KontextItem>();

        public int SicherGruppeId { get; }

        public SicherProperty Property { get; }

        public int KontextId { get; }

        public string Name { get; }

        public List<BerechtigungenItem> BerechtigungenValue { get; } = new List<BerechtigungenItem>();

        /// <summary>
        /// A whole area is context 0, so only stored rows with KontextId 0 count for it.
        /// </summary>
        public KontextItem(int sicherGruppeId, SicherProperty bereich, string name, List<BerechtigungenTemp> gespeichert)
            : this(sicherGruppeId, bereich, 0, name, gespeichert)
        {
        }

        public KontextItem(int sicherGruppeId, Folder folder, List<BerechtigungenTemp> gespeichert)
            : this(sicherGruppeId, SicherProperty.PersonnelFiles, folder.FolderId, folder.Name, gespeichert)
        {
        }

        public KontextItem(int sicherGruppeId, Property property, List<BerechtigungenTemp> gespeichert)
            : this(sicherGruppeId, SicherProperty.Property, property.PropertyId, property.Name, gespeichert)
        {
        }

        public KontextItem(int sicherGruppeId, PropertyWerte wert, List<BerechtigungenTemp> gespeichert)
            : this(sicherGruppeId, SicherProperty.DocTyps, wert.PropertyWerteId, wert.Name, gespeichert)
        {
        }

        private KontextItem(int sicherGruppeId, SicherProperty bereich, int kontextId, string name, List<BerechtigungenTemp> gespeichert)
        {
            SicherGruppeId = sicherGruppeId;
            Property = bereich;
            KontextId = kontextId;
            Name = name;
            // With an empty BerechtigungenList the item gets no permissions at all.
            foreach (BerechtigungenItem vorlage in BerechtigungenItem.BerechtigungenList)
            {
                // All four fields must match: a stored Lesen row for group 3, area Property,
                // context 7 checks Lesen only on the item for exactly that group and context, not
                // on context 0 of the same area; duplicate rows still give one flag.
                bool gegeben = gespeichert.Exists(b => b.SicherGruppeId == sicherGruppeId && b.Property == bereich
                    && b.KontextId == kontextId && b.Berechtigung == vorlage.Item);
                BerechtigungenValue.Add(new BerechtigungenItem(vorlage.Item, gegeben));
            }
            // Nothing here looks for an existing entry, so building the same context twice adds it
            // twice.
            AllKontext.Add(this);
        }
    }
}
