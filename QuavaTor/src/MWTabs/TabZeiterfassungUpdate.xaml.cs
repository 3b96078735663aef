/*
 * Edits and shows the network update settings for the time-tracking product, all kept as named
 * global parameters through Facade.Instance. On load the control registers itself in
 * TabZeiterfassungUpdateStatic and, once a user is logged in, LoadZEUpdateSettings fills the
 * checkboxes and text boxes and reads the version found at the network path. Saving writes four
 * settings back after a permission check, while releasing separately records the shown network
 * version, the user and a timestamp. The release button's caption and colour carry the release
 * state, and the release click reads the caption to skip an already released version.
 */
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.Utils;
using QuavaTor.Businnes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuavaTor.MWTabs
{
    public partial class TabZeiterfassungUpdate : UserControl
    {
        MainWindow mainWindow;

        public TabZeiterfassungUpdate()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            // The release button stays disabled until LoadZEUpdateSettings finds a network
            // version.
            btnReleaseVersionZE.IsEnabled = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This runs before the design-mode and login checks, so the static slot points at
                // this instance even when nothing gets loaded; an instance loaded later replaces
                // it.
                TabZeiterfassungUpdateStatic.tabZeiterfassungUpdate = this;

                if (DesignerProperties.GetIsInDesignMode(this)) return;
                // Without a logged-in user no global parameters are read, and the controls keep
                // their XAML defaults.
                if (!mainWindow.IsLoggedIn()) return;

                btnReleaseVersionZE.IsEnabled = false;
                LoadZEUpdateSettings();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void btnNetworkPathZE_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = null;
                // Cancelling the dialog leaves the current path unchanged; a chosen path only goes
                // into the text box here and reaches the global parameters when Speichern is
                // clicked.
                System.Windows.Forms.FolderBrowserDialog openFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                if (openFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    path = openFolderDialog.SelectedPath;
                else return;

                // The chosen folder is passed through FileUtil.GetUNCPath before it is displayed,
                // so the returned form is what gets saved.
                txtLocalPathZE.Text = EvroLor.Utils.FileUtil.GetUNCPath(path);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void btnReleaseVersionZE_Click(object sender, RoutedEventArgs e)
        {
            // The button caption doubles as state: once it reads the released text, a click does
            // nothing, so the same version is not written again.
            if (btnReleaseVersionZE.Content.ToString() != "Version ist Freigegeben")
            {
                if (Facade.Instance != null && mainWindow.li != null)
                {
                    // Releasing is allowed when the logged-in user's ID is 0 or the user holds
                    // UM4Right.AllRights; saving uses the same check.
                    if (Facade.Instance.GetLoggedUser().ID == 0 || Facade.Instance.HatRecht(Evrolor.Common.Core.UM4Right.AllRights))
                    {
                        WndReleaseUpdateZE wnd = new WndReleaseUpdateZE();
                        // Parameters are written only when the confirmation window returns true;
                        // closing it any other way changes nothing.
                        if (wnd.ShowDialog() == true)
                        {
                            // The released version is the text in txtNetworkVersionZE, which
                            // LoadZEUpdateSettings later compares against this stored value; the
                            // date uses the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss.
                            Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_VERSION", txtNetworkVersionZE.Text);
                            Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_USER", Facade.Instance.GetLoggedUser().ID.ToString());
                            Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_DATE", DateTime.Now.ToString("s"));

                            // After this caption change, further clicks do nothing until
                            // LoadZEUpdateSettings resets the caption.
                            btnReleaseVersionZE.Content = "Version ist Freigegeben";
                            btnReleaseVersionZE.Background = new SolidColorBrush(Colors.Green);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgUserHasNoPermission"));
                    }
                }
                else
                {
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgUserHasNoPermission"));
                }
            }
        }


        /// <summary>
        /// Reads the update parameters and the network version and derives the release button state
        /// from them. Only a value of exactly "1" checks a box; anything else, including null,
        /// leaves it unchecked.
        /// </summary>
        public void LoadZEUpdateSettings()
        {
            var autoUpdate = Facade.Instance.GetGlobalParameter("ZE_AUTO_UPDATE", true);
            var localUpdate = Facade.Instance.GetGlobalParameter("ZE_NETWORK_UPDATE", true);
            var path = Facade.Instance.GetGlobalParameter("ZE_NETWORK_UPDATE_PATH", true);
            var param = Facade.Instance.GetGlobalParameter("ZE_NETWORK_UPDATE_PARAMETER", true);

            // The controls are reset first, so values from an earlier load do not survive when a
            // parameter is now blank; txtSetupParamZE is handled separately below.
            checkAutoUpdateZE.IsChecked = false;
            checkLocalUpdateZE.IsChecked = false;
            txtLocalPathZE.Text = null;

            if (!string.IsNullOrWhiteSpace(autoUpdate) && autoUpdate == "1")
            {
                checkAutoUpdateZE.IsChecked = true;
            }
            if (!string.IsNullOrWhiteSpace(localUpdate) && localUpdate == "1")
            {
                checkLocalUpdateZE.IsChecked = true;
            }
            if (!string.IsNullOrWhiteSpace(path))
            {
                txtLocalPathZE.Text = path;
            }
            if (!string.IsNullOrWhiteSpace(param))
            {
                txtSetupParamZE.Text = param;
            }
            // The default setup parameter is applied only when neither a path nor a parameter is
            // stored.
            if (string.IsNullOrWhiteSpace(path) && string.IsNullOrWhiteSpace(param))
            {
                txtSetupParamZE.Text = "/qb+!";
            }

            // Version() is 0.0, which the comparison below treats as no network version; it stays
            // 0.0 when no path is stored.
            Version netVersion = new Version();

            if (!string.IsNullOrWhiteSpace(path))
            {
                string versionInfo;
                netVersion = NetworkVersion.GetVersion(path, out versionInfo);
                txtNetworkVersionZE.Text = netVersion.ToString();
            }

            btnReleaseVersionZE.Content = "Version freigeben";

            // Example: a stored release of 4.1.0 and a network version of 4.2.0 turn the button
            // red with white text, while equal strings turn it green with the released caption.
            // Both cases enable the button; 0.0 disables it and turns it gray.
            if (netVersion != new Version())
            {
                if (Facade.Instance.GetGlobalParameter("ZE_NETWORK_UPDATE_VERSION", true) != txtNetworkVersionZE.Text)
                {
                    btnReleaseVersionZE.Background = new SolidColorBrush(Colors.Red);
                    btnReleaseVersionZE.Foreground = new SolidColorBrush(Colors.White);
                }
                else
                {
                    btnReleaseVersionZE.Background = new SolidColorBrush(Colors.Green);
                    btnReleaseVersionZE.Foreground = new SolidColorBrush(Colors.Black);
                    btnReleaseVersionZE.Content = "Version ist Freigegeben";
                }
                btnReleaseVersionZE.IsEnabled = true;
            }
            else
            {
                btnReleaseVersionZE.IsEnabled = false;
                btnReleaseVersionZE.Background = new SolidColorBrush(Colors.Gray);
                btnReleaseVersionZE.Foreground = new SolidColorBrush(Colors.Black);
            }
        }


        /// <summary>
        /// Writes the two checkbox flags as "1" or "0", and the path and setup parameter as text,
        /// storing blank text as an empty string. IsChecked is nullable, so an indeterminate box
        /// counts as "0". Returns true only when the permission check passed and all four values
        /// were written; otherwise it shows a message and returns false.
        /// </summary>
        private bool SpeichernZEUpdateSettings()
        {
            bool markeiert = false;

            if (Facade.Instance != null && mainWindow.li != null)
            {
                if (Facade.Instance.GetLoggedUser().ID == 0 || Facade.Instance.HatRecht(Evrolor.Common.Core.UM4Right.AllRights))
                {
                    if (checkAutoUpdateZE.IsChecked == true)
                    {
                        Facade.Instance.SetGlobalParameter("ZE_AUTO_UPDATE", "1");
                    }
                    else
                    {
                        Facade.Instance.SetGlobalParameter("ZE_AUTO_UPDATE", "0");
                    }

                    if (checkLocalUpdateZE.IsChecked == true)
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE", "1");
                    }
                    else
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE", "0");
                    }

                    if (!string.IsNullOrWhiteSpace(txtLocalPathZE.Text))
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_PATH", txtLocalPathZE.Text);
                    }
                    else
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_PATH", "");
                    }

                    if (!string.IsNullOrWhiteSpace(txtSetupParamZE.Text))
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_PARAMETER", txtSetupParamZE.Text);
                    }
                    else
                    {
                        Facade.Instance.SetGlobalParameter("ZE_NETWORK_UPDATE_PARAMETER", "");
                    }

                    markeiert = true;
                }
                else
                {
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgUserHasNoPermission"));
                }
            }
            else
            {
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgUserHasNoPermission"));
            }

            return markeiert;
        }


        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A false result has already shown the permission message, so only success gets a
                // second message.
                if (SpeichernZEUpdateSettings())
                {
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"));
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Opens the update window for the time-tracking product as a modal child of the window
            // hosting this tab.
            WndUpdate wndUp = new WndUpdate(EvroLor.Utils.ProduktList.ZEITERFASSUNG)
            {
                Owner = Window.GetWindow(this),
            };

            wndUp.ShowDialog();
        }
    }

    /// <summary>
    /// Holds the most recently loaded TabZeiterfassungUpdate so that code without a reference to
    /// the tab can reach it; it is null until the first Loaded event.
    /// </summary>
    public static class TabZeiterfassungUpdateStatic
    {
        public static TabZeiterfassungUpdate tabZeiterfassungUpdate { get; set; }
    }
}
