/*
 * Restores and lays out the option panels of the report options window. Show and hide helpers
 * switch individual panels between visible and collapsed, and some of them also load data, set the
 * isNeedPeriod flag or build the yes/no property filter controls. When an existing scheduled
 * report is edited, SetForEdit reads the saved sync settings and the job's stored object lists and
 * writes them back into the controls. It only touches panels that are visible at that point, so
 * the visibility helpers have to run first. Small helpers restore department selections, apply
 * calendar-report parameters and fill default date ranges.
 */
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Property;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

namespace QuavaTor
{
    public partial class BerichtOptionen : Window
    {
        /// <summary>
        /// Refills the window from a saved scheduled report job. Each visible panel is restored
        /// from its key in the saved settings. The control's current value is passed as the
        /// fallback, so a key that was never stored leaves that control as it was. Collapsed panels
        /// are skipped entirely, which means the visibility helpers must run before this method.
        /// </summary>
        private void SetForEdit()
        {
            // Only edit mode has saved settings to load. A new report keeps the defaults already
            // in the controls.
            if (IsBerictEdit == false)
            {
                return;
            }

            Facade facade = Facade.Instance;
            // The settings are looked up under the report-output settings type, keyed by the job's
            // SyncJobId. Every restore step below reads from this one list.
            SyncSettingsList settings = facade.GetSyncServiceSettings(SyncSettingsTyp.BerichtZeitausgabe, syncServiceJob.SyncJobId);

            // From and to dates are restored only when both date panels are visible, because the
            // two are saved as a pair.
            if ((spVon.Visibility == Visibility.Visible && spBis.Visibility == Visibility.Visible))
            {
                dpVon.SelectedDate = settings.ToDateTime(SyncSettingsEnum.BerichtZeitausgabeVon, dpVon.SelectedDate);
                dpBis.SelectedDate = settings.ToDateTime(SyncSettingsEnum.BerichtZeitausgabeBis, dpBis.SelectedDate);
            }

            // Employee selection is restored in one of two ways. A department-based job reloads
            // its units, and any other job reloads the employees by their stored IDs. In both
            // cases the employee count shown is refreshed afterwards.
            if (spMitarbeiterauswahl.Visibility == Visibility.Visible)
            {
                if (IAbteilungenSelected)
                {
                    SetAbteilungen(syncServiceJob);
                }
                else
                {
                    // Employees are appended to the Mitarbeiter collection without clearing it
                    // first. MitarbeiterFiltering is then run over the combined list.
                    var mitarbeiterIdList = syncServiceJob.HasObjectsList.GetMitarbeiterIdList();
                    foreach (ulong id in mitarbeiterIdList)
                    {
                        Mitarbeiter ma = facade.GetMitarbeiter(id);
                        Mitarbeiter.Add(ma);
                    }

                    MitarbeiterFiltering();
                }

                AnzahlMitarbeiterAktualisieren();
            }

            // Recipient restore: the personal calendar report always uses manual selection with
            // the stored recipient IDs. Other reports read ToSentTyp from the settings, defaulting
            // to AllUsers when the key is missing.
            if (spSendTo.Visibility == Visibility.Visible)
            {
                if (bericht == BerichtTyp.PersonalKalenderBericht)
                {
                    rcbManualSelect.IsChecked = true;
                    var sentToIdList = syncServiceJob.HasObjectsList.GetToSentIdList();
                    foreach (ulong id in sentToIdList)
                    {
                        manualToSendList.Add(id);
                    }
                }
                else
                {
                    // A ToSentTyp other than AllUsers or MitarbeiterAus matches neither branch, so
                    // neither radio button is set here.
                    ToSentTyp targetOption = (ToSentTyp)settings.ToInt(SyncSettingsEnum.ToSentTyp, (int)ToSentTyp.AllUsers);
                    if (targetOption == ToSentTyp.AllUsers)
                    {
                        rcbDirectoBerichtUser.IsChecked = true;
                    }
                    else if (targetOption == ToSentTyp.MitarbeiterAus)
                    {
                        rcbManualSelect.IsChecked = true;
                        var sentToIdList = syncServiceJob.HasObjectsList.GetToSentIdList();
                        foreach (ulong id in sentToIdList)
                        {
                            manualToSendList.Add(id);
                        }
                    }
                }

                AnzahToSendListAktualisieren();
            }

            if (spJahr.Visibility == Visibility.Visible)
            {
                dpJahr.SelectedDate = settings.ToDateTime(SyncSettingsEnum.BerichtZeitausgabeJahr, dpJahr.SelectedDate);
            }

            // Every calendar entry type is set explicitly to selected or unselected by whether its
            // ID is in the stored list. The saved selection therefore fully replaces whatever was
            // checked before, and an empty stored list clears all of them.
            if (panelAbsences.Visibility == Visibility.Visible)
            {
                List<int> stelleIdList = syncServiceJob.HasObjectsList.GetCalendarEntryTypeIdList();

                foreach (CalendarEntryType item in listCalendarEntryTypes)
                {
                    if (stelleIdList.Exists((t) => t == item.ID))
                    {
                        item.IstSelected = true;
                    }
                    else
                    {
                        item.IstSelected = false;
                    }
                }

                AnzahlAn_AbwesenheitenAktualisieren();

                // Statuses are matched on ChangeID against the stored string list, using the same
                // set-or-clear rule as the entry types.
                List<string> statusIdList = syncServiceJob.HasObjectsList.GetCalendarEntryStatusList();
                foreach (CalendarEntryChange item in listStatuses)
                {
                    if (statusIdList.Exists((t) => t == item.ChangeID))
                    {
                        item.IstSelected = true;
                    }
                    else
                    {
                        item.IstSelected = false;
                    }
                }

                AnzahlAn_Status();

                // When the "all statuses" flag is saved as true, the status list is disabled and
                // the checkbox is ticked. A missing key counts as false.
                lstvStatus.IsEnabled = !settings.ToBool(SyncSettingsEnum.IsAlleStatus, false);
                chkAllStatus.IsChecked = settings.ToBool(SyncSettingsEnum.IsAlleStatus, false);
            }

            if (panelAnAbwesenheiten.Visibility == Visibility.Visible)
            {
                // Presence and absence kinds are matched by Name, not by an ID. A kind is selected
                // only if its name appears in the stored list.
                List<string> statusIdList = syncServiceJob.HasObjectsList.GetAnAbwesenheitList();
                foreach (EvrolorAnAbwesenheitPresentationElement item in AnAbwesenheiten)
                {
                    if (statusIdList.Exists((t) => t == item.Name))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }

                AnAbwesenheiten_Status();
            }

            if (panelVonBisWochendatum.Visibility == Visibility.Visible)
            {
                dpKWVon.SelectedDate = settings.ToDateTime(SyncSettingsEnum.BerichtZeitausgabeKWVon, dpKWVon.SelectedDate);
                dpKWBis.SelectedDate = settings.ToDateTime(SyncSettingsEnum.BerichtZeitausgabeKWBis, dpKWBis.SelectedDate);
                rcbHochformat.IsChecked = settings.ToBool(SyncSettingsEnum.BerichtZeitausgabeIsQuer, rcbHochformat.IsChecked.Value);
                // skillsListVM is the list loaded by WochenVonBisDatumEinblenden. The skills can
                // only be restored after that helper has filled it.
                List<int> skillIdList = syncServiceJob.HasObjectsList.GetSkillIdList();
                foreach (SkillVM item in skillsListVM)
                {
                    if (skillIdList.Exists((t) => t == item.ID))
                    {
                        item.isChecked = true;
                    }
                    else
                    {
                        item.isChecked = false;
                    }
                }
            }

            if (spTitle.Visibility == Visibility.Visible)
            {
                txtTitle.Text = settings.ToMyString(SyncSettingsEnum.BerichtZeitausgabeTitle, txtTitle.Text);
            }

            if (spJahrUndMonat.Visibility == Visibility.Visible)
            {
                // The current year is kept as a nullable value so it can be put back if reading or
                // assigning the stored year throws.
                int? year = ((int?)cboYear.SelectedItem);

                try
                {
                    // The unboxing cast of SelectedItem to int throws when no year is selected.
                    // The catch then restores the previous selection instead of failing the whole
                    // restore.
                    cboYear.SelectedItem = settings.ToInt(SyncSettingsEnum.BerichtJahr, (int)cboYear.SelectedItem);
                }
                catch
                {
                    cboYear.SelectedItem = year;
                }

                // Months are stored 1-based and the combo box is 0-based. A stored 3 selects index
                // 2 (March), and when the key is missing the fallback SelectedIndex + 1 maps back
                // to the current index.
                cboMonth.SelectedIndex = settings.ToInt(SyncSettingsEnum.BerichtMonat, cboMonth.SelectedIndex + 1) - 1;
                numMonatAnzahl.Value = settings.ToDouble(SyncSettingsEnum.JahrMonatAnzahl, numMonatAnzahl.Value.Value);

                // A saved color string that is empty or whitespace leaves the picker unchanged. A
                // string the converter rejects is swallowed by the empty catch, which also leaves
                // the color as it was.
                string colorRGB = settings.ToMyString(SyncSettingsEnum.WOrkDaysColor, "");
                if (!string.IsNullOrWhiteSpace(colorRGB))
                {
                    try
                    {
                        cpWorkDays.CurrentColor.Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(colorRGB);
                    }
                    catch { }
                }

                colorRGB = settings.ToMyString(SyncSettingsEnum.FreeDaysColor, "");
                if (!string.IsNullOrWhiteSpace(colorRGB))
                {
                    try
                    {
                        cpFreeDays.CurrentColor.Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(colorRGB);
                    }
                    catch { }
                }
            }

            if (spMonatAuswahl.Visibility == Visibility.Visible)
            {
                var year = ((int?)cboYear_2.SelectedItem);

                try
                {
                    // Same guarded year restore as above, for the single-month panel. This panel
                    // reads the same BerichtJahr key.
                    cboYear_2.SelectedItem = settings.ToInt(SyncSettingsEnum.BerichtJahr, (int)cboYear_2.SelectedItem);
                }
                catch
                {
                    cboYear_2.SelectedItem = year;
                }

                cboMonth_2.SelectedIndex = settings.ToInt(SyncSettingsEnum.BerichtMonat, cboMonth_2.SelectedIndex + 1) - 1;
            }

            if (spVonBisMonatAuswahl.Visibility == Visibility.Visible)
            {
                var yearVon = ((int?)cboYear_Von.SelectedItem);
                var yearBis = ((int?)cboYear_Bis.SelectedItem);

                try
                {
                    // The from and to year combos are restored separately, each with its own
                    // fallback. A failure on one therefore does not reset the other.
                    cboYear_Von.SelectedItem = settings.ToInt(SyncSettingsEnum.BerichtJahr, (int)cboYear_Von.SelectedItem);
                }
                catch
                {
                    cboYear_Von.SelectedItem = yearVon;
                }

                try
                {
                    cboYear_Bis.SelectedItem = settings.ToInt(SyncSettingsEnum.BerichtJahrBis, (int)cboYear_Bis.SelectedItem);
                }
                catch
                {
                    cboYear_Bis.SelectedItem = yearBis;
                }

                // The from month shares the BerichtMonat key with the other month panels, while
                // the to month has its own BerichtMonatBis key. Both use the same 1-based to
                // 0-based conversion.
                cboMonth_Von.SelectedIndex = settings.ToInt(SyncSettingsEnum.BerichtMonat, cboMonth_Von.SelectedIndex + 1) - 1;
                cboMonth_Bis.SelectedIndex = settings.ToInt(SyncSettingsEnum.BerichtMonatBis, cboMonth_Bis.SelectedIndex + 1) - 1;
            }

            if (spMonatDruckOptonen.Visibility == Visibility.Visible)
            {
                chkPrintLegend.IsChecked = settings.ToBool(SyncSettingsEnum.IsMonatPrintLegend, chkPrintLegend.IsChecked.Value);
                chkIgnoreApplicationEntries.IsChecked = settings.ToBool(SyncSettingsEnum.IsMonatIgnoreApplicationEntries, chkIgnoreApplicationEntries.IsChecked.Value);
                chkDisplayOrgUnits.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsDisplayOrgUnits, chkDisplayOrgUnits.IsChecked.Value);
                chkShowHolidays.IsChecked = settings.ToBool(SyncSettingsEnum.IsMonatShowHolydaysInLeaveColumn, chkShowHolidays.IsChecked.Value);
                chkPrintProjects.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsDisplayProjekt, chkPrintProjects.IsChecked.Value);

                chkLeaveColumn.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsAuswahlColumnaLeave, chkLeaveColumn.IsChecked.Value);
                chkRemLeaveColumn.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsAuswahlColumnaRemLeave, chkRemLeaveColumn.IsChecked.Value);
                chkSkipUserWithoutData.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsAuswahlColumnaSkips, chkSkipUserWithoutData.IsChecked.Value);
                chkPrintSubstitutes.IsChecked = settings.ToBool(SyncSettingsEnum.IsMonatIsAuswahlColumnaPrintSubstitutes, chkPrintSubstitutes.IsChecked.Value);
                chkPlain.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsPlainView, chkPlain.IsChecked.Value);
                chkDisplayPersonalNumber.IsChecked = settings.ToBool(SyncSettingsEnum.MonatIsAuswahlColumnaPersonalNumber, chkDisplayPersonalNumber.IsChecked.Value);

                // The monthly print options reuse the saved presence/absence list, but apply it to
                // entryTypList instead of AnAbwesenheiten.
                List<string> statusIdList = syncServiceJob.HasObjectsList.GetAnAbwesenheitList();
                foreach (EvrolorAnAbwesenheitPresentationElement item in entryTypList)
                {
                    if (statusIdList.Exists((t) => t == item.Name))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }

            if (spJahrForJahresKalendar.Visibility == Visibility.Visible)
            {
                var year = ((int?)cboKalendarYear.SelectedItem);

                try
                {
                    // The year-calendar combo reads the same BerichtJahr key as the other year
                    // combos, with the same fallback to its previous selection.
                    cboKalendarYear.SelectedItem = settings.ToInt(SyncSettingsEnum.BerichtJahr, (int)cboKalendarYear.SelectedItem);
                }
                catch
                {
                    cboKalendarYear.SelectedItem = year;
                }
            }

            if (spJahreKalendarOptionen.Visibility == Visibility.Visible)
            {
                chkIgnoreApplicationEntries2.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarIgnoreApplicationEntries, chkIgnoreApplicationEntries2.IsChecked.Value);
                chkPrintSickLeave.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarPrintSickLeave, chkPrintSickLeave.IsChecked.Value);
                chkPrintHolidays.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarPrintHolydays, chkPrintHolidays.IsChecked.Value);
                chkPrintLegend2.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarIsPrintLegend, chkPrintLegend2.IsChecked.Value);
                chkPrintLeaveTable.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarIsPrintLeaveTable, chkPrintLeaveTable.IsChecked.Value);

                // The year-calendar colors use the same two color keys as the year-and-month
                // panel. An empty or whitespace string skips the assignment.
                string colorRGB = settings.ToMyString(SyncSettingsEnum.WOrkDaysColor, "");
                if (!string.IsNullOrWhiteSpace(colorRGB))
                {
                    cpJahreWorkDays.CurrentColor.Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(colorRGB);
                }
                colorRGB = settings.ToMyString(SyncSettingsEnum.FreeDaysColor, "");
                if (!string.IsNullOrWhiteSpace(colorRGB))
                {
                    cpJahreFreeDays.CurrentColor.Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(colorRGB);
                }

                // numericPrioritaat.Value is a nullable double and its .Value is read as the
                // fallback, so the control needs a value before this runs.
                numericPrioritaat.Value = settings.ToDouble(SyncSettingsEnum.JahreKalendarPrioritaat, numericPrioritaat.Value.Value);

                chkPrintStellvetretung.IsChecked = settings.ToBool(SyncSettingsEnum.IsJahreKalendarPrintSubstitutes, chkPrintStellvetretung.IsChecked.Value);
            }

            if (spEintintrageOpcionsAnzeigen.Visibility == Visibility.Visible)
            {
                chkPersonalAnzeigen.IsChecked = settings.ToBool(SyncSettingsEnum.PersonalAnzeigen, chkPersonalAnzeigen.IsChecked.Value);
                chkEintrageInfoAnzeigen.IsChecked = settings.ToBool(SyncSettingsEnum.EintrageInfoAnzeigen, chkEintrageInfoAnzeigen.IsChecked.Value);
            }

            if (spUrlaubsuebersichtOpcions.Visibility == Visibility.Visible)
            {
                chkDreiSpaltenAnzeigen.IsChecked = settings.ToBool(SyncSettingsEnum.IsUrlaubsuebersichtOpcionThreeCollumns, chkDreiSpaltenAnzeigen.IsChecked.Value);
            }

            if (spAusgeblendete.Visibility == Visibility.Visible)
            {
                sbtnAusgeblendete.Value = settings.ToBool(SyncSettingsEnum.AusgeblendeteAnzeigen, sbtnAusgeblendete.Value);
            }

            if (spJubileumOpcionsAnzeigen.Visibility == Visibility.Visible)
            {
                chkMitGeburtsTag.IsChecked = settings.ToBool(SyncSettingsEnum.JubileumMitGeburtsTag, chkMitGeburtsTag.IsChecked.Value);
            }

            if (spStammDatenKompletBericht.Visibility == Visibility.Visible)
            {
                chkStammDatenKompletBericht.IsChecked = settings.ToBool(SyncSettingsEnum.StammDatenKompletBericht, chkStammDatenKompletBericht.IsChecked.Value);
            }

            if (spVerfallsDatumOr.Visibility == Visibility.Visible)
            {
                // When the key is missing the fallback is true, so the expiry-date option is
                // chosen over the fixed date by default.
                var isVerfallsDatum = settings.ToBool(SyncSettingsEnum.VerfallsDatumIsActive, true);
                if (isVerfallsDatum)
                {
                    rcVerfallsDatum.IsChecked = true;
                }
                else
                {
                    rcFixDatum.IsChecked = true;
                }
                
                // The expiry year and the fixed date are restored whichever radio button was
                // chosen. Their current values must be non-null because they serve as fallbacks.
                cboVerfallsYear.SelectedItem = settings.ToInt(SyncSettingsEnum.VerfallsDatumYear, (int)cboVerfallsYear.SelectedItem);
                dpFixDatum.SelectedDate = settings.ToDateTime(SyncSettingsEnum.VerfallsDatumYearFixDatum, dpFixDatum.SelectedDate.Value);

                chkHideNegativeValues.IsChecked = settings.ToBool(SyncSettingsEnum.VerfallsDatumNegativVersable, chkHideNegativeValues.IsChecked.Value);
            }

            if (spIsIndustriestunden.Visibility == Visibility.Visible)
            {
                chcIndustriestunden.IsChecked = settings.ToBool(SyncSettingsEnum.BerichtZeitausgabeIsIndustriestunden, chcIndustriestunden.IsChecked.Value);
            }
            
            if (stackFileTyp.Visibility == Visibility.Visible)
            {
                // The output format comes from the job itself rather than from the settings list.
                // PDF and any value not listed here both select the PDF option.
                switch (syncServiceJob.FileTyp)
                {
                    case BerichteFileTyp.Excel:
                        {
                            rcbExcel.IsChecked = true;
                        }
                        break;
                    case BerichteFileTyp.EXCELXML:
                        {
                            rcbExcelWerte.IsChecked = true;
                        }
                        break;
                    case BerichteFileTyp.PDF:
                    default:
                        {
                            rcbPDF.IsChecked = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when the job has at least one stored organisational unit ID. An empty list
        /// means the job selects employees individually.
        /// </summary>
        private bool GetIsAbteilungenSelected(SyncServiceJob newJob)
        {
            if (newJob.HasObjectsList.GetUnitsIdList().Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the department list from the unit IDs stored on the job. It clears first so
        /// that repeated calls do not duplicate entries, and it loads each unit through the
        /// facade's cached lookup.
        /// </summary>
        private void SetAbteilungen(SyncServiceJob newJob)
        {
            Abteilungen.Clear();
            Facade fc = Facade.Instance;

            var unitIds = newJob.HasObjectsList.GetUnitsIdList();
            foreach (int id in unitIds)
            {
                OrganisationalUnit unit = fc.GetUnitsWithCache(id);
                Abteilungen.Add(unit);
            }
        }

        /// <summary>
        /// Applies preset parameters when the window is opened for a specific case, gated by
        /// needSetParameters. For the calendar report, the only case handled, the employee list is
        /// replaced with the single employee userId, the filter is re-applied, and the year combo
        /// is filled for that employee with selectedYear.
        /// </summary>
        private void SetParameters()
        {
            if (needSetParameters == false) {
                return;
            }
            
            switch (bericht)
            {
                case BerichtTyp.KalendarBericht:
                {
                    Mitarbeiter.Clear();
                    Facade fc = Facade.Instance;
                    Mitarbeiter ma = fc.GetMitarbeiter(userId);
                    Mitarbeiter.Add(ma);
                    MitarbeiterFiltering();
                    FillcboKalendarYear(userId, selectedYear);
                }
                break;
            }
        }

        private void EintrageInfoEinblenden()
        {
            spEintintrageOpcionsAnzeigen.Visibility = Visibility.Visible;
        }

        private void UrlaubsuebersichtOpcionsEinblenden()
        {
            spUrlaubsuebersichtOpcions.Visibility = Visibility.Visible;
        }
        #region SetVisibility

        /// <summary>
        /// Shows the employee selection and rebuilds its property filter controls. If the logged-in
        /// user's ID is 0, gridSelbSelect is disabled. The from/to range is then re-evaluated
        /// through SetVonBis, which also runs when this panel is hidden.
        /// </summary>
        private void MitarbeiterauswahlEinblenden()
        {
            spMitarbeiterauswahl.Visibility = Visibility.Visible;
            LoadPropertyFilter(ref stackPropertyFilter, ref PropertyFilterList);
            Facade facade = Facade.Instance;
            EvroLor.UserManagement.User loggedUser = facade.GetLoggedUser();
            if (loggedUser.ID == 0)
            {
                gridSelbSelect.IsEnabled = false;
            }
            SetVonBis();
        }

        /// <summary>
        /// Switches the window into department mode. It sets the flag SetForEdit checks, disables
        /// the individual employee button and forces manual recipient selection by disabling the
        /// direct-user option.
        /// </summary>
        private void ZEAbteilingMonatsEinblenden()
        {
            IAbteilungenSelected = true;
            btnMitarbeiterAuswaehlen.IsEnabled = false;
            rcbManualSelect.IsChecked = true;
            rcbDirectoBerichtUser.IsEnabled = false;
        }

        /// <summary>
        /// Builds one yes/no control for each employee property that is Boolean and visible; every
        /// other property gets no control. Both parameters are passed by reference. When the caller
        /// passes PropertyFilterList, the assignment below replaces the list that filterList refers
        /// to, so the loop runs over the freshly loaded properties.
        /// </summary>
        private void LoadPropertyFilter(ref StackPanel stack, ref List<Property> filterList)
        {
            Facade fc = Facade.Instance;
            PropertyFilterList = fc.GetPropertys(PropertyAppType.Mitarbeiter);

            // Old controls are removed first so that showing the panel again does not stack
            // duplicate filters.
            stack.Children.Clear();
            foreach (Property item in filterList)
            {
                if (item.DataType == PropertyDataType.Boolean && item.IsVisible)
                {
                    StackPanel horizontal = new StackPanel();
                    horizontal.Height = 30;
                
                    Evrolor.WPF.Controls.CheckAndYeNo checkAndBool = new Evrolor.WPF.Controls.CheckAndYeNo();
                    checkAndBool.Width = 300;
                    checkAndBool.VerticalAlignment = VerticalAlignment.Center;
                    checkAndBool.Margin = new Thickness(0, 3, 0, 3);

                    // ConvertStringToARGB returns the bytes in alpha, red, green, blue order,
                    // which is the order Color.FromArgb expects at indices 0 to 3.
                    List<byte> controlColor = ColorUtil.ConvertStringToARGB("#A5FB93");
                    checkAndBool.ColorLeftCenter = System.Windows.Media.Color.FromArgb(controlColor[0], controlColor[1], controlColor[2], controlColor[3]);

                    controlColor = ColorUtil.ConvertStringToARGB("#20A005");
                    checkAndBool.ColorLeftTopAndBooton = System.Windows.Media.Color.FromArgb(controlColor[0], controlColor[1], controlColor[2], controlColor[3]);

                    controlColor = ColorUtil.ConvertStringToARGB("#FFCC6D");
                    checkAndBool.ColorRightCenter = System.Windows.Media.Color.FromArgb(controlColor[0], controlColor[1], controlColor[2], controlColor[3]);

                    controlColor = ColorUtil.ConvertStringToARGB("#FFA500");
                    checkAndBool.ColorRightTopAndBooton = System.Windows.Media.Color.FromArgb(controlColor[0], controlColor[1], controlColor[2], controlColor[3]);

                    checkAndBool.LeftText = SuiteI18N.Res("YesNoControlJa");
                    checkAndBool.RightText = SuiteI18N.Res("YesNoControlNein");
                    checkAndBool.CheckText = item.Name;

                    // Any change to a filter value raises FilterChanged, so the employee list can
                    // be refiltered right away.
                    checkAndBool.ValueChanged += FilterChanged;

                    // A two-way binding writes the control's value back into the property's
                    // FilterBoolValue, which keeps the Property object holding the current filter
                    // state.
                    Binding bindingField = new Binding();
                    bindingField.Source = item;
                    bindingField.Path = new PropertyPath("FilterBoolValue");
                    bindingField.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(checkAndBool, Evrolor.WPF.Controls.CheckAndYeNo.ValueProperty, bindingField);

                    horizontal.Children.Add(checkAndBool);
                    stack.Children.Add(horizontal);
                }
            }
        }

        private void MitarbeiterauswahlAusblenden()
        {
            spMitarbeiterauswahl.Visibility = Visibility.Collapsed;
            // Hiding the employee selection also re-runs SetVonBis, so the date range responds to
            // this panel in both directions.
            SetVonBis();
        }

        private void ToSentEinblenden()
        {
            spSendTo.Visibility = Visibility.Visible;
        }

        private void ToSentlAusblenden()
        {
            spSendTo.Visibility = Visibility.Collapsed;
        }

        private void DatumEinblenden()
        {
            spVon.Visibility = Visibility.Visible;
            spBis.Visibility = Visibility.Visible;
            SetVonBis();
            // Showing the date range marks the report as needing a period. Hiding it does not
            // reset isNeedPeriod.
            isNeedPeriod = true;
        }

        private void DatumAusblenden()
        {
            spVon.Visibility = Visibility.Collapsed;
            spBis.Visibility = Visibility.Collapsed;
            SetVonBis();
        }

        private void JahrEinblenden()
        {
            spJahr.Visibility = Visibility.Visible;
            isNeedPeriod = true;
        }

        private void JahrAusblenden()
        {
            spJahr.Visibility = Visibility.Collapsed;
        }

        private void WochentlichDatumEinblenden()
        {
            panelWochendatum.Visibility = Visibility.Visible;
        }

        private void WochentlichDatumAusblenden()
        {
            panelWochendatum.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the week-range panel and loads the skill view models that SetForEdit later marks
        /// as checked. For a sync template the partial from/to section is collapsed.
        /// </summary>
        private void WochenVonBisDatumEinblenden()
        {
            panelVonBisWochendatum.Visibility = Visibility.Visible;

            Facade fc = Facade.Instance;
            skillsListVM = fc.GetListOfSkillVM();

            skillsList.ItemsSource = skillsListVM;

            if (IsSyncTemplate)
            {
                panelVonBisTeil.Visibility = Visibility.Collapsed;
            }
        }

        private void VerfallsDatumOrFixedEinblenden()
        {
            spVerfallsDatumOr.Visibility = Visibility.Visible;
        }

        private void VerfallsDatumOrFixedAusblenden()
        {
            spVerfallsDatumOr.Visibility = Visibility.Collapsed;
        }

        private void WochenVonBisDatumAusblenden()
        {
            panelVonBisWochendatum.Visibility = Visibility.Collapsed;
        }

        private void CustomTitleAusblenden()
        {
            spTitle.Visibility = Visibility.Collapsed;
        }

        private void JahrForJahresKalendarAusblenden()
        {
            spJahrForJahresKalendar.Visibility = Visibility.Collapsed;
        }
        private void JahrUndMonatAusblenden()
        {
            spJahrUndMonat.Visibility = Visibility.Collapsed;
        }

        private void MonatDruckOptonenAusblenden()
        {
            spMonatDruckOptonen.Visibility = Visibility.Collapsed;
        }
        private void MonatDruckOptonenEinblenden()
        {
            spMonatDruckOptonen.Visibility = Visibility.Visible;
        }

        private void JahreKalendarOptionenAusblenden()
        {
            spJahreKalendarOptionen.Visibility = Visibility.Collapsed;
        }

        private void EintrageOpcionsAusblenden()
        {
            spEintintrageOpcionsAnzeigen.Visibility = Visibility.Collapsed;
        }

        private void UrlaubsuebersichtOpcionsAusblenden()
        {
            spUrlaubsuebersichtOpcions.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Besides collapsing the panel, this sets isNeedPeriod to true, just as the show helpers
        /// for the date and year panels do.
        /// </summary>
        private void MonatAuswahlAusblenden()
        {
            spMonatAuswahl.Visibility = Visibility.Collapsed;
            isNeedPeriod = true;
        }

        /// <summary>
        /// Sets isNeedPeriod to true in the same way as MonatAuswahlAusblenden.
        /// </summary>
        private void MonatVonBosAuswahlAusblenden()
        {
            spVonBisMonatAuswahl.Visibility = Visibility.Collapsed;
            isNeedPeriod = true;
        }

        private void IsIndustriestundenAusblenden()
        {
            spIsIndustriestunden.Visibility = Visibility.Collapsed;
        }

        #endregion SetVisibility

        /// <summary>
        /// Pre-fills the custom title with the report name. In edit mode SetForEdit then replaces
        /// it with the saved title, keeping this text only if no title was stored.
        /// </summary>
        private void CustomTitleEinblenden()
        {
            spTitle.Visibility = Visibility.Visible;
            txtTitle.Text = txtBerichtName.Text;
        }

        /// <summary>
        /// Default range for capacity planning: from the first to the last day of the current week,
        /// as DateTimeUtil computes them from today.
        /// </summary>
        private void StandardwerteKapazitaetsplanung()
        {
            SetVonFilter(DateTimeUtil.GetFirstDayOfWeek(DateTime.Now));
            SetBisFilter(DateTimeUtil.GetLastDayOfWeek(DateTime.Now));
        }

        /// <summary>
        /// Default range for sick days: the whole current calendar year, from its first to its last
        /// day.
        /// </summary>
        private void StandardwerteKrankheitstage()
        {
            SetVonFilter(DateTimeUtil.GetStartOfYear(DateTime.Now.Year));
            SetBisFilter(DateTimeUtil.GetEndOfYear(DateTime.Now.Year));
        }

        private void StandardWochentlichDatum()
        {
            SetdpKWFilter(DateTime.Now);
        }

        /// <summary>
        /// Both ends of the week range start at today, so the initial range covers only the current
        /// week.
        /// </summary>
        private void StandardWochenVonBisDatum()
        {
            SetdpKWVonFilter(DateTime.Now);
            SetdpKWBisFilter(DateTime.Now);
        }
    }
}
