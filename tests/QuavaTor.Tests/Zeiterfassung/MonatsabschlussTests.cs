using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    [Collection("Database")]
    public class MonatsabschlussTests
    {
        public MonatsabschlussTests(DatabaseFixture db)
        {
        }

        [Fact]
        public void AClosedMonthIsReportedClosed()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Abschluss");
            DateTime april = new DateTime(2023, 4, 1);
            Buche(ma, new DateTime(2023, 4, 4, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 4, 4, 16, 0, 0), false);
            Assert.False(Ze.IsMonatAbgeschlossen(ma.ID, april));
            Assert.Null(Ze.GetLetztenAbgeschlossenenMonat(ma));

            Ze.MonatsabschlussSpeichern(ma, april, null, "April geprüft", new List<ZuschlagProTag>());

            Assert.True(Ze.IsMonatAbgeschlossen(ma.ID, new DateTime(2023, 4, 20)));
            Assert.False(Ze.IsMonatAbgeschlossen(ma.ID, new DateTime(2023, 3, 1)));
            Assert.Equal(new DateTime(2023, 4, 30), Ze.GetLetztenAbgeschlossenenMonat(ma));
            Assert.True(Ze.IsMindEinFolgemonatAbgeschlossen(ma.ID, new DateTime(2023, 3, 1)));
            MonatsAllWerte werte = Ze.GetData4Monatsbericht(ma, april, false);
            Assert.NotNull(werte.AbgeschlossenAm);
            Assert.Equal("April geprüft", werte.Kommentar);
            Assert.Throws<Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException>(() => Ze.MonatsabschlussSpeichern(ma, april, null, "", null));
        }

        [Fact]
        public void TheClosingWindowClosesTheFirstMonthOfAnEmployeeFromItsRow()
        {
            // wndMonatAbschluss: the unit's rows (GetMitarbeiterAbschluss), their values
            // (Abschlusspdate), then lstUserList_Abschliessen_Click: KannSchliessen and
            // MonatsabschlussSpeichern of the row.
            // No target time, so the days without bookings are no booking errors.
            Mitarbeiter ma = NeuerMitarbeiter("Abschlusszeile", 0);
            DateTime januar = new DateTime(2023, 1, 1);
            Buche(ma, new DateTime(2023, 1, 10, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 1, 10, 16, 0, 0), false);
            // The rows come from the employee cache the main window fills after the login.
            Facade.Instance.FillGlobalCache();

            MitarbeiterAbschluss zeile = Facade.Instance.GetMitarbeiterAbschluss(ma.OrgUnit.ID, januar, false).Single(m => m.ID == ma.ID);
            Facade.Instance.Abschlusspdate(zeile, januar);
            Assert.True(zeile.KanAbschlissen);
            Assert.True(Facade.Instance.KannSchliessen(zeile, januar));
            Assert.True(Facade.Instance.MonatsabschlussSpeichern(zeile));

            Facade.Instance.Abschlusspdate(zeile, januar);
            Assert.True(zeile.IstMonatAbgeschlossen);
            Assert.False(zeile.KanAbschlissen);
            Assert.True(Ze.IsMonatAbgeschlossen(ma.ID, januar));
        }

        [Fact]
        public void TheBalanceOfAClosedMonthIsCarriedIntoTheNext()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Uebertrag", 0);
            Ze.MonatsabschlussSpeichern(ma, new DateTime(2023, 5, 1), 10.0, "", null);
            Buche(ma, new DateTime(2023, 6, 6, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 6, 6, 11, 0, 0), false);

            MonatsAllWerte juni = Ze.GetData4Monatsbericht(ma, new DateTime(2023, 6, 1), false);
            Assert.Equal(10.0, juni.UeberstundenUebertrag, 6);
            Assert.Equal(13.0, juni.StandardkontoAktuell, 6);
            Assert.Null(juni.AbgeschlossenAm);
        }

        [Fact]
        public void AnOpenBookingRequestBlocksTheClosingUntilItIsDecided()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Antrag");
            DateTime juli = new DateTime(2023, 7, 1);
            LoginInfo login = new LoginInfo { LoggedUser = Ze.GetUserByID((long)ma.ID, true) };
            Ze.SetManualTimeStamp(login, new TimeTableEntryRequest { UserID = ma.ID, TimeStamp = new DateTimeOffset(new DateTime(2023, 7, 3, 8, 0, 0)), IsStart = true, IsPending = true }, "vergessen");

            Assert.Single(Ze.GetVerfallenDaten(ma.ID, juli));
            Assert.Null(Ze.GetVerfallenDaten(ma.ID, new DateTime(2023, 8, 1)));
            Assert.True(Ze.IsMonatFreigebbar(ma.ID, juli, null));
        }
    }
}
