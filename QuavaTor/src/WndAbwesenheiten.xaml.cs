/*
 * Shows the calendar entry types held by Facade.Instance in a ListView and lets the user create,
 * edit and delete them. Window_Loaded fetches the types once and splits them into two collections:
 * a full list and a list of types whose Visible flag is set. The btnListFilter toggle only swaps
 * which of the two is bound to lstvAbsences. The new, edit and delete command handlers open
 * WndAbwesenheitenBearbeiten or call the facade, then patch those same collections in place
 * instead of fetching again.
 */
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Services;
using QuavaTor.MWTabs.Tools;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    public partial class WndAbwesenheiten : Window
    {
        /// <summary>
        /// Set only in Window_Loaded, and the IsLanguageEditMode getter dereferences it, so reading
        /// that property before the window has loaded throws NullReferenceException.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// The setter pushes one Visibility to every ButtonLanguageEdit among the window's logical
        /// children, and also to the five named list-header buttons.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get { return this.mainWindow.IsLanguageEditMode; }
            set
            {
                foreach (var item in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this).ToList())
                {
                    item.Visibility = value;
                }
                btnAbwesenheitenListName.Visibility = value;
                btnAbwesenheitenListKlasse.Visibility = value;
                btnAbwesenheitenListStatus.Visibility = value;
                btnAbwesenheitenListMSExchange.Visibility = value;
                btnAbwesenheitenListOutOfOffice.Visibility = value;
            }

        }
        public WndAbwesenheiten()
        {
            InitializeComponent();
        }
        CalendarEntryTypeList _calendarEntryTypes;
        /// <summary>
        /// Unfiltered list: every non-excluded type that is VisibleInApp, or every non-excluded
        /// type when the advanced-mode parameter is "1".
        /// </summary>
        ObservableCollection<CalendarEntryType> listCalendarEntryTypes = new ObservableCollection<CalendarEntryType>();
        /// <summary>
        /// Holds only types with Visible set, and is the source bound while btnListFilter is on.
        /// </summary>
        ObservableCollection<CalendarEntryType> listCalendarEntryTypesFiltered = new ObservableCollection<CalendarEntryType>();
        private  void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            mainWindow = Application.Current.MainWindow as MainWindow;
            IsLanguageEditMode = this.mainWindow.IsLanguageEditMode;
            // The toggle is switched on here because the filtered collection is the one bound at
            // the end of loading, so the toggle and the bound list start out matching.
            btnListFilter.Value = true; // default is filtered on visible

            _calendarEntryTypes = Facade.Instance.GetCalendarEntryTypes();

            foreach (CalendarEntryType et in _calendarEntryTypes)
            {
                // Types flagged as any of these four kinds are left out of both collections.
                if (et.IstAusZahlung == false && et.IstGutSchrift == false && et.IstReduzierung == false && et.IstZuschlageEntry == false)
                {
                    // The global parameter is read again for each type. A type with Visible set
                    // but VisibleInApp cleared ends up in the filtered list without being in the
                    // full list when advanced mode is off.
                    if (et.VisibleInApp || Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.AdvancedMode), true) == "1")
                        listCalendarEntryTypes.Add(et);
                    if (et.Visible == true)
                        listCalendarEntryTypesFiltered.Add(et);
                }
            }

            RefreshCalendarEntryTypes();
          
            lstvAbsences.ItemsSource = listCalendarEntryTypesFiltered;
            WpfScreen.SettingToSmallScreen(this);
        }
        private void RefreshCalendarEntryTypes()
        { 
                // refreshing the list by deleting and rebuilding the ObservableCollectoin is way too slow. so just add the Datan directly to the ListView ItemsSourrce
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();  
        }

        #region Languageedit

        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            // The editor opens only when the counter is zero; any other value shows the one-window
            // message instead.
            if (UserSettings.onloneEditLanguagWnd == 0)
            {
                // The button's Tag must hold the string key that is passed to the language editor.
                BearbeitenSprache bearb = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
                bearb.ShowDialog();
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen", null), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle", null), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion

        /// <summary>
        /// Called with the saved type after a create, it appends that type to the
        /// ObservableCollections, so the bound ListView updates without rebinding. Called with no
        /// argument after an edit, it clears and resets ItemsSource, which forces the ListView to
        /// re-read the changed item properties.
        /// </summary>
        private void ReloadAfterTypeEdit(CalendarEntryType nevCalType = null)
        {
            if (nevCalType == null)
            {
                this.lstvAbsences.ItemsSource = null;


                if (btnListFilter.Value == true)
                {
                    // Rebuilds the list from itself and keeps only visible items, so a type edited
                    // to hidden drops out of the filtered view.
                    this.listCalendarEntryTypesFiltered = new ObservableCollection<CalendarEntryType>(this.listCalendarEntryTypesFiltered.Where(item => item.Visible == true));

                    this.lstvAbsences.ItemsSource = listCalendarEntryTypesFiltered;
                }
                else
                {
                    // Union merges the full list into the filtered one and skips duplicates,
                    // keeping only visible types. The unfiltered list stays bound because the
                    // toggle is off.
                    this.listCalendarEntryTypesFiltered = new ObservableCollection<CalendarEntryType>(this.listCalendarEntryTypesFiltered.Union(this.listCalendarEntryTypes).Where(item => item.Visible == true));

                    this.lstvAbsences.ItemsSource = this.listCalendarEntryTypes;
                }
            }
            else
            {
                this.listCalendarEntryTypes.Add(nevCalType);
                if (nevCalType.Visible == true)
                    this.listCalendarEntryTypesFiltered.Add(nevCalType);
            }
        }

        private void NewAbwesenheiten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NewAbwesenheiten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WndAbwesenheitenBearbeiten bearb = new WndAbwesenheitenBearbeiten();
            bearb.Owner = Window.GetWindow(this);
            bearb.ShowDialog();
            
            // If the dialog is cancelled, isSaved stays false and both collections are left
            // untouched.
            if (bearb.isSaved)
            {
                this.ReloadAfterTypeEdit(bearb.EntryType);
            }
        }

        private void DeleteAbwesenheiten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit and delete are enabled only while a row is selected.
            e.CanExecute = (lstvAbsences != null && lstvAbsences.SelectedItem != null) ? true : false;
        }

        private void DeleteAbwesenheiten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var calendarEntryType = (CalendarEntryType)lstvAbsences.SelectedItem;

            var caption = SuiteI18N.Res("DialogAbwesenheitenListGeloschteCalTypeMsgBoxTitle", null);
            if (MessageBox.Show(String.Format(SuiteI18N.Res("DialogAbwesenheitenListGeloschteCalTypeMsgBoxMessage", null), calendarEntryType.AbsName), caption,
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                try
                {
                    var lstCalendarEntry = Facade.Instance.GetCalendarEntrysOfTyp(calendarEntryType.ID);
                    Boolean canDelete = true;
                    // A type can be deleted only when every entry of that type has IsDeleted set.
                    // If the type has no entries, canDelete stays true.
                    foreach (CalendarEntry calendarEntry in lstCalendarEntry)
                    {
                        if (calendarEntry.IsDeleted == false)
                        {
                            canDelete = false;
                            break;
                        }
                    }
                    if (canDelete)
                    {
                        // The rows are removed only after the facade reports success. Removing
                        // from both collections is harmless when the item is missing from one of
                        // them.
                        if (Facade.Instance.DeleteCalendarEntryType(calendarEntryType.ID))
                        {
                            listCalendarEntryTypes.Remove(calendarEntryType);
                            listCalendarEntryTypesFiltered.Remove(calendarEntryType);
                        }
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogAbwesenheitenMsgLoschenIstNichtMoglich", null), caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        private void EditAbwesenheiten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (lstvAbsences != null && lstvAbsences.SelectedItem != null) ? true : false;
        }

        private void EditAbwesenheiten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command's CanExecute requires a selection, so SelectedItem is expected to be
            // non-null here.
            WndAbwesenheitenBearbeiten bearb = new WndAbwesenheitenBearbeiten((CalendarEntryType)lstvAbsences.SelectedItem);
            bearb.Owner = Window.GetWindow(this);
            bearb.ShowDialog();
            if (bearb.isSaved)
            {
                ReloadAfterTypeEdit();
            }
        }

        private void lstvAbsences_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void lstvAbsences_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Routes the double-click through the edit command, with this window as the target, so
            // the same CommandBinding handles it as the toolbar command.
            CustomCommands.EditAbwesenheiten.Execute(sender, this);
        }

        private void btnListFilter_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only rebinds the list between the two existing collections; nothing is fetched again
            // from the facade.
            if(btnListFilter.Value == true)
            {
                this.lstvAbsences.ItemsSource = listCalendarEntryTypesFiltered;
            }
            else
            {
                this.lstvAbsences.ItemsSource = listCalendarEntryTypes;
            }
        }
    }
}
