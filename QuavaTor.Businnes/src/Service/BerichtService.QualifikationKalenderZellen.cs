/*
 * Builds the data behind several calendar-style reports, reading every input by key from a
 * StringHashMap of report parameters. BerichtQualifikation loads a Stimulsoft template and fills a
 * two-table DataSet: for each block of 7 or 14 days it adds one header row, one row per checked
 * skill with each day's availability percentage, and a blank spacer row between blocks; the report
 * object is returned under "report". GetHeaderDataForJahreBericht and
 * GetHeaderDataForMontatsBericht build header cell arrays. GetDataForJahreBericht builds one
 * employee's year as a month-by-day grid of cell pairs and writes its legend list and sick-day
 * total back into the same parameter map.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes.Service;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Media;


namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService

    {
     
     
        /// <summary>
        /// Produces the skill qualification report. For every checked skill and every day in the
        /// selected weeks, it compares the summed weights of employees present that day with the
        /// skill's minimum availability percentage. It returns a new map holding only the loaded
        /// report.
        /// </summary>
        private static StringHashMap BerichtQualifikation(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            StringHashMap returnValue = new StringHashMap();

            // Both casts need these keys to hold a bool and an ObservableCollection<SkillVM>.
            // Otherwise the cast throws.
            bool istHochformat = (bool)berichtParameter.Value("istHochformat");
            ObservableCollection<SkillVM> skills = (ObservableCollection<SkillVM>)berichtParameter.Value("SelectedSkills");

            var bericht = new Bericht();
            string berichtText;
            // Portrait layout uses the one-week template and landscape uses the two-week template.
            // The template must offer as many day columns as cellItemCount below.
            if (istHochformat)
            {
                berichtText = GetBerichtePfad("Qualifikation.mrt");
            }
            else
            {
                berichtText = GetBerichtePfad("QualifikationZweiWochen.mrt");
            }

            // Number of day columns per block and the step of the outer loop: 14 in landscape, 7
            // in portrait.
            int cellItemCount = 14;
            if (istHochformat)
            {
                cellItemCount = 7;
            }
            bericht.Report.Load(berichtText);

            // Both picker dates are widened to whole weeks. The start moves back to its week's
            // first day, and the end becomes the last day of the "Bis" week.
            DateTime ersterTag = DateTimeUtil.GetFirstDayOfWeek((DateTime)berichtParameter.Value("dpKWVon"));
            DateTime letzterTag = DateTimeUtil.GetFirstDayOfWeek((DateTime)berichtParameter.Value("dpKWBis"));

            ersterTag = DateTimeUtil.GetFirstDayOfWeek(ersterTag);
            letzterTag = DateTimeUtil.GetLastDayOfWeek(letzterTag);

            // Index 0 is labelled Monday and the labels cycle through the week. The header names
            // therefore only line up with the dates if GetFirstDayOfWeek starts the week on a
            // Monday.
            string[] dayString = {SuiteI18N.Res("DialogBerichteLblMontag"),
                                    SuiteI18N.Res("DialogBerichteLblDienstag"),
                                    SuiteI18N.Res("DialogBerichteLblMitwoch"),
                                    SuiteI18N.Res("DialogBerichteLblDonnerstag"),
                                    SuiteI18N.Res("DialogBerichteLblFreitag"),
                                    SuiteI18N.Res("DialogBerichteLblSamstag"),
                                    SuiteI18N.Res("DialogBerichteLblSonntag")};

            string from = (string)berichtParameter.Value("stringVon");
            String lexActiveUsers = (string)berichtParameter.Value("serichtTyp.Short.Qualifikation");
            String lexKW = (string)berichtParameter.Value("stringKW");

            // Text of the current skill cell. Every branch below reassigns it before it is
            // written, so no value carries over between days.
            String fromToSkill = String.Empty;
            String lexAvailable = SuiteI18N.Res("DialogBerichteQualifikationGesamt");

            // The DataSet is registered with the report as "Data" at the end. The template sees
            // the rows under the table names "Daten" and "Metadaten".
            DataSet dataSet = new DataSet("Gesamt");
            DataTable dataTable = new DataTable("Daten");
            DataTable metaDataTable = new DataTable("Metadaten");

            // Each visible column is a pair: a text column and a "cellTyp_" column holding a
            // ReportCellStyle as int, which selects how that cell is styled.
            dataTable.Columns.Add("skill", typeof(string));
            dataTable.Columns.Add("cellTyp_Skill", typeof(int));
            int i = 0;

            // Adds the pairs day0/cellTyp_0 up to day13/cellTyp_13 in landscape, or up to day6 in
            // portrait. The date itself is only used as a counter here.
            for (DateTime tmpDate = ersterTag; tmpDate < ersterTag.AddDays(cellItemCount); tmpDate = tmpDate.AddDays(1))
            {
                dataTable.Columns.Add("day" + i, typeof(string));
                dataTable.Columns.Add("cellTyp_" + i, typeof(int));
                i++;
            }

            // One string column per translation key, so every label in I18N reaches the report.
            // The single metadata row fills them further down.
            foreach (String key in I18N.GetKeys())
            {
                metaDataTable.Columns.Add(key, typeof(string));
            }

            metaDataTable.Columns.Add("Druckdatum", typeof(DateTime));
            metaDataTable.Columns.Add("Firma", typeof(string));
            metaDataTable.Columns.Add("Version", typeof(string));
            metaDataTable.Columns.Add("Produkt", typeof(string));
            metaDataTable.Columns.Add("BerichtVon", typeof(DateTime));
            metaDataTable.Columns.Add("BerichtBis", typeof(DateTime));

            // These are declared outside the loops and reset per use. sum is reset for each skill
            // and localSum for each day.
            List<KeyValuePair<EvroLor.UserManagement.User, int>> dist;
            int sum = 0;
            int localSum = 0;
            for (DateTime tmpDate = ersterTag; tmpDate < letzterTag;)
            {
                DataRow weekRow = dataTable.NewRow();

                int week = DateTimeUtil.GetCalendarWeek(tmpDate);

                if (istHochformat)
                {
                    // Header cell of the skill column: the calendar week in parentheses, then the
                    // column caption on a new line.
                    weekRow["skill"] = "(" + lexKW + " " + week + ")" + Environment.NewLine + lexActiveUsers;
                }
                else
                {
                    // In landscape the header shows the weeks of the block's first and last day,
                    // for example the weeks of day 0 and day 13.
                    int week2 = DateTimeUtil.GetCalendarWeek(tmpDate.AddDays(cellItemCount - 1));
                    weekRow["skill"] = "(" + lexKW + " " + week + " - " + lexKW + " " + week2 + ")" + Environment.NewLine + lexActiveUsers;
                }
                weekRow["cellTyp_Skill"] = (int)ReportCellStyle.ERSTER_HEADER;

                i = 0;
                // i stays below cellItemCount, so i % cellItemCount is just i. i % 7 repeats the
                // weekday names for the second week: column day9 gets dayString[2] and the date
                // formatted "dd.MM.".
                for (DateTime tmpDate2 = tmpDate; tmpDate2 < tmpDate.AddDays(cellItemCount); tmpDate2 = tmpDate2.AddDays(1))
                {
                    weekRow["day" + i % cellItemCount] = dayString[i % 7] + Environment.NewLine + tmpDate2.ToString("dd.MM.");
                    weekRow["cellTyp_" + i % cellItemCount] = (int)ReportCellStyle.ERSTER_HEADER;
                    i++;
                }

                dataTable.Rows.Add(weekRow);

                // Only nodes of type Skill that are checked get a row. Other node types in the
                // collection are skipped.
                foreach (SkillVM skill in skills)
                {
                    if (skill.NodeType == NodeTypeSkill.Skill && skill.isChecked)
                    {
                        DataRow df = dataTable.NewRow();

                        // Each entry pairs a user with an integer weight for this skill. Their
                        // total, sum, is the 100 % base that every day of this row is measured
                        // against.
                        dist = MitarbeiterService.GetSkillDistribution(skill.ID);

                        sum = 0;
                        foreach (KeyValuePair<EvroLor.UserManagement.User, int> item in dist)
                        {
                            sum += item.Value;
                        }

                        // The row caption shows the skill name, its minimum availability in
                        // percent, and the total weight.
                        df["skill"] = skill.Name + Environment.NewLine + "(min " + skill.Availability + "% " + from + " " + sum + ")";
                        df["cellTyp_Skill"] = (int)ReportCellStyle.OK;

                        i = 0;
                        for (DateTime tmpDate2 = tmpDate; tmpDate2 < tmpDate.AddDays(cellItemCount); tmpDate2 = tmpDate2.AddDays(1))
                        {
                            localSum = 0;
                            String activeUsers = String.Empty;
                            // Present employees add their weight to localSum. Absent ones are only
                            // appended to activeUsers, which despite its name lists the absent
                            // employees shown under the percentage.
                            foreach (KeyValuePair<EvroLor.UserManagement.User, int> item in dist)
                            {
                                if (!MitarbeiterService.IstMitarbeiterAbwesend(item.Key.ID, tmpDate2))
                                {
                                    localSum += item.Value;
                                }
                                else
                                {
                                    Mitarbeiter m = MitarbeiterService.GetMitarbeiter(item.Key.ID);

                                    // Portrait cells prefix each absent name with its weight in
                                    // parentheses. Landscape cells show names only. Names are
                                    // separated by line breaks.
                                    if (istHochformat)
                                    {
                                        if (!string.IsNullOrEmpty(activeUsers))
                                        {
                                            activeUsers += Environment.NewLine + "(" + item.Value + ") " + GetFormatedName(m, 8);
                                        }
                                        else
                                        {
                                            activeUsers = "(" + item.Value + ") " + GetFormatedName(m, 8);
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(activeUsers))
                                        {
                                            activeUsers += Environment.NewLine + GetFormatedName(m, 9);
                                        }
                                        else
                                        {
                                            activeUsers = GetFormatedName(m, 9);
                                        }
                                    }
                                }
                            }

                            int cellTyp;
                            // A skill with no weights, or only zero weights, gets an empty OK
                            // cell. This also keeps the division below from running with a zero
                            // divisor.
                            if (sum == 0)
                            {
                                fromToSkill = string.Empty;
                                cellTyp = (int)ReportCellStyle.OK;
                            }
                            else
                            {
                                // The percentage of present weight is rounded to two decimals.
                                // Example: weights 3, 2 and 5 give sum 10; if the user with weight
                                // 5 is absent, localSum is 5 and percent is 50.
                                double percent = Math.Round(localSum * 100d / sum, 2);
                                double soll = skill.Availability;


                                // Meeting the minimum exactly counts as OK. In the example above,
                                // an Availability of 60 gives ACHTUNG and 50 gives OK. Both
                                // branches build the same text and differ only in cellTyp.
                                if (percent >= soll)
                                {
                                    cellTyp = (int)ReportCellStyle.OK;
                                    if (!string.IsNullOrEmpty(activeUsers))
                                    {
                                        fromToSkill = percent + "% " + lexAvailable + Environment.NewLine + activeUsers;
                                    }
                                    else
                                    {
                                        fromToSkill = percent + "%";
                                    }
                                }
                                else
                                {
                                    cellTyp = (int)ReportCellStyle.ACHTUNG;
                                    if (!string.IsNullOrEmpty(activeUsers))
                                    {
                                        fromToSkill = percent + "% " + lexAvailable + Environment.NewLine + activeUsers;
                                    }
                                    else
                                    {
                                        fromToSkill = percent + "% ";
                                    }
                                }
                            }

                            // i is the same column index used for the header row, so each value
                            // lands under its own date.
                            df["day" + i] = fromToSkill;
                            df["cellTyp_" + i] = cellTyp;
                            i++;
                        }

                        dataTable.Rows.Add(df);
                    }
                }

                // The spacer row uses the same test as the outer loop's next pass. It therefore
                // appears only between blocks and never after the last one.
                if (tmpDate.AddDays(cellItemCount) < letzterTag)
                {
                    DataRow dfs = dataTable.NewRow();
                    dfs["skill"] = string.Empty;
                    dfs["cellTyp_Skill"] = (int)ReportCellStyle.TEXT;

                    i = 0;
                    for (DateTime tmpDate2 = tmpDate; tmpDate2 < tmpDate.AddDays(cellItemCount); tmpDate2 = tmpDate2.AddDays(1))
                    {
                        dfs["day" + i] = string.Empty;
                        dfs["cellTyp_" + i] = (int)ReportCellStyle.TEXT;
                        i++;
                    }

                    dataTable.Rows.Add(dfs);
                }

                tmpDate = tmpDate.AddDays(cellItemCount);
            }

            // The metadata table holds exactly one row, combining all translations with the print
            // context.
            DataRow mr = metaDataTable.NewRow();
            foreach (String key in I18N.GetKeys())
            {
                mr[key] = (string)I18N.Value(key);
            }

            mr["Druckdatum"] = DateTime.Now;
            mr["Firma"] = (AbteilungService.GetOrganisationName());
            // The version shown is built from the executing assembly's version, reduced to major,
            // minor and build.
            String version = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
            mr["Version"] = version;
            mr["Produkt"] = "Evrolor Suite";

            // The printed range is the week-widened range computed above, not the raw picker
            // values.
            mr["BerichtVon"] = ersterTag;
            mr["BerichtBis"] = letzterTag;

            metaDataTable.Rows.Add(mr);

            dataSet.Tables.Add(dataTable);
            dataSet.Tables.Add(metaDataTable);

            // The DataSet becomes available to the loaded template under the name "Data";
            // rendering is left to the caller.
            bericht.Report.RegData("Data", dataSet);

            returnValue.Add("report", bericht.Report);
            return returnValue;
        }

        /// <summary>
        /// Returns the first letter of the first name, a dot and the surname. For example, a first
        /// name starting with K and the surname X gives "K.X". FirstName must be non-empty, because
        /// Substring(0, 1) throws on an empty string.
        /// </summary>
        private static String GetFormatedName(Mitarbeiter mitarbeiter, int maxLength)
        {
            String str = string.Empty;

            str = mitarbeiter.FirstName.Substring(0, 1) + "." + mitarbeiter.SurName;

            return str;
        }

        /// <summary>
        /// Header for the yearly report: 31 cells, where index x holds the day number x + 1. The
        /// "##" format prints 1 to 31 without leading zeros.
        /// </summary>
        private static CellForBericht[] GetHeaderDataForJahreBericht()
        {
            CellForBericht[] days = new CellForBericht[31];

            for (int x = 0; x < 31; x++)
            {
                CellForBericht day = new CellForBericht();
                day.TextL = (x + 1).ToString("##");
                days[x] = day;
            }

            return days;
        }
        /// <summary>
        /// Header for the monthly report as a [month, day] grid. Each existing day gets a
        /// two-letter weekday plus its number, and Saturdays and Sundays get the free-day
        /// background.
        /// </summary>
        private static CellForBericht[,] GetHeaderDataForMontatsBericht(StringHashMap berichtParameter)
        {
            int year = (int)berichtParameter.Value("SelectYear");
            // MonatAnzahl is stored as a boxed double. It is unboxed as double and then truncated
            // to int, because unboxing it straight to int would throw InvalidCastException.
            int monthCount = (int)(double)berichtParameter.Value("MonatAnzahl");
            int fromMonth = (int)berichtParameter.Value("SelectMonth");
            int cellItemCount;
            // A single month gets exactly its own number of day columns. Several months all get
            // 31, so every row has the same width and shorter months end in blank cells.
            if (monthCount == 1)
            {
                cellItemCount = DateTime.DaysInMonth(year, fromMonth);
            }
            else
            {
                cellItemCount = 31;
            }
            // The configured WPF color is copied channel by channel (A, R, G, B) into a
            // System.Drawing color for the report cells.
            System.Windows.Media.Color wmedaColor = (System.Windows.Media.Color)berichtParameter.Value("FreieTageColor");
            System.Drawing.Color freiTage = System.Drawing.Color.FromArgb(wmedaColor.A, wmedaColor.R, wmedaColor.G, wmedaColor.B);
            Evrolor.Common.CellForBericht[,] daysMonths = new CellForBericht[monthCount, cellItemCount];

            // Two-letter abbreviations, so every weekday resource text needs at least two
            // characters or Substring throws.
            string[] dayString = {SuiteI18N.Res("DialogBerichteLblMontag").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblDienstag").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblMitwoch").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblDonnerstag").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblFreitag").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblSamstag").Substring(0,2),
                                    SuiteI18N.Res("DialogBerichteLblSonntag").Substring(0,2)};

            for (int i = 0; i < monthCount; i++)
            {
                // AddMonths rolls into the next year. With SelectMonth 11 and i = 2, the row is
                // January of year + 1.
                DateTime dateEntryUser = new DateTime(year, fromMonth, 1).AddMonths(i);

                //Erster Eintrag in der Liste
                int startIndex = (int)dateEntryUser.DayOfWeek - 1;
                // DayOfWeek numbers Sunday as 0. Subtracting 1 gives Monday = 0, and Sunday's -1
                // is mapped to 6. A month starting on a Wednesday (3) therefore starts at index 2.
                if (startIndex == -1)
                {
                    startIndex = 6;
                }

                for (int x = 0; x < cellItemCount; x++)
                {
                    //Jeder Tag im Monat
                    Evrolor.Common.CellForBericht day = new CellForBericht();
                    // Columns past the month's last day get empty text and no background.
                    // startIndex still advances, but only blank cells follow.
                    if ((x + 1) > DateTime.DaysInMonth(dateEntryUser.Year, dateEntryUser.Month))
                    {
                        day.TextL = string.Empty;
                    }
                    else
                    {
                        day.TextL = dayString[startIndex] + Environment.NewLine + (x + 1).ToString("##");

                        // Indexes 5 and 6 are Saturday and Sunday under the Monday = 0 mapping
                        // above.
                        if (startIndex == 5 || startIndex == 6)
                        {
                            day.BackgroundL = freiTage;
                        }
                    }
                    daysMonths[i, x] = day;

                    // Wraps after Sunday back to Monday, so the weekday follows each day within
                    // the month.
                    startIndex++;
                    if (startIndex == 7)
                    {
                        startIndex = 0;
                    }
                }
            }
            return daysMonths;
        }
        /// <summary>
        /// Builds one employee's year as [month, day, column]. Column 0 is the weekday cell,
        /// colored as work day or free day. Column 1 is the absence cell with its halves, text and
        /// deputy flags. Legend entries and the count of sick days on work days are added to
        /// berichtParameter.
        /// </summary>
        private static CellForBericht[,,] GetDataForJahreBericht(ref StringHashMap berichtParameter)
        {
            // Both accumulate over the whole year: legends holds one entry per distinct absence
            // type, and sickDays counts in steps of 0.5.
            List<CellForBericht> legends = new List<CellForBericht>();
            double sickDays = (double)0;


            // print decides whether sickness entries are shown. ignore hides entries whose status
            // is APPLICATION. prio is the lowest LightType priority still shown.
            bool print = (bool)berichtParameter.Value("chkPrintSickLeave");
            bool ignore = (bool)berichtParameter.Value("chkIgnoreApplicationEntries2");
            int prio = (int)berichtParameter.Value("PrioritaatVon");

            Boolean printDeputy = (Boolean)berichtParameter.Value("printStellvetretung");
            // Only the first employee of the collection is reported. An empty collection makes the
            // indexer throw.
            Mitarbeiter mitarbeiter = ((ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter"))[0];
            int jahr = (int)berichtParameter.Value("Year");
            System.Windows.Media.Color inArbeitacolor = (System.Windows.Media.Color)berichtParameter.Value("ArbeitsTageColor");
            System.Windows.Media.Color freiTagacolor = (System.Windows.Media.Color)berichtParameter.Value("FreieTageColor");
            System.Drawing.Color inArbeit = System.Drawing.Color.FromArgb(inArbeitacolor.A, inArbeitacolor.R, inArbeitacolor.G, inArbeitacolor.B);
            System.Drawing.Color freiTage = System.Drawing.Color.FromArgb(freiTagacolor.A, freiTagacolor.R, freiTagacolor.G, freiTagacolor.B);

            var dayString = new[] {
                SuiteI18N.Res("DialogBerichteLblMontag").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblDienstag").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblMitwoch").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblDonnerstag").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblFreitag").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblSamstag").Substring(0,2),
                SuiteI18N.Res("DialogBerichteLblSonntag").Substring(0,2)
            };

            const double halberTag = 0.5;
            DateTime jahrVon = new DateTime(jahr, 1, 1);
            DateTime jahrBis = new DateTime(jahr, 12, 31);
            var EntryListe = Facade.Instance.GetCalendarEntrieLightFromUser(mitarbeiter.ID, jahrVon, jahrBis);
            CalendarEntryList deputyEntries;
            // Deputy entries are only loaded when they will be printed. Otherwise an empty list
            // keeps the later loop uniform.
            if (printDeputy)
            {
                deputyEntries = CalendarEntryService.GetCalendarEntriesOfDeputies(mitarbeiter.ID, jahrVon, jahrBis);
            }
            else
            {
                deputyEntries = new CalendarEntryList();
            }
           List< EvroLor.Utils.WorkDayShadow> dataJahr= Facade.Instance.ErmittleIsWorkDayData(mitarbeiter.ID, jahrVon, jahrBis);


            // Fixed size 12 × 31 × 2 regardless of month lengths. Days that do not exist are
            // marked IsEmpty in column 0 and their column 1 stays null.
            CellForBericht[,,] data = new CellForBericht[12, 31, 2];

            // Weekday index of January 1st with Monday = 0. It is carried across all months,
            // because it only advances for days that exist.
            int start = (int)jahrVon.DayOfWeek - 1;
            if (start == -1)
                start = 6;

            //Jeden Monat
            for (int y = 0; y < 12; y++)
            {
                int anzahlTages = DateTime.DaysInMonth(jahr, y + 1);

                //jeder Tag
                for (int x = 0; x < 31; x++)
                {
                    if (x >= anzahlTages)
                    {
                        //der Tag gibt es im Monat nicht, aber im Object wird ein leeres Cell gesetzt
                        CellForBericht cell1 = new CellForBericht();
                        cell1.IsEmpty = true;
                        data[y, x, 0] = cell1;
                    }
                    else
                    {
                        //der Tag gibt es im Monat
                        //Cell für die Spalte 1
                        Evrolor.Common.CellForBericht cell1 = new CellForBericht();

                        if (start == 7)
                        {
                            start = 0;
                        }

                        cell1.TextL = dayString[start];

                        //Spalte 2
                        Evrolor.Common.CellForBericht cell2 = new CellForBericht();
                        DateTime day = new DateTime(jahr, y + 1, x + 1);

                        cell2.TextL = "";
                        // The entry cell's font is 0.25 points larger than its default.
                        cell2.fontSize += 0.25f;

                        // Work-day status comes from one of three sources, in this order: the
                        // shadow table when it is enabled and not switched off, then the shift
                        // module, then WorkDaysShadowService.
                        if (GlobalCache.Instance.IsShadowTabelleAktiviert && !GlobalCache.Instance.ShadowTabelleIsOFF)
                        {
                            if (dataJahr != null)
                            {
                                // Inside the shadow table's period (end exclusive), a day's entry
                                // in dataJahr decides, falling back to the weekly pattern. Outside
                                // the period, the per-day lookup decides, and no answer counts as
                                // a free day.
                                if (day >= GlobalCache.Instance.ShadowTabelleStartDate && day < GlobalCache.Instance.ShadowTabelleEndDate)
                                {
                                    if (dataJahr.Exists(h => h.Date == day)) 
                                    {
                                        var item = dataJahr.Find(h => h.Date == day);
                                        cell1.IsWorkDay = item.IsWorkDay;
                                    }
                                       
                                    else
                                        cell1.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(day.DayOfWeek);
                                }
                              
                                else
                                {
                                    bool? item = Facade.Instance.GetIsUserWorkDayNewMetod(mitarbeiter.ID, day);
                                    if (item.HasValue)
                                    {
                                        cell1.IsWorkDay = item.Value;
                                    }
                                    else
                                    {
                                        cell1.IsWorkDay = false;
                                    }
                                }
                              
                            }
                            else
                            {
                                // Without preloaded shadow data, the employee's weekly work-day
                                // pattern decides.
                                cell1.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(day.DayOfWeek);
                            }
                        }
                        else if (GlobalCache.Instance.IsSchichtenModulAktiv)
                        {
                            // A day counts as worked only with a positive worktime and at least
                            // one shift. A zero worktime does not force a free day; it falls back
                            // to the weekly pattern like a missing one.
                            bool? isWorkDays = false;
                            WorktimeInfo worktime = MitarbeiterService.GetWorktime(day, mitarbeiter);
                            if (worktime.Worktime.HasValue && worktime.Schichten.Count > 0)
                            {
                                // As a side effect, the first shift's group name is filled in from
                                // GruppenService.
                                worktime.Schichten[0].GruppeName = GruppenService.GetGruppe(worktime.Schichten[0].GruppeId).Bezeichnung;
                                if(worktime.Worktime.HasValue) 
                                {
                                    isWorkDays = worktime.Worktime > 0;
                                }
                            }
                            if (isWorkDays == false)
                            {
                                cell1.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(day.DayOfWeek);
                            }
                            else
                            {
                                cell1.IsWorkDay = true;
                            }
                               
                        }
                        else
                        {
                            // Default path: the per-day work-day lookup, where a missing answer
                            // counts as a free day.
                            bool? item = WorkDaysShadowService.GetIsUserWorkDay(mitarbeiter.ID, day);
                            if (item.HasValue)
                            {
                                cell1.IsWorkDay = item.Value;
                            }
                            else
                            {
                                cell1.IsWorkDay = false;
                            }
                        }

                        // The employee's holidays on this day; only the first one is checked
                        // below.
                        List<Evrolor.Zeiterfassung.Data.TimeTableHoliday> tmp = MitarbeiterService.GetHolidaysOfUser(mitarbeiter.ID, day);

                        //Wenn Wochentag = Samstag oder Sonntag, dann Schrift fett und größer
                        if ((day.DayOfWeek == DayOfWeek.Saturday) || (day.DayOfWeek == DayOfWeek.Sunday))
                        {
                            // Weekend weekday cells get a 0.5 larger, bold font, whatever their
                            // work-day status.
                            cell1.fontSize += .5f;
                            cell1.fontStyle = System.Drawing.FontStyle.Bold;
                        }

                        // Regional holidays and the user's non-working holidays run after the
                        // work-day logic. They override it with red text and a free day, which
                        // also stops sick days from counting.
                        bool regionHoliday = DateListService.GetIsRegionHoliday(mitarbeiter.AbsUser, day);
                        if (regionHoliday)
                        {
                            cell1.ForegroundL = System.Drawing.Color.Red;
                            cell1.IsWorkDay = false;
                        }
                        if (tmp.Count > 0 && !tmp[0].IsWorkDay)
                        {
                            cell1.ForegroundL = System.Drawing.Color.Red;
                            cell1.IsWorkDay = false;
                        }

                        //wenn Arbeitstag, dann inArbeitColor sonst in FreieTageColor
                        if (cell1.IsWorkDay)
                        {
                            // The background reflects the final IsWorkDay, including the holiday
                            // overrides above.
                            cell1.BackgroundL = inArbeit;
                        }
                        else
                        {
                            cell1.BackgroundL = freiTage;
                        }

                        foreach (CalendarEntryLight calEntry in EntryListe)
                        {
                            //wenn der tag im bereich Urlabseqeintrages (Kompletter Tag Teiltag(Vor/Nachmittag))
                            if ((day >= calEntry.EntryStart) && (day <= calEntry.EntryEnd) && !(calEntry.ActualStatus.StringId == "APPLICATION" & ignore)
                                )
                            {
                                // Besides the date and APPLICATION filters above, an entry is
                                // skipped if it is sickness while sickness printing is off, if its
                                // type ranks below prio, or if it is deleted.
                                if (!(calEntry.LightType.IsSickness && !print))
                                {
                                    //Prioritaet überprüfen, in Der liste dürfen halt nur die darüber
                                    if (calEntry.LightType.prioritaet >= prio)
                                    {
                                        if (!calEntry.IsDeleted)
                                        {
                                            System.Drawing.Color entryColor;
                                            System.Drawing.Color entryForeground;
                                            // Entries with these four statuses are drawn
                                            // translucent gray (alpha 80) with white text. All
                                            // other statuses use their type's own color with black
                                            // text.
                                            if (calEntry.ActualStatus.StringId == "APPLICATION" || calEntry.ActualStatus.StringId == "DEPUTYAPPROVAL"
                                                || calEntry.ActualStatus.StringId == "PARTIALAPPROVAL" || calEntry.ActualStatus.StringId == "PLAN")
                                            {
                                                entryColor = System.Drawing.Color.Gray;
                                                entryColor = System.Drawing.Color.FromArgb(80, entryColor);
                                                entryForeground = System.Drawing.Color.White;
                                            }
                                            else
                                            {
                                                entryColor = System.Drawing.Color.FromArgb(calEntry.LightType.BackColor.A, calEntry.LightType.BackColor.R, calEntry.LightType.BackColor.G, calEntry.LightType.BackColor.B);
                                                entryForeground = System.Drawing.Color.Black;
                                            }

                                            //wenn halber tag (vormittag & nachmittag)
                                            if (calEntry.EntryDaysCount == 1)
                                            {
                                                //vormitag
                                                if (calEntry.EntryDayTime.ID == "MORNING" && calEntry.EntryEnd == day)
                                                {
                                                    // Single-day entries: a MORNING entry fills the left
                                                    // half, an AFTERNOON entry the right half, and any
                                                    // other day time fills both halves.
                                                    cell2.BackgroundL = entryColor;
                                                    cell2.ForegroundL = entryForeground;
                                                    cell2.TextL = calEntry.LightType.ShortName;
                                                    cell2.IsMorning = true;
                                                    cell2.isGanzday = false;
                                                    // Sick days only count on work days: half-day
                                                    // entries add 0.5 and full days add 1. A sickness on
                                                    // a free or holiday day adds nothing.
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays += halberTag; }
                                                }
                                                //nachmittag
                                                else if (calEntry.EntryDayTime.ID == "AFTERNOON" && calEntry.EntryStart == day)
                                                {
                                                    cell2.BackgroundR = entryColor;
                                                    cell2.ForegroundR = entryForeground;
                                                    cell2.TextR = calEntry.LightType.ShortName;
                                                    cell2.IsAfternoon = true;
                                                    cell2.isGanzday = false;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays += halberTag; }
                                                }
                                                //microurlaub
                                                else
                                                {
                                                    // A one-day entry with another day time fills both
                                                    // halves, with the short name on the left.
                                                    cell2.BackgroundL = entryColor;
                                                    cell2.BackgroundR = entryColor;
                                                    cell2.ForegroundL = entryForeground;
                                                    cell2.ForegroundR = entryForeground;
                                                    cell2.TextL = calEntry.LightType.ShortName;
                                                    cell2.isGanzday = true;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays++; }
                                                }
                                            }
                                            //wenn ganzertag oder vormitag-ganztag oder ganztag-nachmittag
                                            else
                                            {
                                                //vormittag-Ganztag
                                                if (calEntry.EndVormittag && calEntry.EntryEnd == day)
                                                {
                                                    // Multi-day entry ending at noon: on its last day
                                                    // only the left half gets the color, without text or
                                                    // a foreground change.
                                                    cell2.BackgroundL = entryColor;
                                                    cell2.IsMorning = true;
                                                    cell2.isGanzday = false;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays += halberTag; }
                                                }

                                                //GanzTag-Nachmittag
                                                else if (calEntry.StartNachmittag && calEntry.EntryStart == day)
                                                {
                                                    // Multi-day entry starting in the afternoon: on its
                                                    // first day only the right half is colored and
                                                    // labelled.
                                                    cell2.BackgroundR = entryColor;
                                                    cell2.ForegroundR = entryForeground;
                                                    cell2.TextR = calEntry.LightType.ShortName;
                                                    cell2.IsAfternoon = true;
                                                    cell2.isGanzday = false;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays += halberTag; }
                                                }

                                                //GanzTage
                                                else if (calEntry.EntryStart == day)
                                                {
                                                    // First day of a full-day span: both halves are
                                                    // colored and the short name is shown once.
                                                    cell2.BackgroundL = entryColor;
                                                    cell2.BackgroundR = entryColor;
                                                    cell2.ForegroundL = entryForeground;
                                                    cell2.ForegroundR = entryForeground;
                                                    cell2.TextL = calEntry.LightType.ShortName;
                                                    cell2.isGanzday = true;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays++; }
                                                }
                                                else
                                                {
                                                    // Middle and last days of a span are colored without
                                                    // text, so each entry's abbreviation appears only on
                                                    // its first day.
                                                    cell2.BackgroundL = entryColor;
                                                    cell2.BackgroundR = entryColor;
                                                    cell2.ForegroundL = entryForeground;
                                                    cell2.ForegroundR = entryForeground;
                                                    cell2.isGanzday = true;
                                                    if (calEntry.LightType.IsSickness && cell1.IsWorkDay)
                                                    { sickDays++; }
                                                }
                                            }

                                            // The legend is keyed by "ShortName - AbsName" text.
                                            // Every type that appears at least once gets exactly
                                            // one entry, in order of first appearance.
                                            string item = calEntry.LightType.ShortName + " - " + calEntry.LightType.AbsName;

                                            if (!legends.Exists(l => l.TextL == item))
                                            {
                                                Evrolor.Common.CellForBericht legenca = new CellForBericht();
                                                legenca.BackgroundL = System.Drawing.Color.Transparent;
                                                legenca.TextL = item;
                                                legends.Add(legenca);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Deputy absences only set the IsStellvertreter flags of the absence
                        // cell's halves, using the same half-day rules. They change no colors,
                        // legend or sick days, and are not filtered by priority or deletion.
                        if (printDeputy)
                        {
                            foreach (CalendarEntry calEntry in deputyEntries)
                            {
                                //wenn der tag im bereich Urlabseqeintrages (Kompletter Tag Teiltag(Vor/Nachmittag))
                                if ((day >= calEntry.EntryStart) && (day <= calEntry.EntryEnd) && !(calEntry.IsApplication & ignore))
                                {
                                    // Hidden sickness entries are skipped here too, as for the
                                    // employee's own entries.
                                    if (!(calEntry.Type.IsSickness && !print))
                                    {
                                        if (calEntry.TotalLengthInDays == 1)
                                        {
                                            if (calEntry.EntryDayTime.ID == "MORNING" && calEntry.EntryEnd == day)
                                            {
                                                cell2.IsStellvertreterL = true;
                                            }

                                            else if (calEntry.EntryDayTime.ID == "AFTERNOON" && calEntry.EntryStart == day)
                                            {
                                                cell2.IsStellvertreterR = true;
                                            }

                                            else
                                            {
                                                cell2.IsStellvertreterL = true;
                                                cell2.IsStellvertreterR = true;
                                            }
                                        }
                                        else
                                        {
                                            if (calEntry.EndVormittag && calEntry.EntryEnd == day)
                                            {
                                                cell2.IsStellvertreterL = true;
                                            }

                                            else if (calEntry.StartNachmittag && calEntry.EntryStart == day)
                                            {
                                                cell2.IsStellvertreterR = true;
                                            }

                                            else if (calEntry.EntryStart == day)
                                            {
                                                cell2.IsStellvertreterL = true;
                                                cell2.IsStellvertreterR = true;
                                            }
                                            else
                                            {
                                                cell2.IsStellvertreterL = true;
                                                cell2.IsStellvertreterR = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Both cells are stored only for existing days; nonexistent days keep just
                        // the IsEmpty cell.
                        data[y, x, 0] = cell1;
                        data[y, x, 1] = cell2;

                        // Advancing only here, for existing days, keeps the weekday running on
                        // correctly from one month into the next.
                        start++;

                    }
                }
            }

            // The legend list and the sick-day total are returned through the parameter map rather
            // than the return value.
            berichtParameter.Add("Legends", legends);
            berichtParameter.Add("sickdays", sickDays);
            return data;
        }
    }
}
