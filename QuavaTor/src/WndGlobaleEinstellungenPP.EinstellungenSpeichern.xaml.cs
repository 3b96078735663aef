/*
 * Writes the values of the global settings dialog back to storage, each through
 * Facade.Instance.SetGlobalParameter under a key taken from EnumUtil.Description of a
 * UM4GlobaleEinstellung member or from a literal name. Switches are stored as "1" or "0", and
 * radio pairs as "ERROR" or "WARNING". SaveSettings also updates GlobalCache, so the running
 * session sees some of the changes at once. SaveWorkDays turns the weekday switches and hours into
 * a list of minutes per day for the root unit. SaveAllowHalfDay, SaveExpirationDate and SetOrgName
 * each store one separate value, and SetOrgName also refreshes the main window's department tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using Evrolor.Common;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndGlobaleEinstellungenPP.xaml
    /// </summary>
    public partial class WndGlobaleEinstellungenPP : Window
    {
        /// <summary>
        /// Goes through the dialog's controls in a fixed sequence, writing one parameter per
        /// control. Most controls are written on every call. The permission inheritance and manual
        /// types settings are written only when their change flags are set. For the radio pairs,
        /// nothing is written when neither button is checked, so the stored value stays as it was.
        /// </summary>
        private void SaveSettings(ref List<ExterneChangedVariant> actions)
        {
            // Each switch's boolean becomes the string "1" or "0" under the Description text of
            // its enum member. The same two-branch pattern repeats for most of the switches below.
            if (sbtnCalculateLeaveRequests.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CALCULATE_LEAVE_REQUESTS), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CALCULATE_LEAVE_REQUESTS), "0");

            if (sbtnRoundAnnualLeave.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ROUND_UP_ANNUAL_LEAVE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ROUND_UP_ANNUAL_LEAVE), "0");

            // Here the stored value and the cache flag are the inverse of the switch: switch on
            // writes "0" and sets IsSchichtenModulAktiv to false, and switch off writes "1" and
            // sets it to true. Anyone changing the switch's meaning must change both lines in each
            // branch.
            if (sbtnShiftModule.Value)
            {
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SHIFT_MODULE), "0");
                GlobalCache.Instance.IsSchichtenModulAktiv = false;
            }
            else
            {
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SHIFT_MODULE), "1");
                GlobalCache.Instance.IsSchichtenModulAktiv = true;
            }

            if (sbtnManagerEditOwnProperties.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_OWN_PROPERTIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_OWN_PROPERTIES), "0");

            if (sbtnManagerCanApproveOwnEntries.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_APPROVE_OWN_ENTRIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_APPROVE_OWN_ENTRIES), "0");

            if (sbtnManagerCanEditOrgUnitProperties.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_ORGUNIT_PROPERTIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_ORGUNIT_PROPERTIES), "0");

            if (sbtnManagerCanEditEmployeeProperties.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_EMPLOYEE_PROPERTIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MANAGER_CAN_EDIT_EMPLOYEE_PROPERTIES), "0");

            if (sbtnSubstituteInheritUserRights.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SUBSTITUTE_INHERITS_USER_RIGHTS), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SUBSTITUTE_INHERITS_USER_RIGHTS), "0");

            if (sbtnTACannEditEmployeeProperties.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.TA_CAN_EDIT_EMPLOYEE_PROPERTIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.TA_CAN_EDIT_EMPLOYEE_PROPERTIES), "0");

            // This block runs only when the inheritance switch has been changed. The parameter is
            // written first, then UpdateOnlyPriority(0) and FillLeaderAndAsistentUnitIds run after
            // it. Clearing the flag at the end keeps a second save without a new change from
            // repeating the work.
            if (IsChanged_PermissionsInheritance)
            {
                if (sbtnPermissionsInheritance.Value)
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PERMISSION_INHERITANCE), "1");
                else
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PERMISSION_INHERITANCE), "0");
                Facade.Instance.UpdateOnlyPriority(0);
                Facade.Instance.FillLeaderAndAsistentUnitIds();
                IsChanged_PermissionsInheritance = false;
            }
            if (sbtnPermissionsInheritEmail.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PERMISSION_INHERITANCE_EMAIL), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PERMISSION_INHERITANCE_EMAIL), "0");

            if (sbtnDeputyMustApprove.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DEPUTY_MUST_APPROVE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DEPUTY_MUST_APPROVE), "0");
            if (sbtnBeforeDeputyDeactivate.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.BEFORE_DEPUTY_DEACTIVATE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.BEFORE_DEPUTY_DEACTIVATE), "0");

            // Inverted mapping: switch on stores "0" for BP_APROVE_DAY_BY_DAY, and switch off
            // stores "1".
            if (sbtnSerientifikacion.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.BP_APROVE_DAY_BY_DAY), "0");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.BP_APROVE_DAY_BY_DAY), "1");

            if (sbtnOverrunReaningLeave.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.OVERRUN_INTO_NEXT_YEAR), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.OVERRUN_INTO_NEXT_YEAR), "0");
            if (sbtnDisplayBirthdays.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_BIRTHDAYS), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_BIRTHDAYS), "0");
            if (sbtnDisplayAnniversaries.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_ANNIVERSARIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_ANNIVERSARIES), "0");

            if (sbtnDisplayAddMonthInWeb.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_ADDMONTH_IN_WEB), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_ADDMONTH_IN_WEB), "0");


            if (sbtnVorVerfallAnzeigen.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_REMAINING_ANNUAL_LEAVE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DISPLAY_REMAINING_ANNUAL_LEAVE), "0");


            // The selected item is cast straight to Datelist, so any other item type throws
            // InvalidCastException. Its DateListID is stored as text, and "0" is stored when
            // nothing is selected.
            if (cboHolidayList.SelectedItem != null)
            {
                Datelist holyday = (Datelist)cboHolidayList.SelectedItem;

                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.HOLYDAY_LIST), holyday.DateListID.ToString());
            }
            else
            {
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.HOLYDAY_LIST), "0");
            }
            if (sbtnAllowHalfDays.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ALLOW_HALF_DAY_ENTRIES), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ALLOW_HALF_DAY_ENTRIES), "0");

            // Global checked stores "1" and local checked stores "0" under SYNC_LOCAL. If neither
            // button is checked (IsChecked false or null), no write happens.
            if (sbtnSyncGlobal.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SYNC_LOCAL), "1");
            else if (sbtnSyncLokal.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SYNC_LOCAL), "0");


            if (sbtnNotifyAllALs.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.NOTIFY_ALL_ALS_ON_ABSENCE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.NOTIFY_ALL_ALS_ON_ABSENCE), "0");

            // This pair and the four that follow use the same pattern: the Fehler button stores
            // "ERROR" and the Warnung button stores "WARNING". If neither is checked, the previous
            // value is left unchanged.
            if (sbtnCollidesWithDeputyEntryActionFehler.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COLLIDES_WITH_DEPUTY_ACTION), "ERROR");
            else if (sbtnCollidesWithDeputyEntryActionWarnung.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COLLIDES_WITH_DEPUTY_ACTION), "WARNING");


            if (sbtnQualifikationenFehler.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DOES_NOT_FULFILL_QUALIFICATIONS_ACTION), "ERROR");
            else if (sbtnQualifikationenWarnung.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DOES_NOT_FULFILL_QUALIFICATIONS_ACTION), "WARNING");


            if (sbtnAbsenceExclusionsFehler.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COLLIDES_WITH_ABSENCE_EXCLUSIONS_ACTION), "ERROR");
            else if (sbtnAbsenceExclusionsWarnung.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COLLIDES_WITH_ABSENCE_EXCLUSIONS_ACTION), "WARNING");


            if (sbtnOutsideOfEmploymentDatesFehler.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.OUTSIDE_OF_EMPLOYMENT_DATES), "ERROR");
            else if (sbtnOutsideOfEmploymentDatesWarnung.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.OUTSIDE_OF_EMPLOYMENT_DATES), "WARNING");


            if (sbtnMaxOvertimeActionFehler.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MAX_OVERTIME_ACTION), "ERROR");
            else if (sbtnMaxOvertimeActionWarnung.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MAX_OVERTIME_ACTION), "WARNING");

            // parsedValue is only used for the overtime limit below.
            decimal parsedValue;

            // The control's value is multiplied by 60 before storing, for example 2.5 becomes 150
            // and 0.75 becomes 45. Reading .Value.Value on a nullable throws
            // InvalidOperationException when the field is empty.
            parsedValue = (decimal)(numMaxOvertimeOvercharge.Value.Value * 60);

            // InvariantCulture keeps the decimal separator a dot whatever the UI culture is, so
            // 0.01 * 60 is stored as "0.6" and not as "0,6".
            Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MAX_OVERTIME_OVERCHARGE), parsedValue.ToString(System.Globalization.CultureInfo.InvariantCulture));


            if (sbtnEntryRequestConfirmations.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ENTRY_REQUEST_CONFIRMATIONS), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ENTRY_REQUEST_CONFIRMATIONS), "0");

            if (sbtnSendDeputyMessageAfterApproval.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SEND_DEPUTY_MESSAGE_AFTER_APPROVAL), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SEND_DEPUTY_MESSAGE_AFTER_APPROVAL), "0");

            if (sbtnRequireAbsentApproval.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.REQUIRE_ABSENT_APPROVAL), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.REQUIRE_ABSENT_APPROVAL), "0");

            #region Glabale Usereinstellungen

            // The three picture options are written independently, each as its own "1" or "0" key,
            // so every one of the three keys is rewritten on each save.
            if (rcbGSNoPicture.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.NO_PICTURE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.NO_PICTURE), "0");

            if (rcbGSUserPicture.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PICTURE_ONLY), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PICTURE_ONLY), "0");

            if (rcbGSCommonPicture.IsChecked == true)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COMMON_PICTURE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.COMMON_PICTURE), "0");

            if (sbtnMailVorlage.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.EDIT_MAIL_TEMPLATE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.EDIT_MAIL_TEMPLATE), "0");

            // Inverted: INSERT_IN_SHADOW_TABELLE is "1" when the switch is off. The cache flag on
            // the next line follows the same rule, so ShadowTabelleIsOFF is true exactly when the
            // stored value is "1".
            if (sbtnShadowTabelle.Value == false)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.INSERT_IN_SHADOW_TABELLE), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.INSERT_IN_SHADOW_TABELLE), "0");

            GlobalCache.Instance.ShadowTabelleIsOFF = !sbtnShadowTabelle.Value;

            #endregion
            #region Abteilungsleiter und Assistent Rechtevererbung

            if (sbtnLeaderCanEntryView.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_ENTRY_VIEW), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_ENTRY_VIEW), "0");

            if (sbtnAsistentCanEntryView.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_ENTRY_VIEW), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_ENTRY_VIEW), "0");

            if (sbtnLeaderCanEntryEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_ENTRY_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_ENTRY_EDIT), "0");

            if (sbtnAsistentCanEntryEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_ENTRY_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_ENTRY_EDIT), "0");

            if (sbtnLeaderCanOwnEntryEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_OWN_ENTRY_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_OWN_ENTRY_EDIT), "0");

            if (sbtnAsistentCanOwnEntryEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_OWN_ENTRY_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_OWN_ENTRY_EDIT), "0");

            if (sbtnLeaderCanProjektEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_PROJEKT_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.LEADER_CAN_PROJEKT_EDIT), "0");

            if (sbtnAsistentCanProjektEdit.Value)
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_PROJEKT_EDIT), "1");
            else
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ASISTENT_CAN_PROJEKT_EDIT), "0");

            // MALUALTYPS_ENABLE is written only when manualTypChanged is set. The flag is not
            // cleared in this method. A null IsChecked falls into the "0" branch.
            if (manualTypChanged)
            {
                if (chcMalualTypsEnable.IsChecked == true)
                {
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MALUALTYPS_ENABLE), "1");
                }
                else
                {
                    Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.MALUALTYPS_ENABLE), "0");

                }
            }
            #endregion
            #region Cache


            // DATACACHE is written through GlobalParameterManager.Save directly and not through
            // the facade. Convert.ToInt32 on the switch's boolean gives 1 or 0, which is stored as
            // text.
            EvroLor.Utils.Data.BL.GlobalParameterManager.Save("DATACACHE", Convert.ToInt32(sbtnCache.Value).ToString());
            // The explicit int cast drops any fraction, so 6.9 becomes 6, and it throws when the
            // value is null. The cache and the stored parameter receive the same truncated number.
            GlobalCache.Instance.anzahlMonateInShadowTabelle = (int)numShadowAnzahlMonate.Value;
            Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.INSERT_IN_SHADOW_TABELLE_MONATE), ((int)numShadowAnzahlMonate.Value).ToString());
            #endregion

        }
        /// <summary>
        /// Builds the default working week as a list of WorkDay entries in minutes, attached to a
        /// fresh unit with ID 0. With chcArebetszeit unchecked, one daily time from numWorkTime is
        /// used for every enabled day: 8 hours gives 480 minutes each. With it checked, each day
        /// uses its own slider value. Disabled days are left out of the list, not added with zero
        /// minutes.
        /// </summary>
        private void SaveWorkDays()
        {
            AbsenceOrganisationalUnit root = new AbsenceOrganisationalUnit();
            root.ID = 0;
            WorkDayList allDays = new WorkDayList();
            // Stays 0 when chcArebetszeit.IsChecked is null, because neither the false test nor
            // the per-day true tests match. Every enabled day is then saved with 0 minutes.
            double dayTime = 0;
            if (chcArebetszeit.IsChecked == false)
               dayTime = numWorkTime.Value.Value * 60;

            if (janain_Sonntag.Value)
            {
                // The slider's hours replace dayTime for this day only. Each later day sets it
                // again from its own slider, so values don't carry over between days in this mode.
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Sonntag.sliderValue * 60;

                // Convert.ToInt32 rounds to the nearest whole number and sends halves to the even
                // neighbour, so 7.51 hours (450.6 minutes) becomes 451.
                WorkDay slIndex7 = new WorkDay(WorkWeekDay.Sunday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex7);
            }
            if (janain_Montag.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Montag.sliderValue * 60;

                WorkDay slIndex1 = new WorkDay(WorkWeekDay.Monday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex1);
            }
            if (janain_Dienstag.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Dienstag.sliderValue * 60;

                WorkDay slIndex2 = new WorkDay(WorkWeekDay.Tuesday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex2);
            }
            if (janain_Mittwoch.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Mittwoch.sliderValue * 60;

                WorkDay slIndex3 = new WorkDay(WorkWeekDay.Wednesday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex3);
            }
            if (janain_Donnerstag.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Donnerstag.sliderValue * 60;

                WorkDay slIndex4 = new WorkDay(WorkWeekDay.Thursday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex4);
            }
            if (janain_Freitag.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Freitag.sliderValue * 60;

                WorkDay slIndex5 = new WorkDay(WorkWeekDay.Friday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex5);
            }
            if (janain_Samstag.Value)
            {
                if (chcArebetszeit.IsChecked == true)
                   dayTime = ArbeitszeitSlider_Samstag.sliderValue * 60;

                WorkDay slIndex6 = new WorkDay(WorkWeekDay.Saturday, Convert.ToInt32(dayTime));
                allDays.Add(slIndex6);
            }
            // The list is handed over in the order built above, with Sunday first and Saturday
            // last, for whichever days were enabled.
            root.WorkDays = allDays;

            // SetOrgUnitWorkDays receives the whole unit, so ID 0 is what identifies the target
            // unit.
            Facade.Instance.SetOrgUnitWorkDays(root);
        }
        /// <summary>
        /// Stores the same switch as the ALLOW_HALF_DAY_ENTRIES branch in SaveSettings, but under
        /// the literal key text and not the enum description.
        /// </summary>
        private void SaveAllowHalfDay()
        {
            // The default of 0 is kept when the switch is off, so the value stored is always "0"
            // or "1".
            int value = 0;

            if (sbtnAllowHalfDays.Value)
                value = 1;

            Facade.Instance.SetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", value.ToString());
        }
        /// <summary>
        /// Both combo boxes are zero-based, so SelectedIndex + 1 gives the month and day number.
        /// Only 29 February is adjusted: the day combo itself is moved back one entry to the 28th,
        /// so the dialog shows the change too. Other day and month pairs are stored as selected.
        /// </summary>
        private void SaveExpirationDate()
        {
            if (cboExpirationMonth.SelectedIndex + 1 == 2 && cboExpirationDay.SelectedIndex + 1 == 29)
                cboExpirationDay.SelectedIndex = cboExpirationDay.SelectedIndex - 1;

            // Saved as two-digit "MM-DD". For example, month index 2 with day index 0 gives
            // "03-01", and 29 February gives "02-28". A combo with no selection (index -1)
            // contributes "00".
            Facade.Instance.SetGlobalParameter("ANNUAL_LEAVE_EXPIRATION",
                 (cboExpirationMonth.SelectedIndex + 1).ToString("00") + "-" + (cboExpirationDay.SelectedIndex + 1).ToString("00"));
        }

        /// <summary>
        /// Nothing happens unless _rootUnitRenamed is set. The department tree in the main window
        /// is refilled only when SetOrganisationName returns true, and the rename flag is not
        /// cleared here.
        /// </summary>
        private void SetOrgName()
        {
            if (_rootUnitRenamed)
                if (Facade.Instance.SetOrganisationName(txtOrgName.Text))
                    this.mainWindow.tabAbteilungenRessourcen.fillTreeViewOfAbteilung();
        }



    }
}
