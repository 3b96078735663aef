/*
 * Builds a landscape A4 Stimulsoft report of attendance and absence data for a date range and
 * returns it in a StringHashMap under the key "report". GetBerichtMonatlichAnwesenheitAbwesenheit
 * fetches the rows and lays out a page header, a title band with period, creator and print time,
 * and a footer. It then fills a table whose first column labels each row and whose other columns
 * follow the names of the first data row. FormatValue and IsNummer decide each detail cell's text
 * and alignment. GetAbsenceCountByUser separately totals approved absence of one type from
 * calendar entries and overtime entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

using QuavaTor.Common;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.Core.Zeiterfassung.Berichte;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using ClosedXML;
using ClosedXML.Excel;
using Stimulsoft.Report;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Components.Table;

namespace QuavaTor.Businnes.Service {
    public partial class BerichtService {

        /// <summary>
        /// Builds the whole report in one pass. bOpt supplies the period shown in the title band
        /// and is passed to GetAnwesenheitAbwesenheitData for the rows. I18N supplies every fixed
        /// label through MonatsberichtConst keys, each cast to string. The table content is written
        /// straight into cells rather than bound to data, so the returned report already holds all
        /// values.
        /// </summary>
        private static StringHashMap GetBerichtMonatlichAnwesenheitAbwesenheit(
                                    BerichtOptionenMonatlichAnwesenheitAbwesenheit bOpt,
                                    StringHashMap I18N,
                                    string lang) {


            // Header cells get zellenHoehe and every data cell gets detailZeilenHoehe; both are
            // assigned cell by cell in the loop below.
            double zellenHoehe = 1.2;
            double detailZeilenHoehe = 0.5;

            List<BerichtAnwesenheitAbwesenheitData> data = BerichtService.GetAnwesenheitAbwesenheitData(bOpt);
            // Stays 0 when there are no rows. The table then gets no columns, the fill loop does
            // not run, and only the header, title and footer bands carry content.
            int spaltenZahl = 0;

            if (data.Count > 0) {
                // Column count comes from the first row's Names, like the header loop, so all
                // rows are expected to carry the same number of names.
                spaltenZahl = data[0].Names.Length + 1;
            }

            // The Bericht only carries the new StiReport. Page and result are both reached through
            // empBericht1.Report, which is the same object as report.
            var empBericht1 = new Evrolor.Zeiterfassung.Data.Bericht();
            var report = new StiReport();
            empBericht1.Report = report;

            // A new StiReport provides one default page; all bands and the table are placed on it.
            var page1 = empBericht1.Report.Pages[0];

            page1.PaperSize = PaperKind.A4;
            page1.Orientation = StiPageOrientation.Landscape;

            // Page header and title band share the height headerZellenHoehe with the text
            // components placed in them.
            var pageHeader = new StiPageHeaderBand();
            pageHeader.Height = headerZellenHoehe;
            pageHeader.Name = "PageHeaderBand";

            var title = new StiReportTitleBand();
            title.Height = headerZellenHoehe;
            title.Name = "TitleBand";

            var pageFooter = new StiPageFooterBand();
            pageFooter.Height = 0.75;
            pageFooter.Name = "PageFooterBand";

            #region
            page1.Components.Add(title);
            page1.Components.Add(pageHeader);
            page1.Components.Add(pageFooter);
            #endregion

            StiText companyTitle = new StiText();
            companyTitle.Height = headerZellenHoehe;
            companyTitle.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.TITLE);
            companyTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            companyTitle.Font = new Font("Arial", 12);
            companyTitle.Border.Style = StiPenStyle.Solid;
            companyTitle.Border.Side = StiBorderSides.Bottom;
            companyTitle.Border.Color = Color.FromArgb(70, 130, 180);
            // The company title spans 0 to 9.3 and the organisation name 9.3 to 27.69. Together
            // they cover the 27.7 width also used by the footer line.
            companyTitle.Width = 9.3;
            companyTitle.VertAlignment = StiVertAlignment.Center;
            pageHeader.Components.Add(companyTitle);

            StiText beginTitle = new StiText();
            beginTitle.Left = 9.3;
            beginTitle.Height = headerZellenHoehe;
            // Organisation name for id 0 from AbteilungService, right aligned against the page
            // edge.
            beginTitle.Text = AbteilungService.GetOrganisationName(0);
            beginTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            beginTitle.Font = new Font("Arial", 12);
            beginTitle.Border.Style = StiPenStyle.Solid;
            beginTitle.Border.Side = StiBorderSides.Bottom;
            beginTitle.Border.Color = Color.FromArgb(70, 130, 180);
            beginTitle.Width = 18.39;
            beginTitle.HorAlignment = StiTextHorAlignment.Right;
            beginTitle.VertAlignment = StiVertAlignment.Center;
            pageHeader.Components.Add(beginTitle);

            StiText pageNumber = new StiText();
            pageNumber.Left = 00.09;
            pageNumber.Height = 0.29;
            pageNumber.Width = 27.5;
            pageNumber.Top = 0.45;
            pageNumber.HorAlignment = StiTextHorAlignment.Center;
            pageNumber.VertAlignment = StiVertAlignment.Bottom;
            pageNumber.TextBrush = new StiSolidBrush(Color.LightSteelBlue);
            // Assigned as returned by I18N, so whatever the SEITENZAHL entry holds is what the
            // report engine renders in the footer.
            pageNumber.Text.Value = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.SEITENZAHL);

            StiText currentUserText = new StiText();
            currentUserText.Left = 21.08;
            currentUserText.Height = 0.53;
            currentUserText.Width = 6.57;
            currentUserText.Top = 0.08;
            currentUserText.HorAlignment = StiTextHorAlignment.Right;
            currentUserText.VertAlignment = StiVertAlignment.Top;
            currentUserText.TextBrush = new StiSolidBrush(Color.Black);
            currentUserText.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.SYSTEM);

            var textLine = new StiHorizontalLinePrimitive();
            textLine.Name = "HorizontalFooterLine";
            textLine.Color = Color.Gray;
            textLine.Left = 0;
            textLine.Width = 27.7;
            textLine.Size = 1;

            pageFooter.Components.Add(pageNumber);
            pageFooter.Components.Add(currentUserText);
            pageFooter.Components.Add(textLine);

            // Labels and values in the title band pair up on one line, each value starting where
            // its label ends. For example, VonTitle covers 0 to 0.8 and VonValue 0.8 to 3.2, while
            // BisTitle starts at 3.6 and BisValue at 4.4.
            StiText vonTitle = new StiText();
            vonTitle.Name = "VonTitle";
            vonTitle.Left = 0;
            vonTitle.Height = 0.34;
            vonTitle.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.VON);
            vonTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            vonTitle.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            vonTitle.Width = 0.8;
            vonTitle.VertAlignment = StiVertAlignment.Top;

            StiText bisTitle = new StiText();
            bisTitle.Name = "BisTitle";
            bisTitle.Left = 3.6;
            bisTitle.Height = 0.34;
            bisTitle.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.BIS);
            bisTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            bisTitle.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            bisTitle.Width = 0.8;
            bisTitle.VertAlignment = StiVertAlignment.Top;

            StiText erstellerTitle = new StiText();
            erstellerTitle.Name = "ErstellerTitle";
            erstellerTitle.Left = 15.8;
            erstellerTitle.Height = 0.34;
            erstellerTitle.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.ERSTELLER);
            erstellerTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            erstellerTitle.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            erstellerTitle.Width = 1.8;
            erstellerTitle.VertAlignment = StiVertAlignment.Top;

            StiText druckdatumTitle = new StiText();
            druckdatumTitle.Name = "DruckdatumTitle";
            druckdatumTitle.Left = 22.8;
            druckdatumTitle.Height = 0.34;
            druckdatumTitle.Text = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.DRUCKDATUM);
            druckdatumTitle.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            druckdatumTitle.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            druckdatumTitle.Width = 1.8;
            druckdatumTitle.VertAlignment = StiVertAlignment.Top;

            title.Components.Add(vonTitle);
            title.Components.Add(bisTitle);
            title.Components.Add(erstellerTitle);
            title.Components.Add(druckdatumTitle);

            StiText vonValue = new StiText();
            vonValue.Name = "VonValue";
            vonValue.Left = 0.8;
            vonValue.Height = 0.34;
            // Period dates use the current culture's short date format.
            vonValue.Text.Value = bOpt.Von.ToShortDateString();
            vonValue.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            vonValue.Font = new Font("Arial", 8.25F);
            vonValue.Width = 2.4;
            vonValue.VertAlignment = StiVertAlignment.Top;

            StiText bisValue = new StiText();
            bisValue.Name = "BisValue";
            bisValue.Left = 4.4;
            bisValue.Height = 0.34;
            bisValue.Text.Value = bOpt.Bis.ToShortDateString();
            bisValue.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            bisValue.Font = new Font("Arial", 8.25F);
            bisValue.Width = 2.4;
            bisValue.VertAlignment = StiVertAlignment.Top;

            StiText erstellerValue = new StiText();
            erstellerValue.Name = "ErstellerValue";
            erstellerValue.Left = 17.6;
            erstellerValue.Height = 0.34;
            // Creator is the full name of the employee that MitarbeiterService reports as
            // currently logged in.
            erstellerValue.Text.Value = MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            erstellerValue.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            erstellerValue.Font = new Font("Arial", 8.25F);
            erstellerValue.Width = 5.2;
            erstellerValue.VertAlignment = StiVertAlignment.Top;

            StiText druckdatumValue = new StiText();
            druckdatumValue.Name = "DruckdatumValue";
            druckdatumValue.Left = 24.8;
            druckdatumValue.Height = 0.34;
            // Print time is the current culture's short date followed by its long time.
            druckdatumValue.Text.Value = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            druckdatumValue.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
            druckdatumValue.Font = new Font("Arial", 8.25F);
            druckdatumValue.Width = 2.8;
            druckdatumValue.VertAlignment = StiVertAlignment.Top;

            title.Components.Add(vonValue);
            title.Components.Add(bisValue);
            title.Components.Add(erstellerValue);
            title.Components.Add(druckdatumValue);

            // One header row plus one row per data entry, and one label column plus one column per
            // name. Example: 3 names and 5 entries give 4 columns, 6 rows and 24 cells.
            StiTable dataTable = new StiTable();
            dataTable.Name = "DataTable";
            dataTable.ColumnCount = spaltenZahl;
            dataTable.RowCount = data.Count + 1;
            dataTable.HeaderRowsCount = 1;
            dataTable.FooterRowsCount = 0;
            dataTable.Width = page1.Width;

            page1.Components.Add(dataTable);

            // Cells are created from the ColumnCount and RowCount set just before, so those must
            // be set first. The loop below casts Components entries to StiTableCell by index.
            dataTable.CreateCell();

            // z is the running index into dataTable.Components, read row by row. Cells 0 to
            // spaltenZahl-1 form the header, and each data entry must advance z by exactly
            // spaltenZahl. In the example above, the first data row uses cells 4 to 7.
            int z = 0;
            bool headerDone = false;
            foreach (BerichtAnwesenheitAbwesenheitData d in data) {


                // The header is written on the first pass from data[0].Names. Because it sits
                // inside the loop, an empty list writes no header cells.
                if (!headerDone) {

                    StiTableCell headerMonat = (StiTableCell)dataTable.Components[z];
                    headerMonat.Brush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
                    headerMonat.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(180, 180, 180), 1, StiPenStyle.Solid);
                    headerMonat.TextBrush = new StiSolidBrush(Color.White);
                    headerMonat.WordWrap = true;
                    headerMonat.Text.Value = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.MONAT);
                    headerMonat.HorAlignment = StiTextHorAlignment.Center;
                    headerMonat.VertAlignment = StiVertAlignment.Center;
                    headerMonat.Height = zellenHoehe;
                    z++;

                    for (int v = 0; v < data[0].Names.Length; v++) {
                        StiTableCell headerEmp = (StiTableCell)dataTable.Components[z];
                        headerEmp.Brush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
                        headerEmp.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(180, 180, 180), 1, StiPenStyle.Solid);
                        headerEmp.TextBrush = new StiSolidBrush(Color.White);
                        headerEmp.WordWrap = true;
                        headerEmp.Text.Value = data[0].Names[v];
                        headerEmp.HorAlignment = StiTextHorAlignment.Center;
                        headerEmp.VertAlignment = StiVertAlignment.Center;
                        headerEmp.Height = zellenHoehe;
                        z++;
                    }
                    headerDone = true;
                }

                // Styles the row's first cell by row kind. A row with none of the three flags
                // leaves that cell unstyled, but z still advances at the step after the chain.
                if (d.IsMonat) {

                    StiTableCell monatviewColumn = (StiTableCell)dataTable.Components[z];
                    // Full month name followed by the four-digit year, in the current culture.
                    string monthString = d.Monat.ToString("MMMM yyyy");
                    monatviewColumn.Text.Value = monthString;
                    monatviewColumn.Brush = new StiSolidBrush(Color.FromArgb(230, 230, 230));
                    monatviewColumn.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                    monatviewColumn.VertAlignment = StiVertAlignment.Center;
                    monatviewColumn.HorAlignment = StiTextHorAlignment.Center;
                    monatviewColumn.Height = detailZeilenHoehe;

                } else if (d.IsMitarbeiter) {

                    StiTableCell empNameColumn = (StiTableCell)dataTable.Components[z];
                    empNameColumn.Text.Value = d.Mitarbeiter;
                    empNameColumn.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                    empNameColumn.VertAlignment = StiVertAlignment.Center;
                    empNameColumn.HorAlignment = StiTextHorAlignment.Left;
                    empNameColumn.Height = detailZeilenHoehe;

                }
                else if (d.IsMonatSumme) {

                    StiTableCell monatSummeMonatColumn = (StiTableCell)dataTable.Components[z];
                    monatSummeMonatColumn.Brush = new StiSolidBrush(Color.FromArgb(230, 230, 230));
                    monatSummeMonatColumn.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                    monatSummeMonatColumn.TextBrush = new StiSolidBrush(Color.Black);
                    monatSummeMonatColumn.VertAlignment = StiVertAlignment.Center;
                    monatSummeMonatColumn.HorAlignment = StiTextHorAlignment.Right;
                    monatSummeMonatColumn.Text.Value = (string)I18N.Value(Evrolor.Zeiterfassung.Data.MonatsberichtConst.GESAMT);
                    monatSummeMonatColumn.Height = detailZeilenHoehe;

                }

                z++;


                // Fills the remaining spaltenZahl-1 cells of the row. Month rows are handled in
                // one go: the inner loop shades every name column and then breaks. The break also
                // skips the z++ at the end of this loop, so the row still advances by exactly
                // Names.Length cells.
                for (int i = 0; i < data[0].Names.Length; i++) {


                    if (d.IsMonat) {

                        for (int q = 0; q < data[0].Names.Length; q++) {

                            StiTableCell monatColumn = (StiTableCell)dataTable.Components[z];
                            monatColumn.Brush = new StiSolidBrush(Color.FromArgb(230, 230, 230));
                            monatColumn.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                            monatColumn.HorAlignment = StiTextHorAlignment.Center;
                            monatColumn.Height = detailZeilenHoehe;
                            z++;
                        }

                        break;

                    } else if (d.IsMitarbeiter) {

                        StiTableCell detailColumn = (StiTableCell)dataTable.Components[z];
                        // FormatValue turns null into empty text. A value whose text is exactly
                        // "0" is also shown empty, so zero entries leave blank cells.
                        string Value = FormatValue(d.Values[i]);
                        if (Value != "0") {
                            detailColumn.Text.Value = Value;
                        } else {
                            detailColumn.Text.Value = "";
                        }
                        detailColumn.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                        detailColumn.VertAlignment = StiVertAlignment.Center;
                        // Types[i] is checked for null before IsNummer, which would otherwise
                        // throw on Equals. Decimal columns are centred and all others are left
                        // aligned.
                        if (d.Types[i] != null && IsNummer(d.Types[i])) {
                            detailColumn.HorAlignment = StiTextHorAlignment.Center;
                        } else {
                            detailColumn.HorAlignment = StiTextHorAlignment.Left;
                        }

                        detailColumn.Height = detailZeilenHoehe;

                    } else if (d.IsMonatSumme) {

                        StiTableCell columnSumme = (StiTableCell)dataTable.Components[z];
                        columnSumme.Brush = new StiSolidBrush(Color.FromArgb(230, 230, 230));
                        columnSumme.Border = new StiBorder(StiBorderSides.Left | StiBorderSides.Right | StiBorderSides.Bottom | StiBorderSides.Top, Color.FromArgb(70, 130, 180), 1, StiPenStyle.Solid);
                        columnSumme.TextBrush = new StiSolidBrush(Color.Black);
                        columnSumme.VertAlignment = StiVertAlignment.Center;
                        columnSumme.HorAlignment = StiTextHorAlignment.Center;
                        // In sum rows only decimal columns get text, and a value printing as "0"
                        // is left blank. Other columns stay shaded but empty.
                        if (d.Types[i] != null && IsNummer(d.Types[i])) {
                            if (d.Values[i].ToString() != "0") {
                                columnSumme.Text.Value = d.Values[i].ToString();
                            } else {
                                columnSumme.Text.Value = "";
                            }
                        }
                        columnSumme.Height = detailZeilenHoehe;
                    }

                    // Advances one cell per name column for staff, sum and unflagged rows.
                    z++;
                }

            }

            // Callers read the finished report from the map by the key "report".
            StringHashMap ergebnis = new StringHashMap();
            ergebnis.Add("report", empBericht1.Report);

            return ergebnis;

        }
        /// <summary>
        /// Exact, case-sensitive comparison with the type name "System.Decimal". Any other name,
        /// including "decimal" or "System.Int32", gives false. Type must not be null, which callers
        /// check first.
        /// </summary>
        private static bool IsNummer(string Type) {

            bool isNummer = false;

            if (Type.Equals("System.Decimal")) {
                isNummer = true;
            }

            return isNummer;
        }

        /// <summary>
        /// Returns "" for null and the object's own ToString text otherwise, so numbers follow the
        /// current culture's formatting.
        /// </summary>
        private static string FormatValue(object value) {

            string val = "";

            if (value != null) {
                val = value.ToString();
            }

            return val;
        }

        /// <summary>
        /// Sums one absence type for a user from two sources. Regular entries contribute
        /// TotalLengthInWorkDays, while overtime entries contribute their minutes converted to
        /// hours. Entries of other types, or with other statuses, add nothing, so an empty input
        /// yields 0.
        /// </summary>
        private static decimal GetAbsenceCountByUser(CalendarEntryList entries, List<CalendarEntry> overTimeEntries, int absenceID) {
            decimal result = 0;
            foreach (CalendarEntry entry in entries) {
                // CANCELAPPLICATION entries are counted the same as APPROVAL entries here.
                if (entry.ActualStatus == "APPROVAL" || entry.ActualStatus == "CANCELAPPLICATION") {
                    // Types whose CalClass contains "OVERTIME" are skipped in this loop. Only the
                    // overtime list can add them, as hours.
                    if (!entry.Type.CalClass.Contains("OVERTIME") && entry.Type.ID == absenceID) {
                        result += entry.TotalLengthInWorkDays;
                    }
                }
            }

            foreach (CalendarEntry entry in overTimeEntries) {
                // Overtime entries count only with status APPROVAL; CANCELAPPLICATION is not
                // accepted in this loop.
                if (entry.ActualStatus == "APPROVAL" && entry.Type.ID == absenceID) {
                    // Minutes become hours regardless of sign, so both 90 and -90 minutes add 1.5.
                    // This loop adds hours, while the first loop adds work days.
                    result += ((decimal)Math.Abs(entry.OverTimeMinutes)) / 60;
                }
            }

            return result;
        }
    }
}
