/*
 * Options dialog with two check boxes exposed as bool properties, which the caller can set before
 * showing and read afterwards. The constructor copies the main window's language edit mode into
 * IsLanguageEditMode. That setter shows or hides every ButtonLanguageEdit in the window's logical
 * tree. Clicking such a button opens a BearbeitenSprache editor for the name held in the button's
 * Tag, unless UserSettings reports that one is already open.
 */
using EvroLor.Utils.Data.BL;
using System;
using System.Windows;
using QuavaTor.Services;
using System.Windows.Controls;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interactions logic for WndPersonalStaerkeOptionen.xaml
    /// </summary>
    public partial class WndPersonalStaerkeOptionen : Window
    {
        #region Felder

        private MainWindow mainWindow;

        #endregion

        #region Konstruktoren
        public WndPersonalStaerkeOptionen()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
            // Needs InitializeComponent first so the buttons exist. Also needs the main window to
            // be a MainWindow, otherwise mainWindow is null here.
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
        }

        #endregion

        #region Eigenschaften

        public bool AppliedEntries
        {
            get
            {
                // IsChecked.Value throws if the box is in the indeterminate (null) state.
                return chkAppliedEntries.IsChecked.Value;
            }
            set
            {
                chkAppliedEntries.IsChecked = value;
            }
        }

        public bool HalfDayEntries
        {
            get
            {
                return chkHalfEntries.IsChecked.Value;
            }
            set
            {
                chkHalfEntries.IsChecked = value;
            }
        }

        public Visibility IsLanguageEditMode
        {
            // The getter returns the main window's mode. The setter only changes button visibility
            // and stores nothing.
            get => mainWindow.IsLanguageEditMode;
            set
            {
                foreach (var colChild in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    colChild.Visibility = value;
                }
            }
        }

        #endregion


        #region Buttons

        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A value of 0 counts as no language editor open; any other value shows a hint
                // instead of a second editor.
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    var bembtn = sender as ButtonLanguageEdit;
                    var name = (string)bembtn.Tag;
                    BearbeitenSprache wnd = new BearbeitenSprache(name);
                    wnd.ShowDialog();
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Errors, for example a sender that is not a ButtonLanguageEdit, are only logged.
                AppLogManager.Error(ex);
            }
        }
        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult; the caller reads the check box properties after
            // the dialog closes.
            this.Close();
        }
    }
}
