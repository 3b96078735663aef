/*
 * Handles the time-recording settings of a department window: it switches inheritable controls on
 * or off and saves the settings. VererbbareEinstellungenAktivieren enables each control only while
 * its group switch is false. saveZE validates first, then builds an AbteilungEinstellungen from
 * the current control values and passes it with abt to Facade. When parentOption.Value is false,
 * saveZE also stores the standard and youth automatic break deduction lists for abteilung.ID
 * through SingletonBusinessFacade.
 */
using System;
using System.Collections.Generic;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using EvroLor.UserManagement;

namespace QuavaTor;

public partial class WndAbteilung : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Two switches govern two groups. SwitchAlgemeinEinstellungen covers activation, its start
    /// date, Ruestzeit and both core time ranges. SwitchUberstundenEinstellungen covers the four
    /// overtime controls. A switch set to true disables its whole group.
    /// </summary>
    private void VererbbareEinstellungenAktivieren()
    {
        SwitchZeiterfassungAktiv.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        DPZeiterfassungAktivSeit.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        TxtRuestzeit.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        tpKernarbeit1Von.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        tpKernarbeit1Bis.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        tpKernarbeit2Von.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        tpKernarbeit2Bis.IsEnabled =
            SwitchAlgemeinEinstellungen == false ? true : false;
        TxtUeberstundenkontoMax.IsEnabled =
            SwitchUberstundenEinstellungen == false ? true : false;
        TxtUeberstundenMonatMax.IsEnabled =
            SwitchUberstundenEinstellungen == false ? true : false;
        TxtUeberstundenVerfall.IsEnabled =
            SwitchUberstundenEinstellungen == false ? true : false;
        SwitchMinusstundenVerrechnen.IsEnabled =
            SwitchUberstundenEinstellungen == false ? true : false;
    }

    private void saveZE()
    {
        // Validation runs before any control value is read or parsed.
        GuiValidatingResult result = ValidateAbteilungEinstellungen();
        if (!result.valide)
        {
            // When validation fails, the messages are shown and the method returns, so nothing is
            // stored.
            Validator.Fehlermeldung(result);
            return;
        }


				// The two switch flags are copied from abtEinstellungen, not from controls.
				// ZeiterfassungAktivSeit is set only if a date is picked and
				// SwitchZeiterfassungAktiv is checked, otherwise null. It is midnight of the
				// picked day, using the offset of that date as a DateTimeOffset. Ruestzeit uses
				// int.Parse, which throws on non-integer text. The break calculation mode is 1 for
				// anteilig, 2 for vollstaendig and 0 if neither is checked; anteilig wins if both
				// are checked.
				var iEinstellungen = new AbteilungEinstellungen
        {
            SwitchAlgemeinEinstellungen = abtEinstellungen.SwitchAlgemeinEinstellungen,
            SwitchUberstundenEinstellungen = abtEinstellungen.SwitchUberstundenEinstellungen,
            UeberstundenkontoMax = TxtUeberstundenkontoMax.Value,
            UeberstundenMonatMax = TxtUeberstundenMonatMax.Value,
            UeberstundenVerfall = TxtUeberstundenVerfall.ValueDefault(),
            MinusstundenVerrechnen = SwitchMinusstundenVerrechnen.IsChecked == true ? true : false,
            ZeiterfassungAktiv = (SwitchZeiterfassungAktiv.IsChecked == true ? true : false),
            ZeiterfassungAktivSeit = DPZeiterfassungAktivSeit.SelectedDate.HasValue && SwitchZeiterfassungAktiv.IsChecked == true ? new DateTimeOffset(DPZeiterfassungAktivSeit.SelectedDate.Value.Year, DPZeiterfassungAktivSeit.SelectedDate.Value.Month, DPZeiterfassungAktivSeit.SelectedDate.Value.Day, 0, 0, 0, new DateTimeOffset(DPZeiterfassungAktivSeit.SelectedDate.Value).Offset) : (DateTimeOffset?)null,
            Ruestzeit = int.Parse(TxtRuestzeit.Text),
            Kernarbeitszeit1Von = tpKernarbeit1Von.Value,
            Kernarbeitszeit1Bis = tpKernarbeit1Bis.Value,
            Kernarbeitszeit2Von = tpKernarbeit2Von.Value,
            Kernarbeitszeit2Bis = tpKernarbeit2Bis.Value,
            NettoZeitVon_MO = TimePickerNettoVon_MO.Value,
						NettoZeitBis_MO = TimePickerNettoBis_MO.Value,
						NettoZeitVon_DI = TimePickerNettoVon_DI.Value,
						NettoZeitBis_DI = TimePickerNettoBis_DI.Value,
						NettoZeitVon_MI = TimePickerNettoVon_MI.Value,
						NettoZeitBis_MI = TimePickerNettoBis_MI.Value,
						NettoZeitVon_DO = TimePickerNettoVon_DO.Value,
						NettoZeitBis_DO = TimePickerNettoBis_DO.Value,
						NettoZeitVon_FR = TimePickerNettoVon_FR.Value,
						NettoZeitBis_FR = TimePickerNettoBis_FR.Value,
						NettoZeitVon_SA = TimePickerNettoVon_SA.Value,
						NettoZeitBis_SA = TimePickerNettoBis_SA.Value,
						NettoZeitVon_SO = TimePickerNettoVon_SO.Value,
						NettoZeitBis_SO = TimePickerNettoBis_SO.Value,
            AnfangsZeitText = txtAnfangsZeitText.Text,
            EndeZeitText = txtEndeZeitText.Text,
            PauseSettingsParent = parentOption.Value,
            BerechnungsverfAutomPausenabzug = radioBerVerfAutoPauseAnteilig.IsChecked == true ? 1 : radioBerVerfAutoPauseVollstaendig.IsChecked == true ? 2 : 0
        };

        // The main settings are saved before the break lists, and this save happens whether or not
        // the department inherits break settings.
        Facade.Instance.AbteilungEinstellungenSpeichern(iEinstellungen, abt);

        // Only a department whose break settings are not inherited from its parent gets its own
        // break deduction lists stored.
        if (parentOption.Value == false)
        {
            List<PausenabzugDefinition> li = new List<PausenabzugDefinition>();
            foreach (var d in ListPausenabzuege)
                li.Add(d);
            SingletonBusinessFacade.Instance.AbteilungEinstellungAutoPausenabzuegeStandardSpeichern(li, abteilung.ID);

            // The same list is reused, so it is cleared to keep the standard entries out of the
            // youth list.
            li.Clear();
            foreach (var d in ListPausenabzuegeJugendlichen)
                li.Add(d);
            SingletonBusinessFacade.Instance.AbteilungEinstellungAutoPausenabzuegeJugendlicheSpeichern(li, abteilung.ID);
        }
    }
    
}
