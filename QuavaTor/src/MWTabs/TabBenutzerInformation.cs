/*
 * Backs the employee information tab, a WPF user control whose handlers mostly record edits rather
 * than save them. They set change flags such as isChangedWorkDays, isChangedDeputys,
 * isChangedActiveDirectory and isOffLineDataChanged, and they mark the owning mitarbeiterWindow
 * for entry recalculation. The weekday yes/no controls and the per-day part-time lists keep three
 * things in step: whether each slider is enabled, the day set kept through AddDaysOfWeek, and the
 * weekly total in textBlockWochSumme. Modal dialogs choose deputies, a substitute group or a
 * Windows account by SID. The directory import reads attributes over LDAP by SID, then either
 * reloads an existing employee into every tab or seeds a new one in this tab. Each event handler
 * wraps its body in try/catch and logs through AppLogManager, so a failure stops that handler
 * without reaching WPF.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.Common;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Services.Converters;


namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabBenutzerInformation.xaml
    /// </summary>
    public partial class TabBenutzerInformation : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared handler for all seven weekday yes/no controls; it finds the day from the
        /// control's Name, updates that day's slider and day set, then recomputes the weekly sum
        /// and raises the window's recalculation flags.
        /// </summary>
        private void janainControl_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // While the window shows historical working time the handler leaves at once, so
                // toggling a day there sets neither isChangedWorkDays nor the window flags.
                if (this.mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
                {
                    return;
                }

                isChangedWorkDays = true;
                YesNoControl aktuell = (YesNoControl)sender;
                // The cast needs chkArbeitszeit.IsChecked to be non-null; a null value throws
                // here, and the catch below logs it before any slider or day is touched.
                bool chkArbeit = (bool)chkArbeitszeit.IsChecked;
                // The slider is enabled only when the day is on and working time is checked; for
                // example, day on with the checkbox off gives false, yet AddDaysOfWeek still
                // receives true for that day.
                bool gruen = (aktuell.Value && chkArbeit);
                // The case labels must equal the XAML control names exactly; a name that matches
                // no case skips the slider and day set but still falls through to the sum and the
                // flags below.
                switch (aktuell.Name)
                {
                    case "janain_Montag":
                        ArbeitszeitSlider_Montag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Monday, aktuell.Value);
                        break;
                    case "janain_Dienstag":
                        ArbeitszeitSlider_Dienstag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Tuesday, aktuell.Value);
                        break;
                    case "janain_Mittwoch":
                        ArbeitszeitSlider_Mittwoch.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Wednesday, aktuell.Value);
                        break;
                    case "janain_Donnerstag":
                        ArbeitszeitSlider_Donnerstag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Thursday, aktuell.Value);
                        break;
                    case "janain_Freitag":
                        ArbeitszeitSlider_Freitag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Friday, aktuell.Value);
                        break;
                    case "janain_Samstag":
                        ArbeitszeitSlider_Samstag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Saturday, aktuell.Value);
                        break;
                    case "janain_Sonntag":
                        ArbeitszeitSlider_Sonntag.IsEnabled = gruen;
                        AddDaysOfWeek(DayOfWeek.Sunday, aktuell.Value);
                        break;
                }

                // Recomputed after AddDaysOfWeek so that the total reflects the day just added or
                // removed.
                textBlockWochSumme.Text = BerechnenWochSumme().ToString();
                // Both window flags are set together here; the daily-value handler further down
                // sets only NeedNewEntryCalculation.
                this.mitarbeiterWindow.NeedNewEntryCalculation = true;
                this.mitarbeiterWindow.schattentabellenPflegen = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Records only that the birthday changed; the selected date itself is not read in this
        /// handler.
        /// </summary>
        private void dateGeburtstag_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                isChangeBirthday = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void tvAbteilungen_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // A cleared selection leaves SelectedItem null, so UnitID throws and the catch
                // logs it; selectedUnitId and the label then keep their previous values.
                OrgUnitVM orgunit = (OrgUnitVM)((TreeView)sender).SelectedItem;
                this.selectedUnitId = orgunit.UnitID;
                this.lblNameOrganisatiom.Content = orgunit.UnitName;
                // Collapses the expander that holds the tree once a unit has been chosen.
                expandertreeView.IsExpanded = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnDeputyReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text box and the deputys list are cleared together so that the displayed
                // names and the stored list cannot disagree.
                this.txtDeputy.Text = string.Empty;
                this.deputys.Clear();
                this.isChangedDeputys = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnSelectDeputy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current deputy IDs are handed to the dialog as its starting selection.
                List<ulong> users = new List<ulong>();
                foreach (AbsenceUser user in this.deputys)
                {
                    users.Add(user.ID);
                }

                // Value is nullable: an empty numeric box throws here, and the dialog never opens.
                // Any fractional part is cut off by the int cast.
                int obligatorySubstitutionNumber = (int)numObligatorySubstitutionNumber.Value.Value;
                WndSelectUnitUsers dlgSelectUsers = new WndSelectUnitUsers(EnumSelectUnitUserTyp.DEPUTYS_SELECT, EnumAbtAuswahlHierarchischVisible.Off, EnumButtonsVisible.Off, TreeViewControlTypEnum.Checke, EnumAbtAuswahlHierarchisch.Hierarchisch, null, obligatorySubstitutionNumber);
                dlgSelectUsers.ListOfUsersId = users;
                dlgSelectUsers.Owner = Window.GetWindow(this.mitarbeiterWindow);
                // ShowDialog returns bool?, and only an explicit true counts as confirmation;
                // Cancel or closing the window keeps the previous deputies untouched.
                bool? dlgResult = dlgSelectUsers.ShowDialog();

                if (dlgResult.HasValue && dlgResult.Value)
                {
                    // The list is rebuilt from the dialog's returned IDs, never merged with the
                    // old list, so a user removed in the dialog disappears here too.
                    this.deputys.Clear();

                    string deputysName = string.Empty;
                    foreach (ulong userId in dlgSelectUsers.ListOfUsersId)
                    {
                        // One Facade lookup per returned ID; the loaded employee supplies both the
                        // stored AbsUser and the display name.
                        Mitarbeiter deputyMitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, true, false);
                        this.deputys.Add((EvroLor.UserManagement.User)deputyMitarbeiter.AbsUser);
                        // Names are joined with a trailing ';'; for example, two users "A B" and
                        // "C D" give "A B;C D;", which the trim below turns into "A B;C D".
                        deputysName += ((Evrolor.Zeiterfassung.Data.User)deputyMitarbeiter).FullName + ";";
                    }

                    // Guards the trim: with no IDs returned the string is empty, and Substring(0,
                    // -1) would throw.
                    if (deputysName.Length > 0)
                    {
                        deputysName = deputysName.Substring(0, deputysName.Length - 1);
                    }

                    this.txtDeputy.Text = deputysName;
                    // The flag is set even when the dialog returned no users, so an emptied deputy
                    // list is also treated as a change.
                    this.isChangedDeputys = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnResetWinUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtWindowsUser.Text = string.Empty;
                // The Tag holds the selected SID, so it is cleared along with the text; otherwise
                // the old SID would outlive the visible reset.
                this.txtWindowsUser.Tag = null;
                this.isChangedActiveDirectory = true;
                this.isOffLineDataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Copies the one daily value onto all seven sliders, whether or not a day is active, then
        /// refreshes the weekly total.
        /// </summary>
        private void numericUpDownTagearbeitszeit_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                double newVal = numericUpDownTagearbeitszeit.ValueDefault();
                ArbeitszeitSlider_Montag.sliderValue = newVal;
                ArbeitszeitSlider_Dienstag.sliderValue = newVal;
                ArbeitszeitSlider_Mittwoch.sliderValue = newVal;
                ArbeitszeitSlider_Donnerstag.sliderValue = newVal;
                ArbeitszeitSlider_Freitag.sliderValue = newVal;
                ArbeitszeitSlider_Samstag.sliderValue = newVal;
                ArbeitszeitSlider_Sonntag.sliderValue = newVal;
                // Unlike the weekday toggle, this handler sets neither isChangedWorkDays nor
                // schattentabellenPflegen.
                this.mitarbeiterWindow.NeedNewEntryCalculation = true;
                this.textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnWinUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndBenutzerWaehlen WndWinUser = new WndBenutzerWaehlen();
                WndWinUser.Owner = Window.GetWindow(this);
                if (WndWinUser.ShowDialog() == true)
                {
                    // The SID is kept both in m_NTSID and, below, in the text box Tag; the text
                    // shows the name resolved from it.
                    this.m_NTSID = WndWinUser.SelectedSID;
                    // Only the exact empty string takes the placeholder branch; in that case the
                    // Tag keeps whatever SID it held before.
                    if (this.m_NTSID != string.Empty)
                    {
                        this.txtWindowsUser.Text = GetUserNameBySID(this.m_NTSID);
                        this.txtWindowsUser.Tag = this.m_NTSID;
                    }
                    else
                    {
                        this.txtWindowsUser.Text = "(keine Auswahl)";
                    }
                    // The flags are set after every confirmed dialog, including one that returned
                    // an empty selection.
                    this.isChangedActiveDirectory = true;
                    this.isOffLineDataChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void cboHolidayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A different holiday list changes only the entry calculation, so no change flag
                // of this tab is set.
                this.mitarbeiterWindow.NeedNewEntryCalculation = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes the active/passive display first, because a password may change which
                // state is shown.
                this.displayActiveOrPassive();
                this.isChangedPass = true;
                this.isOffLineDataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void txtWindowsUser_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The Windows-user handlers assign Text in code; WPF raises TextChanged for those
                // assignments too whenever the text differs, so this handler runs again after
                // them.
                this.displayActiveOrPassive();
                this.isChangedActiveDirectory = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Imports an employee from the directory. It reads the name, mail and display-name
        /// attributes by SID into a new AbsenceUser, then looks for a stored employee with the same
        /// first and last name, and takes the existing-record or new-record path.
        /// </summary>
        private void optImportFromAD_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AbsenceUser userAD = new AbsenceUser();
                WndBenutzerWaehlen WndWinUser = new WndBenutzerWaehlen();
                WndWinUser.Owner = Window.GetWindow(this);
                if (WndWinUser.ShowDialog() == true)
                {
                    string _SID = WndWinUser.SelectedSID;
                    // A null or empty SID ends the handler with no data read and no flag set.
                    if (!string.IsNullOrEmpty(_SID))
                    {
                        // The wait cursor stays up for the whole block, including the reload of
                        // every tab on the existing-employee path.
                        using (new WaitCursor())
                        {
                            // Daten aus AD übernehmen
                            string hVorname = GetLDAPField(_SID, "givenName");
                            // GetLDAPField returns string.Empty when its lookup fails, so a
                            // missing attribute also ends up as an empty first name.
                            if (hVorname != null)
                            {
                                userAD.FirstName = hVorname;
                            }
                            else
                            {
                                userAD.FirstName = string.Empty;
                            }

                            string hName = GetLDAPField(_SID, "sn");
                            if (hName != null)
                            {
                                userAD.SurName = hName;
                            }
                            else
                            {
                                userAD.SurName = string.Empty;
                            }

                            string hMail = GetLDAPField(_SID, "mail");
                            if (hMail != null)
                            {
                                userAD.Email = hMail;
                            }
                            else
                            {
                                userAD.Email = string.Empty;
                            }

                            userAD.NTSID = _SID;

                            // The login name comes from the directory's displayName attribute;
                            // this path does not read a logon-name attribute.
                            string hlogin = GetLDAPField(_SID, "displayName");
                            if (hlogin != null)
                            {
                                userAD.LoginName = hlogin;
                            }
                            else
                            {
                                userAD.LoginName = string.Empty;
                            }

                            // When the two dates are equal, as when neither has been given a
                            // value, the employment range is widened to the fixed bounds set
                            // below, so the new record has a usable period.
                            if (userAD.EntryDate == userAD.RetirementDate)
                            {
                                userAD.EntryDate = new DateTime(1900, 1, 1);
                                userAD.RetirementDate = new DateTime(2200, 1, 1);
                            }

                            // The match uses first and last name only; an ID above zero means an
                            // existing employee. Empty names from failed lookups are passed on as
                            // they are.
                            userAD.ID = AbsenceUserManagerStatic.GetUserIdByFirstSurName(userAD.FirstName, userAD.SurName);
                            if (userAD.ID > 0)
                            {
                                // Reloads the window with the stored employee; afterwards only
                                // mail, login name and SID are overwritten from the directory, and
                                // the stored first and last names stay.
                                this.mitarbeiterWindow.RefreshMitNeueDaten(userAD.ID);
                                this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Email = userAD.Email;
                                this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.LoginName = userAD.LoginName;
                                this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.NTSID = userAD.NTSID;

                                // The refresh order is calendar controls, UI texts, tab data,
                                // filter values, work time, then status, so each later step finds
                                // the earlier state already in place.
                                this.setCalendarControls();

                                // Texte für das UI holen
                                this.SetUIResources();

                                // Daten hinzufügen
                                this.SetUIDataTab();

                                // Setzen Filtervalues
                                this.SetInitialFilterValues();

                                this.SetWorkTime();

                                this.displayActiveOrPassive();
                                // The other tabs are refreshed as well, because the reload swapped
                                // the employee that all of them display.
                                this.mitarbeiterWindow.tabBenutzerUrlaubsdaten.SetUIDataTab();

                                // In each pair the tab's flag is reset to false before its load
                                // call, so that call runs against the cleared flag rather than the
                                // state left by the previous employee.
                                this.mitarbeiterWindow.tabBenutzerAbhangigkeiten.isSetAbhaengigkeitenLists = false;
                                this.mitarbeiterWindow.tabBenutzerAbhangigkeiten.DatenLoaded();

                                this.mitarbeiterWindow.tabBenutzerBerachtigungen.isSetAuthorisationList = false;
                                this.mitarbeiterWindow.tabBenutzerBerachtigungen.SetUIDataTab();

                                this.mitarbeiterWindow.tabBenutzerDatenfelder.loaded = false;
                                this.mitarbeiterWindow.tabBenutzerDatenfelder.isSetAttributeLists = false;
                                this.mitarbeiterWindow.tabBenutzerDatenfelder.DatenLoaded();
                                this.mitarbeiterWindow.tabBenutzerDatenfelder.UserPropertyLoad();

                                this.mitarbeiterWindow.tabBenutzerMemo.SetUIDataTab();

                                // Organisationseinheit setzen
                                string department = GetLDAPField(_SID, "department");
                                if (!string.IsNullOrEmpty(department))
                                {
                                    OrgUnitVM orgunit = OrgUnitVM.FindNameWithContainsName(department, this._authOrgUnitsVM);
                                    if (orgunit != null)
                                    {
                                        this.selectedUnitId = orgunit.UnitID;
                                        this.lblNameOrganisatiom.Content = orgunit.UnitName;
                                    }
                                }

                                // The SID goes into the Tag and the resolved name into the text
                                // after the reloads above, so these two values are the last ones
                                // written.
                                this.txtWindowsUser.Tag = _SID;
                                this.txtWindowsUser.Text = GetUserNameBySID(_SID);

                                this.isChangedActiveDirectory = true;
                            }
                            else
                            {
                                // New-employee path: the whole AbsUser is replaced with the object
                                // built from the directory, and isLoadFromNTSID marks where it
                                // came from. Only this tab is refreshed here; the other tabs are
                                // not reloaded on this path.
                                this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser = userAD;
                                this.mitarbeiterWindow.isLoadFromNTSID = true;
                                this.SetUIDataTab();

                                this.displayActiveOrPassive();

                                // Organisationseinheit setzen
                                string department = GetLDAPField(_SID, "department");
                                if (!string.IsNullOrEmpty(department))
                                {
                                    OrgUnitVM orgunit = OrgUnitVM.FindNameWithContainsName(department, this._authOrgUnitsVM);
                                    if (orgunit != null)
                                    {
                                        this.selectedUnitId = orgunit.UnitID;
                                        this.lblNameOrganisatiom.Content = orgunit.UnitName;
                                    }
                                }

                                this.txtWindowsUser.Tag = _SID;
                                this.txtWindowsUser.Text = GetUserNameBySID(_SID);

                                this.isChangedActiveDirectory = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Reads one attribute of the directory object that has the given SID. It binds through a
        /// SID-form LDAP path and returns the attribute's value as a string.
        /// </summary>
        private string GetLDAPField(string strSid, string fieldname)
        {
            string result = string.Empty;
            try
            {
                // DirectoryEntry binds when its properties are first read, so an unreachable
                // directory or an unknown SID also fails inside this try.
                DirectoryEntry my = new DirectoryEntry("LDAP://<SID=" + strSid + ">");
                // An attribute with no value leaves Value null, and ToString then throws; every
                // such failure lands in the catch, and the method returns string.Empty.
                result = my.Properties[fieldname].Value.ToString();
            }
            catch
            {
                /* alles gut */
            }

            return result;
        }

        /// <summary>
        /// Opens the part-time list of the day named by the button's Tag, one of the seven
        /// two-letter codes; any other Tag changes nothing. The down button is hidden and the up
        /// button shown.
        /// </summary>
        private void optDownListPartTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pressedVal = ((RadioButton)sender).Tag as string;
                switch (pressedVal)
                {
                    case "MO":
                        // Hidden rather than Collapsed keeps the button's place in the layout, so
                        // its partner button does not shift when the two are swapped.
                        this.optDownMO.Visibility = Visibility.Hidden;
                        this.optUpMO.Visibility = Visibility.Visible;
                        this.controlTeilZeitMO.Visibility = Visibility.Visible;
                        break;

                    case "DI":
                        this.optDownDI.Visibility = Visibility.Hidden;
                        this.optUpDI.Visibility = Visibility.Visible;
                        this.controlTeilZeitDI.Visibility = Visibility.Visible;
                        break;

                    case "MI":
                        this.optDownMI.Visibility = Visibility.Hidden;
                        this.optUpMI.Visibility = Visibility.Visible;
                        this.controlTeilZeitMI.Visibility = Visibility.Visible;
                        break;

                    case "DO":
                        this.optDownDO.Visibility = Visibility.Hidden;
                        this.optUpDO.Visibility = Visibility.Visible;
                        this.controlTeilZeitDO.Visibility = Visibility.Visible;
                        break;

                    case "FR":
                        this.optDownFR.Visibility = Visibility.Hidden;
                        this.optUpFR.Visibility = Visibility.Visible;
                        this.controlTeilZeitFR.Visibility = Visibility.Visible;
                        break;

                    case "SA":
                        this.optDownSA.Visibility = Visibility.Hidden;
                        this.optUpSA.Visibility = Visibility.Visible;
                        this.controlTeilZeitSA.Visibility = Visibility.Visible;
                        break;

                    case "SO":
                        this.optDownSO.Visibility = Visibility.Hidden;
                        this.optUpSO.Visibility = Visibility.Visible;
                        this.controlTeilZeitSO.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Counterpart to the handler above. It collapses the day's part-time list, so the list
        /// gives up its layout space, while the buttons only swap between Hidden and Visible.
        /// </summary>
        private void optUpListPartTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pressedVal = ((RadioButton)sender).Tag as string;
                switch (pressedVal)
                {
                    case "MO":
                        this.optUpMO.Visibility = Visibility.Hidden;
                        this.optDownMO.Visibility = Visibility.Visible;
                        this.controlTeilZeitMO.Visibility = Visibility.Collapsed;
                        break;

                    case "DI":
                        this.optUpDI.Visibility = Visibility.Hidden;
                        this.optDownDI.Visibility = Visibility.Visible;
                        this.controlTeilZeitDI.Visibility = Visibility.Collapsed;
                        break;

                    case "MI":
                        this.optUpMI.Visibility = Visibility.Hidden;
                        this.optDownMI.Visibility = Visibility.Visible;
                        this.controlTeilZeitMI.Visibility = Visibility.Collapsed;
                        break;

                    case "DO":
                        this.optUpDO.Visibility = Visibility.Hidden;
                        this.optDownDO.Visibility = Visibility.Visible;
                        this.controlTeilZeitDO.Visibility = Visibility.Collapsed;
                        break;

                    case "FR":
                        this.optUpFR.Visibility = Visibility.Hidden;
                        this.optDownFR.Visibility = Visibility.Visible;
                        this.controlTeilZeitFR.Visibility = Visibility.Collapsed;
                        break;

                    case "SA":
                        this.optUpSA.Visibility = Visibility.Hidden;
                        this.optDownSA.Visibility = Visibility.Visible;
                        this.controlTeilZeitSA.Visibility = Visibility.Collapsed;
                        break;

                    case "SO":
                        this.optUpSO.Visibility = Visibility.Hidden;
                        this.optDownSO.Visibility = Visibility.Visible;
                        this.controlTeilZeitSO.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void BtnExtDaysFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Before the panel is shown, its filter values are loaded from
                // LoadFilterwerteErwDef; showVorhang and hideVorhang are paired with the panel's
                // visibility so the two stay in step.
                if (expFilter.Visibility == Visibility.Collapsed)
                {
                    LoadFilterwerteErwDef();
                    expFilter.Visibility = Visibility.Visible;
                    this.showVorhang();
                }
                else
                {
                    expFilter.Visibility = Visibility.Collapsed;
                    this.hideVorhang();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Pairs the from and to filter elements and hands that same pair to all seven daily
        /// part-time lists, so every day filters over the same range.
        /// </summary>
        private void SetFilters()
        {
            KeyValuePair<ErwTagesdefinitionFilterElement, ErwTagesdefinitionFilterElement> kvpFilter = new KeyValuePair<ErwTagesdefinitionFilterElement, ErwTagesdefinitionFilterElement>(ErwDefFilterVon, ErwDefFilterBis);
            this.controlTeilZeitMO.FilterChanged(kvpFilter);
            this.controlTeilZeitDI.FilterChanged(kvpFilter);
            this.controlTeilZeitMI.FilterChanged(kvpFilter);
            this.controlTeilZeitDO.FilterChanged(kvpFilter);
            this.controlTeilZeitFR.FilterChanged(kvpFilter);
            this.controlTeilZeitSA.FilterChanged(kvpFilter);
            this.controlTeilZeitSO.FilterChanged(kvpFilter);
        }

        private void btnFilterSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both combos need a selection: a null item becomes a null filter field, the ID
                // access below throws, and the panel stays open with the fields already
                // overwritten.
                this.ErwDefFilterVon = (ErwTagesdefinitionFilterElement)(this.cboFilterGueltigkeitVon.SelectedItem);
                this.ErwDefFilterBis = (ErwTagesdefinitionFilterElement)(this.cboFilterGueltigkeitBis.SelectedItem);

                // The two filter IDs are saved to the user settings before they are applied, so
                // the choice persists even if applying it fails later.
                Facade.Instance.SetUserSettings(UserSettingsEnum.FilterErwartungsdefinitionFrom.ToString(), this.ErwDefFilterVon.ID.ToString());
                Facade.Instance.SetUserSettings(UserSettingsEnum.FilterErwartungsdefinitionTo.ToString(), this.ErwDefFilterBis.ID.ToString());

                this.SetFilters();
                expFilter.Visibility = Visibility.Collapsed;
                this.hideVorhang();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnGruppeStellvertreterReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtGruppeStellvertreter.Text = string.Empty;
                // Clears the employee's substitute group outright; a later selection then builds a
                // new StellvertreterGruppe, as the next handler does.
                this.mitarbeiterWindow.mitarbeiterOne.StellvertreterGruppe = null;
                this.isChangedGruppeStellvertreter = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        private void btnSelectGruppeStellvertreter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndGruppeWaehlen dlgGruppeWaehlen = new WndGruppeWaehlen(GruppenTyp.Abwesenheit);
                dlgGruppeWaehlen.Owner = Window.GetWindow(this);
                bool? dlgResult = dlgGruppeWaehlen.ShowDialog();

                if (dlgResult.HasValue && dlgResult.Value)
                {
                    // Reads the group from the dialog's list after it closes, so an item must have
                    // been selected when OK was pressed.
                    this.txtGruppeStellvertreter.Text = ((Gruppe)dlgGruppeWaehlen.lstvGruppen.SelectedItem).Bezeichnung;
                    // Without a loaded employee only the text and the change flag are updated, and
                    // no group object is stored.
                    if (this.mitarbeiterWindow.mitarbeiterOne != null)
                    {
                        if (this.mitarbeiterWindow.mitarbeiterOne.StellvertreterGruppe != null)
                        {
                            // An existing group object is changed in place by setting its KtxId; a
                            // new one is created only when none exists yet.
                            this.mitarbeiterWindow.mitarbeiterOne.StellvertreterGruppe.KtxId = ((Gruppe)dlgGruppeWaehlen.lstvGruppen.SelectedItem).Id;
                        }
                        else
                        {
                            this.mitarbeiterWindow.mitarbeiterOne.StellvertreterGruppe = new StellvertreterGruppe(((Gruppe)dlgGruppeWaehlen.lstvGruppen.SelectedItem).Id);
                        }
                    }

                    this.isChangedGruppeStellvertreter = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Keeps the Monday yes/no control in step with its part-time list: the current working
        /// time is formatted into the text box, the day switches on only for a non-zero time, the
        /// historic marker follows the list, and the sender's change date is passed on.
        /// </summary>
        private void controlTeilZeitMO_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                // The converter is called directly, not through a binding, with null target type,
                // parameter and culture.
                this.txtArbeitszeit_Montag.Text = (string)conv.Convert(controlTeilZeitMO.CurrentWorkingTime, null, null, null);

                // Exact comparison with zero: a time of 0 turns the day off and removes it from
                // the day set; any other value, however small, turns it on.
                if (controlTeilZeitMO.CurrentWorkingTime == 0)
                {
                    this.janain_Montag.Value = false;
                }
                else
                {
                    this.janain_Montag.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Monday, this.janain_Montag.Value);

                // IsHistorische on the day control mirrors what IsHistorischeSetting reports for
                // the whole part-time list.
                if (IsHistorischeSetting(controlTeilZeitMO.ListPartTime))
                {
                    this.janain_Montag.IsHistorische = true;
                }
                else
                {
                    this.janain_Montag.IsHistorische = false;
                }

                // The sender must be a ListTeilZeit; its changeDatum is handed on as the start
                // date for the change.
                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
                // Of the per-day part-time handlers, only this Monday one sets isChangedWorkDays
                // directly.
                isChangedWorkDays = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Same steps as the Monday handler, applied to Tuesday's list, text box and yes/no
        /// control, but without setting isChangedWorkDays.
        /// </summary>
        private void controlTeilZeitDI_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                this.txtArbeitszeit_Dienstag.Text = (string)conv.Convert(controlTeilZeitDI.CurrentWorkingTime, null, null, null);

                if (controlTeilZeitDI.CurrentWorkingTime == 0)
                {
                    this.janain_Dienstag.Value = false;
                }
                else
                {
                    this.janain_Dienstag.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Tuesday, this.janain_Dienstag.Value);

                if (IsHistorischeSetting(controlTeilZeitDI.ListPartTime))
                {
                    this.janain_Dienstag.IsHistorische = true;
                }
                else
                {
                    this.janain_Dienstag.IsHistorische = false;
                }

                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Same steps as the Monday handler, applied to the Wednesday controls, but without setting
        /// isChangedWorkDays.
        /// </summary>
        private void controlTeilZeitMI_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                this.txtArbeitszeit_Mittwoch.Text = (string)conv.Convert(controlTeilZeitMI.CurrentWorkingTime, null, null, null);

                if (controlTeilZeitMI.CurrentWorkingTime == 0)
                {
                    this.janain_Mittwoch.Value = false;
                }
                else
                {
                    this.janain_Mittwoch.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Wednesday, this.janain_Mittwoch.Value);

                if (IsHistorischeSetting(controlTeilZeitMI.ListPartTime))
                {
                    this.janain_Mittwoch.IsHistorische = true;
                }
                else
                {
                    this.janain_Mittwoch.IsHistorische = false;
                }

                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Same steps as the Monday handler, applied to the Thursday controls, but without setting
        /// isChangedWorkDays.
        /// </summary>
        private void controlTeilZeitDO_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                this.txtArbeitszeit_Donnerstag.Text = (string)conv.Convert(controlTeilZeitDO.CurrentWorkingTime, null, null, null);

                if (controlTeilZeitDO.CurrentWorkingTime == 0)
                {
                    this.janain_Donnerstag.Value = false;
                }
                else
                {
                    this.janain_Donnerstag.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Thursday, this.janain_Donnerstag.Value);

                if (IsHistorischeSetting(controlTeilZeitDO.ListPartTime))
                {
                    this.janain_Donnerstag.IsHistorische = true;
                }
                else
                {
                    this.janain_Donnerstag.IsHistorische = false;
                }

                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Same steps as the Monday handler, applied to the Friday controls, but without setting
        /// isChangedWorkDays.
        /// </summary>
        private void controlTeilZeitFR_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                this.txtArbeitszeit_Freitag.Text = (string)conv.Convert(controlTeilZeitFR.CurrentWorkingTime, null, null, null);

                if (controlTeilZeitFR.CurrentWorkingTime == 0)
                {
                    this.janain_Freitag.Value = false;
                }
                else
                {
                    this.janain_Freitag.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Friday, this.janain_Freitag.Value);

                if (IsHistorischeSetting(controlTeilZeitFR.ListPartTime))
                {
                    this.janain_Freitag.IsHistorische = true;
                }
                else
                {
                    this.janain_Freitag.IsHistorische = false;
                }

                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }

        /// <summary>
        /// Same steps as the Monday handler, applied to the Saturday controls, but without setting
        /// isChangedWorkDays.
        /// </summary>
        private void controlTeilZeitSA_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormatingTime conv = new FormatingTime();
                this.txtArbeitszeit_Samstag.Text = (string)conv.Convert(controlTeilZeitSA.CurrentWorkingTime, null, null, null);

                // As for the other days, a Saturday time of exactly zero turns the day off, and
                // AddDaysOfWeek below then receives false.
                if (controlTeilZeitSA.CurrentWorkingTime == 0)
                {
                    this.janain_Samstag.Value = false;
                }
                else
                {
                    this.janain_Samstag.Value = true;
                }

                AddDaysOfWeek(DayOfWeek.Saturday, this.janain_Samstag.Value);

                if (IsHistorischeSetting(controlTeilZeitSA.ListPartTime))
                {
                    this.janain_Samstag.IsHistorische = true;
                }
                else
                {
                    this.janain_Samstag.IsHistorische = false;
                }

                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.WPFControl);
            }
        }
    }
}
