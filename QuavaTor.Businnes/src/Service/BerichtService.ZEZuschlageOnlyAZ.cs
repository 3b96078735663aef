/*
 * Builds an Excel report of target hours, actual hours, balances and surcharge hours for each
 * selected employee, summed over a range of months, and returns the path of the saved workbook.
 * Parameters come from the passed map, and the sheet header and column headings are written first.
 * The data side then runs in three passes that share two dictionaries: collect each included
 * employee's month data for every month, fold those months into one set of named sums per
 * employee, then write one row per employee from those sums. The passes must run in that order,
 * because each one reads the dictionary the previous one filled. Values are written either as
 * decimal hours or as Excel durations, depending on a flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils;
using System.Windows;
using System.IO;
using Stimulsoft.Report;
using ClosedXML.Excel;
using System.Drawing;
using Evrolor.Common;
using System.Data.SqlClient;
using QuavaTor.Common;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {

        /// <summary>
        /// Reads "Mitarbeiter", "SelectYear", "SelectMonth", "SelectYearBis", "SelectMonthBis" and
        /// "IsIndustriestunden" from the parameter map. The i18N map supplies two of the header
        /// texts, and lang picks the language for the other labels. The result map carries the
        /// workbook path under the key "excel".
        /// </summary>
        private static StringHashMap ZEZuschlageOnlyAZ(StringHashMap berichtParameter, StringHashMap i18N, string lang)
        {
            StringHashMap erg = new StringHashMap();
            // Without an employee selection the map comes back empty, so the caller finds no
            // "excel" key and no workbook is created.
            if (!berichtParameter.ContainsKey("Mitarbeiter")) { return erg; }
            int yearb = (int)berichtParameter.Value("SelectYear");
            int monthb = (int)berichtParameter.Value("SelectMonth");
            // Both range ends are pinned to day 1, so the month loops below step from
            // first-of-month to first-of-month and compare exactly with end_date.
            DateTime start_date = new DateTime(yearb, monthb, 1);

            yearb = (int)berichtParameter.Value("SelectYearBis");
            monthb = (int)berichtParameter.Value("SelectMonthBis");
            DateTime end_date = new DateTime(yearb, monthb, 1);

            ObservableCollection<Evrolor.Zeiterfassung.Data.Mitarbeiter> aktuelleMitarbeiterAuswahlObsCol = (ObservableCollection<Evrolor.Zeiterfassung.Data.Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            // When true, every figure is written as a decimal number of hours (7h30 becomes 7.50).
            // Otherwise the cells hold TimeSpan values shown in an hours-and-minutes format.
            bool istIndustriestunden = (bool)berichtParameter.Value("IsIndustriestunden");

            float headSize = 10;
            float paraSize = 9;
            // Gray is used for all cell borders. The blue fill with white text marks the column
            // heading row.
            XLColor col_gray = XLColor.FromColor(Color.FromArgb(180, 180, 180));
            XLColor col_parah = XLColor.FromColor(Color.FromArgb(70, 130, 180));
            XLColor col_paraether = XLColor.FromColor(Color.White);
            // The workbook is written to this path only at the end. The caller receives the path
            // and is responsible for opening or deleting the file.
            string excelpfad = Path.GetTempFileName() + ".xlsx";
            var excelwb = new XLWorkbook();
            // Under the 1904 date system Excel can display negative time values, which matters for
            // the balance column when actual hours fall below the target in the duration format.
            excelwb.Use1904DateSystem = true;
            var excelws = excelwb.Worksheets.Add("Bericht");
            excelws.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            excelws.PageSetup.PaperSize = XLPaperSize.A4Paper;
            excelws.PageSetup.Margins.Top = zellenHoehe;
            excelws.PageSetup.Margins.Bottom = 0.25;
            excelws.PageSetup.Margins.Left = 0.1;
            excelws.PageSetup.Margins.Right = 0.1;
            excelws.PageSetup.Margins.Footer = 0;
            excelws.PageSetup.Margins.Header = 0;
            excelws.PageSetup.CenterHorizontally = false;
            excelws.PageSetup.CenterVertically = false;


            // Rows 1 to 3 hold the organisation name, the report title and the period, and rows 4
            // and 5 hold the creator and the print time. Row 6 is a thin spacer that receives no
            // content.
            excelws.Row(1).Height = 22;
            excelws.Row(2).Height = 20;
            excelws.Row(3).Height = 20;

            excelws.Row(4).Height = 18;
            excelws.Row(5).Height = 18;
            excelws.Row(6).Height = 6;

            excelws.Column(1).Width = 20;
            excelws.Column(2).Width = 10;
            excelws.Column(3).Width = 18;
            excelws.Column(4).Width = 10;
            excelws.Column(5).Width = 10;
            excelws.Column(6).Width = 10;
            excelws.Column(7).Width = 10;
            excelws.Column(8).Width = 11;
            // Column 9 is a one-unit gap between the account columns 1 to 8 and the surcharge
            // columns 10 to 21. No value is ever written into it.
            excelws.Column(9).Width = 1;
            excelws.Column(10).Width = 8;
            excelws.Column(11).Width = 9;
            excelws.Column(12).Width = 10;
            excelws.Column(13).Width = 10;
            excelws.Column(14).Width = 12;
            excelws.Column(15).Width = 8;
            excelws.Column(16).Width = 10;
            excelws.Column(17).Width = 10;
            excelws.Column(18).Width = 12;
            excelws.Column(19).Width = 10;
            excelws.Column(20).Width = 10;
            excelws.Column(21).Width = 11;

            // Only column A of the header rows is styled. The header texts sit in column A and
            // overflow to the right.
            IXLRange rHeadline = excelws.Range("A1:A3");
            rHeadline.Style.Font.FontSize = headSize;
            rHeadline.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            rHeadline.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            rHeadline.Style.Font.Bold = true;
            rHeadline.Style.Font.FontName = "Arial";
            excelws.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            // This title and the print date label come from the passed i18N map. The other labels
            // are looked up through SuiteI18N.
            excelws.Cell(2, 1).Value = (string)i18N.Value("I18N.Bericht");
            IXLRange rPara = excelws.Range("A4:A5");
            rPara.Style.Font.FontSize = paraSize;
            rPara.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            rPara.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            rPara.Style.Font.FontName = "Arial";
            rPara.DataType = XLDataType.Text;


            // A range is printed only when the end month lies after the start month. Equal months,
            // or an end before the start, print only the start month in the current culture's
            // "MMMM, yyyy" form.
            if (end_date > start_date)
            {
                excelws.Cell(3, 1).SetValue(start_date.ToString("MMMM, yyyy") + " - " + end_date.ToString("MMMM, yyyy"));
            }
            else
            {
                excelws.Cell(3, 1).SetValue(start_date.ToString("MMMM, yyyy"));
            }

            // Row 4 names the employee who is logged in when the report runs, and row 5 stamps the
            // current local date and time.
            excelws.Cell(4, 1).Value = (string)i18N.Value("I18N.LblBerichtErstellerDP") + " " + MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            excelws.Cell(5, 1).Value =
                i18N.Value("I18N.Druckdatum") + ": "
                + DateTime.Now.ToShortDateString()
                + " " + DateTime.Now.ToLongTimeString();
            // The program title is placed in the centre of the printed page footer and repeats on
            // every page.
            excelws.PageSetup.Footer.Center.AddText(string.Format(@"{0}", Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle")));

            // Row 7 holds a section title. Row 8 becomes the column heading row, and the data rows
            // start at row 9. Column 21 is the last column used by both the headings and the data.
            int excelrow = 7;
            int excelcol = 21;
            excelws.Cell(excelrow, 1).Style.Font.Bold = true;
            excelws.Cell(excelrow, 1).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TabZeitProfileListArbeitszeit", lang);
            excelrow += 1;
            // The heading row gets a gray grid, wrapped text and white text on blue, so the
            // two-line surcharge labels fit inside their cells.
            IXLRange rDetailHead = excelws.Range(excelws.Cell(excelrow, 1).Address, excelws.Cell(excelrow, excelcol).Address);
            rDetailHead.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Top);
            rDetailHead.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            rDetailHead.Style.Border.LeftBorderColor = col_gray;
            rDetailHead.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            rDetailHead.Style.Border.RightBorderColor = col_gray;
            rDetailHead.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            rDetailHead.Style.Border.InsideBorderColor = col_gray;
            rDetailHead.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            rDetailHead.Style.Border.TopBorderColor = col_gray;
            rDetailHead.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            rDetailHead.Style.Border.BottomBorderColor = col_gray;
            rDetailHead.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            rDetailHead.Style.Alignment.SetWrapText(true);
            rDetailHead.Style.Font.FontSize = headSize;
            rDetailHead.Style.Fill.BackgroundColor = col_parah;
            rDetailHead.Style.Font.FontColor = col_paraether;
            rDetailHead.Style.Font.FontName = "Arial";
            rDetailHead.DataType = XLDataType.Text;
            // This range covers the same cells as the heading range. Because its alignment is set
            // later, it replaces the top/left alignment set above, leaving the heading texts
            // centred both ways.
            IXLRange rDetail = excelws.Range(excelws.Cell(excelrow, 1).Address, excelws.Cell(excelrow, 21).Address);
            rDetail.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            rDetail.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);


            // Columns 1 to 8 are fixed: name, personnel number, department, target, actual,
            // balance, carry-over and account. Column 8 and column 21 share the same resource
            // label.
            excelws.Cell(excelrow, 1).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogBerichteMitarbeitername", lang);
            excelws.Cell(excelrow, 2).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogBerichtePersonalnummer", lang);
            excelws.Cell(excelrow, 3).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogBerichteAbteilung", lang);
            excelws.Cell(excelrow, 4).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtDebit", lang);
            excelws.Cell(excelrow, 5).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtIs", lang);
            excelws.Cell(excelrow, 6).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtBalance", lang);
            excelws.Cell(excelrow, 7).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("UbertragVormonatLbl", lang);
            excelws.Cell(excelrow, 8).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtTotalAccount", lang);
            // Surcharge headings start at column 10 and move one column to the right for each
            // label written.
            int excelcols = 10;
            // Labels follow the declared order of ZuschlagCombSorted with Basis skipped. The
            // values further down go into fixed columns 10 to 20 in the order Nacht, Samstag,
            // SamstagNacht, SamstagFeiertag, SamstagFeiertagNacht, Sonntag, SonntagNacht,
            // SonntagFeiertag, SonntagFeiertagNact, Feiertag, FeiertagNacht. Heading and value
            // line up only while those two orders agree.
            foreach (ZuschlagCombSorted ezuc in (ZuschlagCombSorted[])Enum.GetValues(typeof(ZuschlagCombSorted)))
            {
                if (ezuc != ZuschlagCombSorted.Basis)
                {
                    // The label is looked up as "LblZuschlag_" plus the enum name. A line break is
                    // added after each "+" and colons are removed, so a label like "A+B:" shows as
                    // "A+" over "B".
                    excelws.Cell(excelrow, excelcols).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("LblZuschlag_" + ezuc.ToString(), lang).Replace("+", "+" + Environment.NewLine).Replace(":", "");
                    excelcols += 1;
                }
            }
            // Column 21 is written after the loop and sets the heading of the last column, which
            // holds the SaldoMonatTax sum.
            excelws.Cell(excelrow, 21).Value = Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtTotalAccount", lang);

            // An employee is included only when the global surcharge switch is on and the
            // employee's own nullable setting is either unset or true. When the global switch is
            // off, nobody is included and the sheet has headings but no data rows. The same
            // decision is computed again in all three passes and has to stay identical, because
            // the summing pass indexes the collected month data by employee ID without checking.
            bool GlobalIsZuschlagAktiv = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv;
            // Maps each month start to that month's data, keyed by employee ID. It is filled in
            // the first pass and only read in the second.
            Dictionary<DateTime, Dictionary<ulong, MonatsAllWerte>> BerichtMitMonatsAllWerte = new Dictionary<DateTime, Dictionary<ulong, MonatsAllWerte>>();
            // Holds, per employee ID, the named TimeSpan sums over the whole range. It is created
            // in the first month of the summing pass and written out in the final pass.
            Dictionary<ulong, Dictionary<string, TimeSpan>> BerichtMitMonatsSumme = new Dictionary<ulong, Dictionary<string, TimeSpan>>();
            Dictionary<ulong, MonatsAllWerte> preRow;
            bool maGlobalIsZuschlagAktiv;
            Dictionary<ulong, MonatsAllWerte> preRowBerichtMitMonatsAllWerte;
            MonatsAllWerte tmpMonatsAllWerte;
            Dictionary<string, TimeSpan> tmpSummen;

            // Visits every month from start to end inclusive. A range spanning the third to the
            // fifth month of a year makes three iterations, and an end before the start makes
            // none.
            for (DateTime tmpDate = start_date; tmpDate <= end_date; tmpDate = tmpDate.AddMonths(1))
            {
                // A fresh dictionary for each month, so every month key gets its own employee map.
                preRow = new Dictionary<ulong, MonatsAllWerte>();
                foreach (Mitarbeiter ma in aktuelleMitarbeiterAuswahlObsCol)
                {
                    // The employee starts from the global value. A stored per-employee value is
                    // consulted only while the global switch is on, so it can turn surcharges off
                    // for that person but cannot turn them on against a disabled global switch.
                    maGlobalIsZuschlagAktiv = GlobalIsZuschlagAktiv;
                    if (GlobalIsZuschlagAktiv)
                    {
                        Evrolor.Zeiterfassung.Data.Einstellungen.MitarbeiterEinstellungen mitarbeitereinstellungen = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        if (mitarbeitereinstellungen.ZuschlagAktivMA.HasValue)
                        {
                            maGlobalIsZuschlagAktiv = mitarbeitereinstellungen.ZuschlagAktivMA.Value;
                        }
                    }
                    if (maGlobalIsZuschlagAktiv)
                    {
                        // Loads the month data for the included employee, passing the global
                        // switch rather than the per-employee result.
                        MonatsAllWerte mam = SingletonBusinessFacade.Instance.GetData4Monatsbericht(ma, tmpDate, GlobalIsZuschlagAktiv);
                        // Add throws ArgumentException if the same employee ID occurs twice in the
                        // selection.
                        preRow.Add(ma.ID, mam);
                    }
                }
                // Every month in the range gets an entry here, even one with no included employee,
                // so the summing pass can index every month without checking.
                BerichtMitMonatsAllWerte.Add(tmpDate, preRow);
            }

            for (DateTime tmpDate = start_date; tmpDate <= end_date; tmpDate = tmpDate.AddMonths(1))
            {
                // This month's collected data. The key exists because the first pass added every
                // month of the same range.
                preRowBerichtMitMonatsAllWerte = BerichtMitMonatsAllWerte[tmpDate];
                foreach (Mitarbeiter ma in aktuelleMitarbeiterAuswahlObsCol)
                {
                    maGlobalIsZuschlagAktiv = GlobalIsZuschlagAktiv;
                    if (GlobalIsZuschlagAktiv)
                    {
                        Evrolor.Zeiterfassung.Data.Einstellungen.MitarbeiterEinstellungen mitarbeitereinstellungen = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        if (mitarbeitereinstellungen.ZuschlagAktivMA.HasValue)
                        {
                            maGlobalIsZuschlagAktiv = mitarbeitereinstellungen.ZuschlagAktivMA.Value;
                        }
                    }
                    if (maGlobalIsZuschlagAktiv)
                    {
                        // The ID is present because the same inclusion decision was made for this
                        // employee in the first pass.
                        tmpMonatsAllWerte = preRowBerichtMitMonatsAllWerte[ma.ID];
                        // The first month of the range creates the employee's sum dictionary.
                        // Every later month adds onto it.
                        if (tmpDate == start_date) // erster
                        {
                            // The eleven surcharge buckets start at zero. Their keys must match
                            // the keys used in the switches and in the writing pass exactly,
                            // including the spelling "SonntagFeiertagNact".
                            tmpSummen = new Dictionary<string, TimeSpan>()
                            {
                                {"Nacht", new TimeSpan()},
                                {"Samstag", new TimeSpan()},
                                {"SamstagNacht", new TimeSpan()},
                                {"SamstagFeiertag", new TimeSpan()},
                                {"SamstagFeiertagNacht", new TimeSpan()},
                                {"Sonntag", new TimeSpan()},
                                {"SonntagNacht", new TimeSpan()},
                                {"SonntagFeiertag", new TimeSpan()},
                                {"SonntagFeiertagNact", new TimeSpan()},
                                {"Feiertag", new TimeSpan()},
                                {"FeiertagNacht", new TimeSpan()},
                            };
                            // Target and actual hours are seeded from the first month and summed
                            // in later months. Over three months with targets of 160, 168 and 152
                            // hours, the target becomes 480 hours.
                            tmpSummen.Add("SollArbeitszeit", tmpMonatsAllWerte.SollArbeitszeit);
                            tmpSummen.Add("Arbeitszeit", tmpMonatsAllWerte.Arbeitszeit);
                            // The overtime carry-over is taken from the first month only, because
                            // later months never touch this key. FromHours turns the stored hour
                            // count into a TimeSpan, so 1.5 becomes 1:30.
                            tmpSummen.Add("UeberstundenUebertrag", TimeSpan.FromHours(tmpMonatsAllWerte.UeberstundenUebertrag));
                            // In later months this key is replaced rather than added to, so the
                            // final value is the account balance of the last month in the range.
                            tmpSummen.Add("StandardkontoAktuell", TimeSpan.FromHours(tmpMonatsAllWerte.StandardkontoAktuell));
                            // The first of two passes over the month's surcharge entries. It takes
                            // the entries that are not tax-free, and the second pass takes the
                            // tax-free ones.
                            foreach (ZuschlagProTag actZS in tmpMonatsAllWerte.ZuschlagWerte.GetValuesOfMonat())
                            {
                                // Only entries with the Day period are counted, and other periods
                                // are ignored.
                                if (actZS.Period == ZuschlagPeriod.Day && !actZS.IsTaxFree)
                                {
                                    // Zero entries are skipped. Combinations without a case in the
                                    // switch, such as a basic combination, add nothing to any
                                    // bucket.
                                    if (actZS.Value != new TimeSpan())
                                    {
                                        switch (actZS.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                tmpSummen["Nacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Samstag:
                                                tmpSummen["Samstag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagNacht:
                                                tmpSummen["SamstagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                tmpSummen["SamstagFeiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                tmpSummen["SamstagFeiertagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                tmpSummen["Sonntag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                tmpSummen["SonntagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                tmpSummen["SonntagFeiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNacht:
                                                // The enum member SonntagFeiertagNacht is stored
                                                // under the key "SonntagFeiertagNact", which the
                                                // writing pass also reads.
                                                tmpSummen["SonntagFeiertagNact"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                tmpSummen["Feiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                tmpSummen["FeiertagNacht"] += actZS.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            // SaldoMonatTax starts with the month's surcharge-related working time
                            // for the false flag. The true flag is added after the second pass, so
                            // the key ends up holding both parts.
                            tmpSummen.Add("SaldoMonatTax", tmpMonatsAllWerte.ZuschlagWerte.GetSumOfMonatOfArbeitszeit(tmpDate, false));
                            // Tax-free entries go into the same buckets as the others, so each
                            // bucket holds the combined total of taxed and tax-free hours for its
                            // combination.
                            foreach (ZuschlagProTag actZS in tmpMonatsAllWerte.ZuschlagWerte.GetValuesOfMonat())
                            {
                                if (actZS.Period == ZuschlagPeriod.Day && actZS.IsTaxFree)
                                {
                                    if (actZS.Value != new TimeSpan())
                                    {
                                        switch (actZS.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                tmpSummen["Nacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Samstag:
                                                tmpSummen["Samstag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagNacht:
                                                tmpSummen["SamstagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                tmpSummen["SamstagFeiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                tmpSummen["SamstagFeiertagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                tmpSummen["Sonntag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                tmpSummen["SonntagNacht"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                tmpSummen["SonntagFeiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNacht:
                                                tmpSummen["SonntagFeiertagNact"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                tmpSummen["Feiertag"] += actZS.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                tmpSummen["FeiertagNacht"] += actZS.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            // Completes the first month's SaldoMonatTax by adding the part
                            // returned for the true flag.
                            tmpSummen["SaldoMonatTax"] = tmpSummen["SaldoMonatTax"] + tmpMonatsAllWerte.ZuschlagWerte.GetSumOfMonatOfArbeitszeit(tmpDate, true);
                            // Add throws if the employee ID is already present, so a duplicate
                            // employee in the selection stops the report here, as it does in the
                            // first pass.
                            BerichtMitMonatsSumme.Add(ma.ID, tmpSummen);
                        }
                        else
                        {
                            // The dictionary created in the first month is updated in place, so
                            // the sums keep growing month by month.
                            tmpSummen = BerichtMitMonatsSumme[ma.ID];
                            // Target and actual accumulate over all months. The balance column is
                            // later derived from these two totals.
                            tmpSummen["SollArbeitszeit"] = tmpSummen["SollArbeitszeit"] + tmpMonatsAllWerte.SollArbeitszeit;
                            tmpSummen["Arbeitszeit"] = tmpSummen["Arbeitszeit"] + tmpMonatsAllWerte.Arbeitszeit;
                            // Overwritten, not summed, as noted at the first month: the last
                            // month's account value wins.
                            tmpSummen["StandardkontoAktuell"] = TimeSpan.FromHours(tmpMonatsAllWerte.StandardkontoAktuell);
                            // Same taxed and tax-free split as in the first month, but written as
                            // explicit additions onto the existing bucket values.
                            foreach (ZuschlagProTag actZS in tmpMonatsAllWerte.ZuschlagWerte.GetValuesOfMonat())
                            {
                                if (actZS.Period == ZuschlagPeriod.Day && !actZS.IsTaxFree)
                                {
                                    if (actZS.Value != new TimeSpan())
                                    {
                                        switch (actZS.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                tmpSummen["Nacht"] = tmpSummen["Nacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Samstag:
                                                tmpSummen["Samstag"] = tmpSummen["Samstag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagNacht:
                                                tmpSummen["SamstagNacht"] = tmpSummen["SamstagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                tmpSummen["SamstagFeiertag"] = tmpSummen["SamstagFeiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                tmpSummen["SamstagFeiertagNacht"] = tmpSummen["SamstagFeiertagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                tmpSummen["Sonntag"] = tmpSummen["Sonntag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                tmpSummen["SonntagNacht"] = tmpSummen["SonntagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                tmpSummen["SonntagFeiertag"] = tmpSummen["SonntagFeiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNacht:
                                                tmpSummen["SonntagFeiertagNact"] = tmpSummen["SonntagFeiertagNact"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                tmpSummen["Feiertag"] = tmpSummen["Feiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                tmpSummen["FeiertagNacht"] = tmpSummen["FeiertagNacht"] + actZS.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            // Adds this month's part for the false flag onto the running
                            // SaldoMonatTax total.
                            tmpSummen["SaldoMonatTax"] = tmpSummen["SaldoMonatTax"] + tmpMonatsAllWerte.ZuschlagWerte.GetSumOfMonatOfArbeitszeit(tmpDate, false);

                            // Tax-free entries of the later month, added into the same buckets.
                            foreach (ZuschlagProTag actZS in tmpMonatsAllWerte.ZuschlagWerte.GetValuesOfMonat())
                            {
                                if (actZS.Period == ZuschlagPeriod.Day && actZS.IsTaxFree)
                                {
                                    if (actZS.Value != new TimeSpan())
                                    {
                                        switch (actZS.Comb)
                                        {
                                            case ZuschlagComb.Nacht:
                                                tmpSummen["Nacht"] = tmpSummen["Nacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Samstag:
                                                tmpSummen["Samstag"] = tmpSummen["Samstag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagNacht:
                                                tmpSummen["SamstagNacht"] = tmpSummen["SamstagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertag:
                                                tmpSummen["SamstagFeiertag"] = tmpSummen["SamstagFeiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SamstagFeiertagNacht:
                                                tmpSummen["SamstagFeiertagNacht"] = tmpSummen["SamstagFeiertagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Sonntag:
                                                tmpSummen["Sonntag"] = tmpSummen["Sonntag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagNacht:
                                                tmpSummen["SonntagNacht"] = tmpSummen["SonntagNacht"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertag:
                                                tmpSummen["SonntagFeiertag"] = tmpSummen["SonntagFeiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.SonntagFeiertagNacht:
                                                tmpSummen["SonntagFeiertagNact"] = tmpSummen["SonntagFeiertagNact"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.Feiertag:
                                                tmpSummen["Feiertag"] = tmpSummen["Feiertag"] + actZS.Value;
                                                break;
                                            case ZuschlagComb.FeiertagNacht:
                                                tmpSummen["FeiertagNacht"] = tmpSummen["FeiertagNacht"] + actZS.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            // Adds this month's part for the true flag, so SaldoMonatTax stays the
                            // sum of both parts across all months.
                            tmpSummen["SaldoMonatTax"] = tmpSummen["SaldoMonatTax"] + tmpMonatsAllWerte.ZuschlagWerte.GetSumOfMonatOfArbeitszeit(tmpDate, true);
                        }
                    }
                }
            }
            // Moves past the heading row, so the first employee lands on row 9.
            excelrow += 1;

            // Rows follow the order of the selection collection, and excluded employees leave no
            // gap because the row counter only advances after a row is written.
            foreach (Mitarbeiter ma in aktuelleMitarbeiterAuswahlObsCol)
            {
                maGlobalIsZuschlagAktiv = GlobalIsZuschlagAktiv;
                if (GlobalIsZuschlagAktiv)
                {
                    Evrolor.Zeiterfassung.Data.Einstellungen.MitarbeiterEinstellungen mitarbeitereinstellungen = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                    if (mitarbeitereinstellungen.ZuschlagAktivMA.HasValue)
                    {
                        maGlobalIsZuschlagAktiv = mitarbeitereinstellungen.ZuschlagAktivMA.Value;
                    }
                }
                if (maGlobalIsZuschlagAktiv)
                {

                    // Only enabled employees reach this point. They have an entry from the summing
                    // loop unless the range held no month, in which case no row is written.
                    if (!BerichtMitMonatsSumme.TryGetValue(ma.ID, out tmpSummen)) { continue; }
                    // Target and actual are read once so that both they and their difference are
                    // written from the same values.
                    TimeSpan actSoll = tmpSummen["SollArbeitszeit"];
                    TimeSpan actIst = tmpSummen["Arbeitszeit"];

                    // Each data row gets the same gray grid as the headings, right alignment for
                    // figures and wrapped text. Font size is set twice, and the later paraSize of
                    // 9 wins.
                    IXLRange rDetais = excelws.Range(excelws.Cell(excelrow, 1).Address, excelws.Cell(excelrow, excelcol).Address);
                    excelws.Row(excelrow).Height = 22;
                    rDetais.Style.Font.FontSize = 10;
                    rDetais.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    rDetais.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                    rDetais.Style.Border.LeftBorderColor = col_gray;
                    rDetais.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                    rDetais.Style.Border.RightBorderColor = col_gray;
                    rDetais.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    rDetais.Style.Border.InsideBorderColor = col_gray;
                    rDetais.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    rDetais.Style.Border.TopBorderColor = col_gray;
                    rDetais.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    rDetais.Style.Border.BottomBorderColor = col_gray;
                    rDetais.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    rDetais.Style.Alignment.SetWrapText(true);
                    rDetais.Style.Font.FontSize = paraSize;
                    rDetais.Style.Font.FontName = "Arial";
                    rDetais.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                    // Name, personnel number and department are marked as text. Columns 4 to 21
                    // are given a number format below.
                    excelws.Range(excelws.Cell(excelrow, 1).Address, excelws.Cell(excelrow, 3).Address).DataType = XLDataType.Text;
                    // The number format has to match the kind of value written further down:
                    // decimal numbers in industry-hours mode, TimeSpan durations otherwise.
                    if (istIndustriestunden)
                    {
                        excelws.Range(excelws.Cell(excelrow, 4).Address, excelws.Cell(excelrow, excelcol).Address).DataType = XLDataType.Number;
                        excelws.Range(excelws.Cell(excelrow, 4).Address, excelws.Cell(excelrow, excelcol).Address).Style.NumberFormat.Format = "#,##0.00";
                    }
                    else
                    {
                        // The square brackets let the hour count go past 24, so a 160-hour total
                        // shows as "160:00" instead of wrapping around at whole days.
                        excelws.Range(excelws.Cell(excelrow, 4).Address, excelws.Cell(excelrow, excelcol).Address).Style.NumberFormat.Format = "[h]:mm";
                    }
                    excelws.Cell(excelrow, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    excelws.Cell(excelrow, 2).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    excelws.Cell(excelrow, 3).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);


                    // Department is read from the employee's OrgUnit.
                    excelws.Cell(excelrow, 1).Value = ma.FullName2;
                    excelws.Cell(excelrow, 2).Value = ma.PersonnelNumber;
                    excelws.Cell(excelrow, 3).Value = ma.OrgUnit.Name;
                    if (istIndustriestunden)
                    {
                        // TotalHours gives fractional hours: 7 hours 45 minutes gives 7.75, which
                        // the "#,##0.00" format shows as "7.75".
                        excelws.Cell(excelrow, 4).SetValue(actSoll.TotalHours);
                        excelws.Cell(excelrow, 5).SetValue(actIst.TotalHours);
                        // The balance is actual minus target over the whole range. Actual 170h
                        // with a 160h target gives 10.00, and the result is negative when work
                        // falls short.
                        excelws.Cell(excelrow, 6).SetValue((actIst - actSoll).TotalHours);
                        // Column 7 is the carry-over taken from the first month, and column 8 is
                        // the account balance of the last month.
                        excelws.Cell(excelrow, 7).SetValue(tmpSummen["UeberstundenUebertrag"].TotalHours);
                        excelws.Cell(excelrow, 8).SetValue(tmpSummen["StandardkontoAktuell"].TotalHours);
                        excelws.Cell(excelrow, 10).SetValue(tmpSummen["Nacht"].TotalHours);
                        excelws.Cell(excelrow, 11).SetValue(tmpSummen["Samstag"].TotalHours);
                        excelws.Cell(excelrow, 12).SetValue(tmpSummen["SamstagNacht"].TotalHours);
                        excelws.Cell(excelrow, 13).SetValue(tmpSummen["SamstagFeiertag"].TotalHours);
                        excelws.Cell(excelrow, 14).SetValue(tmpSummen["SamstagFeiertagNacht"].TotalHours);
                        excelws.Cell(excelrow, 15).SetValue(tmpSummen["Sonntag"].TotalHours);
                        excelws.Cell(excelrow, 16).SetValue(tmpSummen["SonntagNacht"].TotalHours);
                        excelws.Cell(excelrow, 17).SetValue(tmpSummen["SonntagFeiertag"].TotalHours);
                        excelws.Cell(excelrow, 18).SetValue(tmpSummen["SonntagFeiertagNact"].TotalHours);
                        excelws.Cell(excelrow, 19).SetValue(tmpSummen["Feiertag"].TotalHours);
                        excelws.Cell(excelrow, 20).SetValue(tmpSummen["FeiertagNacht"].TotalHours);
                        // Column 21 holds SaldoMonatTax, the summed parts for both flag values
                        // over the range.
                        excelws.Cell(excelrow, 21).SetValue(tmpSummen["SaldoMonatTax"].TotalHours);

                    }
                    else
                    {
                        // The TimeSpan values themselves are stored, and they display through the
                        // "[h]:mm" format set above.
                        excelws.Cell(excelrow, 4).SetValue(actSoll);
                        excelws.Cell(excelrow, 5).SetValue(actIst);
                        // A negative difference is stored as a negative duration, which shows
                        // because the workbook uses the 1904 date system.
                        excelws.Cell(excelrow, 6).SetValue(actIst - actSoll);
                        excelws.Cell(excelrow, 7).SetValue(tmpSummen["UeberstundenUebertrag"]);
                        excelws.Cell(excelrow, 8).SetValue(tmpSummen["StandardkontoAktuell"]);
                        excelws.Cell(excelrow, 10).SetValue(tmpSummen["Nacht"]);
                        excelws.Cell(excelrow, 11).SetValue(tmpSummen["Samstag"]);
                        excelws.Cell(excelrow, 12).SetValue(tmpSummen["SamstagNacht"]);
                        excelws.Cell(excelrow, 13).SetValue(tmpSummen["SamstagFeiertag"]);
                        excelws.Cell(excelrow, 14).SetValue(tmpSummen["SamstagFeiertagNacht"]);
                        excelws.Cell(excelrow, 15).SetValue(tmpSummen["Sonntag"]);
                        excelws.Cell(excelrow, 16).SetValue(tmpSummen["SonntagNacht"]);
                        excelws.Cell(excelrow, 17).SetValue(tmpSummen["SonntagFeiertag"]);
                        excelws.Cell(excelrow, 18).SetValue(tmpSummen["SonntagFeiertagNact"]);
                        excelws.Cell(excelrow, 19).SetValue(tmpSummen["Feiertag"]);
                        excelws.Cell(excelrow, 20).SetValue(tmpSummen["FeiertagNacht"]);
                        excelws.Cell(excelrow, 21).SetValue(tmpSummen["SaldoMonatTax"]);
                    }


                    excelrow += 1;
                }
            }
            // Saving writes the finished workbook to the temporary .xlsx path chosen at the start.
            excelwb.SaveAs(excelpfad);
            // The caller gets the file path, not the workbook object, under the key "excel".
            erg.Add("excel", excelpfad);
            return erg;
        }
    }
}
