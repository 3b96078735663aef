/*
 * Shows a per-employee information list for the selected year: name, mail, org unit, holiday
 * region, vacation figures, overtime, a vacation note and, when time tracking is active, the
 * work-time account balance. The user is set through SelectedUserId, UserControl_Loaded or a
 * refresh call, and every path ends in workerMitarbeiterInfoPanel_Start. That method checks
 * rights, reloads the user and vacation statistics and builds the list at once on the UI thread.
 * The slower account balance is fetched on a BackgroundWorker and appended when it completes. If a
 * fetch is still running, a second worker polls until it finishes and then starts a fresh one, so
 * at most one fetch writes zeAccountData at a time.
 */
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using QuavaTor.Services;
using QuavaTor.Services.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;


namespace QuavaTor.DataFlexGrid
{
  public partial class MitarbeiterInformationenen : UserControl
  {
    /// <summary>
    /// Host window; supplies the entry date range, the logged-in user and the language-edit mode.
    /// </summary>
    private MainWindow mainWindow;
    /// <summary>
    /// Employee whose data is shown; reloaded with full detail in the start path before the list is
    /// built.
    /// </summary>
    private AbsenceUser currentUser;
    /// <summary>
    /// Vacation statistics for startDate's year; when null, the vacation, overtime and note rows
    /// are left out.
    /// </summary>
    private VacationYearStatistics userVacationStats;
    /// <summary>
    /// Result of the background account fetch, read by RefreshInformationNachWorker; an exception
    /// in the fetch leaves the previous value in place.
    /// </summary>
    private UserAccountStats zeAccountData;
    /// <summary>
    /// Passed by reference into the account-stats call, so the running fetch can see that a newer
    /// request was made.
    /// </summary>
    private bool isWorkerCancel;
    private DateTime startDate;
    private DateTime endDate;
    /// <summary>
    /// Year of the list last built; MitarbeiterInfoPanel_Refresh uses it to skip rebuilding when
    /// the year has not changed.
    /// </summary>
    private int currentYear;
    /// <summary>
    /// The four may* flags are set together by CheckAuthorisation and decide which rows become
    /// clickable and whether the panel loads at all.
    /// </summary>
    private bool mayEditYearDataValues;
    private bool maySeeInformation;
    private bool mayEditUser;
    public bool maySeePanel;

    public MitarbeiterInformationenen()
    {
      this.InitializeComponent();
      // Assumes the application's main window is a MainWindow; everything else here reads dates
      // and the logged user from it.
      this.mainWindow = Application.Current.MainWindow as MainWindow;
      // Runs the setter, which copies the main window's mode onto every language-edit button
      // inside this control.
      this.IsLanguageEditMode = this.mainWindow.IsLanguageEditMode;
    }

    /// <summary>
    /// Non-null exactly while an account fetch is in progress; cleared in its completion handler,
    /// which is what the wait loop polls for.
    /// </summary>
    private BackgroundWorker workerMitarbeiterInfoPanel { get; set; }

    /// <summary>
    /// Helper worker that only waits for the running fetch to end before a new one is started.
    /// </summary>
    private BackgroundWorker waitWorker { get; set; }

    public ulong? SelectedUserId
    {
      get
      {
        if (this.currentUser != null)
          return new ulong?(this.currentUser.ID);
        return new ulong?();
      }
      // A null value keeps the previous user but still takes the current date range and restarts
      // loading.
      set
      {
        this.startDate = this.mainWindow.EntryStartDate;
        this.endDate = this.mainWindow.EntryEndDate;
        if (value.HasValue)
        {
          // Looks up the employee record and uses its absence-management user; the start path
          // reloads it in full.
          Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(value.Value, false, false, false);
          this.currentUser = mitarbeiter.AbsUser;
        }
        this.workerMitarbeiterInfoPanel_Start();
      }
    }

    public Visibility IsLanguageEditMode
    {
      get
      {
        return this.mainWindow.IsLanguageEditMode;
      }
      set
      {
        // The getter reads the main window, while the setter only applies the value to the child
        // buttons and stores nothing.
        foreach (UIElement child in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
          child.Visibility = value;
      }
    }

    /// <summary>
    /// Skips work when the main window's start year equals the year already shown; pass true to
    /// force a rebuild, e.g. after data for the same year was changed.
    /// </summary>
    public void MitarbeiterInfoPanel_Refresh(bool isNecessarily = false)
    {
      if (this.currentYear == this.mainWindow.EntryStartDate.Year && !isNecessarily)
        return;
      this.startDate = this.mainWindow.EntryStartDate;
      this.endDate = this.mainWindow.EntryEndDate;
      this.workerMitarbeiterInfoPanel_Start();
    }

    /// <summary>
    /// Builds the list and, if allowed, starts the background account fetch; any exception is
    /// logged and the panel is left as it was.
    /// </summary>
    private void workerMitarbeiterInfoPanel_Start()
    {
      try
      {
        // Without a licence nothing is loaded.
        if (Facade.Instance.IsLicenceNull())
          return;
        // Synchronous part, done only when no fetch is running; otherwise
        // waitWorker_RunWorkerCompleted does the same steps later.
        if (this.workerMitarbeiterInfoPanel == null)
        {
          // User ID 0 means no real employee, so nothing is shown.
          if (this.currentUser == null || (long) this.currentUser.ID == 0L)
            return;
          if ((long) this.currentUser.ID > 0L)
          {
            // Must run before building rows: it sets the flags that decide panel access and which
            // rows become links.
            this.CheckAuthorisation();
            if (!this.maySeePanel)
              return;
            // Reload with full detail so the org unit, holiday list and memo used below are filled
            // in.
            this.currentUser = Facade.Instance.GetUser(this.currentUser.ID, true, true, true, false, false);
            // Statistics for startDate's year, evaluated as of today; missing year data is added
            // by the facade call.
            this.userVacationStats = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(this.currentUser.ID, this.startDate.Year, new DateTime?(DateTime.Today));
            this.RefreshInformationVorWorker();
            this.LoadMemo();
          }
        }
        // The account row is only fetched when the historical work-times module is active;
        // otherwise the list stays as built above.
        if ((long) this.currentUser.ID == 0L || !Facade.Instance.IsHistorischeArbeitszeitenModulAktiviert())
          return;
        if (this.workerMitarbeiterInfoPanel != null)
        {
          // Signal the running fetch, then wait for it in a background worker instead of blocking
          // the UI thread.
          this.isWorkerCancel = true;
          this.waitWorker = new BackgroundWorker();
          this.waitWorker.DoWork += new DoWorkEventHandler(this.waitWorker_DoWork);
          this.waitWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.waitWorker_RunWorkerCompleted);
          this.waitWorker.RunWorkerAsync();
        }
        else
        {
          this.isWorkerCancel = false;
          this.workerMitarbeiterInfoPanel = new BackgroundWorker();
          this.workerMitarbeiterInfoPanel.DoWork += new DoWorkEventHandler(this.workerMitarbeiterInfoPanel_DoWork);
          this.workerMitarbeiterInfoPanel.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.workerMitarbeiterInfoPanel_RunWorkerCompleted);
          this.workerMitarbeiterInfoPanel.RunWorkerAsync();
          // The spinner runs until workerMitarbeiterInfoPanel_RunWorkerCompleted stops it.
          this.spiningControl.StartSpinning(18);
        }
      }
      catch
      {
        AppLogManager.Important("'workerMitarbeiterInfoPanel_Start' Method ... !!!", LogAppModul.Undefined);
      }
    }

    /// <summary>
    /// Runs on the UI thread once the previous fetch has ended; repeats the synchronous build for
    /// the current user and then starts the new fetch.
    /// </summary>
    private void waitWorker_RunWorkerCompleted(
      object sender,
      RunWorkerCompletedEventArgs e)
    {
      if (this.currentUser == null)
        return;
      if (currentUser.ID > 0UL)
      {
        CheckAuthorisation();
        // Without panel rights it returns early, so waitWorker stays set and no new fetch is
        // started.
        if (!maySeePanel)
          return;
        currentUser = Facade.Instance.GetUser(currentUser.ID, true, true, true, false, false);
        userVacationStats = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(currentUser.ID, startDate.Year, DateTime.Today);
        RefreshInformationVorWorker();
        LoadMemo();
      }
      // Clear the cancel flag before the new fetch so it is not cancelled at once.
      waitWorker = null;
      isWorkerCancel = false;
      workerMitarbeiterInfoPanel = new BackgroundWorker();
      workerMitarbeiterInfoPanel.DoWork += new DoWorkEventHandler(workerMitarbeiterInfoPanel_DoWork);
      workerMitarbeiterInfoPanel.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerMitarbeiterInfoPanel_RunWorkerCompleted);
      workerMitarbeiterInfoPanel.RunWorkerAsync();
      spiningControl.StartSpinning(18);
    }

    /// <summary>
    /// Busy-waits on a pool thread in 50 ms steps; the loop ends only when the completion handler
    /// of the running fetch sets the field to null.
    /// </summary>
    private void waitWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      while (this.workerMitarbeiterInfoPanel != null)
        Thread.Sleep(50);
    }

    /// <summary>
    /// Rebuilds the list from the start and then appends the account row, so the row is never added
    /// twice when the list was already built before the fetch.
    /// </summary>
    private void workerMitarbeiterInfoPanel_RunWorkerCompleted(
      object sender,
      RunWorkerCompletedEventArgs e)
    {
      this.RefreshInformationVorWorker();
      this.RefreshInformationNachWorker();
      // Clearing the field lets a waiting waitWorker finish and marks that no fetch is running.
      this.workerMitarbeiterInfoPanel = null;
      this.spiningControl.StopSpinning();
    }

    /// <summary>
    /// Runs on a pool thread, so it only writes zeAccountData and touches no controls.
    /// </summary>
    private void workerMitarbeiterInfoPanel_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        // With time tracking off, no stats are fetched; RefreshInformationNachWorker also adds no
        // row in that case.
        if (!GlobalCache.Instance.zeAktiv)
          return;
        // Filled by the stats call through ref; the per-day values are not used here.
        Dictionary<DateTime, TimeSpan> arbeitszeitProTagDict = new Dictionary<DateTime, TimeSpan>();
        // Maps the absence user onto the time-tracking user type that the account-stats call
        // expects.
        Evrolor.Zeiterfassung.Data.User user = new Evrolor.Zeiterfassung.Data.User()
        {
          ID = this.currentUser.ID,
          FirstName = this.currentUser.FirstName,
          SurName = this.currentUser.SurName,
          PersonnelNumber = this.currentUser.PersonalNumber,
          EntryDate = new DateTime?(this.currentUser.EntryDate)
        };
        if (this.currentUser.OrgUnit != null)
        {
          user.OrgUnit = new Evrolor.Zeiterfassung.Data.OrganisationalUnit();
          user.OrgUnit.ID = this.currentUser.OrgUnit.ID;
          user.OrgUnit.Name = this.currentUser.OrgUnit.Name;
        }
        // isWorkerCancel is passed by ref, so a later change by workerMitarbeiterInfoPanel_Start
        // is visible to this running call.
        this.zeAccountData = SingletonBusinessFacade.Instance.GetCurrentUserAccountStats(user, ref arbeitszeitProTagDict, ref this.isWorkerCancel);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Opens the text editor for the label key stored in the clicked button's Tag, but only when
    /// UserSettings.onloneEditLanguagWnd is 0; any other value shows a message instead.
    /// </summary>
    private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
    {
      try
      {
        if (UserSettings.onloneEditLanguagWnd == 0)
        {
          new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag).ShowDialog();
        }
        else
        {
          MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex, LogAppModul.Undefined);
      }
    }

    /// <summary>
    /// Reloads for the main window's current range, only while the master tab marks this panel as
    /// visible.
    /// </summary>
    public void SetRangeForCalc()
    {
      if (!this.mainWindow.masterTabUM.ShowMitarbeiterInformationenenVisible)
        return;
      this.startDate = this.mainWindow.EntryStartDate;
      this.endDate = this.mainWindow.EntryEndDate;
      this.workerMitarbeiterInfoPanel_Start();
    }

    /// <summary>
    /// Rebuilds every row from currentUser and userVacationStats, so both must be loaded first; the
    /// account row is added separately by RefreshInformationNachWorker.
    /// </summary>
    private void RefreshInformationVorWorker()
    {
      this.ListMitarbeiterInformations.Items.Clear();
      // Converter inputs in this order: gender, active state and false; the resulting bitmap
      // becomes the header icon.
      object[] converterValues = new object[3]
      {
        this.currentUser.Gender,
        this.currentUser.IsActive,
        false
      };
      BitmapImage bitmapImage = (BitmapImage) new SexImageSelector().Convert(converterValues, null, null, null);
      string headerText = this.currentUser.UserFullName;
      // The year is only added to the name when statistics exist, e.g. a name followed by "
      // (2024)" for a start date in 2024.
      if (this.userVacationStats != null)
        headerText = headerText + " (" + this.startDate.ToString("yyyy") + ")";
      this.currentYear = this.startDate.Year;
      this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(headerText, "", MitarbeiterInformationenen.ListBoxRowTyp.HIGHLIT, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, bitmapImage, null));
      MitarbeiterInformationenen.VisibilityEnum editVisibility;
      // Editable figures are rendered as links only for users with edit rights; the rows are shown
      // either way.
      if (this.mayEditYearDataValues)
        editVisibility = MitarbeiterInformationenen.VisibilityEnum.Visible;
      else
        editVisibility = MitarbeiterInformationenen.VisibilityEnum.Hidden;
      MitarbeiterInformationenen.VisibilityEnum infoVisibility;
      if (this.maySeeInformation)
        infoVisibility = MitarbeiterInformationenen.VisibilityEnum.Visible;
      else
        infoVisibility = MitarbeiterInformationenen.VisibilityEnum.Hidden;
      if (!string.IsNullOrWhiteSpace(this.currentUser.Email))
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(this.currentUser.Email, "", MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.EmailStart, MitarbeiterInformationenen.VisibilityEnum.Visible, "eMailIcon", Brushes.Blue));
      // Reads OrgUnit.Name without a null check, so the reloaded user needs an org unit here.
      this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(this.currentUser.OrgUnit.Name, "", MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "FolderOpen", Brushes.Blue));
      string holidayListText;
      Datelist defaultHolidayDateList = this.currentUser.DefaultHolidayDateList;
      // With a parent list, the text is the parent name followed by the list name in brackets;
      // otherwise just the list name.
      if (!string.IsNullOrEmpty(defaultHolidayDateList.DateListName))
      {
        if (defaultHolidayDateList.Parent != null && !string.IsNullOrWhiteSpace(defaultHolidayDateList.Parent.DateListName))
          holidayListText = defaultHolidayDateList.Parent.DateListName + " (" + defaultHolidayDateList.DateListName + ")";
        else
          holidayListText = defaultHolidayDateList.DateListName;
      }
      else
        holidayListText = SuiteI18N.Res("DialogEntryPropertiesLabelNoRegionAssigned");
      if (!string.IsNullOrWhiteSpace(this.currentUser.DefaultHolidayDateList.DateListName))
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(holidayListText, "", MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "Earth", Brushes.Blue));
      // For ID 0 only the personal rows are shown.
      if ((long) this.currentUser.ID <= 0L)
        return;
      // Year 2200 serves as the "never expires" date throughout this method.
      DateTime? noExpiryDate = new DateTime?(new DateTime(2200, 1, 1));
      DateTime? expiryDate;
      if (this.userVacationStats == null)
      {
        expiryDate = noExpiryDate;
      }
      else
      {
        // The global setting is treated as on unless it is exactly "0"; it chooses the detailed
        // text for the approved and requested rows.
        bool showDetailedText = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UrlaubsInformationenDetailliertAnzeigen.Description(), true) != "0";
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenTitle"), "", MitarbeiterInformationenen.ListBoxRowTyp.HIGHLIT, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, null, null));
        // The rows below build the entitlement from carried, annual, special leave and modifiers,
        // then subtract approved, requested, expired and paid-out leave; green plus and red minus
        // icons mark the direction.
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblLeavePrevYear"), this.TestToNull(this.userVacationStats.CarriedLeave), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "IconPlus", Brushes.Green));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblPaidPrevYear"), this.TestToNull(this.userVacationStats.LeavePaidBeforeExpiry), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "IconMinus", Brushes.Red));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblAnnualLeave"), this.TestToNull(this.userVacationStats.AnnualLeave), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "IconPlus", Brushes.Green));
        // The only vacation figure with an action: with edit rights, double-clicking it opens the
        // special-leave dialog.
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblSpecialLeave"), this.TestToNull(this.userVacationStats.SpecialLeave), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Sonderurlaub, editVisibility, "IconPlus", Brushes.Green));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblModificationValue"), this.TestToNull(this.userVacationStats.LeaveModifiersTotal), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "IconPlus", Brushes.Green));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblEntitlement"), this.TestToNull(this.userVacationStats.LeaveEntitlement), MitarbeiterInformationenen.ListBoxRowTyp.HIGHLIT, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, null, null));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblApproved"), this.TestToNull(this.userVacationStats.GenemigtText(showDetailedText)), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "IconMinus", Brushes.Red));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblRequested"), this.TestToNull(this.userVacationStats.BeantragtText(showDetailedText)), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "IconMinus", Brushes.Red));
        expiryDate = this.userVacationStats.ExpiryDate;
        string expiryText = "--";
        // An expiry in year 2200 counts as none and keeps the "--" label; otherwise the statistics
        // build the label from three localized texts.
        if (this.userVacationStats.ExpiryDate.HasValue && this.userVacationStats.ExpiryDate.Value.Year != 2200)
          expiryText = this.userVacationStats.VerfaelltText(SuiteI18N.Res("DialogMitarbeiterInformationenLblExpiredAm"), SuiteI18N.Res("DialogMitarbeiterInformationenLblExpiredIst"), SuiteI18N.Res("DialogMitarbeiterInformationenLblExpired"), 0);
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(expiryText, this.TestToNull(this.userVacationStats.ExpiredLeave), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "IconMinus", Brushes.Red));
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblPaydLeave"), this.TestToNull(this.userVacationStats.LeavePaidAfterExpiry), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "IconMinus", Brushes.Red));
        // Turned on only while LeaveRemaining is read and reset right after, so other readers of
        // the same statistics object get the default calculation.
        this.userVacationStats.CalculateRequestedEx = true;
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblAvaliable"), this.TestToNull(this.userVacationStats.LeaveRemaining), MitarbeiterInformationenen.ListBoxRowTyp.HIGHLIT, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, null, null));
        this.userVacationStats.CalculateRequestedEx = false;
      }
      if (this.userVacationStats == null)
        return;
      // Shows the expiry date of the previous year's leave, or "-" when there is none or it is the
      // year-2200 date.
      if (expiryDate.HasValue && expiryDate.Value.Year != 2200)
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblResturlaubVJ"), expiryDate.Value.ToShortDateString(), MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "ClockStop", Brushes.Blue));
      else
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblResturlaubVJ"), "-", MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, editVisibility, "ClockStop", Brushes.Blue));
      if (Facade.Instance.IsOverTime(this.currentUser.ID))
      {
        // Employees without time bookings return here, which also leaves out the vacation-note row
        // below.
        if (Facade.Instance.ErmittleMitarbeiterEinstellungen(this.currentUser.ID).KeineZeitBuchungen)
          return;
        CalendarEntryList overtimeEntries = Facade.Instance.GetOvertimeEntriesOfUser(this.currentUser.ID, new DateTime(this.startDate.Year, 1, 1), new DateTime(this.startDate.Year, 12, 31), false, false, true);
        // Previous-year overtime plus this year's entries from 1 Jan to 31 Dec, rounded to two
        // places away from zero; e.g. 10.5 + 1.845 = 12.345 gives "12.35", and 8.0 gives "8".
        string overtimeText = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(this.currentUser.ID, this.startDate.Year) + overtimeEntries.TotalOvertimeInHours, 2, MidpointRounding.AwayFromZero).ToString("0.##") + " " + SuiteI18N.Res("DialogMitarbeiterInformationenLblHours");
        // The overtime row is a plain row and takes no action, so infoVisibility has no visible
        // effect here.
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("TxtOvertime"), overtimeText, MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, infoVisibility, "Clock", Brushes.Blue));
      }
      string vacationNote = this.userVacationStats.VacationNote;
      // Clickable for users with edit rights; opens the note dialog for this user and year.
      this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenLblUrlaubsnotizen"), vacationNote, MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Urlaubsnotizen, editVisibility, "StatusInfo", Brushes.Blue));
    }

    /// <summary>
    /// Appends the work-time account row after the background fetch; a null result shows "0:00".
    /// </summary>
    private void RefreshInformationNachWorker()
    {
      // Same exit conditions as the fetch: time tracking off or the employee has no time bookings.
      if (!GlobalCache.Instance.zeAktiv || Facade.Instance.ErmittleMitarbeiterEinstellungen(this.currentUser.ID).KeineZeitBuchungen)
        return;
      if (this.zeAccountData != null)
      {
        string balanceText = this.zeAccountData.AccumulatedWorkTimeBalance.ToSignedHourMinuteString() + " " + SuiteI18N.Res("DialogMitarbeiterInformationenLblHours");
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenZeiterfassungskonto"), balanceText, MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "Clock", Brushes.Blue));
      }
      else
      {
        string balanceText = "0:00 " + SuiteI18N.Res("DialogMitarbeiterInformationenLblHours");
        this.ListMitarbeiterInformations.Items.Add(this.GetPropertyRow(SuiteI18N.Res("DialogMitarbeiterInformationenZeiterfassungskonto"), balanceText, MitarbeiterInformationenen.ListBoxRowTyp.NORMAL, MitarbeiterInformationenen.ActionEnum.Null, MitarbeiterInformationenen.VisibilityEnum.Visible, "Clock", Brushes.Blue));
      }
    }

    /// <summary>
    /// Sets the four permission flags in three tiers: full, read-only or none.
    /// </summary>
    private void CheckAuthorisation()
    {
      // Null when the employee's org unit is not among the units the logged-in user is authorised
      // for.
      AbsenceOrganisationalUnit organisationalUnitByIdInTrees = (AbsenceOrganisationalUnit) Facade.Instance.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(this.currentUser.OrgUnit.ID);
      bool isInAuthorisedOrgUnit = organisationalUnitByIdInTrees != null;
      // Full rights when the logged user has ID 0 or the UserView right, when a level-2 user views
      // themself and the matching global setting is "1", or when the employee is in an authorised
      // unit, is not the logged user, and the logged user's level there is 2 or 1 with the
      // matching setting "1".
      if (this.mainWindow.loggedUser.ID == 0UL || this.mainWindow.loggedUser.HasAuthorisation(UM4Right.UserView.Description()) || (this.mainWindow.loggedUser.OrgUnitLevel == 2 && this.currentUser.ID == this.mainWindow.loggedUser.ID && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.VorgesetzterDarfUrlaubsInformationenAllgemeinBearbeiten.Description(), true) == "1") || isInAuthorisedOrgUnit && this.currentUser.ID != this.mainWindow.loggedUser.ID && (organisationalUnitByIdInTrees.OrgUnitLevelOfLoggedUser == 2 && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.VorgesetzterDarfUrlaubsInformationenBearbeiten.Description(), true) == "1" || organisationalUnitByIdInTrees.OrgUnitLevelOfLoggedUser == 1 && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbteilungsleiterDarfUrlaubsInformationenBearbeiten.Description(), true) == "1"))
      {
        this.mayEditYearDataValues = true;
        this.maySeeInformation = true;
        this.mayEditUser = true;
        this.maySeePanel = true;
      }
      else if (this.mainWindow.loggedUser.ID == this.currentUser.ID || isInAuthorisedOrgUnit && (organisationalUnitByIdInTrees.OrgUnitLevelOfLoggedUser == 1 || organisationalUnitByIdInTrees.OrgUnitLevelOfLoggedUser == 2))
      {
        this.mayEditYearDataValues = false;
        this.maySeeInformation = true;
        this.mayEditUser = false;
        this.maySeePanel = true;
      }
      else
      {
        this.mayEditYearDataValues = false;
        this.maySeeInformation = false;
        this.mayEditUser = false;
        this.maySeePanel = false;
      }
      // Copied onto the shared logged-user object, so code outside this control also sees the
      // special-leave edit right.
      this.mainWindow.loggedUser.HatRechteSonderUrlaub = this.mayEditYearDataValues;
    }

    private void LoadMemo()
    {
      if (this.currentUser == null)
        return;
      // Only the text between the first and second "<PUBLIC>" marker is shown, e.g. "a<PUBLIC>b"
      // gives "b" and "a<PUBLIC>b<PUBLIC>c" also gives "b"; without a marker the box stays empty.
      List<string> list = Regex.Split(this.currentUser.Memo, "<PUBLIC>").ToList<string>();
      this.txtMemo1.Text = list.Count >= 2 ? list[1] : "";
      // A blank memo collapses its row to height 0; otherwise the row is 80 units high.
      if (string.IsNullOrWhiteSpace(this.txtMemo1.Text))
        this.rowTextMemo.Height = new GridLength(0.0);
      else
        this.rowTextMemo.Height = new GridLength(80.0);
    }

    /// <summary>
    /// Formats a day count with up to two decimals and the localized day unit, e.g. 2.50 becomes
    /// "2.5"; without statistics it shows 0.
    /// </summary>
    private string TestToNull(decimal v)
    {
      decimal result = new Decimal();
      if (this.userVacationStats != null)
        result = v;
      return result.ToString("0.##") + " " + SuiteI18N.Res("DialogMitarbeiterInformationenTage");
    }

    /// <summary>
    /// For values the statistics already format as text; only the day unit is appended.
    /// </summary>
    private string TestToNull(string value)
    {
      return value + " " + SuiteI18N.Res("DialogMitarbeiterInformationenTage");
    }

    /// <summary>
    /// Builds one list row: a fixed-width icon slot, a name text and a value text, styled as a link
    /// and/or bold depending on the arguments.
    /// </summary>
    private ListBoxItem GetPropertyRow(
      string rowName,
      string value,
      MitarbeiterInformationenen.ListBoxRowTyp rowTyp,
      MitarbeiterInformationenen.ActionEnum action,
      MitarbeiterInformationenen.VisibilityEnum maySee,
      object img = null,
      Brush fillColor = null)
    {
      ListBoxItem listBoxItem = new ListBoxItem();
      StackPanel stackPanel = new StackPanel();
      stackPanel.Orientation = Orientation.Horizontal;
      if (img != null)
      {
        // A string is a resource key for a vector icon, looked up from this path; a missing key
        // throws from FindResource.
        if (img.GetType() == typeof (string))
        {
          string key = (string) img;
          Path path = new Path();
          path.Width = 14.0;
          path.Height = 14.0;
          path.HorizontalAlignment = HorizontalAlignment.Left;
          path.Margin = new Thickness(2.0, 0.0, 3.0, 0.0);
          path.Stretch = Stretch.Uniform;
          path.UseLayoutRounding = false;
          path.Data = (Geometry) path.FindResource(key);
          if (fillColor != null)
            path.Fill = fillColor;
          else
            path.Fill = Brushes.Blue;
          stackPanel.Children.Add(path);
        }
        else if (img.GetType() == typeof (BitmapImage))
        {
          BitmapImage bitmapImage = (BitmapImage) img;
          System.Windows.Controls.Image image = new System.Windows.Controls.Image();
          image.Width = 16.0;
          image.Height = 16.0;
          image.HorizontalAlignment = HorizontalAlignment.Left;
          image.Margin = new Thickness(1.0, 0.0, 2.0, 0.0);
          image.Source = bitmapImage;
          stackPanel.Children.Add(image);
        }
        else
        {
          Path path = new Path();
          path.Width = 19.0;
          stackPanel.Children.Add(path);
        }
      }
      else
      {
        Path emptyPath = new Path();
        emptyPath.Width = 19.0;
        stackPanel.Children.Add(emptyPath);
      }
      TextBlock nameTextBlock = new TextBlock();
      nameTextBlock.Text = rowName;
      TextBlock valueTextBlock = new TextBlock();
      valueTextBlock.Text = value;
      // An empty value gives the whole width to the name (235), e.g. for header lines; otherwise
      // the width is split 165/80.
      if (string.IsNullOrWhiteSpace(value))
      {
        nameTextBlock.Width = 235.0;
        valueTextBlock.Width = 0.0;
      }
      else
      {
        nameTextBlock.Width = 165.0;
        valueTextBlock.Width = 80.0;
      }
      // The Tag is set only for an action row the user may use; the double-click handler ignores
      // rows without a Tag, so maySee turns off the link but never hides the row.
      if (action != MitarbeiterInformationenen.ActionEnum.Null && maySee == MitarbeiterInformationenen.VisibilityEnum.Visible)
      {
        nameTextBlock.Foreground = Brushes.Blue;
        nameTextBlock.TextDecorations = TextDecorations.Underline;
        listBoxItem.Tag = action;
      }
      // Bold text with a small vertical margin marks headers and totals.
      if (rowTyp != MitarbeiterInformationenen.ListBoxRowTyp.NORMAL && rowTyp == MitarbeiterInformationenen.ListBoxRowTyp.HIGHLIT)
      {
        nameTextBlock.FontWeight = FontWeights.Bold;
        valueTextBlock.FontWeight = FontWeights.Bold;
        nameTextBlock.Margin = new Thickness(0.0, 2.0, 0.0, 2.0);
        valueTextBlock.Margin = new Thickness(0.0, 2.0, 0.0, 2.0);
      }
      stackPanel.Children.Add(nameTextBlock);
      stackPanel.Children.Add(valueTextBlock);
      listBoxItem.Content = stackPanel;
      return listBoxItem;
    }

    /// <summary>
    /// On first load the panel shows the logged-in user for the main window's range.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        this.currentUser = this.mainWindow.loggedUser;
        this.SetRangeForCalc();
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex, LogAppModul.Undefined);
      }
    }

    /// <summary>
    /// Runs the action stored in the row's Tag; rows without a Tag do nothing, and errors are
    /// logged.
    /// </summary>
    private void UserInformations_DoubleClick(
      object sender,
      MouseButtonEventArgs e)
    {
      try
      {
        ListBoxItem listBoxItem = (ListBoxItem) sender;
        if (listBoxItem.Tag == null)
          return;
        switch ((MitarbeiterInformationenen.ActionEnum) listBoxItem.Tag)
        {
          case MitarbeiterInformationenen.ActionEnum.UserEdit:
            // Needs edit rights; opens the employee editor modally over the main window.
            if (!this.mayEditUser || this.currentUser == null)
              break;
            Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(this.currentUser.ID, false, false, false);
            new WndMitarbeiter(mitarbeiter.ID, mitarbeiter.IsAlias)
            {
              Owner = this.mainWindow
            }.ShowDialog();
            break;
          case MitarbeiterInformationenen.ActionEnum.EmailStart:
            MailFunctions.OpenEmail(this.currentUser.Email, "Urlaubsmanager 4", "");
            break;
          case MitarbeiterInformationenen.ActionEnum.Sonderurlaub:
            // Rows for ID 0 never get this far because no vacation rows are built for them; the
            // check guards against a missing user all the same.
            if (this.currentUser == null || (long) this.currentUser.ID == 0L)
              return;
            WndSpecialVacation wndSpecialVacation = new WndSpecialVacation(MitarbeiterInformationenen.ActionEnum.Sonderurlaub, this.currentUser.ID, this.currentYear, this.userVacationStats){Owner = Window.GetWindow(this)};
            wndSpecialVacation.ShowDialog();
            if (!wndSpecialVacation.isSaved)
              break;
            // Forced refresh, because the year is unchanged and a normal refresh would be skipped.
            this.MitarbeiterInfoPanel_Refresh(true);
            break;
          case MitarbeiterInformationenen.ActionEnum.Urlaubsnotizen:
            // currentUser is set whenever this row exists, so SelectedUserId has a value here.
            new WndMitarbeiterInformationen(this.SelectedUserId.Value, this.currentYear){Owner = Window.GetWindow(this)}.ShowDialog();
            break;
        }
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex, LogAppModul.Undefined);
      }
    }

    /// <summary>
    /// Clears every selection right away, so the list works only as a display with double-click
    /// actions.
    /// </summary>
    private void ListMitarbeiterInformations_SelectionChanged(
      object sender,
      SelectionChangedEventArgs e)
    {
      this.ListMitarbeiterInformations.SelectedItem = null;
    }

    /// <summary>
    /// Public because it is passed to the special-leave dialog; Null marks a row with no action.
    /// </summary>
    public enum ActionEnum
    {
      Null,
      EmailStart,
      UserEdit,
      Sonderurlaub,
      Urlaubsnotizen,
    }

    private enum ListBoxRowTyp
    {
      NORMAL,
      HIGHLIT,
    }

    private enum VisibilityEnum
    {
      Visible,
      Hidden,
    }
  }
}
