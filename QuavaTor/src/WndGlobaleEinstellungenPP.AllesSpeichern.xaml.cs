/*
 * Saves every setting of the global settings window in one pass. A fixed sequence of per-area save
 * calls writes values through the Facade singleton, mostly as global parameters. The method then
 * decides whether the shadow table must be rebuilt. A rebuild runs a modal progress window only
 * after the user confirms a Yes/No dialog, and the fields holding the last saved switch states and
 * the pending-rebuild flag are updated only then. The main window's grid is then reloaded with an
 * external refresh, and the report, data-protection and personnel-file settings are saved last.
 */
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using QuavaTor.Progress;
using QuavaTor.Progress.Enums;
using QuavaTor.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndGlobaleEinstellungenPP.xaml
    /// </summary>
    public partial class WndGlobaleEinstellungenPP : Window
    {
        private void AllesSpeichern()
        {
            // Passed by ref to SaveSettings, which can add the variants it changed; All is
            // appended later, just before the grid reload.
            List<DataFlexGrid.ExterneChangedVariant> externeChanged = new List<DataFlexGrid.ExterneChangedVariant>();
            SetOrgName();
            SaveGlobalStartDatumWithWork();
            SaveStartOfBusinessYear();
            // Values are stored in invariant culture, so a fractional value such as 1.5 is written
            // as "1.5" even under a German locale and reads back the same anywhere.
            Facade.Instance.SetGlobalParameter("OVERTIME_DEDUCTION_FULL_DAY", numEntireDay.ValueDefault().ToString(CultureInfo.InvariantCulture));
            Facade.Instance.SetGlobalParameter("OVERTIME_DEDUCTION_HALF_DAY", numOverTimeDeductionHalfDay.ValueDefault().ToString(CultureInfo.InvariantCulture));
            SaveExpirationDate();
            SaveAllowHalfDay();
            SaveWorkDays();
            SaveSettings(ref externeChanged);
            SaveUrlaubsDaten();
            SaveSkills();
            SaveAttributes();
            SavePhoto();
            SavePrioritaet();
            SaveNoALMitarbeiterId();
            SaveDefaultCalendarEntryTyp();
            SaveImporteAuKrank();
            SaveCardIdFormat();
            SaveMaxArbeitsZeit();
            // Both shadow-table states are queried after all settings above have been written and
            // are combined with the pending flag below.
            bool isShadowTabellLeer = Facade.Instance.IsShadowTabelleLeer();
            bool isShdowTabelleIsNeedUpdate = Facade.Instance.IsShadowTabelleNichtVoll();

            // This branch acts only while the shadow-table switch is on. The else branch covers
            // the case where only the switch itself changed, with the table full and nothing
            // pending.
            if (isNeedUpdateShadowTable || isShadowTabellLeer || isShdowTabelleIsNeedUpdate)
            {
                if (sbtnShadowTabelle.Value)
                {
                    // For an empty table, records are cleared and parameters loaded before the
                    // prompt, so this also happens when the user answers No; only the fill waits
                    // for confirmation.
                    if (isShadowTabellLeer)
                    {
                        Facade.Instance.DeleteAllRecord();
                        Facade.Instance.LoadShadovTableParameters();
                        if (MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab2MsgShadowTabeleIsEmpty"), "Shadow Tabelle", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                            MessageBoxResult.Yes)
                        {
                            FillWorkDaysShadowTable();
                            // Recording the saved switch states means the next save no longer sees
                            // a change. The pending flag is cleared once a rebuild has been
                            // accepted.
                            isShadowTabelle_Alt = sbtnShadowTabelle.Value;
                            sbtnShiftModuleOldInformation = sbtnShiftModule.Value;
                            isNeedUpdateShadowTable = false;
                        }
                    }
                    else if (isShdowTabelleIsNeedUpdate || isNeedUpdateShadowTable)
                    {
                        // For a filled but incomplete or outdated table, nothing is deleted until
                        // the user confirms. The steps then run in the order delete, load
                        // parameters, fill.
                        if (MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab2MsgForShadowTabele"), "Shadow Tabelle", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                            MessageBoxResult.Yes)
                        {
                            Facade.Instance.DeleteAllRecord();
                            Facade.Instance.LoadShadovTableParameters();
                            FillWorkDaysShadowTable();
                            isShadowTabelle_Alt = sbtnShadowTabelle.Value;
                            sbtnShiftModuleOldInformation = sbtnShiftModule.Value;
                            isNeedUpdateShadowTable = false;
                        }
                    }
                }
            }
            else if (isShadowTabelle_Alt != sbtnShadowTabelle.Value)
            {
                // Turning the switch off does nothing here. Unlike the branches above, only the
                // shadow-table state is recorded, leaving the shift-module state and the pending
                // flag unchanged.
                if (sbtnShadowTabelle.Value)
                {
                    if (MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab2MsgForShadowTabele"), "Shadow Tabelle", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                        MessageBoxResult.Yes)
                    {
                        Facade.Instance.DeleteAllRecord();
                        Facade.Instance.LoadShadovTableParameters();
                        FillWorkDaysShadowTable();
                        isShadowTabelle_Alt = sbtnShadowTabelle.Value;
                    }
                }
            }


            // Added after whatever SaveSettings collected, so the reload always includes a full
            // refresh.
            externeChanged.Add(DataFlexGrid.ExterneChangedVariant.All);
            GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, externeChanged, null);
            SetShadowTablePanel();
            SaveBerichtesEinstellungen();
            SaveDatenSchutz();
            SavePersonalAkte();
        }

        /// <summary>
        /// Writes nothing when no entry is selected. Otherwise the selected item's Tag is cast to
        /// int and stored as its decimal string under the enum's description key, e.g. Tag 3
        /// becomes "3". The change flag is cleared only after a successful write, so if the write
        /// throws it stays set, the error is logged and the next save tries again.
        /// </summary>
        private void SaveDefaultCalendarEntryTyp()
        {
            try
            {
                if (cboDefaulrCealendarEtryTyp.SelectedItem == null)
                {
                    return;
                }

                if (IsChanged_DefaultCalendarEntryTyp)
                {
                    ComboBoxItem cbi = (ComboBoxItem)cboDefaulrCealendarEtryTyp.SelectedItem;
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DEFAULT_CALENDAR_ENTRY_TYP), (int)cbi.Tag + string.Empty);
                    IsChanged_DefaultCalendarEntryTyp = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as SaveDefaultCalendarEntryTyp: skip on no selection, write the
        /// Tag as a string only when flagged, clear the flag after writing, and log errors instead
        /// of throwing.
        /// </summary>
        private void SaveImporteAuKrank()
        {
            try
            {
                if (cboImporteAuKrank.SelectedItem == null)
                {
                    return;
                }

                if (IsChanged_ImporteAUKrank)
                {
                    ComboBoxItem cbi = (ComboBoxItem)cboImporteAuKrank.SelectedItem;
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.IMPORT_AU_KRANK), (int)cbi.Tag + string.Empty);
                    IsChanged_ImporteAUKrank = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Builds a nested map in which the outer level holds the work type and a parameter map.
        /// The inner map carries the Facade, the success text and title, and two localized progress
        /// messages keyed by their resource names. ShowDialog blocks until the window closes, so
        /// the callers' state updates run after the fill.
        /// </summary>
        private void FillWorkDaysShadowTable()
        {
            StringHashMap sizeProgressHashMap = new StringHashMap();
            sizeProgressHashMap.Add(ProgressUnit.Worktype, ProgressWorktype.All_ShadowTableUpdate);

            StringHashMap parameterHashMap = new StringHashMap();
            parameterHashMap.Add(ProgressUnit.Facade, Facade.Instance);
            parameterHashMap.Add(ProgressUnit.MsgErfolgreich, SuiteI18N.Res("ProgressHistorischeArbeitszeitAktualisiert"));
            parameterHashMap.Add(ProgressUnit.TitleErfolgreich, SuiteI18N.Res("TxtHint"));
            parameterHashMap.Add("DialogTimeLineSpinningProgressFillHistorische", SuiteI18N.Res("DialogTimeLineSpinningProgressFillHistorische"));
            parameterHashMap.Add("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet", SuiteI18N.Res("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet"));
            sizeProgressHashMap.Add(ProgressUnit.Parameter, parameterHashMap);
            WndProgress wndProgress = new WndProgress(sizeProgressHashMap) { Owner = mainWindow };
            wndProgress.ShowDialog();
        }


        /// <summary>
        /// Pending deletions are sent first, then the locked attributes, then the custom
        /// attributes.
        /// </summary>
        private void SaveAttributes()
        {
            Facade.Instance.DeleteCustomAttributeVM(deletedCustomAttributes);
            Facade.Instance.SetLockedAttributeVM(internalAttributes);
            Facade.Instance.SetCustomAttribute(customAttributes);
        }

        /// <summary>
        /// Removed skills are deleted before the current skill list is written.
        /// </summary>
        private void SaveSkills()
        {
            Facade.Instance.DeleteSkillVM(this.deletedSkillVM);
            Facade.Instance.SetSkillVM(this.skillCheck);
        }
    }
}
