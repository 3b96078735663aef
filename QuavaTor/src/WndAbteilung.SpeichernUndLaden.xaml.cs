/*
 * Loads a department's settings into this dialog, saves edits back through Facade.Instance, and
 * keeps the color preview and swatch layout in step with the color combo boxes. Window_Loaded
 * fills the leader, assistant and notification lists, sets up the calendar controls, then clears
 * the change flags. SaveAbteilung builds an AbsenceOrganisationalUnit from the controls and
 * persists it. It then applies the pending leader and assistant changes, the authorisations and
 * the notification settings, rebuilds the employee list in this.abt and starts any recalculations.
 * The lists, the delete lists and the IsChanged_* and need_* flags are the state shared between
 * loading, editing and saving.
 */
using Evrolor.Common;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Progress;
using QuavaTor.Progress.Enums;
using QuavaTor.Services;
using ClosedXML.Excel;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;


namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für wndAbteilung.xaml
    /// </summary>
    public partial class WndAbteilung : Window, INotifyPropertyChanged
    {
        #region...Eventhandling
        /// <summary>
        /// Returns one WorkDay per weekday whose toggle is true, from Sunday to Saturday, with
        /// working time in minutes; days whose toggle is false or null are left out, so nothing
        /// switched on gives an empty list. When chcArebetszeit is false, every active day gets the
        /// single daily value; when it is true, each day takes its own slider.
        /// </summary>
        public EvroLor.Utils.WorkDayList SetForSaveWorkDays()
        {
            EvroLor.Utils.WorkDayList list = new EvroLor.Utils.WorkDayList();
            decimal defaultArbeitszeit = 0;
            // If the checkbox state is null, neither branch sets a value and every active day is
            // saved with 0 minutes.
            if (chcArebetszeit.IsChecked == false)
            {
                defaultArbeitszeit = ((decimal)numericUpDownTagearbeitszeit.Value.Value) * 60; // Arbeitszeit wird in Minuten angegeben !
            }

            if (janain_Sonntag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    // Each active day overwrites the shared variable before use, so a day never
                    // inherits the previous day's slider value.
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Sonntag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                // Convert.ToInt32 on a decimal rounds to the nearest integer, with ties to even.
                // For example, 7.51 hours gives 450.6, which is saved as 451 minutes.
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Sunday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Montag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Montag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Monday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Dienstag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Dienstag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Tuesday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Mittwoch.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Mittwoch.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Wednesday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Donnerstag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Donnerstag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Thursday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Freitag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Freitag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Friday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            if (janain_Samstag.Value == true)
            {
                if (chcArebetszeit.IsChecked == true)
                {
                    defaultArbeitszeit = ((decimal)ArbeitszeitSlider_Samstag.sliderValue) * 60; //ArbeitszeitSlider an x-ten Tag Arbeitszeit in Minuten angegeben !
                }
                EvroLor.Utils.WorkDay day = new EvroLor.Utils.WorkDay(EvroLor.Utils.WorkWeekDay.Saturday, Convert.ToInt32(defaultArbeitszeit));
                list.Add(day);
            }
            return list;
        }

        /// <summary>
        /// Persists the edited unit and all dependent data. Every follow-up step runs only when the
        /// unit save returns something other than -1. The recalculation flags are cleared whether
        /// the save succeeded or not.
        /// </summary>
        private void SaveAbteilung()
        {
            // -1 marks a failed save and is checked twice below: once before the follow-up writes
            // and once before the success message.
            int result = -1;
            EvroLor.Utils.AbsenceOrganisationalUnit abt = new EvroLor.Utils.AbsenceOrganisationalUnit();
            abt.ID = this.abteilung.ID;
            // An ID of Int32.MaxValue is sent as 0. The ID the facade returns then replaces it on
            // both objects.
            if(abt.ID == Int32.MaxValue)
            {
                abt.ID = 0;
            }
            abt.Name = this.txtOrganisationalUnitName.Text;
            String comboBoxTextBackColor = (string)this.comboColorHintergrundfarbe.SelectedItem;
            // ColorTranslator.FromHtml accepts strings such as "#RRGGBB" or a known color name,
            // which are the kinds of entries the color combos hold.
            abt.BackColor = System.Drawing.ColorTranslator.FromHtml(comboBoxTextBackColor);
            String comboBoxTextForeColor = (string)this.comboColorTextfarbe.SelectedItem;
            abt.ForeColor = System.Drawing.ColorTranslator.FromHtml(comboBoxTextForeColor);
            abt.MinPresentPersons = (int)numMinPresentPersons.Value;
            abt.MaxAbsentPersons = (int)numMaxAbsentPersons.Value;
            abt.Parent = this.abteilung.Parent;
            abt.WorkDays = SetForSaveWorkDays();
            abt.ExchangeCalendar = string.Empty;
            // A global parameter of "1" selects the Exchange public-folder calendar; any other
            // value takes the MAPI calendar ID stored in txtMapiCalendar.Tag.
            if (Facade.Instance.GetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.PublicFoldersForCalendar), true) == "1")
            {
                // GetType().Equals is an exact type match, so only an item whose Tag is exactly
                // CalendarFolder is used. Otherwise the calendar stays as the empty string set
                // above.
                if ((cboPublicFolders.SelectedItem != null) && (((System.Windows.Controls.ComboBoxItem)cboPublicFolders.SelectedItem).Tag != null) && (((System.Windows.Controls.ComboBoxItem)cboPublicFolders.SelectedItem).Tag.GetType().Equals(typeof(CalendarFolder))))
                {
                    Folder fold = (Folder)((System.Windows.Controls.ComboBoxItem)cboPublicFolders.SelectedItem).Tag;
                    // The EWS unique ID is stored after conversion by EwsIDToHexID.
                    abt.ExchangeCalendar = EwsIDToHexID(fold.Id.UniqueId);
                }
            }
            else
            {
                abt.ExchangeCalendar = ((string)this.txtMapiCalendar.Tag);
            }
						
            // Any return value other than -1 is taken as the unit's ID and written back to both
            // this.abteilung and abt.
            result = Facade.Instance.SetOrganisationalUnit(abt);
            if (result != -1)
            {
                this.abteilung.ID = result;
                abt.ID = result;
                // The store ID is written only when the parameter is exactly "0". A value other
                // than "0" or "1" saves the MAPI calendar but not the store ID.
                if (Facade.Instance.GetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.PublicFoldersForCalendar), true) == "0")
                {
                    Facade.Instance.SetOrgUnitExStoreID(this.abteilung.ID, _actStoreID);
                }
                // Collects the IDs of every user whose unit membership was touched. Duplicates are
                // removed before the sync messages are sent.
                var changedUsers = new List<ulong>();
                #region.....LeaderÄnderungen
                if (IsChanged_Leaders)
                {
                    // For each removed leader, the delete call always passes AssistantAssignment.
                    // A user whose home unit is a different one is treated as assigned here only
                    // by that role, so nothing is re-added. A user with LogonAssignment gets the
                    // logon association re-created with level None and priority 0.
                    foreach (var delUser in _leadersToDelete)
                    {
                        var unitType = delUser.User.UserType;

                        // The level is set on the user object itself and then passed as the level
                        // argument of the delete call.
                        delUser.User.OrgUnitLevel = (int)UnitLevelType.Leader;
                        if (delUser.User.OrgUnit.ID != this.abteilung.ID) // Der User gehört nicht zu der Unit in der gerade bearbeitet wird. Er wird aber der Abteilung als LEITER zugewiesen - ergo wird Leader und auch Assi gelöscht.
                        {
                            unitType = UnitUserType.AssistantAssignment;
                        }
                        Facade.Instance.DeleteUserFromOrganisationalUnit(delUser.User.ID, this.abteilung.ID, delUser.User.OrgUnitLevel, UnitUserType.AssistantAssignment);

                        if (unitType == UnitUserType.LogonAssignment) // der aufgerufene User bstand aus LeaderAssoc und LogonAssoc -> jetzt fehlt "durch das BothAssignment löschen" der Logon Assoc soll aber auf jeden Fall noch bestehen -> somit wurde gerade der Leader gelöscht.
                        {
                            Facade.Instance.SetUserOrganisationalUnit(delUser.User.ID, this.abteilung.ID, unitType, (int)UnitLevelType.None, 0, true);
                        }
                        changedUsers.Add(delUser.User.ID);
                    }
                    var newLeaderUsers = new List<AbsenceUser>();
                    // Leaders assigned to this unit are saved only if changed, with their list
                    // priority. Users from other units get AssistantAssignment, and home-unit
                    // users that had AssistantAssignment get LogonAssignment. Changed entries
                    // assigned elsewhere are written with DoesntMatter and level None. Each
                    // changed entry is reset after its write.
                    foreach (var i in associationsLeaders)
                    {
                        if (i.ZugewiesenAbteilungId == this.abteilung.ID)
                        {
                            if (i.IsChanged)
                            {
                                if (i.User.OrgUnit.ID != this.abteilung.ID) i.User.UserType = UnitUserType.AssistantAssignment;// User nur als Leiter zugewiesen !
                                else if (i.User.UserType == UnitUserType.AssistantAssignment) i.User.UserType = UnitUserType.LogonAssignment;

                                Facade.Instance.SetUserOrganisationalUnit(i.User.ID, this.abteilung.ID, i.User.UserType, (int)UnitLevelType.Leader, i.Priority, true);
                                changedUsers.Add(i.User.ID);
                                i.IsChanged = false;
                            }
                            newLeaderUsers.Add(i.User);
                        }
                        else if (i.IsChanged)
                        {
                            Facade.Instance.SetUserOrganisationalUnit(i.User.ID, this.abteilung.ID, UnitUserType.DoesntMatter, (int)UnitLevelType.None, i.Priority, true);
                            changedUsers.Add(i.User.ID);
                            i.IsChanged = false;
                        }
                    }
                    #region.....Hat Leader auch Assi Rechte
                    // A user who is now a leader is taken out of the pending assistant deletions,
                    // so the loop below does not remove them. The break is required because Remove
                    // changes the list while it is being enumerated.
                    foreach (var newLeader in newLeaderUsers)
                    {
                        foreach (var assiUser in _assistantsToDelete)
                        {
                            if (newLeader.ID == assiUser.User.ID)
                            {
                                _assistantsToDelete.Remove(assiUser);
                                changedUsers.Add(assiUser.User.ID);
                                break;
                            }
                        }
                    }
                    #endregion
                    // Runs after all leader writes, so it sees the final set of leader priorities.
                    Facade.Instance.UpdateOnlyPriority(this.abteilung.ID);
                    #region.....Assistenzen, gelöschte Leader
                    // Deletes the remaining assistant associations in the same way as the leader
                    // deletions, passing level 1. A LogonAssignment user again gets the logon
                    // association re-created.
                    foreach (var delUser in _assistantsToDelete)
                    {
                        var unitType = delUser.User.UserType;
                        if (delUser.User.OrgUnit.ID != this.abteilung.ID) unitType = UnitUserType.AssistantAssignment;

                        Facade.Instance.DeleteUserFromOrganisationalUnit(delUser.User.ID, this.abteilung.ID, 1, UnitUserType.AssistantAssignment);
                        if (unitType == UnitUserType.LogonAssignment) // der aufgerufene User bstand aus AssiAssoc und LogonAssoc -> jetzt fehlt "durch das BothAssignment löschen" der Logon Assoc soll aber auf jeden Fall noch bestehen -> somit wurde gerade der Assi gelöscht.
                        {
                            Facade.Instance.SetUserOrganisationalUnit(delUser.User.ID, this.abteilung.ID, unitType, (int)UnitLevelType.None, 0, true);
                        }
                        changedUsers.Add(delUser.User.ID);
                    }
                    #endregion
                    IsChanged_Leaders = false;
                }
                #endregion

                #region....AssistançenÄnderung
                // Runs independently of the leader block and reads the same _assistantsToDelete
                // list.
                if (IsChanged_Assistants)
                {
                    foreach (var delUser in _assistantsToDelete)
                    {
                        var unitType = delUser.User.UserType;
                        if (delUser.User.OrgUnit.ID != this.abteilung.ID) unitType = UnitUserType.AssistantAssignment;// User nur als Assi zugewiesen. um später die Logon Assoc. sicherzustellen - dazu ist der folg. Eintrag nötig 

                        Facade.Instance.DeleteUserFromOrganisationalUnit(delUser.User.ID, this.abteilung.ID, 1, UnitUserType.AssistantAssignment);

                        if (unitType == UnitUserType.LogonAssignment) // der aufgerufene User bstand aus AssiAssoc und LogonAssoc -> jetzt fehlt "durch das BothAssignment löschen" der Logon Assoc soll aber auf jeden Fall noch bestehen -> somit wurde gerade der Assi gelöscht.
                        {
                            Facade.Instance.SetUserOrganisationalUnit(delUser.User.ID, this.abteilung.ID, unitType, (int)UnitLevelType.None, 0, true);
                        }
                        changedUsers.Add(delUser.User.ID);
                    }
                    // Only entries that are assigned to this unit and changed are written, at
                    // level 1 with priority 0. Users from other units are typed
                    // AssistantAssignment before the write.
                    foreach (var i in associationsAssistants)
                    {
                        if (i.ZugewiesenAbteilungId == this.abteilung.ID)
                        {
                            if (i.IsChanged)
                            {
                                if (i.User.OrgUnit.ID != this.abteilung.ID) i.User.UserType = UnitUserType.AssistantAssignment;// User nur als Asissstent zugewiesen !
                                Facade.Instance.SetUserOrganisationalUnit(i.User.ID, this.abteilung.ID, i.User.UserType, 1, 0, true);
                                changedUsers.Add(i.User.ID);
                                i.IsChanged = false;
                            }
                        }
                    }
                    IsChanged_Assistants = false;
                }
                #endregion

                #region...Aktualisierung Syncing
                // After Distinct, each user receives exactly one UserHasUnit SYNC_UPDATE, tagged
                // with the logged-in user's ID.
                changedUsers = changedUsers.Distinct().ToList();
                foreach (var uid in changedUsers)
                {
                    SyncManager.UpdateSyncObject(new SyncObject() { SyncTyp = SyncTypEnum.UserHasUnit, SubTyp = (int)SyncSubTyp.SYNC_UPDATE, UserId = uid }, Facade.Instance.GetLoggedUser().ID);
                }
                #endregion

                // The work days are written by a separate call after the unit record itself has
                // been saved.
                Facade.Instance.SetOrgUnitWorkDays(abt);

                // At this point the ID has just been set to result, which is not -1, so the cache
                // refresh runs for the saved unit.
                if (this.abteilung.ID != -1) Facade.Instance.RefreshCacheForMitarbeiterInAbteilung(this.abteilung.ID); // Wenn sich einstellung für die gesammte Abteilung ändert muss der Cache neu berechnet werden.

                // From here on, this.abteilung is the newly saved object, and its authorisation
                // list is rebuilt below.
                this.abteilung = abt;

                #region...Berechtigungen aktualisieren im Objekt AbteilungsTreeView
                this.abteilung.Authorisations.Clear();
                // Changed authorisations are written as granted or revoked and then reset.
                // Afterwards the in-memory list holds exactly the allowed entries, whether they
                // changed or not.
                foreach (var i in authList)
                {
                    if (i.IsChanged)
                    {
                        if (i.Allowed)
                        {
                            Facade.Instance.SetOrgUnitAuthorisation(this.abteilung.ID, i, 0, true);
                            this.abteilung.Authorisations.Add(i);
                        }
                        else
                        {
                            Facade.Instance.SetOrgUnitAuthorisation(this.abteilung.ID, i, 0, false);
                        }
                        i.IsChanged = false;
                    }
                    else
                    {
                        if (i.Allowed)
                        {
                            this.abteilung.Authorisations.Add(i);
                        }
                    }
                }
                #endregion

                #region...Mitteilungseinstellungen
                // Every notification of every rule is written on each save, changed or not.
                // Removed rules are written with SendMail set to false.
                foreach (var i in notificationRulesVM)
                {
                    foreach (var ni in i.notifications)
                    {
                        Facade.Instance.SetExtendedNotification(ni.User.ID, this.abteilung.ID, ni.Type, ni.Status, ni.SendMail);
                    }
                }
                foreach (var i in removedRulesList)
                {
                    Facade.Instance.SetExtendedNotification(i.User.ID, this.abteilung.ID, i.Type, i.Status, false);
                }
                #endregion

                #region destroy and reconstruct Organisationstree
                // Rebuilds this.abt with the unit's ID and name and reloads its employees. Lazy
                // unloading is true for a positive ID and false for ID 0. A negative ID skips the
                // rebuild and leaves this.abt as it was.
                if (this.abteilung.ID > 0)
                {
                    this.abt = new Abteilung(this.abteilung.ID, this.abteilung.Name);
                    bool parentUnloadLazy = true;
                    Facade.Instance.MitarbeiterNachladen(ref this.abt, parentUnloadLazy);
                }
                else if (this.abteilung.ID == 0)
                {
                    this.abt = new Abteilung(this.abteilung.ID, this.abteilung.Name);
                    bool parentUnloadLazy = false;
                    Facade.Instance.MitarbeiterNachladen(ref this.abt, parentUnloadLazy);
                }
                #endregion

                // Zeiteinstellungen wie ArbeitszeitMonat aus mainWindow aktualisieren            
                saveZE();

                // ZE müssen gesetzt worden sein vorher
                if (this.need_ZE_Berechnung || this.need_ZE_Pause_Berechnung)
                {
                    // Recalculates the monthly interim balances of every month that is not closed,
                    // for each employee in the freshly loaded this.abt.
                    foreach (Mitarbeiter m in this.abt.Mitarbeiter)
                    {
                        Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)m.ID);
                    }
                }

                if (this.need_HistorischeShadowTable_Berechnung)
                {
                    foreach (Mitarbeiter m in this.abt.Mitarbeiter)
                    {
                        // Each call opens a modal progress window, so employees are processed one
                        // after another.
                        this.WorkDaysShadowStart(m, null);
                    }
                }
            }

            // These flags are cleared even when the save failed, so the recalculations requested
            // before this save are not carried over.
            this.need_ZE_Berechnung = false;
            this.need_ZE_Pause_Berechnung = false;
            this.need_HistorischeShadowTable_Berechnung = false;

            // Only on success are the unit cache refreshed, the confirmation shown and dataChanged
            // cleared. On failure no message appears and dataChanged keeps its value.
            if (result != -1)
            {
                Facade.Instance.CacheUpdate_Unit(result);

                System.Windows.MessageBox.Show(SuiteI18N.Res("DialogEinstellungenMsgGespeichert"), SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);

                this.dataChanged = false;
            }
        }

        /// <summary>
        /// Auslösen der globalen Schichthistorie Neuberechnung.
        /// </summary>
        private void WorkDaysShadowStart(Mitarbeiter mitarb, DateTime? start)
        {
            // The outer map carries the work type plus a nested parameter map, which WndProgress
            // receives whole.
            var par = new StringHashMap();
            par.Add(ProgressUnit.Worktype, ProgressWorktype.Mitarbeiter_ShadowTableUpdate);

            var parameter = new StringHashMap();
            parameter.Add(ProgressUnit.Facade, Facade.Instance);
            parameter.Add(ProgressUnit.MsgErfolgreich, SuiteI18N.Res("ProgressHistorischeArbeitszeitAktualisiert"));
            parameter.Add(ProgressUnit.TitleErfolgreich, SuiteI18N.Res("TxtHint"));
            parameter.Add("DialogTimeLineSpinningProgressFillHistorische", SuiteI18N.Res("DialogTimeLineSpinningProgressFillHistorische"));
            parameter.Add("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet", SuiteI18N.Res("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet"));
            parameter.Add("ma", mitarb);
            // The start date key is added only when a date is given; the call in SaveAbteilung
            // passes null.
            if (start.HasValue) parameter.Add("StartDateForCalculation", start.Value);
            par.Add(ProgressUnit.Parameter, parameter);
            // ShowDialog blocks until the progress window closes, and the window is owned by the
            // main window.
            new WndProgress(par) { Owner = this.mainWindow }.ShowDialog();
        }

        /// <summary>
        /// Loads all data into the controls under a wait cursor. Any exception is only logged, so
        /// the window can stay open with partly filled controls.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    mainWindow = Application.Current.MainWindow as MainWindow;
                    mainWindow.unitID = this.unitId;
                    // Applies the user's UI language to both the UI culture and the formatting
                    // culture of the current thread.
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(Evrolor.Common.Core.Zeiterfassung.UserSettings.UILanguage);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                    associationsLeaders = Facade.Instance.GetLeadersUserForOrgUnit(this.abteilung.ID, true);
                    // Fix, falls da User als Leader zugeweisen sind mit doppelten Priorites
                    int i = 1;
                    // Renumbers leader priorities 1..n in list order and marks as changed every
                    // entry whose stored priority differs, so the next save writes it. For
                    // example, stored priorities 1, 1, 3 become 1, 2, 3, and only the second entry
                    // is marked.
                    foreach (var item in associationsLeaders)
                    {
                        if (item.Priority != i) item.IsChanged = true;
                        item.Priority = i;
                        i++;
                    }

                    associationsAssistants = Facade.Instance.GetAssistantsUserForOrgUnit(this.abteilung.ID, true);
                    notificationRulesVM = Facade.Instance.GetExtendedNotificationList(this.unitId);
                    this.lstvLeaderList.ItemsSource = associationsLeaders;
                    this.lstvAssistantList.ItemsSource = associationsAssistants;
                    this.lstvNotificationReceivers.ItemsSource = notificationRulesVM;

                    // The calendar controls, resources and tab data are set before the Exchange
                    // folders or MAPI folder are loaded.
                    setCalendarControls();
                    SetUIResources();
                    SetUIDataTab1();
                    SetUIDataTab3();

                    // The same global parameter used when saving decides between filling the
                    // Exchange public-folder list and loading the MAPI folder.
                    if (Facade.Instance.GetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.PublicFoldersForCalendar), true) == "1")
                    {
                        FillExchangeFolders(0);
                    }
                    else
                    {
                        LoadMapiFolder();
                    }

                    this.Title = GetWindowTitle(this.abteilung.Name);
                    
                    Aktualisieren(true);

                    // Copies both switches from the loaded settings and raises PropertyChanged, so
                    // bindings to these properties refresh.
                    this.switchAlgemeinEinstellungen = this.abtEinstellungen.SwitchAlgemeinEinstellungen;
                    this.switchUberstundenEinstellungen = this.abtEinstellungen.SwitchUberstundenEinstellungen;
                    NotifyPropertyChanged("SwitchAlgemeinEinstellungen");
                    NotifyPropertyChanged("SwitchUberstundenEinstellungen");

                    this.VererbbareEinstellungenAktivieren();

                    //Fehler 894: Größe auf kleinere Bildschirmauflösungen angepasst
                    WpfScreen.SettingToSmallScreen(this);

                    // Adds a handler on the main window each time this window loads.
                    this.mainWindow.PublicFoldersStatusChanged += new RoutedEventHandler(mainWindow_PublicFoldersStatusChanged);
                }

                // Cleared after every control has been filled, so the window opens as unchanged.
                this.dataChanged = false;
                this.IsChanged_Leaders = false;
                this.IsChanged_Assistants = false;
                this.need_ZE_Berechnung = false;
                this.need_HistorischeShadowTable_Berechnung = false;

                // The resource text gets Environment.NewLine as its {0} argument.
                AutoPausenHelpText.ToolTip = string.Format(SuiteI18N.Res("DialogEinstellungenAutoPausenHelpText"), Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Reloads the Exchange folder list when the main window reports a status change, and only
        /// in public-folder mode. The sender itself is cast to int as the status; a sender of any
        /// other type throws, and the exception is only logged.
        /// </summary>
        public void mainWindow_PublicFoldersStatusChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Facade.Instance.GetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.PublicFoldersForCalendar), true) == "1")
                {
                    var status = ((int)sender);
                    FillExchangeFolders(status);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion...Eventhandling

        /// <summary>
        /// Arranges the grid's children left to right in rows colorCOLUMS wide, sized from the
        /// number of background colors. With 10 colors and colorCOLUMS of 4, you get 3 rows and 4
        /// columns, and child 9 goes to column 1, row 2. Definitions are added only when none
        /// exist, so a repeated Loaded event does not multiply them.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Grid g = sender as Grid;
                if (g != null)
                {
                    if (g.RowDefinitions.Count == 0)
                    {
                        // The <= adds one row more than the integer quotient, which covers a
                        // partial last row; when the count divides evenly, the last row stays
                        // empty.
                        for (int j = 0; j <= comboColorHintergrundfarbe.Items.Count / colorCOLUMS; j++)
                            g.RowDefinitions.Add(new RowDefinition());
                    }

                    if (g.ColumnDefinitions.Count == 0)
                    {
                        for (int j = 0; j < Math.Min(comboColorHintergrundfarbe.Items.Count, colorCOLUMS); j++)
                            g.ColumnDefinitions.Add(new ColumnDefinition());
                    }

                    for (int j = 0; j < g.Children.Count; j++)
                    {

                        Grid.SetColumn(g.Children[j], j % colorCOLUMS);
                        Grid.SetRow(g.Children[j], j / colorCOLUMS);

                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void comboColorHintergrundfarbe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The alpha channel is carried over, so the preview matches the stored color
                // exactly. An entry that cannot be parsed throws and is only logged, leaving the
                // preview unchanged.
                System.Drawing.Color drawingColor = System.Drawing.ColorTranslator.FromHtml((string)comboColorHintergrundfarbe.SelectedItem);
                System.Windows.Media.Color convertedColor;
                convertedColor = System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
                // The background uses the department brush factory, so the preview matches how the
                // unit is drawn elsewhere.
                txtboxVorschau.Background = VisuelleObjekteErstellen.AbteilungBrushErstellen(convertedColor);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void comboColorTextfarbe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same conversion as for the background, but the text color is applied as a plain
                // SolidColorBrush.
                System.Drawing.Color drawingColor = System.Drawing.ColorTranslator.FromHtml((string)comboColorTextfarbe.SelectedItem);
                System.Windows.Media.Color convertedColor;
                convertedColor = System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
                txtboxVorschau.Foreground = new SolidColorBrush(convertedColor);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
