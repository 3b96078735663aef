/*
 * Builds a tree from the units the logged-in user is authorised for and shows it with its root
 * expanded. It then expands every ancestor of the unit given in OrgUnitID and selects that unit.
 * OK assigns the employee in UserID to the selected unit. The caller sets both properties before
 * the window loads, because Window_Loaded reads OrgUnitID.
 */
using System;
using System.Windows;
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Services;

namespace QuavaTor.MWTabs.Tools
{
    /// <summary>
    /// Puts an employee into another department: the units the logged-in user may see, the
    /// employee's current one (OrgUnitID) selected; OK makes the chosen unit the employee's unit.
    /// </summary>
    public partial class AbteilungsAuswahl : Window
    {
        private OrgUnitVM rootVM;

        public ulong UserID { get; set; }

        public int OrgUnitID { get; set; }

        public AbteilungsAuswahl()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                rootVM = VariousServices.GetTreeOrgUnitVM(Facade.Instance.GetAuthOrgUnits());
                rootVM.IsExpanded = true;
                tvAbteilungen.Items.Add(rootVM);
                // When the lookup returns null, only the root stays expanded and nothing is
                // selected.
                OrgUnitVM current = rootVM.FindOrganisationalUnit(OrgUnitID);
                // Starts at the parent, so the selected unit's own children stay collapsed while
                // every ancestor up to the root opens.
                for (OrgUnitVM node = current != null ? current.Parent : null; node != null; node = node.Parent)
                {
                    node.IsExpanded = true;
                }
                if (current != null)
                {
                    current.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only logged; the dialog stays open with whatever was already
                // added to the tree.
                AppLogManager.Error(ex);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OrgUnitVM selected = tvAbteilungen.SelectedItem as OrgUnitVM;
                // Without a selection, OK does nothing and the dialog stays open.
                if (selected == null)
                {
                    return;
                }
                // The unit is stored as an ordinary user membership; DialogResult is set only
                // after this call returns, so a failure leaves the dialog open and shows the
                // message.
                Facade.Instance.SetUserOrganisationalUnit(UserID, selected.UnitID, UnitUserType.User, 0, 0, false);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
