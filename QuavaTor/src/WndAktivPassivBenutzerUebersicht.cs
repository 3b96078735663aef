/*
 * Shows the users returned by the license statistics in two grids, one for active and one for
 * passive users, split by each user's IsActive flag. When the window loads it fetches the users
 * through Facade and builds one display element per user from the formatted name and the full org
 * unit path. It then binds each list to its grid and sets localized headers for the second and
 * third columns. The OK button only closes the window, and neither grid selection handler does
 * anything.
 */
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Licence;
using Evrolor.Common;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs;
using Evrolor.Suite.Core.Services;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Properties;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndAktivPassivBenutzerUebersicht.xaml
    /// </summary>
    public partial class WndAktivPassivBenutzerUebersicht : Window
    {
        /// <summary>
        /// Holds the users from the last LoadListen call; each call replaces it rather than adding
        /// to it.
        /// </summary>
        List<User> alleUser = new List<User>();
        public WndAktivPassivBenutzerUebersicht()
        {
            InitializeComponent();
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void dgPassiveBenutzerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        
        }

        private void dgAktiveBenutzerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grids are filled before the screen-size adjustment runs.
            LoadListen();
            WpfScreen.SettingToSmallScreen(this);
        }

        private void LoadListen()
        {
            alleUser = Facade.Instance.GetUsersForLicenseStatistics();
            List<AktivePassiveBenutzerElement> aktivListe = new List<AktivePassiveBenutzerElement>();
            List<AktivePassiveBenutzerElement> passivListe = new List<AktivePassiveBenutzerElement>();

            // The foreach casts each User to AbsenceUser, so an element of any other type throws
            // InvalidCastException.
            foreach (EvroLor.Utils.AbsenceUser element in alleUser)
            {

                AktivePassiveBenutzerElement newUser = new AktivePassiveBenutzerElement();

                newUser.FullName = element.GetFormattedName(true);
                newUser.OrgUnit = element.OrgUnit.GetFullOrgUnitPath();

                // Every fetched user lands in exactly one of the two lists.
                if (element.IsActive)
                {
                    aktivListe.Add(newUser);
                }
                else
                {
                    passivListe.Add(newUser);
                }
            }

            dgAktiveBenutzerList.ItemsSource = aktivListe;
            // Headers are set by column index, so each grid needs at least three columns or the
            // indexer throws.
            dgAktiveBenutzerList.Columns[1].Header= SuiteI18N.Res("DialogBenutzerAktivPassivBezeichnung");
            dgAktiveBenutzerList.Columns[2].Header = SuiteI18N.Res("DialogBenutzerAktivPassivAbteilung");


            dgPassiveBenutzerList.ItemsSource = passivListe;
            dgPassiveBenutzerList.Columns[1].Header = SuiteI18N.Res("DialogBenutzerAktivPassivBezeichnung");
            dgPassiveBenutzerList.Columns[2].Header = SuiteI18N.Res("DialogBenutzerAktivPassivAbteilung");


        }
    }
}
