/*
 * Builds the monthly department report entirely in code, as a StiReport on one landscape A4 page.
 * The page has a title band with the creator and print date, a page header with the report title
 * and organisation name, a footer with the programme title, and one StiTable. The table's first
 * row holds the 18 column headings and each further row holds one list item. All cells are filled
 * through one running index z over table.Components, headings first, so cell k falls in column k %
 * 18. Zelle places and styles each cell, KopfText styles the two header texts, and Dauer turns
 * every time span into text.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Components.Table;

namespace QuavaTor.Businnes.Service
{
    public partial class MonatsberichtService
    {
        /// <summary>
        /// Accent colour of the header texts and their bottom line, of the creator and print-date
        /// lines, and of the heading row of the table.
        /// </summary>
        private static readonly Color berichtBlau = Color.FromArgb(70, 130, 180);
        /// <summary>
        /// Background of the department sum rows and of the grand total row.
        /// </summary>
        private static readonly Color berichtGrau = Color.FromArgb(230, 230, 230);

        /// <summary>
        /// The monthly report of departments: one table row per employee, department sum and grand
        /// total of the list (BerichtService.ZEAbteilingMonats fills it), with the month's target,
        /// actual and balance, the overtime account and the remaining leave. The heading carries
        /// the name of the organisational unit organisationId. The creator is the report owner when
        /// the sync service makes the report, else the logged-in user. The report is returned
        /// under "report".
        /// </summary>
        public static StringHashMap GenerateMonatsberichtAbteilungen(ObservableCollection<AbteilungListItemObject> abteilungList, DateTime monat, Mitarbeiter owner, bool isSyncService, int organisationId)
        {
            // These 18 headings, the widths in breite and the values built for each row below are
            // all read by the same column index, so their order must match.
            string[] kopf =
            {
                SuiteI18N.Res("DialogBerichteAbteilung"), SuiteI18N.Res("DialogBerichteMitarbeitername"),
                SuiteI18N.Res("TxtDebit"), SuiteI18N.Res("TxtIs"), SuiteI18N.Res("TxtBalance"),
                SuiteI18N.Res("UbertragVormonatLbl"), SuiteI18N.Res("TxtTotalAccount"),
                SuiteI18N.Res("TxtUeberstundenAusbezahlt"), SuiteI18N.Res("TxtUeberstundenGenommen"),
                SuiteI18N.Res("TxtUeberstundenGutschrift"), SuiteI18N.Res("TxtUeberstundenReduzierung"),
                SuiteI18N.Res("TxtZuschlaege"), SuiteI18N.Res("TxtZuschlaegeSteuerfrei"),
                SuiteI18N.Res("TxtUeberstundenVerfallen"), SuiteI18N.Res("TxtUeberstundenGekappt"),
                SuiteI18N.Res("TxtStandardkonto"), SuiteI18N.Res("DialogBerichteResturlaub"),
                SuiteI18N.Res("TxtAbgeschlossenAm")
            };
            // Department and employee get the room the 16 value columns leave on the page.
            double[] breite = { 3.1, 3.5, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3, 1.7 };

            var bericht = new Bericht();
            StiPage page = bericht.Report.Pages[0];
            page.PaperSize = PaperKind.A4;
            page.Orientation = StiPageOrientation.Landscape;

            var pageHeader = new StiPageHeaderBand { Height = 0.8, Name = "PageHeaderBand" };
            var titleBand = new StiReportTitleBand { Height = 0.5, Name = "TitleBand" };
            var pageFooter = new StiPageFooterBand { Height = 0.75, Name = "PageFooterBand" };
            page.Components.Add(titleBand);
            page.Components.Add(pageHeader);
            page.Components.Add(pageFooter);

            // Title and organisation name each take half of the page width, left and right; the
            // month is written as its full name and four-digit year in the current culture.
            var titel = KopfText(0, page.Width / 2, SuiteI18N.Res("ZEMonatsberichtAbteilungen") + " " + monat.ToString("MMMM yyyy"));
            pageHeader.Components.Add(titel);
            var firma = KopfText(page.Width / 2, page.Width / 2, AbteilungService.GetOrganisationName(organisationId));
            firma.HorAlignment = StiTextHorAlignment.Right;
            pageHeader.Components.Add(firma);

            // owner is dereferenced only when isSyncService is true; otherwise the name comes from
            // the logged-in employee and owner is not read.
            string ersteller = isSyncService ? owner.FullName : MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            var erstellerText = new StiText(new RectangleD(0, 0, page.Width / 2, 0.4));
            erstellerText.Text.Value = SuiteI18N.Res("LblBerichtErstellerDP") + " " + ersteller;
            erstellerText.TextBrush = new StiSolidBrush(berichtBlau);
            titleBand.Components.Add(erstellerText);
            var druckdatum = new StiText(new RectangleD(page.Width / 2, 0, page.Width / 2, 0.4));
            // The print date is the moment the report is built, the short date followed by the
            // long time.
            druckdatum.Text.Value = SuiteI18N.Res("DialogBerichteDruckdatum") + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            druckdatum.TextBrush = new StiSolidBrush(berichtBlau);
            druckdatum.HorAlignment = StiTextHorAlignment.Right;
            titleBand.Components.Add(druckdatum);

            var programm = new StiText(new RectangleD(0, 0.3, page.Width, 0.3));
            programm.Text.Value = SuiteI18N.Res("Programtitle");
            programm.HorAlignment = StiTextHorAlignment.Center;
            programm.TextBrush = new StiSolidBrush(Color.LightSteelBlue);
            pageFooter.Components.Add(programm);
            var linie = new StiHorizontalLinePrimitive { Name = "HorizontalFooterLine", Color = Color.Gray, Left = 0, Width = page.Width, Size = 1 };
            pageFooter.Components.Add(linie);

            var table = new StiTable();
            table.Name = "DataTable";
            table.ColumnCount = kopf.Length;
            // One heading row plus one row per list item, sum rows included; an empty list leaves
            // only the heading row.
            table.RowCount = abteilungList.Count + 1;
            table.HeaderRowsCount = 1;
            table.Width = page.Width;
            page.Components.Add(table);
            // The cells are created only after the row and column counts are set, and Zelle then
            // reads them by position from table.Components.
            table.CreateCell();

            // z runs on across heading and data rows: after the 18 headings it is 18, so the first
            // list item's department cell is component 18.
            int z = 0;
            for (int spalte = 0; spalte < kopf.Length; spalte++)
            {
                StiTableCell zelle = Zelle(table, z++, breite, spalte, kopf[spalte]);
                zelle.Brush = new StiSolidBrush(berichtBlau);
                zelle.TextBrush = new StiSolidBrush(Color.White);
                zelle.HorAlignment = StiTextHorAlignment.Center;
                // Heading cells are 0.8 high, overriding the 0.5 that Zelle sets for every cell.
                zelle.Height = 0.8;
            }

            foreach (AbteilungListItemObject zeile in abteilungList)
            {
                // The time format is chosen per row, so rows of one report can show their
                // durations in different formats.
                bool industrie = zeile.InIndustriestunden;
                string[] werte =
                {
                    zeile.AbteilungName, zeile.MitarbeiterName,
                    Dauer(zeile.MonatSollTS, industrie), Dauer(zeile.MonatIstTS, industrie), Dauer(zeile.MonatSaldoTS, industrie),
                    Dauer(zeile.MonatUebertragTS, industrie), Dauer(zeile.MonatGesamtTS, industrie),
                    Dauer(zeile.AusbezahltTS, industrie), Dauer(zeile.GenommenTS, industrie),
                    Dauer(zeile.GutSchriftTS, industrie), Dauer(zeile.ReduzierungTS, industrie),
                    Dauer(zeile.ZuschlageTS, industrie), Dauer(zeile.ZuschlageTSTaxFree, industrie),
                    Dauer(zeile.UeberstundenVerfallenTS, industrie), Dauer(zeile.UeberstundenGekapptUmTS, industrie),
                    Dauer(zeile.UeberstundenStandardTS, industrie), zeile.Resturlaub,
                    zeile.AbgeschlossenDatum.HasValue ? zeile.AbgeschlossenDatum.Value.ToShortDateString() : ""
                };
                // werte has as many entries as kopf, which keeps z in step with the column spalte.
                for (int spalte = 0; spalte < werte.Length; spalte++)
                {
                    StiTableCell zelle = Zelle(table, z++, breite, spalte, werte[spalte]);
                    // Every column after department and employee name holds a duration, the
                    // remaining leave or a date, and is right-aligned.
                    if (spalte > 1)
                        zelle.HorAlignment = StiTextHorAlignment.Right;
                    // Sum rows stand out: departments in grey, the grand total in bold on grey.
                    if (zeile.IsAbteilungSumme || zeile.IsGesamtSumme)
                        zelle.Brush = new StiSolidBrush(berichtGrau);
                    // Bold replaces the regular Arial 7 font that Zelle set; a row flagged as both
                    // kinds of sum gets grey and bold.
                    if (zeile.IsGesamtSumme)
                        zelle.Font = new Font("Arial", 7, FontStyle.Bold);
                }
            }

            var result = new StringHashMap();
            result.Add("report", bericht.Report);
            return result;
        }

        private static StiText KopfText(double left, double width, string text)
        {
            // Header texts are 0.8 high, the same as the page header band, and have a blue line
            // along their bottom edge.
            var kopfText = new StiText(new RectangleD(left, 0, width, 0.8));
            kopfText.Text.Value = text;
            kopfText.TextBrush = new StiSolidBrush(berichtBlau);
            kopfText.Font = new Font("Arial", 12);
            kopfText.Border = new StiBorder(StiBorderSides.Bottom, berichtBlau, 1, StiPenStyle.Solid);
            kopfText.VertAlignment = StiVertAlignment.Center;
            return kopfText;
        }

        /// <summary>Cell index of the table with the column's left edge and width and the text.</summary>
        private static StiTableCell Zelle(StiTable table, int index, double[] breite, int spalte, string text)
        {
            var zelle = (StiTableCell)table.Components[index];
            // The left edge is the sum of all earlier widths: for column 2 (target) it is 3.1 +
            // 3.5 = 6.6 cm, and the last column starts at 26.1 and ends at 27.8 cm.
            double left = 0;
            for (int i = 0; i < spalte; i++)
                left += breite[i];
            zelle.Left = left;
            zelle.Width = breite[spalte];
            zelle.Height = 0.5;
            zelle.WordWrap = true;
            zelle.Font = new Font("Arial", 7);
            zelle.VertAlignment = StiVertAlignment.Center;
            zelle.Border = new StiBorder(StiBorderSides.All, Color.FromArgb(180, 180, 180), 1, StiPenStyle.Solid);
            // A null value, such as a missing remaining leave, becomes an empty cell.
            zelle.Text.Value = text ?? "";
            return zelle;
        }

        private static string Dauer(TimeSpan dauer, bool industrieZeit)
        {
            // The duration is rounded to whole minutes before it is formatted, in the format that
            // industrieZeit selects.
            return TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.RoundMinutes(dauer), industrieZeit);
        }
    }
}
