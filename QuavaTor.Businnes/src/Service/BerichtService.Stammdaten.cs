/*
 * Builds Stimulsoft master-data reports for one or more employees. BerichtStammdaten reads the
 * "Mitarbeiter" parameter and hands a single employee to the detailed builder and several
 * employees to the list builder. Each builder loads an .mrt template and fills a DataSet "Gesamt"
 * with two tables: "Daten", with one row per employee, and "Metadaten", with one row holding the
 * I18N texts, print time, organisation name, version and product. It registers the DataSet under
 * "Data" and returns the report under the key "report". Employee details, deputies, passwords and
 * expiry dates come from Utils.Facade.Instance while the rows are built. GetUserNameBySID turns a
 * Windows SID into an account name, and GetDateTimeString formats a date but marks a 29 February
 * in a non-leap year with "!!".
 */
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Stimulsoft.Report;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using Utils = QuavaTor.Businnes;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Dispatches on the number of employees in the "Mitarbeiter" parameter. The result map
        /// holds the built report under "report", or stays empty when nothing can be reported.
        /// </summary>
        private static StringHashMap BerichtStammdaten(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            StringHashMap result = new StringHashMap();
            // Without the key there is nothing to report, so callers get an empty map with no
            // "report" entry.
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                return result;
            }

            // The cast expects the parameter value to be an ObservableCollection<Mitarbeiter>. Any
            // other type throws InvalidCastException here.
            ObservableCollection<Mitarbeiter> mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            // A count of exactly 1 gives the detailed single-employee report and 2 or more give
            // the list report. An empty collection falls through both branches and returns the
            // empty map.
            if (mitarbeiter.Count == 1)
            {
                result = BerichtStammdatenOneUser(berichtParameter, I18N, lang);
            }
            else if (mitarbeiter.Count > 1)
            {
                result = BerichtStammdatenForUsers(berichtParameter, I18N, lang);
            }

            return result;
        }

        /// <summary>
        /// Web-Zeiterfassung-266 Userdaten AD anzeigen in Zeiterfassung und Website
        /// </summary>
        private static String GetUserNameBySID(String strSid)
        {
            try
            {
                if(strSid.Length>0)
                    return (new SecurityIdentifier(strSid).Translate(typeof(NTAccount))).Value;
                return strSid.ToString();
            }
            catch
            {
                return strSid.ToString();
            }
        }

        /// <summary>
        /// Web-Zeiterfassung-266 Userdaten AD anzeigen in Zeiterfassung und Website
        /// </summary>
        private static StringHashMap BerichtStammdatenForUsers(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            // Builds the multi-employee list report, with one "Daten" row per employee sorted by
            // department. Unlike the single report, it shows a weekly hour total instead of
            // per-day times, and it adds the AD account, the deputies and the deputy group.
            StringHashMap result = new StringHashMap();
            Bericht bericht = new Bericht();
            string BeichtePfad;

            // The unboxing cast requires "KomplteteBericht" to be present and to hold a bool. It
            // chooses between the complete template and the short one, and both are fed the same
            // table.
            if ((bool)berichtParameter.Value("KomplteteBericht"))
            {
                BeichtePfad = GetBerichtePfad("StammdatenCompleteForUsers.mrt");
            }
            else
            {
                BeichtePfad = GetBerichtePfad("StammdatenForUsers.mrt");
            }
            // The template is loaded before the data is registered at the end. RegData then binds
            // the DataSet to the data sources the template already defines.
            bericht.Report.Load(BeichtePfad);

            System.Data.DataSet dataSet = new System.Data.DataSet("Gesamt");
            System.Data.DataTable table = new System.Data.DataTable("Daten");
            System.Data.DataTable metadaten = new System.Data.DataTable("Metadaten");
            // Column names and types must match the fields the .mrt templates reference.
            // Geburtstag, Eintrittsdatum and Austrittsdatum take DateTime values.
            // Wochenarbeitsstunden is decimal, so the string written into it later is converted by
            // the column on assignment.
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Position", typeof(string));
            table.Columns.Add("Abteilung", typeof(string));
            table.Columns.Add("Personalnummer", typeof(string));
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("EMail", typeof(string));
            table.Columns.Add("Geschlecht", typeof(string));
            table.Columns.Add("Geburtstag", typeof(DateTime));
            table.Columns.Add("Loginname", typeof(string));
            table.Columns.Add("Passwort", typeof(string));
            table.Columns.Add("ActiveDirectory", typeof(string));
            table.Columns.Add("DefaultStellvertreter", typeof(string));
            table.Columns.Add("StellvertreterGruppe", typeof(string));
            table.Columns.Add("StellvertretungErforderlich", typeof(string));
            table.Columns.Add("ObligatorischeStellvertreter", typeof(int));
            table.Columns.Add("Rufnummer", typeof(string));
            table.Columns.Add("Eintrittsdatum", typeof(DateTime));
            table.Columns.Add("Austrittsdatum", typeof(DateTime));
            table.Columns.Add("AbweichendesVerfallsdatum", typeof(string));
            table.Columns.Add("Jahresurlaub", typeof(int));
            table.Columns.Add("Wochenarbeitsstunden", typeof(decimal));

            // Adds one string column per I18N key so the template can bind its localized labels. A
            // key equal to Druckdatum, Firma, Version or Produkt would make the Columns.Add calls
            // below throw DuplicateNameException.
            foreach (string key in I18N.GetKeys())
            {
                metadaten.Columns.Add(key, typeof(string));
            }
            metadaten.Columns.Add("Druckdatum", typeof(DateTime));
            metadaten.Columns.Add("Firma", typeof(string));
            metadaten.Columns.Add("Version", typeof(string));
            metadaten.Columns.Add("Produkt", typeof(string));

            // Rows are ordered by department name and then by FullName2, so the report groups
            // people by department. An employee without an OrgUnit is sorted and shown with an
            // empty department name.
            ObservableCollection<Mitarbeiter> mitarbeiter = new ObservableCollection<Mitarbeiter>(((ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter")).OrderBy(m1 => m1.OrgUnit != null ? m1.OrgUnit.Name : "").ThenBy(m1 => m1.FullName2));

            foreach (Mitarbeiter ma in mitarbeiter)
            {
                // ma is the same object that sits in the parameter collection, so the freshly
                // loaded AbsUser replaces the one the caller holds. Every later field in this loop
                // reads from this reloaded user.
                ma.AbsUser = Utils.Facade.Instance.GetUser(ma.ID, false, true, true, false, false);
                // An empty holiday-list name is shown as "-" so the report cell is never blank.
                string sRegion = ma.AbsUser.DefaultHolidayDateList.DateListName;
                if (sRegion == "")
                {
                    sRegion = "-";
                }
                //Web-AbsenceManagement-958: Tel Nr anzeigen
                string sPhoneNumber = ma.AbsUser.Attributes.GetAttributeValue("Phone number");
                if (sPhoneNumber == "")
                {
                    sPhoneNumber = "-";
                }

                // Adds up the WorkTime minutes of all seven weekdays and converts them to hours.
                // For example, five days of 480 minutes give 2400 / 60 = 40.0. An entry whose
                // WeekDay matches none of the seven branches adds nothing.
                double arbeitszeit = 0;
                foreach (WorkDay day in ma.AbsUser.WorkDays)
                {
                    if (day.WeekDay == WorkWeekDay.Monday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Tuesday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Wednesday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Thursday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Friday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Saturday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                    else if (day.WeekDay == WorkWeekDay.Sunday)
                    {
                        arbeitszeit += day.WorkTime / 60d;
                    }
                }

                // Gender NULL shows "-", and MALE and FEMALE show their localized SuiteI18N texts.
                // Any other Gender value leaves the cell as an empty string.
                string sGenderNull = "-";
                string sGenderMale = SuiteI18N.Res("EnumGender_male", null);
                string sGenderFemale = SuiteI18N.Res("EnumGender_female", null);
                string sGender = string.Empty;
                if (ma.AbsUser.Gender != Gender.NULL)
                {
                    if (ma.AbsUser.Gender == Gender.MALE)
                    {
                        sGender = sGenderMale;
                    }
                    else if (ma.AbsUser.Gender == Gender.FEMALE)
                    {
                        sGender = sGenderFemale;
                    }
                }
                else
                {
                    sGender = sGenderNull;
                }

                //Web-Zeiterfassung-266 Userdaten AD anzeigen in Zeiterfassung und Website
                var strDomainUserName = GetUserNameBySID(Utils.Facade.Instance.GetUserNTSID(ma.ID));

                // Deputy names are joined with ";" only while each earlier deputy slot is
                // non-null. For example, deputies 1 and 2 set with 3 null give "A;B", even if 4
                // and 5 are set. Nothing is listed unless the first deputy exists with an ID above
                // 0.
                string delimiter = ";";
                string DefaultStellvertreter = string.Empty;
                if (ma.AbsUser.DefaultDeputy != null && ma.AbsUser.DefaultDeputy.ID > 0)
                {
                    DefaultStellvertreter += ma.AbsUser.DefaultDeputy.UserFullName + delimiter;
                    if (ma.AbsUser.DefaultDeputy2 != null)
                    {
                        DefaultStellvertreter += ma.AbsUser.DefaultDeputy2.UserFullName + delimiter;
                        if (ma.AbsUser.DefaultDeputy3 != null)
                        {
                            DefaultStellvertreter += ma.AbsUser.DefaultDeputy3.UserFullName + delimiter;
                            if (ma.AbsUser.DefaultDeputy4 != null)
                            {
                                DefaultStellvertreter += ma.AbsUser.DefaultDeputy4.UserFullName + delimiter;
                                if (ma.AbsUser.DefaultDeputy5 != null)
                                {
                                    DefaultStellvertreter += ma.AbsUser.DefaultDeputy5.UserFullName + delimiter;
                                }
                            }
                        }
                    }

                    // Removes the trailing ";" left by the last appended name, so "A;B;" becomes
                    // "A;B".
                    if (DefaultStellvertreter.Length > 0)
                        DefaultStellvertreter = DefaultStellvertreter.Substring(0, DefaultStellvertreter.Length - 1);
                }

                //Stellvertreter bei Berichten anzeigen (Web-Abwesenheitsmanagement-589)
                string sDefaultStellvertreterGruppe = string.Empty;
                // The group name is looked up through the group's KtxId. When the employee has no
                // deputy group, the cell stays empty.
                StellvertreterGruppe objGruppe = Utils.Facade.Instance.GetStellvertreterGruppe(ma.ID);
                if (objGruppe != null)
                {
                    sDefaultStellvertreterGruppe = Utils.Facade.Instance.GetGruppe(objGruppe.KtxId).Bezeichnung;
                }

                //Stellvertretung erforderlich
                string sSubstitutionRequired = "";
                // The boolean flag becomes the localized yes or no text.
                if (ma.AbsUser.SubstitutionRequired)
                {
                    sSubstitutionRequired = SuiteI18N.Res("DialogBerichteStellvertreterJa", null);
                }
                else
                {
                    sSubstitutionRequired = SuiteI18N.Res("DialogBerichteStellvertreterNein", null);
                }

                //Web-Zeiterfassung-205 Stellvertretungserfordernis
                var DefaultObligatorischeStellvertreter = ma.AbsUser.ObligatorySubstitutionNumber;

                //Web-Zeiterfassung-266 Userdaten AD anzeigen in Zeiterfassung und Website
                int iUserPassword = Utils.Facade.Instance.GetUserPassword(ma.ID).Length;

                // Every column is filled from the values prepared above before the row is added to
                // the table.
                DataRow row = table.NewRow();
                row["Name"] = ma.FullName2;
                row["Position"] = ma.AbsUser.Position;
                // Uses the same empty-string fallback as the sort key, so employees without an
                // OrgUnit sort and display together.
                row["Abteilung"] = ma.OrgUnit != null ? ma.OrgUnit.Name : "";
                row["Personalnummer"] = ma.AbsUser.PersonalNumber;
                row["Region"] = sRegion;
                row["EMail"] = ma.AbsUser.Email;
                row["Geschlecht"] = sGender;
                row["Geburtstag"] = ma.AbsUser.Birthday;
                row["Loginname"] = ma.AbsUser.LoginName;
                // One asterisk is written per character of the value returned by GetUserPassword,
                // so 8 characters give "********". The value itself is never put into the table.
                row["Passwort"] = new string('*', iUserPassword);
                row["ActiveDirectory"] = strDomainUserName;
                row["DefaultStellvertreter"] = DefaultStellvertreter;
                row["StellvertreterGruppe"] = sDefaultStellvertreterGruppe;
                row["StellvertretungErforderlich"] = sSubstitutionRequired;
                row["ObligatorischeStellvertreter"] = DefaultObligatorischeStellvertreter;
                row["Rufnummer"] = sPhoneNumber;
                row["Eintrittsdatum"] = ma.AbsUser.EntryDate;
                row["Austrittsdatum"] = ma.AbsUser.RetirementDate;
                // The expiry date is written day and full month name in the current culture, for
                // example "31.März" under a German culture. When no date is returned, "-" is
                // shown.
                DateTime? expiryDate = Utils.Facade.Instance.GetDefaultVacationExpiryDate(ma.ID);
                if (!expiryDate.HasValue)
                {
                    row["AbweichendesVerfallsdatum"] = "-";
                }
                else
                {
                    row["AbweichendesVerfallsdatum"] = expiryDate.Value.ToString("dd.MMMM");
                }
                row["Jahresurlaub"] = ma.AbsUser.DefaultAnnualLeave;
                // The double total is stored as a string, which the decimal column parses when it
                // is assigned.
                row["Wochenarbeitsstunden"] = arbeitszeit.ToString();
                table.Rows.Add(row);
            }

            // The single metadata row carries the translated labels and footer values shared by
            // every page of the report.
            DataRow rowMetadaten = metadaten.NewRow();
            foreach (string key in I18N.GetKeys())
            {
                rowMetadaten[key] = (string)I18N.Value(key);
            }
            // The print time is the local time at which the report data is built, not when it is
            // later rendered.
            rowMetadaten["Druckdatum"] = DateTime.Now;
            // The organisation name comes from AbteilungService.GetOrganisationName with 0 as
            // argument.
            rowMetadaten["Firma"] = AbteilungService.GetOrganisationName(0);
            // The version text is built from the version of the executing assembly through
            // VersionUtil.
            string strMajorMinorBuild = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
            rowMetadaten["Version"] = strMajorMinorBuild;
            rowMetadaten["Produkt"] = "Evrolor Suite";
            metadaten.Rows.Add(rowMetadaten);

            dataSet.Tables.Add(table);
            dataSet.Tables.Add(metadaten);
            // The tables "Daten" and "Metadaten" are exposed to the template as sources under the
            // name "Data".
            bericht.Report.RegData("Data", dataSet);

            // Callers pick the report up from the result under the key "report".
            result.Add("report", bericht.Report);

            return result;
        }

        /// <summary>
        /// Builds the detailed report for a single employee from Stammdaten.mrt. Instead of
        /// deputies and a weekly total, it shows personal attributes such as children, family
        /// status and employment type, along with a formatted working time for each weekday.
        /// </summary>
        private static StringHashMap BerichtStammdatenOneUser(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            StringHashMap result = new StringHashMap();
            // bSelected is never changed, so every weekday time is passed to getTimespanFormatted
            // with false as the second argument.
            bool bSelected = false;
            Bericht bericht = new Bericht();
            string BeichtePfad = GetBerichtePfad("Stammdaten.mrt");

            bericht.Report.Load(BeichtePfad);

            System.Data.DataSet dataSet = new System.Data.DataSet("Gesamt");
            System.Data.DataTable table = new System.Data.DataTable("Daten");
            System.Data.DataTable metadaten = new System.Data.DataTable("Metadaten");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Abteilung", typeof(string));
            table.Columns.Add("Passwort", typeof(string));
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Geburtstag", typeof(DateTime));
            table.Columns.Add("EMail", typeof(string));
            table.Columns.Add("Position", typeof(string));
            table.Columns.Add("Personalnummer", typeof(string));
            table.Columns.Add("Rufnummer", typeof(string));
            table.Columns.Add("Kinder", typeof(string));
            table.Columns.Add("Familienstand", typeof(string));
            table.Columns.Add("Vollzeitmitarbeiter", typeof(string));
            table.Columns.Add("ExternerMitarbeiter", typeof(string));
            table.Columns.Add("Eintrittsdatum", typeof(DateTime));
            table.Columns.Add("Austrittsdatum", typeof(DateTime));
            table.Columns.Add("AbweichendesVerfallsdatum", typeof(string));
            table.Columns.Add("Stellvertreter", typeof(string));
            table.Columns.Add("Jahresurlaub", typeof(int));
            table.Columns.Add("ArbeitstagMontag", typeof(string));
            table.Columns.Add("ArbeitstagDienstag", typeof(string));
            table.Columns.Add("ArbeitstagMittwoch", typeof(string));
            table.Columns.Add("ArbeitstagDonnerstag", typeof(string));
            table.Columns.Add("ArbeitstagFreitag", typeof(string));
            table.Columns.Add("ArbeitstagSamstag", typeof(string));
            table.Columns.Add("ArbeitstagSonntag", typeof(string));

            foreach (string key in I18N.GetKeys())
            {
                metadaten.Columns.Add(key, typeof(string));
            }
            metadaten.Columns.Add("Druckdatum", typeof(DateTime));
            metadaten.Columns.Add("Firma", typeof(string));
            metadaten.Columns.Add("Version", typeof(string));
            metadaten.Columns.Add("Produkt", typeof(string));

            // Webapp - Berichtsfunktionen zeigen falsche Arbeitszeit an (Web-illness-199) 
            ObservableCollection<Mitarbeiter> mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            // Only the first element is used. The dispatcher calls this method only when the
            // collection holds exactly one employee.
            Mitarbeiter selectedMitarbeiter = mitarbeiter[0];

            // The user is loaded with all options false, and the region is then fetched separately
            // and stored in DefaultHolidayDateList. Both results are written onto the caller's
            // Mitarbeiter object.
            selectedMitarbeiter.AbsUser = Utils.Facade.Instance.GetUser(selectedMitarbeiter.ID, false, false, false, false, false);
            selectedMitarbeiter.AbsUser.DefaultHolidayDateList = Utils.Facade.Instance.GetRegionOfUser(selectedMitarbeiter.ID);
            var row = table.NewRow();
            string sRegion = selectedMitarbeiter.AbsUser.DefaultHolidayDateList.DateListName;
            if (sRegion == "")
            {
                sRegion = "-";
            }
            //Web-AbsenceManagement-958: Tel Nr anzeigen
            string sPhoneNumber = selectedMitarbeiter.AbsUser.Attributes.GetAttributeValue("Phone number");
            if (sPhoneNumber == "")
            {
                sPhoneNumber = "-";
            }
            // Children values "-1", "0" and "" all appear as "-". Any other value, such as "2", is
            // shown as stored.
            string sChildren = selectedMitarbeiter.AbsUser.Attributes.GetAttributeValue("Children");
            if (sChildren == "-1")
            {
                sChildren = "-";//weil -1 zeigt "nicht bekant" was die benutzter nicht versteht
            }
            else if (sChildren == "0")
            {
                sChildren = "-";
            }
            else if (sChildren == "")
            {
                sChildren = "-";
            }
            // Family status, full-time and external flags are shown exactly as stored, with an
            // empty value replaced by "-".
            string sFamilyFlag = selectedMitarbeiter.AbsUser.Attributes.GetAttributeValue("Family status");
            if (sFamilyFlag == "")
            {
                sFamilyFlag = "-";
            }
            string sFullTimeEmployeeFlag = selectedMitarbeiter.AbsUser.Attributes.GetAttributeValue("Fulltime employee");
            if (sFullTimeEmployeeFlag == "")
            {
                sFullTimeEmployeeFlag = "-";
            }
            string sExternalEmployee = selectedMitarbeiter.AbsUser.Attributes.GetAttributeValue("External employee");
            if (sExternalEmployee == "")
            {
                sExternalEmployee = "-";
            }
            //Stellvertretung erforderlich
            string sSubstitutionRequired = "";
            if (selectedMitarbeiter.AbsUser.SubstitutionRequired)
            {
                sSubstitutionRequired = SuiteI18N.Res("DialogBerichteStellvertreterJa", null);
            }
            else
            {
                sSubstitutionRequired = SuiteI18N.Res("DialogBerichteStellvertreterNein", null);
            }


            // Each weekday has a "works" flag and a duration, both filled from WorkDays below. A
            // weekday missing from WorkDays keeps false and an empty TimeSpan, and later shows
            // "-".
            bool arbeitetMontag = false;
            bool arbeitetDienstag = false;
            bool arbeitetMittwoch = false;
            bool arbeitetDonnerstag = false;
            bool arbeitetFreitag = false;
            bool arbeitetSamstag = false;
            bool arbeitetSonntag = false;
            TimeSpan arbeitstagMontag = new TimeSpan();
            TimeSpan arbeitstagDienstag = new TimeSpan();
            TimeSpan arbeitstagMittwoch = new TimeSpan();
            TimeSpan arbeitstagDonnerstag = new TimeSpan();
            TimeSpan arbeitstagFreitag = new TimeSpan();
            TimeSpan arbeitstagSzmstag = new TimeSpan();
            TimeSpan arbeitstagSonntag = new TimeSpan();
            

            // If the same weekday appears twice in WorkDays, the later entry overwrites the
            // earlier one. A WorkTime of 0 or less sets the flag to false.
            foreach (WorkDay day in selectedMitarbeiter.AbsUser.WorkDays)
            {
                if (day.WeekDay == WorkWeekDay.Monday)
                {
                    arbeitetMontag = day.WorkTime > 0;
                    arbeitstagMontag = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Tuesday)
                {
                    arbeitetDienstag = day.WorkTime > 0;
                    arbeitstagDienstag = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Wednesday)
                {
                    arbeitetMittwoch = day.WorkTime > 0;
                    arbeitstagMittwoch = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Thursday)
                {
                    arbeitetDonnerstag = day.WorkTime > 0;
                    arbeitstagDonnerstag = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Friday)
                {
                    arbeitetFreitag = day.WorkTime > 0;
                    arbeitstagFreitag = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Saturday)
                {
                    arbeitetSamstag = day.WorkTime > 0;
                    arbeitstagSzmstag = TimeSpan.FromMinutes(day.WorkTime);
                }
                else if (day.WeekDay == WorkWeekDay.Sunday)
                {
                    arbeitetSonntag = day.WorkTime > 0;
                    arbeitstagSonntag = TimeSpan.FromMinutes(day.WorkTime);
                }
            }

            // Only working days get a formatted time, and the rest show "-". For example, a Monday
            // WorkTime of 480 becomes TimeSpan.FromMinutes(480), which is 8 hours, before
            // formatting.
            string arbeitszeitFormattedMontag = arbeitetMontag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagMontag, bSelected) : "-";
            string arbeitszeitFormattedDienstag = arbeitetDienstag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagDienstag, bSelected) : "-";
            string arbeitszeitFormattedMittwoch = arbeitetMittwoch ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagMittwoch, bSelected) : "-";
            string arbeitszeitFormattedDonnerstag = arbeitetDonnerstag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagDonnerstag, bSelected) : "-";
            string arbeitszeitFormattedFreitag = arbeitetFreitag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagFreitag, bSelected) : "-";
            string arbeitszeitFormattedSamstag = arbeitetSamstag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagSzmstag, bSelected) : "-";
            string arbeitszeitFormattedSonntag = arbeitetSonntag ? Evrolor.Common.TimeSpanUtil.getTimespanFormatted(arbeitstagSonntag, bSelected) : "-";

            // Zeigt bei historischen Arbeitszeiten "*" anstatt 00:00 in Report Stammdaten bzw. Stammdaten detail 
            if (Utils.Facade.Instance.IstHistorischeArbeitszeitAktiv(selectedMitarbeiter.ID))
            {
                // Both conditions are needed: the employee has historical working times active and
                // the module is licensed. Only then are all seven values, including any "-",
                // replaced by "*".
                if (LizenzService.IsHistorischeArbeitszeitenModulAktiviert())
                {
                    arbeitszeitFormattedMontag = "*";
                    arbeitszeitFormattedDienstag = "*";
                    arbeitszeitFormattedMittwoch = "*";
                    arbeitszeitFormattedDonnerstag = "*";
                    arbeitszeitFormattedFreitag = "*";
                    arbeitszeitFormattedSamstag = "*";
                    arbeitszeitFormattedSonntag = "*";
                }
            }

            // This report shows FullName, while the list report shows FullName2.
            row["Name"] = selectedMitarbeiter.FullName;
            row["Abteilung"] = selectedMitarbeiter.OrgUnit != null ? selectedMitarbeiter.OrgUnit.Name : "";
            // Only the presence of a password is shown, with a fixed "***" so its length is not
            // revealed. Without a password the cell shows "-".
            row["Passwort"] = selectedMitarbeiter.AbsUser.HasPassword ? "***" : "-";
            row["Region"] = sRegion;
            row["Geburtstag"] = selectedMitarbeiter.AbsUser.Birthday;
            row["EMail"] = selectedMitarbeiter.AbsUser.Email;
            row["Position"] = selectedMitarbeiter.AbsUser.Position;
            row["Personalnummer"] = selectedMitarbeiter.AbsUser.PersonalNumber;
            row["Rufnummer"] = sPhoneNumber;
            row["Kinder"] = sChildren;
            row["Familienstand"] = sFamilyFlag;
            row["Vollzeitmitarbeiter"] = sFullTimeEmployeeFlag;
            row["ExternerMitarbeiter"] = sExternalEmployee;
            row["Eintrittsdatum"] = selectedMitarbeiter.AbsUser.EntryDate;
            row["Austrittsdatum"] = selectedMitarbeiter.AbsUser.RetirementDate;
            // The same expiry-date rule as the list report applies: "-" when no date is returned,
            // otherwise the day and month name in the current culture.
            DateTime? expiryDate = Utils.Facade.Instance.GetDefaultVacationExpiryDate(selectedMitarbeiter.ID);
            if (!expiryDate.HasValue)
            {
                row["AbweichendesVerfallsdatum"] = "-";
            }
            else
            {
                row["AbweichendesVerfallsdatum"] = expiryDate.Value.ToString("dd.MMMM");
            }
            // The "Stellvertreter" column receives the localized yes or no text for
            // SubstitutionRequired, not any deputy names.
            row["Stellvertreter"] = sSubstitutionRequired;
            row["Jahresurlaub"] = selectedMitarbeiter.AbsUser.DefaultAnnualLeave;
            row["ArbeitstagMontag"] = arbeitszeitFormattedMontag;
            row["ArbeitstagDienstag"] = arbeitszeitFormattedDienstag;
            row["ArbeitstagMittwoch"] = arbeitszeitFormattedMittwoch;
            row["ArbeitstagDonnerstag"] = arbeitszeitFormattedDonnerstag;
            row["ArbeitstagFreitag"] = arbeitszeitFormattedFreitag;
            row["ArbeitstagSamstag"] = arbeitszeitFormattedSamstag;
            row["ArbeitstagSonntag"] = arbeitszeitFormattedSonntag;

            table.Rows.Add(row);

            // The metadata row is built exactly as in the list report, so both templates can use
            // the same label and footer fields.
            DataRow rowMetadaten = metadaten.NewRow();
            foreach (string key in I18N.GetKeys())
            {
                rowMetadaten[key] = (string)I18N.Value(key);
            }
            rowMetadaten["Druckdatum"] = DateTime.Now;
            rowMetadaten["Firma"] = AbteilungService.GetOrganisationName(0);
            string strMajorMinorBuild = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
            rowMetadaten["Version"] = strMajorMinorBuild;
            rowMetadaten["Produkt"] = "Evrolor Suite";
            metadaten.Rows.Add(rowMetadaten);

            dataSet.Tables.Add(table);
            dataSet.Tables.Add(metadaten);
            bericht.Report.RegData("Data", dataSet);

            result.Add("report", bericht.Report);

            return result;
        }


		/// <summary>
		/// Returns the culture's short date ("d") for a valid date. For 29 February in a non-leap
		/// year, which DateTime cannot construct, it builds the text by hand and appends "!!".
		/// Other impossible dates, such as 31 April, still throw ArgumentOutOfRangeException in the
		/// DateTime constructor.
		/// </summary>
		private static string GetDateTimeString(int year, int month, int day, System.Globalization.CultureInfo culture)
        {
			string result;

			// Only the exact combination of month 2, day 29 and a non-leap year takes this branch.
			// For example, 2024-02-29 is a valid date and goes to the normal formatting path.
			if (!DateTime.IsLeapYear(year) && month == 2 && day == 29)
			{
				// The culture name is checked by substring with "de" first, so a name like "de-CH"
				// gives the German pattern. Year 2023 gives "29.2.2023!!", with the month not
				// zero-padded.
				if (culture.Name.Contains("de"))
				{
					result = string.Format("29.{0}.{1}!!", month, year);
				}
				else if (culture.Name.Contains("en"))
				{
					// The US-style order puts the month first, so year 2023 gives "2/29/2023!!".
					result = string.Format("{0}/{1}/{2}!!", month, 29, year);
				}
				else
				{
					// Cultures matching neither "de" nor "en" fall back to the German day-first
					// pattern.
					result = string.Format("29.{0}.{1}!!", month, year);
				}
			}
			else
			{
				var fechaString = new DateTime(year, month, day);
				// The short date pattern comes from the given culture. For example, 2024-03-05
				// gives "05.03.2024" under de-DE and "3/5/2024" under en-US.
				result = fechaString.ToString("d", culture);
			}
			return result;
        }
	}
}
