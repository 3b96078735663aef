/*
 * Settings are read from and written to the business facade's global parameters, which are string
 * values looked up by key. The fill and load methods put those values into the window's controls:
 * they list month names, holiday lists, absence types and calendar years split by lock state, then
 * select the stored choice or fall back to the first entry. Only SaveUrlaubsDaten writes back, and
 * it covers just the leave settings. The loaders also set fields that the rest of the window uses,
 * such as the attribute, skill, holiday and absence-type lists and noALMitarbeiterId.
 */
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using QuavaTor.Businnes;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor
{
    public partial class WndGlobaleEinstellungenPP : Window
    {
        #region "repair method call"
        /// <summary>
        /// Saves the leave calculation mode and its numeric inputs as global parameters, each
        /// stored as a string.
        /// </summary>
        private void SaveUrlaubsDaten()
        {
            string value;

            // Maps the checked radio button to a mode code: fixed is 0, relative days is 1,
            // relative hours is 2. If no button is checked the code is also 0, the same as fixed.
            if (rcbFixed.IsChecked == true)
                value = "0";
            else if (rcbRelativTagen.IsChecked == true)
                value = "1";
            else if (rcbRelativStunden.IsChecked == true)
                value = "2";
            else
                value = "0";



            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Typ.Description(), value);
            // The invariant culture stores decimals with a dot, for example 2.5 rather than 2,5,
            // so the stored text does not depend on the UI culture.
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Fix_Beschreibung.Description(), numAnnualLeave.ValueDefault().ToString(CultureInfo.InvariantCulture));
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Relativ_Beschreibung.Description(), numAnnualLeaverelativTage.ValueDefault().ToString(CultureInfo.InvariantCulture));
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Relativ_Anzahltag.Description(), numAnnualLeaverelativStunden.ValueDefault().ToString(CultureInfo.InvariantCulture));
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Relativ_Anzahl.Description(), numTagenAnzahl.ValueDefault().ToString(CultureInfo.InvariantCulture));
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Relativ_Stunde_tag.Description(), numStundenAnzahl.ValueDefault().ToString(CultureInfo.InvariantCulture));


            // The extended annual leave flag is stored as "1" when the box is checked and "0"
            // otherwise, including when its state is null.
            if (chcErweiterteJahresUrlaub.IsChecked == true)
                QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Erweitert.Description(), "1");
            else
                QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UR_Erweitert.Description(), "0");
        }
        #endregion

        #region "repair observer"
        /// <summary>
        /// Adds twelve month names in the current culture, starting from January 1980. Index i is
        /// month i+1, which the load methods rely on when they subtract one.
        /// </summary>
        private void FillCboStartOfBusinessYear()
        {
            DateTime dtmStart = new DateTime(1980, 1, 1);

            for (int i = 0; i < 12; i++)
            {
                cboStartOfBusinessYear.Items.Add(dtmStart.AddMonths(i).ToString("MMMM"));
            }
        }
        private void LoadStartOfBusinessYear()
        {
            int month = 1;
            // If the stored value does not parse, TryParse fails and the month falls back to 1. A
            // stored 4 selects index 3, which is April once the combo has been filled.
            if (!int.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter("START_OF_BUSINESS_YEAR"), out month))
            {
                month = 1;
            }
            cboStartOfBusinessYear.SelectedIndex = month - 1;
        }

        private void LoadAllowHalfDay()
        {
            // int.Parse throws if the parameter is not numeric. Only the exact value 1 turns the
            // switch on; any other number turns it off.
            int setting = int.Parse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES"));

            if (setting == 1)
            {
                sbtnAllowHalfDays.Value = true;
            }
            else
            {
                sbtnAllowHalfDays.Value = false;
            }
        }

        private void FillCboExpirationMonth()
        {
            DateTime dtmStart = new DateTime(1980, 1, 1);

            for (int i = 0; i < 12; i++)
            {
                cboExpirationMonth.Items.Add(dtmStart.AddMonths(i).ToString("MMMM"));
            }
        }

        private void LoadExpirationDate()
        {
            // Resets both combos to their first entries before the stored date is parsed.
            cboExpirationMonth.SelectedIndex = 0;
            cboExpirationDay.SelectedIndex = 0;

            // The stored value has the form "month-day". For example, "3-31" selects month index 2
            // (March) and day index 30. If either part is zero or negative, both combos are
            // cleared to -1. A value with no dash has no second part, so reading date[1] throws.
            string[] date = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter("ANNUAL_LEAVE_EXPIRATION").Split('-');

            if (int.Parse(date[0]) > 0 && int.Parse(date[1]) > 0)
            {
                cboExpirationMonth.SelectedIndex = int.Parse(date[0]) - 1;
                cboExpirationDay.SelectedIndex = int.Parse(date[1]) - 1;
            }
            else
            {
                cboExpirationMonth.SelectedIndex = -1;
                cboExpirationDay.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Both attribute lists are fetched with a flag: true for the list bound to the internal
        /// view and false for the custom one. Every attribute's first two cboYesNo slots get the
        /// localized yes and no labels before the lists are bound.
        /// </summary>
        private void LoadAttributes(CalendarEntryTypeList allAbsences)
        {
            this.internalAttributes = QuavaTor.Businnes.Facade.Instance.GetAttributeList(true);
            foreach (var attribute in this.internalAttributes)
            {
                attribute.cboYesNo[0] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelJa");
                attribute.cboYesNo[1] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelNein");
            }
            this.customAttributes = QuavaTor.Businnes.Facade.Instance.GetAttributeList(false);
            foreach (var attribute in this.customAttributes)
            {
                attribute.cboYesNo[0] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelJa");
                attribute.cboYesNo[1] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelNein");
            }
            lstvInternalUserAttributes.ItemsSource = internalAttributes;
            lstvCustomUserAttributes.ItemsSource = customAttributes;


            // Every absence type gets the same list, which holds the integer value of each
            // priority enum member. isChanged is cleared so that loading is not counted as an
            // edit. The view is bound to the types sorted by prioritaet, highest first.
            calendarEntryTypeList = allAbsences;
            var list = new List<Int32>();
            foreach(CalentarEntryTypPrioritiesEnum val in Enum.GetValues(typeof(CalentarEntryTypPrioritiesEnum)))
            {
                list.Add((int)val);
            }
            foreach(var c in calendarEntryTypeList)
            {
                c.prioList = list;
                c.isChanged = false;
            }
            lstvAbwesenheit.ItemsSource = calendarEntryTypeList.OrderByDescending(x => x.prioritaet);
        }

        /// <summary>
        /// Category nodes get the localized yes/no labels. An empty name, but not a null one, is
        /// replaced by a placeholder text, and the resource key differs by node type.
        /// </summary>
        private void LoadSkills()
        {
            skillCheck = QuavaTor.Businnes.Facade.Instance.GetListOfSkillVM();
            foreach (var skill in skillCheck)
            {
                if (skill.NodeType == NodeTypeSkill.Category)
                {
                    skill.cboYesNo[0] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelJa");
                    skill.cboYesNo[1] = SuiteI18N.Res("DialogGlobaleEinstellungenTab3CboLabelNein");
                    if (skill.Name == String.Empty)
                    {
                        skill.Name = SuiteI18N.Res("DialogGlobaleEinstellungenTab3LstSkillSkillNoName");
                    }
                }
                else
                {
                    if (skill.Name == String.Empty)
                    {
                        skill.Name = SuiteI18N.Res("DialogGlobaleEinstellungenTab3LstSkillCategoryNoName");

                    }
                }
            }

            // The first entry is always renamed to the "no category" text, so the skill list must
            // not be empty.
            skillCheck[0].Name = SuiteI18N.Res("DialogGlobaleEinstellungenTab3LstSkillKeineKaterorie");
            lstvSkillCheck.ItemsSource = skillCheck;
        }

        /// <summary>
        /// The first holiday list is renamed to the "no selection" text, so the list must contain
        /// at least one entry.
        /// </summary>
        private void FillHolidayList()
        {
            sequencialList = QuavaTor.Businnes.Facade.Instance.GetHolidays();

            sequencialList[0].DateListName = SuiteI18N.Res("FeiertageRegionKeineAuswahl");
            cboHolidayList.ItemsSource = sequencialList;


            int localId = 0;
            // If parsing fails, TryParse leaves localId at 0. The loop then selects whichever list
            // has DateListID 0, if there is one; otherwise index 0 is used.
            int.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ID_LOKALE_FEIERTAGE.Description()), out localId);
            foreach (Datelist item in cboHolidayList.Items)
            {
                if (item.DateListID == localId)
                {
                    cboHolidayList.SelectedItem = item;
                    break;
                }
            }
            if (cboHolidayList.SelectedItem == null)
            {
                cboHolidayList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Adds only the years that are not locked. FillLockedYears runs the same year list through
        /// the same check, so the two combos split the years between them.
        /// </summary>
        private void FillUnlockedYears()
        {
            cboGSLockYear.Items.Clear();

            foreach (int year in QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesYearsList())
            {
                //Do not show locked years
                if (!QuavaTor.Businnes.Facade.Instance.IsLockedYear(year))
                    cboGSLockYear.Items.Add(year);
            }
        }

        /// <summary>
        /// Builds the default absence type combo. A "no selection" item with Tag 0 always comes
        /// first, and each other item's Tag holds its entry type ID.
        /// </summary>
        private void FilldefaultCalendarEntryTyp(CalendarEntryTypeList allAbsences)
        {
            cboDefaulrCealendarEtryTyp.Items.Clear();

            ComboBoxItem noSelection = new ComboBoxItem();
            noSelection.Content = SuiteI18N.Res("DialogGlobaleEinstellungenTab2KeineAuswahl");
            noSelection.Tag = 0;
            cboDefaulrCealendarEtryTyp.Items.Add(noSelection);

            int value;
            ComboBoxItem selected = null;

            // If the stored value does not parse, "no selection" is preselected. It can still be
            // replaced if an entry type with ID 0 passes the filters below.
            if (!Int32.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Standard_Abwesenheit.Description()), out value))
            {
                value = 0;
                selected = noSelection;
            }

            foreach(CalendarEntryType entryType in allAbsences)
            {
                // An entry type is listed only if it is visible in the app or the app
                // reconciliation parameter is "1", and its Visible is true. Then either time
                // recording must be active or its CalClass must be neither of the two time
                // recording classes. The parameter is read again for every entry type.
                if (entryType.VisibleInApp
                    || QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(
                        UM4GlobaleEinstellung.Personalplaung_AppAbstimmung.Description()) == "1")
                {
                    if (entryType.Visible != null && (bool)entryType.Visible)
                    {
                        if (QuavaTor.Businnes.GlobalCache.Instance.zeAktiv || (!entryType.CalClass.Equals("ZE_MOD_ABSENCE_DAYS") && !entryType.CalClass.Equals("ZE_MOD_AUSZAHLUNG")))
                        {
                            ComboBoxItem item = new ComboBoxItem();

                            item.Content = entryType.AbsName;
                            item.Tag = entryType.ID;

                            cboDefaulrCealendarEtryTyp.Items.Add(item);
                            if (entryType.ID == value)
                            {
                                selected = item;
                            }
                        }
                    }
                }
            }

            // If nothing matched, for example because the stored ID is hidden by the filters,
            // index 0 selects "no selection".
            if (selected != null)
            {
                cboDefaulrCealendarEtryTyp.SelectedItem = selected;
            }
            else
            {
                cboDefaulrCealendarEtryTyp.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists the sickness absence types that are not deleted, in ascending ID order, for the
        /// eAU import. This combo has no "no selection" entry.
        /// </summary>
        private void FilleAUImportKrank(CalendarEntryTypeList allAbsences)
        {
            cboImporteAuKrank.Items.Clear();

            int value;
            ComboBoxItem selected = null;

            if (!Int32.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.EAU_Abwesenheit.Description()), out value))
            {
                value = 0;
            }

            foreach (CalendarEntryType entryType in allAbsences.OrderBy(t => t.ID).ToList())
            {
                if (!entryType.IsDeleted && entryType.CalClass == "SICKNESS")
                {
                    ComboBoxItem item = new ComboBoxItem();

                    item.Content = entryType.AbsName;
                    item.Tag = entryType.ID;

                    cboImporteAuKrank.Items.Add(item);
                    // A stored 0, or a value that does not parse, matches nothing. The lowest-ID
                    // sickness type is then selected by the fallback below.
                    if (value != 0)
                    {
                        if (value == entryType.ID)
                        {
                            selected = item;
                        }
                    }
                }
            }

            if (selected != null)
            {
                cboImporteAuKrank.SelectedItem = selected;
            }
            else
            {
                cboImporteAuKrank.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The stored text "null" sets the ID to null and leaves the text box unchanged. A number
        /// is used as the employee ID, and any other text becomes 0.
        /// </summary>
        private void FillNoALMitarbeiter()
        {
            string noALMitarbeiterString = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ID_MITARBEITER_SPLIT.Description());
            if (noALMitarbeiterString == "null")
                noALMitarbeiterId = null;
            else
            {
                ulong tempVal;
                if (ulong.TryParse(noALMitarbeiterString, out tempVal))
                    noALMitarbeiterId = tempVal;
                else
                    noALMitarbeiterId = 0;
            }

            if (noALMitarbeiterId != null)
            {
                // A positive ID shows that employee's full name. An ID of 0 shows the full name
                // returned by GetUserOrDefault(0).
                if (noALMitarbeiterId > 0)
                {
                    var mitarbeiter = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter((ulong)noALMitarbeiterId, false, false, false);
                    txtNoALMitarbeiter.Text = mitarbeiter.FullName;
                }
                else
                {
                    txtNoALMitarbeiter.Text = QuavaTor.Businnes.Facade.Instance.GetUserOrDefault(0).UserFullName;
                }
            }
        }

        /// <summary>
        /// Lists only the locked years, so a year can be chosen for unlocking. These are the years
        /// that FillUnlockedYears leaves out.
        /// </summary>
        private void FillLockedYears()
        {
            cboGSRemoveLockYear.Items.Clear();

            foreach (int year in QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesYearsList())
            {
                if (QuavaTor.Businnes.Facade.Instance.IsLockedYear(year))
                    cboGSRemoveLockYear.Items.Add(year);
            }
        }
        #endregion
    }
}
