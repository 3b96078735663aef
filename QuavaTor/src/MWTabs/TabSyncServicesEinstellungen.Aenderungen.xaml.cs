/*
 * Code-behind for a sync-services settings tab, where each user action is either marked for later
 * or saved at once. Text, rich-text, password and time inputs only set their Uid to "1". Clicks,
 * focus loss and selection changes either pass the control and a settings group to
 * SaveSyncServiceSetting, or build a SyncSetting themselves and hand it to
 * Facade.Instance.SaveSyncServiceSetting. Parent checkboxes enable or disable their dependent
 * options, and user-selection dialogs compare the users who were checked before with the new
 * choice, then update only those who changed. Every handler catches all exceptions and logs them,
 * so a failing save never escapes into WPF event dispatch.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.XPath;
using Evrolor.Common;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using Evrolor.WPF.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        #region "every change has to be save"

        /// <summary>
        /// Saves nothing per keystroke: the box only gets a Uid marker that other code in the class
        /// can read later. A sender that is not a TextBox makes the cast throw, and the exception
        /// is caught and logged.
        /// </summary>
        private void txtControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ((TextBox)sender).Uid = "1";
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Same marker approach as the plain text boxes, for rich-text editors; the document
        /// content is not read here.
        /// </summary>
        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ((RichTextBox)sender).Uid = "1";
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
        
        /// <summary>
        /// Marks a PasswordBox the same way; the password itself is not read or stored by this
        /// handler.
        /// </summary>
        private void passControl_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ((PasswordBox)sender).Uid = "1";
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Unlike the text inputs, a checkbox click is saved at once, under the MORNING_AFTERNOON
        /// settings group.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MORNING_AFTERNOON);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        private void checkAuthentication_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MORNING_AFTERNOON);
                // Runs after the save in the same try block, so if the save throws,
                // checkAuthentication_1_IsChanged is skipped and only the log entry remains.
                checkAuthentication_1_IsChanged();
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        private void checkAuthentication_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MORNING_AFTERNOON);
                // Same order as the first authentication checkbox: save first, then the follow-up,
                // and an exception in the save skips the follow-up.
                checkAuthentication_2_IsChanged();
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Acts only when the control becomes visible (NewValue true). Hiding it leaves the tabs'
        /// enabled state as it was, so the rights check runs again each time the tab is shown.
        /// </summary>
        private void ucSyncControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    // One flag on mainWindow gates all seven tabs across the three groups. For
                    // example, if mayAdmGS is false, the status, SMTP, EWS, both UM tabs and both
                    // ZE tabs are all disabled together.
                    if (mainWindow.mayAdmGS)
                    {
                        TabSyncTabStatus.IsEnabled = true;
                        TabSyncTabSMTP.IsEnabled = true;
                        TabSyncTabEWS.IsEnabled = true;

                        TabUMTabSyncPlan.IsEnabled = true;
                        TabUMTabReminder.IsEnabled = true;

                        TabZETabSyncPlan.IsEnabled = true;
                        TabZETabWaWiDB.IsEnabled = true;

                    }
                    else
                    {
                        TabSyncTabStatus.IsEnabled = false;
                        TabSyncTabSMTP.IsEnabled = false;
                        TabSyncTabEWS.IsEnabled = false;

                        TabUMTabSyncPlan.IsEnabled = false;
                        TabUMTabReminder.IsEnabled = false;

                        TabZETabSyncPlan.IsEnabled = false;
                        TabZETabWaWiDB.IsEnabled = false;
                    }
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Maintenance fields are saved when focus leaves them, not while typing, under the
        /// MAINTENANCE group.
        /// </summary>
        private void MaintenanceTyp_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MAINTENANCE);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// WPF raises SelectionChanged for selections set from code as well as by the user, so
        /// filling this combo box from code also reaches the save.
        /// </summary>
        private void cboEWS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Stores the chosen template's ID under the key held in the combo box's Tag, in the
        /// EMAILREMINDER group. The same handler can serve several combo boxes, each with its own
        /// Tag.
        /// </summary>
        private void cboReminder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cbo = (ComboBox)sender;
                // A cleared selection returns early without saving, so the stored template ID
                // stays as it was.
                if (cbo.SelectedItem == null) return;

                var template = (EmailTemplate)cbo.SelectedItem;
                // The Tag must be a string or null, or the cast throws and is logged. The ID is
                // stored as its string form.
                var ss = new SyncSetting(SyncSettingsTyp.EMAILREMINDER, 0, (string)cbo.Tag, template.ID.ToString());
                Facade.Instance.SaveSyncServiceSetting(ss);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Selecting an internal email template does two things: it shows the template text in the
        /// preview box and saves its ID under EMAIL_INTERNAL_TYP in the EXCHANGE group.
        /// </summary>
        private void cboInternalEmail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                if (cboInternalEmail.SelectedItem != null)
                {
                    var template = (EmailTemplate)cboInternalEmail.SelectedItem;
                    // Clearing the blocks before appending makes the preview replace the old text
                    // rather than add to it.
                    txtInternalMessage.Document.Blocks.Clear();
                    txtInternalMessage.AppendText(template.Template);

                    var ss = new SyncSetting(SyncSettingsTyp.EXCHANGE, 0, SyncSettingsEnum.EMAIL_INTERNAL_TYP.ToString(),
                                             template.ID.ToString());
                    Facade.Instance.SaveSyncServiceSetting(ss);
                }
                else
                {
                    // With no selection, only the preview is emptied; nothing is saved, so the
                    // previous template ID stays stored.
                    txtInternalMessage.Document.Blocks.Clear();
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Mirror of the internal template handler, for external emails, saved under
        /// EMAIL_EXTERN_TYP.
        /// </summary>
        private void cboExternallEmail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cboExternallEmail.SelectedItem != null)
                {
                    var template = (EmailTemplate)cboExternallEmail.SelectedItem;
                    txtExternalMessage.Document.Blocks.Clear();
                    txtExternalMessage.AppendText(template.Template);

                    var ss = new SyncSetting(SyncSettingsTyp.EXCHANGE, 0, SyncSettingsEnum.EMAIL_EXTERN_TYP.ToString(),
                                             template.ID.ToString());
                    Facade.Instance.SaveSyncServiceSetting(ss);
                }
                else
                {
                    txtExternalMessage.Document.Blocks.Clear();
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }


        /// <summary>
        /// Saved on focus loss. A C# enum cast does not check that the value matches a named
        /// member, so whatever fingerSettingsTyp holds is passed through as the group.
        /// </summary>
        private void FingerTyp_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The settings type here is taken from fingerSettingsTyp by casting, not from a
                // fixed SyncSettingsTyp member.
                SaveSyncServiceSetting(sender, (SyncSettingsTyp)fingerSettingsTyp);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        #endregion

        #region "PasswordBox Show/Hide"

        /// <summary>
        /// Shows the password only while the button is held down: the password is copied into a
        /// plain text box, which is swapped in for the PasswordBox. The Preview event is used
        /// because Button marks the bubbling MouseLeftButtonDown as handled. Hidden, unlike
        /// Collapsed, keeps the layout space, so the overlaid boxes do not shift.
        /// </summary>
        private void btnShowPass_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A sender that is not a Button gives null here, and the resulting exception is
                // logged. Names other than the two EWS buttons match no case and do nothing.
                switch ((sender as Button).Name)
                {
                    case "btnShowPasswordEWS1":
                        txtPasswordEWS1.Text = pwPasswordEWS1.Password;
                        txtPasswordEWS1.Visibility = Visibility.Visible;
                        pwPasswordEWS1.Visibility = Visibility.Hidden;
                        break;
                    case "btnShowPasswordEWS2":
                        txtPasswordEWS2.Text = pwPasswordEWS2.Password;
                        txtPasswordEWS2.Visibility = Visibility.Visible;
                        pwPasswordEWS2.Visibility = Visibility.Hidden;
                        break;
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Reverses the swap on release, so the PasswordBox is visible again and the plain text box
        /// is hidden.
        /// </summary>
        private void btnShowPass_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switch ((sender as Button).Name)
                {
                    case "btnShowPasswordEWS1":
                        txtPasswordEWS1.Visibility = Visibility.Hidden;
                        pwPasswordEWS1.Visibility = Visibility.Visible;
                        break;
                    case "btnShowPasswordEWS2":
                        txtPasswordEWS2.Visibility = Visibility.Hidden;
                        pwPasswordEWS2.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        #endregion

        private void btnAddExternalVariables_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The custom TimePicker gets the same Uid marker as the text boxes when its value changes.
        /// </summary>
        private void TimePicker_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((TimePicker)sender).Uid = "1";
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        private void dtpMornigAfternoonTime_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Time pickers are saved on focus loss under the EXCHANGE group, separately from the
        /// marker set while the value changes.
        /// </summary>
        private void TimePicker_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Edits which users have their personal calendar synced. Users whose status entry is
        /// checked are preselected in the dialog; after OK, only the differences are written.
        /// Example: checked {1,2,3}, dialog returns {2,3,4}: user 4 is set to true, user 1 to
        /// false, and users 2 and 3 are not touched.
        /// </summary>
        private void btnPersOptions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var lstStatus = Facade.Instance.GetCalendarStatus(CalendarTyp.Personal);
                // After this filter, lstStatus holds only checked entries. A user who has an
                // unchecked entry therefore counts as newly added below.
                lstStatus = lstStatus.Where(s => s.IsChecked).ToList();
                var checkedUsers = lstStatus.Select(m => m.UserId).ToList();

                var wnd = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT,
                    EnumAbtAuswahlHierarchischVisible.Off, EnumButtonsVisible.Off,
                    checkedUsers, null);

                // Setting Owner to the window that hosts this control ties the modal dialog to it,
                // so the dialog stays in front of that window.
                wnd.Owner = Window.GetWindow(this);
                var dlg = wnd.ShowDialog();
                // ShowDialog returns bool?, so a cancel (false) or a null result leaves every user
                // unchanged.
                if (dlg.HasValue && dlg.Value)
                {
                    foreach (var maId in wnd.ListOfUsersId)
                    {
                        // Turns sync on only for users who were not already checked, so unchanged
                        // users cause no facade call.
                        if (!lstStatus.Any(s => s.UserId == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetUserPersonalCalendarSync(maId, true);
                        }
                    }

                    // Turns sync off for users who were checked before but were deselected in the
                    // dialog.
                    foreach (var maId in checkedUsers)
                    {
                        if (!wnd.ListOfUsersId.Any(s => s == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetUserPersonalCalendarSync(maId, false);
                        }
                    }


                }

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Same diff over the team-leader calendar status, writing through
        /// SetUserMembersInPersonalCalendarSync instead.
        /// </summary>
        private void btnTeamLeaderOptions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var lstStatus = Facade.Instance.GetCalendarStatus(CalendarTyp.FromTeamleaders);
                lstStatus = lstStatus.Where(s => s.IsChecked).ToList();
                var checkedUsers = lstStatus.Select(m => m.UserId).ToList();

                var wnd = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT,
                    EnumAbtAuswahlHierarchischVisible.Off, EnumButtonsVisible.Off,
                    checkedUsers, null);

                wnd.Owner = Window.GetWindow(this);
                var dlg = wnd.ShowDialog();
                if (dlg.HasValue && dlg.Value)
                {
                    foreach (var maId in wnd.ListOfUsersId)
                    {
                        if (!lstStatus.Any(s => s.UserId == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetUserMembersInPersonalCalendarSync(maId, true);
                        }
                    }

                    foreach (var maId in checkedUsers)
                    {
                        if (!wnd.ListOfUsersId.Any(s => s == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetUserMembersInPersonalCalendarSync(maId, false);
                        }
                    }


                }

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Same diff again for public-calendar status, writing through SetExchangeSyncOwnInPublic.
        /// Example: checked {5}, dialog returns {} gives one call, for user 5 with false.
        /// </summary>
        private void btnPersInPublicOptions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var lstStatus = Facade.Instance.GetCalendarStatus(CalendarTyp.Public);
                lstStatus = lstStatus.Where(s => s.IsChecked).ToList();
                var checkedUsers = lstStatus.Select(m => m.UserId).ToList();

                var wnd = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT,
                    EnumAbtAuswahlHierarchischVisible.Off, EnumButtonsVisible.Off,
                    checkedUsers, null);

                wnd.Owner = Window.GetWindow(this);
                var dlg = wnd.ShowDialog();
                if (dlg.HasValue && dlg.Value)
                {
                    foreach (var maId in wnd.ListOfUsersId)
                    {
                        if (!lstStatus.Any(s => s.UserId == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetExchangeSyncOwnInPublic(maId, true);
                        }
                    }

                    foreach (var maId in checkedUsers)
                    {
                        if (!wnd.ListOfUsersId.Any(s => s == maId))
                        {
                            QuavaTor.Businnes.Facade.Instance.SetExchangeSyncOwnInPublic(maId, false);
                        }
                    }

                }

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
        
        /// <summary>
        /// Saves first, then gates the dependent deputy option. IsChecked is a bool?, so a null
        /// third state counts as unchecked and disables the child.
        /// </summary>
        private void chcSyncPersFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);

                if (chcSyncPersFolder.IsChecked == true)
                {
                    // Enabling or disabling the child does not change its checked state or its
                    // stored value; it only blocks or allows editing.
                    chkSynchronizeDeputyPersonal.IsEnabled = true;
                }
                else
                {
                    chkSynchronizeDeputyPersonal.IsEnabled = false;
                }

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Second level of the chain personal folder, then deputy, then deputy requests. Unchecking
        /// the top box disables only the deputy box, and the requests box keeps its own enabled
        /// state.
        /// </summary>
        private void chkSynchronizeDeputyPersonal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);

                if (chkSynchronizeDeputyPersonal.IsChecked == true)
                {
                    chkSynchronizeDeputyPersonalRequestToo.IsEnabled = true;
                }
                else
                {
                    chkSynchronizeDeputyPersonalRequestToo.IsEnabled = false;
                }

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
     
        /// <summary>
        /// When public-folder sync is off, the four dependent public options are disabled together;
        /// when it is on, they are enabled together.
        /// </summary>
        private void chkSyncPublicFolders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);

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

            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Team-leader sync gates its three scope options in the same save-then-toggle order.
        /// </summary>
        private void chkSyncTeamLeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);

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
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Generic EWS checkbox: saves under EXCHANGE with no dependent controls.
        /// </summary>
        private void CheckEWS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EXCHANGE);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// The same kind of checkbox save, under the CORE group.
        /// </summary>
        private void CheckKern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.CORE);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// The same kind of checkbox save, under the EMAILREMINDER group.
        /// </summary>
        private void CheckReminder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EMAILREMINDER);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Every radio button in the group writes the same key, so the last one clicked decides the
        /// stored value, which comes from that button's Tag string.
        /// </summary>
        private void sbtnTemLeaderGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var rbtn = (RadioButton)sender;      
                var ss = new SyncSetting(SyncSettingsTyp.EXCHANGE, 0, SyncSettingsEnum.TEAM_LEADER_GROUPPLANNER.ToString(), (string)rbtn.Tag);
                Facade.Instance.SaveSyncServiceSetting(ss);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Same pattern as the team-leader radio buttons, but with the
        /// CORE_TEAM_LEADER_GROUPPLANNER key, still under the EXCHANGE group.
        /// </summary>
        private void sbtnKernTemLeaderGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var rbtn = (RadioButton)sender;
                var ss = new SyncSetting(SyncSettingsTyp.EXCHANGE, 0, SyncSettingsEnum.CORE_TEAM_LEADER_GROUPPLANNER.ToString(), (string)rbtn.Tag);
                Facade.Instance.SaveSyncServiceSetting(ss);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
      
        private void chkSMTPSync_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// SMTP checkboxes are saved under the MORNING_AFTERNOON group, not under EXCHANGE.
        /// </summary>
        private void CheckSMTP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MORNING_AFTERNOON);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }

        private void cpEmailBGColor_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Replaces the email logo. The extension is the text after the last dot, lowercased, so
        /// "Logo.Final.JPG" gives "jpg". A path with no dot yields the whole path, which takes the
        /// fallback branches below. There is no try block here; exceptions go to the caller.
        /// </summary>
        private void SaveLogoToSQL(string filepath)
        {
            var fileparts = filepath.Split('.');
            var fileExt = fileparts[fileparts.Length - 1].ToLowerInvariant();
            // All EMAIL-context large data is deleted before the new image is read. If resizing or
            // reading then throws, the context is left without a logo.
            Facade.Instance.DeleteLargeDataOfTyp(BericteContextTyp.EMAIL);

            // svg and png files are stored as they are; every other extension first goes through
            // ResizePhotoToTemp, whose returned path is the one read.
            string path;
            if (fileExt == "svg" || fileExt == "png")
            {
              path = filepath;
            }
            else
            {

                path = FileUtil.ResizePhotoToTemp(filepath);
            }

           

            var ld = new LargeData();
            ld.BerichtTyp = (int)LargeDataTyp.LOGO;
            ld.name = "";
            ld.data = FileUtil.ImageToBytes(path);
            // OwnerId 0 and ContextTyp EMAIL match the context cleared above, so the stored logo
            // is the single EMAIL entry.
            ld.OwnerId = 0;
            ld.ContextTyp = BericteContextTyp.EMAIL;
            // Maps the extension to a file type. Example: "jpeg" gives JPG, "svg" gives SVG, and
            // any unlisted extension falls back to PNG.
            if (fileExt == "png")
            {
                ld.FileTyp = BerichteFileTyp.PNG;
            }
            else if (fileExt == "jpg" || fileExt == "jpeg")
            {
                ld.FileTyp = BerichteFileTyp.JPG;
            }
            else if (fileExt == "svg")
            {
                ld.FileTyp = BerichteFileTyp.SVG;
            }
            else
            {
                ld.FileTyp = BerichteFileTyp.PNG;

            }

            // The ID returned by the insert is written back onto ld.
            ld.dataId = Facade.Instance.LargeDataHinzufiagen(ld);

            // The preview is reloaded from the stored data rather than from the chosen file, so it
            // shows what was actually saved.
            SetMailLogo();
        }

        /// <summary>
        /// Uses the Windows Forms dialog. Only an OK result leads to a save, and exceptions from
        /// SaveLogoToSQL are logged here.
        /// </summary>
        private void btnSelectLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = "Image Files|*.jpg;*.jpeg;*.png;";
                ofd.RestoreDirectory = true;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {                    
                    SaveLogoToSQL(ofd.FileName);
                }
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
        /// <summary>
        /// Loads the stored logo and shows or hides the preview panel. A missing logo or missing
        /// data clears imgLogo and collapses the panel; a raster logo is decoded into imgLogo; for
        /// SVG with data, the panel is shown without imgLogo.Source being set in that branch.
        /// </summary>
        public void SetMailLogo()
        {
            try
            {
                var logo = Facade.Instance.GetLogoLargeData();


                if(logo != null)
                {
                    if (logo.FileTyp == BerichteFileTyp.SVG)
                    {
                        if(logo.data != null)
                        {
                            var svgstring = FileUtil.BytesTostring(logo.data);
                            PanelForLogo.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            imgLogo.Source = null;
                            PanelForLogo.Visibility = Visibility.Collapsed;
                        }
                    }

                    else if (logo.data != null)
                    {
                        // Non-SVG bytes are decoded with BytesToImage and become the image source.
                        var bi = FileUtil.BytesToImage(logo.data);
                        imgLogo.Source = bi;
                        
                        PanelForLogo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        imgLogo.Source = null;
                       
                        PanelForLogo.Visibility = Visibility.Collapsed;
                    }

                    
                }
                else
                {
                    imgLogo.Source = null;
                   
                    PanelForLogo.Visibility = Visibility.Collapsed;
                }

               


            }
            catch (Exception)
            {
                // Unlike the handlers above, this catch logs nothing; any failure simply clears
                // the image and hides the panel.
                imgLogo.Source = null;
                PanelForLogo.Visibility = Visibility.Collapsed;
            }


            
        }

        

        private void btnEditTemplate_Click(object sender, RoutedEventArgs e)
        {
         

            
        }

        private void btnSelectTemplate_Click(object sender, RoutedEventArgs e)
        {

            

        }

        /// <summary>
        /// A background color change is saved at once, under the MORNING_AFTERNOON group.
        /// </summary>
        private void cpEmailBGColor_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.MORNING_AFTERNOON);
            }
            catch (Exception exception)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.QuavaTor);
            }
        }
    }
}
