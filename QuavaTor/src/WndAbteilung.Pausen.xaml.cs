/*
 * Runs the break-deduction tab of the department window. A three-state parent option picks where
 * the data comes from: null walks up the organisation tree to the nearest ancestor with its own
 * break settings, true uses the global settings, and false uses this department's own settings.
 * PauseTabUpdate loads the chosen calculation method and the standard and youth deduction lists
 * into the two grids. SetEnableForPauseTab then unlocks editing only for the department's own
 * settings. Change handlers set the shared dataChanged and recalculation flags, which other code
 * is left to act on.
 */
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;


namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndAbteilung.xaml
    /// </summary>
    public partial class WndAbteilung : Window, INotifyPropertyChanged
    {

        private void dgPausenabzuege_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The delete button is enabled only for a real row. The DataGrid's new-item
                // placeholder row also comes back as SelectedItem, and its type is
                // MS.Internal.NamedObject, so it is excluded.
                if (this.dgPausenabzuege.SelectedItem != null &&
                    !this.dgPausenabzuege.SelectedItem.GetType().ToString().Equals("MS.Internal.NamedObject"))
                {
                    this.btnLoeschenPaDefStandard.IsEnabled = true;
                    return;
                }

                this.btnLoeschenPaDefStandard.IsEnabled = false;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that a selection change never crashes the
                // window.
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }

        private void dgPausenabzuegeJugendlichen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same placeholder check as the standard grid, applied to the youth grid and its
                // delete button.
                if (this.dgPausenabzuegeJugendlichen.SelectedItem != null &&
                    !this.dgPausenabzuegeJugendlichen.SelectedItem.GetType().ToString().Equals("MS.Internal.NamedObject"))
                {
                    this.btnLoeschenPaDefJugendliche.IsEnabled = true;
                    return;
                }

                this.btnLoeschenPaDefJugendliche.IsEnabled = false;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }

        private void DatePicker_CalendarOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // The data is flagged as changed as soon as the calendar opens, even if no date is
                // then picked.
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }

        private void parentOption_Click(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every change of the parent option reloads the tab from the newly chosen source.
                // It always passes true, so the control lock depends only on the new option value.
                this.dataChanged = true;
                PauseTabUpdate();
                SetEnableForPauseTab(true);
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }

        private void PauseTabUpdate()
        {
            // Before a department is assigned there is nothing to load, and the grids keep their
            // current contents.
            if (this.abteilung == null)
            {
                return;
            }

            
            Evrolor.Zeiterfassung.Data.Einstellungen.GemeinsamenEinstellungen gemeinsameEinstellungen;
            System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.PausenabzugDefinition> tupelTemp;
            System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.PausenabzugDefinition> tupelTempJ;


            if (this.parentOption.Value == null)
            {
                Evrolor.Zeiterfassung.Data.Einstellungen.AbteilungEinstellungen parentEinstellungen;
                // Inherit mode. The out value is the settings of the ancestor department that
                // supplied the list, or null when the walk ended at the global settings.
                tupelTemp = this.GetParentPausenAbteilungEinstellungStandard(this.abteilung.ID, out parentEinstellungen);
                tupelTempJ = this.GetParentPausenAbteilungEinstellungJugendlichen(this.abteilung.ID);

                if (parentEinstellungen != null)
                {
                    gemeinsameEinstellungen = parentEinstellungen;
                }
                else
                {
                    // When no ancestor department has its own break settings, the calculation
                    // method also falls back to the global settings.
                    gemeinsameEinstellungen = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittleGlobaleEinstellungen();
                }
            }
            else if (this.parentOption.Value == true)
            {
                gemeinsameEinstellungen = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittleGlobaleEinstellungen();
                tupelTemp = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittlePausenGlobalEinstellungStandard();
                tupelTempJ = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittlePausenGlobalEinstellungJugendlichen();
            }
            else
            {
                // Own-settings mode uses the department settings already held by the window, not a
                // fresh lookup.
                gemeinsameEinstellungen = this.abtEinstellungen;
                tupelTemp = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittlePausenAbteilungEinstellungStandard(this.abteilung.ID);
                tupelTempJ = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittlePausenAbteilungEinstellungJugendlichen(this.abteilung.ID);
            }


            if (gemeinsameEinstellungen.BerechnungsverfAutomPausenabzug.HasValue)
            {
                var tVal = (int)gemeinsameEinstellungen.BerechnungsverfAutomPausenabzug;
                // Value 1 checks the proportional option and 2 checks the full option. Any other
                // stored value unchecks both buttons.
                this.radioBerVerfAutoPauseAnteilig.IsChecked = tVal == 1;
                this.radioBerVerfAutoPauseVollstaendig.IsChecked = tVal == 2;
            }
            else
            {
                // With no stored method, proportional is the default shown.
                this.radioBerVerfAutoPauseAnteilig.IsChecked = true;
            }

            // The existing list instance is cleared and refilled, not replaced, so the field keeps
            // pointing at the same collection.
            this.ListPausenabzuege.Clear();
            foreach (var definition in tupelTemp)
            {
                this.ListPausenabzuege.Add(definition);
            }

            // Setting ItemsSource to null and then back to the same list forces the grid to rebind
            // and show the refilled contents.
            this.dgPausenabzuege.ItemsSource = null;
            this.dgPausenabzuege.ItemsSource = this.ListPausenabzuege;

            this.ListPausenabzuegeJugendlichen.Clear();
            foreach (var definition in tupelTempJ)
            {
                this.ListPausenabzuegeJugendlichen.Add(definition);
            }

            this.dgPausenabzuegeJugendlichen.ItemsSource = null;
            this.dgPausenabzuegeJugendlichen.ItemsSource = this.ListPausenabzuegeJugendlichen;
        }

        private System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.PausenabzugDefinition>
            GetParentPausenAbteilungEinstellungStandard(int orgUnitId,
                out Evrolor.Zeiterfassung.Data.Einstellungen.AbteilungEinstellungen parentEinstellungen)
        {
            // Resolves the nearest ancestor that decides break settings, recursing upward one
            // level per call. Example: unit 7 has parent 5 with PauseSettingsParent null, so the
            // call repeats for 5. Its parent 3 has false, so the result is department 3's standard
            // list, with department 3's settings in the out value.
            var orgUnit = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetOrganisationalUnitFromTree(orgUnitId);

            // A parent ID of 0 means the top of the tree was reached, so the global list is
            // returned and no department settings come back.
            if (orgUnit.Parent.ID == 0)
            {
                parentEinstellungen = null;
                return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance
                    .ErmittlePausenGlobalEinstellungStandard();
            }

            parentEinstellungen =
                Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetAbteilungEinstellungen(
                    (ulong) orgUnit.Parent.ID);
            // An ancestor that points to the global settings ends the walk at the global list. The
            // out value is reset to null so the caller reads the global calculation method.
            if (parentEinstellungen.PauseSettingsParent == true)
            {
                parentEinstellungen = null;
                return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance
                    .ErmittlePausenGlobalEinstellungStandard();
            }

            // An ancestor that itself inherits passes the question one level further up. The
            // recursive call overwrites the out value.
            if (parentEinstellungen.PauseSettingsParent == null)
            {
                return GetParentPausenAbteilungEinstellungStandard(orgUnit.Parent.ID, out parentEinstellungen);
            }

            // PauseSettingsParent is false here, so the ancestor's own standard list is used, and
            // its settings remain in the out value.
            return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittlePausenAbteilungEinstellungStandard(orgUnit.Parent.ID);
        }

        private System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.PausenabzugDefinition>
            GetParentPausenAbteilungEinstellungJugendlichen(int orgUnitId)
        {
            // Same upward walk as the standard version, but for the youth list and without
            // returning the settings.
            var orgUnit = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetOrganisationalUnitFromTree(orgUnitId);

            if (orgUnit.Parent.ID == 0)
            {
                return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance
                    .ErmittlePausenGlobalEinstellungJugendlichen();
            }

            var tEin = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetAbteilungEinstellungen(
                (ulong) orgUnit.Parent.ID);
            if (tEin.PauseSettingsParent == true)
            {
                return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance
                    .ErmittlePausenGlobalEinstellungJugendlichen();
            }


            if (tEin.PauseSettingsParent == null)
            {
                return this.GetParentPausenAbteilungEinstellungJugendlichen(orgUnit.Parent.ID);
            }

            return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance
                .ErmittlePausenAbteilungEinstellungJugendlichen(orgUnit.Parent.ID);
        }

        private void SetEnableForPauseTab(bool zeIsAktiv)
        {
            // Skipped in the designer and before the window has loaded, so the controls keep their
            // current enabled state in those cases.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (!IsLoaded)
            {
                return;
            }

            bool isEnable;
            if (!zeIsAktiv)
            {
                // With time recording inactive, the whole tab, including the parent option itself,
                // is locked.
                this.parentOption.IsEnabled = false;
                isEnable = false;
            }
            else
            {
                if (this.parentOption.Value == null)
                {
                    this.parentOption.IsEnabled = true;
                    // Inherited values are read-only. Only the parent option stays usable so the
                    // user can switch to own settings.
                    isEnable = false;
                }
                else
                {
                    this.parentOption.IsEnabled = true;
                    // Global settings are also read-only here. Only false, meaning own department
                    // settings, enables editing.
                    isEnable = this.parentOption.Value == false;
                }
            }

            this.radioBerVerfAutoPauseAnteilig.IsEnabled = isEnable;
            this.radioBerVerfAutoPauseVollstaendig.IsEnabled = isEnable;

            this.dgPausenabzuege.IsEnabled = isEnable;
            this.btnAddPaDefStandard.IsEnabled = isEnable;

            // A delete button needs editing to be allowed and a real row selected, using the same
            // placeholder check as the selection handlers.
            if (this.dgPausenabzuege.SelectedItem != null && !this.dgPausenabzuege.SelectedItem.GetType().ToString().Equals("MS.Internal.NamedObject"))
            {
                this.btnLoeschenPaDefStandard.IsEnabled = isEnable;
            }
            else
            {
                this.btnLoeschenPaDefStandard.IsEnabled = false;
            }


            this.dgPausenabzuegeJugendlichen.IsEnabled = isEnable;
            this.btnAddPaDefJugendliche.IsEnabled = isEnable;
            if (this.dgPausenabzuegeJugendlichen.SelectedItem != null && !this.dgPausenabzuegeJugendlichen.SelectedItem.GetType().ToString().Equals("MS.Internal.NamedObject"))
            {
                this.btnLoeschenPaDefJugendliche.IsEnabled = isEnable;
            }
            else
            {
                this.btnLoeschenPaDefJugendliche.IsEnabled = false;
            }

        }


        private void NumericUeberstunden_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                dataChanged = true;
                // Overtime changes need a time-recording recalculation, while the calendar handler
                // requests the break recalculation.
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }

        private void DPZeiterfassungAktivSeit_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the other handlers, this one has no try/catch, so an exception here is not
            // logged.
            this.dataChanged = true;
            this.need_ZE_Berechnung = true;
        }

        private void tpKernarbeit_TextChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Changing the core working time only marks the data as changed and requests no
                // recalculation.
                dataChanged = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul._UNKNOWN);
            }
        }
    }
}
