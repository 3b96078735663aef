/*
 * Describes a department by id and name, with lists of its employees and child departments; it is
 * built empty, from an id and name, or from an OrganisationalUnit.
 */
using System.Collections.Generic;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A department with its employees and sub-departments.
    /// </summary>
    public class Abteilung
    {
        public int ID { get; set; }

        public string Bezeichnung { get; set; }

        public ulong ParentId { get; set; }

        public List<Mitarbeiter> Mitarbeiter { get; set; } = new List<Mitarbeiter>();

        public List<Abteilung> Abteilungen { get; set; } = new List<Abteilung>();

        public Abteilung()
        {
        }

        public Abteilung(int id, string bezeichnung)
        {
            ID = id;
            Bezeichnung = bezeichnung;
        }

        /// <summary>
        /// Copies only the unit's ID and Name; ParentId stays 0 and both lists stay empty.
        /// </summary>
        public Abteilung(OrganisationalUnit unit)
        {
            ID = unit.ID;
            Bezeichnung = unit.Name;
        }
    }
}
