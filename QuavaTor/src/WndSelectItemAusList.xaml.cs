/*
 * Modal picker dialog that shows caller-supplied key/text pairs in a list box and enables the
 * accept button only while an item is selected. Accepting by button or double-click sets
 * DialogResult to true, and the caller then reads the chosen key from Result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndSelectItemAusList.xaml
    /// </summary>
    public partial class WndSelectItemAusList : Window
    {
        /// <summary>
        /// List For Select
        /// </summary>
        private List<KeyValuePair<int, string>> ListForSelect { get; set; } = new List<KeyValuePair<int, string>>();

        public WndSelectItemAusList(List<KeyValuePair<int, string>> listForSelect)
        {
            InitializeComponent();

            // Liste Wird übergeben
            ListForSelect = listForSelect;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Bound on Loaded using the caller's own list instance, so the items appear only once
            // the window has loaded.
            listBoxForSelect.ItemsSource = ListForSelect;
        }

        public int Result
        {
            get
            {

                // Nothing selected yields 0, the same value an item with key 0 would give.
                if (listBoxForSelect.SelectedItem == null)
                    return 0;

                // The unboxing cast holds because every bound item is a KeyValuePair<int, string>.
                return ((KeyValuePair<int, string>)listBoxForSelect.SelectedItem).Key;
            }
        }

        /// <summary>
        /// Btn Click Event - Auswahl übernehmen und schließen
        /// </summary>
        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void listBoxForSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBoxForSelect.SelectedItem == null)
            {
                bntUebernehmen.IsEnabled = false;
                return;
            }

            bntUebernehmen.IsEnabled = true;

        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, so no Close call
            // is needed here.
            DialogResult = false;
        }

        private void listBoxForSelect_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
