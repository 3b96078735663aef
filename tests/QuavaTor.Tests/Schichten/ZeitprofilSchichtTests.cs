/*
 * Integration tests for working-time profiles, groups and shifts, plus two holiday parameters of
 * the shift settings, all run against the shared database. The helpers NeuesZeitprofil and
 * NeueGruppe store fresh records through the Facade singleton and return their new ids. Each test
 * then reads those records back through the Facade's lookup and list methods. The shift test takes
 * a profile created by the helper, reads it back by id, and builds a group shift from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Tests.UserManagement;
using Xunit;

namespace QuavaTor.Tests.Schichten
{
    /// <summary>
    /// Belonging to the Database collection makes xUnit run these tests one after another with the
    /// other classes of that collection, not in parallel with them.
    /// </summary>
    [Collection("Database")]
    public class ZeitprofilSchichtTests
    {
        /// <summary>
        /// Base midnight from which every clock time in the profile is built by adding hours, e.g.
        /// AddHours(10.5) gives 10:30 on this day.
        /// </summary>
        private static readonly DateTime Tag = new DateTime(2018, 1, 1);

        /// <summary>
        /// Builds an active working-time profile and stores it. The short name is appended to the
        /// description so a test can check it, e.g. "F1" gives "Frühschicht F1".
        /// </summary>
        private static Zeitprofil NeuesZeitprofil(string kurz)
        {
            // Monday gets a full 06:00 to 14:00 pair, Tuesday only a start, and the pause runs
            // 10:00 to 10:30; the read-back test checks each of these cases.
            Zeitprofil zp = new Zeitprofil
            {
                Bezeichnung = "Frühschicht " + kurz,
                Kurzbezeichnung = kurz,
                Kommentar = "",
                Aktiv = true,
                Arbeitszeit = true,
                AZMontag = new UhrzeitPaar(Tag.AddHours(6), Tag.AddHours(14)),
                AZDienstag = new UhrzeitPaar { Von = Tag.AddHours(6) },
                Pause = new UhrzeitPaar(Tag.AddHours(10), Tag.AddHours(10.5)),
                Dauer = 480,
                ZeitprofilPrio = 1
            };
            // The returned id is written back onto the object, because every caller looks the
            // profile up by its ZeitprofilId afterwards.
            zp.ZeitprofilId = Facade.Instance.ZeitprofilErstellenAendern(zp);
            return zp;
        }

        [Fact]
        public void TimeProfileIsCreatedAndReadBack()
        {
            Zeitprofil zp = NeuesZeitprofil("F1");

            // Compares text, both ends of a full day, the pause end and Dauer against what
            // NeuesZeitprofil set.
            Zeitprofil gelesen = Facade.Instance.ErmittleZeitprofil(zp.ZeitprofilId);
            Assert.Equal("Frühschicht F1", gelesen.Bezeichnung);
            Assert.Equal(Tag.AddHours(6), gelesen.AZMontag.Von);
            Assert.Equal(Tag.AddHours(14), gelesen.AZMontag.Bis);
            // A day with only one end is not stored.
            Assert.Null(gelesen.AZDienstag.Von);
            Assert.Equal(Tag.AddHours(10.5), gelesen.Pause.Bis);
            Assert.Equal(480, gelesen.Dauer);
        }

        [Fact]
        public void DeletedTimeProfileIsFoundByIdOnly()
        {
            Zeitprofil zp = NeuesZeitprofil("F2");
            Facade.Instance.ZeitprofilLoeschen(zp.ZeitprofilId);

            // The asserts expect a deleted profile to leave the default list but stay in the list
            // asked for with true and in the lookup by id.
            Assert.DoesNotContain(Facade.Instance.ErmittleAlleZeitprofile(), z => z.ZeitprofilId == zp.ZeitprofilId);
            Assert.Contains(Facade.Instance.ErmittleAlleZeitprofile(true), z => z.ZeitprofilId == zp.ZeitprofilId);
            Assert.NotNull(Facade.Instance.ErmittleZeitprofil(zp.ZeitprofilId));
            Assert.Null(Facade.Instance.ErmittleZeitprofil(987654));
        }

        /// <summary>
        /// Creates a group of the given type with an empty comment and returns the id from
        /// GruppeErstellenAendern.
        /// </summary>
        private static ulong NeueGruppe(string name, GruppenTyp typ)
        {
            return Facade.Instance.GruppeErstellenAendern(new Gruppe { Bezeichnung = name, Kommentar = "", Typ = typ });
        }

        [Fact]
        public void GroupWithMembersIsCreatedAndRead()
        {
            ulong gruppeId = NeueGruppe("Team Nord", GruppenTyp.Zeitarbeitgruppe);
            Mitarbeiter anna = Facade.Instance.GetMitarbeiter(Employees.Create("Nordmann"));
            // The second employee is created but never assigned, so the group has one member and
            // one outsider to check both lists against.
            ulong ohneGruppe = Employees.Create("Suedmann");

            // Only the first employee is assigned, starting from today's date.
            Facade.Instance.MitarbeiterGruppeZuordnen(gruppeId, new ObservableCollection<Mitarbeiter> { anna }, DateTimeOffset.Now.Date, null, true, null, null, 0, 0);

            Assert.Equal("Team Nord", Facade.Instance.GetGruppe(gruppeId).Bezeichnung);
            // Compares the id sequence, so the group must list exactly the one assigned employee.
            Assert.Equal(new[] { anna.ID }, Facade.Instance.ErmittleZugeordneteMitarbeiter(gruppeId).Select(m => m.ID));
            Assert.Contains(Facade.Instance.ErmittleGruppenDesMitarbeiters(anna), g => g.GruppeId == gruppeId);

            // Materialised once so both asserts below check the same list of non-members.
            var verfuegbar = Facade.Instance.ErmittleNichtZugeordneteMitarbeiter(gruppeId).Select(m => m.ID).ToList();
            Assert.Contains(ohneGruppe, verfuegbar);
            Assert.DoesNotContain(anna.ID, verfuegbar);
        }

        [Fact]
        public void ShiftOfAGroupIsCreatedAndValidOnItsDaysOnly()
        {
            ulong gruppeId = NeueGruppe("Schichtgruppe A", GruppenTyp.ZeitprofilGruppe);
            Zeitprofil zp = Facade.Instance.ErmittleZeitprofil(NeuesZeitprofil("S1").ZeitprofilId);
            DateTimeOffset von = new DateTimeOffset(2024, 3, 4, 0, 0, 0, TimeSpan.Zero);

            // A week of shift, then two days off (VersatzAmEnde 2).
            ulong schichtId = Facade.Instance.SchichtErstellen(gruppeId, zp, von, von.AddDays(30), true, null, null, 2, 1);

            // Single fails unless the new group has exactly one shift.
            Schicht schicht = Facade.Instance.SchichtenErmitteln(gruppeId).Single();
            Assert.Equal(schichtId, schicht.Id);
            Assert.Equal(zp.ZeitprofilId, schicht.ZeitprofilId);
            Assert.Equal("Frühschicht S1", Facade.Instance.ErmittleSchicht(schichtId).Bezeichnung);
            // Counting days from von, the asserts expect a nine-day cycle: offsets 0 to 6 on, 7
            // and 8 off, 9 on again. Offset 2 is valid, 8 is off, 9 is valid, and offset 47 lies
            // past the end at von plus 30 days.
            Assert.True(Facade.Instance.IstSchichtGueltigAmTag(schicht, new DateTime(2024, 3, 6)));
            Assert.False(Facade.Instance.IstSchichtGueltigAmTag(schicht, new DateTime(2024, 3, 12)));
            Assert.True(Facade.Instance.IstSchichtGueltigAmTag(schicht, new DateTime(2024, 3, 13)));
            Assert.False(Facade.Instance.IstSchichtGueltigAmTag(schicht, new DateTime(2024, 4, 20)));
            // Once a shift uses the profile, the profile must be missing from the group's
            // unassigned profiles.
            Assert.DoesNotContain(Facade.Instance.ErmittleNichtZugeordneteZeitprofile(gruppeId), z => z.ZeitprofilId == zp.ZeitprofilId);
        }

        [Fact]
        public void TheHolidayColourAndLabelOfTheShiftSettingsTabAreReadBack()
        {
            // TabZEEinstellungen.SpeichernEeinstellungen, then TabZEEinstellungenLoaded.
            Facade f = Facade.Instance;
            // ToArgb packs alpha 255, red 255, green 250 and blue 146 into 0xFFFFFA92, which as a
            // signed int prints as -1390, the value expected below.
            Assert.True(f.SetGlobalParameter("SCHICHT_FEIERTAGE_BACKGROUND_COLOR", System.Drawing.Color.FromArgb(255, 255, 250, 146).ToArgb().ToString()));
            Assert.True(f.SetGlobalParameter("SCHICHT_FEIERTAGE_KURZBEZEICHNUNG", "Fe"));

            // Reads through the enum descriptions, so this also checks that they name the same
            // keys written above.
            Assert.Equal("-1390", f.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageFarbe.Description(), true));
            Assert.Equal("Fe", f.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageKurzbezeichnung.Description(), true));
        }
    }
}
