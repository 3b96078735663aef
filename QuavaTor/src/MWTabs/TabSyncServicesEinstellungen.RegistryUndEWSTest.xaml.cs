/*
 * Handles one settings tab's registry copy, Exchange test and employee helper actions. Registry
 * sync values are read into SyncRegItem lists and then written to a report or moved to the new
 * sync service, with a global flag set after each. The two connection tests read the UM4_OFFICE
 * settings and check either a Microsoft Graph token or an EWS login for server 1 or server 2.
 * Checkbox and mail-recipient handlers save each change through SaveSyncServiceSetting and then
 * update dependent controls. The fingerprint reader handler runs on the UI dispatcher, may retry
 * once, and then clears isRuns_TestConnectToDevice.
 */
using EvroLor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using GalriNex;
using Microsoft.Exchange.WebServices.Data;
using NFCSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Adds one registry value to the list in place. Nothing is added if RegistryService
        /// returns null for the key, or if an item with the same key is already in the list, so the
        /// first value stored for a key is kept and later duplicates are ignored.
        /// </summary>
        private void AddRegValue(string key, ref List<SyncRegItem> regData)
        {
            string val = RegistryService.GetRegValue(key);
            if (val == null)
                return;
            if (regData.Any(r => r.key == key))
                return;
            regData.Add(new SyncRegItem(key, val));
        }
        /// <summary>
        /// Reads all sync registry values and writes them into a report through
        /// CreateRegdataReport. After a successful report it stores the
        /// SyncServiceLocalRegCopiedToXML global flag as "1" and enables the button that opens the
        /// data folder. Any exception is only logged, so the user sees no error message.
        /// </summary>
        private void btnSynchMakeCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<SyncRegItem> regData;

                using (new WaitCursor())
                {
                    regData = GetSyncRegData();
                }

                // More than four items count as real data. For example, 4 values show the
                // "registry is empty" message, while 5 values produce the report.
                if (regData.Count > 4)
                {
                    using (new WaitCursor())
                    {
                        CreateRegdataReport(regData);
                    }
                    // The flag is written only after CreateRegdataReport returns without throwing.
                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.SyncServiceLocalRegCopiedToXML.Description(), "1");
                    btnGoToFile.IsEnabled = true;
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("SyncServiceTabSetupMsgRegistryIsEmpty"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }
        private void btnGoToFile_Click(object sender, RoutedEventArgs e)
        {
            // The folder is QuavaTor under "EvroLor Solutions" in the current user's roaming
            // application data folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
            if (Directory.Exists(path))
            {
                // Process.Start with a folder path opens that folder in the Windows shell.
                Process.Start(path);
            }
            else
            {
                // A missing folder is logged at info level and then reported to the user in an
                // error box.
                AppLogManager.Info("btnGoToFile_Click." + SuiteI18N.Res("BtnDiagnose"));
                MessageBox.Show(SuiteI18N.Res("BtnDiagnose"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow as the copy button, with the same more-than-four-items rule, but the values go
        /// to the new sync service. On success it sets the SyncServiceLocalRegCopyedToSyncService
        /// flag and shows the done text in txtCopyStatus.
        /// </summary>
        private void btnSynchMigration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<SyncRegItem> regData;

                using (new WaitCursor())
                {
                    regData = GetSyncRegData();
                }

                if (regData.Count > 4)
                {
                    using (new WaitCursor())
                    {
                        // The status text and flag are set only if this call does not throw; an
                        // exception skips both and is only logged.
                        SaveSyncRegDataToNewSyncService(ref regData);
                    }
                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.SyncServiceLocalRegCopyedToSyncService.Description(), "1");
                    txtCopyStatus.Text = SuiteI18N.Res("SyncServiceTabSetupMsgErledigt");
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("SyncServiceTabSetupMsgRegistryIsEmpty"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }
        private void btnSynchRegDataDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The registry values are removed only when the user answers Yes. Answering No
                // does nothing.
                if (MessageBox.Show(SuiteI18N.Res("SyncServiceTabSetupMsgLoeschen"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    using (new WaitCursor())
                    {
                        RegistryService.DeleteSyncServiceUM4RegValue();
                    }
                }
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }
        /// <summary>
        /// Builds an EWS-type job and runs the server 1 test. Success and most failures are
        /// reported by message boxes inside TestEWS_1. Only exceptions that escape it reach the
        /// catch below.
        /// </summary>
        private void btnTestEWS_1_Click(object sender, RoutedEventArgs e)
        {
            SyncServiceJob job;
            try
            {
                job = new SyncServiceJob();
                job.JobTyp = SyncServiceJobs.EWS;

                TestEWS_1(job);
            }
            catch (Exception exp)
            {
                MessageBox.Show("Login to Exchange Server No1 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppLogManager.Error(exp, "EWS No1 Test, Error");
            }
        }
        /// <summary>
        /// Server 2 counterpart of the handler above. Errors are logged through AddLog with the
        /// calendar settings module and the numeric EWS job type.
        /// </summary>
        private void btnTestEWS_2_Click(object sender, RoutedEventArgs e)
        {
            SyncServiceJob job;
            try
            {
                job = new SyncServiceJob();
                job.JobTyp = SyncServiceJobs.EWS;

                TestEWS_2(job);
            }
            catch (Exception exp)
            {
                MessageBox.Show("Login to Exchange Server No2 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.TabCalendarSynchsettings, 0UL, (int)SyncServiceJobs.EWS, "EWS No2 Test, Error, Windows Message: " + exp.Message, exp.StackTrace);
            }
        }
        /// <summary>
        /// Tests connection 1 from the UM4_OFFICE settings. There are three outcomes. An inactive
        /// connection passes without any network call. If Graph is enabled, the test succeeds when
        /// an access token is obtained. Otherwise an ExchangeService is built and then proven
        /// either by autodiscover or by binding the calendar folder. Every path shows its own
        /// message box and returns true on success.
        /// </summary>
        private bool TestEWS_1(SyncServiceJob job)
        {
            SyncSettingsList setting;
            setting = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.UM4_OFFICE, null);
            ExchangeService service = null;
            Cryptor cryptor = new Cryptor();

            // A configured server value is placed between this scheme and the EWS path. It must
            // therefore be a bare host name, with no scheme and no path.
            string version = "https";
            string subUrl = "/ews/Exchange.asmx";
            try
            {
                // An inactive connection is reported as a success and returns true, so no settings
                // are checked.
                if (setting.ToBool(SyncSettingsEnum.ACTIVE_C1, false) == false)
                {
                    MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return true;
                }

                // The Graph branch returns on every path, so the EWS settings below are never read
                // when Graph is enabled.
                if (setting.ToBool(SyncSettingsEnum.USE_GRAPH_C1_, false) == true)
                {
                    try
                    {
                        // Both tests configure the same static helper. Resetting it first keeps
                        // values from an earlier test out of this one.
                        GalriNex.GraphHelper.Reset();
                        GalriNex.GraphHelper.SetGraphHelper(setting.ToMyString(SyncSettingsEnum.GRAPH_CLIENT_ID_C1_, ""), setting.ToMyString(SyncSettingsEnum.GRAPH_TENNENT_ID_C1_, ""), cryptor.Decrypt(setting.ToMyString(SyncSettingsEnum.GRAPH_CLIENT_SECRET_C1_, "")));
                        // A null or whitespace token counts as a failed login.
                        if (String.IsNullOrWhiteSpace(GalriNex.GraphHelper.GetAccessToken()))
                        {
                            MessageBox.Show("Login to Exchange Server 1 (Microsoft 365) failed", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                            return false;
                        }
                        MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return true;
                    }
                    catch
                    {
                        // Any exception while configuring Graph or getting the token shows a
                        // failure message and returns false, without logging.
                        MessageBox.Show("Login to Exchange Server 1 (Microsoft 365) failed.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                }
                // Declared outside the try because the verification step below needs the address
                // again for autodiscover.
                string email = "";

                try
                {
                    // The stored integer is cast directly to ExchangeVersion. A missing setting
                    // gives 0, which becomes the enum member with that value.
                    int version1 = setting.ToInt(SyncSettingsEnum.M_ECS_VERSION_C1, 0);
                    email = setting.ToMyString(SyncSettingsEnum.M_ECS_EMAILADY_C1, "");
                    // The password is stored encrypted and decrypted here. Decryption errors fall
                    // into the catch below.
                    string pwd = cryptor.Decrypt(setting.ToMyString(SyncSettingsEnum.M_ECS_PASSWORD_C1, ""));
                    string url = setting.ToMyString(SyncSettingsEnum.M_ECS_URL_C1, "");
                    string domain = setting.ToMyString(SyncSettingsEnum.M_ECS_DOMAIN_C1, "");

                    // ServicePointManager settings are process-wide. Clearing the callback and
                    // setting the protocols here affects every HTTP connection in the application,
                    // not just this test.
                    ServicePointManager.ServerCertificateValidationCallback = null;

                    service = new ExchangeService((ExchangeVersion)version1);

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
                    service.UseDefaultCredentials = true;

                    // A non-blank domain gives a domain-qualified credential; otherwise only the
                    // address and password are used.
                    if (!string.IsNullOrWhiteSpace(domain))
                    {
                        service.Credentials = new NetworkCredential(email, pwd, domain);
                    }
                    else
                    {
                        service.Credentials = new NetworkCredential(email, pwd);
                    }



                    // With no server configured, autodiscover finds the endpoint from the email
                    // address. Redirections are accepted only if RedirectionUrlValidationCallback
                    // approves them.
                    if (string.IsNullOrWhiteSpace(url))
                    {
                        service.AutodiscoverUrl(email, (AutodiscoverRedirectionUrlValidationCallback)((string redirectionUrl) =>
                        {
                            return RedirectionUrlValidationCallback(redirectionUrl);
                        }));
                    }
                    else
                    {
                        Uri uri = new Uri($"{version}://{url}{subUrl}");
                        service.Url = uri;
                    }



                }
                catch (Exception exp)
                {
                    // Any error while building the service is logged and turns into the "Wrong
                    // parameter" message below.
                    AppLogManager.Error(exp, "EWS No1 Test, Error");

                    service = null;
                }

                if (service == null)
                {
                    MessageBox.Show("Login to Exchange Server No1 failed." + Environment.NewLine + "Wrong parameter for ExchangeService", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;

                }
                else
                {
                    try
                    {
                        using (new WaitCursor())
                        {
                            // This is the step that really contacts the server. Autodiscover runs
                            // again when no server is configured. Otherwise the well-known
                            // Calendar folder is bound, which needs a reachable server and
                            // accepted credentials.
                            if (string.IsNullOrWhiteSpace(setting.ToMyString(SyncSettingsEnum.M_ECS_URL_C1, "")))
                                service.AutodiscoverUrl(email, (AutodiscoverRedirectionUrlValidationCallback)RedirectionUrlValidationCallback);
                            else
                                CalendarFolder.Bind(service, new FolderId(WellKnownFolderName.Calendar));
                        }
                    }
                    catch (Exception exp)
                    {
                        // A failed verification is shown with the exception text and logged
                        // through AddLog with module, job type and stack trace.
                        MessageBox.Show("Login to Exchange Server No1 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.TabCalendarSynchsettings, 0UL, (int)SyncServiceJobs.EWS, "EWS No1 Test, Error, Windows Message: " + exp.Message, exp.StackTrace);
                        return false;
                    }
                }
            }
            catch (Exception exp)
            {
                // Catches exceptions that the inner handlers do not catch, shows them with a
                // failure message, and returns false.
                MessageBox.Show("Login to Exchange Server No2 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppLogManager.Error(exp, "EWS No2 Test, Error");
                return false;
            }

            // Reached only when the verification step finished without an exception.
            MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return true;
        }
        /// <summary>
        /// Tests connection 2 with the same flow as TestEWS_1, using the C2 settings keys. It
        /// shares the static Graph helper and the process-wide ServicePointManager settings with
        /// that test.
        /// </summary>
        private bool TestEWS_2(SyncServiceJob job)
        {
            SyncSettingsList setting;
            setting = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.UM4_OFFICE, null);
            ExchangeService service = null;
            Cryptor cryptor = new Cryptor();

            string version = "https";
            string subUrl = "/ews/Exchange.asmx";
            try
            {
                // As for server 1, an inactive connection counts as a pass without any network
                // call.
                if (setting.ToBool(SyncSettingsEnum.ACTIVE_C2, false) == false)
                {
                    MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return true;
                }

                if (setting.ToBool(SyncSettingsEnum.USE_GRAPH_C2_, false) == true)
                {
                    try
                    {
                        // The reset is needed here as well, since server 1 may have configured the
                        // helper last.
                        GalriNex.GraphHelper.Reset();
                        GalriNex.GraphHelper.SetGraphHelper(setting.ToMyString(SyncSettingsEnum.GRAPH_CLIENT_ID_C2_, ""), setting.ToMyString(SyncSettingsEnum.GRAPH_TENNENT_ID_C2_, ""), cryptor.Decrypt(setting.ToMyString(SyncSettingsEnum.GRAPH_CLIENT_SECRET_C2_, "")));
                        if (String.IsNullOrWhiteSpace(GalriNex.GraphHelper.GetAccessToken()))
                        {
                            MessageBox.Show("Login to Exchange Server 2 (Microsoft 365) failed", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                            return false;
                        }
                        MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return true;
                    }
                    catch
                    {
                        MessageBox.Show("Login to Exchange Server 2 (Microsoft 365) failed.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                }
                string email = "";

                try
                {
                    // A missing version setting becomes the ExchangeVersion member with value 0.
                    int version1 = setting.ToInt(SyncSettingsEnum.M_ECS_VERSION_C2, 0);
                    email = setting.ToMyString(SyncSettingsEnum.M_ECS_EMAILADY_C2, "");
                    string pwd = cryptor.Decrypt(setting.ToMyString(SyncSettingsEnum.M_ECS_PASSWORD_C2, ""));
                    string url = setting.ToMyString(SyncSettingsEnum.M_ECS_URL_C2, "");
                    string domain = setting.ToMyString(SyncSettingsEnum.M_ECS_DOMAIN_C2, "");

                    ServicePointManager.ServerCertificateValidationCallback = null;

                    service = new ExchangeService((ExchangeVersion)version1);

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
                    service.UseDefaultCredentials = true;

                    if (!string.IsNullOrWhiteSpace(domain))
                    {
                        service.Credentials = new NetworkCredential(email, pwd, domain);
                    }
                    else
                    {
                        service.Credentials = new NetworkCredential(email, pwd);
                    }


                    if (string.IsNullOrWhiteSpace(url))
                    {
                        service.AutodiscoverUrl(email, (AutodiscoverRedirectionUrlValidationCallback)((string redirectionUrl) =>
                        {
                            return RedirectionUrlValidationCallback(redirectionUrl);
                        }));
                    }
                    else
                    {
                        // The host comes from M_ECS_URL_C2 and is joined with the same scheme and
                        // EWS path.
                        Uri uri = new Uri($"{version}://{url}{subUrl}");
                        service.Url = uri;
                    }
                }
                catch (Exception exp)
                {
                    AppLogManager.Error(exp, "EWS No2 Test, Error");

                    service = null;
                }

                if (service == null)
                {
                    MessageBox.Show("Login to Exchange Server No2 failed." + Environment.NewLine + "Wrong parameter for ExchangeService", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;

                }
                else
                {
                    try
                    {
                        using (new WaitCursor())
                        {
                            // The choice between autodiscover and calendar binding reads the
                            // stored URL again rather than using the local url variable.
                            if (string.IsNullOrWhiteSpace(setting.ToMyString(SyncSettingsEnum.M_ECS_URL_C2, "")))
                                service.AutodiscoverUrl(email, (AutodiscoverRedirectionUrlValidationCallback)RedirectionUrlValidationCallback);
                            else
                                CalendarFolder.Bind(service, new FolderId(WellKnownFolderName.Calendar));
                        }
                    }
                    catch (Exception exp)
                    {
                        // The failure is logged with the same module and job type as the server 2
                        // click handler.
                        MessageBox.Show("Login to Exchange Server No2 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.TabCalendarSynchsettings, 0UL, (int)SyncServiceJobs.EWS, "EWS No2 Test, Error, Windows Message: " + exp.Message, exp.StackTrace);
                        return false;
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("Login to Exchange Server No2 failed." + Environment.NewLine + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppLogManager.Error(exp, "EWS No2 Test, Error");
                return false;
            }

            MessageBox.Show("Verbindung erfolgreich !", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return true;
        }
        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            bool result = false;

            // A redirection string that is not a valid absolute URI makes this constructor throw,
            // instead of returning false. The exception goes back through AutodiscoverUrl to the
            // caller's catch.
            Uri redirectionUri = new Uri(redirectionUrl);

            // Validate the contents of the redirection URL. In this simple validation
            // callback, the redirection URL is considered valid if it is using HTTPS
            // to encrypt the authentication credentials.
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Saves the clicked control's value and reloads syncSettings, so the field matches what
        /// was stored. The minutes input is enabled only when the box is checked; a null
        /// (indeterminate) state counts as unchecked.
        /// </summary>
        private void chkReminder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.UM4_OFFICE);
                syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.UM4_OFFICE, null);

                if (chkReminder.IsChecked == true)
                    this.numReminderMinutes.IsEnabled = true;
                else
                    this.numReminderMinutes.IsEnabled = false;
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }
        /// <summary>
        /// Saves and reloads the settings like the reminder handler. The from and to pickers are
        /// the reverse of the checkbox: checked disables both pickers, and unchecked or null
        /// enables them.
        /// </summary>
        private void chkAllDayEvent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.UM4_OFFICE);
                syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.UM4_OFFICE, null);

                if (chkAllDayEvent.IsChecked == true)
                {
                    this.dtpAllDayFrom.IsEnabled = false;
                    this.dtpAllDayTo.IsEnabled = false;
                }
                else
                {
                    this.dtpAllDayFrom.IsEnabled = true;
                    this.dtpAllDayTo.IsEnabled = true;
                }

            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        /// <summary>
        /// Opens the user selection dialog owned by this tab's window and appends each selected
        /// employee's email to the birthday recipients text, ending each one with a semicolon. It
        /// then saves that text under the BIRTHDAY settings type. Cancelling the dialog changes
        /// nothing.
        /// </summary>
        private void btnMailsBirthday_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string mails = "";
                WndSelectUnitUsers wnd = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, new List<ulong>(), null);
                wnd.Owner = Window.GetWindow(this);
                bool? result = wnd.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (ulong userId in wnd.ListOfUsersId)
                    {
                        Mitarbeiter user = Facade.Instance.GetMitarbeiter(userId);
                        // A null Email adds only the separator, because string concatenation
                        // treats null as empty. Addresses already in the text are not checked, so
                        // duplicates can appear.
                        mails = mails + user.Email + ";";
                    }

                    // Existing text gets a separator only if it is longer than one character and
                    // does not already end in ";". For example, "abc" plus picked "m1;m2;" gives
                    // "abc;m1;m2;".
                    if (txtMonitorBirgthdayMail.Text.Length > 1)
                    {
                        if (txtMonitorBirgthdayMail.Text.Substring(txtMonitorBirgthdayMail.Text.Length - 1, 1) != ";")
                        {
                            txtMonitorBirgthdayMail.Text = txtMonitorBirgthdayMail.Text + ";";
                        }
                    }

                    txtMonitorBirgthdayMail.Text = txtMonitorBirgthdayMail.Text + mails;
                    // The text box itself is passed as the control to save, so the setting is
                    // taken from its updated text.
                    SaveSyncServiceSetting(txtMonitorBirgthdayMail, SyncSettingsTyp.BIRTHDAY); ;
                }
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        private void chkMonitorBirgthday_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The setting is saved before MonitorBirgthda_IsChanged runs, so that method sees
                // the new stored value.
                SaveSyncServiceSetting(sender, SyncSettingsTyp.BIRTHDAY); ;
                MonitorBirgthda_IsChanged();
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        private void chkMonitorAnniversary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Anniversary options are stored under the BIRTHDAY settings type, the same as the
                // birthday options.
                SaveSyncServiceSetting(sender, SyncSettingsTyp.BIRTHDAY);
                MonitorAnniversary_IsChanged();
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        /// <summary>
        /// Same recipient-append logic as the birthday button, but for the anniversary recipients
        /// text, also saved under the BIRTHDAY type.
        /// </summary>
        private void btnMailsAffiliation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string mails = "";
                WndSelectUnitUsers wnd = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, new List<ulong>(), null);
                wnd.Owner = Window.GetWindow(this);
                bool? result = wnd.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (ulong userId in wnd.ListOfUsersId)
                    {
                        Mitarbeiter user = Facade.Instance.GetMitarbeiter(userId);
                        mails = mails + user.Email + ";";
                    }

                    // The same separator rule applies: a separator is added only for text longer
                    // than one character that does not already end in ";".
                    if (txtAnniversaryMailRecipients.Text.Length > 1)
                    {
                        if (txtAnniversaryMailRecipients.Text.Substring(txtAnniversaryMailRecipients.Text.Length - 1, 1) != ";")
                        {
                            txtAnniversaryMailRecipients.Text = txtAnniversaryMailRecipients.Text + ";";
                        }
                    }

                    txtAnniversaryMailRecipients.Text = txtAnniversaryMailRecipients.Text + mails;
                    SaveSyncServiceSetting(txtAnniversaryMailRecipients, SyncSettingsTyp.BIRTHDAY);
                }
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Collects the IDs of employees whose settings have ZeiterfassungAktiv set to false. Each
        /// employee's Einstellungen is read directly, so it must be present.
        /// </summary>
        private List<ulong> GetNotZEUsers()
        {
            List<ulong> users = new List<ulong>();
            List<Mitarbeiter> userList = Facade.Instance.GetAllMitarbeiterMitEinstelungen();
            foreach (Mitarbeiter user in userList)
            {
                MitarbeiterEinstellungen settings = user.Einstellungen;
                if (settings.ZeiterfassungAktiv == false)
                {
                    users.Add(user.ID);
                }
            }

            // When there are no matches the method returns null, not an empty list, so callers
            // must check for null.
            if (users.Count == 0)
                users = null;

            return users;
        }


        /// <summary>
        /// Completion handler for the fingerprint device test. Its work runs synchronously on the
        /// UI dispatcher. It allows one retry after an error, saves the reader when a device index
        /// was found or when the user confirms, and then reloads the reader lists.
        /// </summary>
        private void TestConnectToDeviceCompleted(object sender, EventArgs e)
        {
            string msg = "";
            // Stays true unless a retry is started. The finally block uses it so the running flag
            // stays set while the retried test is still pending.
            bool isOver = true;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    // A null sender is logged with code 205 and shown as a communication error.
                    // This return skips LoadFingerReadersInTool, but the finally block still
                    // clears the running flag.
                    if (sender == null)
                    {
                        string msg_log = "Communication error (TestConnectToDevice)!";
                        AppLogManager.AddLog(LogErrorTyp.ExceptionOccured, LogAppModul.TabCalendarSynchsettings, 0UL, 205, msg_log, "", 0, true);
                        MessageBox.Show("Communication error!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else
                    {
                        FingerReader reader = (FingerReader)sender;
                        // Only an error while conectCount is zero gets a retry. Any later error
                        // falls through to the DevIdx check below.
                        if (reader.IsError && this.conectCount == 0)
                        {
                            isOver = false;
                            this.conectCount++;
                            reader.IsError = false;
                            // This sleep runs inside Dispatcher.Invoke, so it blocks the UI thread
                            // for 800 ms before the manager reconnects and starts the test again.
                            System.Threading.Thread.Sleep(800);
                            manager.Reconect();
                            manager.TestConnectToDevice(reader);
                            return;
                        }

                        else if (reader.DevIdx > 0)
                        {
                            // A positive device index means the device answered. The reader is
                            // saved and the reader list is reloaded before the confirmation is
                            // shown.
                            Facade.Instance.ConnectFingerReader(reader);
                            FingerReadersLoad();

                            msg = SuiteI18N.Res("SyncServiceTabFingerDeviceIsFoundedAndSaved");

                            MessageBox.Show(msg, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            msg = string.Format(SuiteI18N.Res("SyncServiceTabFingerDeviceNotFounded"), Environment.NewLine);
                            // With no device index the reader is saved only if the user answers
                            // Yes; answering No leaves the stored readers unchanged.
                            if (MessageBox.Show(msg, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                Facade.Instance.ConnectFingerReader(reader);
                                FingerReadersLoad();

                                msg = SuiteI18N.Res("SyncServiceTabFingerDeviceIsSaved");

                                MessageBox.Show(msg, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                    }


                    // Runs after every branch except the null-sender and retry paths, which return
                    // before reaching it.
                    LoadFingerReadersInTool();
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    AppLogManager.Error(exp);
                }
                finally
                {
                    // Clears the running flag on success, on failure and on exceptions, but not
                    // when a retry has been started.
                    if (isOver)
                        isRuns_TestConnectToDevice = false;
                }
            }));
        }
    }
}
