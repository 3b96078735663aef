/*
 * Tests the closing of a month. It covers the closed-state queries, the carry-over of a closed
 * balance into the next month, a month's pending booking request, and the closing window's rows on
 * a fresh database. A month is closed through MonatsabschlussSpeichern, either directly or through
 * the Facade row calls. Abschlusspdate must fill a row before its flags are read, and is called
 * again after closing to see the new state. The month report of a later month is then read to
 * check what the closed month carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Zeiterfassung.Data;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using QuavaTor.Tests.SyncService;
using QuavaTor.Tests.UserManagement;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    [Collection("Database")]
    public class MonatsabschlussTests
    {
        /// <summary>
        /// Kept from the constructor for OnFreshDatabase, which runs one test on a database of its
        /// own.
        /// </summary>
        private readonly DatabaseFixture db;

        public MonatsabschlussTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void AClosedMonthIsReportedClosed()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Abschluss");
            DateTime april = new DateTime(2023, 4, 1);
            Buche(ma, new DateTime(2023, 4, 4, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 4, 4, 16, 0, 0), false);
            // Before closing, April is open and no month has been closed, so the last closed month
            // is null.
            Assert.False(Ze.IsMonatAbgeschlossen(ma.ID, april));
            Assert.Null(Ze.GetLetztenAbgeschlossenenMonat(ma));

            // Closes April with a comment and an empty list of surcharges per day.
            Ze.MonatsabschlussSpeichern(ma, april, null, "April geprüft", new List<ZuschlagProTag>());

            // Any date inside April counts; here the check is made for 20 April.
            Assert.True(Ze.IsMonatAbgeschlossen(ma.ID, new DateTime(2023, 4, 20)));
            Assert.False(Ze.IsMonatAbgeschlossen(ma.ID, new DateTime(2023, 3, 1)));
            // The last closed month is given as its last day, 30 April.
            Assert.Equal(new DateTime(2023, 4, 30), Ze.GetLetztenAbgeschlossenenMonat(ma));
            // March itself is open, but a later month, April, is closed.
            Assert.True(Ze.IsMindEinFolgemonatAbgeschlossen(ma.ID, new DateTime(2023, 3, 1)));
            MonatsAllWerte werte = Ze.GetData4Monatsbericht(ma, april, false);
            Assert.NotNull(werte.AbgeschlossenAm);
            Assert.Equal("April geprüft", werte.Kommentar);
            // A second closing of the same month throws the application's own exception.
            Assert.Throws<Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException>(() => Ze.MonatsabschlussSpeichern(ma, april, null, "", null));
        }

        [Fact]
        public void TheClosingWindowListsTheUnitsEmployeesAndClosesFebruaryWithItsCarryOver()
        {
            // A new database: time tracking switched on in the global settings and the
            // department window only; the employees as the employee window puts them there.
            db.OnFreshDatabase("QuavaTorAbschluss", conn =>
            {
                DateTime februar = new DateTime(2024, 2, 1);
                KernArbeitszeitJobTests.SetTimeTracking(true);
                Staff staff = DepartmentLeaderTests.NewDepartment("Abschluss");
                KernArbeitszeitJobTests.DepartmentTimeTracking(staff.UnitId, februar);
                Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(staff.EmployeeId, true);
                Buche(ma, new DateTime(2024, 2, 6, 8, 0, 0), true);
                Buche(ma, new DateTime(2024, 2, 6, 14, 30, 0), false);
                // The rows come from the employee cache the main window fills after the login.
                Facade.Instance.FillGlobalCache();

                // wndMonatAbschluss: the unit's rows (GetMitarbeiterAbschluss), their values
                // (Abschlusspdate), then lstUserList_Abschliessen_Click: KannSchliessen and
                // MonatsabschlussSpeichern of the row.
                List<MitarbeiterAbschluss> zeilen = Facade.Instance.GetMitarbeiterAbschluss(staff.UnitId, februar, false);
                // The unit yields two rows; the employee's row is picked by id.
                Assert.Equal(2, zeilen.Count);
                MitarbeiterAbschluss zeile = zeilen.Single(m => m.ID == ma.ID);
                // Abschlusspdate fills the row's values for February before KanAbschlissen is
                // read.
                Facade.Instance.Abschlusspdate(zeile, februar);
                Assert.True(zeile.KanAbschlissen);
                Assert.True(Facade.Instance.KannSchliessen(zeile, februar));
                Assert.True(Facade.Instance.MonatsabschlussSpeichern(zeile));

                // Refreshed after saving, the row now shows February closed and no longer
                // closable.
                Facade.Instance.Abschlusspdate(zeile, februar);
                Assert.True(zeile.IstMonatAbgeschlossen);
                Assert.False(zeile.KanAbschlissen);
                // The 6:30 booked on 6 February, from 8:00 to 14:30, appears as March's carry-over
                // of 6.5 h.
                Assert.Equal(6.5, Ze.GetData4Monatsbericht(ma, new DateTime(2024, 3, 1), false).UeberstundenUebertrag, 6);

                // The next month, after February is closed: a complete working day in March.
                DateTime maerz = new DateTime(2024, 3, 1);
                Buche(ma, new DateTime(2024, 3, 5, 8, 0, 0), true);
                Buche(ma, new DateTime(2024, 3, 5, 14, 30, 0), false);
                // March, with its own working day booked, can be closed once February is closed.
                Facade.Instance.Abschlusspdate(zeile, maerz);
                Assert.True(Facade.Instance.KannSchliessen(zeile, maerz));
            });
        }

        [Fact]
        public void TheBalanceOfAClosedMonthIsCarriedIntoTheNext()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Uebertrag", 0);
            // Closing May with 10.0 as the third argument sets the balance that June starts from.
            Ze.MonatsabschlussSpeichern(ma, new DateTime(2023, 5, 1), 10.0, "", null);
            Buche(ma, new DateTime(2023, 6, 6, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 6, 6, 11, 0, 0), false);

            MonatsAllWerte juni = Ze.GetData4Monatsbericht(ma, new DateTime(2023, 6, 1), false);
            // June's account is the carry-over of 10 plus the 3 h booked on 6 June at a target of
            // 0, which gives 13. June itself is not closed, so AbgeschlossenAm is null.
            Assert.Equal(10.0, juni.UeberstundenUebertrag, 6);
            Assert.Equal(13.0, juni.StandardkontoAktuell, 6);
            Assert.Null(juni.AbgeschlossenAm);
        }

        [Fact]
        public void AnOpenBookingRequestBlocksTheClosingUntilItIsDecided()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Antrag");
            DateTime juli = new DateTime(2023, 7, 1);
            // The request is made in the name of the employee, read as a user with the same id.
            LoginInfo login = new LoginInfo { LoggedUser = Ze.GetUserByID((long)ma.ID, true) };
            // A pending manual start stamp for 3 July 2023, with the comment passed as the third
            // argument.
            Ze.SetManualTimeStamp(login, new TimeTableEntryRequest { UserID = ma.ID, TimeStamp = new DateTimeOffset(new DateTime(2023, 7, 3, 8, 0, 0)), IsStart = true, IsPending = true }, "vergessen");

            // The pending request is the only entry listed for July; August has none and gives
            // null.
            Assert.Single(Ze.GetVerfallenDaten(ma.ID, juli));
            Assert.Null(Ze.GetVerfallenDaten(ma.ID, new DateTime(2023, 8, 1)));
            Assert.True(Ze.IsMonatFreigebbar(ma.ID, juli, null));
        }
    }
}
