/*
 * Shows and saves the global ZE_DISABLE_SKIP_SELECTION parameter. The host calls
 * UcSettingsUpdateLoaded to set the checkbox from the stored value, and clicking the checkbox
 * marks it as changed. btnSave_Click checks the caller's rights and writes "1" or "0" only if the
 * value was changed. It then queues a settings sync entry.
 */
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaction logic for ucSettingsUpdate.xaml
    /// </summary>
    public partial class ucSettingsUpdate : UserControl
    {
        public bool isNewUser = true;

        /// <summary>
        /// Taken from the application's main window at construction; btnSave_Click requires its li
        /// member to be non-null.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Tracks whether the checkbox was clicked since the control last loaded, so an unchanged
        /// value is not written or synced.
        /// </summary>
        bool isDisableSkipSelectionChanged = false;

        public ucSettingsUpdate()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        public void UcSettingsUpdateLoaded()
        {
            if (!isNewUser) return;
            isNewUser = false;

            string DISABLE_SKIP_SELECTION = Facade.Instance.GetGlobalParameter("ZE_DISABLE_SKIP_SELECTION", true);

            // Only the exact value "1" checks the box; a missing value or any other text leaves it
            // as it was.
            if (!string.IsNullOrWhiteSpace(DISABLE_SKIP_SELECTION) && DISABLE_SKIP_SELECTION == "1") checkDisableSkipProjects.IsChecked = true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs a Facade instance, a non-null li on the main window and global-settings
            // admin rights; otherwise only a no-permission message is shown.
            if (Facade.Instance != null && mainWindow.li != null && Facade.Instance.LoggedUserMayAdminGlobalSettings())
            {
                try
                {
                    if (isDisableSkipSelectionChanged)
                    {
                        if (checkDisableSkipProjects.IsChecked == true)
                        {
                            Facade.Instance.SetGlobalParameter("ZE_DISABLE_SKIP_SELECTION", "1");
                        }
                        else
                        {
                            Facade.Instance.SetGlobalParameter("ZE_DISABLE_SKIP_SELECTION", "0");
                        }
                        isDisableSkipSelectionChanged = false;
                        // Queues a sync entry of type Einstellungen with subtype 3, only after a
                        // changed value was written.
                        SyncManager.UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.Einstellungen, SubTyp = 3 }, 0);
                    }

                    // Shown even when nothing had changed and so nothing was written.
                    MessageBox.Show(SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isDisableSkipSelectionChanged = false;
        }

        private void checkDisableSkipProjects_Click(object sender, RoutedEventArgs e)
        {
            isDisableSkipSelectionChanged = true;
        }
    }
}
