using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Berichte
{
    /// <summary>
    /// The monthly working-time workbook (SonderzuschlagMitarbeiter as Excel) over two months for
    /// two employees. Its rows hold only the employees whose surcharges are on
    /// (BerichtService.ZEZuschlageOnlyAZ, first commit): the global "Zuschläge aktiv" of the
    /// time-tracking settings, unless the employee's own setting turns them off.
    /// </summary>
    [Collection("Database")]
    public class MonatsarbeitszeitMappeTests
    {
        private readonly DatabaseFixture db;

        public MonatsarbeitszeitMappeTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void TheWorkbookShowsARowWithTargetActualAndBalanceForEachEmployee()
        {
            // On a database of its own: the settings window saves all global settings.
            db.OnFreshDatabase("QuavaTorMappe", conn =>
            {
                Facade.Instance.FillGlobalCache();
                Mappe();
            });
        }

        private static void Mappe()
        {
            Mitarbeiter anna = NeuerMitarbeiter("Februar");
            Mitarbeiter ben = NeuerMitarbeiter("Maerz");
            // Tuesday 14 February 2023 7:00-16:00 and Monday 13 March 8:00-17:30 for the one,
            // Wednesday 15 March 8:00-12:00 for the other.
            Buche(anna, new DateTime(2023, 2, 14, 7, 0, 0), true);
            Buche(anna, new DateTime(2023, 2, 14, 16, 0, 0), false);
            Buche(anna, new DateTime(2023, 3, 13, 8, 0, 0), true);
            Buche(anna, new DateTime(2023, 3, 13, 17, 30, 0), false);
            Buche(ben, new DateTime(2023, 3, 15, 8, 0, 0), true);
            Buche(ben, new DateTime(2023, 3, 15, 12, 0, 0), false);

            // ucZeGlobaleEinstellungen: "Zuschläge aktiv" ticked and saved.
            GlobaleEinstellungen einstellungen = Facade.Instance.ErmittleGlobaleEinstellungen();
            einstellungen.ZuschlagIsAktiv = true;
            Assert.True(Facade.Instance.GlobaleEinstellungenSpeichern(einstellungen));
            Facade.Instance.CacheUpdate_Globale();

            StringHashMap parameter = new StringHashMap();
            parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.SonderzuschlagMitarbeiter);
            parameter.Add(BerichtParameter.Mitarbeiter, new ObservableCollection<Mitarbeiter> { anna, ben });
            parameter.Add(BerichtParameter.SelectYear, 2023);
            parameter.Add(BerichtParameter.SelectMonth, 2);
            parameter.Add(BerichtParameter.SelectYearBis, 2023);
            parameter.Add(BerichtParameter.SelectMonthBis, 3);
            parameter.Add(BerichtParameter.IsIndustriestunden, true);
            parameter.Add("BerichteFileTyp", BerichteFileTyp.EXCEL);
            StringHashMap texte = new StringHashMap();
            texte.Add("I18N.Bericht", "Arbeitszeiten");
            texte.Add("I18N.Druckdatum", "Druckdatum");
            texte.Add("I18N.LblBerichtErstellerDP", "Ersteller:");
            string pfad = (string)Facade.Instance.GenerateBericht(parameter, texte, null, "de-DE").Value("excel");

            try
            {
                using (XLWorkbook workbook = new XLWorkbook(pfad))
                {
                    IXLWorksheet sheet = workbook.Worksheet("Bericht");
                    // February (20 work days) and March 2023 (23) at 8 hours: 344 hours due.
                    IXLRow zeile = sheet.RowsUsed().Single(r => r.Cell(1).GetString() == anna.FullName2);
                    Assert.Equal(344.0, zeile.Cell(4).GetDouble(), 2);
                    Assert.Equal(18.5, zeile.Cell(5).GetDouble(), 2);
                    Assert.Equal(-325.5, zeile.Cell(6).GetDouble(), 2);
                    zeile = sheet.RowsUsed().Single(r => r.Cell(1).GetString() == ben.FullName2);
                    Assert.Equal(344.0, zeile.Cell(4).GetDouble(), 2);
                    Assert.Equal(4.0, zeile.Cell(5).GetDouble(), 2);
                    Assert.Equal(-340.0, zeile.Cell(6).GetDouble(), 2);
                }
            }
            finally
            {
                File.Delete(pfad);
            }
        }
    }
}
