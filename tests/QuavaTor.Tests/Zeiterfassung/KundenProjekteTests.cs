/*
 * Tests the links between customers, projects, activity types and employees as the data layer
 * stores and returns them. It also tests the rule that a project with booked time is kept on
 * delete. Each test creates its records, links them through objects carrying only an id, and reads
 * the links back from both sides, so a link stored one way must show from the other. The project's
 * id comes from InsertTimeProject and is then the only thing the link calls need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Database.SyncWawi;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    /// <summary>
    /// The Database collection keeps these tests from running in parallel with the other classes
    /// that share the one database.
    /// </summary>
    [Collection("Database")]
    public class KundenProjekteTests
    {
        public KundenProjekteTests(DatabaseFixture db)
        {
        }

        [Fact]
        public void ACustomerWithAProjectAssignedToAnEmployee()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Projektleute");
            Kunde kunde = new Kunde { Bezeichnung = "Müller GmbH", Aktiv = true };
            WawiSyncDB.InsertKunden(new List<Kunde> { kunde });
            TimeTableProject neu = new TimeTableProject { Name = "Umbau Halle 3", IsEnabled = true, IsVisible = true };
            // Checked first, so a missing permission fails here rather than in the inserts that
            // follow.
            Assert.True(Ze.LoggedUserMayAdminProjects());
            int projektId = Ze.InsertTimeProject(neu);
            // A Projekt with only the id set is all the assignment and lookup calls below receive.
            Projekt projekt = new Projekt { Id = projektId };

            Ze.ProjekteKundenZuordnen(kunde, new List<Projekt> { projekt });
            Ze.MitarbeiterProjektZuordnen(projekt, new List<Mitarbeiter> { ma });
            Ze.MitarbeiterKundeZuordnen(kunde, new List<Mitarbeiter> { ma });

            // The inserted customer, saved as active, is found among the customers by its id and
            // its name.
            Assert.Contains(Ze.ErmittleKunden(true), k => k.ID == kunde.ID && k.Bezeichnung == "Müller GmbH");
            // Exactly one project is linked to the customer; Single throws on none or on more than
            // one.
            Assert.Equal("Umbau Halle 3", Ze.ErmittleZugeordneteProjekte(kunde).Single().Bezeichnung);
            // The linked project must not also appear among the customer's unlinked projects.
            Assert.DoesNotContain(Ze.ErmittleNichtZugeordneteProjekte(kunde), p => p.Id == projektId);
            // Each link is read back from the other side as well: the employees of the project,
            // the customers of the employee and the employees of the customer, each exactly the
            // one id.
            Assert.Equal(new[] { ma.ID }, Ze.ErmittleZugeordneteMitarbeiter(projekt).Select(m => m.ID));
            Assert.Equal(new[] { kunde.ID }, Ze.ErmittleMitarbeiterZugeordneteKunden(ma).Select(k => k.ID));
            Assert.Equal(new[] { ma.ID }, Ze.ErmittleKundenZugeordneteMitarbeiter(kunde).Select(m => m.ID));

            // Removing the employee from the project leaves the project with no employees.
            Ze.MitarbeiterProjektNichtZuordnen(projekt, new List<Mitarbeiter> { ma });
            Assert.Empty(Ze.ErmittleZugeordneteMitarbeiter(projekt));
        }

        [Fact]
        public void AnActivityTypeMadeAndRenamedInItsDialogIsAssignedToAProjectAndAnEmployee()
        {
            // wndTypen.btnApply_Click (new, then edit), then ucSettingsZuweisung.CheckBox_Click
            // (ProjekteType, MitarbeiterTyp): the assignments take bare ids.
            Mitarbeiter ma = NeuerMitarbeiter("Typzuweisung");
            // Both the project and the type are created with IsCustom true, then updated under
            // their ids with new names.
            int projektId = Ze.InsertTimeProject(new TimeTableProject { Name = "Messebau", IsEnabled = true, IsVisible = true, IsCustom = true });
            TimeTableType typ = new TimeTableType { Name = "Montage", IsAbsence = false, IsOutOfOffice = true, IsEnabled = true, IsVisible = true, IsCustom = true, SendMail = false, SyncExchange = false };
            int typId = Ze.InsertTimeType(typ);
            // The update passes a new object that carries all fields again with the id from the
            // insert; only the name differs.
            Ze.UpdateTimeType(new TimeTableType { ID = typId, Name = "Endmontage", IsAbsence = false, IsOutOfOffice = true, IsEnabled = true, IsVisible = true, IsCustom = true, SendMail = false, SyncExchange = false });
            Ze.UpdateTimeProject(new TimeTableProject { ID = projektId, Name = "Messebau Halle 5", IsEnabled = true, IsVisible = true, IsCustom = true });

            // The assignment calls take Artikel objects holding only the type's id, and both
            // report true.
            Assert.True(Ze.TypenProjektZuordnen(new Projekt { Id = projektId }, new List<Artikel> { new Artikel { ID = typId } }));
            Assert.True(Ze.TypenMitarbeiterZuordnen(new Mitarbeiter { ID = ma.ID }, new List<Artikel> { new Artikel { ID = typId } }));

            // Reading the lists back gives the renamed type and project, not the names they were
            // inserted with.
            Assert.Equal("Endmontage", Ze.GetTimeTypes().Single(t => t.ID == typId).Name);
            Assert.Equal("Messebau Halle 5", Ze.GetTimeProjects().Single(p => p.ID == projektId).Name);
            Assert.Equal(new[] { typId }, Ze.ErmittleProjekteZugeordneteType(new Projekt { Id = projektId }).Select(a => a.ID));
            Assert.Contains(Ze.ErmittleMitarbeiterZugeordneteTypen(ma), a => a.ID == typId);
            // The reverse lookup from the type gives the one project.
            Assert.Equal(new[] { projektId }, Ze.ErmittleTypeZugeordneteProjekte(new Artikel { ID = typId }).Select(p => p.Id));
        }

        [Fact]
        public void AProjectTimeWasBookedOnIsNotDeleted()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Loeschen");
            int frei = Ze.InsertTimeProject(new TimeTableProject { Name = "Entwurf", IsEnabled = true, IsVisible = true });
            int gebucht = Ze.InsertTimeProject(new TimeTableProject { Name = "Wartung", IsEnabled = true, IsVisible = true });
            // The terminal has the employee working on the project when the stamp is booked.
            ZeitstempelDB.ZustandSpeichern(ma.ID, new ZeitstempelDB.Zustand { ProjektId = gebucht });
            // Booked after the state is saved, so the stamp carries project gebucht.
            Buche(ma, new DateTime(2023, 9, 4, 8, 0, 0), true);

            // The project without bookings is deleted and true comes back; the booked project and
            // id 0 both give false.
            Assert.True(Ze.DeleteTimeProject(new TimeTableProject { ID = frei }));
            Assert.False(Ze.DeleteTimeProject(new TimeTableProject { ID = gebucht }));
            Assert.False(Ze.DeleteTimeProject(new TimeTableProject { ID = 0 }));
            // The project lists confirm the results: only the free project is gone.
            Assert.DoesNotContain(Ze.GetTimeProjects(), p => p.ID == frei);
            Assert.Contains(Ze.GetTimeProjects(), p => p.ID == gebucht);
        }
    }
}
