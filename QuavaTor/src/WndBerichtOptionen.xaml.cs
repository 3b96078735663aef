/*
 * Code-behind for a report options dialog. Ctrl+A and per-item clicks toggle the check state of
 * absence-type and status entries, and clicks on the list rows keep focus on the list so that
 * Ctrl+A applies to it. Three calendar-week pickers feed DpKWVon and DpKWBis, which are kept in
 * order and, in landscape, stretched to an even number of weeks; AnzeigenAnzahlWochen then shows
 * the week count. btnSave_Click checks the recipient lists that btnToSentTyp_Click and
 * brnSendenListEdit_Click fill and starts the chosen output. Window_Closing writes the option
 * check boxes and colours to the user settings.
 */
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

namespace QuavaTor
{
    public partial class BerichtOptionen : Window
    {
        #region A+A_SelectAll*
        /// <summary>
        /// AbwesenheitListView + Ctrl +A = vollständige Selektion, AbwesenheitListView + Ctrl +A = vollständige Deselektion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+A toggles whichever list holds keyboard focus. It selects every entry if at
            // least one is still unselected, otherwise it clears them all, so pressing it twice on
            // a partly checked list first fills it and then empties it.
            try
            {
                if (e.Key == Key.A)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        // IsFocused holds only when the ListView itself has focus. The
                        // PreviewMouseDown handlers below give focus back to the list after each
                        // click so that this check still succeeds.
                        if (lstvAbsences.IsFocused)
                        {
                            // lstvAbsencesCount is compared with the total. With 3 of 5 types
                            // checked, 3 < 5 and all become checked. With 5 of 5, all become
                            // unchecked.
                            if (lstvAbsencesCount < listCalendarEntryTypes.Count)
                                foreach (CalendarEntryType item in listCalendarEntryTypes)
                                {
                                    item.IstSelected = true;
                                }
                            else
                                foreach (CalendarEntryType item in listCalendarEntryTypes)
                                {
                                    item.IstSelected = false;
                                }

                            // Refreshes the shown count after the bulk change, because setting
                            // IstSelected in the loop does not do that here.
                            AnzahlAn_AbwesenheitenAktualisieren();
                        }

                        if (lstvStatus.IsFocused)
                        {
                            if (lstvStatusCount < listStatuses.Count)
                                foreach (CalendarEntryChange item in listStatuses)
                                {
                                    item.IstSelected = true;
                                }
                            else
                                foreach (CalendarEntryChange item in listStatuses)
                                {
                                    item.IstSelected = false;
                                }

                            // Same toggle rule as for absences, applied to the status entries and
                            // their counter.
                            AnzahlAn_Status();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged rather than rethrown, so a failing key handler never
                // ends the dialog.
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }
        /// <summary>
        /// Abwesenheitstyp vollständige Selektion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BerichtMonatlichAn_AbwesenheitSelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The command is always enabled; the handler works even on an empty list.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        /// <summary>
        /// Abwesenheitstyp vollständige Selektion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BerichtMonatlichAn_AbwesenheitSelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Marks every element of AnAbwesenheiten. SyncAnAbwesenheiten runs afterwards so
                // the rest of the dialog sees the new state in one pass instead of once per item.
                foreach (EvrolorAnAbwesenheitPresentationElement item in AnAbwesenheiten)
                {
                    item.IsSelected = true;
                }

                SyncAnAbwesenheiten();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }

        }
        /// <summary>
        /// Abwesenheitstyp vollständige Deselektion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BerichtMonatlichAn_AbwesenheitDeselectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Always enabled, mirroring the select-all command.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        /// <summary>
        /// Abwesenheitstyp vollständige Deselektion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BerichtMonatlichAn_AbwesenheitDeselectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Clears every element and then syncs once, the inverse of the select-all command.
                foreach (EvrolorAnAbwesenheitPresentationElement item in AnAbwesenheiten)
                {
                    item.IsSelected = false;
                }

                SyncAnAbwesenheiten();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        /// <summary>
        /// Runs after one absence check box is toggled by the user, to recompute the set of
        /// selected absences from the current check states.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateSelektierteAnAbwesenheiten();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }
        #endregion

        #region btnReset*
        /// <summary>
        /// Passing null to the setter clears the single-week filter; the two handlers below do the
        /// same for the From and To weeks.
        /// </summary>
        private void btnResetdpKW_Click(object sender, RoutedEventArgs e)
        {
            SetdpKWFilter(null);
        }

        private void btnResetdpKWVon_Click(object sender, RoutedEventArgs e)
        {
            SetdpKWVonFilter(null);
        }

        private void btnResetdpKWBis_Click(object sender, RoutedEventArgs e)
        {
            SetdpKWBisFilter(null);
        }
        #endregion

        #region dpKW*
        private void dpKW_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a date the label is left as it was, but SetDpKW still runs so the stored
            // value follows the picker.
            if (dpKW.SelectedDate.HasValue)
            {
                // first and last are computed but not used further in this handler.
                DateTime day = (DateTime)dpKW.SelectedDate;
                DateTime first = DateTimeUtil.GetFirstDayOfWeek(day);
                DateTime last = DateTimeUtil.GetLastDayOfWeek(day);
                int weekNumber = DateTimeUtil.GetCalendarWeek(day);
                // The label reads year, the localised week caption and the week number, separated
                // by spaces, for example 2024, the caption, then 5.
                this.dpKWText.Text = day.Year.ToString() + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + weekNumber.ToString();
            }
            SetDpKW();
        }

        private void dpKWVon_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same labelling as dpKW for the From week, followed by a check that keeps the From/To
            // range valid.
            if (dpKWVon.SelectedDate.HasValue)
            {
                DateTime day = (DateTime)dpKWVon.SelectedDate;
                DateTime first = DateTimeUtil.GetFirstDayOfWeek(day);
                DateTime last = DateTimeUtil.GetLastDayOfWeek(day);
                int weekNumber = DateTimeUtil.GetCalendarWeek(day);
                this.dpKWVonText.Text = day.Year.ToString() + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + weekNumber.ToString();
            }
            // Runs before the range check so the comparison below reads DpKWVon and DpKWBis after
            // this call.
            SetDpKWVon();

            int plus = 0;
            var firstDayOfWeekKW = DateTimeUtil.GetFirstDayOfWeek(DpKWVon);

            // Days from the Monday-aligned start of the From week to that of the To week, plus 7
            // so the last week counts. From week starting the 6th and To week starting the 20th
            // gives 14 + 7 = 21.
            int wochentageAnzahl = ((DateTimeUtil.GetFirstDayOfWeek(DpKWBis) - firstDayOfWeekKW).Days + 7);

            // Landscape output needs at least two weeks, so the minimum gap becomes 7 days; in
            // portrait the gap is 0 and only From after To is corrected.
            if (rcbQuerformat.IsChecked == true)
                plus = 7;

            // If the To date is too early, it is moved to From plus the minimum gap. This moves
            // the other end, so the week just picked by the user stays as chosen.
            if (DpKWVon.AddDays(plus) > DpKWBis)
            {
                SetdpKWBisFilter(DpKWVon.AddDays(plus));
            }
            else if (plus == 7 && wochentageAnzahl % 14 > 0)
            {
                SetdpKWBisFilter(DpKWBis.AddDays(7));
            }


            AnzeigenAnzahlWochen();
        }
        private void dpKWBis_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same labelling for the To week. The range check that follows moves the From end
            // instead of the To end.
            if (dpKWBis.SelectedDate.HasValue)
            {
                DateTime day = (DateTime)dpKWBis.SelectedDate;
                DateTime first = DateTimeUtil.GetFirstDayOfWeek(day);
                DateTime last = DateTimeUtil.GetLastDayOfWeek(day);
                int weekNumber = DateTimeUtil.GetCalendarWeek(day);
                this.dpKWBisText.Text = day.Year.ToString() + " " + SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + weekNumber.ToString();
            }
            SetDpKWBis();

            int plus = 0;
            var firstDayOfWeekKW = DateTimeUtil.GetFirstDayOfWeek(DpKWVon);

            int wochentageAnzahl = ((DateTimeUtil.GetFirstDayOfWeek(DpKWBis) - firstDayOfWeekKW).Days + 7);

            if (rcbQuerformat.IsChecked == true)
                plus = 7;

            // From plus the minimum gap later than To means the range is too short, so From is set
            // to To minus the gap, keeping the just-picked To week.
            if (DpKWVon.AddDays(plus) > DpKWBis)
            {
                SetdpKWVonFilter(DpKWBis.AddDays(-plus));
            }
            else if (plus == 7 && wochentageAnzahl % 14 > 0)
            {
                SetdpKWVonFilter(DpKWVon.AddDays(-7));
            }

            AnzeigenAnzahlWochen();
        }

        /// <summary>
        /// Counts whole weeks between the starts of the From and To weeks, inclusive. Starts two
        /// weeks apart give (14 + 7) / 7 = 3. The integer division is exact because both dates are
        /// week starts.
        /// </summary>
        private void AnzeigenAnzahlWochen()
        {
            var firstDayOfWeekKW = DateTimeUtil.GetFirstDayOfWeek(DpKWVon);

            int wochenAnzahl = ((DateTimeUtil.GetFirstDayOfWeek(DpKWBis) - firstDayOfWeekKW).Days + 7) / 7;

            // The localised text is a format string whose first placeholder receives the week
            // count.
            txtAnzahlWochen.Text = string.Format(SuiteI18N.Res("DialogBerichteWochenAausgewaehlt"), wochenAnzahl);
        }
        #endregion

        /// <summary>
        /// Each check box is stored as "1" when checked and "0" otherwise, so an unset (null) check
        /// state is saved as "0".
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthPrintLegend.ToString(), chkPrintLegend.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthIgnoreApplicationEntries.ToString(), chkIgnoreApplicationEntries.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthDisplayOrgUnits.ToString(), chkDisplayOrgUnits.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthShowHolidays.ToString(), chkShowHolidays.IsChecked == true ? "1" : "0");

            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthPrintProjects.ToString(), chkPrintProjects.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthLeaveColumn.ToString(), chkLeaveColumn.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthRemanentLeaveColumn.ToString(), chkRemLeaveColumn.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthSkipUserWithoutData.ToString(), chkSkipUserWithoutData.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthPrintSubstitutes.ToString(), chkPrintSubstitutes.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.BerichteMonthPlain.ToString(), chkPlain.IsChecked == true ? "1" : "0");
            Businnes.Facade.Instance.SetUserSettings(UserSettingsEnum.ReportsDisplayPds.ToString(), chkDisplayPersonalNumber.IsChecked == true ? "1" : "0");

            // Only the colour pickers of the visible panel are saved. With both the month panel
            // and the year calendar panel hidden, no colours are written.
            if (spJahrUndMonat.Visibility == Visibility.Visible)
                SaveColors(cpWorkDays.CurrentColor.Color, cpFreeDays.CurrentColor.Color);
            else if (spJahreKalendarOptionen.Visibility == Visibility.Visible)
                SaveColors(cpJahreWorkDays.CurrentColor.Color, cpJahreFreeDays.CurrentColor.Color);
        }

        /// <summary>
        /// Re-applies the From/To rule when orientation changes. Switching to landscape stretches a
        /// one-week or odd-week range at the To end, as in dpKWVon_SelectedDateChanged.
        /// </summary>
        private void optAusrichtung_Click(object sender, RoutedEventArgs e)
        {
            int plus = 0;
            var firstDayOfWeekKW = DateTimeUtil.GetFirstDayOfWeek(DpKWVon);

            int wochentageAnzahl = ((DateTimeUtil.GetFirstDayOfWeek(DpKWBis) - firstDayOfWeekKW).Days + 7);

            if (rcbQuerformat.IsChecked == true)
                plus = 7;

            // In portrait plus is 0, so only a To date earlier than From is changed.
            if (DpKWVon.AddDays(plus) > DpKWBis)
            {
                SetdpKWBisFilter(DpKWVon.AddDays(plus));
            }
            else if (plus == 7 && wochentageAnzahl % 14 > 0)
            {
                SetdpKWBisFilter(DpKWBis.AddDays(7));
            }

            AnzeigenAnzahlWochen();
        }

        private void SkillsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #region Abwesenheiten

        private void ListViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the clicked absence type and marks the event handled, so the ListView does
            // not run its own selection on this click. Check state lives only in IstSelected.
            try
            {
                // The cast assumes the row content is a CalendarEntryType; any other content
                // throws and is logged below.
                CalendarEntryType item = (CalendarEntryType)((ListViewItem)sender).Content;

                item.IstSelected = !item.IstSelected;

                AnzahlAn_AbwesenheitenAktualisieren();

                e.Handled = true;
                // Puts focus back on the list so a following Ctrl+A is handled by
                // Window_PreviewKeyUp for this list.
                lstvAbsences.Focus();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        private void lstvStatus_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same click toggle as for absence types, applied to status entries and their counter.
            try
            {
                CalendarEntryChange item = (CalendarEntryChange)((ListViewItem)sender).Content;

                item.IstSelected = !item.IstSelected;

                AnzahlAn_Status();

                e.Handled = true;
                lstvStatus.Focus();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        private void lstvStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clears any ListView selection at once, so the highlight never stands for a
                // choice. Only the IstSelected flags count.
                lstvStatus.SelectedItem = null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        private void chkDeaktiviertAbwesenheitenAnzeigen_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the absence list when the option to show deactivated absence types changes.
            try
            {
                SetlstvAbsences();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }
        #endregion


        #region Letzte Bewegung
        private void BtnHeute_Click(object sender, RoutedEventArgs e)
        {
            // Sets both ends of the range to the current moment, giving a one-day filter for
            // today.
            try
            {
                SetVonFilter(DateTime.Now);
                SetBisFilter(DateTime.Now);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);

            }
        }

        private void cboKalendarYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the year calendar report reacts. It spans the whole chosen year, from 1
                // January to 31 December.
                if (bericht == BerichtTyp.Jahreskalendar)
                {
                    // A null or non-int SelectedItem makes the cast throw; the exception is logged
                    // and the dates stay unchanged.
                    int selectedItem = (int)cboKalendarYear.SelectedItem;
                    dpVon.SelectedDate = new DateTime(selectedItem, 1, 1);
                    dpBis.SelectedDate = new DateTime(selectedItem, 12, 31);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        private void sellectAlTyps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks every entry of entryTypList. Unlike the select-all commands above, no
                // sync or count refresh follows here.
                foreach (EvrolorAnAbwesenheitPresentationElement abteilung in entryTypList)
                {
                    abteilung.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        private void deselectAllTyps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unchecks every entry of entryTypList, again without any refresh.
                foreach (EvrolorAnAbwesenheitPresentationElement abteilung in entryTypList)
                {
                    abteilung.IsSelected = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        private void chkAllStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With all statuses chosen, the single-status list is disabled because its choices
                // do not apply. An indeterminate (null) state matches neither branch and leaves
                // the list as it is.
                CheckBox allStatus = sender as CheckBox;
                if (allStatus.IsChecked == true)
                    lstvStatus.IsEnabled = false;
                else if (allStatus.IsChecked == false)
                    lstvStatus.IsEnabled = true;

            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        private void intervalPickerZEBericht_IntervalTypChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The sender must be the Interval control; its new interval type decides which
                // relative-period panel is shown.
                Interval ip = (Interval)sender;

                SetPanelRelativeView(ip);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }


        #endregion

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                // Validation runs in order and stops at the first failure with a message. First
                // comes the list that the current recipient mode uses: org units when
                // IAbteilungenSelected is set, employees otherwise.
                if (IAbteilungenSelected)
                {
                    if (Abteilungen.Count == 0)
                    {
                        System.Windows.MessageBox.Show(SuiteI18N.Res("DialogBerichteAbteilungenListIstLeer"), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                else
                    if (MitarbeiterNachFilter.Count == 0 && bericht != BerichtTyp.BerichtUrlaub && (int)bericht != 202 && bericht != BerichtTyp.AbsenceQualification)
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("DialogBerichteMitarbeiterListIstLeer"), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }


                // Manual recipients are only checked when the send-to panel is shown and manual
                // selection is chosen.
                if (this.spSendTo.Visibility == Visibility.Visible)
                {
                    if (rcbManualSelect.IsChecked == true && this.manualToSendList.Count == 0)
                    {
                        System.Windows.MessageBox.Show(SuiteI18N.Res("DialogBerichteSensListIstLeert"), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                // For this report type the From year and month must not be after the To ones. For
                // example, 2024 March to 2024 February fails, because the years match and month
                // index 2 > 1.
                if ((int)bericht == 204)
                    if (((int)this.cboYear_Von.SelectedItem > (int)cboYear_Bis.SelectedItem)
                        || ((int)this.cboYear_Von.SelectedItem == (int)cboYear_Bis.SelectedItem && this.cboMonth_Von.SelectedIndex > cboMonth_Bis.SelectedIndex))
                    {

                        System.Windows.MessageBox.Show(SuiteI18N.Res("TxtVosIsGrosserer"), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                // In WPF, setting DialogResult on a window opened with ShowDialog closes it, which
                // also runs Window_Closing and saves the settings.
                this.DialogResult = true;

                // The first checked output radio button wins. The handlers get null sender and
                // args, so they must not use them. rcbExcel and rcbExcelWerte both lead to
                // Excel_Click.
                if (rcbPDF.IsChecked == true)
                    Pdf_Click(null, null);
                else if (rcbExcel.IsChecked == true)
                    Excel_Click(null, null);
                else if (rcbExcelDatei.IsChecked == true)
                    ExcelFile_Click(null, null);
                else if (rcbDruckvorschau.IsChecked == true)
                    Vorschau_Click(null, null);
                else if (rcbDesigner.IsChecked == true)
                    Designer_Click(null, null);
                else if (rcbExcelWerte.IsChecked == true)
                    Excel_Click(null, null);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        /// <summary>
        /// Adds an employee only if no entry has that ID. A linear scan is used, and duplicates are
        /// silently ignored.
        /// </summary>
        private void AddToMitarbeiterList(ulong userId)
        {
            bool found = false;
            foreach (Mitarbeiter item in Mitarbeiter)
            {
                if (item.ID == userId)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                // The employee record is loaded only for a new ID. Filtering and the count are
                // refreshed after that, so the visible list matches Mitarbeiter.
                Mitarbeiter.Add(Facade.Instance.GetMitarbeiter(userId, false, false, false));

                MitarbeiterFiltering();
                AnzahlMitarbeiterAktualisieren();
            }
        }

        /// <summary>
        /// Adds an org unit by ID unless it is already present. Unlike the employee list, no filter
        /// or count refresh follows.
        /// </summary>
        private void AddToBteilungList(int unitId)
        {
            bool found = false;
            foreach (OrganisationalUnit item in Abteilungen)
            {
                if (item.ID == unitId)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                Abteilungen.Add(Facade.Instance.GetUnitsWithCache(unitId));
            }
        }
        /// <summary>
        /// The button Tag must be a numeric string; anything else throws a FormatException, which
        /// is logged. Each case adds to the existing lists without clearing them and sets which
        /// list btnSave_Click checks.
        /// </summary>
        private void btnToSentTyp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int tag = int.Parse((string)((Button)sender).Tag);

                switch (tag)
                {
                    // Case 1 adds the logged-in user. A user with ID 0 is not added.
                    case 1:
                        IAbteilungenSelected = false;
                        if (Facade.Instance.GetLoggedUser().ID != 0)
                            AddToMitarbeiterList(Facade.Instance.GetLoggedUser().ID);

                        break;
                    // Case 2 adds the logged-in user's own org unit.
                    case 2:
                        {
                            IAbteilungenSelected = true;
                            AddToBteilungList(Facade.Instance.GetLoggedUser().OrgUnit.ID);
                            break;
                        }
                    // Case 3 adds every unit in the subtree under the user's own unit, taken from
                    // the org units the user is authorised for.
                    case 3:
                        IAbteilungenSelected = true;
                        foreach (OrganisationalUnit item in Facade.Instance.GetAuthOrgUnits(true).GetSubOrganisationalUnitInTrees(Facade.Instance.GetLoggedUser().OrgUnit.ID))
                        {
                            AddToBteilungList(item.ID);
                        }
                        break;
                    // Case 4 adds employees. For user ID 0 these are all employees, where hidden
                    // ones count only when the main window shows deactivated entries. Otherwise
                    // they are the users of each unit where the logged user has the leader right.
                    case 4:
                        IAbteilungenSelected = false;


                        List<AbsenceUser> listOfUsers = new List<AbsenceUser>();
                        listOfUsers = new List<AbsenceUser>();
                        if (Facade.Instance.GetLoggedUser().ID == 0)
                        {
                            if (mainWindow.showDeactivated == true)
                                listOfUsers = Facade.Instance.GetAllMitarbeiters().Select(s => s.AbsUser).ToList();
                            else
                                listOfUsers = Facade.Instance.GetAllMitarbeiters().Where(w => w.AbsUser.AppVisible == true).Select(s => s.AbsUser).ToList();
                        }
                        else
                        {
                            foreach (AbsenceOrganisationalUnit item in Facade.Instance.GetLeaderOrgUnitOfUser(Facade.Instance.GetLoggedUser().ID, (int)EvroLor.UserManagement.EnumAccessRight.Leader))
                            {
                                foreach (var user in Facade.Instance.GetUserListOnlyInOrgUnitWithAlias(item))
                                {
                                    // A user found in more than one led unit is added once,
                                    // checked by ID.
                                    if (listOfUsers.Exists(m => m.ID == user.ID) == false)
                                    {
                                        listOfUsers.Add(user);
                                    }
                                }
                            }
                        }
                        // Each user goes through AddToMitarbeiterList, so IDs already in the list
                        // are skipped. Filtering and counts are refreshed once per new user.
                        foreach (var user in listOfUsers)
                        {
                            AddToMitarbeiterList(user.ID);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }

        /// <summary>
        /// Editing recipients needs a sync service job; without one the click does nothing.
        /// </summary>
        private void brnSendenListEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (syncServiceJob == null)
                    return;
                // The picker opens pre-filled with the current manual list.
                WndSelectUnitUsers wndSelectUnitUsers = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, manualToSendList, null, EvroLor.Common.EnumAbtAuswahlHierarchisch.None, true);
                wndSelectUnitUsers.Owner = Window.GetWindow(this);
                bool? dialogRes = wndSelectUnitUsers.ShowDialog();
                // Only a confirmed dialog replaces the manual list; cancelling keeps the previous
                // recipients.
                if (dialogRes == true)
                {
                    manualToSendList = wndSelectUnitUsers.ListOfUsersId;
                    AnzahToSendListAktualisieren();

                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.System);
            }
        }
        int nState = 0;
        bool isMinimized = false;

        /// <summary>
        /// Copies the chosen format to the scheduled job. Formats without a branch here (Excel
        /// file, preview, designer) leave FileTyp unchanged.
        /// </summary>
        private void optFileFormat_Click(object sender, RoutedEventArgs e)
        {
            if (rcbPDF.IsChecked == true)
            {
                syncServiceJob.FileTyp = BerichteFileTyp.PDF;
            }
            else if (rcbExcel.IsChecked == true)
            {
                syncServiceJob.FileTyp = BerichteFileTyp.EXCEL;
            }
            else if (rcbExcelWerte.IsChecked == true)
            {
                syncServiceJob.FileTyp = BerichteFileTyp.EXCELXML; 
            }
        }
        private void dpFixDatum_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpFixDatum.SelectedDate.HasValue)
            {
                // Time of day is dropped. The label shows the short date in the current culture
                // format.
                DateTime day = dpFixDatum.SelectedDate.Value.Date;
                this.dpFixDatumText.Text = day.ToShortDateString();
            }
        }
    }
}
