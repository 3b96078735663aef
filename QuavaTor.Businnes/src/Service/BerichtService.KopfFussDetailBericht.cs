/*
 * Builds a Stimulsoft vacation detail report for one employee. SetupHeader and SetupFooter each
 * add a band of positioned text components to a given StiPage, sized from page.Width and the class
 * fields zellenHoeheJahres and fontName. DetailBericht loads the DetailBericht.mrt template and
 * reads the employee's yearly vacation statistics, calendar entries and overtime. It fills four
 * DataTables (approved entries, pending entries, absence totals per type, and one metadata row) in
 * a DataSet, registers that set on the report as "Data", and returns the report in a map under
 * "report", or null when no statistics exist.
 */
namespace QuavaTor.Businnes.Service
{
    using System;
    using System.Data;
    using System.Windows;
    using EvroLor.Utils;
    using QuavaTor.Common;
    using Evrolor.Common;
    using Evrolor.Zeiterfassung.Data;
    using EvroLor.UserManagement;
    using Stimulsoft.Base.Drawing;
    using Stimulsoft.Report.Components;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using EvroLor.Common;
    using Evrolor.Suite.Core.Services;

    public partial class BerichtService
    {
        /// <summary>
        /// Adds a 1.3-high page header laid out in two rows. The top row is zellenHoeheJahres high
        /// and holds the title on the left half and the organisation name on the right half. The
        /// second row starts at Top = zellenHoeheJahres and holds the period text, the creator
        /// label and value, and the print-date label and value. Every horizontal position is
        /// computed from page.Width, so the layout follows the page size.
        /// </summary>
        private static void SetupHeader(StiPage page,
            string title,
            StringHashMap i18N,
            System.Globalization.CultureInfo culture,
            int manatAnzahl,
            DateTime NullStartDate)
        {
            var header = new StiPageHeaderBand();
            header.Height = 1.3d;
            header.Name = "PageHeaderBand";
            page.Components.Add(header);
            var t2Title = new StiText();
            t2Title.Height = zellenHoeheJahres;
            t2Title.Text = title;
            t2Title.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t2Title.Font = new System.Drawing.Font(fontName, 12f);
            t2Title.Border.Style = StiPenStyle.Solid;
            t2Title.Border.Side = StiBorderSides.Bottom;
            t2Title.Border.Color = System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4);
            // The title spans exactly the left half, and the organisation text starts at
            // page.Width / 2 with the same width, so the two share one underline across the full
            // page without overlapping.
            t2Title.Width = page.Width / 2;
            t2Title.VertAlignment = StiVertAlignment.Center;
            header.Components.Add(t2Title);

            var t3Firma = new StiText();
            t3Firma.Left = page.Width / 2;
            t3Firma.Height = zellenHoeheJahres;
            t3Firma.Width = page.Width / 2;
            t3Firma.Top = 0.0d;
            t3Firma.Text = AbteilungService.GetOrganisationName(0);
            t3Firma.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t3Firma.Font = new System.Drawing.Font(fontName, 12f);
            t3Firma.Border.Style = StiPenStyle.Solid;
            t3Firma.Border.Side = StiBorderSides.Bottom;
            t3Firma.Border.Color = System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4);
            t3Firma.HorAlignment = StiTextHorAlignment.Right;
            t3Firma.VertAlignment = StiVertAlignment.Center;
            header.Components.Add(t3Firma);

            // The creator label is 1.8 wide at page.Width / 2, and its value starts at page.Width
            // / 2 + 1.8. For a page 27.7 wide, the label covers 13.85–15.65 and the value covers
            // 15.65–20.85.
            var t4ErstellerTitle = new StiText();
            t4ErstellerTitle.Name = "ErstellerTitle";
            t4ErstellerTitle.Left = page.Width / 2;
            t4ErstellerTitle.Height = 0.4d;
            t4ErstellerTitle.Text = (string)i18N.Value("I18N.LblBerichtErstellerDP");
            t4ErstellerTitle.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t4ErstellerTitle.Font = new System.Drawing.Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
            t4ErstellerTitle.Width = 1.8d;
            t4ErstellerTitle.VertAlignment = StiVertAlignment.Top;
            t4ErstellerTitle.Top = zellenHoeheJahres;

            var t5DruckdatumTitle = new StiText();
            t5DruckdatumTitle.Name = "DruckdatumTitle";
            // The offset of 1.8 + 2.8 from the right edge makes this 1.8-wide label end where the
            // 2.8-wide value begins, and that value ends flush at page.Width. For width 27.7, the
            // label starts at 23.1 and the value spans 24.9–27.7.
            t5DruckdatumTitle.Left = page.Width - 1.8d - 2.8d;
            t5DruckdatumTitle.Height = 0.4d;
            t5DruckdatumTitle.Text = (string)i18N.Value("I18N.Druckdatum");
            t5DruckdatumTitle.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t5DruckdatumTitle.Font = new System.Drawing.Font(fontName, 8.25f, System.Drawing.FontStyle.Bold);
            t5DruckdatumTitle.Width = 1.8d;
            t5DruckdatumTitle.VertAlignment = StiVertAlignment.Top;
            t5DruckdatumTitle.HorAlignment = StiTextHorAlignment.Left;
            t5DruckdatumTitle.Top = zellenHoeheJahres;

            var t1Datum = new StiText();
            t1Datum.Height = 0.4d;
            string datum;

            // With exactly one month only the start month is shown. Any other count, including 0,
            // takes the range branch, where the end month is the start plus manatAnzahl - 1. For a
            // count of 3, the text reads "Von: <start month>    Bis: <start month + 2 months>"
            // using the given culture.
            if (manatAnzahl == 1)
            {
                datum = NullStartDate.ToString("MMMM yyy", culture);
            }
            else
            {
                string von = (string)i18N.Value("I18N.Von") + ": ";
                string bis = (string)i18N.Value("I18N.Bis") + ": ";
                datum = von + NullStartDate.ToString("MMMM yyy", culture) + "    " + bis + NullStartDate.AddMonths(manatAnzahl - 1).ToString("MMMM yyy", culture);
            }
            t1Datum.Text = datum;
            t1Datum.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t1Datum.Font = new System.Drawing.Font(fontName, 10f, System.Drawing.FontStyle.Bold);
            // The period text takes the left quarter of the second row, so it stays clear of the
            // creator label that starts at the page's midpoint.
            t1Datum.Width = page.Width / 4;
            t1Datum.VertAlignment = StiVertAlignment.Top;
            t1Datum.Top = zellenHoeheJahres;

            var t6ErstellerValue = new StiText();
            t6ErstellerValue.Name = "ErstellerValue";
            t6ErstellerValue.Left = page.Width / 2 + 1.8d;
            t6ErstellerValue.Height = 0.34d;
            // The creator shown is whoever is logged in when the header is built, not the employee
            // the report is about.
            t6ErstellerValue.Text.Value = MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            t6ErstellerValue.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t6ErstellerValue.Font = new System.Drawing.Font(fontName, 8.25f);
            t6ErstellerValue.Width = 5.2d;
            t6ErstellerValue.VertAlignment = StiVertAlignment.Top;
            t6ErstellerValue.Top = zellenHoeheJahres;

            var t7DruckdatumValue = new StiText();
            t7DruckdatumValue.Name = "DruckdatumValue";
            t7DruckdatumValue.Left = page.Width - 2.8d;
            t7DruckdatumValue.Height = 0.34d;
            // The print time is formatted with the current thread culture, not the culture
            // parameter used for the period text.
            t7DruckdatumValue.Text.Value = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            t7DruckdatumValue.TextBrush = new StiSolidBrush(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
            t7DruckdatumValue.Font = new System.Drawing.Font(fontName, 8.25f);
            t7DruckdatumValue.Width = 2.8d;
            t7DruckdatumValue.VertAlignment = StiVertAlignment.Top;
            t7DruckdatumValue.HorAlignment = StiTextHorAlignment.Right;
            t7DruckdatumValue.Top = zellenHoeheJahres;

            header.Components.Add(t1Datum);
            header.Components.Add(t4ErstellerTitle);
            header.Components.Add(t5DruckdatumTitle);
            header.Components.Add(t6ErstellerValue);
            header.Components.Add(t7DruckdatumValue);
        }

        /// <summary>
        /// Adds a 0.75-high footer. It holds the program title and version centred across the full
        /// page width, a page-number text and a gray separator line. Unlike the title text, the
        /// page-number text and the line use fixed positions and widths rather than page.Width.
        /// </summary>
        private static void SetupFooter(StiPage page,
            StringHashMap i18N)
        {
            var footer = new StiPageFooterBand();
            footer.Height = 0.75d;
            footer.Name = "PageFooterBand";
            page.Components.Add(footer);

            var sv1 = new StiText();
            sv1.Left = 0.0d;
            sv1.Height = 0.290d;
            sv1.Width = page.Width;
            sv1.Top = 0.300d;

            sv1.HorAlignment = StiTextHorAlignment.Center;
            sv1.VertAlignment = StiVertAlignment.Bottom;
            sv1.TextBrush = new StiSolidBrush(System.Drawing.Color.LightSteelBlue);
            // The version comes from the assembly that contains this code, so building it into
            // another assembly changes the number printed.
            var version = VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            sv1.Text.Value = (string)i18N.Value("I18N.Programtitle") + " " + version;

            var sv2 = new StiText();
            // Left 21.08 plus width 6.57 puts the right-aligned text's edge at 27.65, just inside
            // the 27.7-wide line below.
            sv2.Left = 21.08d;
            sv2.Height = 0.29d;
            sv2.Width = 6.57d;
            sv2.Top = 0.3d;
            sv2.HorAlignment = StiTextHorAlignment.Right;
            sv2.VertAlignment = StiVertAlignment.Top;
            sv2.TextBrush = new StiSolidBrush(System.Drawing.Color.LightSteelBlue);
            // What this field shows is defined by the localized entry text itself, not by code
            // here.
            sv2.Text = (string)i18N.Value("I18N.LblBerichtFooterSeitenzahl");

            var hline1 = new StiHorizontalLinePrimitive();
            hline1.Name = "HorizontalFooterLine";
            hline1.Color = System.Drawing.Color.Gray;
            hline1.Left = 0.0d;
            hline1.Width = 29.7d - 2d;
            hline1.Size = 1f;

            footer.Components.Add(sv1);
            footer.Components.Add(sv2);
            footer.Components.Add(hline1);
        }

        /// <summary>
        /// Expects "Von" and "Bis" as DateTime and "Mitarbeiter" as an
        /// ObservableCollection&lt;Mitarbeiter&gt; in berichtParameter, and uses only the first
        /// employee. An empty collection throws ArgumentOutOfRangeException. Yearly figures and
        /// overtime use von.Year only, while calendar entries cover the full von–bis range.
        /// </summary>
        private static StringHashMap DetailBericht(
            StringHashMap berichtParameter,
            StringHashMap I18N,
            string lang)
        {
            var param = new StringHashMap();

            var doc = new Bericht();
            var path = GetBerichtePfad("DetailBericht.mrt");
            // The template is loaded before the statistics check, so a null return still performs
            // this load.
            doc.Report.Load(path);

            var von = (DateTime)berichtParameter.Value("Von");
            var bis = (DateTime)berichtParameter.Value("Bis");
            var users = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            var user = users[0];

            // When no statistics exist for this user and year, the method returns null instead of
            // a map, and callers must handle that.
            var vacationStats = Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, von.Year);

            if (vacationStats == null)
            {
                return null;
            }

            // Tables and columns reach the report under exactly these names. Daten holds approved
            // entries, Daten2 pending ones, Daten3 absence totals, and Metadaten a single row of
            // labels and figures.
            var pdfExport = new DataSet("Gesamt");
            var bestaetigt = new DataTable("Daten");
            var unbestaetigt = new DataTable("Daten2");
            var abwesenheiten = new DataTable("Daten3");
            var metaDaten = new DataTable("Metadaten");

            bestaetigt.Columns.Add("Periode", typeof(string));
            bestaetigt.Columns.Add("Arbeitstage/ Stunden", typeof(decimal));
            bestaetigt.Columns.Add("Wochentage", typeof(decimal));
            bestaetigt.Columns.Add("Abzug", typeof(decimal));
            bestaetigt.Columns.Add("An/Abwesenheit", typeof(string));

            unbestaetigt.Columns.Add("Periode", typeof(string));
            unbestaetigt.Columns.Add("Arbeitstage/ Stunden", typeof(decimal));
            unbestaetigt.Columns.Add("Wochentage", typeof(decimal));
            unbestaetigt.Columns.Add("Abzug", typeof(decimal));
            unbestaetigt.Columns.Add("An/Abwesenheit", typeof(string));

            abwesenheiten.Columns.Add("An/Abwesenheit", typeof(string));
            abwesenheiten.Columns.Add("Anzahl", typeof(decimal));

            // Every localization key becomes a string column before the fixed columns are added. A
            // key equal to a fixed column name, such as "Version", would make the later Add throw
            // DuplicateNameException.
            foreach (var key in I18N.GetKeys())
            {
                metaDaten.Columns.Add(key, typeof(string));
            }
            metaDaten.Columns.Add("DocumentTitle", typeof(string));
            metaDaten.Columns.Add("Druckdatum", typeof(DateTime));
            metaDaten.Columns.Add("Firma", typeof(string));
            metaDaten.Columns.Add("Version", typeof(string));
            metaDaten.Columns.Add("Produkt", typeof(string));
            metaDaten.Columns.Add("BerichtVon", typeof(DateTime));
            metaDaten.Columns.Add("BerichtBis", typeof(DateTime));
            metaDaten.Columns.Add("Genehmigte Einträge", typeof(string));
            metaDaten.Columns.Add("Beantragte Einträge", typeof(string));
            metaDaten.Columns.Add("ResturlaubTitle", typeof(string));
            metaDaten.Columns.Add("JahresurlaubLabel", typeof(string));
            metaDaten.Columns.Add("SonderurlaubLabel", typeof(string));
            metaDaten.Columns.Add("ModifikationLabel", typeof(string));
            metaDaten.Columns.Add("GenehmigtLabel", typeof(string));
            metaDaten.Columns.Add("BeantragtLabel", typeof(string));
            metaDaten.Columns.Add("AusbezahltNVLabel", typeof(string));
            metaDaten.Columns.Add("AusbezahltVVLabel", typeof(string));
            metaDaten.Columns.Add("ResturlaubAusVorjahrLabel", typeof(string));
            metaDaten.Columns.Add("VerfallsdatumLabel", typeof(string));
            metaDaten.Columns.Add("ResturlaubSumLabel", typeof(string));
            metaDaten.Columns.Add("UseberstundenLabel", typeof(string));
            metaDaten.Columns.Add("AnahlLabel", typeof(string));
            metaDaten.Columns.Add("Jahresurlaub", typeof(decimal));
            metaDaten.Columns.Add("Sonderurlaub", typeof(decimal));
            metaDaten.Columns.Add("Modifikation", typeof(decimal));
            metaDaten.Columns.Add("Genehmigt", typeof(decimal));
            metaDaten.Columns.Add("Beantragt", typeof(decimal));
            metaDaten.Columns.Add("AusbezahltNV", typeof(decimal));
            metaDaten.Columns.Add("AusbezahltVV", typeof(decimal));
            metaDaten.Columns.Add("ResturlaubAusVorjahr", typeof(decimal));
            metaDaten.Columns.Add("Verfallsdatum", typeof(decimal));
            metaDaten.Columns.Add("ResturlaubSum", typeof(decimal));
            metaDaten.Columns.Add("Useberstunden", typeof(decimal));


            // add meta data language definition
            var row = metaDaten.NewRow();
            // Each localized value is cast to string, so a non-string value throws
            // InvalidCastException here.
            foreach (var key in I18N.GetKeys())
            {
                row[key] = (string)I18N.Value(key);
            }

            row["DocumentTitle"] = SuiteI18N.Res("BerichtTyp.Short.Detailbericht") + ": " + user.FullName;
            row["Druckdatum"] = DateTime.Now;
            row["Firma"] = AbteilungService.GetOrganisationName(0);
            var version = VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            row["Version"] = version;
            row["Produkt"] = "Evrolor Suite";
            row["BerichtVon"] = von;
            row["BerichtBis"] = bis;
            row["Genehmigte Einträge"] = SuiteI18N.Res("Detailbericht.GenehmigteEintrage");
            row["Beantragte Einträge"] = SuiteI18N.Res("Detailbericht.BeantragteEintrage");
            row["ResturlaubTitle"] = SuiteI18N.Res("Detailbericht.Resturlaub") + "(" + von.Year + "):";
            // Stays "-" when there is no expiry date. It is used only inside VerfallsdatumLabel,
            // with the short date formatted in the current culture.
            var valdityDate = "-";
            if (vacationStats.ExpiryDate != null)
            {
                valdityDate = vacationStats.ExpiryDate.Value.ToShortDateString();
            }
            row["JahresurlaubLabel"] = SuiteI18N.Res("DialogBerichteJahresurlaub");
            row["SonderurlaubLabel"] = SuiteI18N.Res("DialogBerichteSonderu");
            // The "+" and "-" prefixes are label text only. The matching amount columns receive
            // the values exactly as the statistics return them.
            row["ModifikationLabel"] = "+" + SuiteI18N.Res("Detailbericht.Modifikation");
            row["GenehmigtLabel"] = "-" + SuiteI18N.Res("DialogBerichteGenehmigt");
            row["BeantragtLabel"] = "-" + SuiteI18N.Res("DialogBerichteBeantragt");
            row["AusbezahltNVLabel"] = "-" + SuiteI18N.Res("Detailbericht.AusbezahltNV");
            row["AusbezahltVVLabel"] = "-" + SuiteI18N.Res("Detailbericht.AusbezahltVV");
            row["ResturlaubAusVorjahrLabel"] = SuiteI18N.Res("Detailbericht.ResturlaubAusVorjahr");
            row["VerfallsdatumLabel"] = "(" + SuiteI18N.Res("Detailbericht.Verfalsdatum") + ": " +
                                        valdityDate + ")";
            row["ResturlaubSumLabel"] = SuiteI18N.Res("DialogBerichteResturlaub");
            row["UseberstundenLabel"] = SuiteI18N.Res("Detailbericht.Ueberstunden");
            row["AnahlLabel"] = SuiteI18N.Res("Detailbericht.Anzahl");
            row["Jahresurlaub"] = vacationStats.AnnualLeave;
            row["Sonderurlaub"] = vacationStats.SpecialLeave;
            row["Modifikation"] = vacationStats.LeaveModifiersTotal;
            row["Genehmigt"] = vacationStats.LeaveSubtractionsApprovedEndYear;
            row["Beantragt"] = vacationStats.LeaveSubtractionsRequestedEndYear;
            row["AusbezahltNV"] = vacationStats.LeavePaidAfterExpiry;
            row["AusbezahltVV"] = vacationStats.LeavePaidBeforeExpiry;
            // Carried-over leave is computed by a separate Facade call instead of being read from
            // vacationStats.
            row["ResturlaubAusVorjahr"] = Facade.Instance.GetCalculatedCarriedLeaveIntoYear(user.ID, von.Year);
            // Despite its name, this decimal column holds the expired leave amount. The expiry
            // date itself appears only in VerfallsdatumLabel.
            row["Verfallsdatum"] = vacationStats.ExpiredLeave;
            row["ResturlaubSum"] = vacationStats.LeaveRemaining;

            // Overtime stays 0 for users without overtime. Otherwise it is the previous year's
            // carried hours plus the total for January 1 to December 31 of von.Year, rounded to 2
            // decimals away from zero, so 12.345 becomes 12.35 and -12.345 becomes -12.35.
            var overTime = 0m;
            if (MitarbeiterService.IsOverTime(user.ID))
            {
                var overtimeEntries = Facade.Instance.GetOvertimeEntriesOfUser(user.ID,
                    new DateTime(von.Year, 1, 1),
                    new DateTime(von.Year, 12, 31),
                    false,
                    false,
                    true);
                overTime = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, von.Year) + overtimeEntries.TotalOvertimeInHours, 2, MidpointRounding.AwayFromZero);
            }

            row["Useberstunden"] = overTime;

            metaDaten.Rows.Add(row);

            // Removing deleted entries edits the returned object's list in place, so both loops
            // below only see entries that are not deleted.
            var au = MitarbeiterService.GetUserWithFullCalculationDetailsEx(user.ID, von, bis, true, true);
            // Don't show deleted Entries in report
            au.ActualCalendarEntries.RemoveAll(c => c.IsDeleted);
            // build data for source of type DataTable
            var absenceTypeSum = new List<KeyValuePair<CalendarEntryType, decimal>>();
            // The first pass handles only entries with status "APPROVAL". Each one adds a row to
            // Daten and adds its work days to a running total per entry type. For example, two
            // approved entries of one type with 2 and 3 work days produce a single pair with 5.
            foreach (var entry in au.ActualCalendarEntries)
            {
                if (entry.ActualStatus == "APPROVAL")
                {
                    var newRow = bestaetigt.NewRow();
                    newRow["Periode"] = entry.EntryStart.ToShortDateString() + " - " + entry.EntryEnd.ToShortDateString();
                    newRow["Arbeitstage/ Stunden"] = entry.TotalLengthInWorkDays;
                    newRow["Wochentage"] = entry.TotalLengthInDays;
                    newRow["Abzug"] = entry.UrlaubsAbZug;
                    newRow["An/Abwesenheit"] = entry.DisplayText;

                    bestaetigt.Rows.Add(newRow);
                    var abwesenheit = 0M;
                    foreach (var item in absenceTypeSum)
                    {
                        // Types are matched by ID, not by reference. The old pair is removed and a
                        // new one added because KeyValuePair is immutable. The break is required,
                        // since continuing the foreach after Remove would throw
                        // InvalidOperationException.
                        if (item.Key.ID == entry.Type.ID)
                        {
                            abwesenheit = item.Value;
                            absenceTypeSum.Remove(item);
                            break;
                        }
                    }
                    abwesenheit += entry.TotalLengthInWorkDays;


                    // When the current user may not view this entry's owner, the shared Type
                    // object's AbsName is overwritten with the entry's display text. Because the
                    // re-added key is always the latest entry's Type, that entry's name is the one
                    // Daten3 shows.
                    if (!Facade.Instance.MayViewEntriesOfUser(entry.User.ID))
                    {
                        entry.Type.AbsName = entry.DisplayText;
                    }
                    absenceTypeSum.Add(new KeyValuePair<CalendarEntryType, decimal>(entry.Type, abwesenheit));
                }
            }

            // This flag becomes true once any pending entry is added. If it stays false, one row
            // with an empty Periode, and DBNull in the other columns, is added so Daten2 always
            // has at least one row.
            var noUnApprovedEntry = false;
            foreach (var entry in au.ActualCalendarEntries)
            {
                // These four statuses count as pending. Entries whose status is neither one of
                // these nor "APPROVAL" appear in neither entry table.
                if (entry.ActualStatus == "APPLICATION" ||
                    entry.ActualStatus == "CREATE" ||
                    entry.ActualStatus == "DEPUTYAPPROVAL" ||
                    entry.ActualStatus == "PARTIALAPPROVAL")
                {
                    var newRow = unbestaetigt.NewRow();
                    newRow["Periode"] = entry.EntryStart.ToShortDateString() + " - " + entry.EntryEnd.ToShortDateString();
                    newRow["Arbeitstage/ Stunden"] = entry.TotalLengthInWorkDays;
                    newRow["Wochentage"] = entry.TotalLengthInDays;
                    newRow["Abzug"] = entry.UrlaubsAbZug;
                    newRow["An/Abwesenheit"] = entry.DisplayText;

                    unbestaetigt.Rows.Add(newRow);
                    noUnApprovedEntry = true;
                }
            }
            if (!noUnApprovedEntry)
            {
                var newRow = unbestaetigt.NewRow();
                newRow["Periode"] = string.Empty;
                unbestaetigt.Rows.Add(newRow);
            }

            // Daten3 rows follow the list order. Because each update removes and re-adds its pair,
            // types are ordered by their last approved entry, not by their first.
            foreach (var item in absenceTypeSum)
            {
                var newRow = abwesenheiten.NewRow();
                newRow["An/Abwesenheit"] = item.Key.AbsName;
                newRow["Anzahl"] = item.Value;
                abwesenheiten.Rows.Add(newRow);
            }


            // add to report
            pdfExport.Tables.Add(bestaetigt);
            pdfExport.Tables.Add(unbestaetigt);
            pdfExport.Tables.Add(abwesenheiten);
            pdfExport.Tables.Add(metaDaten);

            // The whole DataSet is registered under the name "Data", and callers read the filled
            // report from the returned map under the key "report".
            doc.Report.RegData("Data", pdfExport);
            param.Add("report", doc.Report);

            return param;
        }
    }
}
