/*
 * Drives Facade.GenerateBericht with a parameter map and a map of interface texts, then checks
 * what comes back. A StiReport under "report" is rendered to PDF and read back as words with
 * PdfPig. A path under "excel" leads to a workbook that is opened with ClosedXML and then deleted.
 * Bookings come from the Staff and ZeTestDaten helpers, and the assertions check numbers derived
 * from them, such as target hours as work days times eight. Saved reports in the database, a
 * report kind without a method and a template path taken from the global settings are covered as
 * well.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Common.Core;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using UglyToad.PdfPig;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Berichte
{
    /// <summary>
    /// Reports as the report window and the sync service make them: parameters and texts to
    /// Facade.GenerateBericht, then the StiReport synchronised, compiled, rendered and exported,
    /// or the Excel file the report wrote.
    /// </summary>
    [Collection("Database")]
    public class BerichtTests
    {
        /// <summary>
        /// The fixture argument is not stored; these tests work only through the facade singleton.
        /// </summary>
        public BerichtTests(DatabaseFixture db)
        {
            // The reports are made by the administrator (other tests log in as other users), with
            // the caches filled as the main window fills them after the login.
            Facade.Instance.LoginDirect(new DirektLoginAkkreditiv { ID = 0, Passwort = "" });
            Facade.Instance.FillGlobalCache();
        }

        /// <summary>
        /// Builds the text map the reports read: title, print date and creator labels, plus the
        /// absence-history title, month and total. A new map is made on each call, so no test sees
        /// another test's additions.
        /// </summary>
        private static StringHashMap Texte()
        {
            StringHashMap i18n = new StringHashMap();
            i18n.Add("I18N.Bericht", "Stundensummen");
            i18n.Add("I18N.Druckdatum", "Druckdatum");
            i18n.Add("I18N.LblBerichtErstellerDP", "Ersteller:");
            i18n.Add(MonatsberichtConst.TITLE, "Abwesenheitsverlauf");
            i18n.Add(MonatsberichtConst.MONAT, "Monat");
            i18n.Add(MonatsberichtConst.GESAMT, "Gesamt");
            return i18n;
        }

        /// <summary>
        /// Turns a report into one space-separated string of its PDF words. The dictionary is
        /// synchronised, then the report is compiled and rendered in that order, because export
        /// needs a rendered document. The PDF is exported as PDF/A-3 into memory and parsed back
        /// with PdfPig.
        /// </summary>
        private static string PdfText(StiReport report)
        {
            report.Dictionary.Synchronize();
            report.Compile();
            report.Render();
            using (MemoryStream stream = new MemoryStream())
            {
                report.ExportDocument(StiExportFormat.Pdf, stream, new StiPdfExportSettings { PdfComplianceMode = StiPdfComplianceMode.PdfA3 });
                using (PdfDocument pdf = PdfDocument.Open(stream.ToArray()))
                {
                    // Words from all pages are joined with spaces, so callers can split on spaces
                    // and match a printed number such as 3 as a whole word.
                    return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                }
            }
        }

        [Fact]
        public void TheAbsenceListCountsTheApprovedDaysOfEachTypePerMonthInThePdf()
        {
            Staff staff = Staff.NewDepartment("Verlauf");
            // Tuesday 3 to Thursday 5 June 2031: three work days of leave, approved.
            Staff.Book(staff.EmployeeId, "LEAVESUB_ABSENCE", new DateTime(2031, 6, 3), new DateTime(2031, 6, 5), "APPROVAL");
            // The type's AbsName serves both as the report column and as a word expected in the
            // PDF.
            CalendarEntryType urlaub = Staff.TypeOfClass("LEAVESUB_ABSENCE");

            // Two columns: a standard attribute for the employee name and an absence-type column
            // of decimals for the count of that type.
            EvrolorAnAbwesenheitPresentationElement name = new EvrolorAnAbwesenheitPresentationElement { Name = "Mitarbeitername", Type = "System.String", IsStandardAttribute = true };
            name.That = name;
            EvrolorAnAbwesenheitPresentationElement typ = new EvrolorAnAbwesenheitPresentationElement { Name = urlaub.AbsName, Type = "System.Decimal", IsAnwAbwType = true };
            typ.That = typ;
            StringHashMap parameter = new StringHashMap();
            parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.ABWESENHEITVERLAUFPDF);
            // Only one employee is reported, so the three days appear both in their row and in the
            // month total.
            parameter.Add(BerichtParameter.Mitarbeiter, new ObservableCollection<Mitarbeiter> { Facade.Instance.GetMitarbeiter(staff.EmployeeId) });
            parameter.Add(BerichtParameter.Von, new DateTime(2031, 6, 1));
            parameter.Add(BerichtParameter.Bis, new DateTime(2031, 6, 30));
            parameter.Add(BerichtParameter.AnAbwesenheiten, new List<EvrolorAnAbwesenheitPresentationElement> { name, typ });
            parameter.Add("BerichteFileTyp", BerichteFileTyp.PDF);
            // LCID 1031 asks for German texts; the expected month name below is formatted with the
            // current culture, so the two must agree for the assertion to pass.
            parameter.Add(BerichtParameter.LCID, 1031);

            StringHashMap result = Facade.Instance.GenerateBericht(parameter, Texte());

            string text = PdfText((StiReport)result.Value("report"));
            Assert.Contains("VerlaufKraft", text);
            Assert.Contains(urlaub.AbsName, text);
            Assert.Contains(new DateTime(2031, 6, 1).ToString("MMMM yyyy"), text);
            // The employee's row and the month's total both count the three days.
            string[] woerter = text.Split(' ');
            // Both the integer form 3 and the decimal's own text are required; 3.0m keeps its
            // scale, giving "3.0" or "3,0" depending on the culture.
            Assert.Contains("3", woerter);
            Assert.Contains(3.0m.ToString(), woerter);
        }

        [Fact]
        public void TheMonthlyWorkingTimeWorkbookHoldsTargetActualAndBalanceOfTheBookedMonth()
        {
            // The employee's own surcharge flag is switched on, because the workbook lists only
            // employees whose surcharges are active.
            Mitarbeiter ma = NeuerMitarbeiter("Stundensumme", 480, e => e.ZuschlagAktivMA = true);
            // Monday 13 March 2023: 8:00 to 17:30, 9.5 hours worked against 8 due.
            Buche(ma, new DateTime(2023, 3, 13, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 3, 13, 17, 30, 0), false);
            // The global switch is changed only on the cached settings object, and the finally
            // block puts the old value back so later tests do not see it.
            GlobaleEinstellungen global = GlobalCache.Instance.GlobaleEinstellungen;
            bool zuschlag = global.ZuschlagIsAktiv;
            global.ZuschlagIsAktiv = true;
            StringHashMap result;
            try
            {
                StringHashMap parameter = new StringHashMap();
                parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.SonderzuschlagMitarbeiter);
                parameter.Add(BerichtParameter.Mitarbeiter, new ObservableCollection<Mitarbeiter> { ma });
                parameter.Add(BerichtParameter.SelectYear, 2023);
                parameter.Add(BerichtParameter.SelectMonth, 3);
                parameter.Add(BerichtParameter.SelectYearBis, 2023);
                parameter.Add(BerichtParameter.SelectMonthBis, 3);
                parameter.Add(BerichtParameter.IsIndustriestunden, true);
                parameter.Add("BerichteFileTyp", BerichteFileTyp.EXCEL);
                result = Facade.Instance.GenerateBericht(parameter, Texte(), null, "de-DE");
            }
            finally
            {
                global.ZuschlagIsAktiv = zuschlag;
            }

            // The report writes a file and returns its path; the finally block deletes it whatever
            // the assertions do.
            string pfad = (string)result.Value("excel");
            try
            {
                using (XLWorkbook workbook = new XLWorkbook(pfad))
                {
                    IXLWorksheet sheet = workbook.Worksheet("Bericht");
                    Assert.Equal("Stundensummen", sheet.Cell(2, 1).GetString());
                    // Single fails if the employee's row is missing or appears twice. Column 1
                    // holds the name, and columns 4 to 6 hold target, actual and balance.
                    IXLRow zeile = sheet.RowsUsed().Single(r => r.Cell(1).GetString() == ma.FullName2);
                    // March 2023 has 23 work days of 8 hours; 9.5 hours were worked.
                    Assert.Equal(184.0, zeile.Cell(4).GetDouble(), 2);
                    Assert.Equal(9.5, zeile.Cell(5).GetDouble(), 2);
                    // The balance is actual minus target: 9.5 − 184 = −174.5. The last argument
                    // compares to two decimal places.
                    Assert.Equal(-174.5, zeile.Cell(6).GetDouble(), 2);
                }
            }
            finally
            {
                File.Delete(pfad);
            }
        }

        [Fact]
        public void TheDepartmentReportShowsEachEmployeesMonthAndTheDepartmentSum()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Monatsliste");
            // Tuesday 14 March 2023, 7:00 to 17:00: ten hours worked.
            Buche(ma, new DateTime(2023, 3, 14, 7, 0, 0), true);
            Buche(ma, new DateTime(2023, 3, 14, 17, 0, 0), false);
            // The department's employee list comes from the employee cache: filled again.
            Facade.Instance.FillGlobalCache();

            StringHashMap parameter = new StringHashMap();
            parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.MONTSERFASSUNG_ABTEILUNGEN_MONATSWEISE);
            // The department is passed as its organisational unit, looked up through the cache by
            // the employee's unit ID.
            parameter.Add(BerichtParameter.Abteilungen, new ObservableCollection<EvroLor.UserManagement.OrganisationalUnit> { Facade.Instance.GetUnitsWithCache(ma.OrgUnit.ID) });
            parameter.Add("BerichtMonat", new DateTime(2023, 3, 1));
            // The owner is the administrator, ID 0, whom the constructor logged in.
            parameter.Add("BerichtOwner", Facade.Instance.GetMitarbeiter(0));
            // With this flag false, the assertions below expect times in hours and minutes, such
            // as 184:00.
            parameter.Add(BerichtParameter.IsIndustriestunden, false);
            StringHashMap result = Facade.Instance.GenerateBericht(parameter, Texte());

            string[] woerter = PdfText((StiReport)result.Value("report")).Split(' ');
            Assert.Contains("Monatsliste", woerter);
            // Target 184:00 (23 work days) and actual 10:00 in the employee's row, the
            // department's sum and the total.
            Assert.Equal(3, woerter.Count(w => w == "184:00"));
            Assert.Equal(3, woerter.Count(w => w == "10:00"));
        }

        [Fact]
        public void AReportKeptUnderMyReportsIsListedOpenedAndDeleted()
        {
            // BerichtOptionen.SaveReportToSQL after the PDF is rendered, then WndBerichte: the tab
            // of my reports (GetLargeDataMetaDaten), a double click (GetLargeData), the delete button.
            ulong ich = Facade.Instance.GetLoggedUser().ID;
            // A few ASCII bytes are enough, because the test compares the stored data byte for
            // byte.
            byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.7 Abwesenheitsverlauf");
            LargeData data = new LargeData
            {
                BerichtTyp = (int)BerichtTyp.ABWESENHEITVERLAUFPDF,
                name = "Abwesenheitsverlauf_2031_6_3_9_7_5.pdf",
                data = pdf,
                OwnerId = ich,
                ContextTyp = BericteContextTyp.UmB,
                FileTyp = BerichteFileTyp.PDF
            };
            // The returned ID is put back into the object, and every later lookup matches on it.
            data.dataId = Facade.Instance.LargeDataHinzufiagen(data);

            // The listing holds metadata for this owner and context; Single fails unless exactly
            // one entry has the new ID.
            LargeData gelistet = Facade.Instance.GetLargeDataMetaDaten(ich, BericteContextTyp.UmB).Single(d => d.dataId == data.dataId);
            Assert.Equal("Abwesenheitsverlauf_2031_6_3_9_7_5.pdf", gelistet.name);
            Assert.Equal(BerichteFileTyp.PDF, gelistet.FileTyp);
            // The full bytes come back unchanged when fetched by ID.
            Assert.Equal(pdf, Facade.Instance.GetLargeData(gelistet.dataId));
            Assert.True(Facade.Instance.DeleteLargeData(gelistet.dataId));
            // After deletion the listing no longer holds the ID.
            Assert.DoesNotContain(Facade.Instance.GetLargeDataMetaDaten(ich, BericteContextTyp.UmB), d => d.dataId == data.dataId);
        }

        [Fact]
        public void AReportKindWithoutAReportMethodGivesAnEmptyResult()
        {
            StringHashMap parameter = new StringHashMap();
            // Only the kind is given; this kind has no report method.
            parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.MonatsBericht);

            StringHashMap result = Facade.Instance.GenerateBericht(parameter, Texte());

            // The result is a map without either key rather than an exception.
            Assert.False(result.ContainsKey("report"));
            Assert.False(result.ContainsKey("excel"));
        }

        [Fact]
        public void ATemplateReportLoadsItsTemplateFromTheReportFolderOfTheSettings()
        {
            // A unique folder under the temp path that is never created, so the template cannot be
            // found in it.
            string ordner = Path.Combine(Path.GetTempPath(), "Berichte-" + Guid.NewGuid().ToString("N"));
            // The old setting is read first and restored in finally; a null value is written back
            // as an empty string.
            string vorher = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(), false);
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(), ordner);
            try
            {
                StringHashMap parameter = new StringHashMap();
                parameter.Add(BerichtParameter.BerichtTyp, BerichtTyp.BerichtUrlaub);

                // The exception's FileName shows that the path was built from the setting: the
                // folder joined with reportAntragsformular.mrt.
                FileNotFoundException fehlt = Assert.Throws<FileNotFoundException>(() => Facade.Instance.GenerateBericht(parameter, Texte()));
                Assert.Equal(Path.Combine(ordner, "reportAntragsformular.mrt"), fehlt.FileName);
            }
            finally
            {
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(), vorher ?? "");
            }
        }
    }
}
