/*
 * Dialog for creating or editing a group and its member assignments. The constructor loads the
 * group by Id or starts a new one with Id 0, and Window_Loaded fills the name, comment, type combo
 * and member list. Members are added and edited through the WndGruppenMitarbeiterBearbeiten child
 * dialog and its IsSaveGruppenMitarbeiter event, and removed directly. All three actions only
 * stage changes in pending lists while the bound list shows the result. SaveGruppe runs from
 * either save button or the closing prompt: it writes the group first, then the staged additions,
 * deletions and edits, clears caches, raises IsSaveGruppe and reloads the main grid when members
 * changed.
 */
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Services;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DBCache = EvroLor.CommonDatabase.DBCache;

namespace QuavaTor
{
    public partial class WndGruppe : Window
    {
        #region Fields

        /// <summary>
        /// The main window found at construction. Its language edit mode, connection and login
        /// state gate this dialog, and its masterTabUM grid is reloaded after member assignments
        /// change.
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Members added in this dialog but not yet written. SaveGruppe assigns each one to the
        /// group and then empties the list. Deleting an entry that is still here only removes it
        /// from this list instead of queuing a delete.
        /// </summary>
        private ObservableCollection<GruppenMitarbeiter> newErmitteltGruppeMitarbeiter { get; set; } = new ObservableCollection<GruppenMitarbeiter>();
        private GruppenMitarbeiter newErmitteltGruppeMit = new GruppenMitarbeiter();
        /// <summary>
        /// Stored members removed in the dialog. SaveGruppe unassigns them in one call and empties
        /// the list only when that call reports success.
        /// </summary>
        private ObservableCollection<GruppenMitarbeiter> deleteErmitteltGruppeMitarbeiter = new ObservableCollection<GruppenMitarbeiter>();
        /// <summary>
        /// Members changed in the child dialog. On save they are written one by one through
        /// MitarbeiterGruppeAendern, and then the list is cleared.
        /// </summary>
        private ObservableCollection<GruppenMitarbeiter> editErmitteltGruppeMitarbeiter { get; set; } = new ObservableCollection<GruppenMitarbeiter>();

        /// <summary>
        /// The collection bound to the list view, so it shows the staged state including pending
        /// additions and removals. It stays null until Window_Loaded passes its connection and
        /// login checks.
        /// </summary>
        public ObservableCollection<GruppenMitarbeiter> ermitteltGruppeMitarbeiter;
        /// <summary>
        /// The group being edited. Id 0 marks one that has not been stored yet, and SaveGruppe
        /// replaces it with the Id returned by the facade.
        /// </summary>
        public Gruppe gruppe;
        /// <summary>
        /// Follows the list view selection and is null when nothing is selected, which disables the
        /// edit and delete commands.
        /// </summary>
        private GruppenMitarbeiter selectedGruppenMitarbeiter;
        /// <summary>
        /// Localized type names in the order of Enum.GetValues, without Unbestimmt. On save, combo
        /// index i is read as enum value i + 1; on load, the index is set from value - 1.
        /// </summary>
        List<string> listGruppenTypen = new List<string>();
        /// <summary>
        /// Marks edits to name, comment or type. It is reset after Window_Loaded fills the fields,
        /// because setting them fires the change handlers, and again after each save.
        /// </summary>
        bool IsSomethingChanged;

        /// <summary>
        /// The column currently sorted and the arrow adorner drawn on it; both are replaced on
        /// every header click.
        /// </summary>
        GridViewColumnHeader listViewSortCol;
        SortAdorner listViewSortAdorner;
        int cboGruppenTypenSelectedIndex;

        /// <summary>
        /// Dieses Ereignis wird ausgelöst, wenn es Saven.
        /// </summary>
        public event RoutedEventHandler IsSaveGruppe;

        #endregion

        #region Properties

        /// <summary>
        /// The getter mirrors the main window. The setter applies the visibility to every
        /// ButtonLanguageEdit in the logical tree and also, by name, to the six column-header label
        /// buttons.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get
            {
                return mainWindow.IsLanguageEditMode;
            }

            set
            {
                foreach (ButtonLanguageEdit be in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    be.Visibility = value;
                }

                btnDialogGruppeListVornameLbl.Visibility = value;
                btnDialogGruppeListNachnameLbl.Visibility = value;
                btnDialogGruppeListPersonalnummerLbl.Visibility = value;
                btnDialogGruppeListAbteilungLbl.Visibility = value;
                btnDialogGruppeListDatumVonLbl.Visibility = value;
                btnDialogGruppeListDatumBisLbl.Visibility = value;
            }
        }

        #endregion

        #region Constructor and Shutdown

        /// <summary>
        /// A gruppenId of 0 opens an empty new group; any other value loads the stored group.
        /// Exceptions are only logged, so the window can still be built with gruppe left null.
        /// </summary>
        public WndGruppe(ulong gruppenId)
        {
            try
            {
                InitializeComponent();

                mainWindow = Application.Current.MainWindow as MainWindow;

                if (gruppenId != 0)
                {
                    gruppe = Facade.Instance.GetGruppe(gruppenId);
                    isNewGruppe = false;
                }
                else
                {
                    gruppe = new Gruppe();
                    gruppe.Id = 0;
                    isNewGruppe = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region Private MEthods
        /// <summary>
        /// True only while gruppe has never been stored. SaveGruppe clears it right after the
        /// facade call, so every later save treats the group as existing.
        /// </summary>
        bool isNewGruppe;

        /// <summary>
        /// Schichtenmodul RecalcTab
        /// aktualisiert ggf. die workdays shadow Tabelle
        /// </summary>
        private void RecalculateWorkdayShadowTable(ObservableCollection<GruppenMitarbeiter> grupMitarbeiter)
        {
            // The shadow table is only touched when the shift module is active and the group is a
            // Zeitarbeitgruppe; every other combination returns without a call.
            if (!GlobalCache.Instance.IsSchichtenModulAktiv) return;

            if (gruppe.Typ != GruppenTyp.Zeitarbeitgruppe) return;

            // isNewGruppe is cleared once SaveGruppe has written the group, before its members.
            if (isNewGruppe) return;

            // One facade call per member, keyed by KtxId, so a batch of five members causes five
            // updates.
            foreach (var m in grupMitarbeiter)
            {
                Facade.Instance.UpdateWorkDaysShadowTable(m.KtxId);
            }
        }

        /// <summary>
        /// Writes the group first so a new group gets an Id, then applies staged additions,
        /// deletions and edits in that order. A refused deletion throws after the group and the
        /// additions are already stored. The deletion and edit lists then stay filled, so a later
        /// save sends them again.
        /// </summary>
        private void SaveGruppe()
        {
            gruppe.Bezeichnung = txtGruppeName.Text;
            // Combo index plus one gives the enum value: index 0 is saved as value 1, and index 2
            // as value 3.
            gruppe.Typ = (GruppenTyp)(cboGruppenTypen.SelectedIndex + 1);
            gruppe.Kommentar = txtGruppeKomentar.Text;
            // For a new group, the returned Id is what the member assignments below refer to.
            gruppe.Id = Facade.Instance.GruppeErstellenAendern(gruppe);
            isNewGruppe = false;
            // Taken from the displayed list, which already includes staged additions and excludes
            // staged removals.
            gruppe.Anzahl = ermitteltGruppeMitarbeiter.Count;

            bool gruppeInUseChanged = false;

            #region Zuordnung
            if (newErmitteltGruppeMitarbeiter.Count > 0)
            {
                // Fixed arguments for every assignment: multiple entries are allowed, with no
                // location or department restriction.
                bool multipleEntriesAllowed = true;
                int? standortId = null;
                int? abteilungsId = null;

                ObservableCollection<Mitarbeiter> newGruppenMitarbeiter = new ObservableCollection<Mitarbeiter>();
                foreach (GruppenMitarbeiter g in newErmitteltGruppeMitarbeiter)
                {
                    // The collection is refilled with a single member per call, so each assignment
                    // carries that member's own validity dates, VersatzAmEnde and Prioritaet.
                    newGruppenMitarbeiter.Clear();
                    newGruppenMitarbeiter.Add(g);
                    Facade.Instance.MitarbeiterGruppeZuordnen(gruppe.Id, newGruppenMitarbeiter, g.GueltigVon, g.GueltigBis, multipleEntriesAllowed,
                                                                 standortId, abteilungsId,
                                                                 g.VersatzAmEnde,
                                                                 g.Prioritaet
                                                                 );
                    DBCache.Instance.DelGruppenMa(g.ID);
                }

                // Schichtenmodul RecalcTab...,  aktualisiert ggf. die workdays shadow Tabelle
                RecalculateWorkdayShadowTable(newErmitteltGruppeMitarbeiter);

                gruppeInUseChanged = true;
                newErmitteltGruppeMitarbeiter.Clear();
            }
            #endregion

            #region Löschen
            if (deleteErmitteltGruppeMitarbeiter.Count > 0)
            {
                // A false result means the removal was refused. The exception then carries the
                // message key and the group name, and it propagates to the calling button or
                // closing handler, which logs it.
                bool mitarbeiterZugeordnet = Facade.Instance.MitarbeiterGruppeNichtZuordnen(deleteErmitteltGruppeMitarbeiter);
                if (mitarbeiterZugeordnet)
                {
                    //zur Sicherheit die Caches löschen
                    foreach (var g in deleteErmitteltGruppeMitarbeiter)
                    {
                        DBCache.Instance.DelGruppenMa(g.ID);
                    }

                    // Schichtenmodul RecalcTab...,  aktualisiert ggf. die workdays shadow Tabelle
                    RecalculateWorkdayShadowTable(deleteErmitteltGruppeMitarbeiter);

                    gruppeInUseChanged = true;
                    deleteErmitteltGruppeMitarbeiter.Clear();
                }
                else
                {
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("MsgMitarbeiterNichtLöschbarInGruppe", gruppe.Bezeichnung.ToString());
                }

            }
            #endregion

            #region bearbeiten
            if (editErmitteltGruppeMitarbeiter.Count > 0)
            {
                foreach (GruppenMitarbeiter g in editErmitteltGruppeMitarbeiter)
                {
                    Facade.Instance.MitarbeiterGruppeAendern(g);
                    DBCache.Instance.DelGruppenMa(g.ID);
                }

                // Schichtenmodul RecalcTab..., aktualisiert ggf. die workdays shadow Tabelle
                RecalculateWorkdayShadowTable(editErmitteltGruppeMitarbeiter);

                gruppeInUseChanged = true;
                editErmitteltGruppeMitarbeiter.Clear();
            }
            #endregion

            // Cleared on every save, even when only the name, comment or type changed.
            GlobalCache.Instance.globalGruppeCache.Clear();

            // Raised after the members are written, with null event arguments.
            IsSaveGruppe?.Invoke(this, null);

            // The grid reload runs only when member assignments were added, removed or edited, not
            // for name, comment or type changes alone.
            if (gruppeInUseChanged)
            {
                // damit die Gruppen in den UM-Karteikarten Alarm, Bilddrucker und E-Mail
                // auch auf dem aktuellen Stand sind
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, new List<ExterneChangedVariant>() { ExterneChangedVariant.All });
            }

            // Reset last, so the flag stays set if any step above throws and closing still asks
            // about saving.
            IsSomethingChanged = false;
        }

        private void SetWindowTitle()
        {
            // The resource text is a format string whose {0} receives the current name.
            Title = string.Format(SuiteI18N.Res("DialogGruppeTitle"), txtGruppeName.Text);
        }

        /// <summary>
        /// Rebuilds the combo items. ItemsSource is detached first and reassigned at the end
        /// because a plain List raises no change notifications, so the combo only sees the refilled
        /// list on reassignment.
        /// </summary>
        private void filGruppenTypen()
        {
            listGruppenTypen.Clear();
            cboGruppenTypen.ItemsSource = null;

            foreach (GruppenTyp t in Enum.GetValues(typeof(GruppenTyp)))
            {
                if (t != GruppenTyp.Unbestimmt)
                {
                    string res = EnumUtil.Description(t);

                    // The resource key is TabGruppenCboItem plus the enum description; when the
                    // lookup returns null, the description itself is shown.
                    string language = SuiteI18N.Res($"TabGruppenCboItem{res}");

                    if (language != null)
                    {
                        listGruppenTypen.Add(language);
                    }
                    else
                    {
                        listGruppenTypen.Add(res);
                    }
                }
            }

            cboGruppenTypen.ItemsSource = listGruppenTypen;
        }
        #endregion

        #region Events
        /// <summary>
        /// Early returns in the designer, without a connection or without a login leave
        /// ermitteltGruppeMitarbeiter null and the fields empty.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Im Designer nichts ausführen
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                if (!mainWindow.connected) return;
                if (!mainWindow.IsLoggedIn()) return;

                IsLanguageEditMode = mainWindow.IsLanguageEditMode;

                if (gruppe.Id != 0)
                {
                    ermitteltGruppeMitarbeiter = Facade.Instance.ErmittleZugeordneteMitarbeiter(gruppe.Id);
                }
                else
                {
                    ermitteltGruppeMitarbeiter = new ObservableCollection<GruppenMitarbeiter>();
                    // Only a new group needs this call; for a stored group, setting
                    // txtGruppeName.Text below raises TextChanged, which sets the title.
                    SetWindowTitle();
                }
                lstvGruppeMitarbeiter.ItemsSource = ermitteltGruppeMitarbeiter;

                filGruppenTypen();
                // Inverse of the save mapping: a stored type with value 1 selects index 0.
                cboGruppenTypen.SelectedIndex = (int)gruppe.Typ - 1;
                txtGruppeName.Text = gruppe.Bezeichnung;
                txtGruppeKomentar.Text = gruppe.Kommentar;

                // Filling the fields above fired the change handlers, which set the flag; clearing
                // it here keeps an untouched dialog from asking to save.
                IsSomethingChanged = false;

                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The window closes only if the save completes. The staged lists are then empty and the
        /// flag is clear, so Window_Closing closes without a prompt. On failure, the exception is
        /// logged and the dialog stays open.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor waitCursor = new WaitCursor())
                {
                    SaveGruppe();
                }
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves and keeps the dialog open. Because the save empties the staged lists, a later save
        /// sends only changes made afterwards.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor waitCursor = new WaitCursor())
                {
                    SaveGruppe();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The clicked button's Tag is passed as the text key to edit. The editor opens only when
        /// UserSettings.onloneEditLanguagWnd is 0; any other value shows a message instead.
        /// </summary>
        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    BearbeitenSprache editLanguageFEdit = new BearbeitenSprache((string)((sender as ButtonLanguageEdit).Tag));
                    editLanguageFEdit.ShowDialog();
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtGruppeName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                SetWindowTitle();

                // Both save buttons are enabled only while the name is not empty.
                if (txtGruppeName.Text != string.Empty)
                {
                    btnUebernehmen.IsEnabled = true;
                    btnSpeichern.IsEnabled = true;
                }
                else
                {
                    btnUebernehmen.IsEnabled = false;
                    btnSpeichern.IsEnabled = false;
                }
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtGruppeKomentar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstvGruppeMitarbeiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView lv = (ListView)sender;

                if (lv.SelectedItem != null)
                {
                    selectedGruppenMitarbeiter = (GruppenMitarbeiter)lv.SelectedItem;
                }
                else
                {
                    selectedGruppenMitarbeiter = null;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Fragt ob die Windows geschlossen oder abgebrochen werden soll, wenn dort nicht gespeichert wurde.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Any staged member change or the set flag triggers the question; with nothing
                // pending, the window closes without asking.
                if (newErmitteltGruppeMitarbeiter.Count > 0 || deleteErmitteltGruppeMitarbeiter.Count > 0 || editErmitteltGruppeMitarbeiter.Count > 0
                    || IsSomethingChanged)
                {
                    MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("MsgAenderungenSpeichern"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        using (WaitCursor waitCursor = new WaitCursor())
                        {
                            // If the save throws, the exception is logged and the close is
                            // cancelled, so the window stays open.
                            SaveGruppe();
                        }
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        // Cancel keeps the window open with all staged changes intact.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The header's Tag names the property to sort by. Clicking the column that is already
        /// sorted ascending switches it to descending; any other click sorts ascending. Clicking
        /// one header three times therefore gives ascending, descending, then ascending again.
        /// </summary>
        private void MitarbeiterListHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();

                // The old arrow and sort description are removed first, so only one column is
                // sorted at a time.
                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    lstvGruppeMitarbeiter.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                lstvGruppeMitarbeiter.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstvGruppeMitarbeiter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Routes the double click through the same command the edit binding handles, with
                // this window as the target.
                CustomCommands.EditGruppeMitarbeiter.Execute(sender, this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Called when a child dialog opened for adding saves a member: the member is shown, staged
        /// as new and selected. The handler then swaps itself for the edit handler, so a further
        /// save from the same dialog is treated as an edit of the now selected entry.
        /// </summary>
        private void saveNewGruppeMitarbeiter_IsSaveGruppenMitarbeiter(object sender, RoutedEventArgs e)
        {
            try
            {
                WndGruppenMitarbeiterBearbeiten wndGruppenMitarbeiterBearbeiten = (WndGruppenMitarbeiterBearbeiten)sender;
                ermitteltGruppeMitarbeiter.Add(wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter);
                newErmitteltGruppeMitarbeiter.Add(wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter);
                lstvGruppeMitarbeiter.SelectedItem = wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter;

                wndGruppenMitarbeiterBearbeiten.IsSaveGruppenMitarbeiter -= saveNewGruppeMitarbeiter_IsSaveGruppenMitarbeiter;
                wndGruppenMitarbeiterBearbeiten.IsSaveGruppenMitarbeiter += saveEditGruppeMitarbeiter_IsSaveGruppenMitarbeiter;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Puts the returned member in place of the selected one and stages it as an edit. It then
        /// unsubscribes itself, so later saves from that dialog no longer reach this window.
        /// </summary>
        private void saveEditGruppeMitarbeiter_IsSaveGruppenMitarbeiter(object sender, RoutedEventArgs e)
        {
            try
            {
                WndGruppenMitarbeiterBearbeiten wndGruppenMitarbeiterBearbeiten = (WndGruppenMitarbeiterBearbeiten)sender;
                // The index is read before the removal, so the replacement lands where the old
                // entry was.
                int selectedItemIndex = lstvGruppeMitarbeiter.SelectedIndex;
                editErmitteltGruppeMitarbeiter.Add(wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter);
                ermitteltGruppeMitarbeiter.Remove(selectedGruppenMitarbeiter);
                ermitteltGruppeMitarbeiter.Insert(selectedItemIndex, wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter);
                lstvGruppeMitarbeiter.SelectedItem = wndGruppenMitarbeiterBearbeiten.gruppenMitarbeiter;

                wndGruppenMitarbeiterBearbeiten.IsSaveGruppenMitarbeiter -= saveEditGruppeMitarbeiter_IsSaveGruppenMitarbeiter;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboGruppenTypen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try

            {
                // Also raised when Window_Loaded sets the selection, which is why the flag is
                // reset there.
                cboGruppenTypenSelectedIndex = cboGruppenTypen.SelectedIndex;
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AddGruppeMitarbeiter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Adding is always available.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AddGruppeMitarbeiter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The IDs of all members already listed are passed to the child dialog.
                var collection = new List<ulong>();
                foreach (GruppenMitarbeiter mitarbeiter in ermitteltGruppeMitarbeiter)
                {
                    collection.Add(mitarbeiter.ID);
                }

                WndGruppenMitarbeiterBearbeiten wndGruppenMitarbeiterBearbeiten = new WndGruppenMitarbeiterBearbeiten(collection)
                {
                    Owner = Window.GetWindow(this)
                };

                wndGruppenMitarbeiterBearbeiten.IsSaveGruppenMitarbeiter += saveNewGruppeMitarbeiter_IsSaveGruppenMitarbeiter;
                wndGruppenMitarbeiterBearbeiten.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DeleteGruppeMitarbeiter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = selectedGruppenMitarbeiter != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A member added in this session and not yet saved is matched by ID and simply dropped
        /// from the staged additions; any other member is staged for deletion. In both cases it
        /// leaves the displayed list at once.
        /// </summary>
        private void DeleteGruppeMitarbeiter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                bool isNew = false;

                foreach (GruppenMitarbeiter mitarbeiter in newErmitteltGruppeMitarbeiter)
                {
                    if (selectedGruppenMitarbeiter.ID == mitarbeiter.ID)
                    {
                        isNew = true;
                        newErmitteltGruppeMitarbeiter.Remove(mitarbeiter);
                        // Leaving the loop right after Remove is required, because continuing to
                        // enumerate a modified ObservableCollection throws.
                        break;
                    }
                }

                if (!isNew)
                {
                    deleteErmitteltGruppeMitarbeiter.Add(selectedGruppenMitarbeiter);
                }
                ermitteltGruppeMitarbeiter.Remove(selectedGruppenMitarbeiter);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EditGruppeMitarbeiter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = selectedGruppenMitarbeiter != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the child dialog on the selected member, together with the IDs of all listed
        /// members; its save is handled as an edit.
        /// </summary>
        private void EditGruppeMitarbeiter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var collection = new List<ulong>();

                foreach (GruppenMitarbeiter mitarbeiter in ermitteltGruppeMitarbeiter)
                {
                    collection.Add(mitarbeiter.ID);
                }

                WndGruppenMitarbeiterBearbeiten wndGruppenMitarbeiterBearbeiten = new WndGruppenMitarbeiterBearbeiten(selectedGruppenMitarbeiter, collection)
                {
                    Owner = Window.GetWindow(this)
                };

                wndGruppenMitarbeiterBearbeiten.IsSaveGruppenMitarbeiter += saveEditGruppeMitarbeiter_IsSaveGruppenMitarbeiter;
                wndGruppenMitarbeiterBearbeiten.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

    }
}
