/*
 * Builds a one-sheet Excel workbook of working hours and premium (Zuschlag) totals for a set of
 * employees over a month range, and saves it to a temporary .xlsx file whose path the caller gets
 * back. ZEZuschlage first asks SingletonBusinessFacade for one MonatsAllWerte per active employee
 * and month. It then folds those into a single dictionary of TimeSpan totals per employee ID.
 * Three tables are then written with ClosedXML below a shared title block: hours, taxed premiums
 * and tax-free premiums. An employee takes part only if the global premium switch, or that
 * employee's own override, says so, and this is decided again in every pass. The row cursor
 * zeileCount carries the current sheet row from one section to the next.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using ClosedXML.Excel;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {

        /// <summary>
        /// Builds the premium report workbook and returns a map whose "excel" key holds the saved
        /// file path. A map without "Mitarbeiter" yields an empty result and no file is written.
        /// The work happens in three passes: a fetch of month values per employee, an accumulation
        /// of those values across the whole range, and then one table of working hours followed by
        /// a taxed premium table and a tax-free premium table.
        /// </summary>
        private static StringHashMap ZEZuschlage(StringHashMap berichtParameter, StringHashMap i18N, string lang)
        {
            /* Excel einstellungen*/
            float excelTitleHeight = 10;
            // Both values are font sizes in points: excelTitleHeight (10) styles the title block
            // and the three header rows, and excelFontSizeBody (9) styles the subtitle cells and
            // every data row.
            float excelFontSizeBody = 9;
            // These are the only three colours the sheet uses. Gray draws every thin border in
            // header and data rows, while the blue fill and the white font mark the header rows of
            // all three tables.
            XLColor backColorGray = XLColor.FromColor(Color.FromArgb(180, 180, 180));
            XLColor backColorBlue = XLColor.FromColor(Color.FromArgb(70, 130, 180));
            XLColor fontColorWhite = XLColor.FromColor(Color.White);
            // erg is the method's only output. It receives exactly one key, "excel", and only
            // after the workbook has been saved at the very end.
            StringHashMap erg = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                // No employees were given, so the result map stays empty and callers must check it
                // for a missing "excel" key.
                return erg;
            }
            // SelectYear and SelectMonth must be stored as boxed ints, or the unboxing cast throws
            // InvalidCastException. A month outside 1 to 12 makes the DateTime constructor throw
            // ArgumentOutOfRangeException, and this happens before any workbook or file exists.
            int selectYear = (int)berichtParameter.Value("SelectYear");
            int selectMonth = (int)berichtParameter.Value("SelectMonth");
            // Only year and month are read, so the range always runs from the first day of the
            // start month to the first day of the end month. This lets the month loops below step
            // with AddMonths(1) and hit endDatum exactly.
            DateTime startDatum = new DateTime(selectYear, selectMonth, 1);
            // The end year and month reuse the same two locals, because the start values are no
            // longer needed once startDatum is built. The same int and 1-to-12 rules apply here.
            selectYear = (int)berichtParameter.Value("SelectYearBis");
            selectMonth = (int)berichtParameter.Value("SelectMonthBis");
            // If the end month lies before the start month, both month loops run zero times and
            // mitarbeiterMonthsCalc stays empty. The row loops below would then throw
            // KeyNotFoundException for every employee with premiums active.
            DateTime endDatum = new DateTime(selectYear, selectMonth, 1);
            // The order of this collection is the row order in all three tables. The cast requires
            // an ObservableCollection<Mitarbeiter>, and any other list type throws
            // InvalidCastException.
            ObservableCollection<Mitarbeiter> mitarbeiterColl = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            // This flag is chosen once for the whole report and switches every numeric column of
            // every table between decimal hours and [h]:mm time values.
            Boolean isIndustriestunden = (Boolean)berichtParameter.Value("IsIndustriestunden");
            // GetTempFileName creates an empty file, and the ".xlsx" suffix makes this a second
            // path. The workbook is saved under the suffixed name, and the empty file created by
            // GetTempFileName is left where it is.
            var excelFilePath = Path.GetTempFileName() + ".xlsx";
            // The workbook lives only in memory until SaveAs at the end of the method.
            var wb = new XLWorkbook();
            // With the 1904 date system, Excel can show negative time values in the "[h]:mm"
            // format, which balances and saldo columns can hold.
            wb.SetUse1904DateSystem();
            // All three tables go on this single sheet, one below the other. No second worksheet
            // is ever created.
            var ws1 = wb.Worksheets.Add("Bericht");
            // Landscape A4 with small side margins leaves room for the 20 columns that the premium
            // tables need.
            ws1.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            ws1.PageSetup.PaperSize = XLPaperSize.A4Paper;
            // The top margin comes from the class member zellenHoehe rather than a literal.
            // Bottom, left and right use fixed values.
            ws1.PageSetup.Margins.Top = zellenHoehe;
            ws1.PageSetup.Margins.Bottom = 0.25;
            ws1.PageSetup.Margins.Left = 0.1;
            ws1.PageSetup.Margins.Right = 0.1;
            ws1.PageSetup.Margins.Footer = 0;
            ws1.PageSetup.Margins.Header = 0;
            ws1.PageSetup.CenterHorizontally = false;
            ws1.PageSetup.CenterVertically = false;
            // Rows 1 to 5 hold the title block: organisation, report title, period, creator and
            // print date. Row 6 is a thin spacer, which is why the row cursor later starts at 7.
            ws1.Row(1).Height = 22;
            ws1.Row(2).Height = 20;
            ws1.Row(3).Height = 20;
            ws1.Row(4).Height = 18;
            ws1.Row(5).Height = 18;
            ws1.Row(6).Height = 6;
            // Twenty widths are set because the premium tables run to column 20. Column 1 (name)
            // and column 3 (department) are the widest, and the first table uses only columns 1 to
            // 8.
            ws1.Column(1).Width = 20;
            ws1.Column(2).Width = 10;
            ws1.Column(3).Width = 18;
            ws1.Column(4).Width = 10;
            ws1.Column(5).Width = 10;
            ws1.Column(6).Width = 10;
            ws1.Column(7).Width = 10;
            ws1.Column(8).Width = 11;
            ws1.Column(9).Width = 9;
            ws1.Column(10).Width = 9;
            ws1.Column(11).Width = 9;
            ws1.Column(12).Width = 9;
            ws1.Column(13).Width = 9;
            ws1.Column(14).Width = 9;
            ws1.Column(15).Width = 9;
            // Columns 16 to 20 are a little wider. They hold payment, moved-to-overtime, period
            // saldo, carry-over and total account in the premium tables.
            ws1.Column(16).Width = 13;
            ws1.Column(17).Width = 11;
            ws1.Column(18).Width = 12;
            ws1.Column(19).Width = 12;
            ws1.Column(20).Width = 12;

            // Only column A of rows 1 to 3 gets the bold title style. The long texts written there
            // overflow into the empty cells to their right.
            var wsTitle = ws1.Range("A1:A3");
            wsTitle.Style.Font.FontSize = excelTitleHeight;
            wsTitle.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            wsTitle.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            wsTitle.Style.Font.Bold = true;
            wsTitle.Style.Font.FontName = "Arial";

            // Row 1 shows the organisation name and row 2 the report title from the caller's i18N
            // map. The string cast requires that map entry to hold a string.
            ws1.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            ws1.Cell(2, 1).Value = (string)i18N.Value("I18N.Bericht");
            // Rows 4 and 5 hold creator and print date. They use the smaller body font and are not
            // bold, unlike rows 1 to 3.
            var wsTitle2 = ws1.Range("A4:A5");
            wsTitle2.Style.Font.FontSize = excelFontSizeBody;
            wsTitle2.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            wsTitle2.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            wsTitle2.Style.Font.FontName = "Arial";
            wsTitle2.DataType = XLDataType.Text;
            // A single-month range shows one month name, while a longer range shows "start - end".
            if (endDatum > startDatum)
            {
                // ToString("MMMM, yyyy") takes month names from the current thread culture, not
                // from the lang parameter, so the period text can be in a different language from
                // the table headers.
                ws1.Cell(3, 1).SetValue(startDatum.ToString("MMMM, yyyy") + " - " + endDatum.ToString("MMMM, yyyy"));

            }
            else
            {
                // This branch also runs when the end month lies before the start month. Such a
                // range therefore shows only the start month in row 3.
                ws1.Cell(3, 1).SetValue(startDatum.ToString("MMMM, yyyy"));

            }
            // The creator is whoever is logged in when the report runs. It is not taken from
            // berichtParameter, so the same parameters give a different row 4 for different users.
            ws1.Cell(4, 1).Value = (string)i18N.Value("I18N.LblBerichtErstellerDP") + " " + MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            // DateTime.Now is read twice, once for the date and once for the time. Both parts use
            // local time and current-culture formatting.
            ws1.Cell(5, 1).Value = (string)i18N.Value("I18N.Druckdatum") + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            // The footer centre carries the program title on every printed page. Formatting with
            // "{0}" passes the resource text through unchanged.
            ws1.PageSetup.Footer.Center.AddText(String.Format("{0}", SuiteI18N.Res("Programtitle")));


            // zeileCount is the single row cursor for the rest of the method. Each section writes
            // at the cursor and then advances it, so tables never overlap.
            int zeileCount = 7;
            // The first table has eight columns: name, personnel number, department, target,
            // actual, balance, carry-over and total account. It is widened to 20 columns for the
            // premium tables further down.
            int maxColunmCount = 8;
            // Row 7 holds the bold title of the working-hours table, and the header row follows
            // directly below it.
            ws1.Cell(zeileCount, 1).Style.Font.Bold = true;

            ws1.Cell(zeileCount, 1).Value = SuiteI18N.Res("TabZeitProfileListArbeitszeit", lang);
            zeileCount++;
            // The header style spans columns 1 to maxColunmCount, here 1 to 8: gray thin borders
            // inside and around, blue fill, white Arial text, top-aligned and wrapping.
            var tableHeaderLine = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
            tableHeaderLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
            tableHeaderLine.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            tableHeaderLine.Style.Border.LeftBorderColor = backColorGray;
            tableHeaderLine.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            tableHeaderLine.Style.Border.RightBorderColor = backColorGray;
            tableHeaderLine.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            tableHeaderLine.Style.Border.InsideBorderColor = backColorGray;
            tableHeaderLine.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            tableHeaderLine.Style.Border.TopBorderColor = backColorGray;
            tableHeaderLine.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            tableHeaderLine.Style.Border.BottomBorderColor = backColorGray;
            tableHeaderLine.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            // Wrapping lets long localized labels break into several lines within their column
            // instead of being cut off by the next cell.
            tableHeaderLine.Style.Alignment.SetWrapText();
            tableHeaderLine.Style.Font.FontSize = excelTitleHeight;
            tableHeaderLine.Style.Fill.BackgroundColor = backColorBlue;
            tableHeaderLine.Style.Font.FontColor = fontColorWhite;
            tableHeaderLine.Style.Font.FontName = "Arial";
            tableHeaderLine.DataType = XLDataType.Text;

            // This range covers the same eight cells as tableHeaderLine and overrides its left
            // alignment with centred text.
            var tableHeaderLine2 = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 8).Address);
            // Only the first table's header is centred across all its columns. The premium headers
            // below centre just their text columns and summary columns.
            tableHeaderLine2.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            tableHeaderLine2.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;


            // Column labels come from SuiteI18N in the requested language lang, while the title
            // rows use the caller's i18N map. The two sources can therefore disagree in language.
            ws1.Cell(zeileCount, 1).Value = SuiteI18N.Res("DialogBerichteMitarbeitername", lang);
            ws1.Cell(zeileCount, 2).Value = SuiteI18N.Res("DialogBerichtePersonalnummer", lang);
            ws1.Cell(zeileCount, 3).Value = SuiteI18N.Res("DialogBerichteAbteilung", lang);
            ws1.Cell(zeileCount, 4).Value = SuiteI18N.Res("TxtDebit", lang);
            ws1.Cell(zeileCount, 5).Value = SuiteI18N.Res("TxtIs", lang);
            ws1.Cell(zeileCount, 6).Value = SuiteI18N.Res("TxtBalance", lang);
            ws1.Cell(zeileCount, 7).Value = SuiteI18N.Res("UbertragVormonatLbl", lang);
            ws1.Cell(zeileCount, 8).Value = SuiteI18N.Res("TxtTotalAccount", lang);
            // The global switch is the default, and a per-employee ZuschlagAktivMA value overrides
            // it when it is set. The same decision is made again in every loop below, and all of
            // them must agree. Otherwise an employee is kept in one pass and skipped in another,
            // and the dictionary lookups throw.
            Boolean isZuschlageActive = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv;


            // Keyed by month and then by employee ID. Only employees with premiums active get an
            // entry, and a duplicate ID in mitarbeiterColl would make Add throw.
            var ergDict = new Dictionary<DateTime, Dictionary<UInt64, MonatsAllWerte>>();
            // Holds the running totals per employee ID across all months, keyed by value names.
            // The names "SonntagFeiertagNact" and "SonntagFeiertagNactTaxFree" are used exactly as
            // spelled wherever they are read or written.
            var mitarbeiterMonthsCalc = new Dictionary<UInt64, Dictionary<string, TimeSpan>>();

            // First pass: fetch the month values once per employee and month, so the accumulation
            // pass reads them from memory.
            for (DateTime i = startDatum; i <= endDatum; i = i.AddMonths(1))
            {
                // Every month gets its own employee map, even when no employee in it is active.
                // This is what ensures the second pass always finds ergDict[i].
                var maColl = new Dictionary<UInt64, MonatsAllWerte>();
                foreach (var ma in mitarbeiterColl)
                {
                    // The flag starts from the global switch, and a set ZuschlagAktivMA replaces
                    // it only while the global switch is on. A global false can't be switched on
                    // per employee, and then every employee is skipped, so all three tables show
                    // only their header rows.
                    var isZuschlageMAActive = isZuschlageActive;
                    if (isZuschlageActive)
                    {
                        var maEinst = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        var zas = maEinst.ZuschlagAktivMA;
                        // A null ZuschlagAktivMA keeps the global value. Only a set value, true or
                        // false, overrides it.
                        if (zas.HasValue)
                            isZuschlageMAActive = zas.Value;
                    }
                    // An inactive employee gets no entry in maColl at all, not an empty one. Later
                    // lookups therefore succeed only when the same decision is reached again.
                    if (isZuschlageMAActive)
                    {
                        // The global flag is passed here, not the per-employee one. At this point
                        // isZuschlageMAActive is always true.
                        MonatsAllWerte maonth = SingletonBusinessFacade.Instance.GetData4Monatsbericht(ma, i, isZuschlageActive);
                        maColl.Add(ma.ID, maonth);
                    }
                }
                // Add can't collide here, because i moves forward by exactly one month per
                // iteration and each month key appears once.
                ergDict.Add(i, maColl);
            }



            // Second pass: walk the same months in the same order and fold each month's values
            // into mitarbeiterMonthsCalc. The order matters because the start month creates each
            // employee's entry, later months add to it, and the end month finalizes it.
            for (DateTime i = startDatum; i <= endDatum; i = i.AddMonths(1))
            {
                // This lookup relies on the first loop having used identical bounds and the same
                // AddMonths(1) step.
                Dictionary<UInt64, MonatsAllWerte> maColl = ergDict[i];
                foreach (var ma in mitarbeiterColl)
                {
                    var isZuschlageMAActive = isZuschlageActive;
                    if (isZuschlageActive)
                    {
                        var maEinst = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        var zas = maEinst.ZuschlagAktivMA;
                        if (zas.HasValue)
                            isZuschlageMAActive = zas.Value;
                    }
                    if (isZuschlageMAActive)
                    {
                        // In this pass, maWerte is the raw MonatsAllWerte of month i. The table
                        // loops later use the same name for the accumulated dictionary.
                        var maWerte = maColl[ma.ID];
                        Dictionary<string, TimeSpan> newMa;
                        // The first month creates the totals. It sets every premium key to zero
                        // and copies the values that count only once for the whole range:
                        // VorMonatTax, VorMonatTaxFree and UeberstundenUebertrag. Later months add
                        // to the sums and replace StandardkontoAktuell.
                        if (i == startDatum)
                        {
                            newMa = new Dictionary<string, TimeSpan>();
                            var sollAz = maWerte.SollArbeitszeit;
                            var istAz = maWerte.Arbeitszeit;
                            // Target and actual hours start with the start month's values, and
                            // each later month adds its own.
                            newMa.Add("SollArbeitszeit", maWerte.SollArbeitszeit);
                            newMa.Add("Arbeitszeit", maWerte.Arbeitszeit);
                            // VorMonatTax is already a TimeSpan and is stored unchanged. The hour
                            // values further down are doubles and go through TimeSpan.FromHours.
                            newMa.Add("VorMonatTax", maWerte.ZuschlagWerte.VorMonatTax);
                            // UeberstundenUebertrag and StandardkontoAktuell arrive as hours in
                            // double form. For example, 7.5 becomes TimeSpan 7:30.
                            newMa.Add("UeberstundenUebertrag", TimeSpan.FromHours(maWerte.UeberstundenUebertrag));
                            newMa.Add("StandardkontoAktuell", TimeSpan.FromHours(maWerte.StandardkontoAktuell));
                            // All 22 premium keys, 11 taxed and 11 tax-free, start at zero. This
                            // lets every switch case below add to a key that already exists, and
                            // lets every table cell find its key even for a combination that never
                            // occurred.
                            newMa.Add("Nacht", TimeSpan.Zero);
                            newMa.Add("Samstag", TimeSpan.Zero);
                            newMa.Add("SamstagNacht", TimeSpan.Zero);
                            newMa.Add("SamstagFeiertag", TimeSpan.Zero);
                            newMa.Add("SamstagFeiertagNacht", TimeSpan.Zero);
                            newMa.Add("Sonntag", TimeSpan.Zero);
                            newMa.Add("SonntagNacht", TimeSpan.Zero);
                            newMa.Add("SonntagFeiertag", TimeSpan.Zero);
                            newMa.Add("SonntagFeiertagNact", TimeSpan.Zero);
                            newMa.Add("Feiertag", TimeSpan.Zero);
                            newMa.Add("FeiertagNacht", TimeSpan.Zero);
                            newMa.Add("NachtTaxFree", TimeSpan.Zero);
                            newMa.Add("SamstagTaxFree", TimeSpan.Zero);
                            newMa.Add("SamstagNachtTaxFree", TimeSpan.Zero);
                            newMa.Add("SamstagFeiertagTaxFree", TimeSpan.Zero);
                            newMa.Add("SamstagFeiertagNachtTaxFree", TimeSpan.Zero);
                            newMa.Add("SonntagTaxFree", TimeSpan.Zero);
                            newMa.Add("SonntagNachtTaxFree", TimeSpan.Zero);
                            newMa.Add("SonntagFeiertagTaxFree", TimeSpan.Zero);
                            newMa.Add("SonntagFeiertagNactTaxFree", TimeSpan.Zero);
                            newMa.Add("FeiertagTaxFree", TimeSpan.Zero);
                            newMa.Add("FeiertagNachtTaxFree", TimeSpan.Zero);
                            // Adds the taxed entries of the Prozent period into the key for their
                            // combination. Entries that are zero or tax-free are skipped here and
                            // handled by the second loop.
                            foreach (var tmp in maWerte.ZuschlagWerte.GetValuesOfMonatOfProzent())
                            {


                                // Only entries whose Period is Prozent reach a combination key.
                                // Entries of every other period are passed over in all four
                                // accumulation loops.
                                if (tmp.Period == ZuschlagPeriod.Prozent)
                                {
                                    if (!tmp.IsTaxFree
                                        && TimeSpan.Zero != tmp.Value)
                                    {
                                        // Each combination adds into exactly one key. For example,
                                        // two taxed Nacht entries of 1:30 and 2:00 leave
                                        // newMa["Nacht"] at 3:30. None, and any combination
                                        // without a case, falls to default and is dropped.
                                        switch (tmp.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                newMa["Nacht"] = newMa["Nacht"] + tmp.Value;

                                                break;
                                            case ZuschlagComb.Samstag:
                                                newMa["Samstag"] = newMa["Samstag"] + tmp.Value;
                                                break;
                                            // The enum member SamsatgNacht feeds the key
                                            // "SamstagNacht". The table loops read the key
                                            // spelling, so the key name is the one that has to
                                            // match everywhere.
                                            case ZuschlagComb.SamsatgNacht:
                                                newMa["SamstagNacht"] = newMa["SamstagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                newMa["SamstagFeiertag"] = newMa["SamstagFeiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                newMa["SamstagFeiertagNacht"] = newMa["SamstagFeiertagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                newMa["Sonntag"] = newMa["Sonntag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                newMa["SonntagNacht"] = newMa["SonntagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                newMa["SonntagFeiertag"] = newMa["SonntagFeiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNact:
                                                newMa["SonntagFeiertagNact"] = newMa["SonntagFeiertagNact"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                newMa["Feiertag"] = newMa["Feiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                newMa["FeiertagNacht"] = newMa["FeiertagNacht"] + tmp.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            // The taxed month saldo comes from GetSumOfMonatOfProzent, not from
                            // adding up the combination columns, so the two can differ.
                            newMa.Add("SaldoMonatTax", maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(i));
                            // ZuschlageZahlungTax and UeberstundenAusZuschlageTax arrive as hour
                            // doubles. For example, 2.25 becomes 2:15.
                            newMa.Add("ZuschlageZahlungTax", TimeSpan.FromHours(maWerte.ZuschlageZahlungTax));
                            newMa.Add("UeberstundenAusZuschlageTax", TimeSpan.FromHours(maWerte.UeberstundenAusZuschlageTax));
                            // Like VorMonatTax, VorMonatTaxFree is copied only in the start month
                            // and is never added to afterwards.
                            newMa.Add("VorMonatTaxFree", maWerte.ZuschlagWerte.VorMonatTaxFree);
                            // Same loop as above, for the tax-free entries only.
                            foreach (var tmp in maWerte.ZuschlagWerte.GetValuesOfMonatOfProzent())
                            {


                                if (tmp.Period == ZuschlagPeriod.Prozent)
                                {
                                    // This condition differs from the taxed loop only in the
                                    // IsTaxFree test. Each nonzero Prozent entry therefore lands
                                    // in exactly one of the two groups of keys.
                                    if (tmp.IsTaxFree
                                        && TimeSpan.Zero != tmp.Value)
                                    {
                                        switch (tmp.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                newMa["NachtTaxFree"] = newMa["NachtTaxFree"] + tmp.Value;

                                                break;
                                            case ZuschlagComb.Samstag:
                                                newMa["SamstagTaxFree"] = newMa["SamstagTaxFree"] + tmp.Value;
                                                break;
                                            // Tax-free keys use the taxed names with a TaxFree
                                            // suffix, and SamsatgNacht again maps to the
                                            // SamstagNacht spelling.
                                            case ZuschlagComb.SamsatgNacht:
                                                newMa["SamstagNachtTaxFree"] = newMa["SamstagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                newMa["SamstagFeiertagTaxFree"] = newMa["SamstagFeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                newMa["SamstagFeiertagNachtTaxFree"] = newMa["SamstagFeiertagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                newMa["SonntagTaxFree"] = newMa["SonntagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                newMa["SonntagNachtTaxFree"] = newMa["SonntagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                newMa["SonntagFeiertagTaxFree"] = newMa["SonntagFeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNact:
                                                newMa["SonntagFeiertagNactTaxFree"] = newMa["SonntagFeiertagNactTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                newMa["FeiertagTaxFree"] = newMa["FeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                newMa["FeiertagNachtTaxFree"] = newMa["FeiertagNachtTaxFree"] + tmp.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            // The extra true argument is the only difference from the taxed
                            // SaldoMonatTax call, and its result is stored as the tax-free month
                            // saldo.
                            newMa.Add("SaldoMonatTaxFree", maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(i, true));
                            // The tax-free payment and moved-to-overtime values are hour doubles,
                            // converted the same way as their taxed counterparts.
                            newMa.Add("ZuschlageZahlungTaxFree", TimeSpan.FromHours(maWerte.ZuschlageZahlungTaxFree));
                            newMa.Add("UeberstundenAusZuschlageTaxFree", TimeSpan.FromHours(maWerte.UeberstundenAusZuschlageTaxFree));

                            // From here on, the employee's totals live only in
                            // mitarbeiterMonthsCalc. The table loops read nothing else from the
                            // monthly data.
                            mitarbeiterMonthsCalc.Add(ma.ID, newMa);
                        }
                        else
                        {
                            // This branch only runs when the start month created the entry. The i
                            // == startDatum check is what guarantees that the key exists.
                            newMa = mitarbeiterMonthsCalc[ma.ID];
                            // Target and actual hours add up month by month. For example, a target
                            // of 168:00 in each of three months gives 504:00.
                            newMa["SollArbeitszeit"] = newMa["SollArbeitszeit"] + maWerte.SollArbeitszeit;
                            newMa["Arbeitszeit"] = newMa["Arbeitszeit"] + maWerte.Arbeitszeit;
                            // Replaced rather than added, so the account balance of the last month
                            // in the range is what gets reported.
                            newMa["StandardkontoAktuell"] = TimeSpan.FromHours(maWerte.StandardkontoAktuell);
                            // This loop repeats the start-month taxed loop exactly, but now adds
                            // into keys that already exist.
                            foreach (var tmp in maWerte.ZuschlagWerte.GetValuesOfMonatOfProzent())
                            {
                                if (tmp.Period == ZuschlagPeriod.Prozent)
                                {
                                    if (!tmp.IsTaxFree
                                        && TimeSpan.Zero != tmp.Value)
                                    {
                                        switch (tmp.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                newMa["Nacht"] = newMa["Nacht"] + tmp.Value;

                                                break;
                                            case ZuschlagComb.Samstag:
                                                newMa["Samstag"] = newMa["Samstag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamsatgNacht:
                                                newMa["SamstagNacht"] = newMa["SamstagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                newMa["SamstagFeiertag"] = newMa["SamstagFeiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                newMa["SamstagFeiertagNacht"] = newMa["SamstagFeiertagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                newMa["Sonntag"] = newMa["Sonntag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                newMa["SonntagNacht"] = newMa["SonntagNacht"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                newMa["SonntagFeiertag"] = newMa["SonntagFeiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNact:
                                                newMa["SonntagFeiertagNact"] = newMa["SonntagFeiertagNact"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                newMa["Feiertag"] = newMa["Feiertag"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                newMa["FeiertagNacht"] = newMa["FeiertagNacht"] + tmp.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }

                            }
                            // Taxed saldo, payments and moved-to-overtime add up over the range.
                            // VorMonatTax, VorMonatTaxFree and UeberstundenUebertrag keep the
                            // values the start month gave them.
                            newMa["SaldoMonatTax"] = newMa["SaldoMonatTax"] + maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(i);
                            newMa["ZuschlageZahlungTax"] = newMa["ZuschlageZahlungTax"] + TimeSpan.FromHours(maWerte.ZuschlageZahlungTax);
                            newMa["UeberstundenAusZuschlageTax"] = newMa["UeberstundenAusZuschlageTax"] + TimeSpan.FromHours(maWerte.UeberstundenAusZuschlageTax);

                            // This is the tax-free counterpart of the loop above, with the same
                            // IsTaxFree split as in the start month.
                            foreach (var tmp in maWerte.ZuschlagWerte.GetValuesOfMonatOfProzent())
                            {


                                if (tmp.Period == ZuschlagPeriod.Prozent)
                                {
                                    if (tmp.IsTaxFree
                                        && TimeSpan.Zero != tmp.Value)
                                    {
                                        switch (tmp.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                newMa["NachtTaxFree"] = newMa["NachtTaxFree"] + tmp.Value;

                                                break;
                                            case ZuschlagComb.Samstag:
                                                newMa["SamstagTaxFree"] = newMa["SamstagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamsatgNacht:
                                                newMa["SamstagNachtTaxFree"] = newMa["SamstagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                newMa["SamstagFeiertagTaxFree"] = newMa["SamstagFeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                newMa["SamstagFeiertagNachtTaxFree"] = newMa["SamstagFeiertagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                newMa["SonntagTaxFree"] = newMa["SonntagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                newMa["SonntagNachtTaxFree"] = newMa["SonntagNachtTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                newMa["SonntagFeiertagTaxFree"] = newMa["SonntagFeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNact:
                                                newMa["SonntagFeiertagNactTaxFree"] = newMa["SonntagFeiertagNactTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                newMa["FeiertagTaxFree"] = newMa["FeiertagTaxFree"] + tmp.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                newMa["FeiertagNachtTaxFree"] = newMa["FeiertagNachtTaxFree"] + tmp.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            // After the last month, the tax-free sums hold totals over the whole
                            // range, just like the taxed ones.
                            newMa["SaldoMonatTaxFree"] = newMa["SaldoMonatTaxFree"] + maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(i, true);
                            newMa["ZuschlageZahlungTaxFree"] = newMa["ZuschlageZahlungTaxFree"] + TimeSpan.FromHours(maWerte.ZuschlageZahlungTaxFree);
                            newMa["UeberstundenAusZuschlageTaxFree"] = newMa["UeberstundenAusZuschlageTaxFree"] + TimeSpan.FromHours(maWerte.UeberstundenAusZuschlageTaxFree);
                        }
                        // The grand totals are built only in the last month, after all month sums
                        // are in. For example, saldo 10:00 minus payment 2:00 minus
                        // moved-to-overtime 1:00 plus carry-over 3:00 gives 10:00. The carry-over
                        // is the start month's VorMonatTax.
                        if (i == endDatum)
                        {
                            // In a one-month range startDatum equals endDatum, so the creation
                            // block and this block run in the same iteration. Add can't collide,
                            // because each employee reaches endDatum only once.
                            var txME = newMa["SaldoMonatTax"] - newMa["ZuschlageZahlungTax"] - newMa["UeberstundenAusZuschlageTax"] + newMa["VorMonatTax"];
                            newMa.Add("ZuschlageTaxGesamtSaldo", txME);
                            // The tax-free total uses the same formula with the TaxFree keys and
                            // the start month's VorMonatTaxFree.
                            var txMEFree = newMa["SaldoMonatTaxFree"] - newMa["ZuschlageZahlungTaxFree"] - newMa["UeberstundenAusZuschlageTaxFree"] + newMa["VorMonatTaxFree"];
                            newMa.Add("ZuschlageTaxFreeGesamtSaldo", txMEFree);
                        }
                    }

                }
            }
                // The first table's data rows start right below its header row.
                zeileCount++;
                // Writing starts here. The same per-employee decision chooses which rows appear,
                // so an employee without premiums active gets no row in any table, not even in
                // this hours table.
                foreach (var ma in mitarbeiterColl)
                {
                    var isZuschlageMAActive = isZuschlageActive;
                    if (isZuschlageActive)
                    {
                        var maEinst = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        var zas = maEinst.ZuschlagAktivMA;
                        if (zas.HasValue)
                            isZuschlageMAActive = zas.Value;
                    }
                    if (isZuschlageMAActive)
                    {
                        // maWerte is now the accumulated dictionary, so every value in this row
                        // covers the whole month range.
                        var maWerte = mitarbeiterMonthsCalc[ma.ID];

                        var sollAz = maWerte["SollArbeitszeit"];
                        var istAz = maWerte["Arbeitszeit"];

                        // Only the cells used in this row are styled. The 8 here refers to the
                        // first table's width.
                        var tableLine = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                        // Every data row in all three tables is 22 high.
                        ws1.Row(zeileCount).Height = 22;
                        // The font size is set again from excelFontSizeBody further down, so data
                        // rows end up at 9 points.
                        tableLine.Style.Font.FontSize = 10;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.LeftBorderColor = backColorGray;
                        tableLine.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.RightBorderColor = backColorGray;
                        tableLine.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.InsideBorderColor = backColorGray;
                        tableLine.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.TopBorderColor = backColorGray;
                        tableLine.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.BottomBorderColor = backColorGray;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Alignment.SetWrapText();
                        tableLine.Style.Font.FontSize = excelFontSizeBody;
                        tableLine.Style.Font.FontName = "Arial";
                        tableLine.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                        var textLayout = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 3).Address);
                        textLayout.DataType = XLDataType.Text;
                        // In Industriestunden mode the hours are written as decimal numbers with
                        // two places, for example 7:30 becomes 7.50. Otherwise TimeSpan values are
                        // written and shown as total hours and minutes.
                        if (isIndustriestunden)
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            // The Number type and the "#,##0.00" format make columns 4 to 8 show
                            // decimal hours with a thousands separator. For example, 1234.5 shows
                            // as 1,234.50.
                            numericLayout.DataType = XLDataType.Number;
                            numericLayout.Style.NumberFormat.Format = "#,##0.00";
                        }
                        else
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            // The square brackets in "[h]:mm" let the hours run past 24, so a
                            // 504-hour target reads 504:00 rather than wrapping around a day.
                            numericLayout.Style.NumberFormat.Format = "[h]:mm";
                        }
                        // The three text columns are left-aligned, which overrides the right
                        // alignment set for the whole row.
                        ws1.Cell(zeileCount, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

                        // Name and personnel number come straight from the employee object.
                        // ma.OrgUnit must not be null, or reading Name throws
                        // NullReferenceException.
                        ws1.Cell(zeileCount, 1).Value = ma.FullName2;
                        ws1.Cell(zeileCount, 2).Value = ma.PersonnelNumber;
                        ws1.Cell(zeileCount, 3).Value = ma.OrgUnit.Name;

                        if (isIndustriestunden)
                        {
                            // TotalHours gives the fractional hour count. For example, 7:45
                            // becomes 7.75, and a negative TimeSpan gives a negative number.
                            ws1.Cell(zeileCount, 4).SetValue(sollAz.TotalHours);
                            ws1.Cell(zeileCount, 5).SetValue(istAz.TotalHours);
                            // The balance is actual minus target across the whole range. For
                            // example, 160:00 actual against 168:00 target gives -8:00.
                            ws1.Cell(zeileCount, 6).SetValue((istAz - sollAz).TotalHours);
                            // Column 7 is the start month's UeberstundenUebertrag, while column 8
                            // is the last month's StandardkontoAktuell. The two therefore come
                            // from opposite ends of the range.
                            ws1.Cell(zeileCount, 7).SetValue(maWerte["UeberstundenUebertrag"].TotalHours);
                            ws1.Cell(zeileCount, 8).SetValue(maWerte["StandardkontoAktuell"].TotalHours);
                        }
                        else
                        {
                            // In this mode the TimeSpan values go in directly, and the [h]:mm
                            // format set above displays them.
                            ws1.Cell(zeileCount, 4).SetValue(sollAz);
                            ws1.Cell(zeileCount, 5).SetValue(istAz);
                            ws1.Cell(zeileCount, 6).SetValue((istAz - sollAz));
                            ws1.Cell(zeileCount, 7).SetValue(maWerte["UeberstundenUebertrag"]);
                            ws1.Cell(zeileCount, 8).SetValue(maWerte["StandardkontoAktuell"]);
                        }
                        // The cursor advances only for employees who got a row, so skipped
                        // employees leave no blank rows.
                        zeileCount++;
                    }
                }

                // One empty row separates the hours table from the taxed premium table.
                zeileCount++;
                ws1.Cell(zeileCount, 1).Style.Font.Bold = true;
                // The taxed table's title joins the caller's report title and the TxtMitSteuern
                // resource, separated by a comma.
                ws1.Cell(zeileCount, 1).Value = (string)i18N.Value("I18N.Bericht") + ", " + SuiteI18N.Res("TxtMitSteuern", lang);
                zeileCount++;
                // Both premium tables span 20 columns: 3 text columns, 11 combinations, then
                // saldo, payment, moved-to-overtime, period saldo, carry-over and total.
                maxColunmCount = 20;
                // From here on the header row spans 20 columns, with the same borders, blue fill
                // and white text as the first table.
                var tableHeaderLine3 = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                tableHeaderLine3.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                tableHeaderLine3.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                tableHeaderLine3.Style.Border.LeftBorderColor = backColorGray;
                tableHeaderLine3.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                tableHeaderLine3.Style.Border.RightBorderColor = backColorGray;
                tableHeaderLine3.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                tableHeaderLine3.Style.Border.InsideBorderColor = backColorGray;
                tableHeaderLine3.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                tableHeaderLine3.Style.Border.TopBorderColor = backColorGray;
                tableHeaderLine3.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                tableHeaderLine3.Style.Border.BottomBorderColor = backColorGray;
                tableHeaderLine3.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                tableHeaderLine3.Style.Alignment.SetWrapText();
                tableHeaderLine3.Style.Font.FontSize = excelTitleHeight;
                tableHeaderLine3.Style.Fill.BackgroundColor = backColorBlue;
                tableHeaderLine3.Style.Font.FontColor = fontColorWhite;
                tableHeaderLine3.Style.Font.FontName = "Arial";
                tableHeaderLine3.DataType = XLDataType.Text;

                // Name, personnel number and department headers are centred. The combination
                // headers in columns 4 to 14 keep the left alignment set above.
                var tableHeaderLine3_1 = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 3).Address);
                tableHeaderLine3_1.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                tableHeaderLine3_1.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                // The six summary headers in columns 15 to 20 are centred as well.
                var tableHeaderLine3_2 = ws1.Range(ws1.Cell(zeileCount, 15).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                tableHeaderLine3_2.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                tableHeaderLine3_2.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;


                ws1.Cell(zeileCount, 1).Value = SuiteI18N.Res("DialogBerichteMitarbeitername", lang);
                ws1.Cell(zeileCount, 2).Value = SuiteI18N.Res("DialogBerichtePersonalnummer", lang);
                ws1.Cell(zeileCount, 3).Value = SuiteI18N.Res("DialogBerichteAbteilung", lang);
                // dynZeilenPos is the column cursor for this header row. It starts right after the
                // three text columns.
                int dynZeilenPos = 4;
                // The header order follows ZuschlagCombSorted, while the values are placed in
                // fixed columns 4 to 14 by ZuschlagComb. Reordering either enum without the other
                // puts labels over the wrong values.
                foreach (ZuschlagCombSorted comb in Enum.GetValues(typeof(ZuschlagCombSorted)))
                {
                    // None has no label and takes no column. The resource name is "LblZuschlag_"
                    // plus the member name, so renaming a ZuschlagCombSorted member needs a
                    // matching resource. A label "A+B:" becomes "A+" and "B" on two lines.
                    if (comb != ZuschlagCombSorted.None)
                    {

                        // Multi-part labels are split after each "+" so they wrap inside the
                        // narrow columns, and colons are dropped.
                        ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("LblZuschlag_" + comb, lang)
                            .Replace("+", "+"+Environment.NewLine)
                            .Replace(":","");
                        dynZeilenPos++;
                    }
                }
                // The six summary labels follow the combination labels without a gap. They sit
                // over value columns 15 to 20 only when ZuschlagCombSorted has exactly eleven
                // members besides None.
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("DialogMonatsabschlussBezeichnungZwischensaldo", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtZuschlagsBetahlungEntrys", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtZuschlagsZuUberstundenEntrys", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtPeriodSaldo", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("UbertragVormonatLbl", lang);
                dynZeilenPos++;
                // Total account is the last label. With eleven combination labels, dynZeilenPos
                // has reached 20 here.
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtTotalAccount", lang);

                zeileCount++;
                // The taxed table gets one row per active employee, in the same order as the hours
                // table.
                foreach (var ma in mitarbeiterColl)
                {
                    var isZuschlageMAActive = isZuschlageActive;
                    if (isZuschlageActive)
                    {
                        var maEinst = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        var zas = maEinst.ZuschlagAktivMA;
                        if (zas.HasValue)
                            isZuschlageMAActive = zas.Value;
                    }
                    if (isZuschlageMAActive)
                    {
                        // This loop reads only the taxed keys and ZuschlageTaxGesamtSaldo from the
                        // range totals.
                        var maWerte = mitarbeiterMonthsCalc[ma.ID];
                        // The row style now spans all 20 columns, because maxColunmCount was
                        // raised to 20 above.
                        var tableLine = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                        ws1.Row(zeileCount).Height = 22;
                        tableLine.Style.Font.FontSize = 10;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.LeftBorderColor = backColorGray;
                        tableLine.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.RightBorderColor = backColorGray;
                        tableLine.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.InsideBorderColor = backColorGray;
                        tableLine.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.TopBorderColor = backColorGray;
                        tableLine.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.BottomBorderColor = backColorGray;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Alignment.SetWrapText();
                        tableLine.Style.Font.FontSize = excelFontSizeBody;
                        tableLine.Style.Font.FontName = "Arial";
                        tableLine.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;

                        var textLayout = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 3).Address);
                        textLayout.DataType = XLDataType.Text;
                        // Columns 4 to 20 get the decimal or the [h]:mm format, chosen by the same
                        // flag as in the hours table.
                        if (isIndustriestunden)
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            numericLayout.DataType = XLDataType.Number;
                            numericLayout.Style.NumberFormat.Format = "#,##0.00";
                        }
                        else
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            numericLayout.Style.NumberFormat.Format = "[h]:mm";
                        }
                        ws1.Cell(zeileCount, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

                        ws1.Cell(zeileCount, 1).Value = ma.FullName2;

                        ws1.Cell(zeileCount, 2).Value = ma.PersonnelNumber;
                        ws1.Cell(zeileCount, 3).Value = ma.OrgUnit.Name;


                        // The two branches write the same cells and differ only in value type and
                        // in how zero is handled.
                        if (isIndustriestunden)
                        {
                            // The loop only selects the case, and each combination writes to its
                            // own hard-coded column, so the enum's order does not decide the
                            // layout. Zero values leave the cell empty.
                            foreach (ZuschlagComb comb in Enum.GetValues(typeof(ZuschlagComb)))
                            {
                                switch (comb)
                                {
                                    // None has no column, so its case does nothing.
                                    case ZuschlagComb.None:
                                        break;
                                    case ZuschlagComb.Nacht:
                                        // A zero total leaves the cell unwritten, so it shows
                                        // empty. For example, 3:30 of taxed night premium is
                                        // written as 3.5 in column 4.
                                        if (maWerte["Nacht"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 4).SetValue(maWerte["Nacht"].TotalHours);
                                        break;
                                    case ZuschlagComb.Samstag:
                                        if (maWerte["Samstag"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 5).SetValue(maWerte["Samstag"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamsatgNacht:
                                        if (maWerte["SamstagNacht"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 6).SetValue(maWerte["SamstagNacht"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamstagFeiertag:
                                        if (maWerte["SamstagFeiertag"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 7).SetValue(maWerte["SamstagFeiertag"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamstagFeiertagNacht:
                                        if (maWerte["SamstagFeiertagNacht"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 8).SetValue(maWerte["SamstagFeiertagNacht"].TotalHours);
                                        break;
                                    case ZuschlagComb.Sonntag:
                                        if (maWerte["Sonntag"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 9).SetValue(maWerte["Sonntag"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagNacht:
                                        if (maWerte["SonntagNacht"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 10).SetValue(maWerte["SonntagNacht"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagFeiertag:
                                        if (maWerte["SonntagFeiertag"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 11).SetValue(maWerte["SonntagFeiertag"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagFeiertagNact:
                                        if (maWerte["SonntagFeiertagNact"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 12).SetValue(maWerte["SonntagFeiertagNact"].TotalHours);
                                        break;
                                    case ZuschlagComb.Feiertag:
                                        if (maWerte["Feiertag"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 13).SetValue(maWerte["Feiertag"].TotalHours);
                                        break;
                                    case ZuschlagComb.FeiertagNacht:
                                        if (maWerte["FeiertagNacht"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 14).SetValue(maWerte["FeiertagNacht"].TotalHours);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Column 15 is always written, even when it is zero, unlike the
                            // combination columns and columns 16 and 17.
                            ws1.Cell(zeileCount, 15).SetValue(maWerte["SaldoMonatTax"].TotalHours);
                            // Payment and moved-to-overtime cells stay empty when zero. A
                            // TotalHours of 0 occurs exactly when the TimeSpan is zero.
                            if (maWerte["ZuschlageZahlungTax"].TotalHours != 0)
                                ws1.Cell(zeileCount, 16).SetValue(maWerte["ZuschlageZahlungTax"].TotalHours);
                            if (maWerte["UeberstundenAusZuschlageTax"].TotalHours != 0)
                                ws1.Cell(zeileCount, 17).SetValue(maWerte["UeberstundenAusZuschlageTax"].TotalHours);
                            // The period saldo is computed here from the same three terms that
                            // feed ZuschlageTaxGesamtSaldo, without the carry-over.
                            ws1.Cell(zeileCount, 18).SetValue((maWerte["SaldoMonatTax"]
                                    - maWerte["ZuschlageZahlungTax"]
                                    - maWerte["UeberstundenAusZuschlageTax"]).TotalHours);
                            // Column 19 is the start month's carry-over, and column 20 is the
                            // total built at endDatum, so column 20 always equals column 18 plus
                            // column 19. For example, a period saldo of 6:00 and a carry-over of
                            // 1:30 give 7:30.
                            ws1.Cell(zeileCount, 19).SetValue(maWerte["VorMonatTax"].TotalHours);
                            ws1.Cell(zeileCount, 20).SetValue(maWerte["ZuschlageTaxGesamtSaldo"].TotalHours);
                        }
                        else
                        {
                            // The column mapping is the same as in the decimal branch, but
                            // TimeSpan values are written instead of hour numbers.
                            foreach (ZuschlagComb comb in Enum.GetValues(typeof(ZuschlagComb)))
                            {
                                switch (comb)
                                {
                                    // None again writes nothing and takes no column.
                                    case ZuschlagComb.None:
                                        break;
                                    case ZuschlagComb.Nacht:
                                        // An empty string is written in place of a zero so that
                                        // zero cells stay blank in h:mm mode.
                                        if (maWerte["Nacht"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 4).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 4).SetValue(maWerte["Nacht"]);
                                        break;
                                    case ZuschlagComb.Samstag:
                                        if (maWerte["Samstag"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 5).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 5).SetValue(maWerte["Samstag"]);
                                        break;
                                    case ZuschlagComb.SamsatgNacht:
                                        if (maWerte["SamstagNacht"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 6).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 6).SetValue(maWerte["SamstagNacht"]);
                                        break;
                                    case ZuschlagComb.SamstagFeiertag:
                                        if (maWerte["SamstagFeiertag"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 7).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 7).SetValue(maWerte["SamstagFeiertag"]);
                                        break;
                                    case ZuschlagComb.SamstagFeiertagNacht:
                                        if (maWerte["SamstagFeiertagNacht"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 8).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 8).SetValue(maWerte["SamstagFeiertagNacht"]);
                                        break;
                                    case ZuschlagComb.Sonntag:
                                        if (maWerte["Sonntag"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 9).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 9).SetValue(maWerte["Sonntag"]);
                                        break;
                                    case ZuschlagComb.SonntagNacht:
                                        if (maWerte["SonntagNacht"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 10).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 10).SetValue(maWerte["SonntagNacht"]);
                                        break;
                                    case ZuschlagComb.SonntagFeiertag:
                                        if (maWerte["SonntagFeiertag"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 11).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 11).SetValue(maWerte["SonntagFeiertag"]);
                                        break;
                                    case ZuschlagComb.SonntagFeiertagNact:
                                        if (maWerte["SonntagFeiertagNact"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 12).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 12).SetValue(maWerte["SonntagFeiertagNact"]);
                                        break;
                                    case ZuschlagComb.Feiertag:
                                        if (maWerte["Feiertag"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 13).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 13).SetValue(maWerte["Feiertag"]);
                                        break;
                                    case ZuschlagComb.FeiertagNacht:
                                        if (maWerte["FeiertagNacht"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 14).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 14).SetValue(maWerte["FeiertagNacht"]);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Column 15 holds the month saldo summed over the whole range.
                            ws1.Cell(zeileCount, 15).SetValue(maWerte["SaldoMonatTax"]);
                            // As in the decimal branch, payment and moved-to-overtime stay empty
                            // when zero.
                            if (maWerte["ZuschlageZahlungTax"] != TimeSpan.Zero)
                                ws1.Cell(zeileCount, 16).SetValue(maWerte["ZuschlageZahlungTax"]);
                            if (maWerte["UeberstundenAusZuschlageTax"] != TimeSpan.Zero)
                                ws1.Cell(zeileCount, 17).SetValue(maWerte["UeberstundenAusZuschlageTax"]);
                            // The period saldo can be negative. For example, a saldo of 2:00 minus
                            // a payment of 5:00 gives -3:00.
                            ws1.Cell(zeileCount, 18).SetValue((maWerte["SaldoMonatTax"]
                                    - maWerte["ZuschlageZahlungTax"]
                                    - maWerte["UeberstundenAusZuschlageTax"]));
                            ws1.Cell(zeileCount, 19).SetValue(maWerte["VorMonatTax"]);
                            // The total account here is the ZuschlageTaxGesamtSaldo computed in
                            // the end month of the accumulation pass.
                            ws1.Cell(zeileCount, 20).SetValue(maWerte["ZuschlageTaxGesamtSaldo"]);
                        }


                        zeileCount++;
                    }
                }
                // One empty row separates the taxed table from the tax-free table.
                zeileCount++;
                ws1.Cell(zeileCount, 1).Style.Font.Bold = true;
                // The tax-free table's title joins the report title and the TxtOhneSteuern
                // resource.
                ws1.Cell(zeileCount, 1).Value = (string)i18N.Value("I18N.Bericht") + ", " + SuiteI18N.Res("TxtOhneSteuern", lang);
                zeileCount++;
                // The width stays 20, because the tax-free table uses the same 20-column layout as
                // the taxed one.
                maxColunmCount = 20;

                // The header row of the tax-free table is styled exactly like the taxed table's
                // header.
                var tableHeaderLine4 = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                tableHeaderLine4.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                tableHeaderLine4.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                tableHeaderLine4.Style.Border.LeftBorderColor = backColorGray;
                tableHeaderLine4.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                tableHeaderLine4.Style.Border.RightBorderColor = backColorGray;
                tableHeaderLine4.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                tableHeaderLine4.Style.Border.InsideBorderColor = backColorGray;
                tableHeaderLine4.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                tableHeaderLine4.Style.Border.TopBorderColor = backColorGray;
                tableHeaderLine4.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                tableHeaderLine4.Style.Border.BottomBorderColor = backColorGray;
                tableHeaderLine4.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                tableHeaderLine4.Style.Alignment.SetWrapText();
                tableHeaderLine4.Style.Font.FontSize = excelTitleHeight;
                tableHeaderLine4.Style.Fill.BackgroundColor = backColorBlue;
                tableHeaderLine4.Style.Font.FontColor = fontColorWhite;
                tableHeaderLine4.Style.Font.FontName = "Arial";
                tableHeaderLine4.DataType = XLDataType.Text;

                // The same centring applies: text headers and summary headers are centred, and
                // combination headers are left-aligned.
                var tableHeaderLine4_1 = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 3).Address);
                tableHeaderLine4_1.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                tableHeaderLine4_1.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                var tableHeaderLine4_2 = ws1.Range(ws1.Cell(zeileCount, 15).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                tableHeaderLine4_2.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                tableHeaderLine4_2.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                ws1.Cell(zeileCount, 1).Value = SuiteI18N.Res("DialogBerichteMitarbeitername", lang);
                ws1.Cell(zeileCount, 2).Value = SuiteI18N.Res("DialogBerichtePersonalnummer", lang);
                ws1.Cell(zeileCount, 3).Value = SuiteI18N.Res("DialogBerichteAbteilung", lang);
                // The column cursor restarts at 4 for this table's header row.
                dynZeilenPos = 4;
                // This header is built the same way as the taxed table's header, so the tax-free
                // values line up with the same column layout.
                foreach (ZuschlagCombSorted comb in Enum.GetValues(typeof(ZuschlagCombSorted)))
                {
                    // None is skipped again, so the labels take the same columns as in the taxed
                    // table.
                    if (comb != ZuschlagCombSorted.None)
                    {

                        // Labels are built the same way as above: "LblZuschlag_" plus the member
                        // name, with a line break after each "+" and colons removed.
                        ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("LblZuschlag_" + comb , lang)
                            .Replace("+", "+" + Environment.NewLine)
                            .Replace(":", "");
                        dynZeilenPos++;
                    }
                }
                // The summary labels are the same six as in the taxed table and land in the same
                // columns.
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("DialogMonatsabschlussBezeichnungZwischensaldo", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtZuschlagsBetahlungEntrys", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtZuschlagsZuUberstundenEntrys", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtPeriodSaldo", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("UbertragVormonatLbl", lang);
                dynZeilenPos++;
                ws1.Cell(zeileCount, dynZeilenPos).Value = SuiteI18N.Res("TxtTotalAccount", lang);

                // The data rows of the tax-free table start right below its header.
                zeileCount++;
                // The same employees appear as in the other tables, in the same order and chosen
                // by the same decision.
                foreach (var ma in mitarbeiterColl)
                {
                    var isZuschlageMAActive = isZuschlageActive;
                    if (isZuschlageActive)
                    {
                        var maEinst = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        var zas = maEinst.ZuschlagAktivMA;
                        if (zas.HasValue)
                            isZuschlageMAActive = zas.Value;
                    }
                    if (isZuschlageMAActive)
                    {
                        // This loop reads only the TaxFree keys and ZuschlageTaxFreeGesamtSaldo
                        // from the range totals.
                        var maWerte = mitarbeiterMonthsCalc[ma.ID];
                        var tableLine = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                        ws1.Row(zeileCount).Height = 22;
                        tableLine.Style.Font.FontSize = 10;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.LeftBorderColor = backColorGray;
                        tableLine.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.RightBorderColor = backColorGray;
                        tableLine.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.InsideBorderColor = backColorGray;
                        tableLine.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.TopBorderColor = backColorGray;
                        tableLine.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        tableLine.Style.Border.BottomBorderColor = backColorGray;
                        tableLine.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        tableLine.Style.Alignment.SetWrapText();
                        tableLine.Style.Font.FontSize = excelFontSizeBody;
                        tableLine.Style.Font.FontName = "Arial";
                        tableLine.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;

                        var textLayout = ws1.Range(ws1.Cell(zeileCount, 1).Address, ws1.Cell(zeileCount, 3).Address);
                        textLayout.DataType = XLDataType.Text;
                        // Number format choice, identical to the taxed table.
                        if (isIndustriestunden)
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            numericLayout.DataType = XLDataType.Number;
                            numericLayout.Style.NumberFormat.Format = "#,##0.00";
                        }
                        else
                        {
                            var numericLayout = ws1.Range(ws1.Cell(zeileCount, 4).Address, ws1.Cell(zeileCount, maxColunmCount).Address);
                            numericLayout.Style.NumberFormat.Format = "[h]:mm";
                        }
                        ws1.Cell(zeileCount, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                        ws1.Cell(zeileCount, 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

                        ws1.Cell(zeileCount, 1).Value = ma.FullName2;
                        ws1.Cell(zeileCount, 2).Value = ma.PersonnelNumber;
                        ws1.Cell(zeileCount, 3).Value = ma.OrgUnit.Name;

                        // Decimal mode writes TotalHours for nonzero values and leaves zero cells
                        // unwritten.
                        if (isIndustriestunden)
                        {
                            // Columns 4 to 14 map to the same combinations as in the taxed table,
                            // so each tax-free value sits in the same column as its taxed
                            // counterpart.
                            foreach (ZuschlagComb comb in Enum.GetValues(typeof(ZuschlagComb)))
                            {
                                switch (comb)
                                {
                                    case ZuschlagComb.None:
                                        break;
                                    // For example, 2:15 of tax-free night premium is written as
                                    // 2.25 in column 4.
                                    case ZuschlagComb.Nacht:
                                        if (maWerte["NachtTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 4).SetValue(maWerte["NachtTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.Samstag:
                                        if (maWerte["SamstagTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 5).SetValue(maWerte["SamstagTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamsatgNacht:
                                        if (maWerte["SamstagNachtTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 6).SetValue(maWerte["SamstagNachtTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamstagFeiertag:
                                        if (maWerte["SamstagFeiertagTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 7).SetValue(maWerte["SamstagFeiertagTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SamstagFeiertagNacht:
                                        if (maWerte["SamstagFeiertagNachtTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 8).SetValue(maWerte["SamstagFeiertagNachtTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.Sonntag:
                                        if (maWerte["SonntagTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 9).SetValue(maWerte["SonntagTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagNacht:
                                        if (maWerte["SonntagNachtTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 10).SetValue(maWerte["SonntagNachtTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagFeiertag:
                                        if (maWerte["SonntagFeiertagTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 11).SetValue(maWerte["SonntagFeiertagTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.SonntagFeiertagNact:
                                        if (maWerte["SonntagFeiertagNactTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 12).SetValue(maWerte["SonntagFeiertagNactTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.Feiertag:
                                        if (maWerte["FeiertagTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 13).SetValue(maWerte["FeiertagTaxFree"].TotalHours);
                                        break;
                                    case ZuschlagComb.FeiertagNacht:
                                        if (maWerte["FeiertagNachtTaxFree"] != TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 14).SetValue(maWerte["FeiertagNachtTaxFree"].TotalHours);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Columns 15 to 20 hold tax-free saldo, payment, moved-to-overtime,
                            // period saldo, carry-over and total, in the same order as the taxed
                            // table.
                            ws1.Cell(zeileCount, 15).SetValue(maWerte["SaldoMonatTaxFree"].TotalHours);
                            // Zero payment or moved-to-overtime values leave their cells empty.
                            if (maWerte["ZuschlageZahlungTaxFree"].TotalHours != 0)
                                ws1.Cell(zeileCount, 16).SetValue(maWerte["ZuschlageZahlungTaxFree"].TotalHours);
                            if (maWerte["UeberstundenAusZuschlageTaxFree"].TotalHours != 0)
                                ws1.Cell(zeileCount, 17).SetValue(maWerte["UeberstundenAusZuschlageTaxFree"].TotalHours);
                            // The period saldo leaves out the carry-over, and adding column 19 to
                            // it gives column 20.
                            ws1.Cell(zeileCount, 18).SetValue((maWerte["SaldoMonatTaxFree"]
                                    - maWerte["ZuschlageZahlungTaxFree"]
                                    - maWerte["UeberstundenAusZuschlageTaxFree"]).TotalHours);
                            // The carry-over is the start month's VorMonatTaxFree, and the total
                            // comes from the end month of the accumulation pass.
                            ws1.Cell(zeileCount, 19).SetValue(maWerte["VorMonatTaxFree"].TotalHours);
                            ws1.Cell(zeileCount, 20).SetValue(maWerte["ZuschlageTaxFreeGesamtSaldo"].TotalHours);
                        }
                        else
                        {
                            // In h:mm mode the same mapping writes TimeSpan values.
                            foreach (ZuschlagComb comb in Enum.GetValues(typeof(ZuschlagComb)))
                            {
                                switch (comb)
                                {
                                    case ZuschlagComb.None:
                                        break;
                                    case ZuschlagComb.Nacht:
                                        // Zero values become empty strings, as in the taxed table.
                                        if (maWerte["NachtTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 4).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 4).SetValue(maWerte["NachtTaxFree"]);
                                        break;
                                    case ZuschlagComb.Samstag:
                                        if (maWerte["SamstagTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 5).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 5).SetValue(maWerte["SamstagTaxFree"]);
                                        break;
                                    case ZuschlagComb.SamsatgNacht:
                                        if (maWerte["SamstagNachtTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 6).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 6).SetValue(maWerte["SamstagNachtTaxFree"]);
                                        break;
                                    case ZuschlagComb.SamstagFeiertag:
                                        if (maWerte["SamstagFeiertagTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 7).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 7).SetValue(maWerte["SamstagFeiertagTaxFree"]);
                                        break;
                                    case ZuschlagComb.SamstagFeiertagNacht:
                                        if (maWerte["SamstagFeiertagNachtTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 8).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 8).SetValue(maWerte["SamstagFeiertagNachtTaxFree"]);
                                        break;
                                    case ZuschlagComb.Sonntag:
                                        if (maWerte["SonntagTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 9).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 9).SetValue(maWerte["SonntagTaxFree"]);
                                        break;
                                    case ZuschlagComb.SonntagNacht:
                                        if (maWerte["SonntagNachtTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 10).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 10).SetValue(maWerte["SonntagNachtTaxFree"]);
                                        break;
                                    case ZuschlagComb.SonntagFeiertag:
                                        if (maWerte["SonntagFeiertagTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 11).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 11).SetValue(maWerte["SonntagFeiertagTaxFree"]);
                                        break;
                                    case ZuschlagComb.SonntagFeiertagNact:
                                        if (maWerte["SonntagFeiertagNactTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 12).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 12).SetValue(maWerte["SonntagFeiertagNactTaxFree"]);
                                        break;
                                    case ZuschlagComb.Feiertag:
                                        if (maWerte["FeiertagTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 13).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 13).SetValue(maWerte["FeiertagTaxFree"]);
                                        break;
                                    case ZuschlagComb.FeiertagNacht:
                                        if (maWerte["FeiertagNachtTaxFree"] == TimeSpan.Zero)
                                            ws1.Cell(zeileCount, 14).SetValue("");
                                        else
                                            ws1.Cell(zeileCount, 14).SetValue(maWerte["FeiertagNachtTaxFree"]);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Column 15 is the summed tax-free month saldo over the range, written
                            // even when it is zero.
                            ws1.Cell(zeileCount, 15).SetValue(maWerte["SaldoMonatTaxFree"]);
                            if (maWerte["ZuschlageZahlungTaxFree"] != TimeSpan.Zero)
                                ws1.Cell(zeileCount, 16).SetValue(maWerte["ZuschlageZahlungTaxFree"]);
                            if (maWerte["UeberstundenAusZuschlageTaxFree"] != TimeSpan.Zero)
                                ws1.Cell(zeileCount, 17).SetValue(maWerte["UeberstundenAusZuschlageTaxFree"]);
                            // The tax-free period saldo in h:mm form may also be negative.
                            ws1.Cell(zeileCount, 18).SetValue((maWerte["SaldoMonatTaxFree"]
                                    - maWerte["ZuschlageZahlungTaxFree"]
                                    - maWerte["UeberstundenAusZuschlageTaxFree"]));
                            // Carry-over and total account complete the row, and column 20 equals
                            // column 18 plus column 19.
                            ws1.Cell(zeileCount, 19).SetValue(maWerte["VorMonatTaxFree"]);
                            ws1.Cell(zeileCount, 20).SetValue(maWerte["ZuschlageTaxFreeGesamtSaldo"]);
                        }


                        zeileCount++;
                    }
                }
            // Everything is built in memory and written only here. An exception in any earlier
            // step leaves no workbook at excelFilePath.
            wb.SaveAs(excelFilePath);
            // The caller receives only the path. This method never deletes the saved workbook.
            erg.Add("excel", excelFilePath);
            return erg;

        }

    }


}
