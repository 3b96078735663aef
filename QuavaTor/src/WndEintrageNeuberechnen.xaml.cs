/*
 * Dialog that asks whether existing entries should be recalculated and exposes the choice through
 * Result as a RewriteSelection. Continue maps the checked radio button to RewriteNone or
 * RewriteAll and closes the window, after which the caller reads Result. Language-edit buttons
 * follow the main window's mode.
 */
using System.Windows;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.WPF.Controls;
using QuavaTor.Services;


namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndEintrageNeuberechnen.xaml
    /// </summary>
    public partial class WndEintrageNeuberechnen : Window
    {
        MainWindow mainWindow;
        /// <summary>
        /// Holds the enum default until btnContinue_Click assigns it, and keeps it when neither
        /// rbNone nor rbAll is checked.
        /// </summary>
        RewriteSelection result;

        public WndEintrageNeuberechnen()
        {
            InitializeComponent();
            // The main window is captured here in the constructor, so IsLanguageEditMode can be
            // read before the window has loaded.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Result das aufrufende Fenster aufnehmen 
        /// </summary>
        public RewriteSelection Result
        {
            get { return result; }
        }

        public Visibility IsLanguageEditMode
        {


            get
            {
                return mainWindow.IsLanguageEditMode;
            }
            set
            {
                // Applies the value to every ButtonLanguageEdit in the logical tree.
                var buttons = GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this);
                foreach (ButtonLanguageEdit b in buttons)
                {
                    b.Visibility = value;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    return;

                // Pushes the main window's mode onto this window's language buttons.
                this.IsLanguageEditMode = mainWindow.IsLanguageEditMode;
            }
        }


        private void rbSelected_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                // IsChecked is a nullable bool, so it is compared with true; a null or false state
                // falls through to the next test.
                if (rbNone.IsChecked == true)
                {
                    result = RewriteSelection.RewriteNone;
                }
                else if (rbAll.IsChecked == true)
                {
                    result = RewriteSelection.RewriteAll;
                }
                // Closes whether or not a choice was recorded.
                Close();
            }
        }

        /// <summary>
        /// XAML-Bulk-Serienänderung --> Aufruf mit Tag steht im xaml-Code
        /// - Eventhandleranweisung anpassen bzw. einfügen in xaml-Code in jedem xaml-Label 
        ///   <ci:ButtonLanguageEdit ... myClick="mybtnBezeihnung_myClick">
        /// - TextBlock gegen Button austauschen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            // The language editor opens only when this setting is 0; otherwise a message is shown.
            // The button's Tag holds the resource key.
            if (UserSettings.onloneEditLanguagWnd == 0)
            {
                BearbeitenSprache wnd = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
                wnd.ShowDialog();
            }
            else
            {
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

        }
    }
}
