/*
 * Fills the EWS tab of the sync service settings dialog from stored settings, and drives tab
 * switching, the polling timers, Windows service status and small SMTP and password toggles. Tab
 * changes go through SettingsRefresh_EinTab, which stops both polling timers, loads only the
 * selected tab and restarts the timer that belongs to the status or ZE tab. Each timer tick stops
 * its timer, refreshes its data through Facade.Instance and then starts the timer again. Several
 * methods read and overwrite shared fields such as syncSettings, listSyncServices, listSyncTasks
 * and the settingsRuns flag, so syncSettings holds whichever settings type was fetched last.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using QuavaTor.Common;
using QuavaTor.Services;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evrolor.Suite.Core;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Microsoft.Exchange.WebServices.Data;
using EvroLor.Utils.Data.BL;
using Evrolor.Suite.Core.Services;
using QuavaTor.Common;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// EWS Tab
        /// </summary>
        private void TabEWSLoad()
        {
            // The whole EWS settings list is fetched once and then read key by key below; each
            // ToXxx call reads the stored value of one SyncSettingsEnum key, and an optional
            // second argument is passed as the default.
            syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EWS);

            // migration Email Template
            // couse 404 Add exchange EmailTemplate to sync setings
            EmailtemplateMigation();


            IsEWS1Enabled = syncSettings.ToBool(SyncSettingsEnum.Exchange1IsEnabled);
            Is365EWS1Checked = syncSettings.ToBool(SyncSettingsEnum.Exchange1365IsEnabled);
            txtServerEWS1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1Server);
            // The combo holds every ExchangeVersion value in enum order, and the stored integer is
            // used as a position in that list rather than as the enum value, so a stored 0 selects
            // the first declared version.
            cboServerVersionEWS1.ItemsSource = System.Enum.GetValues(typeof(ExchangeVersion)).OfType<ExchangeVersion>().ToList();
            cboServerVersionEWS1.SelectedIndex = (syncSettings.ToInt(SyncSettingsEnum.Exchange1ServerVersion));
            txtUserNameEWS1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1UserName);
            // Passwords are kept encrypted in the settings and are decrypted only into the
            // PasswordBox.
            pwPasswordEWS1.Password = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.Exchange1Password));
            txtDomainEWS1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1Domain);
            txtPrymaryDCEWS1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1PrymaryDC);

            txt365ClientIdNo1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1365ClientID);
            txt365TenantIdNo1.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange1365TenantID);
            // The client secret is decrypted only to build a masked display text; the text box
            // never receives the full secret.
            var txt365SecretNo1Decrypt = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.Exchange1365Secret));
            string txt365SecretNoFake1 = "";
            // Masking keeps the first three characters and adds one asterisk for each remaining
            // character, so a decrypted "abcdefgh" of length 8 becomes "abc*****". A secret of
            // three characters or fewer, including an empty one, leaves the box empty.
            if (txt365SecretNo1Decrypt.Length > 3)
            {
                txt365SecretNoFake1 = txt365SecretNo1Decrypt.Substring(0, 3);
                for (int i = 1; i <= (txt365SecretNo1Decrypt.Length - 3); i++)
                {
                    txt365SecretNoFake1 += "*";
                }
            }
            txt365SecretNo1.Text = txt365SecretNoFake1;

            // Called after the properties are set, so the enabled state and the on-premises versus
            // 365 field visibility follow the values just loaded and not the previous ones.
            IsEWS1Enable_IsChanged();
            Is365EWS1Checked_IsChanged();

            // Same sequence as for server 1, using the Exchange2 keys and the second set of
            // controls.
            IsEWS2Enabled = syncSettings.ToBool(SyncSettingsEnum.Exchange2IsEnabled);
            Is365EWS2Checked = syncSettings.ToBool(SyncSettingsEnum.Exchange2365IsEnabled);
            txtServerEWS2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2Server);
            cboServerVersionEWS2.ItemsSource = System.Enum.GetValues(typeof(ExchangeVersion)).OfType<ExchangeVersion>().ToList();
            cboServerVersionEWS2.SelectedIndex = (syncSettings.ToInt(SyncSettingsEnum.Exchange2ServerVersion));
            txtUserNameEWS2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2UserName);
            pwPasswordEWS2.Password = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.Exchange2Password));
            txtDomainEWS2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2Domain);
            txtPrymaryDCEWS2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2PrymaryDC);

            txt365ClientIdNo2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2365ClientID);
            txt365TenantIdNo2.Text = syncSettings.ToMyString(SyncSettingsEnum.Exchange2365TenantID);
            // Same masking as for server 1: the first three characters plus one asterisk for each
            // further character, and an empty box when the secret has three characters or fewer.
            var txt365SecretNo2Decrypt = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.Exchange2365Secret));
            string txt365SecretNoFake2 = "";
            if (txt365SecretNo2Decrypt.Length > 3)
            {
                txt365SecretNoFake2 = txt365SecretNo2Decrypt.Substring(0, 3);
                for (int i = 1; i <= (txt365SecretNo2Decrypt.Length - 3); i++)
                {
                    txt365SecretNoFake2 += "*";
                }
            }
            txt365SecretNo2.Text = txt365SecretNoFake2;

            IsEWS2Enable_IsChanged();
            Is365EWS2Checked_IsChanged();

            IsOOFEnabled = syncSettings.ToBool(SyncSettingsEnum.OOFIsEnabled);

            // Fetched again because the list read at the top of this method predates the records
            // saved by EmailtemplateMigation, and the template selection must see the saved
            // template ids.
            syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EWS);

            SetTemplatesForSelect(syncSettings); // 404 Add exchange EmailTemplate to sync setings

            // The combo is filled from the ExternalMsgOptions enum, and the stored value is used
            // as an index with 0 as the default.
            cboExternalOptions.ItemsSource = VariousServices.GetEnumKeyValueList<ExternalMsgOptions>();
            cboExternalOptions.SelectedIndex = syncSettings.ToInt(SyncSettingsEnum.ExternalOption, 0);
            IsOOFEnable_IsChanged();

            chkReminder.IsChecked = syncSettings.ToBool(SyncSettingsEnum.Reminder);
            numReminderMinutes.Value = syncSettings.ToDouble(SyncSettingsEnum.ReminderMinutes, 0);
            // The minutes field is editable only while the reminder box is checked, matching the
            // loaded state; a null IsChecked counts as unchecked.
            if (chkReminder.IsChecked == true)
            {
                numReminderMinutes.IsEnabled = true;
            }
            else
            {
                numReminderMinutes.IsEnabled = false;
            }
            chkAllDayEvent.IsChecked = syncSettings.ToBool(SyncSettingsEnum.AllDayEvent);
            // Defaults 8 and 17 apply when no value is stored. The from and to pickers are
            // disabled while the all-day option is checked, which is the inverse of the reminder
            // logic above.
            dtpAllDayFrom.Value = syncSettings.ToDouble(SyncSettingsEnum.AllDayFrom, 8);
            dtpAllDayTo.Value = syncSettings.ToDouble(SyncSettingsEnum.AllDayTo, 17);
            if (chkAllDayEvent.IsChecked == true)
            {
                dtpAllDayFrom.IsEnabled = false;
                dtpAllDayTo.IsEnabled = false;
            }
            else
            {
                dtpAllDayFrom.IsEnabled = true;
                dtpAllDayTo.IsEnabled = true;
            }

            // Morning and afternoon ranges default to 8 to 12 and 13 to 17 when nothing is stored.
            dtpMorningFrom.Value = syncSettings.ToDouble(SyncSettingsEnum.MorningFrom, 8);
            dtpMorningTo.Value = syncSettings.ToDouble(SyncSettingsEnum.MorningTo, 12);
            dtpAfternoonFrom.Value = syncSettings.ToDouble(SyncSettingsEnum.AfternoonFrom, 13);
            dtpAfternoonTo.Value = syncSettings.ToDouble(SyncSettingsEnum.AfternoonTo, 17);

            chcSyncPersFolder.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SyncPersfolder, false);
            chkSyncPublicFolders.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SyncPublicFolders, false);
            chkSyncTeamLeader.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SyncTeamLeader, false);
            chkSynchronizeDeputyPersonal.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SynchronizeDeputyPersonal, false);
            chkSynchronizeDeputyPersonalRequestToo.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SynchronizeDeputyPersonalRequestToo, false);
            chkSynchronizePlaned.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SynchronizePlaned);
            chkAllEntriesHide.IsChecked = syncSettings.ToBool(SyncSettingsEnum.AllEntriesHide);
            chkPrivateEntriesHide.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PrivateEntriesHide);
            chkPublicFoldersRequestToo.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PublicFoldersRequestToo);
            chkSicknessHide.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SicknessHide);
            chkSynchronizeDeputy.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SynchronizeDeputy, false);
            chkSynchronizeDeputyRequestToo.IsChecked = syncSettings.ToBool(SyncSettingsEnum.SynchronizeDeputyRequestToo, false);
            chkImpersonation.IsChecked = syncSettings.ToBool(SyncSettingsEnum.Impersonation, false);
            // The stored identifier is cast to TeamLeaderOptions with firstTeamLeader as the
            // default. A value outside the three cases checks none of the boxes, and this switch
            // never unchecks a box.
            switch ((TeamLeaderOptions)syncSettings.ToInt(SyncSettingsEnum.TeamLeaderIdentifier, (int)TeamLeaderOptions.firstTeamLeader))
            {
                case TeamLeaderOptions.firstTeamLeader:
                    chkFirstAL.IsChecked = true;
                    break;
                case TeamLeaderOptions.sameUnit:
                    chkALOwnOrgUnit.IsChecked = true;
                    break;
                case TeamLeaderOptions.AllAL:
                    chkAllAL.IsChecked = true;
                    break;
            }
            // The blocks below enable each dependent checkbox only when its parent option is
            // checked. Only the enabled state is set; the checked state stays as loaded.
            if (chkSynchronizeDeputy.IsChecked == true)
            {// IsDeputyChecked
                chkSynchronizeDeputyRequestToo.IsEnabled = true;
            }
            else
            {
                chkSynchronizeDeputyRequestToo.IsEnabled = false;
            }

            if (chcSyncPersFolder.IsChecked == true)
            {//  IsPersChecked
                chkSynchronizeDeputyPersonal.IsEnabled = true;
            }
            else
            {
                chkSynchronizeDeputyPersonal.IsEnabled = false;
            }

            // This depends on the checked state of chkSynchronizeDeputyPersonal, not on its
            // enabled state, so the request option can be enabled even when its parent box was
            // just disabled.
            if (chkSynchronizeDeputyPersonal.IsChecked == true)
            {//  IsDeputyPersChecked
                chkSynchronizeDeputyPersonalRequestToo.IsEnabled = true;
            }
            else
            {
                chkSynchronizeDeputyPersonalRequestToo.IsEnabled = false;
            }

            // All four public folder sub-options follow the public folder box together.
            if (chkSyncPublicFolders.IsChecked == true)
            {
                chkAllEntriesHide.IsEnabled = true;
                chkSicknessHide.IsEnabled = true;
                chkSynchronizeDeputy.IsEnabled = true;
                chkPublicFoldersRequestToo.IsEnabled = true;
            }
            else
            {
                chkAllEntriesHide.IsEnabled = false;
                chkSicknessHide.IsEnabled = false;
                chkSynchronizeDeputy.IsEnabled = false;
                chkPublicFoldersRequestToo.IsEnabled = false;
            }

            // The three team leader choices are enabled only together with team leader sync.
            if (chkSyncTeamLeader.IsChecked == true)
            {
                chkFirstAL.IsEnabled = true;
                chkALOwnOrgUnit.IsEnabled = true;
                chkAllAL.IsEnabled = true;
            }
            else
            {
                chkFirstAL.IsEnabled = false;
                chkALOwnOrgUnit.IsEnabled = false;
                chkAllAL.IsEnabled = false;
            }
        }
        /// <summary>
        /// Problem mit Speicher verbrauch blieb im WPF offen. dafür lösung gemacht.
        /// </summary>
        public static void FlushMemory()
        {
            // Setting MinWorkingSet asks Windows to apply the given minimum working set, in bytes,
            // to the current process. The setter can throw, and any exception is ignored so the
            // caller continues.
            Process prs = Process.GetCurrentProcess();
            try
            {
                prs.MinWorkingSet = new IntPtr(300000);
            }
            catch
            {
                // wenn fehler kommt es langsamer sein aber OK
            }
        }

        /// <summary>
        /// Rufen wenn logout ist. von User management
        /// </summary>
        public void LogoutRefresh()
        {
            // Stops status polling and empties both bound lists, and resets isLoadedTabStatus so
            // the status tab is no longer flagged as loaded.
            syncServicesRefreshTimer.Stop();
            listSyncServices.Clear();
            listSyncTasks.Clear();
            isLoadedTabStatus = false;
        }

        /// <summary>
        ///  Rufen wenn Live plugin geändert ist. von UserManagement
        /// </summary>
        public void LizensIsUpdated()
        {
            isLoadedTabZE = false; // Erneut lädt und guckt Lizens an
        }
        /// <summary>
        /// Wenn Der Timer für aktuellisierung starten soll
        /// </summary>
        private void syncServicesRefreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first so the next interval counts from the end of the
                // refresh. It is started again only after the service list, the task list and the
                // task descriptions are refreshed. If any step throws, the error is reported
                // through SyncService.Instance and logged, and the timer stays stopped.
                syncServicesRefreshTimer.Stop();

                SyncServicesRefreshLis();

                // tasks
                Facade.Instance.SyncServicesRefreshTasks(ref listSyncTasks);
                SyncJobs_UpdateDetail(); // die details für Arbeit schritte werden hier gefüllt

                syncServicesRefreshTimer.Start();
            }
            catch (Exception ex)
            {
                SyncService.Instance.ServuceError("SettingsRefresh:" + ex.Message);
                AppLogManager.Error(ex);
            }

        }

        /// <summary>
        /// Wird in Zeit timer ständlich aktuallisiert
        /// </summary>
        private void SyncServicesRefreshLis()
        {
            // The collection is passed by reference, so the Facade call can update or replace the
            // list the UI uses. Statuses are then queried only for administrators, and only for
            // entries whose IHaveRight is set.
            Facade.Instance.SyncServicesRefreshList(ref listSyncServices);
            if (mainWindow.CanAdministrate)
            {
                foreach (SyncService s in listSyncServices)
                {
                    try
                    {
                        if (s.IHaveRight)
                        {
                            // Each service is looked up by name on its host machine. Paused is
                            // shown as stopped, and every other state besides running and stopped
                            // is shown as unknown.
                            using (ServiceController service = new ServiceController(s.serviceName, s.HostName))
                            {
                                switch (service.Status)
                                {
                                    case ServiceControllerStatus.Running:
                                        s.Status = SyncSerciceStatus.running;
                                        break;
                                    case ServiceControllerStatus.Stopped:
                                        s.Status = SyncSerciceStatus.stopped;
                                        break;
                                    case ServiceControllerStatus.Paused:
                                        s.Status = SyncSerciceStatus.stopped;
                                        break;
                                    default:
                                        s.Status = SyncSerciceStatus.unknow;
                                        break;
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while querying a service clears IHaveRight, so this entry is
                        // skipped by the status query for as long as the flag stays false.
                        s.IHaveRight = false;
                    }
                }
            }
        }

        /// <summary>
        /// Wird am anfang abgerufen um ersten Mal zu bestimmen
        /// </summary>
        private void RefreshStatus(ref ObservableCollection<SyncService> listSyncServices)
        {
            // Unlike SyncServicesRefreshLis, this has no rights check and no exception handling,
            // so a service that cannot be queried throws out of the method, and Paused falls into
            // the unknown case. The parameter shadows the field of the same name, so only the
            // collection passed in is updated.
            foreach (SyncService s in listSyncServices)
            {
                using (ServiceController service = new ServiceController(s.serviceName, s.HostName))
                {
                    switch (service.Status)
                    {
                        case ServiceControllerStatus.Running:
                            s.Status = SyncSerciceStatus.running;
                            break;
                        case ServiceControllerStatus.Stopped:
                            s.Status = SyncSerciceStatus.stopped;
                            break;
                        default:
                            s.Status = SyncSerciceStatus.unknow;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Wenn der FingerReaderSyncService ein anderer PC ist oder gar nicht Vorhanden ist nicht abfragen
        /// </summary>
        private void syncZETabRefreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // skiiprefersh suppresses exactly one reload. It is cleared on every tick whether
                // or not the load was skipped, so a set flag delays FingerReadersLoad by one
                // interval. If anything throws, the timer is not restarted.
                syncZETabRefreshTimer.Stop();

                if (!skiiprefersh)
                {
                    FingerReadersLoad();
                }
                skiiprefersh = false;
                syncZETabRefreshTimer.Start();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// in Aux Status detail soll text geändert werden
        /// </summary>
        private void SyncJobs_UpdateDetail()
        {
            // Only Description is overwritten with localized text, plus Details for log tasks.
            // Tasks of other types, and SMTP or EWS tasks whose setting name matches none of the
            // branches, keep their current text.
            foreach (SyncTask task in listSyncTasks)
            {
                switch (task.SyncSettingTyp)
                {
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.SMTP:
                        // smtp1ActiveSetting is compared after a cast to SyncSettingsEnum; server
                        // 2 is recognised by the ServerActive key instead.
                        if (task.SyncSettingName == (SyncSettingsEnum)smtp1ActiveSetting)
                        {
                            task.Description = "SMTP (" + SuiteI18N.Res("SyncServiceTabSMTPServerNo1") + ")";
                        }
                        else if (task.SyncSettingName == SyncSettingsEnum.ServerActive)
                        {
                            task.Description = "SMTP (" + SuiteI18N.Res("SyncServiceTabSMTPServerNo2") + ")";
                        }
                        else if (task.SyncSettingName == SyncSettingsEnum.SyncEmailsEnabled)
                        {
                            task.Description = SuiteI18N.Res("SyncServiceTabSMTPLblSyncEmailsIsEnabled");
                        }
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.Reminder:
                        task.Description = SuiteI18N.Res("SyncServiceTabSMTPReminder");
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.LogSetting:
                        task.Description = SuiteI18N.Res("SyncServiceTabLogTitle");
                        task.Details = "";
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.UserManagementReport:
                        task.Description = SuiteI18N.Res("SyncServiceTabUMTabReporUMBerichtLbl");
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.ZeiterfasstungReport:
                        task.Description = SuiteI18N.Res("SyncServiceTabUMTabReporZEBerichtLbl");
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.EWS:
                        if (task.SyncSettingName == SyncSettingsEnum.Exchange1IsEnabled)
                        {
                            task.Description = SuiteI18N.Res("SyncServiceTabEWSTabServer1Title");
                        }
                        else if (task.SyncSettingName == SyncSettingsEnum.Exchange2IsEnabled)
                        {
                            task.Description = SuiteI18N.Res("SyncServiceTabEWSTabServer2Title");
                        }
                        else if (task.SyncSettingName == SyncSettingsEnum.OOFIsEnabled)
                        {
                            task.Description = SuiteI18N.Res("SyncServiceTabEWSTabOutOfOfficeTitle");
                        }
                        break;
                    case EvroLor.Utils.SyncService.SyncSettingsTyp.EMail:
                            task.Description = SuiteI18N.Res("SyncServiceTabEmailTitle");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Migrieren email template zu eigene neue datensatz
        /// </summary>
        private void EmailtemplateMigation()
        {
            // The global parameter is a one-time marker, and once it reads "1" the migration is
            // skipped. It is written only after every save has returned, so an exception midway
            // leaves it unset and the whole migration runs again on the next EWS load.
            if (Facade.Instance.GetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.SyncServiceTemplateMigration.Description(), true) == "1")
            {
                return;
            }
            // Internal template überprüfen
            EvroLor.Utils.SyncService.SyncSettingsList emailSyncSettings = Facade.Instance.GetSyncServiceSettings(EvroLor.Utils.SyncService.SyncSettingsTyp.EWS);
            // Both values are read from the EWS settings, with a default text passed as the second
            // argument.
            string templateInternal = emailSyncSettings.ToMyString(SyncSettingsEnum.InternalMessageTemplate, "Internal template"); 
            string templateExternal = emailSyncSettings.ToMyString(SyncSettingsEnum.ExternalMessageTemplate, "External template");

            // Internal template
            if (!string.IsNullOrWhiteSpace(templateInternal))
            {
                // The internal template becomes EMail record 1, with a fixed subject and the old
                // template as body. The EWS key InternalMessageTemplateId is then set to "1" so
                // the EWS settings point at that record.
                SyncSetting syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EMail, 1,
                SyncSettingsEnum.EmailSubjectTemplate.ToString(), $"Internal template 1");
                Facade.Instance.SaveSyncServiceSetting(syncSetting);

                syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EMail, 1,
                SyncSettingsEnum.EmailBodyTemplate.ToString(), templateInternal);
                Facade.Instance.SaveSyncServiceSetting(syncSetting);

                syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EWS, 0,
                SyncSettingsEnum.InternalMessageTemplateId.ToString(), $"1");
                Facade.Instance.SaveSyncServiceSetting(syncSetting);
            }

            //External template
            if (!string.IsNullOrWhiteSpace(templateExternal))
            {
                // The external template is stored the same way as EMail record 2 and is referenced
                // through ExternalMessageTemplateId "2". The ids 1 and 2 are fixed in code.
                SyncSetting syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EMail, 2,
                SyncSettingsEnum.EmailSubjectTemplate.ToString(), $"External template 1");
                Facade.Instance.SaveSyncServiceSetting(syncSetting);

                syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EMail, 2,
                SyncSettingsEnum.EmailBodyTemplate.ToString(), templateExternal);
                Facade.Instance.SaveSyncServiceSetting(syncSetting);

                syncSetting = new SyncSetting(EvroLor.Utils.SyncService.SyncSettingsTyp.EWS, 0,
                SyncSettingsEnum.ExternalMessageTemplateId.ToString(), $"2");
                Facade.Instance.SaveSyncServiceSetting(syncSetting);
            }

            // ende
            Facade.Instance.SetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.SyncServiceTemplateMigration.Description(), "1");
        }

        /// <summary>
        /// Wenn nur eiene oder alle Tab-Reiter geändert werden sollen
        /// </summary>
        private void SettingsRefresh_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Ignored in the designer and before initialization, because the refresh works on
                // named tab items, timers and the main window. Exceptions are logged here and not
                // passed on.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                if (!IsInitialized)
                {
                    return;
                }
                SettingsRefresh_EinTab();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// isForceReload lets a caller load the selected tab even while the main window's sync
        /// services tab is collapsed.
        /// </summary>
        private void SettingsRefresh_EinTab(bool isForceReload = false)
        {
            try
            {
                // settingsRuns blocks nested or repeated calls while a refresh is running. It is
                // reset on every exit path, including the collapsed-tab return and the rethrow
                // below.
                if (settingsRuns)
                {
                    return;
                }
                    settingsRuns = true;
                // Both timers are stopped before any tab loads, so afterwards only the timer of
                // the tab loaded below runs, and switching to another tab leaves polling off.
                if (syncServicesRefreshTimer.IsEnabled)
                {
                    syncServicesRefreshTimer.Stop();
                }
                if (syncZETabRefreshTimer.IsEnabled)
                {
                    syncZETabRefreshTimer.Stop();
                }
                if (!TabSyncTabZE.IsSelected)
                {
                    // The finger reader service check runs for every tab except ZE, and it runs
                    // before the visibility check, so it happens even when no tab is loaded.
                    CheckFingerReaderSyncService();
                }

                if (mainWindow.TabQuavaTorSyncDienste.Visibility == Visibility.Collapsed && !isForceReload)
                {
                    settingsRuns = false;
                    return;
                }

                using (new WaitCursor())
                {
                    // Only the selected tab's load runs. The status tab also refreshes
                    // maintenance, services and tasks at once, so the lists are current before the
                    // periodic timer takes over.
                    if (TabSyncTabStatus.IsSelected)
                    {
                        TabStatusLoad();
                        MaintanceRefresh();
                        SyncServicesRefreshLis();

                        // tasks
                        Facade.Instance.SyncServicesRefreshTasks(ref listSyncTasks);
                        SyncJobs_UpdateDetail(); // die details für Arbeit schritte werden hier gefüllt

                        syncServicesRefreshTimer.Start();
                    }
                    else if (TabSyncTabSMTP.IsSelected)
                    {
                        TabSMTPLoad();
                    }
                    else if (TabSyncTabEWS.IsSelected)
                    {
                        TabEWSLoad();
                    }
                    else if (TabSyncTabUM.IsSelected)
                    {
                        TabUMLoad();
                    }
                    else if (TabSyncTabZE.IsSelected)
                    {
                        // The ZE tab loads first and then starts its own polling timer.
                        TabZELoad();
                        syncZETabRefreshTimer.Start();
                    }
                    else if (TabEmailTemplate.IsSelected)
                    {
                        TabEmailTemplateLoad();
                    }

                    if (TabEmailTemplate.IsSelected && !TabEmailTemplate.IsSelected)
                    {
                        bool msgerror = false;
                        foreach (EmailTemplate item in listEmailTemplate)
                        {
                            if (item.IsChanged)
                            {
                                msgerror = true;
                                break;

                            }
                        }
                        if (msgerror)
                        {
                            MessageBox.Show(SuiteI18N.Res("SyncServiceTabEmailMsgTemplateNotSaved"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }


                }


            }
            catch (Exception)
            {
                // The flag is cleared before rethrowing so that one failed load does not block
                // every later refresh; the caller handles the exception.
                settingsRuns = false;
                throw;
            }
            settingsRuns = false;
        }


        /// <summary>
        /// Um Tab Einstelllungen neue Ladung
        /// </summary>
        private void TabSync_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same guards as SettingsRefresh_SelectionChanged but without a catch, so an exception
            // from the refresh propagates out of this handler.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (!IsInitialized)
            {
                return;
            }

            SettingsRefresh_EinTab();
        }

        private void checkSmtpSsl_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked checkbox is saved first, and the SMTP settings are then reread so
                // the shown port comes from storage: SmtpPort_1 with default "587" when SSL is
                // checked, otherwise SmtpNoSslPort_1 with default "25". This replaces syncSettings
                // with the SMTP list.
                SaveSyncServiceSetting(sender, EvroLor.Utils.SyncService.SyncSettingsTyp.SMTP);
                syncSettings = Facade.Instance.GetSyncServiceSettings(EvroLor.Utils.SyncService.SyncSettingsTyp.SMTP);
                if (checkSmtpSsl_1.IsChecked == true)
                {
                    txtSmtpPort_1.Text = syncSettings.ToMyString(SyncSettingsEnum.SmtpPort_1, "587");
                }
                else
                {
                    txtSmtpPort_1.Text = syncSettings.ToMyString(SyncSettingsEnum.SmtpNoSslPort_1, "25");
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void checkSmtpSsl_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as for server 1, using the _2 controls and keys.
                SaveSyncServiceSetting(sender, EvroLor.Utils.SyncService.SyncSettingsTyp.SMTP);
                syncSettings = Facade.Instance.GetSyncServiceSettings(EvroLor.Utils.SyncService.SyncSettingsTyp.SMTP);
                if (checkSmtpSsl_2.IsChecked == true)
                {
                    txtSmtpPort_2.Text = syncSettings.ToMyString(SyncSettingsEnum.SmtpPort_2, "587");
                }
                else
                {
                    txtSmtpPort_2.Text = syncSettings.ToMyString(SyncSettingsEnum.SmtpNoSslPort_2, "25");
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// PW für Server 1 verbergen
        /// </summary>
        private void btnShowPW_1_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Releasing the button swaps the PasswordBox back in, so the plain text is visible
                // only while the button is held down.
                txtPassword_1.Visibility = Visibility.Hidden;
                pwdPassword_1.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// PW für Server 2 verbergen
        /// </summary>
        private void btnShowPW_2_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Same swap back for server 2.
                txtPassword_2.Visibility = Visibility.Hidden;
                pwdPassword_2.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// PW für Server 1 anzeigen
        /// </summary>
        private void btnShowPW_1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // While the button is pressed, the current password is copied into a plain TextBox
                // that takes the PasswordBox's place; PreviewMouseUp reverses the swap.
                txtPassword_1.Text = pwdPassword_1.Password;
                txtPassword_1.Visibility = Visibility.Visible;
                pwdPassword_1.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// PW für Server 2 anzeigen
        /// </summary>
        private void btnShowPW_2_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Same as for server 1, using the _2 controls.
                txtPassword_2.Text = pwdPassword_2.Password;
                txtPassword_2.Visibility = Visibility.Visible;
                pwdPassword_2.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void checkAuthentication_1_IsChanged()
        {
            // The login fields for server 1 are editable only when authentication is checked; a
            // null IsChecked counts as unchecked.
            if (checkAuthentication_1.IsChecked == true)
            {
                borderLogin_1.IsEnabled = true;
            }
            else
            {
                borderLogin_1.IsEnabled = false;
            }
        }

        private void checkAuthentication_2_IsChanged()
        {
            // Same rule for the server 2 login fields.
            if (checkAuthentication_2.IsChecked == true)
            {
                borderLogin_2.IsEnabled = true;
            }
            else
            {
                borderLogin_2.IsEnabled = false;
            }
        }

        private void Is365EWS1Checked_IsChanged()
        {
            // When 365 is checked, the on-premises credential box, server address and version
            // controls are collapsed and the 365 box is shown; when it is unchecked, both are
            // reversed.
            if (Is365EWS1Checked)
            {
                boxAuthDataEWS1.Visibility = Visibility.Collapsed;
                boxAuthDataEWS1_365.Visibility = Visibility.Visible;
                lblServerEWS1.Visibility = Visibility.Collapsed;
                txtServerEWS1.Visibility = Visibility.Collapsed;
                lblServerVersionEWS1.Visibility = Visibility.Collapsed;
                cboServerVersionEWS1.Visibility = Visibility.Collapsed;
            }
            else
            {
                boxAuthDataEWS1.Visibility = Visibility.Visible;
                boxAuthDataEWS1_365.Visibility = Visibility.Collapsed;
                lblServerEWS1.Visibility = Visibility.Visible;
                txtServerEWS1.Visibility = Visibility.Visible;
                lblServerVersionEWS1.Visibility = Visibility.Visible;
                cboServerVersionEWS1.Visibility = Visibility.Visible;
            }
        }

    }
}
