/*
 * Exposes customer, project and activity-type master data and manages the links between them.
 * Projects and time types come from StammdatenDB. Customer–project and project–employee links go
 * through ProjektDB with whole objects. Customer–employee, customer–type and project–type links go
 * through ZuordnungDB, which works with ids; the private helpers Kunden and Typen turn those ids
 * back into objects. Employee–type links go through MitarbeiterDB. Every id lookup here removes
 * duplicate ids first and drops ids that resolve to null, so a link to a missing record never puts
 * null into a result list.
 */
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database;
using EvroLor.CommonDatabase;
using ProjektDB = Evrolor.CommonDatabase.ProjektDB;

namespace Evrolor.Zeiterfassung.Logic
{
    /// <summary>
    /// Customers, projects and activity types, and which belong to which: projects and employees
    /// to customers, employees and types to projects, types to customers and employees.
    /// </summary>
    public partial class SingletonBusinessFacade
    {
        public List<Kunde> ErmittleKunden(bool nurAktive)
        {
            return KundenDB.GetAlleKunden(nurAktive);
        }

        /// <summary>
        /// All projects, project 0 ("no project") and disabled ones included.
        /// </summary>
        public IEnumerable<TimeTableProject> GetTimeProjects()
        {
            return StammdatenDB.ErmittleAlleProjekte();
        }

        /// <summary>
        /// All time types, working time and break included.
        /// </summary>
        public IEnumerable<TimeTableType> GetTimeTypes()
        {
            return StammdatenDB.ErmittleAlleTypen();
        }

        /// <summary>
        /// The enabled projects.
        /// </summary>
        public List<Projekt> ErmittleProjekte()
        {
            // Each TimeTableProject is mapped to the smaller Projekt shape. The empty project and
            // disabled ones are filtered out first, so Aktiv is true for every item returned.
            return StammdatenDB.ErmittleAlleProjekte().Where(p => !p.IsEmptyProject && p.IsEnabled)
                .Select(p => new Projekt { Id = p.ID, Bezeichnung = p.Name, Aktiv = p.IsEnabled }).ToList();
        }

        public int InsertTimeProject(TimeTableProject projekt)
        {
            // The id from the insert is written back into the passed object, so the caller's
            // instance carries its new id as well as the return value.
            projekt.ID = StammdatenDB.ProjektEinfuegen(projekt);
            return projekt.ID;
        }

        public void UpdateTimeProject(TimeTableProject projekt)
        {
            StammdatenDB.ProjektAendern(projekt);
        }

        public bool DeleteTimeProject(TimeTableProject projekt)
        {
            // Only the id of the project is used for the delete, and the bool result is passed on
            // as is.
            return StammdatenDB.ProjektLoeschen(projekt.ID);
        }

        public int InsertTimeType(TimeTableType typ)
        {
            // As with projects, the new id is stored on the passed type as well as returned.
            typ.ID = StammdatenDB.TypEinfuegen(typ);
            return typ.ID;
        }

        public void UpdateTimeType(TimeTableType typ)
        {
            StammdatenDB.TypAendern(typ);
        }

        public bool DeleteTimeType(TimeTableType typ)
        {
            return StammdatenDB.TypLoeschen(typ.ID);
        }

        #region Kunde - Projekt

        public List<Projekt> ErmittleZugeordneteProjekte(Kunde kunde)
        {
            return ProjektDB.ErmittleZugeordneteProjekte(kunde);
        }

        public List<Projekt> ErmittleNichtZugeordneteProjekte(Kunde kunde)
        {
            return ProjektDB.ErmittleNichtZugeordneteProjekte(kunde);
        }

        public bool ProjekteKundenZuordnen(Kunde kunde, List<Projekt> projekte)
        {
            return ProjektDB.ProjekteKundenZuordnen(kunde, projekte);
        }

        public bool ProjektKundenNichtZuordnen(Kunde kunde, List<Projekt> projekte)
        {
            return ProjektDB.ProjektKundenNichtZuordnen(kunde, projekte);
        }

        #endregion

        #region Projekt - Mitarbeiter

        public List<Mitarbeiter> ErmittleZugeordneteMitarbeiter(Projekt projekt)
        {
            return ProjektDB.ErmittleZugeordneteMitarbeiter(projekt);
        }

        public List<Mitarbeiter> ErmittleNichtZugeordneteMitarbeiter(Projekt projekt)
        {
            return ProjektDB.ErmittleNichtZugeordneteMitarbeiter(projekt);
        }

        public bool MitarbeiterProjektZuordnen(Projekt projekt, List<Mitarbeiter> mitarbeiter)
        {
            return ProjektDB.MitarbeiterProjektZuordnen(projekt, mitarbeiter);
        }

        public bool MitarbeiterProjektNichtZuordnen(Projekt projekt, List<Mitarbeiter> mitarbeiter)
        {
            return ProjektDB.MitarbeiterProjektNichtZuordnen(projekt, mitarbeiter);
        }

        #endregion

        #region Kunde - Mitarbeiter

        public List<Mitarbeiter> ErmittleKundenZugeordneteMitarbeiter(Kunde kunde)
        {
            // Duplicate employee ids are removed before each one is loaded, and ids with no
            // employee are dropped. The list can therefore be shorter than the stored links.
            return ZuordnungDB.MitarbeiterDesKunden(kunde.ID).Distinct()
                .Select(id => MitarbeiterDB.GetMitarbeiter(id)).Where(m => m != null).ToList();
        }

        /// <summary>
        /// The active customers the employee is assigned to.
        /// </summary>
        public List<Kunde> ErmittleMitarbeiterZugeordneteKunden(Mitarbeiter mitarbeiter)
        {
            // Kunden loads each distinct id and leaves out ids for which no customer is found.
            return Kunden(ZuordnungDB.KundenDesMitarbeiters(mitarbeiter.ID));
        }

        public bool MitarbeiterKundeZuordnen(Kunde kunde, List<Mitarbeiter> mitarbeiter)
        {
            // Only the ids of the passed employees are handed on. Select is lazy, so the list is
            // read when ZuordnungDB enumerates the ids.
            return ZuordnungDB.MitarbeiterKundeZuordnen(kunde.ID, mitarbeiter.Select(m => m.ID));
        }

        public bool MitarbeiterKundenNichtZuordnen(Kunde kunde, List<Mitarbeiter> mitarbeiter)
        {
            return ZuordnungDB.MitarbeiterKundeNichtZuordnen(kunde.ID, mitarbeiter.Select(m => m.ID));
        }

        #endregion

        #region Typen

        public List<Artikel> ErmittleKundenZugeordneteType(Kunde kunde)
        {
            // Typen resolves the ids with names in the user manager's language.
            return Typen(ZuordnungDB.TypenDesKunden(kunde.ID));
        }

        public List<Artikel> ErmittleProjekteZugeordneteType(Projekt projekt)
        {
            // Projekt exposes its key as Id, while Kunde and Artikel use ID.
            return Typen(ZuordnungDB.TypenDesProjekts(projekt.Id));
        }

        public List<Artikel> ErmittleMitarbeiterZugeordneteTypen(Mitarbeiter mitarbeiter)
        {
            return MitarbeiterDB.ErmittleMitarbeiterZugeordneteTypen(mitarbeiter);
        }

        public List<Artikel> ErmittleMitarbeiterNichtZugeordneteTypen(Mitarbeiter mitarbeiter)
        {
            return MitarbeiterDB.ErmittleMitarbeiterNichtZugeordneteTypen(mitarbeiter);
        }

        public List<Kunde> ErmittleTypeZugeordneteKunden(Artikel artikel)
        {
            return Kunden(ZuordnungDB.KundenDesTyps(artikel.ID));
        }

        /// <summary>
        /// The active projects the type is assigned to.
        /// </summary>
        public List<Projekt> ErmittleTypeZugeordneteProjekte(Artikel artikel)
        {
            // Unlike the other id lookups here, projects are also filtered on Aktiv, so links to
            // inactive projects are left out.
            return ZuordnungDB.ProjekteDesTyps(artikel.ID).Distinct()
                .Select(id => ProjektDB.GetProjekt(id)).Where(p => p != null && p.Aktiv).ToList();
        }

        public bool TypenKundeZuordnen(Kunde kunde, List<Artikel> typen)
        {
            // Only type ids are passed on; the Artikel objects themselves are not stored.
            return ZuordnungDB.TypenKundeZuordnen(kunde.ID, typen.Select(t => t.ID));
        }

        public bool TypeKundenNichtZuordnen(Kunde kunde, List<Artikel> typen)
        {
            return ZuordnungDB.TypenKundeNichtZuordnen(kunde.ID, typen.Select(t => t.ID));
        }

        public bool TypenProjektZuordnen(Projekt projekt, List<Artikel> typen)
        {
            // The project key Id is what ZuordnungDB links the type ids to.
            return ZuordnungDB.TypenProjektZuordnen(projekt.Id, typen.Select(t => t.ID));
        }

        public bool TypeProjekteNichtZuordnen(Projekt projekt, List<Artikel> typen)
        {
            return ZuordnungDB.TypenProjektNichtZuordnen(projekt.Id, typen.Select(t => t.ID));
        }

        public bool TypenMitarbeiterZuordnen(Mitarbeiter mitarbeiter, List<Artikel> typen)
        {
            // Employee–type links take whole objects and go to MitarbeiterDB rather than
            // ZuordnungDB.
            return MitarbeiterDB.TypenMitarbeiterZuordnen(mitarbeiter, typen);
        }

        public bool MitarbeiterTypenNichtZuordnen(Mitarbeiter mitarbeiter, List<Artikel> typen)
        {
            return MitarbeiterDB.MitarbeiterTypenNichtZuordnen(mitarbeiter, typen);
        }

        #endregion

        private static List<Kunde> Kunden(IEnumerable<long> ids)
        {
            // The long ids are cast to ulong for KundenDB.GetKunde. For example, ids 3, 3, 7 with
            // no customer 7 give a list holding only customer 3.
            return ids.Distinct().Select(id => KundenDB.GetKunde((ulong)id)).Where(k => k != null).ToList();
        }

        /// <summary>
        /// The enabled types of the ids, named in the language of the user manager.
        /// </summary>
        private List<Artikel> Typen(IEnumerable<int> ids)
        {
            // UM4Manager is used when it is set, otherwise the am of SingletoneUM.Instance. The
            // language is read once per call, not once per id.
            string sprache = (UM4Manager ?? SingletoneUM.Instance.am).Language;
            // ZeitTypDB.ErmittleArtikel is queried once per distinct id, and ids it returns null
            // for are removed from the result.
            return ids.Distinct().Select(id => ZeitTypDB.ErmittleArtikel(id, sprache)).Where(a => a != null).ToList();
        }
    }
}
