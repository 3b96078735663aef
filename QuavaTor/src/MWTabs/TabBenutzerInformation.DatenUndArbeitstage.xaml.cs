/*
 * Fills the employee data tab from the employee being edited, which the owning window holds, and
 * moves working-time settings between the tab's controls and the business facade. SetUIDataTab
 * loads names, e-mail, deputies, org-unit tree, holiday list, gender and sync flags in one pass.
 * Saving runs the other way: SetForSaveWorkDays turns the weekday toggles and hour sliders into a
 * WorkDayList, SetUserWorkDays stores it, and SaveMaxArbeitsZeit writes the per-day maximums. The
 * save methods each check their own change flag and clear it when they finish. A few helpers sum
 * the weekly hours, set localized day labels or mark weekdays in the month calendars.
 */
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.WPF.Controls;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    public partial class TabBenutzerInformation : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Branches on two inputs: whether the employee came from a Windows SID lookup
        /// (isLoadFromNTSID), and whether the user already exists (ID &gt; 0). Every exception
        /// inside the try is shown in a deferred message box. The Windows-account block after the
        /// catch still runs after such an error.
        /// </summary>
        private void SetUIDataTab()
        {
            try
            {
                // The org unit and the department's default work days are read only for a normal
                // load. A SID load leaves AbteilungworkDays with whatever it already held.
                if (!this.mitarbeiterWindow.isLoadFromNTSID)
                {
                    lblNameOrganisatiom.Content = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.OrgUnit.Name;
                    selectedUnitId = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.OrgUnit.ID;

                    // AbteilungworkDays is kept because a new user, in the else branch further
                    // down, starts with the department's work days.
                    AbteilungworkDays = QuavaTor.Businnes.Facade.Instance.GetAbteilung(selectedUnitId).WorkDays;
                }

                // Existing users and SID-loaded users get their stored values. Any other user is
                // treated as new, and the fields are cleared.
                if ((this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID > 0) || this.mitarbeiterWindow.isLoadFromNTSID)
                {
                    txtVorname.Text = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.FirstName;
                    txtNachname.Text = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.SurName;
                    txtPosition.Text = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Position;
                    txtPersonalnummer.Text = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.PersonalNumber;
                    txtLoginname.Text = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.LoginName;
                    string email = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Email;
                    // The e-mail has three states. The explicit "no e-mail" flag disables the text
                    // box and ticks the checkbox. A blank address without the flag stays editable.
                    // Otherwise the stored address is shown.
                    if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EmailIstLeer)
                    {
                        txtEmail.Text = "";
                        chcIsLeerEmail.IsChecked = true;
                        txtEmail.IsEnabled = false;

                    }
                    else if (string.IsNullOrWhiteSpace(email))
                    {
                        txtEmail.Text = "";
                        chcIsLeerEmail.IsChecked = false;
                        txtEmail.IsEnabled = true;

                    }
                    else
                    {
                        txtEmail.Text = email;
                        chcIsLeerEmail.IsChecked = false;
                        txtEmail.IsEnabled = true;
                    }
                    
                    // A birthday in year 1900 is shown as an empty date picker instead of that
                    // date.
                    if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Birthday.Year == 1900)
                        dateGeburtstag.SelectedDate = null;
                    else
                        dateGeburtstag.SelectedDate = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Birthday;
                    workDays = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.WorkDays;

                    // The password box only shows a fixed mask when a password exists. The stored
                    // password is never put into the control.
                    if (!this.mitarbeiterWindow.isLoadFromNTSID)
                    {
                        if (QuavaTor.Businnes.Facade.Instance.HatEsPassword(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
                            pwdPassword.Password = "***";
                        else
                            pwdPassword.Password = "";
                            
                    }

                    // The extra deputies 2 to 5 are only looked at when a first deputy with a
                    // positive ID exists. Each one found is added to deputys and to the display
                    // string in order.
                    if ((this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy != null)
                        && (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy.ID > 0))
                    {
                        string stellvertreterStr = string.Empty;

                        this.deputys.Add(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy);
                        stellvertreterStr += this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy.UserFullName + ";";

                        if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy2 != null)
                        {
                            this.deputys.Add(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy2);
                            stellvertreterStr += this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy2.UserFullName + ";";
                        }

                        if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy3 != null)
                        {
                            this.deputys.Add(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy3);
                            stellvertreterStr += this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy3.UserFullName + ";";
                        }

                        if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy4 != null)
                        {
                            this.deputys.Add(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy4);
                            stellvertreterStr += this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy4.UserFullName + ";";
                        }

                        if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy5 != null)
                        {
                            this.deputys.Add(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy5);
                            stellvertreterStr += this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultDeputy5.UserFullName + ";";
                        }

                        // Drops the trailing separator. For two deputies A and B, "A;B;" becomes
                        // "A;B".
                        if (stellvertreterStr.Length > 0)
                        {
                            stellvertreterStr = stellvertreterStr.Substring(0, stellvertreterStr.Length - 1);
                        }
                        txtDeputy.Text = stellvertreterStr;
                    }
                    StellvertreterGruppe stellvertreterGruppe = QuavaTor.Businnes.Facade.Instance.GetStellvertreterGruppe(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

                    // The full employee record is loaded lazily, only once, and then given the
                    // deputy group just fetched. That group may be null.
                    if (this.mitarbeiterWindow.mitarbeiterOne == null)
                        this.mitarbeiterWindow.mitarbeiterOne = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, false, false, false);
                    if (this.mitarbeiterWindow.mitarbeiterOne != null)
                        this.mitarbeiterWindow.mitarbeiterOne.StellvertreterGruppe = stellvertreterGruppe;
                    if (stellvertreterGruppe != null)
                    {
                        txtGruppeStellvertreter.Text = QuavaTor.Businnes.Facade.Instance.GetGruppe(stellvertreterGruppe.KtxId).Bezeichnung;
                    }
                    else
                        txtGruppeStellvertreter.Text = string.Empty;



                    // The checkbox shows the inverse of AppVisible. Only administrators may change
                    // it.
                    chkHiddenUser.IsChecked = !this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.AppVisible;

                    if (mainWindow.CanAdministrate == true)
                    {
                        chkHiddenUser.IsEnabled = true;
                    }
                    else
                    {
                        chkHiddenUser.IsEnabled = false;
                    }

                }
                else
                {
                    txtVorname.Text = string.Empty;
                    txtNachname.Text = string.Empty;
                    txtPosition.Text = string.Empty;
                    txtPersonalnummer.Text = string.Empty;
                    txtLoginname.Text = string.Empty;
                    txtEmail.Text = string.Empty;
                    chcIsLeerEmail.IsChecked = false;
                    txtEmail.IsEnabled = true;
                    dateGeburtstag.SelectedDate = null;
                    workDays = AbteilungworkDays;
                    pwdPassword.Password = String.Empty;
                    txtDeputy.Text = String.Empty;
                    txtGruppeStellvertreter.Text = string.Empty;

                 }

                //Organisatiuonseinheiten
                _authOrgUnits = QuavaTor.Businnes.Facade.Instance.GetAuthOrgUnits(true);
                _authOrgUnitsVM = VariousServices.GetTreeOrgUnitVM(_authOrgUnits);

                _authOrgUnitsVM = VariousServices.SetAllFalseExpanded(_authOrgUnitsVM);
                _authOrgUnitsVM = VariousServices.SetExpandedOneUnit(_authOrgUnitsVM, this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.OrgUnit.ID);

                tvAbteilungen.Items.Add(_authOrgUnitsVM);
               

                // DisplayDateEnd limits the picker's calendar to today, so future dates are not
                // offered for the birthday.
                dateGeburtstag.DisplayDateEnd = DateTime.Now.Date;
                

                //Feiertage
                sequencialVacationList = QuavaTor.Businnes.Facade.Instance.GetHolidays();
                // Entry 0 of the holiday list is relabelled as the localized "no selection" text.
                // This assumes the facade returns at least one entry; an empty list throws and
                // lands in the catch.
                sequencialVacationList[0].DateListName = SuiteI18N.Res("FeiertageRegionKeineAuswahl");
                cboHolidayList.ItemsSource = sequencialVacationList;

                // The user's own holiday list wins, but only when the user exists, has one set,
                // and its DateListID is among the items. Otherwise the global default ID is used,
                // and failing that, index 0.
                bool empty = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID == 0 || mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultHolidayDateList == null;
                if (!empty)
                {
                    bool found = false;
                    foreach (Datelist item in cboHolidayList.Items)
                        if (item.DateListID == mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultHolidayDateList.DateListID)
                        {
                            cboHolidayList.SelectedItem = item;
                            found = true;
                            break;
                        }
                    empty = !found;
                }
                if (empty) //read global default
                {
                    // int.Parse throws on a non-numeric global setting. That aborts the rest of
                    // the setup and ends in the error message box.
                    int defaultHolidayListID = int.Parse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DefaultHolidayDateList), true));
                    foreach (Datelist item in cboHolidayList.Items)
                        if (item.DateListID == defaultHolidayListID)
                        {
                            cboHolidayList.SelectedItem = item;
                            break;
                        }
                    if (cboHolidayList.SelectedItem == null)
                        cboHolidayList.SelectedIndex = 0;// 0 is 'none'
                }


                //Geschlecht
                cmbGeschlecht.Items.Clear();
                // One item per Gender value. The text for value X comes from the resource key
                // "EnumGender_X", and Tag keeps the enum value so the selection below can compare
                // it directly.
                foreach (Gender gender in Enum.GetValues(typeof(Gender)))
                {
                    string txt = SuiteI18N.Res("EnumGender_" + gender.ToString());
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Tag = gender;
                    cbi.Content = txt;
                    cmbGeschlecht.Items.Add(cbi);
                }

                //Geschlecht
                foreach (ComboBoxItem cbi in cmbGeschlecht.Items)
                {
                    if ((Gender)cbi.Tag == this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.Gender)
                    {
                        cmbGeschlecht.SelectedItem = cbi;
                    }
                }

                // The calendar-sync flags are queried by user ID. This only happens for a normal
                // load, not for a SID load.
                if (!this.mitarbeiterWindow.isLoadFromNTSID)
                {
                    //Termine
                    chkPersonalFolder.IsChecked = QuavaTor.Businnes.Facade.Instance.UserHasPersonalcalendarSync(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                    chkPublicFolder.IsChecked = QuavaTor.Businnes.Facade.Instance.ExchangeSyncOwnInPublic(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                    chkTeamleaderFolder.IsChecked = QuavaTor.Businnes.Facade.Instance.UserHasMembersInPersonalcalendarSync(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                }

                // Starts in per-day mode, which makes SetForSaveWorkDays read the individual day
                // sliders.
                chkArbeitszeit.IsChecked = true;

                // Obligatory substitution settings
                this.sbtnSubstitution.Value = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.SubstitutionRequired;
                // When substitution is required, at least one substitute must be configured, so
                // the lower bound is 1. This bound is set before the loaded count is assigned.
                if (this.sbtnSubstitution.Value)
                    this.numObligatorySubstitutionNumber.MinValue = 1;
                else
                    this.numObligatorySubstitutionNumber.MinValue = 0;
                this.numObligatorySubstitutionNumber.Value = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ObligatorySubstitutionNumber;

            }
            catch (Exception ex)
            {
                // BeginInvoke queues the message box on the dispatcher, so it appears after the
                // current work instead of inside the load.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(ex.Message, SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
            // Resolves the linked Windows account for saved users. The raw SID stays in Tag, and
            // the readable name is looked up from the trimmed SID. The text field is cleared only
            // for new users that did not come from a SID lookup.
            if (this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser != null && this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID != 0)
            {
                txtWindowsUser.Tag = QuavaTor.Businnes.Facade.Instance.GetUserNTSID(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                if (txtWindowsUser.Tag != null)
                    txtWindowsUser.Text = GetUserNameBySID(txtWindowsUser.Tag.ToString().Trim());

            }
            else
            {
                if (!this.mitarbeiterWindow.isLoadFromNTSID)
                    txtWindowsUser.Text = "";
            }
        }

        /// <summary>
        /// Converts minutes to hours rounded to two decimals. For example, 90 gives 1.5 and 100
        /// gives 1.67.
        /// </summary>
        public double FormatToHour(int minute)
        {

            return Math.Round((minute / 60.0), 2);
        }

        /// <summary>
        /// Selects or deselects every date of one weekday in the calendar's month. The year is
        /// always the current year, and the month comes from DisplayDateStart, which must therefore
        /// be set. For a calendar starting in March and Monday, every Monday of March this year is
        /// changed.
        /// </summary>
        private void AddDaysOfWeekInOneMonth(System.Windows.Controls.Calendar calendar, DayOfWeek dayOfWeek, bool add)
        {
            // The change handler is detached so that adding each date does not trigger
            // Calendar_SelectedDatesChanged once per date. It is reattached at the end.
            calendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

            DateTime testDate;
            var utcNow = DateTime.Today;
            int iyear = utcNow.Year;
            int imonth = calendar.DisplayDateStart.Value.Month;
            int numberDaysInMonth = DateTime.DaysInMonth(iyear, imonth);
            for (int iday = 1; iday <= numberDaysInMonth; iday++)
            {
                testDate = new DateTime(iyear, imonth, iday);
                if (testDate.DayOfWeek == dayOfWeek)
                {
                    if (add)
                        calendar.SelectedDates.Add(testDate);
                    else
                        calendar.SelectedDates.Remove(testDate); ;

                }
            }
            calendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;

        }
        private void AddWorkDaysToCalendarControls(DateTime startDate, DateTime endDate, DayOfWeek dayOfWeek)
        {

            DateTime calendarStartDate;
            DateTime calendarEndDate;
            DateTime testDate;
            var utcNow = DateTime.Today;
            int iyear = utcNow.Year;
            foreach (System.Windows.Controls.Calendar calendar in wrapPanelCalendar.Children)
            {
                calendarStartDate = calendar.DisplayDateStart.Value;
                calendarEndDate = calendar.DisplayDateEnd.Value;
                if ((calendarEndDate >= startDate && calendarEndDate <= endDate) || (calendarStartDate <= endDate && calendarStartDate >= startDate))
                {
                    int imonth = calendarEndDate.Month;
                    int numberDaysInMonth = DateTime.DaysInMonth(iyear, imonth);
                    for (int iday = 1; iday <= numberDaysInMonth; iday++)
                    {
                        testDate = new DateTime(iyear, imonth, iday);
                        if (testDate.DayOfWeek == dayOfWeek)
                        {
                            if (testDate >= startDate && testDate <= endDate)
                            {
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same weekday change to every month calendar in the panel. Every child of
        /// wrapPanelCalendar must be a Calendar, or the cast throws.
        /// </summary>
        private void AddDaysOfWeek(DayOfWeek dayOfWeek, bool add)
        {

            foreach (System.Windows.Controls.Calendar calendar in wrapPanelCalendar.Children)
            {
                AddDaysOfWeekInOneMonth(calendar, dayOfWeek, add);
            }
        }

        /// <summary>
        /// Returns the weekly total in hours. In historical mode all seven day controls are summed
        /// whether or not a day is enabled. Otherwise only days switched on add their slider value,
        /// so Monday to Friday at 8 gives 40.
        /// </summary>
        private double BerechnenWochSumme()
        {
            double result = 0;

            if (mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
            {
                result += this.controlTeilZeitMO.CurrentWorkingTime;
                result += this.controlTeilZeitDI.CurrentWorkingTime;
                result += this.controlTeilZeitMI.CurrentWorkingTime;
                result += this.controlTeilZeitDO.CurrentWorkingTime;
                result += this.controlTeilZeitFR.CurrentWorkingTime;
                result += this.controlTeilZeitSA.CurrentWorkingTime;
                result += this.controlTeilZeitSO.CurrentWorkingTime;
            }
            else
            {
                if (janain_Montag.Value)
                    result += this.ArbeitszeitSlider_Montag.sliderValue;
                if (janain_Dienstag.Value)
                    result += this.ArbeitszeitSlider_Dienstag.sliderValue;
                if (janain_Mittwoch.Value)
                    result += this.ArbeitszeitSlider_Mittwoch.sliderValue;
                if (janain_Donnerstag.Value)
                    result += this.ArbeitszeitSlider_Donnerstag.sliderValue;
                if (janain_Freitag.Value)
                    result += this.ArbeitszeitSlider_Freitag.sliderValue;
                if (janain_Samstag.Value)
                    result += this.ArbeitszeitSlider_Samstag.sliderValue;
                if (janain_Sonntag.Value)
                    result += this.ArbeitszeitSlider_Sonntag.sliderValue;
            }

            return result;
        }

        /// <summary>
        /// DayNames is indexed by DayOfWeek with Sunday = 0. The labels therefore follow the
        /// current UI culture, for example "Montag" for Monday under German.
        /// </summary>
        private void SetUIResources()
        {
            LblMontag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Monday)];
            LblDienstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Tuesday)];
            LblMittwoch.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Wednesday)];
            LblDonnerstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Thursday)];
            LblFreitag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Friday)];
            LblSamstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Saturday)];
            LblSonntag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[((int)DayOfWeek.Sunday)];
        }


        /// <summary>
        /// Does nothing unless the max-working-time controls changed. It writes the active flag as
        /// "1" or "0", then one maximum per weekday. The flag is cleared only after all writes, so
        /// a failed write leaves it set for the next call.
        /// </summary>
        internal void SaveMaxArbeitsZeit()
        {
            if (!isChangedMaxArbeitsZeit)
                return;

            ulong userId = this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID;

            if (mitarbeiterWindow.IstMaxArbeitsZeitAktiv)
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.UserMaxWorkingTimeActive.ToString(), "1");
            else
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.UserMaxWorkingTimeActive.ToString(), "0");

            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Monday, timeMaxArbeitsZeitMO.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Tuesday, timeMaxArbeitsZeitDI.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Wednesday, timeMaxArbeitsZeitMI.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Thursday, timeMaxArbeitsZeitDO.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Friday, timeMaxArbeitsZeitFR.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Saturday, timeMaxArbeitsZeitSA.Value);
            QuavaTor.Businnes.Facade.Instance.SaveMaxArbeitsZeit(userId, WorkWeekDay.Sunday, timeMaxArbeitsZeitSO.Value);

            isChangedMaxArbeitsZeit = false;
        }


        /// <summary>
        /// Runs when the work days changed or the user is new, and writes into the given user copy.
        /// </summary>
        internal void SetUserWorkDays(AbsenceUser saveUserCopy, bool userIsNew)
        {
            if (!isChangedWorkDays && !userIsNew)
                return;

            // In historical mode the work days come from the part-time records. The single part
            // records are then deleted and this user's cached working-time definitions are
            // dropped, in that order.
            if (mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
            {
                saveUserCopy.WorkDays = this.SaveUserPartWorkDays();

                // Delete single part UserWorkDays 
                this.DeletePartWorkDays();

                // Now, I delete the AZ definitions for this user id from the Cache.
                this.RemoveAZDefinitionenForOneUserFromCache();
            }
            else
            {
                saveUserCopy.WorkDays = this.SetForSaveWorkDays();
                QuavaTor.Businnes.Facade.Instance.SetUserWorkDays(saveUserCopy);

            }
            // Clearing the flag here means an exception above keeps the change pending.
            isChangedWorkDays = false;

        }



        /// <summary>
        /// Builds the weekly plan in minutes, one WorkDay per enabled weekday and in
        /// Sunday-to-Saturday order. Each entry also carries the day's deduction percentage from
        /// its numericTeilTage control.
        /// </summary>
        public WorkDayList SetForSaveWorkDays()
        {
            // Store current week working hours
            WorkDayList userWorkDays = new WorkDayList();

            decimal dworking = 0;

            // With the per-day checkbox unticked, one daily value is used for every enabled day:
            // 7.5 hours becomes 450 minutes. If IsChecked is null, neither branch sets a value and
            // every day gets 0.
            if (chkArbeitszeit.IsChecked == false)
            {
                  dworking = (decimal)numericUpDownTagearbeitszeit.Value * 60;

            }
            if (janain_Sonntag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    // In per-day mode each day's slider hours are converted separately.
                    // Convert.ToInt32 rounds the decimal minutes to the nearest whole number, with
                    // halves going to the even number.
                    dworking = (decimal)(ArbeitszeitSlider_Sonntag.sliderValue * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Sunday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageSO.Value
                });
            }
            // Same pattern for each remaining weekday. Only an enabled day is added, and in
            // per-day mode its own slider replaces the shared value.
            if (janain_Montag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Montag.sliderValue *60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Monday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageMO.Value
                });
            }
            if (janain_Dienstag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Dienstag.sliderValue * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Tuesday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageDI.Value
                });
            }
            if (janain_Mittwoch.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Mittwoch.sliderValue * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Wednesday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageMI.Value
                });
            }
            if (janain_Donnerstag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Donnerstag.sliderValue * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Thursday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageDO.Value
                });
            }
            if (janain_Freitag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Freitag.sliderValue * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Friday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageFR.Value
                });
            }
            if (janain_Samstag.Value)
            {
                if (chkArbeitszeit.IsChecked == true)
                {
                    dworking = (decimal)(ArbeitszeitSlider_Samstag.sliderValue  * 60);
                }
                userWorkDays.Add(new WorkDay(WorkWeekDay.Saturday, Convert.ToInt32(dworking))
                {
                    AbzugProzent = (int)numericTeilTageSA.Value
                }); ;
            }
            // Disabled days are absent from the list rather than stored with zero minutes.
            return userWorkDays;
        }
    }
}
