/*
 * Builds a Stimulsoft report that lays out a monthly calendar of employees as absolute-positioned
 * text boxes on one A4 landscape page template. The report has one data band per requested month,
 * and each band holds its own column header row and then one row per employee. Layout data comes
 * from GetHeaderDataForMontatsBericht and GetDataForMonatsBericht as arrays indexed by month, and
 * the check-box flags in berichtParameter switch optional columns, organization unit banners,
 * shading and an optional legend band. The finished StiReport is returned to the caller inside a
 * StringHashMap under the key "report".
 */
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Microsoft.Win32;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Base.Drawing;
using EvroLor.Utils;
using Evrolor.Suite.Core;
using ClosedXML.Excel;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService {

        /// <summary>
        /// Reads the options, the start month and the employee collection from berichtParameter,
        /// and computes the column widths once for all months. It then fills one StiDataBand per
        /// month and can add a legend band at the end. The caller gets back a new map holding only
        /// the report, or an empty map when no "Mitarbeiter" entry was supplied. All positions and
        /// widths are in the report's page units and are relative to the band being filled.
        /// </summary>
        private static StringHashMap BerichtMonatsKalendar_pdf(
            StringHashMap berichtParameter,
            StringHashMap i18N,
            CultureInfo culture)
        {
            // Width of the employee name column; it is also the base value ColW_Org that the left
            // width is built from.
            const double colWidthPlan = 3.4;
            const double colWOSaldo = 1.25;
            const double colUrlaub = 1.0;
            const double colRUResturlaub = 1.0;
            const double colWidthBottom = 0.5;
            // The fixed columns always start from this width and grow with each optional column.
            // With all three options on, the total is 3.4 + 1.0 + 1.0 + 1.25 = 6.65.
            const double ColW_Org = 3.4;
            // Height of the month caption above the header row, which is printed only when more
            // than one month is requested.
            const double hVorlagen = 0.45;
            double xPos;

            // Stays empty on the early return, so a caller that checks for "report" can tell that
            // nothing was built.
            StringHashMap returnBerichtParameter = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                return returnBerichtParameter;
            }

            // Each flag is unboxed straight to bool, so every one of these keys must hold a boxed
            // bool or the cast throws InvalidCastException.
            bool printLegend = (bool)berichtParameter.Value("chkPrintLegend");
            bool printOrganizationUnits = (bool)berichtParameter.Value("chkDisplayOrgUnits");
            bool SpaltenUrlaub = (bool)berichtParameter.Value("chkLeaveColumn");
            bool SpaltenRUUrlaub = (bool)berichtParameter.Value("chkRemLeaveColumn");
            bool printSubstitutes = (bool)berichtParameter.Value("chkPrintSubstitutes");
            // Plain blanks the remaining-leave values and suppresses the substitutes legend entry;
            // the shading of the day cells is unaffected.
            bool Plain = (bool)berichtParameter.Value("chkPlain");
            bool printPersonalid = (bool)berichtParameter.Value("chkDisplayPersonalNumber");


            // Year and month are unboxed as int and together fix the first day of the first month
            // printed.
            int SelectYear = (int)berichtParameter.Value("SelectYear");
            // The month count is boxed as a double, so it must be unboxed as double first and then
            // truncated to int; a stored 3.0 becomes 3.
            int monthCount = (int)(double)berichtParameter.Value("MonatAnzahl");
            int SelectMonth = (int)berichtParameter.Value("SelectMonth");
            ObservableCollection<Mitarbeiter> mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");


            string title = (string)berichtParameter.Value("CustomTitle");

            // colWidthName and colWidthLeft receive identical increments below, so both end up as
            // the total width of all non-day columns, including the remaining-leave column on the
            // right.
            double colWidthName = ColW_Org;
            double colWidthLeft = ColW_Org;

            // Each enabled optional column widens the fixed area, which leaves less room for the
            // day columns computed inside the loop.
            if (SpaltenUrlaub)
            {
                colWidthLeft += colUrlaub;
                colWidthName += colUrlaub;
            }

            if (SpaltenRUUrlaub)
            {
                colWidthLeft += colRUResturlaub;
                colWidthName += colRUResturlaub;
            }


            // The personal number column borrows the width constant colWOSaldo (1.25).
            if (printPersonalid)
            {
                colWidthLeft += colWOSaldo;
                colWidthName += colWOSaldo;
            }

            // Throws ArgumentOutOfRangeException if SelectMonth is outside 1 to 12; later months
            // are derived from this date with AddMonths, so a range can cross into the next year.
            DateTime start = new DateTime(SelectYear, SelectMonth, 1);

            // aHeader[month, day] holds the text and background for each day's column header.
            CellForBericht[,] aHeader = GetHeaderDataForMontatsBericht(berichtParameter);
            // aData[month, employee, slot] holds the row cells. Slot 0 is leave at month start, 1
            // is the personal number, 2 is the name with the org unit text in TextR and its
            // orgUnitId, 3 is remaining leave, and slot 4 onwards is one slot per day. The map is
            // passed by ref and is read again afterwards for "Legends".
            CellForBericht[,,] aData = GetDataForMonatsBericht(ref berichtParameter);

            Bericht bericht = new Bericht();
            StiReport report = new StiReport();

            bericht.Report = report;

            // All bands are added to this single page; page breaks between months come from the
            // band settings, not from extra pages.
            StiPage page = bericht.Report.Pages[0];
            page.PaperSize = PaperKind.A4;
            page.Orientation = StiPageOrientation.Landscape;

            // The page header and footer are set once and repeat on every printed page.
            SetupHeader(page, title, i18N, culture, monthCount, start);
            SetupFooter(page, i18N);

            double anzTagecols;
            double colWidthPlanBottom = 0;

            double yPos = 0;
            double yPosTempLegende = yPos;

            float fontHeader = 7.5f;
            float fontBottom = 6.75f;

            CellForBericht tb;
            DateTime cdate;
            int tag;
            List<int> OrgEinheiten = new List<int>();
            double divSize;
            // Each iteration builds one self-contained band, resets xPos and yPos to 0 and lays
            // out the header row and then the employee rows for that month.
            for (int month = 0; month < monthCount; month++)
            {
                StiDataBand db = new StiDataBand();
                db.Name = "DataBand" + month;
                // Every month except the last forces a page break after its band, so each month
                // gets its own page; the last one does not, which avoids an empty trailing page.
                if (month == monthCount - 1)
                {
                    db.NewPageAfter = false;
                }
                else
                {
                    db.NewPageAfter = true;
                }

                page.Components.Add(db);

                // Month offset from the start date; with start = November and month = 2, cdate is
                // January of the following year.
                cdate = start.AddMonths(month);
                anzTagecols = DateTime.DaysInMonth(cdate.Year, cdate.Month);
                // The day width is always computed for 31 days, whatever the month's length, so
                // day columns line up across months and shorter months leave space at the right.
                // For example, with colWidthLeft = 3.4 and a page width of 27.7, (27.7 - 3.4) / 31
                // = 0.7838, which is rounded to 0.78.
                colWidthPlanBottom = (page.Width - colWidthLeft) / 31;
                colWidthPlanBottom = Math.Round(colWidthPlanBottom, 2);
                // Width of the org unit banner: the fixed columns plus only this month's days,
                // e.g. 3.4 + 30 × 0.78 = 26.8 for a 30-day month.
                double colWidthRight = colWidthName + (anzTagecols * colWidthPlanBottom);

                // Positions are relative to the band, so they start at the top-left for every
                // month.
                xPos = 0;
                yPos = 0;

                //Monat

                if (monthCount > 1)
                {
                    // The month caption is printed only for multi-month reports, because a single
                    // month is already identified by the page header; "MMMM yyy" uses the given
                    // culture for the month name.
                    StiText cell = new StiText(
                    new RectangleD(0, yPos, 6, hVorlagen)
                );
                    cell.Font = new Font(fontName, fontHeader, FontStyle.Bold);
                    // The caption only pushes the header row down by hVorlagen; it does not move
                    // xPos.
                    cell.Text.Value =
                    cdate.ToString("MMMM yyy", culture);
                    cell.HorAlignment = StiTextHorAlignment.Left;
                    cell.VertAlignment = StiVertAlignment.Bottom;
                    cell.Trimming = StringTrimming.Character;
                    cell.Brush = new StiSolidBrush(Color.Transparent);
                    db.Components.Add(cell);
                    yPos += hVorlagen;
                }

                //Info
                if (SpaltenUrlaub)
                {
                    // The header cells are placed left to right in the same order and at the same
                    // widths as the data cells below them, so the two rows stay aligned column for
                    // column.
                    StiText cell = new StiText(
                        new RectangleD(xPos, yPos, colUrlaub, headerZellenHoehe)
                    );
                    cell.Font = new Font(fontName, fontHeader);
                    cell.Text.Value =
                    (string)i18N.Value("I18N.DialogBerichteMonatsAngang");
                    cell.HorAlignment = StiTextHorAlignment.Center;
                    cell.VertAlignment = StiVertAlignment.Center;
                    cell.WordWrap = true;
                    cell.Trimming = StringTrimming.Character;
                    cell.Brush = new StiSolidBrush(Color.Transparent);
                    cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                    db.Components.Add(cell);
                    xPos += colUrlaub;
                }
                if (printPersonalid)
                {
                    StiText cell = new StiText(
                        new RectangleD(xPos, yPos, colWOSaldo, headerZellenHoehe)
                    );
                    cell.Font = new Font(fontName, fontHeader);
                    cell.Text.Value =
                    (string)i18N.Value("I18N.LblPersonalnummer");
                    cell.HorAlignment = StiTextHorAlignment.Center;
                    cell.VertAlignment = StiVertAlignment.Center;
                    cell.WordWrap = true;
                    cell.Trimming = StringTrimming.Character;
                    cell.Brush = new StiSolidBrush(Color.Transparent);
                    cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                    db.Components.Add(cell);
                    xPos += colWOSaldo;
                }
                // The name column header is always present, whatever options are chosen.
                StiText stiText = new StiText(
                        new RectangleD(xPos, yPos, colWidthPlan, headerZellenHoehe)
                    );
                stiText.Font = new Font(fontName, fontHeader);
                stiText.Text.Value =
                (string)i18N.Value("I18N.DialogBerichteMitarbeiter");
                stiText.HorAlignment = StiTextHorAlignment.Center;
                stiText.VertAlignment = StiVertAlignment.Center;
                stiText.WordWrap = true;
                stiText.Trimming = StringTrimming.Character;
                stiText.Brush = new StiSolidBrush(Color.Transparent);
                stiText.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                db.Components.Add(stiText);
                xPos += colWidthPlan;

                // One header cell per actual day of the month, with its text and background taken
                // from aHeader for that month and day.
                for (int cellCounter = 0; cellCounter < anzTagecols; cellCounter++)
                {
                    CellForBericht cell = aHeader[month, cellCounter];
                    StiText colHeader = new StiText(
                        new RectangleD(xPos, yPos, colWidthPlanBottom, headerZellenHoehe)
                    );
                    colHeader.Font = new Font(fontName, fontHeader);
                    colHeader.HorAlignment = StiTextHorAlignment.Center;
                    colHeader.VertAlignment = StiVertAlignment.Center;
                    colHeader.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                    colHeader.Text.Value = cell.TextL;
                    colHeader.Brush = new StiSolidBrush(cell.BackgroundL);
                    db.Components.Add(colHeader);
                    xPos += colWidthPlanBottom;
                }

                // The remaining-leave header sits after the last day of the month, so its x
                // position depends on the month's length.
                if (SpaltenRUUrlaub)
                {
                    StiText cell = new StiText(
                        new RectangleD(xPos, yPos, colRUResturlaub, headerZellenHoehe)
                    );
                    cell.Font = new Font(fontName, fontHeader);
                    cell.Text.Value =
                    (string)i18N.Value("I18N.DialogBerichteMonatsEnd");
                    cell.HorAlignment = StiTextHorAlignment.Center;
                    cell.VertAlignment = StiVertAlignment.Center;
                    cell.WordWrap = true;
                    cell.Trimming = StringTrimming.Character;
                    cell.Brush = new StiSolidBrush(Color.Transparent);
                    cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                    db.Components.Add(cell);
                    xPos += colRUResturlaub;
                }

                // The employee rows start below the header row.
                yPos += headerZellenHoehe;

                // The list of org units already shown is cleared for each month, so the banners
                // are repeated on every month's page.
                OrgEinheiten.Clear();
                for (int aName = 0; aName < mitarbeiter.Count; aName++)
                {
                    // An employee with no slot 0 entry for this month gets no row at all, and yPos
                    // is not advanced for them.
                    if (aData[month, aName, 0] != null)
                    {
                        xPos = 0;
                        // A banner is drawn the first time an org unit id appears within the
                        // month. Employees of the same unit that are not consecutive in the list
                        // get no second banner, and the row then continues below the banner.
                        if (printOrganizationUnits && !OrgEinheiten.Contains(aData[month, aName, 2].orgUnitId))
                        {
                            StiText cell = new StiText(
                                new RectangleD(0, yPos, colWidthRight, colWidthBottom)
                            );
                            cell.Font = new Font(fontName, fontHeader);
                            cell.Text.Value = aData[month, aName, 2].TextR;
                            cell.HorAlignment = StiTextHorAlignment.Left;
                            cell.VertAlignment = StiVertAlignment.Center;
                            cell.WordWrap = true;
                            cell.Trimming = StringTrimming.Character;
                            cell.Brush = new StiSolidBrush(Color.Transparent);
                            cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                            db.Components.Add(cell);
                            yPos += colWidthBottom;
                            OrgEinheiten.Add(aData[month, aName, 2].orgUnitId);
                        }

                        // The leave-at-start value comes from slot 0 and, unlike the
                        // remaining-leave value, is still printed when Plain is set.
                        if (SpaltenUrlaub)
                        {
                            StiText cell = new StiText(
                                new RectangleD(xPos, yPos, colUrlaub, colWidthBottom)
                            );
                            cell.Font = new Font(fontName, fontHeader);
                            cell.Text.Value = aData[month, aName, 0].TextL;
                            cell.HorAlignment = StiTextHorAlignment.Left;
                            cell.VertAlignment = StiVertAlignment.Center;
                            cell.WordWrap = true;
                            cell.Trimming = StringTrimming.Character;
                            cell.Brush = new StiSolidBrush(Color.Transparent);
                            cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                            db.Components.Add(cell);
                            // Rows always start at x = 0, so setting xPos to colUrlaub here gives
                            // the same position as advancing by that width.
                            xPos = colUrlaub;
                        }
                        if (printPersonalid)
                        {
                            StiText cell = new StiText(
                                new RectangleD(xPos, yPos, colWOSaldo, colWidthBottom)
                            );
                            cell.Font = new Font(fontName, fontHeader);
                            // The personal number text comes from slot 1.
                            cell.Text.Value = aData[month, aName, 1].TextL;
                            cell.HorAlignment = StiTextHorAlignment.Left;
                            cell.VertAlignment = StiVertAlignment.Center;
                            cell.WordWrap = true;
                            cell.Trimming = StringTrimming.Character;
                            cell.Brush = new StiSolidBrush(Color.Transparent);
                            cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                            db.Components.Add(cell);
                            xPos += colWOSaldo;
                        }


                        // The name cell uses slot 2's TextL, while the banner above used the TextR
                        // of the same slot.
                        StiText stiText_1 = new StiText(
                                new RectangleD(xPos, yPos, colWidthPlan, colWidthBottom)
                            );
                        stiText_1.Font = new Font(fontName, fontHeader);
                        stiText_1.Text.Value = aData[month, aName, 2].TextL;
                        stiText_1.HorAlignment = StiTextHorAlignment.Left;
                        stiText_1.VertAlignment = StiVertAlignment.Center;
                        stiText_1.WordWrap = true;
                        stiText_1.Brush = new StiSolidBrush(Color.Transparent);
                        stiText_1.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                        stiText_1.TextBrush = new StiSolidBrush(Color.Black);
                        stiText_1.WordWrap = true;
                        db.Components.Add(stiText_1);
                        xPos += colWidthPlan;

                        // Day slots are read only up to the month's length, so slots for
                        // nonexistent days such as 31 in a 30-day month are never touched.
                        for (int aDay = 0; aDay < anzTagecols; aDay++)
                        {
                            // Days are stored from slot 4 onwards after the four fixed slots, so
                            // the first of the month is slot 4 and the 31st is slot 34.
                            tag = aDay + 4;
                            tb = aData[month, aName, tag];
                            if (tb != null)
                            {
                                // An inactive day is shown as a gray horizontally hatched fill
                                // over its own background, with no text.
                                if (!tb.IsActiv)
                                {
                                    StiText cell = new StiText(
                                        new RectangleD(xPos, yPos, colWidthPlanBottom, colWidthBottom)
                                        );
                                    cell.HorAlignment = StiTextHorAlignment.Left;
                                    cell.VertAlignment = StiVertAlignment.Center;
                                    StiHatchBrush hatchBrush = new StiHatchBrush(HatchStyle.LightHorizontal, Color.Gray, tb.BackgroundL);
                                    cell.Brush = hatchBrush;
                                    db.Components.Add(cell);
                                }
                                else
                                {
                                    // A full-day entry fills the whole day width with its
                                    // left-side text and colors. Otherwise the day is split into a
                                    // morning half and an afternoon half.
                                    if (tb.isGanzday)
                                    {
                                        StiText colName = new StiText(
                                            new RectangleD(xPos, yPos, colWidthPlanBottom, colWidthBottom)
                                        );
                                        colName.Brush = new StiSolidBrush(tb.BackgroundL);
                                        colName.Text.Value = tb.TextL;
                                        colName.Font = new Font(fontName, fontBottom, FontStyle.Bold);
                                        colName.TextBrush = new StiSolidBrush(tb.ForegroundL);
                                        colName.WordWrap = true;
                                        colName.HorAlignment = StiTextHorAlignment.Left;
                                        colName.VertAlignment = StiVertAlignment.Center;
                                        db.Components.Add(colName);
                                    }
                                    else
                                    {
                                        // The morning half uses the left-side fields. When a
                                        // substitute is flagged for the left side, its fill
                                        // becomes a black diagonal hatch over the left background
                                        // instead of a solid fill.
                                        if (tb.IsMorning)
                                        {
                                            StiText stiText_5 = new StiText(
                                                    new RectangleD(xPos, yPos, colWidthPlanBottom / 2, colWidthBottom)
                                                    );
                                            stiText_5.Text.Value = tb.TextL;
                                            stiText_5.Font = new Font(fontName, fontBottom, FontStyle.Bold);
                                            stiText_5.TextBrush = new StiSolidBrush(tb.ForegroundL);
                                            stiText_5.WordWrap = true;
                                            stiText_5.HorAlignment = StiTextHorAlignment.Left;
                                            stiText_5.VertAlignment = StiVertAlignment.Center;

                                            if (tb.IsStellvertreterL)
                                            {
                                                StiHatchBrush hatchBrush = new StiHatchBrush(HatchStyle.ForwardDiagonal, Color.Black, tb.BackgroundL);
                                                stiText_5.Brush = hatchBrush;
                                            }
                                            else
                                            {
                                                stiText_5.Brush = new StiSolidBrush(tb.BackgroundL);
                                            }
                                            db.Components.Add(stiText_5);
                                        }

                                        // The afternoon half starts half a day width to the right
                                        // and uses the right-side text and colors; a day can have
                                        // either half, both, or neither.
                                        if (tb.IsAfternoon)
                                        {
                                            StiText stiText_6 = new StiText(
                                                    new RectangleD(xPos + colWidthPlanBottom / 2, yPos, colWidthPlanBottom / 2, colWidthBottom)
                                                    );
                                            stiText_6.Brush = new StiSolidBrush(tb.BackgroundR);
                                            stiText_6.Text.Value = tb.TextR;
                                            stiText_6.Font = new Font(fontName, fontBottom, FontStyle.Bold);
                                            stiText_6.TextBrush = new StiSolidBrush(tb.ForegroundR);
                                            stiText_6.WordWrap = true;
                                            stiText_6.HorAlignment = StiTextHorAlignment.Left;
                                            stiText_6.VertAlignment = StiVertAlignment.Center;
                                            db.Components.Add(stiText_6);
                                        }
                                    }

                                    // For any active day with a left substitute flag, a
                                    // transparent-backed diagonal hatch box is added over the left
                                    // half, including days drawn as full days.
                                    if (tb.IsStellvertreterL)
                                    {
                                        StiText colName = new StiText(
                                            new RectangleD(xPos, yPos, colWidthPlanBottom / 2, colWidthBottom)
                                        );
                                        colName.HorAlignment = StiTextHorAlignment.Left;
                                        colName.VertAlignment = StiVertAlignment.Center;
                                        StiHatchBrush hatchBrush = new StiHatchBrush(HatchStyle.ForwardDiagonal, Color.Black, Color.Transparent);
                                        colName.Brush = hatchBrush;
                                        db.Components.Add(colName);
                                    }

                                    // The right-side substitute hatch is drawn over the afternoon
                                    // background color, which keeps that color visible under the
                                    // stripes.
                                    if (tb.IsStellvertreterR)
                                    {
                                        StiText colName = new StiText(
                                            new RectangleD(xPos + (colWidthPlanBottom / 2), yPos, colWidthPlanBottom / 2, colWidthBottom)
                                        );
                                        colName.HorAlignment = StiTextHorAlignment.Left;
                                        colName.VertAlignment = StiVertAlignment.Center;
                                        StiHatchBrush hatchBrush = new StiHatchBrush(HatchStyle.ForwardDiagonal, Color.Black, tb.BackgroundR);
                                        colName.Brush = hatchBrush;
                                        db.Components.Add(colName);
                                    }
                                }
                            }
                            // A bordered, transparent box is added for every day, including days
                            // with no data, so the grid lines always form a complete calendar.
                            StiText colName1 = new StiText(
                                new RectangleD(xPos, yPos, colWidthPlanBottom, colWidthBottom)
                            );
                            colName1.Brush = new StiSolidBrush(Color.Transparent);
                            colName1.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                            db.Components.Add(colName1);

                            xPos += colWidthPlanBottom;
                        }

                        if (SpaltenRUUrlaub)
                        {
                            StiText cell = new StiText(
                                new RectangleD(xPos, yPos, colRUResturlaub, colWidthBottom)
                            );
                            cell.Font = new Font(fontName, fontHeader);
                            // In Plain mode the remaining-leave cell still keeps its border, and
                            // only its text is emptied.
                            if (Plain)
                            {
                                cell.Text.Value = "";
                            }
                            else
                            {
                                cell.Text.Value = aData[month, aName, 3].TextL;
                            }
                            cell.HorAlignment = StiTextHorAlignment.Left;
                            cell.VertAlignment = StiVertAlignment.Center;
                            cell.WordWrap = true;
                            cell.Trimming = StringTrimming.Character;
                            cell.Brush = new StiSolidBrush(Color.Transparent);
                            cell.Border = new StiBorder(StiBorderSides.All, Color.Blue, 1, StiPenStyle.Solid);
                            db.Components.Add(cell);
                        }

                        // Each drawn employee advances the row by one row height (0.5); skipped
                        // employees do not.
                        yPos += colWidthBottom;
                    }
                }
                yPos += yPosTempLegende;
            }

            //Legende
            xPos = 0;
            // The legend is positioned within its own band, starting from the top.
            yPos = 0;
            yPos += colWidthBottom * .5;
            // The spacing unit between legend entries: 0.5 / 2.2 ≈ 0.227, so entries are about
            // 0.455 apart.
            divSize = colWidthBottom / 2.2;

            // When the option is set, the legend gets its own band, which always begins on a new
            // page after the calendar months.
            if (printLegend)
            {
                StiDataBand db = new StiDataBand();
                db.Name = "DataBandLegend";
                // The break before the legend is needed because the last month band does not break
                // after itself.
                db.NewPageBefore = true;
                page.Components.Add(db);
                int aCount = 1;
                {
                    StiText cell = new StiText(
                        new RectangleD(xPos, yPos, page.Width / 4, colWidthBottom / 2)
                    );
                    cell.Text = (string)i18N.Value("I18N.DialogJahresBerichteLegende");
                    cell.TextBrush = new StiSolidBrush(Color.FromArgb(70, 130, 180));
                    cell.Font = new Font(fontName, fontHeader + 0.25f, System.Drawing.FontStyle.Bold);
                    cell.VertAlignment = StiVertAlignment.Top;
                    cell.HorAlignment = StiTextHorAlignment.Left;
                    db.Components.Add(cell);
                }

                // The entries come from the "Legends" list in the same parameter map. Entry n is
                // placed at yPos + n × 2 × divSize − divSize / 2, so the first entry lands at 0.25
                // + 0.455 − 0.114 ≈ 0.59 and the second at about 1.05, below the title at 0.25.
                foreach (CellForBericht legende in (List<CellForBericht>)berichtParameter.Value("Legends"))
                {
                    // Each entry is an eighth of the page wide and shows the legend text over its
                    // own background color.
                    StiText cell = new StiText(
                            new RectangleD(xPos, yPos + (aCount * divSize * 2) - (divSize / 2), page.Width / 8, colWidthBottom / 2)
                        );
                    cell.Text = legende.TextL;
                    cell.TextBrush = new StiSolidBrush(Color.Black);
                    cell.Brush = new StiSolidBrush(legende.BackgroundL);
                    cell.Font = new Font(fontName, fontHeader + 0.25f, System.Drawing.FontStyle.Bold);
                    cell.VertAlignment = StiVertAlignment.Top;
                    cell.HorAlignment = StiTextHorAlignment.Left;
                    db.Components.Add(cell);
                    aCount += 1;
                }

                // The substitutes entry continues the same vertical sequence after the last legend
                // item. It reuses the same black diagonal hatch as the day cells, so readers can
                // match the shading.
                if (printSubstitutes && !Plain)
                {
                    StiText cell = new StiText(
                            new RectangleD(xPos, yPos + (aCount * divSize * 2) - (divSize / 2), page.Width / 8, colWidthBottom / 2)
                        );
                    // This label is taken from SuiteI18N, not from the i18N map that the other
                    // texts use.
                    cell.Text = SuiteI18N.Res("DialogMitarbeiterTab1BoxStellvertretungen");
                    StiHatchBrush hatchBrush = new StiHatchBrush(HatchStyle.ForwardDiagonal, Color.Black, Color.Transparent);
                    cell.Brush = hatchBrush;
                    cell.Font = new Font(fontName, fontHeader + 0.25f, System.Drawing.FontStyle.Bold);
                    cell.VertAlignment = StiVertAlignment.Top;
                    cell.HorAlignment = StiTextHorAlignment.Left;
                    db.Components.Add(cell);
                    aCount += 1;
                }
            }



            // The report is handed back unrendered; building or exporting it is left to the
            // caller.
            returnBerichtParameter.Add("report", bericht.Report);

            return returnBerichtParameter;
        }
    }
}
