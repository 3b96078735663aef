/*
 * Handles the department window's commands for assigning assistants and for maintaining extended
 * notification rules, and loads department settings into the settings controls. Assistant changes
 * are made in memory: associationsAssistants holds the visible entries and _assistantsToDelete
 * collects the removed ones, and both flags IsChanged_Assistants and dataChanged are raised.
 * Notification rules go through notificationRulesVM and removedRulesList in the same way.
 * Aktualisieren picks the department ID, fetches settings through Facade.Instance and calls
 * UpdateEinstellungenGui. That method first writes the standard settings into the controls via
 * EinstellungenZuruecksetzen and then overwrites them with the department values. Every command
 * handler catches exceptions and sends them to AppLogManager.Error.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor;
using QuavaTor.Businnes;
using QuavaTor.Common;
using QuavaTor.MWTabs;
using QuavaTor.MWTabs.Tools;
using Microsoft.Win32;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    public partial class WndAbteilung : System.Windows.Window, INotifyPropertyChanged
    {
        #region ZUWEISUNG ASSISTENTEN UND GENEHMIGER

        #region ASSISTENTEN

        /// <summary>
        /// Both flags are set before the dialog opens, so they stay true even when the user
        /// cancels. The IDs of the current assistants and of the leaders are collected and passed
        /// to the hierarchical user selection dialog. After OK, the dialog's ListOfUsersId becomes
        /// the new assistant set in three passes. Example: assistants A and B, dialog returns B and
        /// C. A moves to _assistantsToDelete, B stays, and C is loaded and added as a new entry.
        /// </summary>
        private void AddAssistants_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IsChanged_Assistants = true;
                dataChanged = true;
                List<ulong> teilnehmnerList = new List<ulong>();
                List<ulong> ausgebuderList = new List<ulong>();
                foreach (UserLevelAssignmentVM uservm in associationsAssistants)
                {
                    teilnehmnerList.Add(uservm.User.ID);
                }
                foreach (UserLevelAssignmentVM uservm in associationsLeaders)
                {
                    ausgebuderList.Add(uservm.User.ID);
                }

                WndSelectUnitUsers wndSelectUnitUsers = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, teilnehmnerList, ausgebuderList, EvroLor.Common.EnumAbtAuswahlHierarchisch.Hierarchisch);
                wndSelectUnitUsers.Owner = Window.GetWindow(this);
                // ShowDialog returns null or false on cancel, so only an explicit true result
                // changes the lists.
                bool? result = wndSelectUnitUsers.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    //__________________ Mitarbeiter aus Liste entfernen, die weiter unten gelöscht wurden
                    bool abbruch = true;
                    // Each removal happens inside a foreach over associationsAssistants, so the
                    // loop breaks and restarts the scan from the start. It ends only after a full
                    // pass finds no assistant missing from the dialog result. With n removals this
                    // scans the list up to n + 1 times.
                    do
                    {
                        abbruch = true;
                        foreach (UserLevelAssignmentVM uservm in associationsAssistants)
                        {
                            bool foundOne = wndSelectUnitUsers.ListOfUsersId.Exists(s => s == uservm.User.ID);
                            if (!foundOne)
                            {
                                _assistantsToDelete.Add(uservm);
                                associationsAssistants.Remove(uservm);
                                abbruch = false;
                                break;
                            }
                        }
                    } while (!abbruch);

                    //__________________ Gelöschte AD-Mitarbeiter wieder einfügen
                    bool alreadyIn = false;
                    // For each returned ID, the inner loop checks all current assistants. Only IDs
                    // with no match get a new entry, so an ID already present is never duplicated.
                    foreach (ulong id in wndSelectUnitUsers.ListOfUsersId)
                    {
                        alreadyIn = false;
                        foreach (UserLevelAssignmentVM uservm in associationsAssistants)
                        {
                            if (uservm.User.ID == id)
                            {
                                alreadyIn = true;
                            }
                        }

                        if (!alreadyIn)
                        {
                            // The employee is fetched by ID and copied into an AbsenceUser. That
                            // user receives the name, email and the org unit name and ID. Its
                            // priority is set to 0.
                            Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                            EvroLor.Utils.AbsenceUser user = new EvroLor.Utils.AbsenceUser(id, mitarbeiter.SurName, mitarbeiter.FirstName);
                            user.Email = mitarbeiter.Email;
                            ((EvroLor.UserManagement.User)user).OrgUnit.Name = mitarbeiter.OrgUnit.Name;
                            ((EvroLor.UserManagement.User)user).OrgUnit.ID = mitarbeiter.OrgUnit.ID;
                            user.Priority = 0;
                            UserLevelAssignmentVM userVM = new UserLevelAssignmentVM(user, abteilung);
                            // The new entry is marked changed so it is written along with the
                            // other assistant changes.
                            userVM.IsChanged = true;
                            associationsAssistants.Add(userVM);
                        }
                    }

                    //__________________ Mitarbeiter mit weggeworfenen Assoziationen wieder einfügen
                    foreach (ulong id in wndSelectUnitUsers.ListOfUsersId)
                    {
                        foreach (UserLevelAssignmentVM uservm in _assistantsToDelete)
                        {
                            if (id == uservm.User.ID)
                            {
                                _assistantsToDelete.Remove(uservm);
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
        /// Removal is allowed only when a list item is selected and the selected assistant is not
        /// inherited. If selectedAssistants is null, the property access throws and the exception
        /// is logged. CanExecute then keeps its default of false.
        /// </summary>
        private void RemoveAssistants_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = lstvAssistantList.SelectedItem != null && !selectedAssistants.IsInherited;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Finds the entry whose user ID equals the selected assistant's ID and moves it from
        /// associationsAssistants to _assistantsToDelete. The loop ends right after Remove so the
        /// foreach does not continue over the modified collection. At most one entry is moved per
        /// call.
        /// </summary>
        private void RemoveAssistants_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IsChanged_Assistants = true;
                dataChanged = true;
                foreach (UserLevelAssignmentVM uservm in associationsAssistants)
                {
                    if (uservm.User.ID == selectedAssistants.User.ID)
                    {
                        _assistantsToDelete.Add(uservm);
                        associationsAssistants.Remove(uservm);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion


        #region BENACHRICHTIGUNGEN

        private void AddRules_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Adding a rule is always possible; the body cannot fail.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// First a single user is picked from an empty preselection. Then the extended rule dialog
        /// opens for the first selected ID. A rule is added to notificationRulesVM only if that
        /// dialog left a non-null ruleVM. The outer condition also requires at least one ID, so
        /// ListOfUsersId[0] cannot be out of range.
        /// </summary>
        private void AddRules_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndSelectUnitUsers wndSelectUnitUsers = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ONE_USER_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, new List<ulong>(), null);
                wndSelectUnitUsers.Owner = Window.GetWindow(this);
                bool? result = wndSelectUnitUsers.ShowDialog();
                if (result.HasValue && result.Value && wndSelectUnitUsers.ListOfUsersId.Count > 0)
                {
                    this.fensterExtendedNotificationRules = new WndExtendedNotificationRules(wndSelectUnitUsers.ListOfUsersId[0]);
                    this.fensterExtendedNotificationRules.Owner = Window.GetWindow(this);
                    this.fensterExtendedNotificationRules.ShowDialog();

                    if (result.HasValue && result.Value && this.fensterExtendedNotificationRules.ruleVM != null)
                    {                        
                        this.notificationRulesVM.Add(this.fensterExtendedNotificationRules.ruleVM);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void RemoveRules_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The selected item is cast to ExtendedNotificationRuleVM, and a rule whose
                // IsEnabled is false cannot be removed.
                e.CanExecute = lstvNotificationReceivers.SelectedItem != null && ((ExtendedNotificationRuleVM)lstvNotificationReceivers.SelectedItem).IsEnabled;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The selected rule's notifications go into removedRulesList, and the rule itself leaves
        /// notificationRulesVM.
        /// </summary>
        private void RemoveRules_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The SelectionChanged handler is detached while the selected rule is removed from
                // the bound list. Removing the selected item would otherwise run
                // lstvNotificationReceivers_SelectionChanged in the middle of the change. The
                // handler is attached again afterwards.
                this.lstvNotificationReceivers.SelectionChanged -= new SelectionChangedEventHandler(lstvNotificationReceivers_SelectionChanged);
                
                // This reads selectedRule, so the rule removed is the one held in that field, not
                // the list's SelectedItem.
                this.removedRulesList.AddRange(this.selectedRule.notifications);
                this.notificationRulesVM.Remove(this.selectedRule);

                this.lstvNotificationReceivers.SelectionChanged += new SelectionChangedEventHandler(lstvNotificationReceivers_SelectionChanged);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EditRules_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same rule as for removal: editing needs a selected rule whose IsEnabled is true.
                e.CanExecute = lstvNotificationReceivers.SelectedItem != null && ((ExtendedNotificationRuleVM)lstvNotificationReceivers.SelectedItem).IsEnabled;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the rule dialog on the selected rule and disables this window while it is open.
        /// </summary>
        private void EditRules_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.fensterExtendedNotificationRules = new WndExtendedNotificationRules(this.selectedRule);
                this.IsEnabled = false;
                // The Closed handler is attached before ShowDialog. ShowDialog blocks until the
                // dialog closes, and Closed fires at that point, so attaching it later would miss
                // the event.
                this.fensterExtendedNotificationRules.Closed += new EventHandler(fensterExtendedNotificationRules_Closed);
                this.fensterExtendedNotificationRules.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        #endregion

        #region ABTEILUNGSEINSTELLUNGEN

        /// <summary>
        /// Holds the settings of the current department as last fetched by Aktualisieren.
        /// UpdateEinstellungenGui reads them to fill the controls.
        /// </summary>
        private AbteilungEinstellungen abtEinstellungen { get; set; }

        /// <summary>
        /// Reloads the standard and department settings and refreshes the settings controls. isLoad
        /// chooses between the hierarchical lookup used on load and the temporary lookup driven by
        /// the two switches.
        /// </summary>
        private void Aktualisieren(bool isLoad = false)
        {
            // The standard settings are fetched before the ID check, so they are refreshed even
            // when the method returns early without touching the controls.
            this.standardEinstellungen = (AbteilungEinstellungen)Facade.Instance.ErmittleStandardEinstellungen(KontextTyp.Abteilung);

            ulong id;
            // Prefers the department's own ID and falls back to the parent's ID when the own ID is
            // negative. Example: ID -1 with parent ID 12 loads the settings for 12. With no usable
            // ID, abtEinstellungen and the GUI stay unchanged.
            if (abteilung.ID >= 0)
            {
                id = (ulong)abteilung.ID;
            }
            else if (abteilung.Parent != null && abteilung.Parent.ID >= 0)
            {
                id = (ulong)abteilung.Parent.ID;
            }
            else
            {
                return;
            }

            if (isLoad)
            {
                abtEinstellungen = Facade.Instance.ErmittleAbteilungsEinstellungenHierarchisch(id);
            }
            else
            {
                // The current states of the general and overtime switches are passed along with
                // the ID.
                abtEinstellungen = Facade.Instance.GetAbteilungEinstellungenForTemp(id, SwitchAlgemeinEinstellungen,
                    SwitchUberstundenEinstellungen);
            }

            UpdateEinstellungenGui();
            // The resource text is formatted with Environment.NewLine as its {0} argument, so
            // placeholders in the help text become line breaks.
            NettoZeitHelText.ToolTip = string.Format(SuiteI18N.Res("NettoZeitFunktioniertHelpText"), Environment.NewLine);
        }

        /// <summary>
        /// Fills every settings control from abtEinstellungen after first resetting them to the
        /// standard settings. Values this method skips when null therefore keep the standard value.
        /// </summary>
        private void UpdateEinstellungenGui()
        {
            // This must come first. The nullable overtime maxima below are written only when set,
            // so a null department value leaves the standard value shown.
            EinstellungenZuruecksetzen(standardEinstellungen);

            // GUI-Elemente befüllen 
            if (abtEinstellungen.UeberstundenkontoMax != null)
            {
                TxtUeberstundenkontoMax.Value = abtEinstellungen.UeberstundenkontoMax;
            }

            if (abtEinstellungen.UeberstundenMonatMax != null)
            {
                TxtUeberstundenMonatMax.Value = abtEinstellungen.UeberstundenMonatMax;
            }

            TxtUeberstundenVerfall.Value = abtEinstellungen.UeberstundenVerfall;

            SwitchMinusstundenVerrechnen.IsChecked = abtEinstellungen.MinusstundenVerrechnen;
            SwitchZeiterfassungAktiv.IsChecked = abtEinstellungen.ZeiterfassungAktiv;

            if (abtEinstellungen.ZeiterfassungAktivSeit.HasValue)
            {
                // The date is rebuilt from its components without the offset, and the offset's
                // hours are then added. Example: 08:00 with offset +02:00 shows as 10:00 on the
                // same day.
                DateTime time = new DateTime(abtEinstellungen.ZeiterfassungAktivSeit.Value.Year, abtEinstellungen.ZeiterfassungAktivSeit.Value.Month, abtEinstellungen.ZeiterfassungAktivSeit.Value.Day, abtEinstellungen.ZeiterfassungAktivSeit.Value.Hour, abtEinstellungen.ZeiterfassungAktivSeit.Value.Minute, abtEinstellungen.ZeiterfassungAktivSeit.Value.Second);
                time = time.AddHours(abtEinstellungen.ZeiterfassungAktivSeit.Value.Offset.TotalHours);

                DPZeiterfassungAktivSeit.SelectedDate = time;
            }
            else
            {
                // An empty date clears the picker rather than keeping an earlier department's
                // date.
                DPZeiterfassungAktivSeit.SelectedDate = null;
            }

            // Only when global time recording is active and has a start date does the picker get a
            // lower bound. That bound uses the same offset shift as above. Otherwise
            // DisplayDateStart keeps whatever value it had before.
            var globalEinstellungen = Facade.Instance.ErmittleGlobaleEinstellungen();
            if (globalEinstellungen.ZeiterfassungAktiv)
            {
                if (globalEinstellungen.ZeiterfassungAktivSeit != null)
                {
                    var dateTime = ((DateTimeOffset)globalEinstellungen.ZeiterfassungAktivSeit).DateTime;
                    var time = dateTime.AddHours(((DateTimeOffset)globalEinstellungen.ZeiterfassungAktivSeit).Offset.TotalHours);
                    DPZeiterfassungAktivSeit.DisplayDateStart = time;
                }
            }

            // Formatted with no decimals, so a fractional value such as 12.6 shows as 13.
            TxtRuestzeit.Text = abtEinstellungen.Ruestzeit.ToString("0");

            tpKernarbeit1Von.Value = abtEinstellungen.Kernarbeitszeit1Von;
            tpKernarbeit1Bis.Value = abtEinstellungen.Kernarbeitszeit1Bis;
            tpKernarbeit2Von.Value = abtEinstellungen.Kernarbeitszeit2Von;
            tpKernarbeit2Bis.Value = abtEinstellungen.Kernarbeitszeit2Bis;


            // Each day from Monday to Sunday follows the same pattern. A set value is rounded to
            // two decimal places before it goes into the picker, for example 7.456 becomes 7.46. A
            // null value clears the picker.
            if (abtEinstellungen.NettoZeitVon_MO != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_MO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_MO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_MO.Value = null;
            }
            // Same handling for the Monday end value.
            if (abtEinstellungen.NettoZeitBis_MO != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_MO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_MO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_MO.Value = null;
            }
            // The remaining days repeat the from/to pattern for Tuesday to Sunday.
            if (abtEinstellungen.NettoZeitVon_DI != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_DI;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_DI.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_DI.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_DI != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_DI;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_DI.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_DI.Value = null;
            }
            if (abtEinstellungen.NettoZeitVon_MI != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_MI;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_MI.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_MI.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_MI != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_MI;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_MI.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_MI.Value = null;
            }
            if (abtEinstellungen.NettoZeitVon_DO != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_DO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_DO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_DO.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_DO != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_DO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_DO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_DO.Value = null;
            }
            if (abtEinstellungen.NettoZeitVon_FR != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_FR;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_FR.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_FR.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_FR != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_FR;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_FR.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_FR.Value = null;
            }
            if (abtEinstellungen.NettoZeitVon_SA != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_SA;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_SA.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_SA.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_SA != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_SA;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_SA.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_SA.Value = null;
            }
            if (abtEinstellungen.NettoZeitVon_SO != null)
            {
                double totalSecondsFrom = (double)abtEinstellungen.NettoZeitVon_SO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_SO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_SO.Value = null;
            }
            if (abtEinstellungen.NettoZeitBis_SO != null)
            {
                double totalSecondsUntil = (double)abtEinstellungen.NettoZeitBis_SO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_SO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_SO.Value = null;
            }


            // The start and end texts and the pause parent option have no counterpart in
            // EinstellungenZuruecksetzen. They always come from the department settings.
            txtAnfangsZeitText.Text = abtEinstellungen.AnfangsZeitText;
            txtEndeZeitText.Text = abtEinstellungen.EndeZeitText;

            parentOption.Value = abtEinstellungen.PauseSettingsParent;

            // The pause tab is updated after parentOption has received the department's value, and
            // then its controls are enabled.
            PauseTabUpdate();
            SetEnableForPauseTab(true);
        }

        /// <summary>
        /// Writes the given standard settings into the overtime, setup time, core time and net time
        /// controls. It does not touch the time recording switch, its date, the start and end texts
        /// or the pause option. UpdateEinstellungenGui sets those directly.
        /// </summary>
        private void EinstellungenZuruecksetzen(AbteilungEinstellungen standardeinstellungen)
        {
            // GUI-Elemente befüllen 
            TxtUeberstundenkontoMax.Value = standardeinstellungen.UeberstundenkontoMax;
            // These overtime values are assigned even when they are null, unlike the department
            // pass, which skips null.
            TxtUeberstundenMonatMax.Value = standardeinstellungen.UeberstundenMonatMax;
            TxtUeberstundenVerfall.Value = standardeinstellungen.UeberstundenVerfall;
            SwitchMinusstundenVerrechnen.IsChecked = standardeinstellungen.MinusstundenVerrechnen;

            // Uses the same no-decimal format as the department value, so both passes show the
            // setup time the same way.
            TxtRuestzeit.Text = standardeinstellungen.Ruestzeit.ToString("0");

            tpKernarbeit1Von.Value = standardeinstellungen.Kernarbeitszeit1Von;
            tpKernarbeit1Bis.Value = standardeinstellungen.Kernarbeitszeit1Bis;
            tpKernarbeit2Von.Value = standardeinstellungen.Kernarbeitszeit2Von;
            tpKernarbeit2Bis.Value = standardeinstellungen.Kernarbeitszeit2Bis;



            // The net time values use the same rounding to two decimals and the same null clearing
            // as in UpdateEinstellungenGui. Both passes therefore display the same value
            // identically.
            if (standardeinstellungen.NettoZeitVon_MO != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_MO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_MO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_MO.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_MO != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_MO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_MO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_MO.Value = null;
            }
            if (standardeinstellungen.NettoZeitVon_DI != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_DI;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_DI.Value = hoursFrom;
            }

            else
            {
                TimePickerNettoVon_DI.Value = null;
            }
            // Same handling for the Tuesday end value.
            if (standardeinstellungen.NettoZeitBis_DI != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_DI;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_DI.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_DI.Value = null;
            }
            if (standardeinstellungen.NettoZeitVon_MI != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_MI;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_MI.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_MI.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_MI != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_MI;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_MI.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_MI.Value = null;
            }
            if (standardeinstellungen.NettoZeitVon_DO != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_DO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_DO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_DO.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_DO != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_DO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_DO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_DO.Value = null;
            }
            // Friday to Sunday follow the same pattern to the end of the method.
            if (standardeinstellungen.NettoZeitVon_FR != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_FR;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_FR.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_FR.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_FR != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_FR;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_FR.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_FR.Value = null;
            }
            if (standardeinstellungen.NettoZeitVon_SA != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_SA;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_SA.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_SA.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_SA != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_SA;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_SA.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_SA.Value = null;
            }
            if (standardeinstellungen.NettoZeitVon_SO != null)
            {
                double totalSecondsFrom = (double)standardeinstellungen.NettoZeitVon_SO;
                double hoursFrom = Math.Round(totalSecondsFrom, 2);
                TimePickerNettoVon_SO.Value = hoursFrom;
            }
            else
            {
                TimePickerNettoVon_SO.Value = null;
            }
            if (standardeinstellungen.NettoZeitBis_SO != null)
            {
                double totalSecondsUntil = (double)standardeinstellungen.NettoZeitBis_SO;
                double hoursUntil = Math.Round(totalSecondsUntil, 2);
                TimePickerNettoBis_SO.Value = hoursUntil;
            }
            else
            {
                TimePickerNettoBis_SO.Value = null;
            }
        }
        #endregion
    }
}
