/*
 * Gathers employees for a shift check within a group. For each of the group's shifts, as returned
 * by Facade.Instance, that is not equal to the given shift, it appends the employees assigned to
 * the group.
 */
using System.Collections.Generic;
using Evrolor.Common.Core;
using QuavaTor.Businnes;
using Evrolor.Zeiterfassung.Data;

namespace QuavaTor.Services {
    public class SchichtValidator {
        public static List<Mitarbeiter> PruefeAufGleichzeitigeSchichten(Schicht schicht, Gruppe gruppe) {
            List<Mitarbeiter> gleichzeitigeMitarbeiter = new List<Mitarbeiter>();
            IList<Schicht> schichten = Facade.Instance.SchichtenErmitteln(gruppe.Id);
            foreach (Schicht schichtTemp in schichten) {
                if (!schichtTemp.Equals(schicht)) {
                    // The group's employees are added once per other shift, so the result can
                    // contain repeats, and it is empty when the group has no other shifts.
                    IList<GruppenMitarbeiter> mitarbeiters = Facade.Instance.ErmittleZugeordneteMitarbeiter(gruppe.Id);
                    foreach (Mitarbeiter ma in mitarbeiters)
                        gleichzeitigeMitarbeiter.Add(ma);
                }
            }
            return gleichzeitigeMitarbeiter;
        }
    }
}
