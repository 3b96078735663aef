/*
 * Dialog for choosing a group of the type passed to the constructor. Window_Loaded takes the
 * application's main window and returns early unless it is connected and logged in. Otherwise it
 * copies the main window's language edit mode and runs the first search. The search and reset
 * buttons rerun GruppenSuchen, which builds criteria from the filter controls and rebinds the list
 * to the facade's result. Column header clicks sort by one column at a time, with a SortAdorner
 * marking the direction. Double-clicking an item or pressing the accept button closes with
 * DialogResult true, and language edit buttons open BearbeitenSprache for their Tag key.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.WPF.Controls;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndGruppeWaehlen.xaml
    /// </summary>
    /// ###########################################################################
    public partial class WndGruppeWaehlen : Window
    {
        /// <summary>
        /// Set in Window_Loaded from Application.Current.MainWindow; the search guards and the
        /// IsLanguageEditMode getter read it, so they depend on loading having run.
        /// </summary>
        private MainWindow mainWindow;
        /// ###########################################################################
        private ObservableCollection<Gruppe> listGruppen;
        /// <summary>
        /// Header and adorner of the current sort; both stay null until the first header click and
        /// are then replaced together on each click.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        /// <summary>
        /// Fixed by the constructor and copied into the criteria of every search.
        /// </summary>
        private GruppenTyp gruppeTyp;

        public Visibility IsLanguageEditMode
        {
            get
            {
                return mainWindow.IsLanguageEditMode;
            }

            set // fuer Sprache editieren
            {
                // The setter stores nothing; it shows or hides every ButtonLanguageEdit among the
                // logical children plus the four column header edit buttons, so the getter keeps
                // returning the main window's mode.
                var ctrlCollection = GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this);

                foreach (var b in ctrlCollection)
                {
                    b.Visibility = value;
                }

                btnDialogGruppeWaehlenListBezeichnung.Visibility = value;
                btnDialogGruppeWaehlenListAnzahlMitarbeiter.Visibility = value;
                btnDialogGruppeWaehlenListKommentar.Visibility = value;
                btnDialogGruppeWaehlenListTyp.Visibility = value;
            }
        }

        /// ###########################################################################
        public WndGruppeWaehlen(GruppenTyp typ)
        {
            InitializeComponent();
            this.gruppeTyp = typ;
        }

        /// ###########################################################################
        #region Methods

        /// ###########################################################################
        private void GruppenSuchen()
        {
            // Each guard returns without touching the list, so an offline or logged-out session
            // keeps whatever is already shown.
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

            GruppenSuchkriterien suchkriterien = GetSuchkriterien();
            listGruppen = Facade.Instance.ErmittleGruppen(suchkriterien, false);
            // Clearing ItemsSource before assigning makes the ListView rebind even when the facade
            // returns the same collection instance.
            lstvGruppen.ItemsSource = null;
            lstvGruppen.ItemsSource = listGruppen;
        }

        /// ###########################################################################
        private GruppenSuchkriterien GetSuchkriterien()
        {
            var suchkriterien = new GruppenSuchkriterien {Text = TxtSuchtext.Text};
            // A null (indeterminate) check box counts as unchecked.
            suchkriterien.NurInBezeichnung = (ChkNurInBezeichnung.IsChecked != null && (bool)ChkNurInBezeichnung.IsChecked);
            // numVon.Value must not be null here; otherwise reading .Value throws, the calling
            // handler logs the exception and the search does not run.
            suchkriterien.AnzahlMitarbeiter = (int)numVon.Value.Value;
            suchkriterien.Typ = gruppeTyp;
            return suchkriterien;
        }

        /// ###########################################################################
        private void SuchkriterienZuruecksetzen()
        {
            // Defaults are no text, ChkNurInBezeichnung checked and a count of 0; the reset
            // handler searches again with them right after.
            TxtSuchtext.Text = "";
            ChkNurInBezeichnung.IsChecked = true;
            numVon.Value = 0;
        }

        #endregion Methods

        /// ###########################################################################
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // If the main window is not a MainWindow, the cast yields null and the next line
                // throws, which the catch below logs.
                mainWindow = Application.Current.MainWindow as MainWindow;

                if (!mainWindow.connected)
                {
                    return;
                }

                if (!mainWindow.IsLoggedIn())
                {
                    return;
                }

                // Goes through the setter, which pushes the main window's visibility onto this
                // window's edit buttons.
                IsLanguageEditMode = mainWindow.IsLanguageEditMode;

                GruppenSuchen();
                QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception generatedExceptionName)
            {
                // Every handler in this window catches exceptions and logs them with the QuavaTor
                // module instead of letting them escape the event.
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void lstvGruppen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double-click made while nothing is selected leaves the dialog open.
                if (lstvGruppen.SelectedItem == null)
                {
                    return;
                }

                // Setting DialogResult ends a window shown with ShowDialog; for a window not shown
                // modally, WPF throws InvalidOperationException here, which the catch logs.
                DialogResult = true;
                Close();
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // lstvGruppen_SelectionChanged enables this button only while an item is selected.
                DialogResult = true;
                Close();
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one language editor may be open at a time, because BearbeitenSprache sets
                // this flag while it is open; otherwise a message is shown instead. The button's
                // Tag is the key passed to the editor.
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    BearbeitenSprache l = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
                    l.ShowDialog();
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"),
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void lstvGruppen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstvGruppen.SelectedItem != null)
                {
                    btnUebernehmen.IsEnabled = true;
                }
                else
                {
                    btnUebernehmen.IsEnabled = false;
                }
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void btnGruppeSuchen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GruppenSuchen();
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void btnGruppeSuchenReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SuchkriterienZuruecksetzen();
                GruppenSuchen();
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }

        /// ###########################################################################
        private void GruppenListHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                // The header's Tag holds the property path that the list is sorted by.
                string sortBy = column.Tag.ToString();

                if (listViewSortCol != null)
                {
                    // Only one sort is kept: the old adorner and sort descriptions are removed
                    // before the new ones are added.
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    lstvGruppen.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;

                // Trace: the first click on a header sorts ascending, a second click on the same
                // header descending, and a third ascending again, since the adorner then reads
                // Descending; clicking a different header always starts ascending.
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                lstvGruppen.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception generatedExceptionName)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(generatedExceptionName, EvroLor.Utils.LogAppModul.QuavaTor);
            }
        }
    }
}
