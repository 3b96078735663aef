/*
 * Builds a one-page, landscape A4 Stimulsoft year calendar for the first employee in the parameter
 * map and returns it under the key "report". The method reads the year and the option flags from
 * the parameters and takes a header cell array and a three-dimensional month × day × slot cell
 * array. It then lays out a page header, a footer and a title band. A data band follows with a
 * grid of one header row and twelve month rows. Each day cell is stacked from an upper label
 * strip, a lower whole-day or half-day strip with optional hatching, and a transparent bordered
 * frame drawn last. Optional blocks go below the grid: leave figures, holiday periods, public
 * holidays and a legend. Each block takes a quarter of the page width, and cellStartX moves right
 * after every block that is emitted, so disabled blocks leave no gap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using ClosedXML.Excel;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using System.Linq;
using System.Reflection;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Values in berichtParameter are unboxed directly, so "Year" must be stored as int, each
        /// chk/print flag as bool, "sickdays" as double and "Legends" as
        /// List&lt;CellForBericht&gt;; any other stored type makes the cast throw
        /// InvalidCastException. Layout uses the absolute page coordinates of mainPage together
        /// with the class members headerZellenHoehe, zellenHoeheJahres and fontName. The result map
        /// holds either nothing or the finished StiReport; callers must check for the "report" key.
        /// </summary>
        private static StringHashMap JahresKalendarBericht(StringHashMap berichtParameter, StringHashMap i18N,
            string lang)
        {
            // Returned empty on both early exits (no "Mitarbeiter" key, or more than twelve months
            // in the data array), so an empty map means no report was built.
            StringHashMap result = new StringHashMap();

            // Only the presence of the key is checked; the collection is later indexed at [0], so
            // it must also contain at least one employee.
            if (!berichtParameter.ContainsKey("Mitarbeiter")) return result;

            // Used only to format the month names in the first grid column; an unknown culture
            // name makes the constructor throw CultureNotFoundException before any layout work
            // starts.
            var culture = new System.Globalization.CultureInfo(lang);

            // yearStart and yearEnd bound the public-holiday query and filter the holiday-period
            // dates; selectionYear also drives the days-per-month check in the grid.
            int selectionYear = (int)berichtParameter.Value("Year");
            DateTime yearStart = new DateTime(selectionYear, 1, 1);
            DateTime yearEnd = new DateTime(selectionYear, 12, 31);

            var borrowedTimes = (bool)berichtParameter.Value("chkIgnoreApplicationEntries2");
            // These flags only decide which blocks appear below the grid; the grid itself is
            // always built. printSickLeave matters only when printLeaveTable is also set, because
            // the sick-days line lives inside the leave block.
            var printSickLeave = (bool)berichtParameter.Value("chkPrintSickLeave");
            var printHolidays = (bool)berichtParameter.Value("chkPrintHolidays");
            var printLegend = (bool)berichtParameter.Value("chkPrintLegend2");
            var printLeaveTable = (bool)berichtParameter.Value("chkPrintLeaveTable");
            var printStellvertretungen = (bool) berichtParameter.Value("printStellvetretung");

            // Only the first employee of the collection is reported; any further entries are
            // ignored by this method.
            Mitarbeiter selectedEmployees =
                ((ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter"))[0];
            // Header text for the left half of the page header; OrgUnit must be non-null or
            // building this string throws.
            string text = SuiteI18N.Res("TxtOverviewYear") + " - " + selectedEmployees.FullName + " (" +
                          selectedEmployees.OrgUnit.Name + ")";

            // The length of this array fixes the number of day columns and therefore the column
            // width computed further down.
            CellForBericht[] cellsHeader = GetHeaderDataForJahreBericht();
            // Indexed below as [month, day, slot], where slot 0 fills the upper label strip of a
            // day cell and slot 1 the lower strip; the first dimension must not exceed 12 and the
            // second should hold one entry per day column.
            CellForBericht[,,] cellsData = GetDataForJahreBericht(ref berichtParameter);

            Bericht bericht = new Bericht { Report = new StiReport() };

            // A newly created StiReport already contains one page, which becomes the single page
            // every component here is placed on.
            StiPage mainPage = bericht.Report.Pages[0];
            mainPage.PaperSize = PaperKind.A4;
            mainPage.Orientation = StiPageOrientation.Landscape;

            // The title band prints once at the top of the report, while the page header and
            // footer repeat on each page; their heights reserve the vertical space that their
            // children use.
            StiPageHeaderBand pageHeader = new StiPageHeaderBand { Height = headerZellenHoehe, Name = "PageHeaderBand" };
            StiReportTitleBand titleBand = new StiReportTitleBand { Height = headerZellenHoehe, Name = "TitleBand" };
            StiPageFooterBand pageFooter = new StiPageFooterBand { Height = 0.75, Name = "PageFooterBand" };
            mainPage.Components.Add(titleBand);
            mainPage.Components.Add(pageHeader);
            mainPage.Components.Add(pageFooter);

            StiText txt = new StiText();
            txt.Height = headerZellenHoehe;
            txt.Text = text;
            txt.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            txt.Font = new Font(fontName, 12);
            txt.Border.Style = Stimulsoft.Base.Drawing.StiPenStyle.Solid;
            txt.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.Bottom;
            txt.Border.Color = Color.FromArgb(70, 130, 180);
            // The employee text takes the left half of the header and txt2 the right half, so the
            // two texts meet exactly in the middle of the page.
            txt.Width = mainPage.Width / 2;
            txt.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Center;
            pageHeader.Components.Add(txt);

            var titel = AbteilungService.GetOrganisationName(0);
            // Right half of the page header: same colour, font and bottom border as the left text,
            // right-aligned, starting at half the page width.
            var txt2 = new StiText(new Stimulsoft.Base.Drawing.RectangleD(mainPage.Width / 2d, 0, mainPage.Width / 2d, headerZellenHoehe));
            txt2.Text = titel;
            txt2.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            txt2.Font = new Font(fontName, 12);
            txt2.Border.Style = Stimulsoft.Base.Drawing.StiPenStyle.Solid;
            txt2.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.Bottom;
            txt2.Border.Color = Color.FromArgb(70, 130, 180);
            txt2.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            txt2.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Center;
            pageHeader.Components.Add(txt2);

            // Footer line with the program title and the executing assembly's major.minor.build
            // version, centred across the full page width below the page number.
            var copyR = new StiText();
            copyR.Left = 0;
            copyR.Height = 0.29;
            copyR.Width = mainPage.Width;
            copyR.Top = 0.45;
            copyR.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Center;
            copyR.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
            copyR.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.LightSteelBlue);
            var version = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
            copyR.Text.Value = (string)i18N.Value("I18N.Programtitle") + " " + version;

            // These fixed offsets do not follow mainPage.Width: the right edge lies at 21.08 +
            // 6.57 = 27.65, just inside the 27.7-wide footer line, so both must be changed
            // together if paper size or margins change.
            var seitenzahl = new StiText();
            seitenzahl.Left = 21.08;
            seitenzahl.Height = 0.53;
            seitenzahl.Width = 6.57;
            seitenzahl.Top = 0.08;
            seitenzahl.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            seitenzahl.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
            seitenzahl.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Black);
            // The footer text comes straight from the i18N map, so page-number formatting is
            // defined by that resource and not by code here.
            seitenzahl.Text = (string)i18N.Value("I18N.LblBerichtFooterSeitenzahl");

            var lineHor = new StiHorizontalLinePrimitive();
            lineHor.Name = "HorizontalFooterLine";
            lineHor.Color = Color.Gray;
            lineHor.Left = 0;
            lineHor.Width = 27.7;
            lineHor.Size = 1.0f;

            pageFooter.Components.Add(copyR);
            pageFooter.Components.Add(seitenzahl);
            pageFooter.Components.Add(lineHor);

            // Title-band row: the creator label starts at half the page width and its value 1.8
            // further right. The print-date label ends 2.8 before the right edge, where its value
            // begins. With a page width of 27.7 this puts the date label at 23.1–24.9 and the
            // value at 24.9–27.7.
            var erstellerTitel = new StiText();
            erstellerTitel.Name = "ErstellerTitle";
            erstellerTitel.Left = mainPage.Width / 2;
            erstellerTitel.Height = 0.34;
            erstellerTitel.Text = (string)i18N.Value("I18N.LblBerichtErstellerDP");
            erstellerTitel.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            erstellerTitel.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
            erstellerTitel.Width = 1.8;
            erstellerTitel.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;

            var druckdatumTitel = new StiText();
            druckdatumTitel.Name = "DruckdatumTitle";
            druckdatumTitel.Left = mainPage.Width - 1.8 - 2.8;
            druckdatumTitel.Height = 0.34;
            druckdatumTitel.Text = (string)i18N.Value("I18N.Druckdatum");
            druckdatumTitel.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            druckdatumTitel.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
            druckdatumTitel.Width = 1.8;
            druckdatumTitel.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
            druckdatumTitel.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;

            // The selected year appears at the left of the title band in the first quarter of the
            // page width, above the grid.
            var jahrText = new StiText();
            jahrText.Height = 0.4;
            jahrText.Text = SuiteI18N.Res("DialogBerichteLblJahr") + ": " + selectionYear;
            jahrText.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            jahrText.Font = new Font(fontName, 10, System.Drawing.FontStyle.Bold);
            jahrText.Width = mainPage.Width / 4;
            jahrText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
            jahrText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;

            titleBand.Components.Add(jahrText);
            titleBand.Components.Add(erstellerTitel);
            titleBand.Components.Add(druckdatumTitel);

            var erstellerWert = new StiText();
            erstellerWert.Name = "ErstellerValue";
            erstellerWert.Left = mainPage.Width / 2 + 1.8;
            erstellerWert.Height = 0.34;
            // The creator shown is whoever is currently logged in, not the employee the calendar
            // is about.
            erstellerWert.Text.Value = MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            erstellerWert.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            erstellerWert.Font = new Font(fontName, 8.25f);
            erstellerWert.Width = 5.2;
            erstellerWert.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;

            var druckdatumWert = new StiText();
            druckdatumWert.Name = "DruckdatumValue";
            druckdatumWert.Left = mainPage.Width - 2.8;
            druckdatumWert.Height = 0.34;
            // Print date and time are formatted with the current thread culture, not the lang
            // culture used for the month names.
            druckdatumWert.Text.Value = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            druckdatumWert.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
            druckdatumWert.Font = new Font(fontName, 8.25f);
            druckdatumWert.Width = 2.8;
            druckdatumWert.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
            druckdatumWert.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;

            titleBand.Components.Add(erstellerWert);
            titleBand.Components.Add(druckdatumWert);

            // All grid cells and the blocks below it are children of this band and are placed with
            // absolute X/Y offsets inside it. Their positions come from zellenHoeheJahres
            // multiples and the 0.35 strip height, not from stacking.
            StiDataBand db = new StiDataBand();
            db.Height = zellenHoeheJahres * 12;
            db.Name = "DataBand";
            mainPage.Components.Add(db);

            // The first 2 units are kept for the month-name column and the rest is shared evenly
            // by the header cells, rounded to two decimals. With a page width of 27.7 and 31
            // headers: 25.7 / 31 = 0.829… → 0.83, so the last column ends at 2 + 31 × 0.83 =
            // 27.73.
            double zellenWidth = (mainPage.Width - 2) / cellsHeader.Length;
            zellenWidth = Math.Round(zellenWidth, 2);
            double cellStartX = 2;
            for (int i = 0; i < cellsHeader.Length; i++)
            {
                CellForBericht cell = cellsHeader[i];

                // Header cells occupy row 0 (Y = 0); month rows start one row height lower.
                StiText cellheader = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, 0, zellenWidth, zellenHoeheJahres));
                cellheader.Font = new Font(fontName, 8);
                cellheader.Text.Value = cell.TextL;
                cellheader.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Center;
                cellheader.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Center;
                // Concatenation, not addition: with 31 headers and i = 5 the name is
                // "HeaderText315". Because Length is constant, the names stay distinct within one
                // report.
                cellheader.Name = "HeaderText" + cellsHeader.Length + i;

                cellheader.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Transparent);
                cellheader.Border = new Stimulsoft.Base.Drawing.StiBorder(Stimulsoft.Base.Drawing.StiBorderSides.All,
                    Color.Blue, 1, Stimulsoft.Base.Drawing.StiPenStyle.Solid);

                db.Components.Add(cellheader);
                cellStartX += zellenWidth;
            }

            // cellStartY outlives both loops: its last value from the grid is the base Y for all
            // blocks below it.
            double cellStartY = 0;



            int monthNumber;
            // monthNumber is zero-based; one data-band row is emitted per entry of the first array
            // dimension.
            for (monthNumber = 0; monthNumber < cellsData.GetLength(0); monthNumber++)
            {
                // Once a thirteenth month is reached, the method leaves with the still empty
                // result map, so no report at all is handed back for such data.
                if (monthNumber > 11) return result;
                // Row Y is (monthNumber + 1) × zellenHoeheJahres because row 0 holds the day
                // headers; March (monthNumber 2) starts at 3 × zellenHoeheJahres.
                cellStartY = ((monthNumber + 1) * zellenHoeheJahres);
                StiText monthText =
                    new StiText(new Stimulsoft.Base.Drawing.RectangleD(0, cellStartY, 2, zellenHoeheJahres));
                monthText.Font = new Font(fontName, 8);
                monthText.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Transparent);
                monthText.Border =
                    new Stimulsoft.Base.Drawing.StiBorder(Stimulsoft.Base.Drawing.StiBorderSides.All, Color.Blue, 1, Stimulsoft.Base.Drawing.StiPenStyle.Solid);
                monthText.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Black);
                monthText.WordWrap = true;

                // The year 2010 only serves to build a valid date; just the month name is used,
                // formatted in the requested culture, e.g. "März" for month 3 with "de-DE".
                monthText.Text.Value = new DateTime(2010, monthNumber + 1, 1).ToString("MMMM", culture);
                monthText.Name = "DataText_" + monthNumber + "_Name";
                monthText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                monthText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                db.Components.Add(monthText);

                // Each month row starts again right of the 2-unit month-name column.
                cellStartX = 2;
                DateTime currentDate;
                for (int i = 0; i < cellsData.GetLength(1); i++)
                {
                    // Columns past the month's length are skipped, e.g. days 29–31 in February
                    // 2023 and day 31 in April. These are always trailing columns, so not
                    // advancing cellStartX for them shifts nothing, and the cells stay empty.
                    if (i + 1 > DateTime.DaysInMonth(selectionYear, monthNumber + 1)) continue;
                    currentDate = new DateTime(selectionYear, monthNumber + 1, i + 1);
                    // Slot 0 supplies the background of the whole cell and the text of its upper
                    // strip.
                    CellForBericht cell = cellsData[monthNumber, i, 0];

                    cellStartY = ((monthNumber + 1) * zellenHoeheJahres);



                    // && binds tighter than ||, so this is true for days after RetirementDate or
                    // before EntryDate. A null date on either side disables that side of the
                    // check. Such days get a grey lower strip instead of the slot-1 content.
                    if (selectedEmployees.RetirementDate != null && currentDate > selectedEmployees.RetirementDate.Value ||
                        (selectedEmployees.EntryDate != null && currentDate < selectedEmployees.EntryDate.Value))
                    {
                        // The grey strip covers only the lower half (offset 0.35, height 0.35),
                        // which is the same area the slot-1 content would use.
                        StiText greyBackgourReq = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + 0.35, zellenWidth, 0.35));
                        greyBackgourReq.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.LightGray);
                        greyBackgourReq.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                        greyBackgourReq.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;

                        db.Components.Add(greyBackgourReq);
                    }

                    // The full-cell background is added before the label and the strips, so those
                    // later components lie above it in drawing order.
                    StiText dataText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth, zellenHoeheJahres));

                    dataText.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.BackgroundL);
                    db.Components.Add(dataText);
                    // Upper label strip, 0.35 high, with slot 0's text, font size, style and
                    // foreground colour over a transparent brush so the background stays visible.
                    StiText eventName = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth, 0.35));
                    eventName.Font = new Font(fontName, cell.fontSize, cell.fontStyle);
                    eventName.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Transparent);
                    eventName.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.ForegroundL);
                    eventName.WordWrap = true;
                    eventName.Text.Value = cell.TextL;
                    // Names follow "DataText_<month>_<day>_<slot>" with zero-based month and day,
                    // e.g. "DataText_1_27_0" for February 28.
                    eventName.Name = "DataText_" + monthNumber + "_" + i + "_" + 0;
                    eventName.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    eventName.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    db.Components.Add(eventName);

                    // From here on the cell describes the lower strip (slot 1), which starts 0.35
                    // below the top of the row.
                    cell = cellsData[monthNumber, i, 1];

                    cellStartY = ((monthNumber + 1) * zellenHoeheJahres) + 0.35;

                    // The exact negation of the grey-strip condition above, so slot-1 content is
                    // drawn only for days within the employment period and never on top of a grey
                    // strip.
                    if (!((selectedEmployees.RetirementDate != null && currentDate > selectedEmployees.RetirementDate.Value) ||
                        (selectedEmployees.EntryDate != null && currentDate < selectedEmployees.EntryDate.Value)))
                    {
                        // A whole-day entry fills the lower strip across the full column width.
                        // Otherwise the left and right halves are filled separately, depending on
                        // IsMorning and IsAfternoon.
                        if (cell.isGanzday)
                        {
                            StiText ganztag = new StiText(
                                new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth, 0.35));
                            ganztag.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.BackgroundL);
                            ganztag.Text.Value = cell.TextL;
                            ganztag.Font = new Font(fontName, cell.fontSize, System.Drawing.FontStyle.Bold);
                            ganztag.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.ForegroundL);
                            ganztag.WordWrap = true;
                            ganztag.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                            ganztag.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
                            db.Components.Add(ganztag);
                        }
                        else
                        {
                            // Left half of the lower strip, with TextL. When IsStellvertreterL is
                            // set it gets a black forward-diagonal hatch instead of the plain
                            // BackgroundL fill.
                            if (cell.IsMorning)
                            {
                                StiText morgen = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth / 2, 0.35));
                                morgen.Text.Value = cell.TextL;
                                morgen.Font = new Font(fontName, cell.fontSize, System.Drawing.FontStyle.Bold);
                                morgen.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.ForegroundL);
                                morgen.WordWrap = true;
                                morgen.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                                morgen.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
                                if (cell.IsStellvertreterL)
                                {
                                    var stell = new Stimulsoft.Base.Drawing.StiHatchBrush(
                                        System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, Color.Black,
                                        cell.BackgroundR);
                                    morgen.Brush = stell;
                                }
                                else
                                {
                                    morgen.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.BackgroundL);
                                }
                                db.Components.Add(morgen);

                            }
                            // Right half, starting at cellStartX + zellenWidth / 2, with TextR and
                            // BackgroundR; the text colour still comes from ForegroundL.
                            if (cell.IsAfternoon)
                            {
                                StiText afternoon = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX + (zellenWidth / 2), cellStartY, zellenWidth / 2, 0.35));
                                afternoon.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.BackgroundR);
                                afternoon.Text.Value = cell.TextR;
                                afternoon.Font = new Font(fontName, cell.fontSize, System.Drawing.FontStyle.Bold);
                                afternoon.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.ForegroundL);
                                afternoon.WordWrap = true;
                                afternoon.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                                afternoon.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
                                db.Components.Add(afternoon);
                            }
                        }

                        // These hatch overlays are checked independently of isGanzday, IsMorning
                        // and IsAfternoon. A whole-day cell can therefore still receive hatched
                        // halves, and a morning cell with IsStellvertreterL gets a second hatched
                        // component over the first.
                        if (cell.IsStellvertreterL)
                        {
                            StiText morgen = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth / 2, 0.35));
                            morgen.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                            morgen.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
                            var stell = new Stimulsoft.Base.Drawing.StiHatchBrush(
                                System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, Color.Black,
                                cell.BackgroundR);
                            morgen.Brush = stell;
                            db.Components.Add(morgen);
                        }

                        // Right-half hatch overlay, independent of IsStellvertreterL, so both
                        // halves can be hatched for the same day.
                        if (cell.IsStellvertreterR)
                        {
                            StiText afternoon = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX + (zellenWidth / 2), cellStartY, zellenWidth / 2, 0.35));
                            afternoon.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                            afternoon.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
                            var stell = new Stimulsoft.Base.Drawing.StiHatchBrush(
                                System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, Color.Black,
                                cell.BackgroundR);
                            afternoon.Brush = stell;
                            db.Components.Add(afternoon);
                        }
                    }

                    // Y is reset to the top of the row so the border frame spans the full cell
                    // height.
                    cellStartY = ((monthNumber + 1) * zellenHoeheJahres);
                    // The transparent frame is added last for each day, so its blue border is
                    // drawn over the background, the label and every strip.
                    StiText borderText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, zellenWidth, zellenHoeheJahres));
                    borderText.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Transparent);


                    borderText.Border =
                        new Stimulsoft.Base.Drawing.StiBorder(Stimulsoft.Base.Drawing.StiBorderSides.All, Color.Blue, 1, Stimulsoft.Base.Drawing.StiPenStyle.Solid);
                    db.Components.Add(borderText);

                    // Columns advance by the rounded width, so cell positions accumulate that
                    // rounding across the row.
                    cellStartX += zellenWidth;
                }
            }

            // The blocks below the grid start at the left page edge. Their top is three strip
            // heights (1.05) below the Y of the last month row: after a full twelve-row grid that
            // is 12 × zellenHoeheJahres + 1.05.
            cellStartX = 0;
            cellStartY += 0.35 * 3;

            #region Urlaubsinfo
            // Urlaubsinfo
            const double spacerText = 0.3181818181818181;
            int zeilenCounter = 1;
            if (printLeaveTable)
            {
                // Leave figures for the selected employee and year, evaluated up to the end of
                // that year; every line of the block reads one property of this statistic.
                VacationYearStatistics statistik =
                    MitarbeiterService.GetVacationYearStatisticsForUserWithID(selectedEmployees.ID, selectionYear,
                        AbsenceManagementUtil.EndOfYear(selectionYear));

                // Read only when the leave table is printed, so "sickdays" is needed only in that
                // case.
                var sickDays = (double)berichtParameter.Value("sickdays");

                // Block heading at the block's top Y; the leave lines below it start with
                // zeilenCounter = 1.
                StiText urlaub = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, mainPage.Width / 4, 0.35));
                urlaub.Text = SuiteI18N.Res("DialogJahresBerichteUrlaubsdatenOhne") + "(" + selectionYear + "):";
                urlaub.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                urlaub.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                urlaub.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                urlaub.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(urlaub);

                // text is reused for each line; every figure is appended with default number
                // formatting after its localised label.
                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblAnnualLeave") + ": " + statistik.AnnualLeave;
                
                // Each line is a quarter page wide and 0.35 high and is placed via zeilenCounter.
                // Incrementing the counter after each Add keeps the lines stacked in code order.
                StiText anspruchstext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                anspruchstext.Text = text;
                anspruchstext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                anspruchstext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                anspruchstext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                anspruchstext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(anspruchstext);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblSpecialLeave") + ": " + statistik.SpecialLeave;
                
                var specialtext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                specialtext.Text = text;
                specialtext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                specialtext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                specialtext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                specialtext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(specialtext);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblAvaliable") + ": " +
                       statistik.CarriedLeave;

                var availabletext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                availabletext.Text = text;
                availabletext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                availabletext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                availabletext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                availabletext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(availabletext);
                zeilenCounter++;


                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblAnspruch") + ": " +
                       statistik.LeaveEntitlement;

                var anspruchAvailabletext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                anspruchAvailabletext.Text = text;
                anspruchAvailabletext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                anspruchAvailabletext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                anspruchAvailabletext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                anspruchAvailabletext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(anspruchAvailabletext);
                zeilenCounter++;


                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblPaidPrevYear") + ": " +
                       statistik.LeavePaidBeforeExpiry;

                var prevtext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                prevtext.Text = text;
                prevtext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                prevtext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                prevtext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                prevtext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(prevtext);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblPaydLeave") + ": " +
                       statistik.LeavePaidAfterExpiry;

                var paidtext = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                paidtext.Text = text;
                paidtext.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                paidtext.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                paidtext.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                paidtext.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(paidtext);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblVerbraucht") + ": " +
                              statistik.LeaveSubtractionsApprovedEndYear;
                            
                var verbraucht = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                verbraucht.Text = text;
                verbraucht.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                verbraucht.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                verbraucht.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                verbraucht.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(verbraucht);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblBeantragt") + ": " +
                              statistik.LeaveSubtractionsRequestedEndYear;
                            
                var beantragt = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                beantragt.Text = text;
                beantragt.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                beantragt.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                beantragt.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                beantragt.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(beantragt);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblAktuell") + ": " +
                              statistik.LeaveRemaining;
                            
                var aktuell = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                aktuell.Text = text;
                aktuell.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                aktuell.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                aktuell.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                aktuell.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(aktuell);
                zeilenCounter++;

                text = SuiteI18N.Res("DialogMitarbeiterInformationenLblExpired") + ": " +
                              statistik.ExpiredLeave;
                            
                var expired = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                expired.Text = text;
                expired.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                expired.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                expired.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                expired.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(expired);
                zeilenCounter++;
                // The sick-days line is appended as the last line of the leave block, only when
                // both printLeaveTable and printSickLeave are set.
                if (printSickLeave)
                {

                    text = SuiteI18N.Res("DialogMitarbeiterInformationenLblKrank") + ": " +
                           sickDays;

                    var krank = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                    krank.Text = text;
                    krank.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                    krank.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                    krank.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    krank.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    db.Components.Add(krank);
                    zeilenCounter++;
                }
                // The next block starts at the second quarter. When the leave table is off,
                // cellStartX stays 0 and the holiday block moves to the left edge.
                cellStartX = mainPage.Width / 4;
            }
            #endregion

            #region Feiertage
            if (printHolidays)
            {
                // Public holidays between January 1 and December 31 of the selected year, listed
                // later in the next quarter after the holiday periods.
                List<CalendarDate> holidays = MitarbeiterService.GetAllHolidaysOfUser(selectedEmployees.ID, yearStart, yearEnd);

                var feriertermineTitelText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, mainPage.Width / 4, 0.35));
                feriertermineTitelText.Text = (string)i18N.Value("I18N.DialogJahresBerichteFerientermine");
                feriertermineTitelText.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                feriertermineTitelText.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                feriertermineTitelText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                feriertermineTitelText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(feriertermineTitelText);

                // Holiday periods come from the user-defined date lists. The list to use is found
                // by matching the employee's region name against the list names below.
                DateListCollection userDefList = DateListService.GetUserDefinedDateLists();
                Datelist ferintermine = new Datelist();

                // This overwrites DefaultHolidayDateList on the passed employee's AbsUser, so the
                // change stays on that object after the report is built.
                selectedEmployees.AbsUser.DefaultHolidayDateList = MitarbeiterService.GetRegionOfUser(selectedEmployees.ID);

                // With a blank region name no list is searched and ferintermine keeps the empty
                // Datelist created above.
                if (!string.IsNullOrWhiteSpace(selectedEmployees.AbsUser.DefaultHolidayDateList.DateListName))
                {
                    // Underscores and hyphens both become spaces before comparing, so a region
                    // "A_B" matches a list named "X A-B". The match is a case-sensitive substring
                    // test. The first list that matches and has at least one date in the selected
                    // year is used, and the others are ignored.
                    string alias = selectedEmployees.AbsUser.DefaultHolidayDateList.DateListName.Replace('_', ' ').Replace('-', ' ');
                    foreach (Datelist temp in userDefList)
                    {
                        if (temp.DateListName.Replace('_', ' ').Replace('-', ' ').Contains(alias))
                        {
                            if (temp.Dates.Exists(d => d.DateValue.Year == selectionYear))
                            {
                                ferintermine = temp;
                                break;
                            }
                        }
                    }
                }

                // Groups the in-year dates by Name: each group is a CalendarDateList whose first
                // item's Name is the key. A date joins the first group with the same name,
                // otherwise it starts a new group, so groups keep their first-seen order.
                var sortierteFerientermine = new List<CalendarDateList>();
                foreach (CalendarDate item in ferintermine.Dates)
                {
                    if (item.DateValue >= yearStart && item.DateValue <= yearEnd)
                    {
                        var newItem = new CalendarDateList();
                        // A single-element list is used so the date can be appended to an existing
                        // group with AddRange or added as a new group.
                        newItem.Add(item);
                        var itemAdd = false;
                        foreach (CalendarDateList list2 in sortierteFerientermine)
                        {
                            if (list2[0].Name == item.Name)
                            {
                                list2.AddRange(newItem);
                                itemAdd = true;
                                break;
                            }
                        }
                        if (!itemAdd)
                        {
                            sortierteFerientermine.Add(newItem);
                        }
                    }
                }
                int ferienterminCounter = 1;
                double spacer = 0;

                var width = mainPage.Width / 4 - spacerText;
                var startheight = cellStartY + (spacerText * 1.5);
                // Each group is sorted first, and its first and last dates are shown as one range.
                // Dates between them are not checked, so two separate periods with the same name
                // appear as a single range spanning both.
                foreach (List<CalendarDate> list3 in sortierteFerientermine)
                {
                    list3.Sort();
                    text = list3[0].DateValue.ToShortDateString() + " - " + list3[list3.Count - 1].DateValue.ToShortDateString() + ": " + list3[0].Name;
                    // The printed width is estimated as 0.13 per character, which gives the box
                    // one, two or three spacerText rows. With a page width of 27.7, width = 6.925
                    // − 0.318 = 6.607; a 60-character entry estimates 7.8, which is above 6.607
                    // but below 13.2, so it gets two rows.
                    if ((text.Length * 0.13) > width * 2)
                    {
                        spacer = spacerText * 3;
                    }
                    else if ((text.Length * 0.13) > width)
                    {
                        spacer = spacerText * 2;
                    }
                    else
                    {
                        spacer = spacerText;
                    }

                    StiText termin = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, startheight, width, spacer));
                    termin.Text = text;
                    termin.WordWrap = true;
                    termin.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                    termin.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                    termin.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    termin.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    db.Components.Add(termin);

                    // startheight advances by the chosen box height, so wrapped entries push later
                    // entries down instead of overlapping them.
                    startheight += spacer;
                    ferienterminCounter++;
                }
                // The public-holiday list goes into the next quarter, at the same top Y as the
                // period heading.
                cellStartX += mainPage.Width / 4;

                var feierText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, mainPage.Width / 4, 0.35));
                feierText.Text = (string)i18N.Value("I18N.DialogJahresBerichteFeiertage");

                feierText.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                feierText.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                feierText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                feierText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(feierText);

                // One line per public holiday, pitched at spacerText without a length estimate, so
                // long names are not given extra rows.
                zeilenCounter = 1;
                foreach (CalendarDate item in holidays)
                {
                    var Feiertag = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText) + (spacerText / 2), mainPage.Width / 4, 0.35));
                    Feiertag.Text = item.DateValue.ToShortDateString() + ": " + item.Name;
                    Feiertag.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                    Feiertag.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                    Feiertag.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    Feiertag.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    db.Components.Add(Feiertag);

                    zeilenCounter++;
                }
                // The legend, if printed, takes the quarter after the public holidays.
                cellStartX = cellStartX + (mainPage.Width / 4);
            }

            #endregion

            #region Legende

            if (printLegend)
            {
                // The legend restarts its own row count and ignores the positions of the blocks to
                // its left.
                zeilenCounter = 1;
                var textLegende = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY, mainPage.Width / 4, 0.35));
                textLegende.Text = (string)i18N.Value("I18N.DialogJahresBerichteLegende");
                textLegende.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.FromArgb(70, 130, 180));
                textLegende.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                textLegende.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                textLegende.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                db.Components.Add(textLegende);

                // "Legends" is read only when the legend is printed. Each entry shows its TextL in
                // black on its BackgroundL, so the legend colours match the day-cell backgrounds.
                foreach (CellForBericht cell in (List<CellForBericht>)berichtParameter.Value("Legends"))
                {
                    // Legend rows use twice the spacing of the other blocks: Y = cellStartY + n ×
                    // 2 × spacerText − spacerText / 2. Row 1 sits 1.5 × spacerText below the
                    // heading and row 2 at 3.5 × spacerText. Each box is an eighth of the page
                    // wide.
                    var legendenText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText * 2) - (spacerText / 2), mainPage.Width / 8, 0.35));
                    legendenText.Text = cell.TextL;
                    legendenText.TextBrush = new Stimulsoft.Base.Drawing.StiSolidBrush(Color.Black);
                    legendenText.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(cell.BackgroundL);
                    legendenText.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                    legendenText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    legendenText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    db.Components.Add(legendenText);

                    zeilenCounter++;
                }
                // Appends one more legend row after the list entries, showing the same black
                // forward-diagonal hatch used on the day cells over a transparent background.
                if (printStellvertretungen)
                {
                    var legendenText = new StiText(new Stimulsoft.Base.Drawing.RectangleD(cellStartX, cellStartY + (zeilenCounter * spacerText * 2) - (spacerText / 2), mainPage.Width / 8, 0.35));
                    legendenText.Text = SuiteI18N.Res("DialogMitarbeiterTab1BoxStellvertretungen");
                    var stell = new Stimulsoft.Base.Drawing.StiHatchBrush(
                        System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, Color.Black,
                        Color.Transparent);
                    legendenText.Brush = stell;
                    legendenText.Font = new Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
                    legendenText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top;
                    legendenText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                    db.Components.Add(legendenText);

                    zeilenCounter++;
                }


            }

            #endregion

            // The report is only assembled here and not rendered or exported; the caller takes it
            // from the "report" key.
            result.Add("report", bericht.Report);
            return result;
        }
    }
}
