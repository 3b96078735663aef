/*
 * Copies stored sync-service settings into the controls of a settings tab, with one loader per
 * tab. The mail loader reads the SMTP settings list into two parallel account blocks, decrypting
 * passwords and showing only the first three characters of each client secret. It then hands off
 * to the reminder loader, which reads the reminder list and builds the email-template combo boxes
 * from the separate template list. The shared syncSettings field is overwritten by the reminder
 * load, so it holds the reminder list afterwards. SelectionChanged handlers are detached while
 * combo items are rebuilt and selections restored, so programmatic selection does not run the
 * user-change handlers; loaded flags keep one-time setup from repeating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fills block _1 from the Smtp keys and block _2 from the EWS keys, then the general
        /// message options, and finally calls LoadReminder. Because LoadReminder reassigns
        /// syncSettings, any code reading that field after this method gets reminder values, not
        /// SMTP values.
        /// </summary>
        void TabSMTPLoad()
        {
            // Stored in the shared field rather than a local, so later code in this class that
            // reads syncSettings sees this list until LoadReminder replaces it.
            syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.SMTP);
            txtSmtpServer_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpServer); ;
            checkSmtpSsl_1.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceSmtpSSL);
            // Only one of the two stored ports is shown, chosen by the SSL flag: with SSL a
            // missing value falls back to "587", without SSL to "25".
            if (checkSmtpSsl_1.IsChecked == true)
            {
                txtSmtpPort_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpSSLPort, "587");
            }
            else
            {
                txtSmtpPort_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpPort, "25");
            }
            txtSmtpMail_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpMail);
            txtSmtpName_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpUserName);
            checkAuthentication_1.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceSmtpAuthentication);
            // Called right after IsChecked is set from storage, so whatever depends on the
            // authentication checkbox is updated for the loaded value.
            checkAuthentication_1_IsChanged();
            txtAdminMail_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpAdmin);
            IsSMTPActive_1 = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceSmtpActive);
            Is365Checked_1 = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceSmtp365Active);
            lblUserName_1.Text = SuiteI18N.Res("TxtUser");
            txtUserName_1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpLogin);
            // The password is stored encrypted and only decrypted here for the password box.
            pwdPassword_1.Password = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtpPassword));
            txt365ClientIdSMTPNo1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtp365ClientId);
            txt365TenantIdSMTPNo1.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtp365TenantId);
            // The secret is decrypted, but only a masked form reaches the text box.
            string value = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceSmtp365ClientSecret));
            string masked = "";
            // Keeps the first three characters and adds one asterisk for every remaining
            // character; a 10-character secret becomes 3 characters plus 7 asterisks. A secret of
            // 3 characters or fewer leaves the box empty.
            if (value.Length > 3)
            {
                masked = value.Substring(0, 3);
                // Runs value.Length - 3 times, one asterisk for each hidden character.
                for (int i = 1; i <= value.Length - 3; i++)
                {
                    masked += "*";
                }
            }
            txt365SecretSMTPNo1.Text = masked;
           
            // Runs after all 365 fields are filled, so it sees the loaded Is365Checked_1 value.
            Is365Checkked_1_IsChanged();
            

            // Second block, same pattern as the first but fed from the EWS keys into the _2
            // controls, with the same port defaults and secret masking.
            txtSmtpServer_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSUrl);
            checkSmtpSsl_2.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceEWSSSL);
            if (checkSmtpSsl_2.IsChecked == true)
            {
                txtSmtpPort_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSSSLPort, "587");
            }
            else
            {
                txtSmtpPort_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSPort, "25");
            }
            txtSmtpMail_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSMail);
            txtSmtpName_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSUserName);
            checkAuthentication_2.IsChecked = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceAuthentication);
            checkAuthentication_2_IsChanged();
            txtAdminMail_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSAdmin);
            IsSMTPActive_2 = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceEWSActive);
            Is365Checked_2 = syncSettings.ToBool(SyncSettingsEnum.PasswordMailServiceEWS365Active);
            lblUserName_2.Text = SuiteI18N.Res("TxtUser");
            txtUserName_2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSLogin);
            pwdPassword_2.Password = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWSPassword));

            txt365ClientIdSMTPNo2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWS365ClientId);
            txt365TenantIdSMTPNo2.Text = syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWS365TenantId);
            // Reuses value and masked; masked is reset to empty so a short second secret does not
            // inherit the first block's mask.
            value = cryptor.Decrypt(syncSettings.ToMyString(SyncSettingsEnum.PasswordMailServiceEWS365ClientSecret));
            masked = "";
            if (value.Length > 3)
            {
                masked = value.Substring(0, 3);
                for (int i = 1; i <= value.Length - 3; i++)
                {
                    masked += "*";
                }
            }
            txt365SecretSMTPNo2.Text = masked;

            Is365Checkked_2_IsChanged();
            IsSendMessagesEnabled = syncSettings.ToBool(SyncSettingsEnum.IsSendMessagesActive);
            chkShowAsSender.IsChecked = syncSettings.ToBool(SyncSettingsEnum.ShowAsSender);
            chkAddSenderAsCC.IsChecked = syncSettings.ToBool(SyncSettingsEnum.AddSenderAsCC);
            chkCalEntryAsAttachement.IsChecked = syncSettings.ToBool(SyncSettingsEnum.CalEntryAsAttachement);
            // The checkbox still gets its stored value but is always hidden after loading.
            chkCalEntryAsAttachement.Visibility = Visibility.Hidden;
            chkLinkToWebAccess.IsChecked = syncSettings.ToBool(SyncSettingsEnum.LinkToWebAccess);
            txtLinkToWebAccess.Text = syncSettings.ToMyString(SyncSettingsEnum.LinkToWebAccessUrl);

            // The colour is stored as one packed ARGB integer; a missing value defaults to 0,
            // which unpacks to alpha, red, green and blue all 0, a fully transparent colour.
            System.Drawing.Color defColor = System.Drawing.Color.FromArgb(syncSettings.ToInt(SyncSettingsEnum.EmailBodyBgColor, 0));
            // Converts the System.Drawing colour into a WPF colour channel by channel, because the
            // colour picker takes a WPF brush.
            cpEmailBGColor.CurrentColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(defColor.A, defColor.R, defColor.G, defColor.B));
            // Takes the stored show-logo flag as a boolean Value.
            janain_LogoPosition.Value = syncSettings.ToBool(SyncSettingsEnum.EmailBodyShowLogo);
            IsSendMessagesEnabled_IsChanged();
            SetMailLogo();
            // Must stay last: LoadReminder replaces syncSettings with the reminder list.
            LoadReminder();
        }

        /// <summary>
        /// When the facade reports reminders as not active, it only disables the monitoring
        /// checkbox, shows the help icon and returns. None of the reminder settings are read in
        /// that case, and the other reminder controls and template combos keep whatever they showed
        /// before.
        /// </summary>
        private void LoadReminder()
        {
            
            if (!Facade.Instance.IsReminderAktiviert())
            {
                IsMonitoringEnabled = false;
                chkMonitoring.IsEnabled = false;
                // The resource text is padded with a newline and spaces on both sides for the
                // tooltip.
                HelpChkMonitoring.ToolTip = Environment.NewLine + "  " + SuiteI18N.Res("TxtLizenzerforderlich") + "  " + Environment.NewLine;
                HelpChkMonitoring.Visibility = Visibility.Visible;
                IsMonitoringEnabled_IsChanged();
                return;
            }
            chkMonitoring.IsEnabled = true; ;
            HelpChkMonitoring.Visibility = Visibility.Hidden;
            // Replaces the shared syncSettings field, which up to now held the SMTP list.
            syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Reminder);
            IsMonitoringEnabled = syncSettings.ToBool(SyncSettingsEnum.MonitoringActiv);
            IsMonitoringEnabled_IsChanged();

            chkMonitorBirgthday.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringBirthday);
            MonitorBirgthda_IsChanged();
            chkMonitorAnniversary.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary);
            MonitorAnniversary_IsChanged();

            chkMonitorBirgthdayAL.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringBirthdayAL);
           
            chkMonitorBirgthdayMail.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringBirthdayMail);
            // The recipient button and text box are enabled only when the checkbox is exactly
            // true; false or null disables both.
            if (chkMonitorBirgthdayMail.IsChecked == true)
            {
                btnMailsBirthday.IsEnabled = true;
                txtMonitorBirgthdayMail.IsEnabled = true;
            }
            else
            {
                btnMailsBirthday.IsEnabled = false;
                txtMonitorBirgthdayMail.IsEnabled = false;
               
            }
            txtMonitorBirgthdayMail.Text = syncSettings.ToMyString(SyncSettingsEnum.MonitoringBirthdayMailRecipients);
            // No default is given here, unlike the template IDs below.
            numBirthdayDaysBefore.Value = syncSettings.ToInt(SyncSettingsEnum.MonitoringBirthdayDaysBefore);

            chkAnn5Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary5d);
            chkAnn10Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary10d);
            chkAnn15Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary15d);
            chkAnn20Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary20d);
            chkAnn25Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary25d);
            chkAnn30Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary30d);
            chkAnn35Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary35d);
            chkAnn40Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary40d);
            chkAnn45Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary45d);
            chkAnn50Years.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversary50d);

            chkAnniversaryAL.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversaryAL);
            chkAnniversaryMail.IsChecked = syncSettings.ToBool(SyncSettingsEnum.MonitoringAnniversaryMail);
            if (chkAnniversaryMail.IsChecked == true)
            {
                btnMailsAffiliation.IsEnabled = true;
                txtAnniversaryMailRecipients.IsEnabled = true;
            }
            else
            {
                btnMailsAffiliation.IsEnabled = false;
                txtAnniversaryMailRecipients.IsEnabled = false;

            }
            txtAnniversaryMailRecipients.Text = syncSettings.ToMyString(SyncSettingsEnum.MonitoringAnniversaryMailRecipients);
            numAnniversaryDaysBefore.Value = syncSettings.ToInt(SyncSettingsEnum.MonitoringAnniversaryDaysBefore);

            // Template names and bodies come from the separate EmailVorlage list, while the
            // selected template IDs are read from the reminder list.
            var getEmailsetting = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailVorlage);

            // Detached before ItemsSource is cleared and the selection restored, so neither step
            // triggers cboReminder_SelectionChanged; it is reattached at the end.
            cboEmailTemplateBirthDay.SelectionChanged -= cboReminder_SelectionChanged;
            cboEmailTemplateBirthDay.ItemsSource = null;
            // A placeholder with ID 0 is put first so "no template" can be chosen. A stored ID of
            // 0, which is also the default when the setting is missing, selects this placeholder.
            emailtemplateListBirthDay = new List<EmailTemplate>();
            var noemailEntryBirthDay = new EmailTemplate();
            noemailEntryBirthDay.ID = 0;
            noemailEntryBirthDay.Name = SuiteI18N.Res("SyncServiceTabEmailLblNoEmailTemplate");
            noemailEntryBirthDay.Template = "";
            emailtemplateListBirthDay.Add(noemailEntryBirthDay);
            int emailTemplateBirthDaySelected = syncSettings.ToInt(SyncSettingsEnum.MonitoringBirthDayEmailVorlage, 0);
            foreach (EvroLor.Utils.SyncService.EmailTemplate entry in getEmailsetting.GetEmailTemplates())
            {
                emailtemplateListBirthDay.Add(entry);
            }

            cboEmailTemplateBirthDay.ItemsSource = emailtemplateListBirthDay;
            // If the stored ID matches no template, for example because that template was deleted,
            // index 0 is selected, which is the placeholder.
            if (emailtemplateListBirthDay.Exists(t => t.ID == emailTemplateBirthDaySelected))
            {
                cboEmailTemplateBirthDay.SelectedItem = emailtemplateListBirthDay.Find(t => t.ID == emailTemplateBirthDaySelected);
            }
            else
            {
                cboEmailTemplateBirthDay.SelectedIndex = 0;
            }
            cboEmailTemplateBirthDay.SelectionChanged += cboReminder_SelectionChanged;
            
            // The anniversary combo is filled the same way, with its own list and its own
            // placeholder.
            cboEmailTemplateAnniversary.ItemsSource = null;
            emailtemplateListAnniversary = new List<EmailTemplate>();
            var noemailEntryAnniversary = new EmailTemplate();
            noemailEntryAnniversary.ID = 0;
            noemailEntryAnniversary.Name = SuiteI18N.Res("SyncServiceTabEmailLblNoEmailTemplate");
            noemailEntryAnniversary.Template = "";
            emailtemplateListAnniversary.Add(noemailEntryAnniversary);
            int emailTemplateAnniversarySelected = syncSettings.ToInt(SyncSettingsEnum.MonitoringAnniversaryEmailVorlage, 0);
            // The templates are enumerated again so each combo gets a separate list object.
            foreach (EvroLor.Utils.SyncService.EmailTemplate entry in getEmailsetting.GetEmailTemplates())
            {
                emailtemplateListAnniversary.Add(entry);
            }
            cboEmailTemplateAnniversary.ItemsSource = emailtemplateListAnniversary;
            cboEmailTemplateAnniversary.SelectionChanged -= cboReminder_SelectionChanged;
            if (emailtemplateListAnniversary.Exists(t => t.ID == emailTemplateAnniversarySelected))
            {
                cboEmailTemplateAnniversary.SelectedItem = emailtemplateListAnniversary.Find(t => t.ID == emailTemplateAnniversarySelected);
            }
            else
            {
                cboEmailTemplateAnniversary.SelectedIndex = 0;
            }
            cboEmailTemplateAnniversary.SelectionChanged += cboReminder_SelectionChanged;
        }
      
        /// <summary>
        /// Declares a local syncSettings that hides the shared field, so this load leaves the field
        /// unchanged.
        /// </summary>
        void TabZELoad()
        {
            SyncSettingsList syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.FingerTypes);
            IsFingerEnabled = syncSettings.ToBool(SyncSettingsEnum.Finger_SyncActive);
            IsFingerEnabled_IsChanged();
            // A missing value defaults to 30.
            double fingerSyncTime = syncSettings.ToDouble(SyncSettingsEnum.Finger_SyncTime, 30);
            // Enforces a minimum of 30: a stored 10 is raised to 30 and saved back as "30". A
            // value already at 30 or above causes no save.
            if( fingerSyncTime < 30 )
            {
                fingerSyncTime = 30;
                SyncSetting setting = new SyncSetting(SyncSettingsTyp.FingerTypes, 0, "Finger_SyncTime", ((int)fingerSyncTime).ToString());
                Facade.Instance.SaveSyncServiceSetting(setting);
            }

            numfingerSyncTime.Value = fingerSyncTime;

            // One-time setup guarded by isLoadedTabZE: the 15-second timer interval, the Tick
            // handler and the reader lists. Adding the Tick handler a second time would make each
            // tick run it twice.
            if (!isLoadedTabZE)
            {
                isLoadedTabZE = true;
                this.syncZETabRefreshTimer.Interval = TimeSpan.FromSeconds(15);
                syncZETabRefreshTimer.Tick += syncZETabRefreshTimer_Tick;
                lstvFingerData.ItemsSource = listView_person;
                FingerReadersLoad();
                LoadFingerReadersInTool();
            }
            // Runs on every call, unlike the guarded setup above.
            TabKernArbeitsZeitLoad();
            isLoadedTabZE = true;
        }
        /// <summary>
        /// Returns at once after the first successful load, so templates are read only once until
        /// isLoadedTabEmailVorlage is cleared elsewhere.
        /// </summary>
        void TabEmailTemplateLoad()
        {


            if (isLoadedTabEmailVorlage) return;
            // Kontolle Email varlagen
            EmailtemplateMigation();
            // The current selection is remembered and later matched by ID, not by reference,
            // because listEmailTemplate is cleared and refilled.
            EvroLor.Utils.SyncService.EmailTemplate SelectedEmailTemplate = null;
            if(lstvEmailTemplates.SelectedItem != null)
            {
                SelectedEmailTemplate = (EvroLor.Utils.SyncService.EmailTemplate)lstvEmailTemplates.SelectedItem; ;
            }
            var syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailVorlage);
            listEmailTemplate.Clear();
            Console.WriteLine("TabEmailTemplateLoad");
            foreach (EvroLor.Utils.SyncService.EmailTemplate entry in syncSettings.GetEmailTemplates())
            {
                listEmailTemplate.Add(entry); 
            }
            lstvEmailTemplates.ItemsSource = listEmailTemplate;
            if (listEmailTemplate.Count > 0)
            {
                if (SelectedEmailTemplate == null)
                {
                    // With no earlier selection, the first template is selected.
                    lstvEmailTemplates.SelectedIndex = 0;
                }
                else
                {
                    foreach (EvroLor.Utils.SyncService.EmailTemplate check in listEmailTemplate)
                    {
                        if (check.ID == SelectedEmailTemplate.ID)
                        {
                            lstvEmailTemplates.SelectedItem = check;
                            break;
                        }
                    }
                }
                // Clears IsChanged so freshly loaded templates count as unmodified, even after a
                // selection change has been made.
                foreach (EvroLor.Utils.SyncService.EmailTemplate check in listEmailTemplate)
                {
                    check.IsChanged = false;
                }
                // The earlier ID was not found among the reloaded templates, so selection falls
                // back to the first entry.
                if (lstvEmailTemplates.SelectedItem == null)
                {
                    lstvEmailTemplates.SelectedIndex = 0;
                }
               
            }
            // This reset also runs when the list is empty, where the block above is skipped.
            foreach (EvroLor.Utils.SyncService.EmailTemplate check in listEmailTemplate)
            {
                check.IsChanged = false;
            }
            isLoadedTabEmailVorlage = true;
        }

        /// <summary>
        /// Unbinds the reader, sync and template lists and empties the template editor. It also
        /// clears isLoadedTabZE so the next TabZELoad repeats its one-time setup, then asks
        /// SettingsRefresh_EinTab to reload.
        /// </summary>
        public void TabReset()
        {
            lstvConnectedReadres.ItemsSource = null;
            cboSelectedFingerReader.ItemsSource = null;
            lstvFingerData.ItemsSource = null;
            cboTargetDevice.ItemsSource = null;
            lstvVisibleReadres.ItemsSource = null;
            lstvSyncServic.ItemsSource = null;
            lstvSyncJobs.ItemsSource = null;
            rtxEmailTemplate.Document.Blocks.Clear();
            lstvEmailTemplates.ItemsSource = null;
            
            isLoadedTabZE = false;
            SettingsRefresh_EinTab(true);
        
        }
        void TabUMLoad()
        {
        }
        /// <summary>
        /// Reads the readers on the calling thread, then binds them through the application
        /// dispatcher, because controls may only be changed on their UI thread. Setting ItemsSource
        /// to null first forces the list view to rebind.
        /// </summary>
        private void FingerReadersLoad()
        {
            listVConnectedReaders = Facade.Instance.GetConnectedFingerReaders();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                lstvConnectedReadres.ItemsSource = null;
                lstvConnectedReadres.ItemsSource = listVConnectedReaders;
            }));
        }
        /// <summary>
        /// Builds the source reader combo as a placeholder entry followed by all connected readers.
        /// It also empties listView_person, the list bound to lstvFingerData.
        /// </summary>
        private void LoadFingerReadersInTool()
        {
            List<EvroLor.Utils.SyncService.FingerReader> tempList = Facade.Instance.GetConnectedFingerReaders();
            cboSelectedFingerReader.ItemsSource = null;
            cboTargetDevice.ItemsSource = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                listCboSelectedFingerReader.Clear();
                listView_person.Clear();
                EvroLor.Utils.SyncService.FingerReader emptyfr = new EvroLor.Utils.SyncService.FingerReader();
                emptyfr.Name = SuiteI18N.Res("SyncServiceTabFingerNotSelected");
                listCboSelectedFingerReader.Add(emptyfr);
                listCboSelectedFingerReader.AddRange(tempList);
                cboSelectedFingerReader.ItemsSource = listCboSelectedFingerReader;
                cboSelectedFingerReader.SelectedItem = emptyfr;
                // The handler is detached before the selection is set and the target list is
                // rebuilt by a direct call, so that rebuild runs once.
                cboSelectedFingerReader.SelectionChanged -= cboSelectedFingerReader_SelectionChanged;
                // Selects the entry whose ClientId is 0; Find returns null if there is none, which
                // leaves the combo without a selection.
                cboSelectedFingerReader.SelectedItem = listCboSelectedFingerReader.Find(f => f.ClientId == 0);
                cboSelectedFingerReaderSelectionChanged();
                
                cboSelectedFingerReader.SelectionChanged += cboSelectedFingerReader_SelectionChanged;
               
            }));
          

        }

        /// <summary>
        /// Rebuilds the target combo as the source list minus the reader chosen as source, then
        /// restores the previous target by ClientId. Example: readers with ClientIds 0, 3 and 5 and
        /// source 3 give a target list of 0 and 5; a previous target of 3 is gone, so the entry
        /// with ClientId 0 is selected.
        /// </summary>
        private void cboSelectedFingerReaderSelectionChanged()
        {
            // Both IDs are captured first, because clearing ItemsSource below drops the current
            // selections.
            int? SelectedClientId;
            int? TargetSelectedClientId;
            SelectedClientId = null;
            TargetSelectedClientId = null;
            if (cboSelectedFingerReader.SelectedItem != null)
            {
                
                SelectedClientId = (((EvroLor.Utils.SyncService.FingerReader)cboSelectedFingerReader.SelectedItem).ClientId);
            }
            if (cboTargetDevice.SelectedItem != null)
            {
                
                TargetSelectedClientId = (((EvroLor.Utils.SyncService.FingerReader)cboTargetDevice.SelectedItem).ClientId);
            }
            cboTargetDevice.ItemsSource = null;
            listCboTargetDevice.Clear();
            listCboTargetDevice.AddRange(listCboSelectedFingerReader);

            // A source with ClientId 0 is never removed, so the ClientId 0 entry stays in the
            // target list.
            if (SelectedClientId != null && SelectedClientId != 0 && listCboTargetDevice.Any(f => f.ClientId == SelectedClientId))
            {
                listCboTargetDevice.Remove(listCboTargetDevice.Find(f => f.ClientId == SelectedClientId));
            }

            cboTargetDevice.ItemsSource = listCboTargetDevice;
            if (TargetSelectedClientId != null)
            {

                if (listCboTargetDevice.Any(f => f.ClientId == TargetSelectedClientId))
                {
                    cboTargetDevice.SelectedItem = listCboTargetDevice.Find(f => f.ClientId == TargetSelectedClientId);
                }
                else
                {
                    cboTargetDevice.SelectedItem = listCboTargetDevice.Find(f => f.ClientId == 0);
                }
            }
            else
            {
                cboTargetDevice.SelectedItem = listCboTargetDevice.Find(f => f.ClientId == 0);
            }
           
        }

        /// <summary>
        /// Fills the internal and external template combos from the EmailVorlage list and selects
        /// the IDs stored in the passed EWS settings. The message boxes are filled only when a
        /// match is found. Each combo gets its own list.
        /// </summary>
        private void SetTemplatesForSelect(SyncSettingsList EWSsyncSettings)
        {
            // Vor der Template Liste deaktiviern 
            cboInternalEmail.SelectionChanged -= cboInternalEmail_SelectionChanged;
            cboExternallEmail.SelectionChanged -= cboExternallEmail_SelectionChanged;
            cboInternalEmail.ItemsSource = null;
            cboExternallEmail.SelectedItem = null;
            internaltemplateList.Clear();
            var syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailVorlage);
            foreach (EvroLor.Utils.SyncService.EmailTemplate entry in syncSettings.GetEmailTemplates())
            {
                internaltemplateList.Add(entry);
            }
            cboInternalEmail.ItemsSource = internaltemplateList;

            externaltemplateList.Clear();
            foreach (EvroLor.Utils.SyncService.EmailTemplate entry in syncSettings.GetEmailTemplates())
            {
                externaltemplateList.Add(entry);
            }
            cboExternallEmail.ItemsSource = externaltemplateList;
            // Read without defaults; an ID that matches no template leaves the combo unselected
            // and the message box unchanged.
            int internalSelectedId = EWSsyncSettings.ToInt(SyncSettingsEnum.SelectedEmailForInternalMessageSender);
            int externalSelectedId = EWSsyncSettings.ToInt(SyncSettingsEnum.SelectedEmailForExternalMessageSender);

            
            // Auswählen der eingestelleten EmailVorlage
            if (internaltemplateList.Count > 0  && internaltemplateList.Any( t => t.ID == internalSelectedId))
            {
                EmailTemplate template = internaltemplateList.Find(t => t.ID == internalSelectedId);
                
                // The handler is detached, so this selection does not fill the message box; the
                // template text is inserted directly below.
                cboInternalEmail.SelectedItem = template;
                // Ist zwar doppel aber nützlich wenn kein template da ist
                txtInternalMessage.Document.Blocks.Clear();
                // The template is inserted as plain text into the rich text box, after its
                // existing blocks are cleared.
                txtInternalMessage.AppendText(template.Template);

                

            }
            else
            { 
                // No template has the stored ID, so nothing is selected.
                cboInternalEmail.SelectedItem = null;
            }
            if (externaltemplateList.Count > 0 && externaltemplateList.Any(t => t.ID == externalSelectedId))
            {
                EmailTemplate template = externaltemplateList.Find(t => t.ID == externalSelectedId);
                // Same matching as the internal combo; the external message box is cleared and
                // refilled only on a match.
                cboExternallEmail.SelectedItem = template;
                txtExternalMessage.Document.Blocks.Clear();
                txtExternalMessage.AppendText(template.Template);
            }
            else
            {
                cboExternallEmail.SelectedItem = null;
            }

            // Wieder Aktivieren
            cboInternalEmail.SelectionChanged += cboInternalEmail_SelectionChanged;
            cboExternallEmail.SelectionChanged += cboExternallEmail_SelectionChanged;
            return;            
        }
    }
}
