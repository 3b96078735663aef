/*
 * Loads, edits and saves the suite's update settings, which are stored as global parameters
 * through Facade.Instance. It also lets a permitted user release the version found at a network
 * update path. UserControl_Loaded registers the instance in TabSuiteEinstellungenStatic and, once
 * a user is logged in, calls LoadSuiteUpdateSettings. That method fills the check boxes and text
 * boxes and colors the release button by comparing the network version with the last released one.
 * The button's Content text doubles as its state: the release handler does nothing once it reads
 * "Version ist Freigegeben". Saving and releasing share one permission check, and saving does not
 * write the released version.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using EvroLor.UserManagement;
using UM = EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using Evrolor.Common.Core;
using Evrolor.Common;
using EvroLor.Utils.Data.BL;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabSuiteEinstellungen.xaml
    /// </summary>
    public partial class TabSuiteEinstellungen : UserControl
    {
        #region interne Attribute
        /// <summary>
        /// Supplies the login state and the li value used by the permission checks below.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private DispatcherTimer serviceTimerZE = new DispatcherTimer();
        private DispatcherTimer serviceTimerUM = new DispatcherTimer();
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        public TabSuiteEinstellungen()
        {
            InitializeComponent();
            // Starts disabled. It is enabled only when LoadSuiteUpdateSettings finds a non-zero
            // network version, or when CheckNetWorkUpdate sees auto-update ticked with a path
            // entered.
            btnReleaseVersionUM.IsEnabled = false;
        }
        #endregion
        #region Methoden
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registered before the design-mode and login checks, so the static holder points
                // at this instance even when loading stops early.
                TabSuiteEinstellungenStatic.tabSuiteEinstellungen = this;
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // Without a login no settings are read, and the controls keep their XAML defaults.
                if (!mainWindow.IsLoggedIn())
                {
                    return;
                }
                btnReleaseVersionUM.IsEnabled = false;
                LoadSuiteUpdateSettings();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        public void LoadSuiteUpdateSettings()
        {
            // Each setting comes back as a string; the two update flags below count as on only
            // when the value is exactly "1".
            string auto = Facade.Instance.GetGlobalParameter("SUITE_AUTO_UPDATE", true);
            string network = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE", true);
            string netPath = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_PATH", true);
            string netSetupParam = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_PARAMETER", true);
            #region neuere Version
            string messageVersion = Facade.Instance.GetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.SHOW_MSG_NEWER_VERSION), true);
            // Any value other than "0", including an empty one, ticks the box, so this message
            // defaults to on while the two update flags default to off.
            if (messageVersion != "0")
            {
                this.checkMsgNeuereVersion.IsChecked = true;
            }
            else
            {
                this.checkMsgNeuereVersion.IsChecked = false;
            }
            #endregion
            #region AutoUpdate
            // Reset first so that a reload drops earlier values before the stored ones are
            // applied.
            this.checkAutoUpdateUM.IsChecked = false;
            this.checkLocalUpdateUM.IsChecked = false;
            this.txtLocalPathUM.Text = null;
            if (!String.IsNullOrWhiteSpace(auto))
            {
                if (auto == "1")
                    this.checkAutoUpdateUM.IsChecked = true;
            }
            if (!String.IsNullOrWhiteSpace(network))
            {
                if (network == "1")
                    this.checkLocalUpdateUM.IsChecked = true;
            }
            if (!String.IsNullOrWhiteSpace(netPath))
                this.txtLocalPathUM.Text = netPath;
            // A blank stored parameter falls back to "/qb+!" here, so saving an empty field and
            // reloading shows this default again.
            if (!String.IsNullOrWhiteSpace(netSetupParam))
                this.txtSetupParamUM.Text = netSetupParam;
            else
                this.txtSetupParamUM.Text = "/qb+!";
            // new Version() is 0.0 and serves as the "no version found" marker tested below; it
            // stays 0.0 when no path is set.
            Version networkVersion = new Version();
            if (!String.IsNullOrWhiteSpace(netPath))
            {
                string msg = string.Empty;
                // The message returned in msg is not used; only the version is displayed.
                networkVersion = EvroLor.Utils.Data.Utils.NetworkVersion.GetVersion(netPath, out msg);
                this.txtNetworkVersionUM.Text = networkVersion.ToString();
            }

            btnReleaseVersionUM.Content = "Version freigeben";
            if (networkVersion != new Version())
            {
                if (Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_VERSION", true) != this.txtNetworkVersionUM.Text)
                {
                    btnReleaseVersionUM.Background = new SolidColorBrush(Colors.Red); ;
                    btnReleaseVersionUM.Foreground = new SolidColorBrush(Colors.White); ;
                }
                else
                {
                    btnReleaseVersionUM.Background = new SolidColorBrush(Colors.Green);
                    btnReleaseVersionUM.Foreground = new SolidColorBrush(Colors.Black); ;
                    // btnReleaseVersionUM_Click compares against this exact text to skip a second
                    // release.
                    btnReleaseVersionUM.Content = "Version ist Freigegeben";
                }
                btnReleaseVersionUM.IsEnabled = true;
            }
            else
            {
                // With no readable version the button turns gray and keeps whatever enabled state
                // it already had.
                txtNetworkVersionUM.IsEnabled = false;
                btnReleaseVersionUM.Background = new SolidColorBrush(Colors.Gray);
                btnReleaseVersionUM.Foreground = new SolidColorBrush(Colors.Black);
            }
            #endregion
        }
        /// <summary>
        /// Cancelling the folder dialog leaves the path unchanged; a chosen folder is shown in the
        /// form returned by FileUtil.GetUNCPath.
        /// </summary>
        private void btnNetworkPathUM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = null;
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    path = dlg.SelectedPath;
                else
                    return;
                txtLocalPathUM.Text = EvroLor.Utils.FileUtil.GetUNCPath(path);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnReleaseVersionUM_Click(object sender, RoutedEventArgs e)
        {
            // Compares against the label set by LoadSuiteUpdateSettings or below, so an already
            // released version is ignored without a message.
            if (btnReleaseVersionUM.Content.ToString() != "Version ist Freigegeben")
            {
                // Requires Facade.Instance and mainWindow.li to be non-null, plus a logged user
                // with ID 0 or the UM4Right.UPDATE right; anyone else gets the no-permission
                // message.
                if (Facade.Instance != null && mainWindow.li != null
                    && (Facade.Instance.GetLoggedUser().ID == 0 || Facade.Instance.HatRecht(UM4Right.UPDATE)))
                {
                    WndReleaseUpdateZE release = new WndReleaseUpdateZE();
                    // Parameters are written only when the confirmation dialog returns true;
                    // closing it any other way changes nothing.
                    if (release.ShowDialog() == true)
                    {
                        Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_VERSION", txtNetworkVersionUM.Text);
                        Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_USER", Facade.Instance.GetLoggedUser().ID.ToString());
                        // Stored in the sortable "s" pattern in local time, without an offset.
                        Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_DATE", DateTime.Now.ToString("s"));
                        btnReleaseVersionUM.Content = "Version ist Freigegeben";
                        btnReleaseVersionUM.Background = new SolidColorBrush(Colors.Green); ;
                    }
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
                }
            }
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The success message appears only when saving passed the permission check; a
                // refused save shows its own message inside the call.
                if (SpeichernSuiteUpdateSettings())
                {
                    MessageBox.Show(SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"));
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Returns true after writing all five parameters, or false when the permission check
        /// fails, in which case nothing is written. Storing the released network version is left to
        /// btnReleaseVersionUM_Click.
        /// </summary>
        private bool SpeichernSuiteUpdateSettings()
        {
            bool speicherung = false;
            if (Facade.Instance != null && mainWindow.li != null
                && (Facade.Instance.GetLoggedUser().ID == 0 || Facade.Instance.HatRecht(UM4Right.UPDATE)))
            {
                // IsChecked == true treats an unset (null) state as off, so it is stored as "0".
                if ((this.checkMsgNeuereVersion.IsChecked == true))
                {
                    Facade.Instance.SetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.SHOW_MSG_NEWER_VERSION), "1");
                }
                else
                {
                    Facade.Instance.SetGlobalParameter(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.UM4GlobaleEinstellung.SHOW_MSG_NEWER_VERSION), "0");
                }
                #region Local Update
                if ((this.checkAutoUpdateUM.IsChecked == true))
                {
                    Facade.Instance.SetGlobalParameter("SUITE_AUTO_UPDATE", "1");
                }
                else
                {
                    Facade.Instance.SetGlobalParameter("SUITE_AUTO_UPDATE", "0");
                }

                if ((this.checkLocalUpdateUM.IsChecked == true))
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE", "1");
                }
                else
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE", "0");
                }
                // Whitespace-only text is stored as an empty string rather than as typed.
                if (!String.IsNullOrWhiteSpace(txtLocalPathUM.Text))
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_PATH", this.txtLocalPathUM.Text);
                }
                else
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_PATH", "");
                }
                if (!String.IsNullOrWhiteSpace(txtSetupParamUM.Text))
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_PARAMETER", this.txtSetupParamUM.Text);
                }
                else
                {
                    Facade.Instance.SetGlobalParameter("SUITE_NETWORK_UPDATE_PARAMETER", "");
                }
                speicherung = true;
                #endregion
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            }

            return speicherung;

        }

        private void txtLocalPathUM_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void txtLocalPathUM_LostFocus(object sender, RoutedEventArgs e)
        {
            Console.WriteLine(txtLocalPathUM.Text);
            // Re-evaluates whether the release button may be enabled once the path field loses
            // focus.
            CheckNetWorkUpdate("Suite");
        }

        /// <summary>
        /// Enables the release button when auto-update is ticked and the path text is non-empty,
        /// counting whitespace-only text as non-empty. It never disables the button.
        /// </summary>
        private bool CheckNetWorkUpdate(string programm)
        {
            bool retVal = false;
            if (checkAutoUpdateUM.IsChecked == true && txtLocalPathUM.Text.Length > 0)
                btnReleaseVersionUM.IsEnabled = true;
            return retVal;
        }


        #endregion
    }
}
