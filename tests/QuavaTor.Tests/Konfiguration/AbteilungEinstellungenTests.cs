using System;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.CommonDatabase;
using EvroLor.Utils.ChangeLog;
using Xunit;

namespace QuavaTor.Tests.Konfiguration
{
    [Collection("Database")]
    public class AbteilungEinstellungenTests
    {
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

        private static int AenderungenVon(string einstellung)
        {
            return ProtokollDB.GetChangeLogs(ChangeLogTyp.DepartmentConfig, ChangeLogSubTyp.AlleTypen, ChangeLogProperty.AlleEigenschaften)
                .Count(l => l.ContextId == 0 && l.Parameters == einstellung);
        }

        [Fact]
        public void DepartmentSettingsAreSavedAndEachChangeIsLogged()
        {
            Abteilung abteilung = new Abteilung { ID = 0 };
            int vorher = AenderungenVon("UeberstundenMax");

            Assert.True(EinstellungenDB.AbteilungEinstellungenSpeichern(Einstellungen(10.456), abteilung));

            var gespeichert = EinstellungenDB.GetEinstellungenFuerKontext(0, KontextTyp.Abteilung, DateTimeOffset.Now);
            Assert.Equal(10.46.ToString(), gespeichert.Value("UeberstundenMax"));
            Assert.Equal("08:00", gespeichert.Value("AnfangsZeitText"));
            Assert.Equal(vorher + 1, AenderungenVon("UeberstundenMax"));

            // Saving the same values again changes nothing and logs nothing.
            EinstellungenDB.AbteilungEinstellungenSpeichern(Einstellungen(10.456), abteilung);
            Assert.Equal(vorher + 1, AenderungenVon("UeberstundenMax"));

            EinstellungenDB.AbteilungEinstellungenSpeichern(Einstellungen(20), abteilung);
            Assert.Equal("20", EinstellungenDB.GetEinstellungenFuerKontext(0, KontextTyp.Abteilung, DateTimeOffset.Now).Value("UeberstundenMax"));
            ChangeLog letzte = ProtokollDB.GetChangeLogs(ChangeLogTyp.DepartmentConfig, ChangeLogSubTyp.AlleTypen, ChangeLogProperty.AlleEigenschaften)
                .Where(l => l.Parameters == "UeberstundenMax").OrderBy(l => l.logId).Last();
            Assert.Equal(10.46.ToString(), letzte.OldValue);
            Assert.Equal("20", letzte.NewValue);
        }
    }
}
