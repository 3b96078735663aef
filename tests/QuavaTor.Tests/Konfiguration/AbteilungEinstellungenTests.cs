using System;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.ChangeLog;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Konfiguration
{
    [Collection("Database")]
    public class AbteilungEinstellungenTests
    {
        /// <summary>
        /// Settings as the department dialog hands them over. Only the monthly overtime maximum
        /// varies, so saves differ in that value alone. Net times 8 and 16.5 match 08:00 and 16:30.
        /// </summary>
        private static AbteilungEinstellungen Einstellungen(double ueberstundenMax)
        {
            return new AbteilungEinstellungen
            {
                SwitchAlgemeinEinstellungen = false,
                SwitchUberstundenEinstellungen = false,
                ZeiterfassungAktiv = true,
                Ruestzeit = 5,
                UeberstundenMonatMax = ueberstundenMax,
                UeberstundenVerfall = 0,
                NettoZeitVon_MO = 8,
                NettoZeitBis_MO = 16.5,
                AnfangsZeitText = "08:00",
                EndeZeitText = "16:30",
                PauseSettingsParent = true
            };
        }

        /// <summary>
        /// Counts the department-config change-log entries for one department and one setting name.
        /// </summary>
        private static int AenderungenVon(int abteilungId, string einstellung)
        {
            return Facade.Instance.GetChangeLogs(ChangeLogTyp.DepartmentConfig, ChangeLogSubTyp.AlleTypen, ChangeLogProperty.AlleEigenschaften)
                .Count(l => l.ContextId == (ulong)abteilungId && l.Parameters == einstellung);
        }

        [Fact]
        public void DepartmentSettingsAreSavedAndEachChangeIsLogged()
        {
            // A new department, saved as the department dialog does.
            int abteilungId = Facade.Instance.SetOrganisationalUnit(new AbsenceOrganisationalUnit
            {
                ID = -1,
                Name = "Versand",
                Parent = Facade.Instance.GetAbteilung(0),
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White
            });
            // ID -1 marks the unit as new. The returned ID is the one it was stored under.
            Assert.Equal("Versand", Facade.Instance.GetAbteilung(abteilungId).Name);
            Abteilung abteilung = new Abteilung { ID = abteilungId, Bezeichnung = "Versand" };

            // The maximum is stored with two decimals, so 10.456 becomes 10.46.
            Assert.True(Facade.Instance.AbteilungEinstellungenSpeichern(Einstellungen(10.456), abteilung));

            AbteilungEinstellungen gespeichert = Facade.Instance.ErmittleAbteilungsEinstellungen((ulong)abteilungId);
            Assert.Equal(10.46, gespeichert.UeberstundenMonatMax);
            Assert.Equal("08:00", gespeichert.AnfangsZeitText);
            Assert.Equal(5, gespeichert.Ruestzeit);
            Assert.Equal(1, AenderungenVon(abteilungId, "UeberstundenMax"));

            // Saving the same values again changes nothing and logs nothing.
            Facade.Instance.AbteilungEinstellungenSpeichern(Einstellungen(10.456), abteilung);
            // The same input rounds again to the stored 10.46, so the save compares equal, changes
            // nothing and logs nothing.
            Assert.Equal(1, AenderungenVon(abteilungId, "UeberstundenMax"));

            Facade.Instance.AbteilungEinstellungenSpeichern(Einstellungen(20), abteilung);
            Assert.Equal(20, Facade.Instance.ErmittleAbteilungsEinstellungen((ulong)abteilungId).UeberstundenMonatMax);
            ChangeLog letzte = Facade.Instance.GetChangeLogs(ChangeLogTyp.DepartmentConfig, ChangeLogSubTyp.AlleTypen, ChangeLogProperty.AlleEigenschaften)
                .Where(l => l.ContextId == (ulong)abteilungId && l.Parameters == "UeberstundenMax").OrderBy(l => l.logId).Last();
            // The old value is logged as text of the rounded number in the current culture, for
            // example "10,46" under a German culture. The newest entry is the one with the highest
            // logId.
            Assert.Equal(10.46.ToString(), letzte.OldValue);
            Assert.Equal("20", letzte.NewValue);
        }
    }
}
