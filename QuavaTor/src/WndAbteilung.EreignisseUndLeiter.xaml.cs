/*
 * Handles the event and command logic of the department editing window: working-time controls,
 * calendar marking, saving and closing, the Outlook calendar picker, access rights and the ordered
 * leader list. The seven day toggles (janain_*) decide which per-day sliders are enabled and which
 * weekdays are passed to AddDaysOfWeek. Every change to a toggle, a slider or the daily-hours box
 * ends by rewriting the weekly total text. Both save buttons call SaveAbteilung, raise the add and
 * update events (and the rename event if the name was edited), then ask the main window's user
 * grid to reload. Leader edits change associationsLeaders and _leadersToDelete and set
 * dataChanged, which the cancel button checks before closing.
 */
using Evrolor.Common;
using Evrolor.WPF.Controls;
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Microsoft.Win32;
using Redemption;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UMLib;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Suite.Core.Services;
using QuavaTor.MWTabs;
using QuavaTor.MWTabs.Tools;
using QuavaTor.DataFlexGrid;


namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for wndAbteilung.xaml
    /// </summary>
    public partial class WndAbteilung : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// With per-day mode checked, each day's slider is enabled only if that day is toggled on,
        /// and the weekly total comes from BerechnenWochSumme. With it unchecked, all sliders are
        /// locked and the single daily-hours box is used instead; the total is then that value
        /// times the number of active days.
        /// </summary>
        private void chcArebetszeit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((sender as CheckBox).IsChecked.Value)
                {
                    ArbeitszeitSlider_Montag.IsEnabled = janain_Montag.Value;
                    ArbeitszeitSlider_Dienstag.IsEnabled = janain_Dienstag.Value;
                    ArbeitszeitSlider_Mittwoch.IsEnabled = janain_Mittwoch.Value;
                    ArbeitszeitSlider_Donnerstag.IsEnabled = janain_Donnerstag.Value;
                    ArbeitszeitSlider_Freitag.IsEnabled = janain_Freitag.Value;
                    ArbeitszeitSlider_Samstag.IsEnabled = janain_Samstag.Value;
                    ArbeitszeitSlider_Sonntag.IsEnabled = janain_Sonntag.Value;
                    // The daily box is disabled in per-day mode, so only the sliders feed the
                    // total.
                    numericUpDownTagearbeitszeit.IsEnabled = false;
                    textBlockWochSumme.Text = BerechnenWochSumme().ToString();
                }
                else
                {
                    ArbeitszeitSlider_Montag.IsEnabled = false;
                    ArbeitszeitSlider_Dienstag.IsEnabled = false;
                    ArbeitszeitSlider_Mittwoch.IsEnabled = false;
                    ArbeitszeitSlider_Donnerstag.IsEnabled = false;
                    ArbeitszeitSlider_Freitag.IsEnabled = false;
                    ArbeitszeitSlider_Samstag.IsEnabled = false;
                    ArbeitszeitSlider_Sonntag.IsEnabled = false;
                    numericUpDownTagearbeitszeit.IsEnabled = true;
                    // Example: 8 hours with Monday to Friday on and the weekend off gives 5 × 8 =
                    // 40.
                    double dblWert = numericUpDownTagearbeitszeit.ValueDefault();
                    double dblWochSumme = 0;
                    if (janain_Montag.Value) dblWochSumme += dblWert;
                    if (janain_Dienstag.Value) dblWochSumme += dblWert;
                    if (janain_Mittwoch.Value) dblWochSumme += dblWert;
                    if (janain_Donnerstag.Value) dblWochSumme += dblWert;
                    if (janain_Freitag.Value) dblWochSumme += dblWert;
                    if (janain_Samstag.Value) dblWochSumme += dblWert;
                    if (janain_Sonntag.Value) dblWochSumme += dblWert;
                    textBlockWochSumme.Text = dblWochSumme.ToString();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Any text change in a slider recomputes the weekly total from the current slider values.
        /// </summary>
        private void ArbeitszeitSlider_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Forces the calendar back into month view whenever it is switched to year or decade view,
        /// so it always shows single days. If the sender is not a Calendar, the null reference is
        /// caught and logged.
        /// </summary>
        private void monats_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            try
            {
                (sender as Calendar).DisplayMode = CalendarMode.Month;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Copies the name into the preview box and the window title, and flags the name as changed
        /// so that saving raises EventChangedAbteilungName.
        /// </summary>
        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                txtboxVorschau.Text = txtOrganisationalUnitName.Text;
                Title = GetWindowTitle(txtOrganisationalUnitName.Text);
                isChangedAbteilungName = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void myLightCalendar_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
        }
        /// <summary>
        /// Replaces whatever the user clicked with the active weekdays of the shown month, so
        /// clicking a date does not change what the calendar marks.
        /// </summary>
        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Calendar calendar = (Calendar)sender;
                // The handler unsubscribes itself first, because clearing and adding dates would
                // otherwise raise SelectedDatesChanged again and re-enter this method. This method
                // does not attach it again, so later clicks on this calendar are no longer reset
                // by it.
                calendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;
                calendar.SelectedDates.Clear();
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Monday, janain_Montag.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Tuesday, janain_Dienstag.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Wednesday, janain_Mittwoch.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Thursday, janain_Donnerstag.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Friday, janain_Freitag.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Saturday, janain_Samstag.Value);
                AddDaysOfWeekInOneMonth(calendar, DayOfWeek.Sunday, janain_Sonntag.Value);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Each Raise method passes the department object as sender and null as event args; the
        /// name event passes the current name text instead. Nothing happens if no handler is
        /// attached.
        /// </summary>
        private void RaiseEventAddAbteilung()
        {
            if (EventAddAbteilung != null) EventAddAbteilung(abteilung, null);
        }
        private void RaiseEventUpdateAbteilung()
        {
            if (EventUpdateAbteilung != null) EventUpdateAbteilung(abteilung, null);
        }
        private void RaiseEventChangedAbteilungName()
        {
            if (EventChangedAbteilungName != null) EventChangedAbteilungName(txtOrganisationalUnitName.Text, null);
        }
        /// <summary>
        /// Applies the changes without closing the window. After saving, the pending deletions for
        /// leaders, assistants and notification rules are cleared, so a later save on the same
        /// window starts with empty deletion lists.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveAbteilung();

                _leadersToDelete.Clear();
                _assistantsToDelete.Clear();
                removedRulesList.Clear();
                RaiseEventAddAbteilung();
                RaiseEventUpdateAbteilung();

                if (isChangedAbteilungName) RaiseEventChangedAbteilungName();

                // A new entry triggers a full grid refresh, while an existing one only refreshes
                // the left header and the user list. isNewUser is then cleared, so a second apply
                // in the same window takes the lighter path.
                List<ExterneChangedVariant> variants = new List<ExterneChangedVariant>();
                if (isNewUser) variants.Add(ExterneChangedVariant.All);
                else { variants.Add(ExterneChangedVariant.LeftHeader); variants.Add(ExterneChangedVariant.NeedUserListRefresh); }
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, variants, null);
                isNewUser = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Runs the same save-and-notify sequence as the apply button, then closes the window. The
        /// pending-deletion lists are left as they are.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveAbteilung();
                RaiseEventAddAbteilung();
                RaiseEventUpdateAbteilung();

                if (isChangedAbteilungName) RaiseEventChangedAbteilungName();

                List<ExterneChangedVariant> variants = new List<ExterneChangedVariant>();
                if (isNewUser) variants.Add(ExterneChangedVariant.All);
                else { variants.Add(ExterneChangedVariant.LeftHeader); variants.Add(ExterneChangedVariant.NeedUserListRefresh); }
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, variants, null);
                isNewUser = false;
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Asks whether to save only if some field was edited or any access-right row is marked as
        /// changed. The window closes whichever answer is given.
        /// </summary>
        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataChanged || authList.Any(a => a.IsChanged))
                {
                    string msg = SuiteI18N.Res("TxtVorDemSchliessenSpeichern");
                    string caption = SuiteI18N.Res("TxtVorDemSchliessenSpeichernTitle");

                    if (MessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Saving works by raising the Click event on the save button. This runs
                        // btnSpeichern_Click, including its own Close call, before the Close
                        // further below.
                        btnSpeichern.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        // These two reflection calls set the button's non-public IsPressed setter
                        // to true and then back to false.
                        typeof(System.Windows.Controls.Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this.btnSpeichern, new object[] { true });
                        typeof(System.Windows.Controls.Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this.btnSpeichern, new object[] { false });
                    }
                }
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Handles one day toggle, found by the sender's control name. The day's slider is enabled
        /// only if that day is on and per-day mode is checked, and AddDaysOfWeek receives the
        /// weekday and its new state. A name that matches no case goes straight to the total
        /// update.
        /// </summary>
        private void janainControl_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                YesNoControl janainControl = new YesNoControl();
                janainControl = ((YesNoControl)sender);
                bool blnArbeitszeit = chcArebetszeit.IsChecked.Value;
                switch (janainControl.Name)
                {
                    case "janain_Montag":
                        ArbeitszeitSlider_Montag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Monday, janainControl.Value);
                        break;
                    case "janain_Dienstag":
                        ArbeitszeitSlider_Dienstag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Tuesday, janainControl.Value);
                        break;
                    case "janain_Mittwoch":
                        ArbeitszeitSlider_Mittwoch.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Wednesday, janainControl.Value);
                        break;
                    case "janain_Donnerstag":
                        ArbeitszeitSlider_Donnerstag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Thursday, janainControl.Value);
                        break;
                    case "janain_Freitag":
                        ArbeitszeitSlider_Freitag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Friday, janainControl.Value);
                        break;
                    case "janain_Samstag":
                        ArbeitszeitSlider_Samstag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Saturday, janainControl.Value);
                        break;
                    case "janain_Sonntag":
                        ArbeitszeitSlider_Sonntag.IsEnabled = janainControl.Value && blnArbeitszeit;
                        AddDaysOfWeek(DayOfWeek.Sunday, janainControl.Value);
                        break;
                }
                textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Enables this window again when the notification-rules window closes. If that window has
        /// a ruleVM, it becomes the selected rule.
        /// </summary>
        private void fensterExtendedNotificationRules_Closed(object sender, EventArgs e)
        {
            try
            {
                this.IsEnabled = true;
                if (fensterExtendedNotificationRules.ruleVM != null)
                {
                    selectedRule = fensterExtendedNotificationRules.ruleVM;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// SelectedItem is null when the selection is cleared, so selectedLeeders can become null.
        /// The remove and move command checks therefore also test the list's SelectedItem.
        /// </summary>
        private void lstvLeaderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView list = (ListView)sender;
                selectedLeeders = (UserLevelAssignmentVM)list.SelectedItem;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Only the first newly selected item is taken. When a change only removes items,
        /// AddedItems is empty and the indexer throws into the catch, so selectedRule keeps its
        /// previous value.
        /// </summary>
        private void lstvNotificationReceivers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                selectedRule = (ExtendedNotificationRuleVM)e.AddedItems[0];
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void lstvAssistantList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView list = (ListView)sender;
                selectedAssistants = (UserLevelAssignmentVM)list.SelectedItem;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Closes the notification-rules child window together with this window, if one was opened.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (fensterExtendedNotificationRules != null)
                {
                    fensterExtendedNotificationRules.Close();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Lets the user pick an Outlook calendar folder through a Redemption RDO session. Three
        /// separate try blocks stop at the first failure: a failed logon is logged, a cancelled or
        /// failed folder picker returns without a message, and an error while reading the chosen
        /// folder is ignored.
        /// </summary>
        private void btnMapiCalendar_Click(object sender, RoutedEventArgs e)
        {
            RDOSession session = null;
            try
            {
                session = RedemptionLoader.new_RDOSession();
                session.Logon();

            }
            catch (Exception ex)
            {
                // The log text adds a hint that the logon failure likely comes from a 32-bit
                // Outlook running with a 64-bit app.
                AppLogManager.Error(ex, "Achtung: Vermutlich 32-Bit Outlook im Einsatz (365 Outlook ist auch 32-bit) und die App ist 64-bit");
                return;
            }

            RDOFolder folder = null;
            try
            {
                folder = session.PickFolder(null, "Kalenderauswahl");

            }
            catch
            {
                return;
            }

            try
            {
                // Only folders whose default item type is appointments are accepted. The display
                // path goes into the text box, the store ID into _actStoreID and the folder's
                // entry ID into the text box's Tag, so the folder is identified by store and entry
                // ID together.
                if (folder.DefaultItemType == rdoDefaultItemType.olAppointmentItem)
                {
                    txtMapiCalendar.Text = TranslateFolderPath(folder);
                    _actStoreID = folder.StoreID;
                    txtMapiCalendar.Tag = folder.EntryID;
                }
                else
                {
                    string caption = SuiteI18N.Res("UMTitleSuite");
                    // Any other folder type shows a message and leaves the previous selection in
                    // place.
                    System.Windows.MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgBoxkeinKalenderordner"), caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The full-access and administration buttons hand the whole authList to VariousServices.
        /// </summary>
        private void btnVollzugriffTab3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VariousServices.SetFullAccessForUnit(authList);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAdministrationTab3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VariousServices.SetAdministrationAccess(authList);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Revokes every directly granted right but keeps inherited ones. Each changed row is
        /// marked IsChanged, so the cancel prompt notices it.
        /// </summary>
        private void btnAlleEntfernenTab3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var row in authList)
                {
                    if (row.Allowed && !row.ThroughInheritance)
                    {
                        row.Allowed = false;
                        row.IsChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the daily hours into all seven sliders, including days that are toggled off, then
        /// recomputes the total.
        /// </summary>
        private void numericUpDownTagearbeitszeit_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                double dblWert = numericUpDownTagearbeitszeit.ValueDefault();
                ArbeitszeitSlider_Montag.sliderValue = dblWert;
                ArbeitszeitSlider_Dienstag.sliderValue = dblWert;
                ArbeitszeitSlider_Mittwoch.sliderValue = dblWert;
                ArbeitszeitSlider_Donnerstag.sliderValue = dblWert;
                ArbeitszeitSlider_Freitag.sliderValue = dblWert;
                ArbeitszeitSlider_Samstag.sliderValue = dblWert;
                ArbeitszeitSlider_Sonntag.sliderValue = dblWert;
                textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Adding is always allowed, with or without a selection.
        /// </summary>
        private void AddLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the user picker with the current leaders and assistants preselected. On OK, the
        /// picker's ID list becomes the new leader set: leaders no longer picked move to
        /// _leadersToDelete, the remaining ones are renumbered, new IDs are appended at the end,
        /// and any ID picked again is taken back out of _leadersToDelete.
        /// </summary>
        private void AddLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                List<ulong> leaderIdList = new List<ulong>();
                List<ulong> assistantIdList = new List<ulong>();
                foreach (UserLevelAssignmentVM r in associationsLeaders)
                {
                    leaderIdList.Add(r.User.ID);
                }
                foreach (UserLevelAssignmentVM r in associationsAssistants)
                {
                    assistantIdList.Add(r.User.ID);
                }
                WndSelectUnitUsers dlg = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, leaderIdList, assistantIdList);
                dlg.Owner = System.Windows.Window.GetWindow(this);

                bool? ergebnis = dlg.ShowDialog();

                if (ergebnis == true)
                {
                    IsChanged_Leaders = true; dataChanged = true;
                    // Changing a collection while a foreach enumerates it throws. So each removal
                    // breaks out of the loop, and the do-while restarts the scan until a full pass
                    // removes nothing.
                    bool entferntePers; //can be reset
                    do
                    {
                        entferntePers = true;
                        foreach (var user in associationsLeaders)
                        {
                            if (dlg.ListOfUsersId.Exists(s => s == user.User.ID)) continue;
                            _leadersToDelete.Add(user);
                            associationsLeaders.Remove(user);

                            entferntePers = false; break;
                        }
                    } while (entferntePers == false);

                    // Renumbers priorities 1..n in list order and marks any row whose number
                    // changes. Example: leaders at priorities 1, 2 and 3 with 2 dropped become 1
                    // and 2, and the former 3 is marked changed.
                    int i = 1;
                    foreach (UserLevelAssignmentVM r in associationsLeaders)
                    {
                        if (r.Priority != i) r.IsChanged = true;
                        r.Priority = i;
                        i++;
                    }
                    // New leaders are placed after the kept ones. With two kept leaders and one
                    // new ID, the new user's Priority is set to posAssoc + 1 = 3.
                    int posAssoc = associationsLeaders.Count;
                    bool exist;
                    foreach (ulong r in dlg.ListOfUsersId)
                    {
                        exist = false;
                        foreach (UserLevelAssignmentVM t in associationsLeaders)
                        {
                            if (t.User.ID == r) exist = true;
                        }
                        if (!exist)
                        {
                            // Each new leader is built from the employee record fetched by ID
                            // through Facade, copying the name, email and organisational unit. The
                            // new row is marked changed.
                            Mitarbeiter mitaNew = Facade.Instance.GetMitarbeiter(r);
                            AbsenceUser userL = new AbsenceUser(r, mitaNew.SurName, mitaNew.FirstName);
                            userL.Email = mitaNew.Email;
                            userL.OrgUnit.Name = mitaNew.OrgUnit.Name;
                            userL.OrgUnit.ID = mitaNew.OrgUnit.ID;
                            userL.Priority = posAssoc + 1;
                            UserLevelAssignmentVM associa = new UserLevelAssignmentVM(userL, abteilung);
                            associa.IsChanged = true;
                            associationsLeaders.Add(associa);
                            posAssoc++;
                        }
                    }
                    // A leader removed above but still in the picked list would otherwise be both
                    // in the list and marked for deletion. The inner break is needed because
                    // removing from _leadersToDelete changes the collection being enumerated.
                    foreach (ulong r in dlg.ListOfUsersId)
                    {
                        foreach (UserLevelAssignmentVM s in _leadersToDelete)
                        {
                            if (r == s.User.ID)
                            {
                                _leadersToDelete.Remove(s);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Enabled only if a row is selected and it is not an inherited assignment; inherited
        /// leaders cannot be removed here.
        /// </summary>
        private void RemoveLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = lstvLeaderList.SelectedItem != null && !selectedLeeders.IsInherited;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Removes the selected leader by user ID and records it in _leadersToDelete. The remaining
        /// priorities are then renumbered from 1, without marking those rows as changed.
        /// </summary>
        private void RemoveLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IsChanged_Leaders = true; dataChanged = true;
                foreach (UserLevelAssignmentVM i in associationsLeaders)
                {
                    if (i.User.ID == selectedLeeders.User.ID)
                    {
                        _leadersToDelete.Add(i);
                        associationsLeaders.Remove(i);
                        break;
                    }
                }
                int z = 1;
                foreach (UserLevelAssignmentVM y in associationsLeaders)
                {
                    y.Priority = z;
                    z++;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Moving up needs a selection that is not already first (priority 1).
        /// </summary>
        private void UpLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = (selectedLeeders != null && lstvLeaderList.SelectedItem != null && selectedLeeders.Priority > 1);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Swaps priorities with the leader one place higher and moves that leader one step down in
        /// the collection, so list order keeps matching priority. Example: the selected leader at 3
        /// and the neighbour at 2 become 2 and 3.
        /// </summary>
        private void UpLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IsChanged_Leaders = true; dataChanged = true;
                int oldposition = selectedLeeders.User.Priority;
                foreach (UserLevelAssignmentVM i in associationsLeaders)
                {
                    if (i.User.Priority == oldposition - 1)
                    {
                        i.Priority = oldposition;
                        selectedLeeders.Priority = oldposition - 1;
                        associationsLeaders.Move(associationsLeaders.IndexOf(i), associationsLeaders.IndexOf(i) + 1);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Moving down needs a selection whose priority is below the leader count, that is, one
        /// that is not the last.
        /// </summary>
        private void DownLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (selectedLeeders != null)
                {
                    e.CanExecute = (lstvLeaderList.SelectedItem != null && selectedLeeders.Priority < associationsLeaders.Count);
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Mirror of moving up: the leader at oldposition + 1 takes the old priority and moves one
        /// step up in the list.
        /// </summary>
        private void DownLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IsChanged_Leaders = true; dataChanged = true;
                int oldposition = selectedLeeders.Priority;
                foreach (UserLevelAssignmentVM i in associationsLeaders)
                {
                    if (i.Priority == oldposition + 1)
                    {
                        i.Priority = oldposition;
                        selectedLeeders.Priority = oldposition + 1;
                        associationsLeaders.Move(associationsLeaders.IndexOf(i), associationsLeaders.IndexOf(i) - 1);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Adding assistants, like adding leaders, is always enabled.
        /// </summary>
        private void AddAssistants_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
