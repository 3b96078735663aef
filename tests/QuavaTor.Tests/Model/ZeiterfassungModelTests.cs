using System;
using System.Collections.Generic;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests
{
    public class ZeiterfassungModelTests
    {
        [Fact]
        public void KontextTypFromStoredIdIsTheSameInstance()
        {
            // The cast from a stored id returns the existing static instance, so Same holds. An
            // unknown id such as 99 gives KontextTyp.Null instead of throwing.
            Assert.Same(KontextTyp.Mitarbeiter, (KontextTyp)KontextTyp.Mitarbeiter.id);
            Assert.True(((KontextTyp)KontextTyp.Zeitprofil.id).IsZeitprofil());
            Assert.Same(KontextTyp.Null, (KontextTyp)99);
        }

        [Fact]
        public void ShiftMinutesRunOverMidnight()
        {
            var nacht = new UhrzeitPaar(new DateTime(2024, 1, 1, 22, 0, 0), new DateTime(2024, 1, 1, 6, 0, 0));
            // Bis before Von is taken as the next day: 22:00 to 06:00 is 8 hours, 480 minutes.
            Assert.Equal(480m, nacht.GetMinuten());
            Assert.False(new UhrzeitPaar().IstGueltig());
        }

        [Fact]
        public void ZeitdefinitionIsACopyOnTheDayOrNull()
        {
            var zp = new Zeitprofil
            {
                AZMontag = new UhrzeitPaar(new DateTime(1900, 1, 1, 8, 0, 0), new DateTime(1900, 1, 1, 16, 30, 0)),
                AZDienstag = new UhrzeitPaar()
            };
            var montag = new DateTime(2024, 3, 4);

            // The pair carries the asked date with the profile's times, and it is a copy: setting
            // its Von leaves AZMontag at 8:00. A day with an empty pair gives null.
            UhrzeitPaar paar = zp.GetZeitdefinition(montag);
            paar.Von = montag;

            Assert.Equal(new DateTime(2024, 3, 4, 16, 30, 0), paar.Bis);
            Assert.Equal(8, zp.AZMontag.Von.Value.Hour);
            Assert.Null(zp.GetZeitdefinition(montag.AddDays(1)));
        }

        [Fact]
        public void SettingsInheritOnlyTheGroupsWhoseSwitchSaysSo()
        {
            var eltern = new AbteilungEinstellungen { Ruestzeit = 15, UeberstundenkontoMax = 40 };
            var global = new GlobaleEinstellungen { Ruestzeit = 5, UeberstundenkontoMax = 99 };
            var ma = new MitarbeiterEinstellungen { Ruestzeit = 1, UeberstundenkontoMax = 2 };

            // Called this way, only the group holding Ruestzeit is taken from the parent;
            // UeberstundenkontoMax keeps 2.
            ma.UeberschreibeGemeinsEinstellungen(eltern, null, false);
            Assert.Equal(15, ma.Ruestzeit);
            Assert.Equal(2, ma.UeberstundenkontoMax);

            // These flags take the group holding UeberstundenkontoMax from the global settings and
            // leave Ruestzeit at the parent's 15.
            ma.UeberschreibeGemeinsEinstellungenForGlobal(global, false, true);
            Assert.Equal(15, ma.Ruestzeit);
            Assert.Equal(99, ma.UeberstundenkontoMax);
        }

        [Fact]
        public void PausenabzugRecordsWhichValueChanged()
        {
            var pa = new PausenabzugDefinition { azVon = 6, pausenabzug = 0.5 };
            // The initializer sets the change flags, so they are cleared first to start from a
            // known state.
            pa.isChanged_azVon = false;
            pa.isChanged_pausenabzug = false;

            // Assigning the value already held does not mark it changed. IsChanged turns true once
            // any single flag does.
            pa.azVon = 6;
            Assert.False(pa.IsChanged);
            pa.azBis = 9;
            Assert.True(pa.isChanged_azBis);
            Assert.True(pa.IsChanged);
        }

        [Fact]
        public void EmployeesSortInTheGlobalOrder()
        {
            var berg = new Mitarbeiter { FirstName = "Zoe", SurName = "Berg", OrgUnitLevel = 0 };
            var arndt = new Mitarbeiter { FirstName = "Anna", SurName = "Arndt", OrgUnitLevel = 2 };
            var liste = new List<Mitarbeiter> { berg, arndt };
            MitarbeiterSortEnum vorher = User.globalSortBy;
            try
            {
                User.globalSortBy = MitarbeiterSortEnum.Nachname;
                // The comparer reads the static User.globalSortBy, which is restored in finally.
                // By surname Arndt sorts first; by hierarchy OrgUnitLevel 0 comes before 2.
                liste.Sort(new Mitarbeiter());
                Assert.Same(arndt, liste[0]);

                User.globalSortBy = MitarbeiterSortEnum.Hierarchy;
                liste.Sort(new Mitarbeiter());
                Assert.Same(berg, liste[0]);
            }
            finally
            {
                User.globalSortBy = vorher;
            }
        }
    }
}
