/*
 * Builds an employee's payment overview as a Stimulsoft report and exports it as a PDF. The rows
 * come from GetPaymentsAndLeisureBalancing. A title band and a data band are filled with text
 * cells placed at absolute positions. Zelle gives every cell the shared row height Zeilenhoehe,
 * and Breite derives each column's width from the column start positions. The report is then
 * compiled, rendered and exported to a temporary file, and the caller receives both the report
 * object and the file path.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.Utils;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;

namespace Evrolor.Zeiterfassung.Logic
{
    public partial class SingletonBusinessFacade
    {
        /// <summary>
        /// Height of every cell and the step between rows; the title and data band heights are
        /// multiples of it.
        /// </summary>
        private const double Zeilenhoehe = 0.5;

        /// <summary>
        /// The payment overview of the employee as a report: one row per payout or time off in
        /// lieu (as GetPaymentsAndLeisureBalancing selects them) with date, kind, hours and
        /// comment, and the sum; with isUeU the working-time balance as it stands today as well.
        /// The report is written as PDF into a temporary file. The map holds the report under
        /// "report" and the file under "tempPath".
        /// </summary>
        public StringHashMap GetZahlungsuebersichtBerichtPdfPfad(Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden, bool isUeU)
        {
            ObservableCollection<CalendarEntry> eintraege = GetPaymentsAndLeisureBalancing(mitarbeiter, UeEintragArt, von, bis, nurMit0Stunden);
            CultureInfo kultur = CultureInfo.CurrentCulture;

            StiReport report = new StiReport();
            StiPage seite = report.Pages[0];
            StiReportTitleBand titel = new StiReportTitleBand { Name = "Titel", Height = Zeilenhoehe * 3 };
            seite.Components.Add(titel);
            titel.Components.Add(Zelle("Zahlungsübersicht " + mitarbeiter.FullName, 0, 0, seite.Width, 12f));
            // An open bound prints as empty text, so with only von set the line reads as the start
            // date followed by " - ".
            string zeitraum = (von.HasValue ? von.Value.ToString("d", kultur) : "") + " - " + (bis.HasValue ? bis.Value.ToString("d", kultur) : "");
            titel.Components.Add(Zelle(zeitraum, 0, Zeilenhoehe, seite.Width, 9f));
            if (isUeU)
            {
                // The balance is always computed for today, not for the von/bis range shown above
                // it.
                Monatsergebnis heute = MonatsberichtService.Berechne(mitarbeiter, DateTime.Today, false);
                titel.Components.Add(Zelle("Arbeitszeitsaldo: " + heute.Stand.ToString("0.00", kultur) + " h", 0, Zeilenhoehe * 2, seite.Width, 9f));
            }

            // Column starts as fractions of page width: date 0–20%, kind 20–50%, hours 50–65%, and
            // comment from 65% to the right edge.
            double[] spalten = { 0, seite.Width * 0.2, seite.Width * 0.5, seite.Width * 0.65 };
            string[] kopf = { "Datum", "Art", "Stunden", "Kommentar" };
            // Reserves one row for the header, one per entry and one for the sum; for example, 3
            // entries give 0.5 × 5 = 2.5.
            StiDataBand zeilen = new StiDataBand { Name = "Zahlungen", Height = Zeilenhoehe * (eintraege.Count + 2) };
            seite.Components.Add(zeilen);
            for (int s = 0; s < kopf.Length; s++)
            {
                zeilen.Components.Add(Zelle(kopf[s], spalten[s], 0, Breite(spalten, s, seite.Width), 9f));
            }
            double summe = 0;
            for (int i = 0; i < eintraege.Count; i++)
            {
                CalendarEntry e = eintraege[i];
                // 90 minutes show as 1.50; the sum adds the unrounded hours, so it can differ from
                // the total of the rounded row values.
                double stunden = e.OverTimeMinutes / 60.0;
                summe += stunden;
                string[] werte = { e.EntryStart.ToString("d", kultur), e.DisplayText ?? "", stunden.ToString("0.00", kultur), e.Comment ?? "" };
                for (int s = 0; s < werte.Length; s++)
                {
                    zeilen.Components.Add(Zelle(werte[s], spalten[s], Zeilenhoehe * (i + 1), Breite(spalten, s, seite.Width), 9f));
                }
            }
            // The sum row follows the last entry, with the label in the "Art" column and the total
            // in the "Stunden" column.
            zeilen.Components.Add(Zelle("Summe", spalten[1], Zeilenhoehe * (eintraege.Count + 1), Breite(spalten, 1, seite.Width), 9f));
            zeilen.Components.Add(Zelle(summe.ToString("0.00", kultur), spalten[2], Zeilenhoehe * (eintraege.Count + 1), Breite(spalten, 2, seite.Width), 9f));

            report.Compile();
            report.Render();
            // The employee id and a fresh GUID keep repeated exports from overwriting each other;
            // the file is not deleted here and is handed back under "tempPath".
            string datei = Path.Combine(Path.GetTempPath(), "Zahlungsuebersicht_" + mitarbeiter.ID + "_" + Guid.NewGuid().ToString("N") + ".pdf");
            report.ExportDocument(StiExportFormat.Pdf, datei, new Stimulsoft.Report.Export.StiPdfExportSettings());

            StringHashMap result = new StringHashMap();
            result.Add("report", report);
            result.Add("tempPath", datei);
            return result;
        }

        /// <summary>
        /// The width runs to the next column's start, and the last column runs to the page width;
        /// on a page 20 wide, column 2 (10 to 13) is 3 wide and column 3 is 7.
        /// </summary>
        private static double Breite(double[] spalten, int s, double seitenbreite)
        {
            return (s + 1 < spalten.Length ? spalten[s + 1] : seitenbreite) - spalten[s];
        }

        private static StiText Zelle(string text, double links, double oben, double breite, float schrift)
        {
            return new StiText
            {
                Text = text,
                Left = links,
                Top = oben,
                Width = breite,
                Height = Zeilenhoehe,
                Font = new System.Drawing.Font("Arial", schrift)
            };
        }
    }
}
