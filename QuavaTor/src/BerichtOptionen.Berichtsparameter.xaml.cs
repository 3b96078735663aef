/*
 * Sets up the month, year and week pickers of the report options dialog and collects the chosen
 * settings into a name-keyed StringHashMap for the selected report type. The month helpers fill
 * year combos from the time-recording activation year up to the current year, and preselect either
 * last month or the current month. Each Set*Filter method writes a date picker and its label, then
 * calls a matching Set* method that copies the picker value into the properties Von, Bis, DpKW,
 * DpKWVon, DpKWBis or Jahr. GetBerichtsparameter decides which keys to include from each panel's
 * Visibility. Panels must therefore be shown or hidden, and those properties updated, before it is
 * called.
 */
using Evrolor.Zeiterfassung.Data;
using Evrolor.Common.Core;
using static Evrolor.Common.Core.BerichtTyp;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Evrolor.Common;
using QuavaTor.Businnes;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Data = Evrolor.Zeiterfassung.Data;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using Window = System.Windows.Window;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für BerichtOptionen.xaml
    /// </summary>
    public partial class BerichtOptionen : Window
    {
        /// <summary>
        /// Monat- und Jahrauswahl einblenden.
        /// </summary>
        private void MonatAuswahlEinblenden_forZuschlage()
        {
            // Showing the panel first matters because GetBerichtsparameter adds SelectYear,
            // SelectMonth, SelectYearBis and SelectMonthBis only while spVonBisMonatAuswahl is
            // visible.
            spVonBisMonatAuswahl.Visibility = Visibility.Visible;
            cboYear_Von.Items.Clear();
            cboYear_Bis.Items.Clear();

            var aktivierungsDatum = GlobalCache.Instance.zeAktivierung;
            // Lists every year from the activation year through the current year. For example, an
            // activation on 2021-03-15 viewed in 2024 gives 2021, 2022, 2023 and 2024. An
            // activation date in a future year leaves both combos empty.
            for (var i = aktivierungsDatum.Date.Year; i <= DateTime.Now.Year; i++)
            {
                // If the activation year is 1900 or earlier, for example year 1, the loop still
                // starts there, but only 1901 onward reaches the combos.
                if (i > 1900)
                {
                    cboYear_Von.Items.Add(i);
                    cboYear_Bis.Items.Add(i);
                }
            }

            // Keeps the day and time of now. For example, 2024-03-31 becomes 2024-02-29.
            var lastMonth = DateTime.Now.AddMonths(-1);

            cboMonth_Von.Items.Clear();
            cboMonth_Bis.Items.Clear();

            // Die tatsächlichen Monate hinzufügen
            for (var month = 1; month <= 12; month++)
            {
                // Culture month names are added in order, so index 0 is January, and
                // GetBerichtsparameter turns SelectedIndex + 1 back into the month number.
                cboMonth_Von.Items.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(month));
                cboMonth_Bis.Items.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(month));
            }

            // Preselects the current month while last month is not yet after the activation date,
            // otherwise last month. Activation 2024-03-10 viewed on 2024-03-20 gives lastMonth
            // 2024-02-20, so March 2024 is chosen; viewed on 2024-05-20 it gives April 2024. In
            // the else branch lastMonth is later than the activation date, so its year is already
            // one of the listed years.
            if (lastMonth <= aktivierungsDatum.Date)
            {
                // SelectedItem is matched against the boxed int years added above, so the year is
                // passed as an int and not as text.
                cboYear_Von.SelectedItem = DateTime.Now.Year;
                cboMonth_Von.SelectedIndex = DateTime.Now.Month - 1;
                cboYear_Bis.SelectedItem = DateTime.Now.Year;
                cboMonth_Bis.SelectedIndex = DateTime.Now.Month - 1;
            }
            else
            {
                cboYear_Von.SelectedItem = lastMonth.Year;
                cboMonth_Von.SelectedIndex = lastMonth.Month - 1;

                cboYear_Bis.SelectedItem = lastMonth.Year;
                cboMonth_Bis.SelectedIndex = lastMonth.Month - 1;
            }
        }

        /// <summary>
        /// Single-month variant of the method above for spMonatAuswahl, whose cboYear_2 and
        /// cboMonth_2 feed either BerichtMonat or SelectYear/SelectMonth in GetBerichtsparameter.
        /// It uses the same year range and the same last-month or current-month preselection rule.
        /// </summary>
        private void MonatAuswahlEinblenden_forZE()
        {
            spMonatAuswahl.Visibility = Visibility.Visible;
            cboYear_2.Items.Clear();

            var aktivierungsDatum = GlobalCache.Instance.zeAktivierung;
            for (var i = aktivierungsDatum.Date.Year; i <= DateTime.Now.Year; i++)
            {
                if (i > 1900)
                {
                    cboYear_2.Items.Add(i);
                }
            }

            var lastMonth = DateTime.Now.AddMonths(-1);

            cboMonth_2.Items.Clear();

            // Die tatsächlichen Monate hinzufügen
            for (var month = 1; month <= 12; month++)
            {
                cboMonth_2.Items.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(month));
            }

            if (lastMonth <= aktivierungsDatum.Date)
            {
                cboYear_2.SelectedItem = DateTime.Now.Year;
                cboMonth_2.SelectedIndex = DateTime.Now.Month - 1;
            }
            else
            {
                cboYear_2.SelectedItem = lastMonth.Year;
                cboMonth_2.SelectedIndex = lastMonth.Month - 1;
            }
        }

        /// <summary>
        /// While this panel is visible, GetBerichtsparameter reads
        /// chcIndustriestunden.IsChecked.Value, so the checkbox must hold true or false then.
        /// </summary>
        private void IsIndustriestundenEinblenden()
        {
            spIsIndustriestunden.Visibility = Visibility.Visible;
        }

        #region Setze den Filter

        /// <summary>
        /// Sets the end date picker and its label, or resets both to the placeholder text on null,
        /// and then tries to refresh Von and Bis.
        /// </summary>
        private void SetBisFilter(DateTime? datum)
        {
            if (datum != null)
            {
                dpBis.SelectedDate = datum;
                // Reads back the value just assigned, so the label shows the same date in the
                // current culture's short date format.
                DateTime checkDat = (DateTime)dpBis.SelectedDate;
                dpBisText.Text = checkDat.ToShortDateString();
            }
            else
            {
                dpBis.SelectedDate = null;
                dpBisText.Text = SuiteI18N.Res("DatumsauswahlText");
            }

            // SetVonBis copies only when both pickers hold a date, so clearing one picker leaves
            // the earlier Von and Bis values in place.
            SetVonBis();
        }

        /// <summary>
        /// Sets the single-week picker. Its label is built from the date's year, the localized week
        /// label and the week number from DateTimeUtil.GetCalendarWeek. On null the picker is
        /// cleared and the week placeholder text is shown.
        /// </summary>
        private void SetdpKWFilter(DateTime? datum)
        {
            if (datum != null)
            {
                dpKW.SelectedDate = datum;

                DateTime firstDayInWeek = DateTimeUtil.GetFirstDayOfWeek(datum.Value);
                DateTime lastDayInWeek = DateTimeUtil.GetLastDayOfWeek(datum.Value);
                var checkKW = DateTimeUtil.GetCalendarWeek(datum.Value);

                dpKWText.Text = datum.Value.Year + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + checkKW;
            }
            else
            {
                dpKW.SelectedDate = null;
                dpKWText.Text = SuiteI18N.Res("DialogBerichteWochenkalenderText");
            }

            // DpKW changes only when the picker has a date, so a cleared picker keeps the previous
            // week in the dpKW parameter.
            SetDpKW();
        }
        /// <summary>
        /// Start-week counterpart of SetdpKWFilter. It feeds DpKWVon, which is sent as dpKWVon
        /// while panelVonBisWochendatum is visible.
        /// </summary>
        private void SetdpKWVonFilter(DateTime? datum)
        {
            if (datum != null)
            {
                dpKWVon.SelectedDate = datum;

                DateTime firstDayInWeek = DateTimeUtil.GetFirstDayOfWeek(datum.Value);
                DateTime lastDayInWeek = DateTimeUtil.GetLastDayOfWeek(datum.Value);
                var checkKW = DateTimeUtil.GetCalendarWeek(datum.Value);

                dpKWVonText.Text = datum.Value.Year + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + checkKW;
            }
            else
            {
                dpKWVon.SelectedDate = null;
                dpKWVonText.Text = SuiteI18N.Res("DialogBerichteWochenkalenderText");
            }

            SetDpKWVon();
        }

        /// <summary>
        /// End-week counterpart of SetdpKWFilter. It feeds DpKWBis, which is sent as dpKWBis.
        /// </summary>
        private void SetdpKWBisFilter(DateTime? datum)
        {
            if (datum != null)
            {
                dpKWBis.SelectedDate = datum;

                DateTime firstDayInWeek = DateTimeUtil.GetFirstDayOfWeek(datum.Value);
                DateTime lastDayInWeek = DateTimeUtil.GetLastDayOfWeek(datum.Value);
                var checkKW = DateTimeUtil.GetCalendarWeek(datum.Value);

                dpKWBisText.Text = datum.Value.Year + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + checkKW;
            }
            else
            {
                dpKWBis.SelectedDate = null;
                dpKWBisText.Text = SuiteI18N.Res("DialogBerichteWochenkalenderText");
            }

            SetDpKWBis();
        }

        /// <summary>
        /// Start-date counterpart of SetBisFilter. It feeds Von through SetVonBis under the same
        /// both-dates-set rule.
        /// </summary>
        private void SetVonFilter(DateTime? datum)
        {
            if (datum != null)
            {
                dpVon.SelectedDate = datum;
                DateTime checkDat = (DateTime)dpVon.SelectedDate;
                dpVonText.Text = checkDat.ToShortDateString();
            }
            else
            {
                dpVon.SelectedDate = null;
                dpVonText.Text = SuiteI18N.Res("DatumsauswahlText");
            }

            SetVonBis();
        }

        /// <summary>
        /// Always clears the given picker and shows the year placeholder text, whatever datum
        /// holds.
        /// </summary>
        private void SetJahrFilter(DatePicker picker, DateTime? datum)
        {
            picker.SelectedDate = null;
            picker.Text = SuiteI18N.Res("JahrauswahlText");
        }

        /// <summary>
        /// Updates Von and Bis together, and only when both pickers have a date, so the two never
        /// come from different edits of a half-filled range.
        /// </summary>
        private void SetVonBis()
        {
            if (dpBis.SelectedDate != null)
            {
                if (dpVon.SelectedDate != null)
                {
                    Von = (DateTime)dpVon.SelectedDate;
                    Bis = (DateTime)dpBis.SelectedDate;
                }
            }
        }

        /// <summary>
        /// Copies the week picker into DpKW. A null selection keeps the last stored week.
        /// </summary>
        private void SetDpKW()
        {
            if (dpKW.SelectedDate != null)
            {
                DpKW = (DateTime)dpKW.SelectedDate;
            }
        }

        /// <summary>
        /// Copies the start-week picker into DpKWVon. A null selection keeps the last stored value.
        /// </summary>
        private void SetDpKWVon()
        {
            if (dpKWVon.SelectedDate != null)
            {
                DpKWVon = (DateTime)dpKWVon.SelectedDate;
            }
        }

        /// <summary>
        /// Copies the end-week picker into DpKWBis. A null selection keeps the last stored value.
        /// </summary>
        private void SetDpKWBis()
        {
            if (dpKWBis.SelectedDate != null)
            {
                DpKWBis = (DateTime)dpKWBis.SelectedDate;
            }
        }

        /// <summary>
        /// Copies dpJahr into Jahr, which is sent as Jahr while spJahr is visible. A null selection
        /// keeps the previous year.
        /// </summary>
        private void SetJahr()
        {
            if (dpJahr.SelectedDate != null)
            {
                Jahr = (DateTime)dpJahr.SelectedDate;
            }
        }
        #endregion

        /// <summary>
        /// Liefert die KonfigurierbareWerteDer entsprechenden Seite.
        /// </summary>
        private StringHashMap GetBerichtsparameter()
        {
            // Each block below adds its keys only while its panel is visible, so the set of keys
            // follows the UI state at the moment of the call.
            var berichtsparameter = new StringHashMap();

            // BerichtTyp and UserSortBy are the only keys added whatever the panels show.
            berichtsparameter.Add("BerichtTyp", bericht);

            if (spVon.Visibility == Visibility.Visible && spBis.Visibility == Visibility.Visible)
            {
                // Both dates are sent without their time part. The range is only sent when the
                // start and end panels are both visible.
                berichtsparameter.Add("Von", Von.Date);
                berichtsparameter.Add("Bis", Bis.Date);
            }

            berichtsparameter.Add("UserSortBy", (int)GetUserSorttBy());

            if (spJahrUndMonat.Visibility == Visibility.Visible)
            {
                // The unboxing cast needs an int year to be selected in cboYear; an empty
                // selection would throw here.
                berichtsparameter.Add("SelectYear", (int)cboYear.SelectedItem);
                berichtsparameter.Add("SelectMonth", cboMonth.SelectedIndex + 1);
                berichtsparameter.Add("MonatAnzahl", numMonatAnzahl.Value);
                berichtsparameter.Add("ArbeitsTageColor", cpWorkDays.CurrentColor.Color);
                berichtsparameter.Add("FreieTageColor", cpFreeDays.CurrentColor.Color);
            }

            if (spMonatAuswahl.Visibility == Visibility.Visible)
            {
                // The two calendar status report types get the month as a DateTime on its first
                // day. Other report types get separate SelectYear and SelectMonth ints from the
                // same combos. For example, 2024 and index 2 give 2024-03-01.
                if (bericht == KalenderErfassungsstatusFehlend)
                {
                    var bericht_mounth = new DateTime(int.Parse(cboYear_2.SelectedItem.ToString()), cboMonth_2.SelectedIndex + 1, 1);
                    berichtsparameter.Add("BerichtMonat", bericht_mounth);
                } else if(bericht == DieKalenderErfassungsstatus)
                {
                    var bericht_mounth2 = new DateTime(int.Parse(cboYear_2.SelectedItem.ToString()), cboMonth_2.SelectedIndex + 1, 1);
                    berichtsparameter.Add("BerichtMonat", bericht_mounth2);
                }
                else
                {
                    berichtsparameter.Add("SelectYear", (int)cboYear_2.SelectedItem);
                    berichtsparameter.Add("SelectMonth", cboMonth_2.SelectedIndex + 1);
                }
            }

            if (spVonBisMonatAuswahl.Visibility == Visibility.Visible)
            {
                // Start and end month of the range are sent as four separate ints, each month as
                // SelectedIndex + 1.
                berichtsparameter.Add("SelectYear", (int)cboYear_Von.SelectedItem);
                berichtsparameter.Add("SelectMonth", cboMonth_Von.SelectedIndex + 1);
                berichtsparameter.Add("SelectYearBis", (int)cboYear_Bis.SelectedItem);
                berichtsparameter.Add("SelectMonthBis", cboMonth_Bis.SelectedIndex + 1);
            }

            if (spMitarbeiterauswahl.Visibility == Visibility.Visible)
            {
                // For sync templates the selection itself, departments or the filtered employee
                // list, is stored instead of an employee list resolved now.
                if (IsSyncTemplate)
                {
                    if (spSendTo.Visibility == Visibility.Visible)
                    {
                        // AllUsers is the default. MitarbeiterAus is used only when manual
                        // selection is checked, and neither radio button being checked still
                        // yields AllUsers.
                        ToSentTyp checkToSentTyp = ToSentTyp.AllUsers;
                        if (rcbDirectoBerichtUser.IsChecked == true) { checkToSentTyp = ToSentTyp.AllUsers; }
                        else if (rcbManualSelect.IsChecked == true) { checkToSentTyp = ToSentTyp.MitarbeiterAus; }
                        berichtsparameter.Add("ToSentTyp", (int)checkToSentTyp);
                    }

                    if (IAbteilungenSelected)
                    {
                        berichtsparameter.Add("Abteilungen", Abteilungen);
                    }
                    else
                    {
                        berichtsparameter.Add("Mitarbeiter", MitarbeiterNachFilter);
                    }
                }
                else
                {
                    // Outside templates a department selection is turned into its employees here.
                    // The exception is DieKalenderErfassungsstatus, which receives the departments
                    // plus the report owner.
                    if (IAbteilungenSelected)
                    {
                        ObservableCollection<Data.Mitarbeiter> tempMitarbeiterList = new ObservableCollection<Data.Mitarbeiter>();
                        bool useTimeRecord = false;
                        // These three report types include only employees with active time
                        // recording, as checked per employee below.
                        if (bericht == KalenderErfassungsstatusFehlend || bericht == DieKalenderErfassungsstatus || bericht == ErfassungsMonatübersicht)
                        {
                            useTimeRecord = true;
                        }

                        if (bericht == DieKalenderErfassungsstatus)
                        {
                            berichtsparameter.Add("Abteilungen", Abteilungen);

                            // The report owner is the Mitarbeiter record of the logged-in user,
                            // looked up by that user's ID.
                            var loggedUser = Facade.Instance.GetLoggedUser();
                            Data.Mitarbeiter berichtOwner = Facade.Instance.GetMitarbeiter(loggedUser.ID, false, false, false);
                            berichtsparameter.Add("BerichtOwner", berichtOwner);
                        }
                        else
                        {
                            foreach (OrganisationalUnit unit in Abteilungen)
                            {
                                // Whether deactivated employees are returned follows
                                // mainWindow.showDeactivated.
                                foreach (Data.Mitarbeiter user in Facade.Instance.GetMitarbeitersOnyInUnit(unit.ID, mainWindow.showDeactivated))
                                {
                                    if (useTimeRecord)
                                    {
                                        var mitarbeitersettings = Facade.Instance.GetMitarbeiterEinstellungen(user.ID);
                                        if (!mitarbeitersettings.ZeiterfassungAktiv)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // The start check runs only if an earlier block in
                                            // this method already added SelectYear, which depends
                                            // on which month panels are visible. With SelectYear
                                            // 2024 and SelectMonth 3 the start is 2024-03-01: an
                                            // employee active since 2024-03-15 is skipped, and one
                                            // active since 2024-03-01 is kept.
                                            if (berichtsparameter.ContainsKey("SelectYear"))
                                            {
                                                var SelectYear = (int)berichtsparameter.Value("SelectYear");
                                                var SelectMonth = (int)berichtsparameter.Value("SelectMonth");
                                                var StartDatum = new DateTime(SelectYear, SelectMonth, 1);
                                                if (mitarbeitersettings.ZeiterfassungAktivSeit != null)
                                                {
                                                    if(StartDatum < mitarbeitersettings.ZeiterfassungAktivSeit.Value)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                
                                            }
                                        }
                                    }

                                    // An employee listed in several selected units is added only
                                    // once, compared by ID.
                                    if (!tempMitarbeiterList.Any(m => m.ID == user.ID))
                                    {
                                        tempMitarbeiterList.Add(user);
                                    }
                                }
                            }
                            berichtsparameter.Add("Mitarbeiter", tempMitarbeiterList);
                        }
                    }
                    else if (bericht == KalenderErfassungsstatusFehlend)
                    {
                        // The missing-entries calendar report takes one employee: the first of the
                        // filtered list, or null when the list is empty.
                        if (MitarbeiterNachFilter.Count > 0) {
                            berichtsparameter.Add("OneMitarbeiter", MitarbeiterNachFilter[0]);
                        }
                        else
                        {
                            berichtsparameter.Add("OneMitarbeiter", null) ;
                        }
                    }
                    else
                    {
                        berichtsparameter.Add("Mitarbeiter", MitarbeiterNachFilter);
                    }
                }
                // PropertyList is added for every path through the employee selection block,
                // template or not.
                berichtsparameter.Add("PropertyList", PropertyFilterList);
            }

            if (spJahr.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("Jahr", Jahr);
            }

            if (panelAbsences.Visibility == Visibility.Visible)
            {
                // The shared CalendarEntryTypes collection is cleared and refilled from the
                // checked items on each call, so repeated calls do not pile up entries.
                CalendarEntryTypes.Clear();
                foreach (CalendarEntryType type in listCalendarEntryTypes)
                {
                    if (type.IstSelected)
                    {
                        CalendarEntryTypes.Add(type);
                    }
                }
                berichtsparameter.Add("CalendarEntryTypes", CalendarEntryTypes);

                Status.Clear();
                // A disabled status list means all statuses. Status then stays empty and
                // IsAllStatusChecked is sent as true.
                if (lstvStatus.IsEnabled)
                {
                    foreach (CalendarEntryChange statu in listStatuses)
                    {
                        if (statu.IstSelected)
                        {
                            Status.Add(statu);
                        }
                    }
                }
                berichtsparameter.Add("Status", Status);
                berichtsparameter.Add("IsAllStatusChecked", !lstvStatus.IsEnabled);
            }
            

            if (panelAnAbwesenheiten.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("AnAbwesenheiten", AnAbwesenheitenSelektiert);
            }

            if (panelVonBisWochendatum.Visibility == Visibility.Visible)
            {
                // Für die Berichtstyp Qualifikation
                berichtsparameter.Add("dpKWVon", DpKWVon);
                berichtsparameter.Add("dpKWBis", DpKWBis);
                // IsChecked is a nullable bool, so this and the other checkbox values below are
                // passed as bool? values.
                berichtsparameter.Add("istHochformat", rcbHochformat.IsChecked);
                // Localized label texts are passed along with the values, so the report receives
                // its page-number, short-title and week captions in the current language.
                berichtsparameter.Add("stringVon", SuiteI18N.Res("DialogBerichteFooterSeitenzahl2"));
                berichtsparameter.Add("serichtTyp.Short.Qualifikation", SuiteI18N.Res("BerichtTyp.Short.Qualifikation"));
                berichtsparameter.Add("stringKW", SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW"));
                berichtsparameter.Add("SelectedSkills", skillsListVM);
            }

            if (panelWochendatum.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("dpKW", DpKW);
            }

            if (spTitle.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("CustomTitle", txtTitle.Text);
            }

            if (spIsIndustriestunden.Visibility == Visibility.Visible)
            {
                // Unlike the other checkboxes this one is unwrapped with .Value, so a null
                // IsChecked would throw here.
                berichtsparameter.Add("IsIndustriestunden", chcIndustriestunden.IsChecked.Value);
            }

            #region Verwaltung|Berichte|Mitarbeiter|Im Zeitraum CheckBox only for ErfassungsMonatübersicht
            if (spMonatDruckOptonen.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("chkPrintLegend", chkPrintLegend.IsChecked);
                berichtsparameter.Add("chkIgnoreApplicationEntries", chkIgnoreApplicationEntries.IsChecked);
                berichtsparameter.Add("chkDisplayOrgUnits", chkDisplayOrgUnits.IsChecked);
                berichtsparameter.Add("chkShowHolidays", chkShowHolidays.IsChecked);
                berichtsparameter.Add("chkPrintProjects", chkPrintProjects.IsChecked);
                berichtsparameter.Add("chkLeaveColumn", chkLeaveColumn.IsChecked);
                berichtsparameter.Add("chkRemLeaveColumn", chkRemLeaveColumn.IsChecked);
                berichtsparameter.Add("chkSkipUserWithoutData", chkSkipUserWithoutData.IsChecked);
                berichtsparameter.Add("chkPrintSubstitutes", chkPrintSubstitutes.IsChecked);
                berichtsparameter.Add("chkPlain", chkPlain.IsChecked);
                berichtsparameter.Add("chkDisplayPersonalNumber", chkDisplayPersonalNumber.IsChecked);
                // In this view PrioritaatVon is fixed at 0, and AnAbwesenheiten holds the entries
                // of entryTypList that are marked selected.
                berichtsparameter.Add("PrioritaatVon", 0);
                berichtsparameter.Add("AnAbwesenheiten", entryTypList.FindAll(x => x.IsSelected == true));
                
            }
            #endregion

            #region Verwaltung|Berichte|Mitarbeiter|Für ein Jahr CheckBox only for DieKalenderErfassungsstatus
            if (spJahrForJahresKalendar.Visibility == Visibility.Visible)
            {
                // The selected year is stored as the combo's item object, without a cast.
                berichtsparameter.Add("Year", cboKalendarYear.SelectedItem);
            }
            #endregion

            #region Verwaltung|Berichte|Mitarbeiter|Für ein Jahr CheckBox only for DieKalenderErfassungsstatus
            if (spJahreKalendarOptionen.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("chkIgnoreApplicationEntries2", chkIgnoreApplicationEntries2.IsChecked);
                berichtsparameter.Add("chkPrintSickLeave", chkPrintSickLeave.IsChecked);
                berichtsparameter.Add("chkPrintHolidays", chkPrintHolidays.IsChecked);
                berichtsparameter.Add("chkPrintLegend2", chkPrintLegend2.IsChecked);
                berichtsparameter.Add("chkPrintLeaveTable", chkPrintLeaveTable.IsChecked);
                berichtsparameter.Add("ArbeitsTageColor", cpJahreWorkDays.CurrentColor.Color);
                berichtsparameter.Add("FreieTageColor", cpJahreFreeDays.CurrentColor.Color);
                // numericPrioritaat must hold a value, because .Value on its empty Value would
                // throw before the int cast.
                berichtsparameter.Add("PrioritaatVon", (int)numericPrioritaat.Value.Value);
                berichtsparameter.Add("printStellvetretung", chkPrintStellvetretung.IsChecked);
            }
            #endregion

            #region Verwaltung|Berichte|Mitarbeiter|Einträge zwischen FromDate und ToDate anzeigen
            if (spEintintrageOpcionsAnzeigen.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("PersonalNummerAnzeigen", chkPersonalAnzeigen.IsChecked);
                berichtsparameter.Add("EintrageInfoAnzeigen", chkEintrageInfoAnzeigen.IsChecked);
            }
            #endregion

            #region Verwaltung|Berichte|Mitarbeiter|Urlaubsübersicht
            if (spUrlaubsuebersichtOpcions.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("UrlaubsuebersichtDreiSpaltenAnzeigen", chkDreiSpaltenAnzeigen.IsChecked);
            }
            #endregion

            #region "Ausgeblendete"-Werte im Bericht mit einbeziehen
            if (spAusgeblendete.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("MitarbeiterAusgeblendete", sbtnAusgeblendete.Value);
            }
            #endregion

            #region Verwaltung|Berichte|Mitarbeiter|Mit Geburtstag
            if (spJubileumOpcionsAnzeigen.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("MitGerburtsTag", chkMitGeburtsTag.IsChecked);
            }
            #endregion

            if (spStammDatenKompletBericht.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("KomplteteBericht", chkStammDatenKompletBericht.IsChecked);
            }
            #region FÜR VERFALLSDATEN (Urlaubsuebersicht mit Verfallsdatum-> Berichte)
            if (spVerfallsDatumOr.Visibility == Visibility.Visible)
            {
                berichtsparameter.Add("IstVerfallsDatum", rcVerfallsDatum.IsChecked);
                // The expiry block needs an int year selected in cboVerfallsYear and a date in
                // dpFixDatum; the fixed date is sent without its time part.
                berichtsparameter.Add("VerfallsYear", (int)cboVerfallsYear.SelectedItem);
                berichtsparameter.Add("VerfallsFixDatum", dpFixDatum.SelectedDate.Value.Date);
                berichtsparameter.Add("HideNegativeValues", chkHideNegativeValues.IsChecked);
            }
            #endregion
            // The map holds only the keys of the panels that were visible at this moment, plus
            // BerichtTyp and UserSortBy.
            return berichtsparameter;
        }
    }
}
