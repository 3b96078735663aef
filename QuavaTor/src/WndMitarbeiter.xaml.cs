/*
 * Edits one employee, either a new one for a unit or an existing one loaded by ID. The
 * constructors and LoadUser fill SpeichernMitarbeiter and the flag properties, and the tabs then
 * change them. Speichern copies the information tab into the user and checks the surname. If the
 * user's ID is 0 it creates the user first, so that every later Facade.Instance call has an ID. It
 * then writes each part whose flag or list is set and clears those flags. A new employee has seven
 * tabs disabled until its first successful save enables them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;

namespace QuavaTor
{
    /// <summary>
    /// The data of the employee being edited that the tabs of WndMitarbeiter share and that is
    /// saved together.
    /// </summary>
    public class SpeichernMitarbeiter
    {
        /// <summary>
        /// Speichern writes this record, and an ID of 0 marks an employee that has not been saved
        /// yet.
        /// </summary>
        public AbsenceUser AbsUser { get; set; }

        /// <summary>
        /// Read only when isAuthorisationsChanged is set, and then only the entries with IsChanged
        /// are written.
        /// </summary>
        public ObservableCollection<AuthorisationVM> ListAuthorisations { get; set; }

        public ObservableCollection<CalendarEntryTypeVM> ListAbsencesAuthorise { get; set; }

        /// <summary>
        /// When not null, the IDs of the whole list are sent on every save.
        /// </summary>
        public ObservableCollection<AbsenceUser> ListExclusionUsers { get; set; }

        public ObservableCollection<AbsenceUser> ListResponsibleUsers { get; set; }

        public SkillVM SkillVM { get; set; }

        /// <summary>
        /// Every attribute in this list and in ExternalUserAttributeList is written on every save,
        /// and a null list is skipped.
        /// </summary>
        public List<UserAttributeVM> InternalUserAttributeList { get; set; }

        public List<UserAttributeVM> ExternalUserAttributeList { get; set; }

        /// <summary>
        /// Unlike the other lists, this one starts as an empty collection instead of null.
        /// </summary>
        public ObservableCollection<VacationYearStatisticsVM> listUserVacationData { get; set; } = new ObservableCollection<VacationYearStatisticsVM>();
    }

    /// <summary>
    /// The employee editor: a new employee of a unit, or an existing one (also through an alias
    /// row). Its tabs (TabBenutzer*) read and change SpeichernMitarbeiter and the flags below;
    /// Speichern and Übernehmen write everything through the Facade.
    /// </summary>
    public partial class WndMitarbeiter : Window
    {
        /// <summary>
        /// Set only by the unit constructor, and used when Speichern places a newly created user
        /// into its unit.
        /// </summary>
        private readonly int unitId;
        /// <summary>
        /// Adds " (Alias)" to the window title.
        /// </summary>
        private readonly bool isAlias;

        public SpeichernMitarbeiter SpeichernMitarbeiter { get; private set; }

        /// <summary>The time-tracking view of the employee (null for a new one until saved).</summary>
        public Mitarbeiter mitarbeiter { get; set; }

        /// <summary>Loaded on demand by the information tab (deputy group, picture).</summary>
        public Mitarbeiter mitarbeiterOne { get; set; }

        /// <summary>
        /// ZuschlagAktivMA is copied from IstZuschlagAktiv just before these settings are saved.
        /// </summary>
        public MitarbeiterEinstellungen userEinstellungen { get; set; }

        /// <summary>
        /// Copied into the user record on every save.
        /// </summary>
        public bool IstUrlaubsTeilabzugAktiv { get; set; }
        /// <summary>
        /// Written as setting "1" or "0" on every save.
        /// </summary>
        public bool IstUserHistorisceArbeitZeitAktiv { get; set; }
        public bool IstMaxArbeitsZeitAktiv { get; set; }
        /// <summary>
        /// Saved only when DataChangedZE is set.
        /// </summary>
        public bool IstZuschlagAktiv { get; set; }

        /// <summary>
        /// After a successful save, asks whether entries should be recalculated.
        /// </summary>
        public bool NeedNewEntryCalculation { get; set; }
        /// <summary>
        /// Either this flag or schattentabellenPflegen triggers one shadow table update, which then
        /// clears both.
        /// </summary>
        public bool NeedUpdateShadowTable { get; set; }
        public bool schattentabellenPflegen { get; set; }
        public bool isAuthorisationsChanged { get; set; }
        /// <summary>
        /// Gates saving of userEinstellungen.
        /// </summary>
        public bool DataChangedZE { get; set; }
        /// <summary>
        /// Gates writing of the retirement date.
        /// </summary>
        public bool _expDateChanged { get; set; }
        public bool isLoadFromNTSID { get; set; }
        public bool IsLoggedPersonalAkteLoaded { get; set; }

        public DateTime? arbeitszeitPflegenStart { get; set; }
        public DateTime? rewriteEntriesStart { get; set; }

        /// <summary>
        /// A new employee for the unit.
        /// </summary>
        public WndMitarbeiter(int unitId)
        {
            // mitarbeiter stays null here and is loaded only after the first save.
            this.unitId = unitId;
            AbsenceUser user = new AbsenceUser();
            user.OrgUnit = Facade.Instance.GetAbteilung(unitId);
            user.EntryDate = DateTime.Today;
            user.Visible = true;
            user.AppVisible = true;
            SpeichernMitarbeiter = new SpeichernMitarbeiter { AbsUser = user };
            userEinstellungen = new MitarbeiterEinstellungen();

            // The tab controls exist only after InitializeComponent, so tab states can be set only
            // after this call.
            InitializeComponent();
            SetTabsForSavedUser(false);
        }

        /// <summary>
        /// An existing employee; isAlias when opened from the employee's alias row in another unit.
        /// </summary>
        public WndMitarbeiter(ulong userId, bool isAlias)
        {
            this.isAlias = isAlias;
            // SetTabsForSavedUser is not called for an existing employee, so the tabs keep their
            // initial state.
            LoadUser(userId);

            InitializeComponent();
        }

        private void LoadUser(ulong userId)
        {
            AbsenceUser user = Facade.Instance.GetUser(userId, true, true, true, true, true);
            SpeichernMitarbeiter = new SpeichernMitarbeiter { AbsUser = user };
            mitarbeiter = Facade.Instance.GetMitarbeiter(userId, true);
            // Cleared because Speichern saves the picture only when this is set, which keeps the
            // picture of an earlier employee from being saved for the new one.
            mitarbeiterOne = null;
            userEinstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungen(userId);

            IstUrlaubsTeilabzugAktiv = user.IstUrlaubsTeilAbzugAktiv;
            IstUserHistorisceArbeitZeitAktiv = Facade.Instance.IstHistorischeArbeitszeitAktiv(userId);
            IstMaxArbeitsZeitAktiv = Facade.Instance.IstMaxArbeitsZeitAktiv(userId);
            // Any value other than true, including null, counts as inactive.
            IstZuschlagAktiv = userEinstellungen.ZuschlagAktivMA == true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AbsenceUser user = SpeichernMitarbeiter.AbsUser;
            // A new employee (ID 0) keeps the title it was given at start.
            if (user.ID > 0)
                Title = user.UserFullName + (isAlias ? " (Alias)" : string.Empty);
        }

        /// <summary>
        /// Loads another employee into the window (the information tab found the imported
        /// directory user among the existing employees); the tabs then show its data again.
        /// </summary>
        public void RefreshMitNeueDaten(ulong userId)
        {
            // LoadUser replaces SpeichernMitarbeiter with a fresh object, so lists the tabs had
            // filled for the earlier employee are dropped.
            LoadUser(userId);
            SetTabsForSavedUser(true);
        }

        /// <summary>
        /// Saves the leave settings of the vacation tab; an employee not saved yet has none.
        /// </summary>
        public void SaveUrlaubsDaten(ulong userId)
        {
            // A new employee has an ID of 0 and its vacation tab is disabled, so there is nothing
            // to save yet.
            if (userId == 0)
                return;
            tabBenutzerUrlaubsdaten.SaveUrlaubsDaten();
        }

        /// <summary>
        /// Until a new employee is saved only the information tab can be used.
        /// </summary>
        private void SetTabsForSavedUser(bool saved)
        {
            tabUrlaubsdaten.IsEnabled = saved;
            tabZahlung.IsEnabled = saved;
            tabAbhangigkeiten.IsEnabled = saved;
            tabBerachtigungen.IsEnabled = saved;
            tabDatenfelder.IsEnabled = saved;
            tabMemo.IsEnabled = saved;
            tabPersonalAkte.IsEnabled = saved;
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and a failed save keeps
            // the window open.
            if (Speichern())
            {
                DialogResult = true;
            }
        }

        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            // Saves and keeps the window open, and a new employee's tabs become enabled after this
            // first save.
            Speichern();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving, so tab changes not yet saved are lost.
            Close();
        }

        /// <summary>
        /// Writes the employee: the fields of the information tab into the user and the user
        /// itself (a new one is created in its unit first), then what the tabs changed.
        /// </summary>
        private bool Speichern()
        {
            AbsenceUser user = SpeichernMitarbeiter.AbsUser;
            // The fields are copied before the surname check, so a failed check still leaves them
            // in the user.
            TabBenutzerInformationFelderUebernehmen(user);
            if (string.IsNullOrWhiteSpace(user.SurName))
            {
                MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterMsgNachnameFehlt"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            try
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    // Captured before the ID is assigned, because the work days, vacation and
                    // reload steps below still need to know that the user was new.
                    bool userIsNew = user.ID == 0;
                    if (userIsNew)
                    {
                        // A returned ID of 0 means creation failed and aborts the save. Otherwise
                        // the user is placed in unitId and reloaded to take over its ID and
                        // OrgUnit.
                        ulong newId = Facade.Instance.AddEmtyUser(user.SurName, user.FirstName);
                        if (newId == 0)
                            return Fehler();
                        Facade.Instance.SetUserOrganisationalUnit(newId, unitId, UnitUserType.User, 0, 0, false);
                        AbsenceUser created = Facade.Instance.GetUser(newId, false, false, false, false, true);
                        user.ID = created.ID;
                        user.OrgUnit = created.OrgUnit;
                    }

                    // The approval choices of the dependencies tab, once changed there.
                    MWTabs.TabBenutzerAbhaengigkeiten abhaengigkeiten = tabBenutzerAbhangigkeiten;
                    // The nullable numeric value is cast to int, so a fraction such as 2.7 becomes
                    // 2.
                    if (abhaengigkeiten.isChangeEntryApprovalCount && abhaengigkeiten.numEntryApprovalCount.Value.HasValue)
                        user.EntryApprovalCount = (int)abhaengigkeiten.numEntryApprovalCount.Value.Value;
                    if (abhaengigkeiten.isChangedUserDefinedApproval)
                        user.UserDefinedApproval = abhaengigkeiten.rbtnUserDefined.IsChecked == true;

                    string password = tabBenutzerInformation.pwdPassword.Password;
                    // The placeholder "***" means the password was not changed and is passed as
                    // null. A result of 0 counts as failure.
                    if (Facade.Instance.SetUser(user, password == "***" ? null : password) == 0)
                        return Fehler();

                    // userIsNew lets the tab treat the work days of a user just created
                    // differently.
                    tabBenutzerInformation.SetUserWorkDays(user, userIsNew);
                    tabBenutzerInformation.SaveMaxArbeitsZeit();
                    tabBenutzerInformation.SaveISOCardID();
                    if (tabBenutzerInformation.cboHolidayList.SelectedItem is Datelist holidayList)
                        Facade.Instance.SetUserHolidayList(user.ID, holidayList);
                    // mitarbeiterOne is set only after the information tab has loaded it, so
                    // otherwise there is no picture to save.
                    if (mitarbeiterOne != null)
                        tabBenutzerInformation.SaveUserBild();
                    Facade.Instance.SetUserSettings(user.ID, UserSettingsEnum.HISTORISCHE_ARBEITSZEITDEFINITIONEN.ToString(), IstUserHistorisceArbeitZeitAktiv ? "1" : "0");

                    if (_expDateChanged)
                        Facade.Instance.SetUserRetirementDate(user.ID, user.RetirementDate);

                    // Skipped for a new user because its vacation tab was still disabled.
                    if (!userIsNew)
                        SaveUrlaubsDaten(user.ID);

                    if (isAuthorisationsChanged && SpeichernMitarbeiter.ListAuthorisations != null)
                    {
                        foreach (AuthorisationVM auth in SpeichernMitarbeiter.ListAuthorisations.Where(a => a.IsChanged))
                        {
                            Facade.Instance.SetUserAuthorisation(user.ID, new Authorisation { ID = auth.ID, Description = auth.Description, Allowed = auth.Allowed }, auth.Allowed);
                            // The flag is reset so the next save does not write this authorisation
                            // again.
                            auth.IsChanged = false;
                        }
                    }

                    if (SpeichernMitarbeiter.ListExclusionUsers != null)
                        Facade.Instance.SetExclusionUsers(user.ID, SpeichernMitarbeiter.ListExclusionUsers.Select(u => u.ID).ToList());

                    foreach (List<UserAttributeVM> attributes in new[] { SpeichernMitarbeiter.InternalUserAttributeList, SpeichernMitarbeiter.ExternalUserAttributeList })
                    {
                        if (attributes == null)
                            continue;
                        foreach (UserAttributeVM attribute in attributes)
                            Facade.Instance.SetUserAttribute(user.ID, attribute);
                    }

                    // The custom field values, edited in the property objects of their tab.
                    if (tabBenutzerDatenfelder.propertyList != null)
                    {
                        // Values are saved under the current UI culture name, for example "de-DE".
                        foreach (EvroLor.Utils.Property.Property property in tabBenutzerDatenfelder.propertyList)
                            Facade.Instance.SavePropertyValue(user.ID, property, System.Globalization.CultureInfo.CurrentUICulture.Name);
                    }

                    if (DataChangedZE)
                    {
                        // A user created in this save has no time-tracking view yet, so it is
                        // loaded before its settings are saved.
                        if (mitarbeiter == null)
                            mitarbeiter = Facade.Instance.GetMitarbeiter(user.ID, true);
                        userEinstellungen.ZuschlagAktivMA = IstZuschlagAktiv;
                        Facade.Instance.MitarbeiterEinstellungenSpeichern(userEinstellungen, mitarbeiter);
                        DataChangedZE = false;
                    }

                    if (NeedUpdateShadowTable || schattentabellenPflegen)
                    {
                        Facade.Instance.UpdateWorkDaysShadowTable(user.ID);
                        NeedUpdateShadowTable = false;
                        schattentabellenPflegen = false;
                    }

                    if (userIsNew)
                    {
                        // Loads the view and settings of the user just created, then enables the
                        // tabs that need a saved user.
                        mitarbeiter = Facade.Instance.GetMitarbeiter(user.ID, true);
                        userEinstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungen(user.ID);
                        SetTabsForSavedUser(true);
                    }
                }

                // Runs outside the wait cursor because it shows a dialog, and the flag is cleared
                // first so that cancelling does not prompt again on the next save.
                if (NeedNewEntryCalculation)
                {
                    NeedNewEntryCalculation = false;
                    WndEintrageNeuberechnen wnd = new WndEintrageNeuberechnen();
                    wnd.Owner = this;
                    wnd.ShowDialog();
                    // Only RewriteAll starts the recalculation, and any other choice leaves the
                    // entries as they are.
                    if (wnd.Result == RewriteSelection.RewriteAll)
                    {
                        using (new Evrolor.Common.WPF.WaitCursor())
                            Facade.Instance.AlleEintraegeNeuberechnen();
                    }
                }

                // These flags are cleared only after a complete save, so after an exception they
                // keep their values and the next save writes those parts again.
                isAuthorisationsChanged = false;
                _expDateChanged = false;
                Title = user.UserFullName + (isAlias ? " (Alias)" : string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                // Writes made before the exception are not rolled back here.
                AppLogManager.Error(ex);
                return Fehler();
            }
        }

        /// <summary>
        /// Always returns false, so callers can end with "return Fehler();".
        /// </summary>
        private bool Fehler()
        {
            MessageBox.Show(SuiteI18N.Res("MsgFehler"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        /// <summary>
        /// The fields of the information tab that belong to the user record.
        /// </summary>
        private void TabBenutzerInformationFelderUebernehmen(AbsenceUser user)
        {
            MWTabs.TabBenutzerInformation info = tabBenutzerInformation;
            // Each text is trimmed, so whitespace alone leaves an empty value, and an empty
            // surname then fails the check in Speichern.
            user.FirstName = info.txtVorname.Text.Trim();
            user.SurName = info.txtNachname.Text.Trim();
            user.Position = info.txtPosition.Text.Trim();
            user.PersonalNumber = info.txtPersonalnummer.Text.Trim();
            user.LoginName = info.txtLoginname.Text.Trim();
            user.Email = info.txtEmail.Text.Trim();
            user.EmailIstLeer = info.chcIsLeerEmail.IsChecked == true;
            // With no date selected the stored birthday is kept.
            if (info.dateGeburtstag.SelectedDate.HasValue)
                user.Birthday = info.dateGeburtstag.SelectedDate.Value;
            // The item's Tag must hold a Gender value for this cast.
            if (info.cmbGeschlecht.SelectedItem is ComboBoxItem gender)
                user.Gender = (Gender)gender.Tag;
            // Checking "hidden" sets AppVisible to false, and both unchecked and indeterminate
            // make it true.
            user.AppVisible = info.chkHiddenUser.IsChecked != true;
            // The Windows account's SID is taken from the Tag, not from the displayed text, and a
            // missing Tag gives an empty string.
            user.NTSID = info.txtWindowsUser.Tag == null ? string.Empty : info.txtWindowsUser.Tag.ToString().Trim();
            user.IstUrlaubsTeilAbzugAktiv = IstUrlaubsTeilabzugAktiv;
        }
    }
}
