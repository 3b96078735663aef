/*
 * Validates the department settings page and records user edits in the WndAbteilung window.
 * ValidateAbteilungEinstellungen runs its checks in a fixed order: activation date, set-up time,
 * two core-time pairs, then one net-time pair per weekday. Every check after the first runs only
 * while the result is still valid, so the caller gets just the first failure, with its message,
 * focus control, label and control type. The key, click and value-changed handlers set the shared
 * flags dataChanged and need_ZE_Berechnung or need_ZE_Pause_Berechnung. The add and delete buttons
 * edit the two break-deduction lists, ListPausenabzuege and ListPausenabzuegeJugendlichen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.WPF.Controls;
using EvroLor.Utils;

namespace QuavaTor
{
    using Evrolor.Suite.Core.Services;
    using Evrolor.Zeiterfassung.Data;
    using Evrolor.Zeiterfassung.Logic;
    using QuavaTor.Businnes;
    using System.Windows.Input;
    using System.Windows.Media.TextFormatting;
    using System.Xml.Linq;

    /// <summary>
    /// Interaction logic for WndAbteilung.xaml
    /// </summary>
    public partial class WndAbteilung : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Prüft alle Benutzereingaben auf der Einstellungsseite der Abteilung auf Gültigkeit und Konsistenz
        /// </summary>
        /// <returns></returns>
        private GuiValidatingResult ValidateAbteilungEinstellungen()
        {
            // The result starts as valid, with empty message and label and no focus target or
            // type. If no check below fails, the caller receives it unchanged.
            GuiValidatingResult validatingResult = new GuiValidatingResult();
            validatingResult.valide = true;
            validatingResult.msg = "";
            validatingResult.targetName = "";
            validatingResult.focusTarget = null;
            validatingResult.targetType = null;

            // The flag is still true at this point, but the guard follows the same pattern as
            // every later block: each block runs only if nothing before it failed, so a failure is
            // never overwritten by a later check.
            if (validatingResult.valide)
            {
                // The check is skipped when no date is selected or when IsChecked is null, the
                // indeterminate state of a three-state toggle. Either case counts as valid here.
                if (DPZeiterfassungAktivSeit.SelectedDate != null && SwitchZeiterfassungAktiv.IsChecked != null)
                {
                    // The global settings are loaded only when the department switch is on. With
                    // the switch off, the selected date is not compared at all.
                    if (SwitchZeiterfassungAktiv.IsChecked == true)
                    {
                        GlobaleEinstellungen globaleEinstellungen =
                            Facade.Instance.ErmittleGlobaleEinstellungen();

                        // This builds midnight of the selected day, whatever time part
                        // SelectedDate carries. The offset comes from converting the DateTime to
                        // DateTimeOffset, which for a Local or Unspecified kind is the machine's
                        // local offset at that date.
                        DateTime dt = DPZeiterfassungAktivSeit.SelectedDate.Value;
                        var ZeiterfassungAbteilungAktivSeit = new DateTimeOffset(dt.Year, dt.Month, dt.Day,
                            0, 0, 0, new DateTimeOffset(DPZeiterfassungAktivSeit.SelectedDate.Value).Offset);

                        // All four conditions must hold to reject the date. Global tracking must
                        // be on, the global start must be set, the department must not use
                        // SwitchAlgemeinEinstellungen, and the global start date must be strictly
                        // later. Example: a global start of 1 April with a department date of 15
                        // March fails. A department date of 1 April passes, because equal dates
                        // are not rejected.
                        if (globaleEinstellungen.ZeiterfassungAktiv == true &&
                            globaleEinstellungen.ZeiterfassungAktivSeit.HasValue == true &&
                            globaleEinstellungen.ZeiterfassungAktivSeit.Value.Date > ZeiterfassungAbteilungAktivSeit.Date &&
                            SwitchAlgemeinEinstellungen == false)
                        {
                            validatingResult.valide = false;
                            // Focus goes back to the date picker so the user can pick a later day.
                            // The label comes from the global-settings prompt resource.
                            validatingResult.msg = SuiteI18N.Res("MsgNichtVorGlobalenAktivierungszeit");
                            validatingResult.focusTarget = DPZeiterfassungAktivSeit;
                            validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenGlobalPromptZeiterfassungAktiv");
                            validatingResult.targetType = typeof(DatePicker);
                        }
                    }
                }
            }

            if (validatingResult.valide)
            {
                try
                {
                    // The parsed number is discarded; only whether parsing succeeds matters. Empty
                    // text or text such as "12a" raises FormatException and is reported below.
                    // Only FormatException is caught here, so other exceptions from int.Parse
                    // leave this method.
                    int.Parse(TxtRuestzeit.Text);
                }
                catch (FormatException formatException)
                {
                    validatingResult.valide = false;
                    // Unlike every other check in this method, the message is the framework's
                    // exception text, not a localized resource string.
                    validatingResult.msg = formatException.Message;
                    validatingResult.focusTarget = TxtRuestzeit;
                    validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenPromptRuestzeit");
                    validatingResult.targetType = typeof(TextBox);
                }
            }

            //Arbeitszeiten Kernarbeitszeiten
            if (validatingResult.valide)
            {
                // The first core-time pair is checked only if at least one of its pickers is
                // filled. Leaving both empty is valid and means no core time is set.
                if ((!tpKernarbeit1Von.IsEmpty) || !tpKernarbeit1Bis.IsEmpty)
                {
                    // When only one side is filled, focus goes to the empty side, which the user
                    // has to complete.
                    if (tpKernarbeit1Von.IsEmpty && !tpKernarbeit1Bis.IsEmpty)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = tpKernarbeit1Von;
                        validatingResult.targetName =
                            SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (!tpKernarbeit1Von.IsEmpty && tpKernarbeit1Bis.IsEmpty)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = tpKernarbeit1Bis;
                        validatingResult.targetName =
                            SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else
                    {
                        // Both pickers are filled here, because the branches above have taken
                        // every case where exactly one reports IsEmpty. The start must be strictly
                        // earlier than the end. Example: 09:00 to 09:00 fails, and so does 15:00
                        // to 09:00. 09:00 to 15:00 passes.
                        if (tpKernarbeit1Von.Value.Value >= tpKernarbeit1Bis.Value.Value)
                        {
                            validatingResult.valide = false;
                            // The message resource differs from the one used for a missing value,
                            // and focus goes to the end picker, as the value to correct.
                            validatingResult.msg = SuiteI18N.Res("MsgVonGroesserAlsBis");
                            validatingResult.focusTarget = tpKernarbeit1Bis;
                            validatingResult.targetName =
                                SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                            validatingResult.targetType = typeof(TimePicker);
                        }
                    }
                }
            }

            //Arbeitszeiten Kernarbeitszeiten
            if (validatingResult.valide)
            {
                // The second core-time pair follows the same rules as the first, independently of
                // it. It is only reached if the first pair passed.
                if (!tpKernarbeit2Von.IsEmpty || !tpKernarbeit2Bis.IsEmpty)
                {
                    if (tpKernarbeit2Von.IsEmpty && !tpKernarbeit2Bis.IsEmpty)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = tpKernarbeit2Von;
                        validatingResult.targetName =
                            SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (!tpKernarbeit2Von.IsEmpty && tpKernarbeit2Bis.IsEmpty)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = tpKernarbeit2Bis;
                        validatingResult.targetName =
                            SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else
                    {
                        // As with the first pair, equal or reversed times fail and focus goes to
                        // the end picker.
                        if (tpKernarbeit2Von.Value.Value >= tpKernarbeit2Bis.Value.Value)
                        {
                            validatingResult.valide = false;
                            validatingResult.msg = SuiteI18N.Res("MsgVonGroesserAlsBis");
                            validatingResult.focusTarget = tpKernarbeit2Bis;
                            validatingResult.targetName =
                                SuiteI18N.Res("DialogEinstellungenGlobalPromptKernarbeitszeiten");
                            validatingResult.targetType = typeof(TimePicker);
                        }
                    }
                }
            }

            #region NettoZeit 

            // Each weekday's net-time pair is tested on Value against null, not on IsEmpty as the
            // core times are. A pair with neither side set is valid. Every weekday uses the same
            // label resource, so the message does not say which day failed; only focusTarget
            // identifies it.
            if (validatingResult.valide)
            {
                if (TimePickerNettoVon_MO.Value != null || TimePickerNettoBis_MO.Value != null)
                {
                    // A missing start with a set end puts focus on the start picker. The next
                    // branch handles the opposite case and puts focus on the end picker.
                    if (TimePickerNettoVon_MO.Value == null && TimePickerNettoBis_MO.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_MO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_MO.Value != null && TimePickerNettoBis_MO.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_MO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_MO.Value == TimePickerNettoBis_MO.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_MO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }

            }

            if (validatingResult.valide)
            {
                // The _DI pair follows the same three checks as the _MO pair: one side missing,
                // the other side missing, or both equal.
                if (TimePickerNettoVon_DI.Value != null || TimePickerNettoBis_DI.Value != null)
                {
                    if (TimePickerNettoVon_DI.Value == null && TimePickerNettoBis_DI.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_DI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_DI.Value != null && TimePickerNettoBis_DI.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_DI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_DI.Value == TimePickerNettoBis_DI.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_DI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }
            }

            if (validatingResult.valide)
            {
                // The _MI pair is checked the same way; a reversed range is accepted.
                if (TimePickerNettoVon_MI.Value != null || TimePickerNettoBis_MI.Value != null)
                {
                    if (TimePickerNettoVon_MI.Value == null && TimePickerNettoBis_MI.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_MI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_MI.Value != null && TimePickerNettoBis_MI.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_MI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_MI.Value == TimePickerNettoBis_MI.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_MI;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }

            }

            if (validatingResult.valide)
            {
                // The _DO pair is checked the same way, with the same shared label.
                if (TimePickerNettoVon_DO.Value != null || TimePickerNettoBis_DO.Value != null)
                {
                    if (TimePickerNettoVon_DO.Value == null && TimePickerNettoBis_DO.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_DO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_DO.Value != null && TimePickerNettoBis_DO.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_DO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_DO.Value == TimePickerNettoBis_DO.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_DO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }
            }

            if (validatingResult.valide)
            {
                // The _FR pair is checked the same way.
                if (TimePickerNettoVon_FR.Value != null || TimePickerNettoBis_FR.Value != null)
                {
                    if (TimePickerNettoVon_FR.Value == null && TimePickerNettoBis_FR.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_FR;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_FR.Value != null && TimePickerNettoBis_FR.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_FR;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_FR.Value == TimePickerNettoBis_FR.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_FR;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }

            }

            if (validatingResult.valide)
            {
                // The _SA pair is checked the same way.
                if (TimePickerNettoVon_SA.Value != null || TimePickerNettoBis_SA.Value != null)
                {
                    if (TimePickerNettoVon_SA.Value == null && TimePickerNettoBis_SA.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_SA;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_SA.Value != null && TimePickerNettoBis_SA.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_SA;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_SA.Value == TimePickerNettoBis_SA.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_SA;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }

            }

            if (validatingResult.valide)
            {
                // The _SO pair is the last check. If it passes and nothing earlier failed, the
                // result stays valid.
                if (TimePickerNettoVon_SO.Value != null || TimePickerNettoBis_SO.Value != null)
                {
                    if (TimePickerNettoVon_SO.Value == null && TimePickerNettoBis_SO.Value != null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoVon_SO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_SO.Value != null && TimePickerNettoBis_SO.Value == null)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgBeideWerteAusfuellen");
                        validatingResult.focusTarget = TimePickerNettoBis_SO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                    else if (TimePickerNettoVon_SO.Value == TimePickerNettoBis_SO.Value)
                    {
                        validatingResult.valide = false;
                        validatingResult.msg = SuiteI18N.Res("MsgVonOderBisKeinenKorekten");
                        validatingResult.focusTarget = TimePickerNettoVon_SO;
                        validatingResult.targetName = SuiteI18N.Res("DialogEinstellungenMitarbeiterGroupBoxNettoZeit2");
                        validatingResult.targetType = typeof(TimePicker);
                    }
                }

            }

            #endregion

            // At most one failure is described. valide is false exactly when some check set it,
            // and the other fields belong to that check.
            return validatingResult;
        }

        /// <summary>
        /// This handler runs on every KeyDown the picker receives, not only on keys that change the
        /// value, so simply pressing a key in the field marks the settings changed. It also
        /// requests the time-tracking recalculation.
        /// </summary>
        private void TxtKernarbeit1Von_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same effect as the start handler: any key in the first end picker sets both flags.
        /// </summary>
        private void TxtKernarbeit1Bis_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same as the first pair: any key in the second start picker sets dataChanged and
        /// need_ZE_Berechnung.
        /// </summary>
        private void TxtKernarbeit2Von_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same as the other core-time pickers, for the second end picker.
        /// </summary>
        private void TxtKernarbeit2Bis_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Fragt nach Änderungen in der Ruestzeit 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtRuestzeit_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key, including one that leaves the text unchanged, sets both flags. The text
            // itself is checked only later by int.Parse during validation.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Fragt nach Änderungen im Switch zeiterfassungAktiv
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchZeiterfassungAktiv_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the switch sets both flags, even when the resulting state matches the saved
            // one.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DPZeiterfassungAktivSeit_CalendarOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fragt nach Änderungen im DPZeiterfassungAktivSeit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DPZeiterfassungAktivSeit_KeyDown(object sender, KeyEventArgs e)
       
        {
            // Only keyboard input in the date picker is tracked here. A date picked with the mouse
            // from the calendar does not pass through this handler.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Fragt nach Änderungen im UeberstundenMonatMax
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtUeberstundenMonatMax_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key in the monthly overtime maximum field sets both flags. This field is not
            // parsed or checked in ValidateAbteilungEinstellungen.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Fragt nach Änderungen im Überstundenverfall
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtUeberstundenVerfall_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key in the overtime expiry field sets both flags. Like the monthly maximum, this
            // field is not checked during validation.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Fragt nach Änderungen im Switch MinusstudenVerrechnen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchMinusstundenVerrechnen_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the switch sets dataChanged and need_ZE_Berechnung.
            try
            {
                dataChanged = true;
                need_ZE_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one sets only dataChanged and requests no recalculation.
        /// So a time change routed through it marks the settings changed without setting either
        /// recalculation flag.
        /// </summary>
        private void TimePicker_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                dataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Time changes on the automatic-pause tab request the pause recalculation,
        /// need_ZE_Pause_Berechnung, instead of need_ZE_Berechnung.
        /// </summary>
        private void TimePicker_AutoPauseTab_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void NettoZeitHelText_ToolTipClosing(object sender,ToolTipEventArgs e )
        {
            try
            {
                // The tooltip is cleared and then set again to freshly formatted text each time it
                // closes. Environment.NewLine is passed as argument {0}, so any {0} in the
                // resource text becomes a line break.
                NettoZeitHelText.ToolTip = null;
                NettoZeitHelText.ToolTip = string.Format(SuiteI18N.Res("NettoZeitFunktioniertHelpText"), Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void radioBerVerfAutoPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Choosing an option among the automatic-pause calculation radio buttons requests
                // the pause recalculation.
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAddPaDefStandard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new definition has whatever values its parameterless constructor gives it.
                // The user edits it afterwards in the list.
                PausenabzugDefinition neu = new PausenabzugDefinition();
                ListPausenabzuege.Add(neu);
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAddPaDefJugendliche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as the standard button, but the new definition goes into the separate list
                // for young workers, which is edited independently.
                PausenabzugDefinition neu = new PausenabzugDefinition();
                ListPausenabzuegeJugendlichen.Add(neu);
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnLoeschenPaDefStandard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, SelectedItem is null and the cast yields null. If the
                // selected item is not a PausenabzugDefinition, the cast throws
                // InvalidCastException, which is logged, and neither flag is set. The flags are
                // set whether or not Remove actually removed anything.
                PausenabzugDefinition neu = (PausenabzugDefinition)this.dgPausenabzuege.SelectedItem;
                ListPausenabzuege.Remove(neu);
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnLoeschenPaDefJugendliche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The young workers' grid follows the same rules as the standard one: a null
                // selection passes through the cast, and a wrong item type throws before the flags
                // are set.
                PausenabzugDefinition neu = (PausenabzugDefinition)this.dgPausenabzuegeJugendlichen.SelectedItem;
                ListPausenabzuegeJugendlichen.Remove(neu);
                dataChanged = true;
                need_ZE_Pause_Berechnung = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
