/*
 * Dialog that shows an RTF document embedded as an application resource. The user accepts or
 * declines it, and the choice is returned through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;

namespace QuavaTor
{
    /// <summary>
    /// Interactions logic for WndReleaseUpdateZE.xaml
    /// </summary>
    public partial class WndReleaseUpdateZE : Window
    {
        #region Felder

        private MainWindow mainWindow;

        #endregion

        #region Konstruktoren

        public WndReleaseUpdateZE()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        #endregion


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The pack URI points to a resource built into the application. Any failure while
                // loading is only logged and leaves the box as it was.
                var contentInfo = Application.GetResourceStream(new Uri("pack://application:,,,/EULA_UM-ZE_2017-06.rtf"));
                // Selecting everything first makes Load replace the whole content instead of
                // inserting at the caret.
                this.richTextBox.SelectAll();
                this.richTextBox.Selection.Load(contentInfo.Stream, DataFormats.Rtf);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // True means accepted; setting DialogResult closes the modal dialog.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // False means declined and also closes the dialog.
            DialogResult = false;
        }
    }
}
