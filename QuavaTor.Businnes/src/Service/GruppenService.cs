/*
 * Applies business rules for groups of employees on top of GruppenDB and GruppeKontextDB. Before
 * saving, a group's name must be unique; deletion depends on a context-type check. Groups can be
 * searched by text, member count and type, fetched singly through a cache, and have employees
 * assigned or removed. Most methods pass straight through to GruppenDB; the real logic is in
 * saving, the deletion check, the search and GetGruppe.
 */
using EvroLor.CommonDatabase;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    public class GruppenService
    {
        /// <summary>
        /// Saves a new or changed group only if no other group has the same Bezeichnung, deleted
        /// groups included, and returns the id that GruppenDB gives back.
        /// </summary>
        public static ulong GruppeErstellenAendern(Gruppe gruppe)
        {
            ObservableCollection<Gruppe> alleGruppen = EvroLor.CommonDatabase.GruppenDB.ErmittleAlleGruppen(true);
            foreach (Gruppe g in alleGruppen)
            {
                // The Id comparison skips the group itself, so saving an existing group under its
                // own name passes. Equals is case-sensitive, so "Lager" and "lager" count as
                // different names.
                if (gruppe.Id != g.Id && g.Bezeichnung.Equals(gruppe.Bezeichnung))
                {
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("FehlerGruppeDoppelteBezeichnung");
                }
            }

            return EvroLor.CommonDatabase.GruppenDB.GruppeErstellenAendern(gruppe);
        }

        /// <summary>
        /// Returns false as soon as one pairing for this group has a context type other than 2. A
        /// group with no pairings, or only type-2 pairings, may be deleted.
        /// </summary>
        public static bool GruppePruefenZumLoeschen(ulong gruppeId)
        {
            bool berechtigung = true; //Ist ok

            List<KeyValuePair<ulong, int>> gruppeKontex = EvroLor.CommonDatabase.GruppeKontextDB.ErmittleGruppenMitKontextTyp();
            foreach (KeyValuePair<ulong, int> paar in gruppeKontex)
            {
                if (gruppeId == paar.Key && paar.Value != 2) //< UM4 Zeitmodul = Mitarbeiter
                {
                    berechtigung = false;
                    break;
                }
            }
            return berechtigung;
        }

        public static ulong GruppeLoeschen(ulong gruppeId)
        {
            return EvroLor.CommonDatabase.GruppenDB.GruppeLoeschen(gruppeId);
        }

        public static ObservableCollection<Gruppe> ErmittleAlleGruppen(bool AuchGeloeschte = false)
        {
            return EvroLor.CommonDatabase.GruppenDB.ErmittleAlleGruppen(AuchGeloeschte);
        }

        /// <summary>
        /// Filters all groups in memory and keeps a group only if three tests pass: its text
        /// matches, its assigned-employee count reaches sk.AnzahlMitarbeiter, and, when sk.Typ is
        /// not 0, its Typ equals sk.Typ.
        /// </summary>
        public static ObservableCollection<Gruppe> ErmittleGruppen(GruppenSuchkriterien sk, bool AuchGeloeschte = false)
        {
            ObservableCollection<Gruppe> gruppenList = new ObservableCollection<Gruppe>();

            ObservableCollection<Gruppe> alleGruppen = EvroLor.CommonDatabase.GruppenDB.ErmittleAlleGruppen(AuchGeloeschte);
            foreach (Gruppe g in alleGruppen)
            {
                bool AddGruppe = false;
                if (sk.NurInBezeichnung)
                {
                    // Contains is case-sensitive, and an empty sk.Text matches every group.
                    // Bezeichnung must not be null.
                    if (g.Bezeichnung.Contains(sk.Text))
                    {
                        AddGruppe = true;
                    }
                }
                else
                {
                    // Kommentar must also be non-null here, or the call throws.
                    if (g.Bezeichnung.Contains(sk.Text) || g.Kommentar.Contains(sk.Text))
                    {
                        AddGruppe = true;
                    }
                }

                // PRUEFUNG
                // ANZAHL
                if (AddGruppe)
                {
                    // Anzahl is written onto the group object itself, and only for groups that
                    // passed the text filter, at the cost of one lookup per such group. Example:
                    // with AnzahlMitarbeiter 3, a group with 2 assigned employees is dropped.
                    g.Anzahl = Facade.Instance.ErmittleZugeordneteMitarbeiter(g.Id).Count;
                    if (g.Anzahl < sk.AnzahlMitarbeiter)
                    {
                        AddGruppe = false;
                    }
                }
                // Typ
                if (sk.Typ != 0)
                {   // Rechte 0 ist void
                    if (g.Typ != sk.Typ)
                    {
                        AddGruppe = false;
                    }
                }

                if (AddGruppe)
                {
                    gruppenList.Add(g);
                }
            }
            return gruppenList;
        }

        public static Gruppe GetGruppe(UInt64 gId)
        {
            // Loads from the database only on a cache miss. A group the database does not return
            // is not cached, so every later call for that id queries again and returns null.
            if (!GlobalCache.Instance.globalGruppeCache.Exists(t => t.Id == gId))
            {
                Gruppe g = EvroLor.CommonDatabase.GruppenDB.ErmittleGruppe(gId);
                if (g != null)
                    GlobalCache.Instance.globalGruppeCache.Add(g);
            }
            return GlobalCache.Instance.globalGruppeCache.Find(t => t.Id == gId);
        }


        public static ObservableCollection<Mitarbeiter> ErmittleNichtZugeordneteMitarbeiter(UInt64 gruppenId)
        {
            return EvroLor.CommonDatabase.GruppenDB.ErmittleNichtZugeordneteMitarbeiter(gruppenId);
        }

        public static ObservableCollection<GruppenMitarbeiter> ErmittleZugeordneteMitarbeiter(UInt64 gruppenId)
        {
            return EvroLor.CommonDatabase.GruppenDB.ErmittleZugeordneteMitarbeiter(gruppenId);
        }

        public static List<ulong> MitarbeiterGruppeZuordnen(UInt64 gruppenId, ObservableCollection<Mitarbeiter> mitarbeiterZuordnen, DateTimeOffset von, DateTimeOffset? bis,
        bool aktiv, int? vFarbe, int? hFarbe, int versatzEnde, int prioritaet)
        {
            // GruppenDB takes contexts rather than employees, so the employees are copied into an
            // IKontext collection; an empty input gives an empty collection.
            ObservableCollection<IKontext> ikontextList = new ObservableCollection<IKontext>();
            foreach (Mitarbeiter m in mitarbeiterZuordnen)
            {
                ikontextList.Add(m);
            }
            return EvroLor.CommonDatabase.GruppenDB.MitarbeiterGruppeZuordnen(gruppenId, ikontextList,
                von, bis, aktiv, vFarbe, hFarbe, versatzEnde, prioritaet);
        }

        public static bool MitarbeiterGruppeNichtZuordnen(ObservableCollection<GruppenMitarbeiter> mitarbeiterNichtZuordnen)
        {
            return EvroLor.CommonDatabase.GruppenDB.MitarbeiterGruppeNichtZuordnen(mitarbeiterNichtZuordnen);
        }

        public static List<GruppenMitarbeiter> ErmittleGruppenDesMitarbeiters(Mitarbeiter ma)
        {
            return EvroLor.CommonDatabase.GruppenDB.ErmittleGruppenDesMitarbeiters(ma);
        }

        public static bool MitarbeiterGruppeAendern(GruppenMitarbeiter gruppenMitarbeiter)
        {
            return EvroLor.CommonDatabase.GruppenDB.MitarbeiterGruppeAendern(gruppenMitarbeiter);
        }

    }
}
