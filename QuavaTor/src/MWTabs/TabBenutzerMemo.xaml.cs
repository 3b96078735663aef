/*
 * A tab that shows an employee's memo as a private and a public part and records whether either
 * part was edited. On its first load it reads the memo from an open WndMitarbeiter window, splits
 * it at the "<PUBLIC>" marker and fills the two text boxes. Text edits then set isChangedMemo.
 */
using EvroLor.UserManagement;
using QuavaTor;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Reflection.Emit;
using System.Timers;

using MainWindow = QuavaTor.MainWindow;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabBenutzerMemo.xaml
    /// </summary>
    public partial class TabBenutzerMemo : UserControl
    {

        private MainWindow mainWindow;
        private WndMitarbeiter mitarbeiterWindow;

        private bool loaded = false;
        public bool isChangedMemo = false;

        public TabBenutzerMemo()
        {
            InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            // The loop keeps the last open WndMitarbeiter. If none is open the field stays null,
            // and SetUIDataTab would then fail on load.
            foreach (Window item in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                mitarbeiterWindow = item as WndMitarbeiter;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DesignerProperties.GetIsInDesignMode(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the tab is shown again, so the guard keeps edits from
            // being overwritten by the stored memo.
            if (loaded)
            {
                return;
            }
            SetUIDataTab();
            loaded = true;
            // Filling the text boxes raises TextChanged, which sets the flag, so it is cleared
            // after filling.
            isChangedMemo = false;
        }

        /// <summary>
        /// Wird durch LOADED ausgelöst
        /// </summary>
        public void SetUIDataTab()
        {
            //get data from memo by splitting on common
            var words = System.Text.RegularExpressions.Regex.Split(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Memo, "<PUBLIC>").ToList();

            //words: first part is the private memo, second part the public memo
            txtPrivate.Text = words.Count >= 1 ? words[0] : "";
            // For "a<PUBLIC>b" the parts are "a" and "b". Without the marker there is one part, so
            // the public box stays empty. Text after a second marker is not shown.
            txtPublic.Text = words.Count >= 2 ? words[1] : "";
            txtUrlExample.Text = "Url example: <url>http://www.musterfirma.example</url>";
        }

        #region text changed events

        private void txtPrivate_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit, including a programmatic one, marks the memo as changed.
            isChangedMemo = true;
        }

        private void txtPublic_TextChanged(object sender, TextChangedEventArgs e)
        {
            isChangedMemo = true;
        }


        #endregion

    }
}
