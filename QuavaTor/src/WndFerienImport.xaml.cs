/*
 * Shows a list of downloadable holiday lists and lets the user tick entries and install them. On
 * load, the service is given a download location and file, and the list it reads is bound to the
 * list box. Every checkbox click, including select-all and select-none, recomputes whether the
 * install button is enabled. Installing downloads only the ticked entries into dateListCollection
 * and then closes the window, so the caller reads the result after the window has closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using QuavaTor.Businnes.Service;
using EvroLor.Utils;

namespace QuavaTor
{
    /// <summary>
    /// Interactievie-logica voor WndFerienImport.xaml
    /// </summary>
    public partial class WndFerienImport : Window
    {
        private const string downLoadURL = "http://updates.example/updates/um4/datebars/";
        private const string downLoadFile = "list.txt";

        private List<FerienImport> ferienImportList = new List<FerienImport>();

        private DateListService dateListService = new DateListService();
        public bool hasChecked = false;
        public DateListCollection dateListCollection;
        public WndFerienImport()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both values are assigned before ReadDownLoadList is called.
            dateListService.DownLoadUrl = downLoadURL;
            dateListService.DownLoadFile = downLoadFile;
            ferienImportList = dateListService.ReadDownLoadList();
            this.lstFerienListe.ItemsSource = ferienImportList;
        }

        private void chkChecked_click(object sender, RoutedEventArgs e)
        {
            BtnInstallierenEnabled();
        }

        private void btnInstallieren_Click(object sender, RoutedEventArgs e)
        {
            List<FerienImport> lst = ferienImportList.FindAll(x => x.Checked == true);
            // This is the only assignment, so closing with btnClose leaves dateListCollection
            // null.
            dateListCollection = dateListService.DownLoadFerien(lst);
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void chkAllesAuswaehlen_click(object sender, RoutedEventArgs e)
        {
            FerienListeCheckAll(true);
        }


        private void chkNichtsAuswaehlen_click(object sender, RoutedEventArgs e)
        {
            FerienListeCheckAll(false);
        }

        private void FerienListeCheckAll(bool ischecked)
        {
            foreach (FerienImport ferien in ferienImportList)
            {
                ferien.Checked = ischecked;
            }
            // Assigning the same list again would not refresh the view, so setting null first
            // forces the list box to rebind and show the new Checked values.
            lstFerienListe.ItemsSource = null;
            lstFerienListe.ItemsSource = ferienImportList;
            BtnInstallierenEnabled();
        }

        private void BtnInstallierenEnabled()
        {
            // The button is enabled only when at least one entry is ticked, so an empty list keeps
            // it disabled.
            btnInstallieren.IsEnabled = (ferienImportList.FindAll(x => x.Checked == true).Count()) > 0;
        }

    }
}
