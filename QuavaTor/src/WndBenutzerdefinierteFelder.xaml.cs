/*
 * Lists the custom fields of one calendar entry type and manages them in a dialog. New and edit
 * open WndBenutzerdefinierteFeld, while delete, move up and move down change only the in-memory
 * list udfListVM and the pending-deletion list. Each of these actions sets isChanged_Position.
 * Accept then deletes the queued fields, renumbers the rest 1..n by Position and stores each one
 * through Facade. Cancel closes without storing anything. Positions are 1-based, and the delete
 * and move commands keep them contiguous. CalType must be set before loading, because both the
 * field list and the title come from it.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Properties;
using Evrolor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndBenutzerdefinierteFelder.xaml
    /// </summary>
    public partial class WndBenutzerdefinierteFelder : Window
    {
        private MainWindow mainWindow;
        //Properties
        private CalendarEntryType _calType;
        public CalendarEntryType CalType
        {
            set { _calType = value; }
            get { return _calType; }
        }

        public bool ShowTypeProperties { get; set; } = true;
        private CustomFieldList udfList = new CustomFieldList();
        /// <summary>
        /// Fields shown in lstCustomFields; replaced on load with the list from Facade.
        /// </summary>
        public ObservableCollection<FeldBenutzerdefiniert> udfListVM = new ObservableCollection<FeldBenutzerdefiniert>();
        /// <summary>
        /// Fields removed from the view but not yet deleted in storage; cleared after saving.
        /// </summary>
        public ObservableCollection<FeldBenutzerdefiniert> udfListForDelete = new ObservableCollection<FeldBenutzerdefiniert>();

        public WndBenutzerdefinierteFelder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updated from the selection-changed handler; the up and down commands act on it.
        /// </summary>
        private FeldBenutzerdefiniert selectedFeld;
        /// <summary>
        /// Set by every new, edit, delete and move action; SaveCustomField writes nothing while it
        /// is false.
        /// </summary>
        private bool isChanged_Position = false;
        /// <summary>
        /// Record which dialog opened last, so InitListView knows whether to refresh the view or
        /// append the returned field.
        /// </summary>
        private bool isEditFelder;
        private bool isNewFelder;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.mainWindow = Application.Current.MainWindow as MainWindow;

            udfListVM = Facade.Instance.GetUserDefinedFields(_calType.ID);
            lstCustomFields.ItemsSource = udfListVM;
            this.Title = _calType.AbsName;

            WpfScreen.SettingToSmallScreen(this);
            // Reset after loading so that only later user actions count as changes.
            isChanged_Position = false;

        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveCustomField()
        {

            if (isChanged_Position)
            {
                // Queued deletions are sent before the remaining fields are stored.
                foreach (FeldBenutzerdefiniert del in udfListForDelete)
                {
                    Facade.Instance.DeleteCustomFields(del);
                }

                // Renumbers in Position order and stores every field, changed or not; positions 1,
                // 3, 4 become 1, 2, 3.
                int i = 1;
                foreach (FeldBenutzerdefiniert l in udfListVM.OrderBy(l => l.Position))
                {
                    if (l.Position != i)
                        l.Position = i;

                    Facade.Instance.SetCustomField(l);
                    i++;
                }
                udfListForDelete.Clear();
                isChanged_Position = false;
            }


        }

        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            SaveCustomField();
            this.Close();
        }

        private void NewFelder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NewFelder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The change flag is set before the dialog opens, so a cancelled dialog still causes a
            // save on accept.
            isChanged_Position = true;
            WndBenutzerdefinierteFeld wndBenutzerFeld = new WndBenutzerdefinierteFeld();
            wndBenutzerFeld.CalendarEntryType = this._calType;
            isNewFelder = true;
            isEditFelder = false;
            wndBenutzerFeld.onSaved += new SelectionChangedEventHandler(InitListView);
            wndBenutzerFeld.Owner = System.Windows.Window.GetWindow(this);
            wndBenutzerFeld.ShowDialog();
        }

        private void EditFelder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lstCustomFields != null && lstCustomFields.SelectedItem != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void EditFelder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            isChanged_Position = true;
            WndBenutzerdefinierteFeld wndBenutzerFeld = new WndBenutzerdefinierteFeld();
            wndBenutzerFeld.CalendarEntryType = this._calType;
            // The selected field object itself is handed over, so the dialog edits it in place and
            // InitListView only has to rebind the view.
            wndBenutzerFeld.UserDefinedField = (FeldBenutzerdefiniert)lstCustomFields.SelectedItem;
            isEditFelder = true;
            isNewFelder = false;
            wndBenutzerFeld.onSaved += new SelectionChangedEventHandler(InitListView);
            wndBenutzerFeld.Owner = System.Windows.Window.GetWindow(this);
            wndBenutzerFeld.ShowDialog();
        }

        private void DeleteFelder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lstCustomFields != null && lstCustomFields.SelectedItem != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void DeleteFelder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            isChanged_Position = true;
            FeldBenutzerdefiniert selectedFeld = (FeldBenutzerdefiniert)lstCustomFields.SelectedItem;
            // The field is queued for deletion in storage on accept and removed from the view now.
            udfListForDelete.Add(selectedFeld);
            udfListVM.Remove(selectedFeld);
            // Closes the gap left by the deletion; deleting position 2 of 1, 2, 3 leaves 1, 3,
            // which become 1, 2.
            int i = 1;
            foreach (FeldBenutzerdefiniert l in udfListVM.OrderBy(l => l.Position))
            {
                if (l.Position != i)
                    l.Position = i;
                i++;
            }
        }

        private void InitListView(object sender, RoutedEventArgs e)
        {
            EvroLor.AbsenceManagement.CustomField field = (EvroLor.AbsenceManagement.CustomField)sender;

            if (isEditFelder)
            {
                // Setting ItemsSource to null and back forces the view to redisplay the field that
                // was edited in place.
                lstCustomFields.ItemsSource = null;
                lstCustomFields.ItemsSource = udfListVM;
            }
            if (isNewFelder)
            {
                // The new field goes last with Position Count + 1, which is 4 when three fields
                // exist.
                FeldBenutzerdefiniert newFeld = new FeldBenutzerdefiniert(field, "");
                newFeld.Position = udfListVM.Count + 1;
                udfListVM.Add(newFeld);
            }

        }

        private void lstCustomFields_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same command as the edit action.
            CustomCommands.EditFelder.Execute(sender, this);
        }

        private void UpLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Moving up is allowed only for a selected field that is not already at position
                // 1.
                if (selectedFeld != null && lstCustomFields.SelectedItem != null && selectedFeld.Position > 1)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;

            }
            catch (Exception ex)
            {
                // A failure is logged and CanExecute keeps its default value.
                AppLogManager.Error(ex);
            }
        }

        private void UpLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                isChanged_Position = true;
                // Swaps Position with the field one above and moves that field one index down, so
                // a selected field at 3 goes to 2 and the other goes to 3; collection order and
                // positions stay in step only if they matched before.
                int i = selectedFeld.Position;

                foreach (FeldBenutzerdefiniert feld in udfListVM)
                {
                    if (feld.Position == i - 1) //vorherige
                    {
                        feld.Position = i;
                        selectedFeld.Position = i - 1;
                        udfListVM.Move(udfListVM.IndexOf(feld), (udfListVM.IndexOf(feld) + 1));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DownLeaders_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Moving down is allowed only while the selected field's Position is below the
                // number of fields.
                if (selectedFeld != null)
                    if (lstCustomFields.SelectedItem != null && selectedFeld.Position < udfListVM.Count)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                else
                    e.CanExecute = false;

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DownLeaders_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                isChanged_Position = true;
                // Mirrors the up move: the field one below takes the selected position, the
                // selected field goes one lower, and the other field moves one index up.
                int i = selectedFeld.Position;

                foreach (FeldBenutzerdefiniert feld in udfListVM)
                {
                    if (feld.Position == i + 1)
                    {
                        feld.Position = i;
                        selectedFeld.Position = i + 1;
                        udfListVM.Move(udfListVM.IndexOf(feld), (udfListVM.IndexOf(feld) - 1));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstCustomFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView view = (ListView)sender;
                FeldBenutzerdefiniert selectedField = (FeldBenutzerdefiniert)view.SelectedItem;
                // A cleared selection stores null here, which disables the up and down commands.
                this.selectedFeld = selectedField;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
