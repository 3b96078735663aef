/*
 * Manages security groups in one of two modes chosen by KontextTyp. In the Gruppe context it lists
 * all groups; in the User context it lists the groups attached to the user in UserId. On first
 * becoming visible it loads groups through Facade and binds lstvSicherGruppen to the shared
 * UserSicherheit instance. It also caches the current user's add, edit and delete permissions in
 * private flags. The button handlers create, delete, attach or detach groups through Facade, then
 * rebind the list and raise PropertyChanged so bindings on Sicherheit and BerectigungIsEnabled
 * refresh. Selection changes publish the chosen group to UserSicherheit and recompute which
 * buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Evrolor.Common.PersonalAkte;
using System.Linq;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabPersonalAkteSicherheit.xaml
    /// </summary>
    public partial class TabPersonalAkteSicherheit : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set at the end of a successful first load; after that, UserControl_IsVisibleChanged
        /// returns early.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Returns the process-wide UserSicherheit instance, so bindings reach its group list and
        /// selected group.
        /// </summary>
        public UserSicherheit Sicherheit
        {
            get
            {
                return UserSicherheit.SicherheitInstance;
            }

        }
        /// <summary>
        /// Defaults to User; the User branches read UserId.Value, which throws
        /// InvalidOperationException while UserId is null.
        /// </summary>
        public TabPersonalAkteSicherheitKontext KontextTyp { get; set; } = TabPersonalAkteSicherheitKontext.User;

        public TabPersonalAkteSicherheit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only string form of KontextTyp. A value that does not parse as an integer leaves
        /// 0, which is then cast to the enum; "1" becomes the member with value 1.
        /// </summary>
        public string KontextTypString
        {
            set
            {
                int dummy = 0;
                Int32.TryParse(value, out dummy); 
                KontextTyp = (TabPersonalAkteSicherheitKontext)dummy;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public System.Nullable<ulong> UserId
        {
            get { return (System.Nullable<ulong>)GetValue(UserIdProperty); }
            set { SetValue(UserIdProperty, value); }
        }

        public static readonly DependencyProperty UserIdProperty =
            DependencyProperty.Register("UserId", typeof(System.Nullable<ulong>), typeof(TabPersonalAkteSicherheit), new UIPropertyMetadata(null));

        /// <summary>
        /// Permission flags fetched from Facade on first load and reused whenever buttons are
        /// re-enabled; btnDeleteIsEnabled governs both the Delete and the Remove button.
        /// </summary>
        private bool btnAddIsEnabled;
        private bool btnDeleteIsEnabled;
        private bool btnEditIsEnabled;
        /// <summary>
        /// This class only ever sets it to true, on the first visible load; IsChanged exposes it
        /// read-only.
        /// </summary>
        public bool isChanged;
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }

        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Skips all loading when the control is rendered by the XAML designer.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                if (!(bool)e.NewValue)
                {
                    return;
                }
                if (isLoaded)
                {
                    return;
                }

                isChanged = true;

                // Runs in both contexts, before the context-specific setup below.
                Facade.Instance.LoadSicherGruppenAll();

                if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
                {
                    // In the Gruppe context the static user-group list is set to null; in the User
                    // context it is replaced by an empty list before LoadSicherGruppen runs for
                    // UserId.
                    SicherGruppe.UserSicherGruppen = null;
                    lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                    // Setting SelectedIndex raises SelectionChanged, which publishes the first
                    // group to Sicherheit.
                    lstvSicherGruppen.SelectedIndex = 0;
                }
                else if (KontextTyp == TabPersonalAkteSicherheitKontext.User)
                {

                    SicherGruppe.UserSicherGruppen = new List<SicherGruppe>();
                    Facade.Instance.LoadSicherGruppen(UserId.Value);
                    lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                    // In the User context a selection is only set when the user has at least one
                    // group.
                    if (Sicherheit.UserSicherGruppen.Count > 0)
                    {
                        lstvSicherGruppen.SelectedIndex = 0;
                    }
                }

                // Read once per control and kept in fields; Refresh and the selection handler
                // reuse them instead of asking Facade again.
                btnAddIsEnabled = Facade.Instance.KannIch_SicherProperty_Hinzufugen();
                btnEditIsEnabled = Facade.Instance.KannIch_SicherProperty_Andern();
                btnDeleteIsEnabled = Facade.Instance.KannIch_SicherProperty_Loschen();

                btnAdd.IsEnabled = btnAddIsEnabled;
                btnDelete.IsEnabled = btnDeleteIsEnabled;
                // Remove, which detaches a group from the user, shares the delete permission.
                btnRemove.IsEnabled = btnDeleteIsEnabled;

                NotifyPropertyChanged("Sicherheit");
                // Set only after everything succeeded; if an exception is logged, the next
                // visibility change retries the whole load.
                isLoaded = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Reloads the groups for the current context and rebinds the list. In the Gruppe context
        /// isFehler picks the selection: true selects the first group, false the last (with 4
        /// groups, index 3). The User context sets no selection. btnAdd is finally restored from
        /// the cached permission, undoing the disable that follows creating a group.
        /// </summary>
        public void Refresh(bool isFehler)
        {
            Facade.Instance.RemoveGruppe(0);

            if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
            {
                SicherGruppe.UserSicherGruppen = null;
                Facade.Instance.LoadSicherGruppenAll();

                // Assigning null first makes the ListView rebuild its items even when the same
                // list object is assigned again.
                lstvSicherGruppen.ItemsSource = null;
                lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                if (isFehler)
                {
                    lstvSicherGruppen.SelectedIndex = 0;
                }
                else
                {
                    // With an empty list this sets SelectedIndex to -1, which means no selection.
                    lstvSicherGruppen.SelectedIndex = Sicherheit.UserSicherGruppen.Count - 1;
                }
                NotifyPropertyChanged("Sicherheit");
            }
            else if (KontextTyp == TabPersonalAkteSicherheitKontext.User)
            {
                SicherGruppe.UserSicherGruppen = new List<SicherGruppe>();
                Facade.Instance.LoadSicherGruppen(UserId.Value);

                lstvSicherGruppen.ItemsSource = null;
                lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                NotifyPropertyChanged("Sicherheit");
            }

            btnAdd.IsEnabled = btnAddIsEnabled;
        }


        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// True only when a group is selected and the user may edit. In the Gruppe context that is
        /// any group except the one named SicherGruppe.adminGruppeName; in the User context only
        /// groups of type Eigen. The selection handler raises PropertyChanged for it on every
        /// selection change.
        /// </summary>
        public bool BerectigungIsEnabled
        {
            get
            {
                if (lstvSicherGruppen.SelectedItem == null)
                {
                    return false;
                }
                if (!btnEditIsEnabled)
                {
                    return false;
                }
                SicherGruppe g = (SicherGruppe)lstvSicherGruppen.SelectedItem;
                if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
                {
                    if (g.Name != SicherGruppe.adminGruppeName)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (g.Typ == SicherGruppeTyp.Eigen)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Delete is shown only in the Gruppe context, and Remove only outside it; both depend on
        /// KontextTyp alone.
        /// </summary>
        public Visibility VisibilityBtnDelete
        {
            get
            {
                if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility VisibilityBtnRemove
        {
            get
            {
                if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

#region btn

        /// <summary>
        /// In the Gruppe context this creates a new shared group from a name typed into a dialog.
        /// Otherwise it attaches one existing shared group to the user. Exceptions are logged.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (KontextTyp == TabPersonalAkteSicherheitKontext.Gruppe)
                {
                    WndTextHinzufugen wnd = new WndTextHinzufugen(SuiteI18N.Res("TxtNeueSicherGruppeName"), "", false) { Owner = Window.GetWindow(this) };
                    bool? b = wnd.ShowDialog();
                    // Anything but an explicit true result from the dialog aborts.
                    if (b == null || !(bool)b)
                    {
                        return;
                    }
                    string neuerName = wnd.txtText.Text.Trim();

                    // Names shorter than three characters after trimming are dropped without a
                    // message; "  ab " becomes "ab" and is rejected.
                    if (neuerName.Length < 3)
                    {
                        return;
                    }

                    if (SicherGruppe.AllSicherGruppen == null)
                    {
                        AppLogManager.Error("Fehler in Code");
                        return;
                    }
                    // The duplicate check ignores case: "Team" collides with an existing "TEAM",
                    // and the add is abandoned silently.
                    if (SicherGruppe.AllSicherGruppen.Exists(gruppe => gruppe.Name.ToUpper() == neuerName.ToUpper()))
                    {
                        return;
                    }
                 
                    // The new group is created as Gemeinsam and passed to FillKontextItem. The
                    // list is then rebound with its last entry selected, and btnAdd stays disabled
                    // until Refresh restores it.
                    SicherGruppe neueGruppe = new SicherGruppe(SicherGruppeTyp.Gemeinsam, neuerName, null, false);
                    Facade.Instance.FillKontextItem(neueGruppe, false);
                    lstvSicherGruppen.ItemsSource = null;
                    lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                    lstvSicherGruppen.SelectedIndex = Sicherheit.UserSicherGruppen.Count - 1;
                    btnAdd.IsEnabled = false;
                }
                else
                {
                    // Offers only Gemeinsam groups the user does not already have, compared by
                    // SicherGruppeId. If none remain or no UserId is set, the method returns
                    // without opening the dialog.
                    List<KeyValuePair<int, string>> keyList = new List<KeyValuePair<int, string>>();
                    foreach (SicherGruppe gruppe in SicherGruppe.AllSicherGruppen)
                    {
                        if (gruppe.Typ == SicherGruppeTyp.Gemeinsam)
                        {
                            if (!SicherGruppe.UserSicherGruppen.Any(g => g.SicherGruppeId == gruppe.SicherGruppeId))
                            {
                                keyList.Add(new KeyValuePair<int, string>(gruppe.SicherGruppeId, gruppe.Name));
                            }
                        }
                    }
                    if (keyList.Count == 0)
                    {
                        return;
                    }
                    if (UserId == null)
                    {
                        return;
                    }
                    WndSelectItemAusList wnd = new WndSelectItemAusList(keyList) { Owner = Window.GetWindow(this) };
                    bool? b = wnd.ShowDialog();
                    if (b == null || !(bool)b)
                    {
                        return;
                    }
                    // The chosen int from the selection dialog is passed to ConnectGruppeWithUser
                    // as the group id.
                    int gruppeId = wnd.Result;
                    Facade.Instance.ConnectGruppeWithUser(gruppeId);

                    lstvSicherGruppen.ItemsSource = null;
                    lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                    // After the rebind the first entry is selected, which raises SelectionChanged
                    // and updates the button states.
                    lstvSicherGruppen.SelectedIndex = 0;
                    NotifyPropertyChanged("Sicherheit");

                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation, with the group's name formatted into a localized question. On Yes
        /// it deletes the group and calls Refresh(false), which in the Gruppe context selects the
        /// last remaining group.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstvSicherGruppen.SelectedItem == null)
                {
                    return;
                }

                SicherGruppe g = (SicherGruppe)lstvSicherGruppen.SelectedItem;
                if (MessageBox.Show(String.Format(SuiteI18N.Res("DocSicherGruppeGeloschteFrage"), g.Name), SuiteI18N.Res("Programtitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Facade.Instance.DeleteGruppe(g.SicherGruppeId);
                    Refresh(false);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Detaches the selected group through RemoveGruppe without asking, then rebinds without
        /// reloading, so the list shows whatever Sicherheit.UserSicherGruppen holds afterwards.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstvSicherGruppen.SelectedItem == null)
                {
                    return;
                }

                SicherGruppe g = (SicherGruppe)lstvSicherGruppen.SelectedItem;
                Facade.Instance.RemoveGruppe(g.SicherGruppeId);

                lstvSicherGruppen.ItemsSource = null;
                lstvSicherGruppen.ItemsSource = Sicherheit.UserSicherGruppen;
                NotifyPropertyChanged("Sicherheit");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Publishes the selection to the shared UserSicherheit instance and derives the button
        /// states. Remove is allowed only for Gemeinsam groups, and Delete for any group but the
        /// admin-named one, both still capped by the cached delete permission. With nothing
        /// selected both are disabled. BerectigungIsEnabled is announced in every case.
        /// </summary>
        private void lstvSicherGruppen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstvSicherGruppen.SelectedItem != null)
                {
                    Sicherheit.UserSicherGruppeSelected = (SicherGruppe)lstvSicherGruppen.SelectedItem;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Sicherheit"));

                    SicherGruppe g = (SicherGruppe)lstvSicherGruppen.SelectedItem;
                    if (g.Typ == SicherGruppeTyp.Gemeinsam)
                    {
                        btnRemove.IsEnabled = btnDeleteIsEnabled;
                    }
                    else
                    {
                        btnRemove.IsEnabled = false;
                    }
                    if (g.Name == SicherGruppe.adminGruppeName)
                    {
                        btnDelete.IsEnabled = false;
                    }
                    else
                    {
                        btnDelete.IsEnabled = btnDeleteIsEnabled;
                    }
                }
                else
                {
                    btnDelete.IsEnabled = false;
                    btnRemove.IsEnabled = false;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BerectigungIsEnabled"));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
#endregion
    }
}
