/*
 * Code-behind for a WPF tab that lists Gruppe records in lstvGruppen and lets the user search,
 * sort, add, edit and delete them. The list is loaded through Facade.Instance.ErmittleGruppen,
 * using search criteria read from the filter controls. Adding and editing open a modal WndGruppe
 * window, and its IsSaveGruppe event updates the in-memory collection in place. The fields
 * selectedGruppe and gruppeRedyForDelete follow the list selection and decide whether the edit and
 * delete commands are enabled. The list is loaded only the first time the tab becomes visible, but
 * the type combo box is refilled every time it does.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DBCache = EvroLor.CommonDatabase.DBCache;

#pragma warning disable S1006

namespace QuavaTor.MWTabs;

public partial class TabGruppen
{
    /// <summary>
    /// Set in the constructor from Application.Current.MainWindow. It is null if that window is not
    /// a MainWindow, and the visibility handler dereferences it.
    /// </summary>
    private MainWindow mainWindow;

    /// <summary>
    /// Makes sure the visibility handler calls SetAlleGruppen only on the first showing; later
    /// reloads come from the search commands.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// Display strings for cboGruppenTypen, in GruppenTyp enum order, because GetSuchkriterien
    /// casts the combo's SelectedIndex straight to GruppenTyp.
    /// </summary>
    private List<string> listGruppenTypen = [];

    /// <summary>
    /// Replaced on every SetAlleGruppen call, while the save and delete handlers change it in place
    /// so the bound list view updates without a reload.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<Gruppe> listGruppen;

    /// <summary>
    /// Mirrors lstvGruppen.SelectedItem and is the target of the edit, delete and
    /// CheckGruppeForDelete calls.
    /// </summary>
    private Gruppe selectedGruppe;

    /// <summary>
    /// Cached result of GruppePruefenZumLoeschen for the selected group; DeleteGruppe_CanExecute
    /// reads it, and it is set to false when the selection is cleared.
    /// </summary>
    private bool gruppeRedyForDelete;

    // This variable holds the header column that was clicked.
    private GridViewColumnHeader listViewSortCol;
    
    // This variable holds sorting adorner that is displayed on the above column.
    private SortAdorner listViewSortAdorner;

    /// <summary>
    /// Keeps the combo selection while filGruppenTypen resets ItemsSource, which would otherwise
    /// lose it; starts at 0.
    /// </summary>
    private int cboGruppenTypenSelectedIndex;

    public TabGruppen()
    {
        try
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    #region Events
    /// <summary>
    /// Does nothing in the designer, without a connection or without a login, and acts only when
    /// the tab becomes visible, not when it is hidden.
    /// </summary>
    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (!mainWindow.connected)
            {
                return;
            }
            if (!mainWindow.IsLoggedIn())
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                // Runs before the loaded check, so the type combo is rebuilt on every showing
                // while the group list is fetched only once.
                filGruppenTypen();
                if (loaded)
                {
                    return;
                }
                SetAlleGruppen();
                loaded = true;
            }
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    /// <summary>
    /// Handles the first save of a new group: it adds the group to the collection and selects it,
    /// and the resulting SelectionChanged sets selectedGruppe.
    /// </summary>
    private void saveNewGruppe_IsSaveGruppe(object sender, RoutedEventArgs e)
    {
        try
        {
            var w = (WndGruppe)sender;
            listGruppen.Add(w.gruppe);
            lstvGruppen.SelectedItem = w.gruppe;
            CheckGruppeForDelete();
            // Later saves from the same window then go to the edit handler, which updates the
            // existing entry instead of adding the group a second time.
            w.IsSaveGruppe -= saveNewGruppe_IsSaveGruppe;
            w.IsSaveGruppe += saveEditGruppe_IsSaveGruppe;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    /// <summary>
    /// Finds the entry with the same Id and copies the edited fields; Anzahl comes from the number
    /// of employees the window determined. If no Id matches, the list is left as it is.
    /// </summary>
    private void saveEditGruppe_IsSaveGruppe(object sender, RoutedEventArgs e)
    {
        try
        {
            var w = (WndGruppe)sender;
            foreach (var g in listGruppen)
            {
                if (g.Id == w.gruppe.Id)
                {
                    g.Bezeichnung = w.gruppe.Bezeichnung;
                    g.Kommentar = w.gruppe.Kommentar;
                    g.Anzahl = w.ermitteltGruppeMitarbeiter.Count;
                    g.Typ = w.gruppe.Typ;
                    break;
                }
            }
            // Re-checks deletability of selectedGruppe, which is the edited group only when it is
            // still selected.
            CheckGruppeForDelete();
            // Detaches itself, so this handler applies only the save that follows the current
            // subscription.
            w.IsSaveGruppe -= saveEditGruppe_IsSaveGruppe;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void lstvGruppen_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            var lv = (ListView)sender;
            // A null selection also happens after a delete sets SelectedItem to null; clearing
            // both fields then turns off the edit and delete commands.
            if (lv.SelectedItem != null)
            {
                selectedGruppe = (Gruppe)lv.SelectedItem;
                CheckGruppeForDelete();
            }
            else
            {
                selectedGruppe = null;
                gruppeRedyForDelete = false;
            }
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    /// <summary>
    /// Sorts by the property named in the header's Tag. Clicking the currently ascending column
    /// switches it to descending; any other click sorts ascending. Example: Bezeichnung,
    /// Bezeichnung, Bezeichnung gives ascending, descending, ascending.
    /// </summary>
    private void GruppeListHeader_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            GridViewColumnHeader column = sender as GridViewColumnHeader;
            var tag = column.Tag.ToString();
            // The old adorner and sort are removed first, so at most one column shows a sort
            // arrow.
            if (listViewSortCol != null)
            {
                AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                lstvGruppen.Items.SortDescriptions.Clear();
            }

            var sortDirection = System.ComponentModel.ListSortDirection.Ascending;
            // On the first click listViewSortCol is null, so the comparison fails before
            // listViewSortAdorner is read.
            if (listViewSortCol == column && listViewSortAdorner.Direction == sortDirection)
            {
                sortDirection = System.ComponentModel.ListSortDirection.Descending;
            }
            listViewSortCol = column;
            listViewSortAdorner = new SortAdorner(listViewSortCol, sortDirection);
            AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
            lstvGruppen.Items.SortDescriptions.Add(new SortDescription(tag, sortDirection));
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void lstvGruppen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // A double-click goes through the edit command, so the same handler runs as for the
            // menu or keyboard route.
            CustomCommands.EditGruppe.Execute(sender, this);
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void cboGruppenTypen_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            cboGruppenTypenSelectedIndex = cboGruppenTypen.SelectedIndex;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    #endregion

    #region Commands
    private void AddGruppe_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            e.CanExecute = true;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    private void AddGruppe_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            var w = new WndGruppe(0);
            w.IsSaveGruppe += saveNewGruppe_IsSaveGruppe;
            w.Owner = Window.GetWindow(this);
            w.ShowDialog();
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    /// <summary>
    /// The delete command uses the cached flag instead of asking the Facade on every CanExecute
    /// query.
    /// </summary>
    private void DeleteGruppe_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            e.CanExecute = this.gruppeRedyForDelete;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    /// <summary>
    /// After confirmation, any employees assigned to the group are unassigned first, and their
    /// DBCache group entries are removed. If unassigning fails, the thrown ApplicationException is
    /// caught and logged below and the group is not deleted.
    /// </summary>
    private void DeleteGruppe_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            var caption = SuiteI18N.Res("DialogGruppeGeloschteGruppeMsgBoxTitle");
            if (MessageBox.Show(string.Format(SuiteI18N.Res("DialogGruppeGeloschteGruppeMsgBoxMessage"), selectedGruppe.Bezeichnung), caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                var lstMA = Facade.Instance.ErmittleZugeordneteMitarbeiter(selectedGruppe.Id);
                if (lstMA.Count > 0)
                {
                    if (Facade.Instance.MitarbeiterGruppeNichtZuordnen(lstMA))
                    {
                        foreach (var ma in lstMA)
                        {
                            DBCache.Instance.DelGruppenMa(ma.ID);
                        }
                    }
                    else
                        throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("MsgMitarbeiterNichtLöschbarInGruppe", selectedGruppe.Bezeichnung.ToString());
                }

                // The group is deleted in the database first, then removed from the bound
                // collection.
                Facade.Instance.GruppeLoeschen(selectedGruppe.Id);
                listGruppen.Remove(selectedGruppe);
                // Clearing the selection makes SelectionChanged reset selectedGruppe and the
                // delete flag.
                lstvGruppen.SelectedItem = null;
            }
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void EditGruppe_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            e.CanExecute = this.selectedGruppe != null;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    private void EditGruppe_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            // An existing Id opens the window for editing; AddGruppe_Executed passes 0 for a new
            // group.
            var w = new WndGruppe(selectedGruppe.Id);
            w.IsSaveGruppe += saveEditGruppe_IsSaveGruppe;
            w.Owner = Window.GetWindow(this);
            w.ShowDialog();
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void SuchenGruppen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            e.CanExecute = true;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    private void SuchenGruppen_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            // Reloads the list using the current values of the filter controls.
            SetAlleGruppen();
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }

    private void SucheZuruecksetzenGruppen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            e.CanExecute = true;
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    private void SucheZuruecksetzenGruppen_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            // The controls are reset before the reload so that GetSuchkriterien reads the
            // defaults. Setting the combo index here also updates cboGruppenTypenSelectedIndex
            // through its SelectionChanged handler.
            SuchkriterienZuruecksetzen();
            SetAlleGruppen();
        }
        catch (Exception exc)
        {
            AppLogManager.Error(exc);
        }
    }
    #endregion

    #region Members
    /// <summary>
    /// Setting ItemsSource to null first makes the list view rebind even when the new collection
    /// replaces the old one.
    /// </summary>
    private void SetAlleGruppen()
    {
        var suchkriterien = GetSuchkriterien();
        listGruppen = Facade.Instance.ErmittleGruppen(suchkriterien, false);
        lstvGruppen.ItemsSource = null;
        lstvGruppen.ItemsSource = listGruppen;
    }

    /// <summary>
    /// Requires a non-null selectedGruppe; every caller runs it after a group has been selected.
    /// </summary>
    private void CheckGruppeForDelete()
    {
        gruppeRedyForDelete = Facade.Instance.GruppePruefenZumLoeschen(selectedGruppe.Id);
    }

    private GruppenSuchkriterien GetSuchkriterien()
    {
        return new GruppenSuchkriterien
        {
            Text = TxtSuchtext.Text,
            NurInBezeichnung = ChkNurInBezeichnung.IsChecked ?? false,
            AnzahlMitarbeiter = (int)numVon.Value,
            Typ = (GruppenTyp)cboGruppenTypen.SelectedIndex,
        };
    }

    private void SuchkriterienZuruecksetzen()
    {
        // Defaults: empty text, the 'only in Bezeichnung' box checked, count 0, and the first
        // group type.
        TxtSuchtext.Text = "";
        ChkNurInBezeichnung.IsChecked =true;
        numVon.Value = 0;
        cboGruppenTypen.SelectedIndex = 0;
    }

    private void filGruppenTypen()
    {
        // Detached while rebuilding because clearing ItemsSource would fire SelectionChanged with
        // index -1 and overwrite the stored index.
        cboGruppenTypen.SelectionChanged -= cboGruppenTypen_SelectionChanged;
        listGruppenTypen.Clear();
        cboGruppenTypen.ItemsSource = null;
        foreach (var typ in Enum.GetValues(typeof(GruppenTyp)))
        {
            var typStr = EnumUtil.Description((GruppenTyp)typ);
            // Uses the localized resource "TabGruppenCboItem" plus the enum description and falls
            // back to the bare description when no resource is found.
            var typStrRes = SuiteI18N.Res($"TabGruppenCboItem{typStr}");
            if (typStrRes != null)
            {
                listGruppenTypen.Add(typStrRes);
            }
            else
            {
                listGruppenTypen.Add(typStr);
            }
        }
        cboGruppenTypen.ItemsSource = listGruppenTypen;
        // Restores the selection that was stored before the rebuild, then reattaches the handler.
        cboGruppenTypen.SelectedIndex = cboGruppenTypenSelectedIndex;
        cboGruppenTypen.SelectionChanged += cboGruppenTypen_SelectionChanged;
    }
    #endregion
}
