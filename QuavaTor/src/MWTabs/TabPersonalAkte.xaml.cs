/*
 * Shows a personnel file's folder tree and the files of the selected folder, inside the
 * WndMitarbeiter window found among the open windows at construction. Nothing loads until the
 * control first becomes visible. Then shared properties load once per owning window, the folder
 * tree once per control instance, and the KannSicherPropertyLesen binding is told to re-read. The
 * security button opens a modal dialog for the employee that the owning window holds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evrolor.WPF.Controls;
using Evrolor.Common.PersonalAkte;
using System.ComponentModel;
using System.Windows.Input;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabPersonalAkte.xaml
    /// </summary>
    public partial class TabPersonalAkte : UserControl, INotifyPropertyChanged
    {
        private WndMitarbeiter mitarbeiterWindow;
        /// <summary>
        /// Guards the one-time folder-tree load, so showing the tab again does not add the two root
        /// folders a second time.
        /// </summary>
        private bool isLoaded = false;

        public TabPersonalAkte()
        {
            this.InitializeComponent();
            // With several WndMitarbeiter windows open, the field keeps the last one enumerated;
            // with none, it stays null.
            foreach (Window win in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                mitarbeiterWindow = (WndMitarbeiter)win;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Evaluated on every read and not cached, so bindings see a new value only when
        /// PropertyChanged is raised for this name.
        /// </summary>
        public bool KannSicherPropertyLesen
        {
            get
            {
                // A logged user with ID 0 may always read. Anyone else needs read permission on
                // SicherProperty.SicherPropertys.
                if (((User)Facade.Instance.GetLoggedUser()).ID == 0)
                {
                    return true;
                }
                return UserSicherheit.SicherheitInstance.IstErlaubt(SicherProperty.SicherPropertys, Berechtigungen.Lesen);
            }
        }

        private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tvFoldersTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Clearing first leaves the file list empty when the tree loses its selection.
            lstvFiles.ItemsSource = null;
            if (tvFoldersTree.SelectedItem == null)
            {
                return;
            }
            // The cast throws if a tree item is not a Folder.
            Folder f = (Folder)tvFoldersTree.SelectedItem;
            lstvFiles.ItemsSource = f.Listakte;
        }

        private void lstvFiles_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnSiherHeit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is modal and owned by the window containing this control, and is
                // opened for the ID of the employee held by the owning window.
                UserPersonalAkteSicherheit wnd = new UserPersonalAkteSicherheit(((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID)
                {
                    Owner = Window.GetWindow(this)
                };
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only becoming visible triggers loading; hiding does nothing.
                if (!(bool)e.NewValue)
                {
                    return;
                }
                // The flag lives on the owning window, so this load runs once per window rather
                // than once per control.
                if (!mitarbeiterWindow.IsLoggedPersonalAkteLoaded)
                {
                    Facade.Instance.LoadProperties();
                    mitarbeiterWindow.IsLoggedPersonalAkteLoaded = true;
                }
                if (!isLoaded)
                {
                    // Loads the shared folder tree for the edited employee, then adds both static
                    // root folders to the tree.
                    Facade.Instance.LoadTreeFolder(FolderTyp.Gemeinsam, ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID);
                    tvFoldersTree.Items.Add(Folder.GemeinsamFolder);
                    tvFoldersTree.Items.Add(Folder.IndividualFolder);
                    // Raised here so bindings re-read KannSicherPropertyLesen after the loads
                    // above.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KannSicherPropertyLesen"));
                    // Set only after everything succeeded; after an exception, the next time the
                    // control becomes visible the load is retried.
                    isLoaded = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
