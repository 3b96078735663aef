/*
 * Runs a WPF dialog that creates or edits calendar entries for one or more users: a single entry,
 * a group of entries that share a group ID, or a series of dated entries. The constructors load
 * the entry and its users. Window_Loaded then fills the type, time-of-day and status combo boxes
 * and applies the logged user's rights. The selection, date and button handlers rebuild those
 * lists whenever type, dates or users change. Fields such as Users, calEntry, serial and the
 * overTimeMode, istAuszahlung and isZeAbsenceDays flags carry the form's state between handlers.
 * On save, CalendarEntrySpeichern_Executed reads the form into calEntry, clones it for each user,
 * asks the local service how to store it and hands most cases to SaveCalendarEntry, which builds
 * and checks per-user creation requests and writes them through Facade.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Serie;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.BO;
using EvroLor.Utils.Data.Utils;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs;
using Tools = QuavaTor.MWTabs.Tools;
using QuavaTor.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndCalendarEntry.xaml
    /// </summary>
    public partial class WndCalendarEntry : Window
    {
        /// <summary>
        /// Main window of the running application. Window_Loaded reads its connection flag and
        /// login state, and SaveCalendarEntry uses its LCID to format month names.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// User returned by Facade when the window is built. Its rights, org unit and org-unit
        /// level decide which controls stay enabled and whose entries a new entry may be for.
        /// </summary>
        private EvroLor.Utils.AbsenceUser loggedUser;
        /// <summary>
        /// Single entry, group or series, as chosen by the editing constructor. The save handler
        /// switches Entry to Group when a single entry has more than one user, and
        /// SaveCalendarEntry switches to Serie after storing a series.
        /// </summary>
        private EdityTyp entryEditTyp;
        /// <summary>
        /// Series definition taken from WndSerialEntries. While it is non-null, saving creates one
        /// entry per series date, the title shows the date count, and the erase command sets it
        /// back to null.
        /// </summary>
        private CalendarEntrySeriaDefinition serial;
        /// <summary>
        /// Start of the overtime span. UpdateOverTime builds it from the hour and minute pickers on
        /// the entry's start day. In the other modes it holds the start date at midnight, which
        /// ReadFormulaDaten copies into a payout entry.
        /// </summary>
        private DateTime overTimeFrom;
        /// <summary>
        /// End of the overtime span. UpdateOverTime keeps it at or after overTimeFrom, so the span
        /// in minutes is never negative.
        /// </summary>
        private DateTime overTimeTo;
        /// <summary>
        /// Set by SetVisibleOverTimePanel. It is true for overtime types and for ZE absence-day
        /// types with the custom time of day, where the entry is a clock span on a single day.
        /// </summary>
        private bool overTimeMode;
        /// <summary>
        /// True when the chosen type is a payout. The entry then covers one day, and its minutes
        /// come from pickerAusZahlung.
        /// </summary>
        private bool istAuszahlung;
        /// <summary>
        /// True for ZE absence-day types with a normal time of day. The entry ends on its start
        /// day, and LoadSollarbeitsZeit prefills its hours from the user's target working time.
        /// </summary>
        private bool isZeAbsenceDays;
        /// <summary>
        /// Read by callers after the dialog closes. SaveCalendarEntry resets it to false on entry
        /// and sets it to true only when it reaches its end; the save handler also sets it before
        /// closing.
        /// </summary>
        public bool IsSavedSomething;
        /// <summary>
        /// Members of the first user's deputy group, loaded in Window_Loaded. UpdateDeputy uses it
        /// for a second lookup when the first lookup of a default deputy returns null.
        /// </summary>
        private ObservableCollection<GruppenMitarbeiter> stGruppeUserList;
        /// <summary>
        /// Set by the constructor for new entries when none of the given users is employed over the
        /// whole date range. Callers can read it before showing the dialog.
        /// </summary>
        public bool UsersIsEmpty;
        /// <summary>
        /// Created anew at the start of every save in CalendarEntrySpeichern_Executed.
        /// SaveCalendarEntry, createUsersCalendarEntryList and createSerialEntries all evaluate
        /// warning levels through it, so they may only run after that point.
        /// </summary>
        private CalendarEntryLocalService entryService;

        /// <summary>
        /// The entry the form edits and the template for every save: each target user gets a deep
        /// clone of it. In group and series mode it is the first entry that was loaded.
        /// </summary>
        private CalendarEntry calEntry { get; set; }
        /// <summary>
        /// When true, Window_Loaded disables the type combo box so the loaded type cannot be
        /// changed.
        /// </summary>
        private bool disableAbsenceSelection { get; set; }

        /// <summary>
        /// Users the entry is for, shown in txtWho. The save loop replaces its contents with the
        /// single user being saved, so after a save it holds only the last user processed.
        /// </summary>
        private List<AbsenceUser> Users { get; set; } = new List<AbsenceUser>();
        /// <summary>
        /// Types the user may pick, rebuilt by LoadAbsences and used as the ItemsSource of
        /// cboAbsences.
        /// </summary>
        private List<CalendarEntryType> listAbsences = new List<CalendarEntryType>();
        /// <summary>
        /// Base window height in pixels. SetDialogHeight adds the heights of the overtime label,
        /// the info label and the custom-field panel to it.
        /// </summary>
        private double dialogHeight = 455d;

        /// <summary>
        /// Users as loaded when editing; it stays empty for a new entry. UpdateActionLists compares
        /// Users against it by ID.
        /// </summary>
        private List<AbsenceUser> startUserList = new List<AbsenceUser>();
        /// <summary>
        /// Users that were loaded and are still selected. A group save writes these against their
        /// existing entry IDs.
        /// </summary>
        private List<AbsenceUser> changeUserList = new List<AbsenceUser>();
        /// <summary>
        /// Users added since loading. The save handler gives their clones ID 0, so they are created
        /// as new entries.
        /// </summary>
        private List<AbsenceUser> addUserList = new List<AbsenceUser>();
        /// <summary>
        /// Users that were loaded but are no longer selected. A group save still passes them
        /// through the save path, using their existing entry IDs.
        /// </summary>
        private List<AbsenceUser> deleteUserList = new List<AbsenceUser>();
        /// <summary>
        /// Selection mode passed to WndSelectUnitUsers. Series and ZE absence-day types switch it
        /// to ONE_USER_SELECT; erasing the series, or choosing another type without a series,
        /// switches it back to USERS_SELECT.
        /// </summary>
        private Tools.EnumSelectUnitUserTyp userCountCelection = Tools.EnumSelectUnitUserTyp.USERS_SELECT;
        /// <summary>
        /// Last answer to the past-date question during a group save. Once it is AllOK or Cancel,
        /// CheckCalendarEntry stops asking for the remaining users and reuses that answer.
        /// </summary>
        private AnswerQuestions previousAnswer = AnswerQuestions.NO;

        /// <summary>
        /// Base constructor chained by both public constructors. It must run first, because they
        /// set controls that only exist after InitializeComponent.
        /// </summary>
        public WndCalendarEntry()
        {
            InitializeComponent();
            // The cast yields the application's MainWindow typed as MainWindow. Window_Loaded
            // checks its connected flag and IsLoggedIn before doing any work.
            this.mainWindow = (Application.Current.MainWindow as MainWindow);
            this.loggedUser = Facade.Instance.GetLoggedUser();
        }

        /// <summary>
        /// Opens saved entries for editing. contextId is an entry ID, a group ID or a series ID
        /// depending on editTyp. In each case calEntry becomes the single or first loaded entry,
        /// and the users found fill both Users and startUserList.
        /// </summary>
        public WndCalendarEntry(ulong contextId, EdityTyp editTyp = EdityTyp.Entry)
            : this()
        {
            string depIDs = string.Empty;
            using (var w = new WaitCursor())
            {
                // Empties Facade's queued action messages. The save handler later shows whatever
                // GetLastActionInfo returns.
                Facade.Instance.ClearActionMessageList();

                this.entryEditTyp = editTyp;
                switch (editTyp)
                {
                    case EdityTyp.Entry:
                        {
                            ulong entryID = contextId;
                            this.calEntry = Facade.Instance.GetCalendarEntryByID(entryID);
                            // Keeps the start date as loaded. ReadFormulaDaten later overwrites
                            // EntryStart from the date pickers but never touches
                            // DateForReCalculation.
                            this.calEntry.DateForReCalculation = this.calEntry.EntryStart;
                            this.Users.Add(this.calEntry.User);
                            // Deputies are read in slot order, and a later slot is only read when
                            // every earlier slot is set. With Deputy and Deputy2 set, DeputyUsers
                            // becomes [id1, id2] and depIDs "id1;id2;" before the trailing
                            // separator is cut.
                            if (this.calEntry.Deputy != null && this.calEntry.Deputy.ID > 0)
                            {
                                this.DeputyUsers.Add(this.calEntry.Deputy.ID);
                                depIDs += this.calEntry.Deputy.ID.ToString() + ";";
                                if (this.calEntry.Deputy2 != null)
                                {
                                    this.DeputyUsers.Add(this.calEntry.Deputy2.ID);
                                    depIDs += this.calEntry.Deputy2.ID.ToString() + ";";
                                    if (this.calEntry.Deputy3 != null)
                                    {
                                        this.DeputyUsers.Add(this.calEntry.Deputy3.ID);
                                        depIDs += this.calEntry.Deputy3.ID.ToString() + ";";
                                        if (this.calEntry.Deputy4 != null)
                                        {
                                            this.DeputyUsers.Add(this.calEntry.Deputy4.ID);
                                            depIDs += this.calEntry.Deputy4.ID.ToString() + ";";
                                            if (this.calEntry.Deputy5 != null)
                                            {
                                                this.DeputyUsers.Add(this.calEntry.Deputy5.ID);
                                                depIDs += this.calEntry.Deputy5.ID.ToString() + ";";
                                            }
                                        }
                                    }
                                }
                            }
                            // A single entry may change its deputies. UpdateDeputy later narrows
                            // this to the type's deputy rule.
                            this.btnRepresentative.IsEnabled = true;
                            this.btnDelDeputy.IsEnabled = true;
                            break;
                        }
                    case EdityTyp.Group:
                        {
                            // The group ID arrives as ulong and is narrowed to int for the group
                            // lookup.
                            int groupId = (int)contextId;
                            this.calendarEntryGropuList = Facade.Instance.GetCalendarEntrysInyGroup(groupId);
                            if (this.calendarEntryGropuList.Count != 0)
                            {
                                // The first group entry becomes the form's template, and every
                                // group entry contributes its user to Users.
                                this.calEntry = calendarEntryGropuList[0];
                                foreach (CalendarEntry calEntry1 in this.calendarEntryGropuList)
                                {
                                    this.Users.Add(calEntry1.User);
                                }
                                // Deputy editing is switched off while a whole group is edited.
                                this.btnRepresentative.IsEnabled = false;
                                this.btnDelDeputy.IsEnabled = false;
                            }
                            break;
                        }
                    case EdityTyp.Serie:
                        {
                            var serieId = contextId;
                            this.calendarEntrySerialList = Facade.Instance.GetCalendarEntrysInySerial(serieId);
                            if (this.calendarEntrySerialList.Count != 0)
                            {
                                this.calEntry = calendarEntrySerialList[0];
                                // A series keeps its stored dates. Both date pickers are locked,
                                // only the first entry's user is shown, and later user selection
                                // is limited to one user.
                                this.dtiFrom.IsEnabled = false;
                                this.dtiTo.IsEnabled = false;
                                this.Users.Add(this.calEntry.User);
                                this.userCountCelection = Tools.EnumSelectUnitUserTyp.ONE_USER_SELECT;
                            }
                            break;
                        }
                }
                // Marks the loaded entry as being changed. ReadFormulaDaten replaces this with the
                // selected status when it differs from ActualStatus.
                calEntry.BeatragtStatus = "CHANGE";
                // The users of saved entries cannot be changed from this dialog, so the user
                // picker is disabled for every edit mode.
                this.btnUser.IsEnabled = false;
                // Snapshot of the loaded users. UpdateActionLists then puts all of them into
                // changeUserList, and add and delete start out empty.
                this.startUserList = new List<AbsenceUser>(Users);
                UpdateActionLists();
            }

            // Drops the trailing separator, so "12;34;" becomes "12;34" for the log line.
            if (depIDs.Length > 0)
            {
                depIDs = depIDs.Substring(0, depIDs.Length - 1);
            }

            AppLogManager.Info(string.Format("CalendarEntry, StartEdit, ID({0}), UserId({1}), startDate({2}), endDate({3}), Typ({4}), Status({5}, DeputyIds({6}))", this.calEntry.ID, this.calEntry.User.ID,
                this.calEntry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString(), this.calEntry.Type.AbsName,
                this.calEntry.ActualStatus, depIDs), LogAppModul.GUI);
        }

        /// <summary>
        /// Prepares a new entry from startDate to endDate for the given user IDs. A user is kept
        /// only if the whole range lies between their entry date and retirement date. For example,
        /// a user whose retirement date falls before endDate is dropped and never appears in Users.
        /// </summary>
        public WndCalendarEntry(List<ulong> listUserid, DateTime startDate, DateTime endDate) : this()
        {
            string userIDs = string.Empty;
            using (var w = new WaitCursor())
            {
                this.calEntry = new CalendarEntry(startDate, endDate);
                foreach (ulong num in listUserid)
                {
                    // Loads the user with every optional flag set to false. The dates checked
                    // below come from this object.
                    EvroLor.Utils.AbsenceUser user = Facade.Instance.GetUser(num, false, false, false, false, false);
                    // Cleared inside the loop, after every user load.
                    Facade.Instance.ClearActionMessageList();
                    // Both bounds are inclusive and compared on whole days, so a range that ends
                    // exactly on the retirement date is still accepted.
                    if (startDate >= user.EntryDate.Date && endDate <= user.RetirementDate.Date)
                    {
                        this.Users.Add(user);
                        userIDs += num.ToString() + ";";
                        // DeputyUsers is cleared for each accepted user, so a new entry starts
                        // with no chosen deputies.
                        this.DeputyUsers.Clear();
                    }
                }
                // startUserList is empty here, so every accepted user lands in addUserList and
                // will be created as a new entry.
                UpdateActionLists();

                if (this.Users.Count == 0)
                {
                    // With no valid user, calEntry gets no user. Callers can test UsersIsEmpty
                    // before showing the dialog.
                    this.UsersIsEmpty = true;
                }
                else
                {
                    // The entry is the first shown user's, as LoadStatuses makes it; Window_Loaded
                    // reads it before that.
                    this.calEntry.User = this.Users[0];
                    this.calEntry.UserID = this.Users[0].ID;
                }
            }

            if (userIDs.Length > 0)
            {
                userIDs = userIDs.Substring(0, userIDs.Length - 1);
            }

            AppLogManager.Info(string.Format("CalendarEntry, StartCreate, UserIds({0}), startDate({1}), endDate({2})", userIDs,
                startDate.ToShortDateString(), endDate.ToShortDateString()), LogAppModul.GUI);
        }

        /// <summary>
        /// Splits Users into change, add and delete lists by ID against startUserList. Example:
        /// start {A, B}, now {B, C} gives change {B}, add {C}, delete {A}. It must be called after
        /// every change to Users, because the group save loops over exactly these three lists.
        /// </summary>
        private void UpdateActionLists()
        {
            this.changeUserList.Clear();
            this.addUserList.Clear();
            this.deleteUserList.Clear();

            foreach (var user in Users)
            {
                if (this.startUserList.Any(s => s.ID == user.ID))
                {
                    this.changeUserList.Add(user);
                }
                else
                {
                    this.addUserList.Add(user);
                }
            }

            // FindAll returns a new list, so deleteUserList is replaced here rather than refilled
            // like the other two lists.
            this.deleteUserList = this.startUserList.FindAll(s => !this.Users.Any(e => e.ID == s.ID));
        }

        /// <summary>
        /// Fills the form once the window is shown. The order matters: LoadAbsences selects a type
        /// before SetVisibleOverTimePanel, LoadStatuses and LoadTimesOfDay read it, and the date
        /// pickers are bound to calEntry before LoadTimesOfDay reads their dates. Any exception is
        /// logged and the form stays partly filled.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                {
                    // In the designer, and when the main window is offline or nobody is logged in,
                    // the form is left unfilled.
                    if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    {
                        return;
                    }
                    if (!this.mainWindow.connected)
                    {
                        return;
                    }
                    if (!this.mainWindow.IsLoggedIn())
                    {
                        return;
                    }
                    // Department of the entry's user. Its OrgUnitLevelOfLoggedUser feeds the
                    // rights checks below.
                    AbsenceOrganisationalUnit abteilung = Facade.Instance.GetAbteilung(this.calEntry.User.OrgUnit.ID);
                    this.LoadAbsences();
                    // Shows or hides the half-day check boxes for the current date range before
                    // the mode panels are set.
                    this.StartNachmittagEndeVormittagSichtbarSteuern();
                    this.SetVisibleOverTimePanel();
                    if (!this.IsNewEntry)
                    {
                        this.btnSerials.Visibility = Visibility.Collapsed;
                        this.btnSerialsEntrysErase.Visibility = Visibility.Collapsed;
                    }
                    if (this.IsNewEntry && this.loggedUser.OrgUnitLevel == 0 && this.calEntry.User.OrgUnit.ID == (long)this.loggedUser.ID && !this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description()))
                    {
                        this.btnUser.IsEnabled = false;
                    }
                    // The user picker is also locked when the entry's user is in another org unit
                    // within the logged user's authorised trees, the logged user's level there is
                    // 0, and they hold the colleague right.
                    if (this.calEntry.User.OrgUnit.ID != this.loggedUser.OrgUnit.ID && Facade.Instance.GetAuthOrgUnits(true).IDExistsInTrees(this.calEntry.User.OrgUnit.ID) && abteilung.OrgUnitLevelOfLoggedUser == 0 && this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description()))
                    {
                        this.btnUser.IsEnabled = false;
                    }
                    // For a new entry, a logged user without
                    // CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES is limited to their own entry: Users
                    // is reset to that user and the picker is locked. The three tests cover
                    // another authorised org unit at department level 0, the same org unit at the
                    // logged user's level 0, and the logged user already being the entry's user at
                    // level 0.
                    if (this.IsNewEntry && this.loggedUser.ID > 0)
                    {
                        if (this.calEntry.User.ID != this.loggedUser.ID)
                        {
                            if (this.calEntry.User.OrgUnit.ID != this.loggedUser.OrgUnit.ID && Facade.Instance.GetAuthOrgUnits(true).IDExistsInTrees(this.calEntry.User.OrgUnit.ID) && abteilung.OrgUnitLevelOfLoggedUser == 0 && !this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description()))
                            {
                                this.Users.Clear();
                                this.Users.Add(this.loggedUser);
                                this.calEntry.User = this.loggedUser;
                                this.calEntry.UserID = this.loggedUser.ID;
                                this.btnUser.IsEnabled = false;
                            }
                            if (this.calEntry.User.OrgUnit.ID == this.loggedUser.OrgUnit.ID && this.loggedUser.OrgUnitLevel == 0 && !this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description()))
                            {
                                this.Users.Clear();
                                this.Users.Add(this.loggedUser);
                                this.calEntry.User = this.loggedUser;
                                this.calEntry.UserID = this.loggedUser.ID;
                                this.btnUser.IsEnabled = false;
                            }
                        }
                        // Here calEntry.User is already the logged user, so only Users is reset
                        // and calEntry keeps its user.
                        if (this.calEntry.User.ID == this.loggedUser.ID && this.loggedUser.OrgUnitLevel == 0 && !this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES.Description()))
                        {
                            this.Users.Clear();
                            this.Users.Add(this.loggedUser);
                            this.btnUser.IsEnabled = false;
                        }
                    }
                    // Redraws the names after the rights checks may have replaced Users.
                    this.UpdateUserList();
                    // The date handlers are detached while the pickers are bound to calEntry and
                    // then attached again. This keeps the binding's date changes from running the
                    // reload logic before the time-of-day list exists.
                    this.dtiTo.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(this.dtiTo_SelectedDateChanged);
                    this.dtiFrom.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(this.dtiFrom_SelectedDateChanged);
                    this.dtiFrom.DataContext = this.calEntry;
                    this.dtiTo.DataContext = this.calEntry;
                    this.dtiTo.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(this.dtiTo_SelectedDateChanged);
                    this.dtiFrom.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(this.dtiFrom_SelectedDateChanged);
                    // Runs after the pickers are bound, because it reads
                    // dtiFrom.SelectedDate.Value for the holiday check.
                    this.LoadTimesOfDay();
                    this.chkStartNachmittag.IsChecked = new bool?(this.calEntry.StartNachmittag);
                    this.chkEndeVormittag.IsChecked = new bool?(this.calEntry.EndVormittag);
                    this.txtSubject.Text = this.calEntry.Caption;
                    this.txtComment.Text = this.calEntry.Comment;
                    // Sets the span fields by entry kind. New entries start at 08:00–08:00 on the
                    // start date. Saved overtime entries take their clock times. Payout and ZE
                    // absence-day entries show OverTimeMinutes as hours, so 90 minutes shows 1.5.
                    if (this.IsNewEntry)
                    {
                        this.overTimeFrom = this.calEntry.EntryStart.Date;
                        this.overTimeTo = this.calEntry.EntryStart.Date;
                        this.numFromHour.Value = 8.0;
                        this.numFromMinute.Value = 0.0;
                        this.numToHour.Value = 8.0;
                        this.numToMinute.Value = 0.0;
                        // For a new entry the hours picker is prefilled from the user's target
                        // working time when the type is a ZE absence day.
                        LoadSollarbeitsZeit();
                    }
                    else if (this.calEntry.Type.CalClass.Contains("OVERTIME"))
                    {
                        // A saved overtime entry keeps its real clock times. UpdateOverTime then
                        // rebuilds the span on the start date and shows the hour total.
                        this.overTimeFrom = this.calEntry.EntryStart;
                        this.overTimeTo = this.calEntry.EntryEnd;
                        this.numFromHour.Value = this.calEntry.EntryStart.Hour;
                        this.numFromMinute.Value = this.calEntry.EntryStart.Minute;
                        this.numToHour.Value = this.calEntry.EntryEnd.Hour;
                        this.numToMinute.Value = this.calEntry.EntryEnd.Minute;
                        this.UpdateOverTime();
                    }
                    else if (this.calEntry.Type.IstAusZahlung)
                    {
                        this.overTimeFrom = this.calEntry.EntryStart.Date;
                        this.overTimeTo = this.calEntry.EntryStart.Date;
                        if (this.calEntry.OverTimeMinutes != 0)
                        {
                            this.pickerAusZahlung.Value = this.calEntry.OverTimeMinutes / 60.0;
                        }
                        else
                        {
                            this.pickerAusZahlung.Value = 0.0;
                        }
                    }
                    else if (this.calEntry.Type.IsZeAbsenceDays && cboTimeOfDay != null && ((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).IstOverTimeCustom)
                    {
                        this.overTimeFrom = this.calEntry.EntryStart.Date;
                        this.overTimeTo = this.calEntry.EntryStart.Date;
                        if (this.calEntry.OverTimeMinutes != 0)
                        {
                            this.pickerAusZahlung.Value = this.calEntry.OverTimeMinutes / 60.0;
                        }
                        else
                        {
                            this.pickerAusZahlung.Value = 0.0;
                        }
                    }
                    else if (this.calEntry.Type.IsZeAbsenceDays)
                    {
                        this.overTimeFrom = this.calEntry.EntryStart.Date;
                        this.overTimeTo = this.calEntry.EntryStart.Date;
                        if (this.calEntry.OverTimeMinutes != 0)
                        {
                            this.pickerAusZahlung.Value = this.calEntry.OverTimeMinutes / 60.0;
                        }
                        else
                        {
                            this.pickerAusZahlung.Value = 0.0;
                        }
                    }
                    else
                    {
                        // Every other type gets the same 08:00 defaults as a new entry, so the
                        // pickers hold valid values if the user later switches to an overtime
                        // type.
                        this.overTimeFrom = this.calEntry.EntryStart.Date;
                        this.overTimeTo = this.calEntry.EntryStart.Date;
                        this.numFromHour.Value = 8.0;
                        this.numFromMinute.Value = 0.0;
                        this.numToHour.Value = 8.0;
                        this.numToMinute.Value = 0.0;
                    }
                    // The deputy group is looked up for the first user only. With several users,
                    // UpdateDeputy returns before it uses the list.
                    StellvertreterGruppe stellvertreterGruppe = Facade.Instance.GetStellvertreterGruppe(this.Users[0].ID);
                    if (stellvertreterGruppe != null)
                    {
                        // Holds the IDs of the group's members, which UpdateDeputy searches when a
                        // default deputy cannot be found directly.
                        this.stGruppeUserList = Facade.Instance.ErmittleZugeordneteMitarbeiter(stellvertreterGruppe.KtxId);
                    }
                    else
                    {
                        this.stGruppeUserList = new ObservableCollection<GruppenMitarbeiter>();
                    }
                    // Deputies are filled after stGruppeUserList is set, because UpdateDeputy's
                    // fallback lookup reads that list.
                    this.UpdateDeputy();
                    this.UpdateLeaveInfo();
                    if (this.disableAbsenceSelection)
                    {
                        this.cboAbsences.IsEnabled = false;
                    }
                    // Runs here, after layout, because the generated label column takes its width
                    // from labelColumnWidth.ActualWidth.
                    this.CreateUserDefinedFieldControls();
                    // Sets the locked-year flag and loads the tooltip texts that
                    // IsVisibleButtonsForSave shows on the save button.
                    this.EntryIsInLockedYear();
                    WpfScreen.SettingToSmallScreen(this);

                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Builds the list of types the user may choose and selects one. A type passes when it is
        /// visible in the app (or the INTERN_ADMIN_CAN_WRITE78 parameter is "1"), its Visible flag
        /// is set and true (or the logged user may see invisible statuses), it suits the entry's
        /// length, and it is not a payout, credit, reduction or surcharge type. A single user's
        /// overtime mode further filters overtime types.
        /// </summary>
        private void LoadAbsences()
        {
            CalendarEntryTypeList calendarEntryTypes = Facade.Instance.GetCalendarEntryTypes();

            this.listAbsences.Clear();

            foreach (var calType in calendarEntryTypes)
            {
                //Nur einen Benutzer angeben.
                if (this.Users.Count == 1)
                {
                    //Erlaube GLEITZEIT-EINTRAG nur dann, wenn der ausgewählte User im Modus Überstunden ist    
                    if (calType.IsOvertime && !Facade.Instance.IsOverTime(this.Users[0].ID))
                    {
                        continue;
                    }
                }

                if (calType.VisibleInApp || Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.INTERN_ADMIN_CAN_WRITE78.Description(), true) == "1")
                {
                    if (calType.Visible.HasValue && (calType.Visible.Value || this.loggedUser.HasAuthorisation(UM4Right.CAN_SEE_AND_WRITE_INVISIBLE_COLLEAGUE_STATUS.Description())))
                    {
                        // Entries longer than one day may not use ZE absence-day or payout types.
                        // For example, TotalLengthInDays 3 with IsZeAbsenceDays skips the type,
                        // while a one-day entry keeps it.
                        if (!(calEntry.TotalLengthInDays > 1) || (!calType.IsZeAbsenceDays && !calType.IstAusZahlung))
                        {
                            if (!calType.IstAusZahlung && !calType.IstGutSchrift && !calType.IstReduzierung && !calType.IstZuschlageEntry)
                            {
                                if (this.Users.Count == 1)
                                {
                                    // For a single user, overtime mode excludes
                                    // ZE_MOD_ABSENCE_DAYS and any other mode excludes
                                    // OVERTIME_TAKEN, so a user is never offered both classes.
                                    if (Facade.Instance.IsOverTime(this.Users[0].ID))
                                    {
                                        if (calType.CalClass == "ZE_MOD_ABSENCE_DAYS")
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (calType.CalClass == "OVERTIME_TAKEN")
                                        {
                                            continue;
                                        }
                                    }
                                }

                                this.listAbsences.Add(calType);
                            }
                        }
                    }
                }
            }
            this.cboAbsences.ItemsSource = this.listAbsences;
            // Defaults to the first type. The code below may replace this with the stored type or
            // the remembered type.
            if (this.listAbsences.Count > 0)
            {
                this.cboAbsences.SelectedIndex = 0;
            }

            // A saved entry reselects its own type by ID. If that type was filtered out above, the
            // first type stays selected.
            if (!this.IsNewEntry)
            {
                foreach (var calType in this.listAbsences)
                {
                    if (calType.ID == calEntry.Type.ID)
                    {
                        this.cboAbsences.SelectedItem = calType;
                        break;
                    }
                }
            }
            else
            {
                // New entries preselect a type. The global LEAVETYPE_FROM_PREVIOUS parameter wins
                // when it parses to a positive ID; otherwise the logged user's own setting is
                // tried, which SaveCalendarEntry writes after each save. An ID that is not in the
                // list leaves the first type selected.
                int absenceID;
                if (!int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LEAVETYPE_FROM_PREVIOUS.Description(), true), out absenceID))
                {
                    absenceID = 0;
                }

                if (absenceID > 0 || int.TryParse(Facade.Instance.GetUserSettings(this.loggedUser.ID, Evrolor.Common.UserSettingsEnum.LEAVETYPE_FROM_PREVIOUS), out absenceID))
                {
                    foreach (var calType in this.listAbsences)
                    {
                        if (calType.ID == absenceID)
                        {
                            this.cboAbsences.SelectedItem = calType;
                            break;
                        }
                    }
                }
            }

            // Builds the status list for the chosen type before the type handler is attached.
            LoadStatuses();

            // Attached only after the initial selection, so setting SelectedItem above does not
            // run the type-change handler.
            this.cboAbsences.SelectionChanged += new SelectionChangedEventHandler(this.cboAbsences_SelectionChanged);
        }

        /// <summary>
        /// Rebuilds TimesOfDay for the chosen type and dates and keeps the previous selection by ID
        /// where it can. ALL_DAY is always offered. MORNING and AFTERNOON are added for ZE
        /// absence-day types, or for other non-overtime, non-payout types on a single day. ZE
        /// absence-day types also get a custom item flagged IstOverTimeCustom.
        /// </summary>
        private void LoadTimesOfDay()
        {
            // The handler is detached during the rebuild, so clearing and refilling the list does
            // not run cboTimeOfDay_SelectionChanged.
            this.cboTimeOfDay.SelectionChanged -= new SelectionChangedEventHandler(this.cboTimeOfDay_SelectionChanged);

            // The current selection is saved before Clear, because the items are replaced with new
            // objects and are later matched by ID.
            CalendarEntryDayTime selectedDayTime = null;
            if (this.cboTimeOfDay.SelectedItem != null)
            {
                selectedDayTime = (CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem;
            }

            this.TimesOfDay.Clear();

            string txtGanzerTag = SuiteI18N.Res("CalendarEntryDayTimeALL_DAY");
            var allDayItem = new CalendarEntryDayTime("ALL_DAY", txtGanzerTag);
            this.TimesOfDay.Add(allDayItem);

            CalendarEntryType selectedType = (CalendarEntryType)this.cboAbsences.SelectedItem;
            bool addTimes = false;

            // Overtime and payout types get no half-day items, whatever the dates.
            if (!selectedType.IsOvertime && !selectedType.IstAusZahlung)
            {
                if (selectedType.IsZeAbsenceDays)
                {
                    addTimes = true;

                    if (this.Users.Count == 1)
                    {
                        // Takes the user's holiday multipliers on the start date; with no holidays
                        // DefaultIfEmpty supplies 1.0. When the smallest value is exactly 0.5, the
                        // MORNING and AFTERNOON items are withheld. For example, multipliers [1.0,
                        // 0.5] give 0.5, and no holidays give 1.0.
                        if (Facade.Instance.GetHolidaysOfUser(this.Users[0].ID, this.dtiFrom.SelectedDate.Value).Select(hd => hd.Multiplier).DefaultIfEmpty(1.0).Min() == 0.5)
                        {
                            addTimes = false;
                        }
                    }
                }
                else
                {
                    if (this.dtiTo.SelectedDate.HasValue)
                    {
                        if (this.dtiFrom.SelectedDate.HasValue)
                        {
                            // Other types only offer half days when from and to fall on the same
                            // calendar day.
                            if (this.dtiTo.SelectedDate.Value.Date == this.dtiFrom.SelectedDate.Value.Date)
                            {
                                addTimes = true;

                                if (selectedType.IsZeAbsenceDays)
                                {
                                    if (this.Users.Count == 1)
                                    {
                                        if (Facade.Instance.GetHolidaysOfUser(this.Users[0].ID, this.dtiTo.SelectedDate.Value).Select(hd => hd.Multiplier).DefaultIfEmpty(1.0).Min() == 0.5)
                                        {
                                            addTimes = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (addTimes)
            {
                string txtVormittag = SuiteI18N.Res("CalendarEntryDayTimeMORNING");
                var morningItem = new CalendarEntryDayTime("MORNING", txtVormittag);
                this.TimesOfDay.Add(morningItem);
                string txtNachmittag = SuiteI18N.Res("CalendarEntryDayTimeAFTERNOON");
                var afternoonItem = new CalendarEntryDayTime("AFTERNOON", txtNachmittag);
                this.TimesOfDay.Add(afternoonItem);
            }

            if (((CalendarEntryType)this.cboAbsences.SelectedItem).IsZeAbsenceDays)
            {
                string txtBenutzerdefiniert = SuiteI18N.Res("DialogMitarbeiterTab3Benutzerdefiniert");
                // The custom item reuses ID "ALL_DAY" and is told apart by IstOverTimeCustom.
                // reloadFromTo therefore treats it as all day, and ID matching below finds the
                // plain ALL_DAY item first because it comes first in the list.
                var customItem = new CalendarEntryDayTime("ALL_DAY", txtBenutzerdefiniert);
                customItem.IstOverTimeCustom = true;
                this.TimesOfDay.Add(customItem);
            }

            this.cboTimeOfDay.ItemsSource = this.TimesOfDay;
            this.cboTimeOfDay.SelectionChanged += new SelectionChangedEventHandler(this.cboTimeOfDay_SelectionChanged);
            // Overtime and payout modes hide the time-of-day row and collapse its height to 0;
            // otherwise the row is 30 pixels high.
            if (this.overTimeMode)
            {
                this.stackTimeOfDay.Height = 0.0;
                this.cboTimeOfDay.Visibility = Visibility.Collapsed;
                this.stackTimeOfDay.Visibility = Visibility.Collapsed;
            }
            else if (this.istAuszahlung)
            {
                this.stackTimeOfDay.Height = 0.0;
                this.cboTimeOfDay.Visibility = Visibility.Collapsed;
                this.stackTimeOfDay.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.stackTimeOfDay.Height = 30.0;
                this.cboTimeOfDay.Visibility = Visibility.Visible;
                this.stackTimeOfDay.Visibility = Visibility.Visible;
            }
            // Partial days need both the CAN_CREATE_COLLEAGUE_STATUS_FOR_PARTIAL_DAY right (tested
            // only for a logged user with a nonzero ID) and the global HALF_DAY_COLLEAGUE82
            // parameter set to "1". Otherwise ALL_DAY is forced and the box is locked.
            if (!this.loggedUser.HasAuthorisation(UM4Right.CAN_CREATE_COLLEAGUE_STATUS_FOR_PARTIAL_DAY.Description()) && this.loggedUser.ID != 0)
            {
                this.cboTimeOfDay.SelectedItem = this.TimesOfDay[0];
                this.cboTimeOfDay.IsEnabled = false;
            }
            else if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.HALF_DAY_COLLEAGUE82.Description(), true) != "1")
            {
                this.cboTimeOfDay.SelectedItem = this.TimesOfDay[0];
                this.cboTimeOfDay.IsEnabled = false;
            }
            else if (selectedDayTime != null)
            {
                foreach (var timeOfDay in this.TimesOfDay)
                {
                    if (timeOfDay.ID == selectedDayTime.ID)
                    {
                        this.cboTimeOfDay.SelectedItem = timeOfDay;
                        break;
                    }
                }
            }
            else
            {
                // Without a previous selection, the entry's stored day time is matched by ID.
                foreach (var timeOfDay in this.TimesOfDay)
                {
                    if (timeOfDay.ID == this.calEntry.EntryDayTime.ID)
                    {
                        this.cboTimeOfDay.SelectedItem = timeOfDay;
                        break;
                    }
                }
            }
            // When nothing matched, ALL_DAY is selected, so the box is never left empty.
            if (this.cboTimeOfDay.SelectedItem == null)
            {
                this.cboTimeOfDay.SelectedItem = this.TimesOfDay[0];
            }
        }

        /// <summary>
        /// Status of the entry when the status list was last built. For a new entry, LoadStatuses
        /// overwrites it with the type's default so that the default gets selected.
        /// </summary>
        private string oldCalendarStatus = string.Empty;
        /// <summary>
        /// Items of cboStatus, refilled in place by LoadStatuses.
        /// </summary>
        private ObservableCollection<CalendarEntryChange> listStatuses = new ObservableCollection<CalendarEntryChange>();

        /// <summary>
        /// Rebuilds the status choices PLAN, APPLICATION and APPROVAL. With one user, each is
        /// offered when Facade allows that action for the entry or the entry already has that
        /// status; the first error text from the checks is shown once and disables save and series.
        /// With several users, PLAN follows the type's PlanMode and APPLICATION and APPROVAL are
        /// always offered.
        /// </summary>
        private void LoadStatuses()
        {
            this.listStatuses.Clear();

            CalendarEntryChange planItem = null;
            CalendarEntryChange appItem = null;
            CalendarEntryChange depAppItem = null;
            CalendarEntryChange appRItem = null;

            this.oldCalendarStatus = calEntry.ActualStatus;

            bool createApp;
            bool createApr;
            bool createDepApp;
            bool createRg;

            if (this.Users.Count == 1)
            {
                // With one user, the entry is bound to that user and the selected type first,
                // because the action checks read both.
                this.calEntry.User = this.Users[0];
                this.calEntry.UserID = this.Users[0].ID;
                this.calEntry.Type = (CalendarEntryType)this.cboAbsences.SelectedItem;

                string errorText = string.Empty;
                string crit = "";

                // errorText is passed by reference to all three checks, and crit keeps only the
                // first non-blank text, so at most one message box appears.
                createApp = Facade.Instance.CheckCalendarEntryAction(this.calEntry, "PLAN", ref errorText,false) ||
                                this.oldCalendarStatus == "PLAN";

                if (!string.IsNullOrWhiteSpace(errorText) && string.IsNullOrWhiteSpace(crit))
                {
                    crit = errorText;
                }

                createApr = Facade.Instance.CheckCalendarEntryAction(this.calEntry, "APPLICATION", ref errorText, false) ||
                                this.oldCalendarStatus == "APPLICATION";

                if (!string.IsNullOrWhiteSpace(errorText) && string.IsNullOrWhiteSpace(crit))
                {
                    crit = errorText;
                }
                createDepApp = false;

                createRg = Facade.Instance.CheckCalendarEntryAction(this.calEntry, "APPROVAL", ref errorText, false) ||
                                this.oldCalendarStatus == "APPROVAL";

                if (!string.IsNullOrWhiteSpace(errorText) && string.IsNullOrWhiteSpace(crit))
                {
                    crit = errorText;
                }

                // Save and series are re-enabled on every rebuild, so a later clean check undoes
                // an earlier block.
                this.isBtnSaveEnabled = true;
                this.btnSerials.IsEnabled = true;
                if (!string.IsNullOrWhiteSpace(crit))
                {
                    string efm;
                    // The code "LockedYearErr" is swapped for the localised locked-year text; any
                    // other error text is shown as it is.
                    if (crit == "LockedYearErr")
                    {
                        efm = string.Format(SuiteI18N.Res("DialogCalendarEntryLockedYearErr"), Environment.NewLine);
                    }
                    else
                    {
                        efm = crit;
                    }
                    string caption = SuiteI18N.Res("UMTitleSuite");
                    System.Windows.MessageBox.Show(efm, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.isBtnSaveEnabled = false;
                    this.btnSerials.IsEnabled = false;
                }
                else  if (this.calEntry.Type.IsZeAbsenceDays)
                {
                    this.btnSerials.IsEnabled = false;
                }
            }
            else
            {
                createApp = ((CalendarEntryType)this.cboAbsences.SelectedItem).PlanMode;
                createRg = true;
                createDepApp = false;
                createApr = true;
            }

            if (createApp)
            {
                string msg = SuiteI18N.Res("CalendarEntryChangeTypePLAN");
                planItem = new CalendarEntryChange("PLAN", msg, DateTime.Now, null);
                listStatuses.Add(planItem);
            }

            if (createApr)
            {
                string msg = SuiteI18N.Res("CalendarEntryChangeTypeAPPLICATION");
                appItem = new CalendarEntryChange("APPLICATION", msg, DateTime.Now, null);
                listStatuses.Add(appItem);
            }

            if (createDepApp)
            {
                string msg = SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYAPPROVAL");
                depAppItem = new CalendarEntryChange("DEPUTYAPPROVAL", msg, DateTime.Now, null);
                listStatuses.Add(depAppItem);
            }

            if (createRg)
            {
                string msg = SuiteI18N.Res("CalendarEntryChangeTypeAPPROVAL");
                appRItem = new CalendarEntryChange("APPROVAL", msg, DateTime.Now, null);
                listStatuses.Add(appRItem);
            }

            this.cboStatus.ItemsSource = listStatuses;

            // A new entry selects its type's default status, and falls back to APPLICATION when
            // that default is not offered. For example, default APPROVAL with
            // CheckCalendarEntryAction refusing APPROVAL selects the APPLICATION item.
            if (this.IsNewEntry)
            {
                if (((CalendarEntryType)this.cboAbsences.SelectedItem).DefaultStatus.ChangeID == "APPROVAL")
                {
                    if (createRg)
                    {
                        this.cboStatus.SelectedItem = appRItem;
                        this.oldCalendarStatus = "APPROVAL";
                    }
                    else 
                    {
                        this.cboStatus.SelectedItem = appItem;
                        this.oldCalendarStatus = "APPLICATION";
                    }
                }
                else if (((CalendarEntryType)this.cboAbsences.SelectedItem).DefaultStatus.ChangeID == "PLAN")
                {
                    if (createApp)
                    {
                        this.cboStatus.SelectedItem = planItem;
                        this.oldCalendarStatus = "PLAN";
                    }
                    else
                    {
                        this.cboStatus.SelectedItem = appItem;
                        this.oldCalendarStatus = "APPLICATION";
                    }
                }
                else if (((CalendarEntryType)this.cboAbsences.SelectedItem).DefaultStatus.ChangeID == "APPLICATION")
                {
                    this.cboStatus.SelectedItem = appItem;
                    this.oldCalendarStatus = "APPLICATION";
                }
                else
                {
                    // For any other default, the ChangeID string itself is assigned, which matches
                    // no item object. The closing loop below then selects the item whose ChangeID
                    // equals it, if there is one.
                    this.cboStatus.SelectedItem = ((CalendarEntryType)this.cboAbsences.SelectedItem).DefaultStatus.ChangeID;
                    this.oldCalendarStatus = ((CalendarEntryType)this.cboAbsences.SelectedItem).DefaultStatus.ChangeID;
                }
            }
            else
            {
                // A saved entry prefers APPLICATION, then PLAN, then APPROVAL, then nothing. The
                // closing loop then selects the entry's own status if it is offered.
                if (createApr)
                {
                    this.cboStatus.SelectedItem = appItem;
                }
                else if (createApp)
                {
                    this.cboStatus.SelectedItem = planItem;
                }
                else if (createRg)
                {
                    this.cboStatus.SelectedItem = appRItem;
                }
                else
                {
                    this.cboStatus.SelectedItem = null;
                }

                // An entry that is already approved cannot be moved back to PLAN or APPLICATION.
                if (this.oldCalendarStatus == "APPROVAL")
                {
                    RemoveStatusFromList("PLAN");
                    RemoveStatusFromList("APPLICATION");
                }
            }

            // The status remembered in oldCalendarStatus overrides any choice above whenever it is
            // in the list.
            foreach (var status in listStatuses)
            {
                if (status.ChangeID == this.oldCalendarStatus)
                {
                    this.cboStatus.SelectedItem = status;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the first status with the given ChangeID. The break right after Remove is
        /// required, because changing an ObservableCollection while a foreach runs over it throws
        /// on the next step.
        /// </summary>
        private void RemoveStatusFromList(string status)
        {
            foreach (var item in listStatuses)
            {
                if (item.ChangeID == status)
                {
                    listStatuses.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the users as "A; B; C". Cutting the last two characters removes the trailing "; ",
        /// so a single user shows just "A".
        /// </summary>
        private void UpdateUserList()
        {
            if (this.Users.Count == 0)
            {
                this.txtWho.Text = string.Empty;
                return;
            }

            string txtWho = string.Empty;
            foreach (var user in this.Users)
            {
                txtWho += user.UserFullName + "; ";
            }

            txtWho = txtWho.Substring(0, txtWho.Length - 2);

            this.txtWho.Text = txtWho;
        }

        /// <summary>
        /// Works only in overtime mode. Builds from and to on the entry's start day from the four
        /// pickers. If from is after to, to is raised to from: 10:00 to 09:30 becomes 10:00–10:00,
        /// and the label then shows a zero span.
        /// </summary>
        private void UpdateOverTime()
        {
            if (!this.overTimeMode) return;

            this.overTimeFrom = new DateTime(this.calEntry.EntryStart.Year, this.calEntry.EntryStart.Month, this.calEntry.EntryStart.Day, (int)this.numFromHour.Value.Value, (int)this.numFromMinute.Value.Value, 0);
            this.overTimeTo = new DateTime(this.calEntry.EntryStart.Year, this.calEntry.EntryStart.Month, this.calEntry.EntryStart.Day, (int)this.numToHour.Value.Value, (int)this.numToMinute.Value.Value, 0);

            if (this.overTimeFrom > this.overTimeTo)
            {
                this.overTimeTo = this.overTimeFrom;
                this.numToHour.Value = this.overTimeTo.Hour;
                this.numToMinute.Value = this.overTimeTo.Minute;
            }

            // The label shows the formatted difference followed by the localised word for hours.
            this.lblHourResult.Text = Evrolor.Common.TimeSpanUtil.getTimespanFormatted(this.overTimeTo.Subtract(this.overTimeFrom), false) + " " + SuiteI18N.Res("DialogCalendarEntryLblHours");
        }
        /// <summary>
        /// IDs of the chosen deputies in slot order. It is handed to the deputy picker, replaced by
        /// the picker's list on OK, and compared with ObligatorySubstitutionNumber in
        /// SetDeputyButton.
        /// </summary>
        private List<ulong> DeputyUsers { get; set; } = new List<ulong>();

        /// <summary>
        /// Shows the entry's deputies and sets the deputy buttons. With a deputy already set, it
        /// lists the Deputy to Deputy5 chain. For an unsaved entry without a deputy, it fills the
        /// slots from the user's default deputies. Finally, deputies are cleared and locked when
        /// the type's rule is UNDEFINED, or when STOP_CALENDARENTRY_DEPUTY is "1" and the entry
        /// starts before today.
        /// </summary>
        private void UpdateDeputy()
        {
            this.txtRepresentative.Text = "";
            this.txtRepresentative.IsEnabled = false;

            // Der Vertreter wird nur bei einem einzelnen Benutzer angezeigt.
            if (this.Users.Count != 1)
            {
                return;
            }
            this.txtRepresentative.IsEnabled = true;

            // Reads Deputy.ID, so calEntry.Deputy must not be null here. The clearing paths set it
            // to an empty AbsenceUser rather than null.
            if (this.calEntry.Deputy.ID > 0)
            {
                string txt = this.calEntry.Deputy.UserFullName;
                // depLogIDs collects the deputy IDs for the save log line and grows on every call.
                this.depLogIDs += this.calEntry.Deputy.ID.ToString() + ";";
                if (this.calEntry.Deputy2 != null)
                {
                    txt += "; " + this.calEntry.Deputy2.UserFullName;
                    this.depLogIDs += this.calEntry.Deputy2.ID.ToString() + ";";
                    if (this.calEntry.Deputy3 != null)
                    {
                        txt += "; " + this.calEntry.Deputy3.UserFullName;
                        this.depLogIDs += this.calEntry.Deputy3.ID.ToString() + ";";
                        if (this.calEntry.Deputy4 != null)
                        {
                            txt += "; " + this.calEntry.Deputy4.UserFullName;
                            this.depLogIDs += this.calEntry.Deputy4.ID.ToString() + ";";
                            if (this.calEntry.Deputy5 != null)
                            {
                                txt += "; " + this.calEntry.Deputy5.UserFullName;
                                this.depLogIDs += this.calEntry.Deputy5.ID.ToString() + ";";
                            }
                        }
                    }
                }

                this.txtRepresentative.Text = txt;
                if (this.Users.Count == 1)
                {
                    // UNDEFINED locks both buttons. MANDATORY lets the user choose deputies but
                    // locks removal when the user requires substitution. OPTIONALLY allows both.
                    switch (this.calEntry.Type.DeputyActivation)
                    {
                        case DeputyTypesOfActivation.UNDEFINED:
                            this.btnDelDeputy.IsEnabled = false;
                            this.btnRepresentative.IsEnabled = false;
                            break;
                        case DeputyTypesOfActivation.MANDATORY:
                            if (this.Users[0].SubstitutionRequired)
                            {
                                this.btnDelDeputy.IsEnabled = false;
                            }
                            else
                            {
                                this.btnDelDeputy.IsEnabled = true;
                            }
                            this.btnRepresentative.IsEnabled = true;
                            break;
                        case DeputyTypesOfActivation.OPTIONALLY:
                            this.btnRepresentative.IsEnabled = true;
                            this.btnDelDeputy.IsEnabled = true;
                            break;
                    }
                }
            }
            else
            {
                // Defaults are applied only to an unsaved entry (ID 0) that has no deputy yet.
                if (this.calEntry.Deputy.ID == 0 && this.calEntry.ID == 0)
                {
                    Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiterUser = Facade.Instance.GetMitarbeiter(this.Users[0].ID, false, false, false);
                    string txt = string.Empty;
                    // Stellvertreter holen
                    Evrolor.Zeiterfassung.Data.Mitarbeiter zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy.ID, false, true, true);
                    if (zdStellvertretung == null && stGruppeUserList.Any(s => s.ID == mitarbeiterUser.AbsUser.DefaultDeputy.ID))
                    {
                        zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy.ID, false, true, false);
                    }

                    if (zdStellvertretung != null)
                    {
                        this.calEntry.Deputy = zdStellvertretung.AbsUser;
                        this.DeputyUsers.Add(this.calEntry.Deputy.ID);
                        txt += this.calEntry.Deputy.UserFullName + ";";
                    }

                    if (mitarbeiterUser.AbsUser.DefaultDeputy2 != null)
                    {
                        zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy2.ID, false, true, true);
                        if (zdStellvertretung == null && stGruppeUserList.Any(s => s.ID == mitarbeiterUser.AbsUser.DefaultDeputy2.ID))
                        {
                            zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy2.ID, false, true, false);
                        }
                        if (zdStellvertretung != null)
                        {
                            // Found deputies fill the first empty slot, so a default that cannot
                            // be found shifts the later ones up. For example, defaults A (not
                            // found), B and C give Deputy = B and Deputy2 = C.
                            if (this.calEntry.Deputy == null || this.calEntry.Deputy.ID == 0)
                            {
                                this.calEntry.Deputy = zdStellvertretung.AbsUser;
                            }
                            else
                            {
                                this.calEntry.Deputy2 = zdStellvertretung.AbsUser;
                            }
                            this.DeputyUsers.Add(zdStellvertretung.ID);
                            txt += zdStellvertretung.FullName + ";";
                        }

                        if (mitarbeiterUser.AbsUser.DefaultDeputy3 != null)
                        {
                            zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy3.ID, false, true, true);
                            if (zdStellvertretung == null && stGruppeUserList.Any(s => s.ID == mitarbeiterUser.AbsUser.DefaultDeputy3.ID))
                            {
                                zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy3.ID, false, true, false);
                            }
                            if (zdStellvertretung != null)
                            {
                                if (this.calEntry.Deputy == null || this.calEntry.Deputy.ID == 0)
                                {
                                    this.calEntry.Deputy = zdStellvertretung.AbsUser;
                                }
                                else if (this.calEntry.Deputy2 == null || this.calEntry.Deputy2.ID == 0)
                                {
                                    this.calEntry.Deputy2 = zdStellvertretung.AbsUser;
                                }
                                else
                                {
                                    this.calEntry.Deputy3 = zdStellvertretung.AbsUser;
                                }
                                this.DeputyUsers.Add(zdStellvertretung.ID);
                                txt += zdStellvertretung.FullName + ";";
                            }

                            if (mitarbeiterUser.AbsUser.DefaultDeputy4 != null)
                            {
                                zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy4.ID, false, true, true);
                                if (zdStellvertretung == null && stGruppeUserList.Any(s => s.ID == mitarbeiterUser.AbsUser.DefaultDeputy4.ID))
                                {
                                    zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy4.ID, false, true, false);
                                }
                                if (zdStellvertretung != null)
                                {
                                    if (this.calEntry.Deputy == null || this.calEntry.Deputy.ID == 0)
                                    {
                                        this.calEntry.Deputy = zdStellvertretung.AbsUser;
                                    }
                                    else if (this.calEntry.Deputy2 == null || this.calEntry.Deputy2.ID == 0)
                                    {
                                        this.calEntry.Deputy2 = zdStellvertretung.AbsUser;
                                    }
                                    else if (this.calEntry.Deputy3 == null || this.calEntry.Deputy3.ID == 0)
                                    {
                                        this.calEntry.Deputy3 = zdStellvertretung.AbsUser;
                                    }
                                    else
                                    {
                                        this.calEntry.Deputy4 = zdStellvertretung.AbsUser;
                                    }
                                    this.DeputyUsers.Add(zdStellvertretung.ID);
                                    txt += zdStellvertretung.FullName + ";";
                                }
                                if (mitarbeiterUser.AbsUser.DefaultDeputy5 != null)
                                {
                                    zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy5.ID, false, true, true);
                                    if (zdStellvertretung == null && stGruppeUserList.Any(s => s.ID == mitarbeiterUser.AbsUser.DefaultDeputy5.ID))
                                    {
                                        zdStellvertretung = Facade.Instance.GetMitarbeiter(mitarbeiterUser.AbsUser.DefaultDeputy5.ID, false, true, false);
                                    }
                                    if (zdStellvertretung != null)
                                    {
                                        if (this.calEntry.Deputy == null || this.calEntry.Deputy.ID == 0)
                                        {
                                            this.calEntry.Deputy = zdStellvertretung.AbsUser;
                                        }
                                        else if (this.calEntry.Deputy2 == null || this.calEntry.Deputy2.ID == 0)
                                        {
                                            this.calEntry.Deputy2 = zdStellvertretung.AbsUser;
                                        }
                                        else if (this.calEntry.Deputy3 == null || this.calEntry.Deputy3.ID == 0)
                                        {
                                            this.calEntry.Deputy3 = zdStellvertretung.AbsUser;
                                        }
                                        else if (this.calEntry.Deputy4 == null || this.calEntry.Deputy4.ID == 0)
                                        {
                                            this.calEntry.Deputy4 = zdStellvertretung.AbsUser;
                                        }
                                        else
                                        {
                                            this.calEntry.Deputy5 = zdStellvertretung.AbsUser;
                                        }
                                        this.DeputyUsers.Add(zdStellvertretung.ID);
                                        txt += zdStellvertretung.FullName + ";";
                                    }
                                }
                            }
                        }
                    }

                    // Cuts the trailing ";" from the names, so "A;B;" becomes "A;B".
                    if (txt.Length > 0)
                    {
                        txt = txt.Substring(0, txt.Length - 1);
                    }

                    this.txtRepresentative.Text = txt;

                    switch (this.calEntry.Type.DeputyActivation)
                    {
                        case DeputyTypesOfActivation.UNDEFINED:
                            this.btnDelDeputy.IsEnabled = false;
                            this.btnRepresentative.IsEnabled = false;
                            break;
                        case DeputyTypesOfActivation.MANDATORY:
                            if (mitarbeiterUser.AbsUser.SubstitutionRequired)
                            {
                                this.btnDelDeputy.IsEnabled = false;
                            }
                            else
                            {
                                this.btnDelDeputy.IsEnabled = true;
                            }
                            this.btnRepresentative.IsEnabled = true;
                            break;
                        case DeputyTypesOfActivation.OPTIONALLY:
                            this.btnRepresentative.IsEnabled = true;
                            this.btnDelDeputy.IsEnabled = true;
                            break;
                    }
                }
            }

            bool isAllowed = true;

            // With STOP_CALENDARENTRY_DEPUTY set to "1", deputies are not allowed for entries that
            // start before today.
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.STOP_CALENDARENTRY_DEPUTY.Description(), true) == "1")
            {
                if (this.calEntry.EntryStart < DateTime.Now.Date)
                {
                    isAllowed = false;
                }
            }

            if (this.calEntry.Type.DeputyActivation == DeputyTypesOfActivation.UNDEFINED || !isAllowed)
            {
                this.btnDelDeputy.IsEnabled = false;
                this.btnRepresentative.IsEnabled = false;
                this.DeputyUsers.Clear();
                this.txtRepresentative.Text = "";
                // Deputy is reset to an empty AbsenceUser rather than null, because this method
                // and the save path read Deputy.ID.
                this.calEntry.Deputy = new AbsenceUser();
                this.txtRepresentative.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows the remaining annual leave for the entry's start year and an overtime or
        /// working-time balance. This only happens for exactly one user with a nonzero ID whose
        /// entries the logged user may view; in every other case both labels show "-".
        /// </summary>
        private void UpdateLeaveInfo()
        {
            if (Users.Count != 1)
            {
                lblAnnualLeaveInfo.Text = "-";
                lblOverTimeAccountInfo.Text = "-";
                return;
            }

            if (Users[0].ID == 0)
            {
                lblAnnualLeaveInfo.Text = "-";
                lblOverTimeAccountInfo.Text = "-";
                return;
            }

            if (!Facade.Instance.MayViewEntriesOfUser(Users[0].ID))
            {
                lblAnnualLeaveInfo.Text = "-";
                lblOverTimeAccountInfo.Text = "-";
                return;
            }

            var user = Users[0];
            // Leave statistics are taken for the year of the entry's start, measured against
            // today's date.
            var vacstat = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(user.ID, this.calEntry.EntryStart.Year, DateTime.Today);

            if (vacstat != null)
            {
                // The "0.##" format drops trailing zeros: 12.50 shows as "12.5" and 12.00 as "12",
                // followed by the days word and the year in brackets.
                lblAnnualLeaveInfo.Text = vacstat.LeaveRemaining.ToString("0.##") + " " + SuiteI18N.Res("DialogCalendarEntryLblDays") + " (" + this.calEntry.EntryStart.Year.ToString() + ")";
            }
            else
            {
                lblAnnualLeaveInfo.Text = "-";
            }

            // For an overtime user, the balance is the hours carried over from the previous year
            // plus this year's overtime entries. It uses today's year, not the entry's year.
            if (Facade.Instance.IsOverTime(this.Users[0].ID))
            {
                int year = DateTime.Today.Year;
                CalendarEntryList overtimeList = Facade.Instance.GetOvertimeEntriesOfUser(user.ID, AbsenceManagementUtil.StartOfYear(year), AbsenceManagementUtil.EndOfYear(year), true, true, true);
                decimal overTimeLeaveInHours = Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year) + overtimeList.TotalOvertimeInHours;
                // Rounds half away from zero to two decimals, so 3.125 hours shows as "3.13".
                lblOverTimeAccountInfo.Text = Math.Round(overTimeLeaveInHours, 2, MidpointRounding.AwayFromZero).ToString("0.##") + " " + SuiteI18N.Res("DialogCalendarEntryLblHours");
            }
            else if (GlobalCache.Instance.zeAktiv)
            {
                var zeUser = AbsenceManagementConversions.ToZeiterfassungUser(user);
                Dictionary<DateTime, TimeSpan> dict = new Dictionary<DateTime, TimeSpan>();
                bool b = false;
                Evrolor.Zeiterfassung.Data.UserAccountStats stats = Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetCurrentUserAccountStats(zeUser, ref dict, ref b);

                if (stats != null)
                {
                    lblOverTimeAccountInfo.Text = Evrolor.Common.TimeSpanUtil.ToSignedHourMinuteString(stats.AccumulatedWorkTimeBalance) + " " + SuiteI18N.Res("DialogCalendarEntryLblHours");
                }
                else
                {
                    // Without account statistics, the label is left blank rather than "-".
                    lblOverTimeAccountInfo.Text = "";
                }
            }
            else
            {
                lblOverTimeAccountInfo.Text = "-";
            }
        }

        /// <summary>
        /// Items of cboTimeOfDay, rebuilt in place by LoadTimesOfDay.
        /// </summary>
        private ObservableCollection<CalendarEntryDayTime> TimesOfDay = new ObservableCollection<CalendarEntryDayTime>();

        /// <summary>
        /// Custom fields for the selected type and entry. The generated controls bind two-way to
        /// them, and SaveCalendarEntry reads them back through ReadUserDefinedFields.
        /// </summary>
        private ObservableCollection<FeldBenutzerdefiniert> userDefinedFields;
        /// <summary>
        /// Builds one 30-pixel row per custom field: a label, with "*" when the field is mandatory,
        /// and a numeric picker, text box or combo box bound two-way to the field. Payout types get
        /// no fields. The panel height becomes 30 per row and the window is resized, unless the
        /// panel was empty before and is still empty.
        /// </summary>
        private void CreateUserDefinedFieldControls()
        {
            this.stackForUserField.Children.Clear();
            double hight = 0;
            if (this.cboAbsences.SelectedItem != null)
            {
                CalendarEntryType cet = (CalendarEntryType)this.cboAbsences.SelectedItem;
                // Payout types return right after the old rows are cleared, before the height and
                // window size are updated.
                if (cet.IstAusZahlung) return;

                int calEntryID = cet.ID;

                this.userDefinedFields = Facade.Instance.GetUserDefinedFields(calEntryID, this.calEntry.ID);
                foreach (FeldBenutzerdefiniert field in userDefinedFields)
                {
                    Grid panelElements = new Grid();
                    ColumnDefinition col1 = new ColumnDefinition();
                    ColumnDefinition col2 = new ColumnDefinition();
                    // The first column is the label column's current width plus 5 pixels, so the
                    // generated labels line up with the fixed fields above.
                    col1.Width = new GridLength(this.labelColumnWidth.ActualWidth + 5);
                    col2.Width = new GridLength(1, GridUnitType.Star);
                    panelElements.ColumnDefinitions.Add(col1);
                    panelElements.ColumnDefinitions.Add(col2);
                    panelElements.Height = 30;
                    panelElements.HorizontalAlignment = HorizontalAlignment.Stretch;

                    TextBlock tbFeldName = new TextBlock();
                    tbFeldName.Style = this.FindResource("styleTextBlock_No1") as Style;
                    if (field.IsMandatory)
                    {
                        tbFeldName.Text = field.Name + "*";
                    }
                    else
                    {
                        tbFeldName.Text = field.Name;
                    }
                    tbFeldName.ToolTip = tbFeldName.Text;
                    tbFeldName.Width = this.labelColumnWidth.ActualWidth + 5;
                    tbFeldName.VerticalAlignment = VerticalAlignment.Center;
                    tbFeldName.HorizontalAlignment = HorizontalAlignment.Left;

                    panelElements.Children.Add(tbFeldName);
                    Grid.SetColumn(tbFeldName, 0);

                    switch (field.UDFClass)
                    {
                        case "NUMERIC":
                            Evrolor.WPF.Controls.NumericUpDownControl nuImput = new Evrolor.WPF.Controls.NumericUpDownControl();
                            nuImput.NumOfDecimals = 2;
                            nuImput.Increment = 1;
                            // The numeric field uses two decimals, steps of 1 and the control's
                            // widest limits, and binds to NumValue rather than Value.
                            nuImput.SetLimitsToMax();
                            nuImput.HorizontalTextAlignment = TextAlignment.Left;
                            nuImput.HorizontalAlignment = HorizontalAlignment.Stretch;
                            nuImput.Height = 22;
                            nuImput.VerticalAlignment = VerticalAlignment.Center;
                            nuImput.Margin = new Thickness(15, 0, 0, 0);
                            Binding bindingNU = new Binding();
                            bindingNU.Source = field;
                            bindingNU.Path = new PropertyPath("NumValue");
                            bindingNU.Mode = BindingMode.TwoWay;

                            BindingOperations.SetBinding(nuImput, Evrolor.WPF.Controls.NumericUpDownControl.ValueProperty, bindingNU);
                            panelElements.Children.Add(nuImput);
                            Grid.SetColumn(nuImput, 1);
                            break;
                        case "TEXT":
                            TextBox txtArea = new TextBox();
                            txtArea.Style = this.FindResource("styleTextBox_No1") as Style;
                            txtArea.Text = string.Empty;
                            txtArea.HorizontalAlignment = HorizontalAlignment.Stretch;
                            txtArea.VerticalAlignment = VerticalAlignment.Center;
                            txtArea.Margin = new Thickness(15, 0, 0, 0);
                            Binding bindingTB = new Binding();
                            bindingTB.Source = field;
                            bindingTB.Path = new PropertyPath("Value");
                            bindingTB.Mode = BindingMode.TwoWay;

                            BindingOperations.SetBinding(txtArea, TextBox.TextProperty, bindingTB);
                            panelElements.Children.Add(txtArea);
                            Grid.SetColumn(txtArea, 1);
                            break;
                        case "LISTVALUE":
                            ComboBox cbListvalue = new ComboBox();
                            cbListvalue.Style = this.FindResource("styleComboBox_No1") as Style;
                            // List values are stored one per line. They are split at CRLF and
                            // trimmed, and an empty first item allows no choice. For example
                            // "A\r\nB " gives "", "A" and "B".
                            string[] values = field.ListOfValues.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                            cbListvalue.HorizontalAlignment = HorizontalAlignment.Stretch;
                            cbListvalue.VerticalAlignment = VerticalAlignment.Center;
                            cbListvalue.Margin = new Thickness(15, 0, 0, 0);
                            cbListvalue.Items.Add("");
                            foreach (var val in values)
                            {
                                cbListvalue.Items.Add(val.Trim());
                            }

                            Binding bindingCB = new Binding();
                            bindingCB.Source = field;
                            bindingCB.Path = new PropertyPath("Value");
                            bindingCB.Mode = BindingMode.TwoWay;

                            // Binds the Text rather than the selected item, so the field's Value
                            // holds the chosen text.
                            BindingOperations.SetBinding(cbListvalue, ComboBox.TextProperty, bindingCB);
                            panelElements.Children.Add(cbListvalue);
                            Grid.SetColumn(cbListvalue, 1);

                            // Items always holds at least the empty item. When the binding left
                            // nothing selected, the empty first item is chosen.
                            if (cbListvalue.Items.Count > 0 && cbListvalue.SelectedItem == null)
                            {
                                cbListvalue.SelectedIndex = 0;
                            }
                            break;
                    }

                    hight += 30;

                    this.stackForUserField.Children.Add(panelElements);
                }
            }

            // With no rows now and an empty panel before, the height and window size are left as
            // they are.
            if (this.stackForUserField.ActualHeight == 0 && hight == 0)
            {
                return;
            }

            this.stackForUserField.Height = hight;
            this.SetDialogHeight();
        }

        /// <summary>
        /// Sets the window title for the mode. New entries show a single, group or series title
        /// (the series title includes the number of series dates). Saved entries show the type and
        /// date range of the group, the series or the single entry.
        /// </summary>
        private void SetTitle()
        {
            if (this.IsNewEntry)
            {
                if (this.serial == null)
                {
                    if (Users.Count > 1)
                        this.Title = SuiteI18N.Res("DialogCalendarTitleNewGroupEntry");
                    else
                        this.Title = SuiteI18N.Res("DialogCalendarTitleNewEntry");
                }
                else
                {
                    this.Title = string.Format(SuiteI18N.Res("DialogCalendarTitleNewEntrySerial"), this.serial.Dates.Count);
                }
            }
            else
            {
                if (this.entryEditTyp == EdityTyp.Group)
                {
                    this.Title = SuiteI18N.Res("DialogCalendarLblGroupEntry") + ": " + this.calEntry.Type.AbsName + " (" + this.calEntry.EntryStart.ToString("dd.MM.yyyy") + " - " + this.calEntry.EntryEnd.ToString("dd.MM.yyyy") + ")";
                }
                else if (this.entryEditTyp == EdityTyp.Serie)
                {
                    // The series range runs from the first listed entry's start to the last listed
                    // entry's end.
                    DateTime startDate = calendarEntrySerialList[0].EntryStart;
                    DateTime endDate = calendarEntrySerialList[calendarEntrySerialList.Count - 1].EntryEnd;

                    this.Title = SuiteI18N.Res("DialogCalendarEntryBtnSerials") + ": " + this.calEntry.Type.AbsName + " (" + startDate.ToString("dd.MM.yyyy") + " - " + endDate.ToString("dd.MM.yyyy") + ")";
                }
                else
                {
                    this.Title = this.calEntry.Type.AbsName + ": " + this.calEntry.User.UserFullName + " (" + this.calEntry.EntryStart.ToString("dd.MM.yyyy") + " - " + this.calEntry.EntryEnd.ToString("dd.MM.yyyy") + ")";
                }
            }
        }

        /// <summary>
        /// Set by EntryIsInLockedYear and read by IsVisibleButtonsForSave to block saving.
        /// </summary>
        private bool entryIsInLockedYear = false;
        private string entryIsInLockedYearToolTip = string.Empty;
        private string FieldWhoIstEmptyToolTip = string.Empty;
        private string serialsEntrysCreatedToolTip = string.Empty;
        private string entryStatusIsNullToolTip = string.Empty;
        private string serialsEntrysAlterVonGlobalStartDatum = string.Empty;

        /// <summary>
        /// Flags the entry when the year of its start or of its end is locked, and loads the
        /// tooltip texts for every reason save can be blocked. Until this runs, those texts are
        /// empty.
        /// </summary>
        private void EntryIsInLockedYear()
        {
            // An entry that spans two years counts as locked if either year is locked.
            this.entryIsInLockedYear = Facade.Instance.IsLockedYear(this.calEntry.EntryStart.Year) ||
                                Facade.Instance.IsLockedYear(this.calEntry.EntryEnd.Year);
            this.entryIsInLockedYearToolTip = SuiteI18N.Res("DialogCalendarEntryLblYearIsLocked");

            this.FieldWhoIstEmptyToolTip = SuiteI18N.Res("DialogCalendarEntryLblFeldWhoIsEmpty");

            this.serialsEntrysCreatedToolTip = SuiteI18N.Res("DialogCalendarEntrySerialsEntrysCreatedAndIsEmpty");

            this.entryStatusIsNullToolTip = SuiteI18N.Res("DialogCalendarEntryStatusIsEmpty");

            this.serialsEntrysAlterVonGlobalStartDatum = SuiteI18N.Res("DialogCalendarEntryStartIsAlterVonGlobalStartDatum");

        }

        /// <summary>
        /// Decides whether the save command may run and puts every reason against it, one per line,
        /// into the save button's tooltip. It starts from isBtnSaveEnabled, which LoadStatuses
        /// sets, and turns false for a locked year, no users, a series with no dates, no selected
        /// status, or a start earlier than GlobalStartDatum.
        /// </summary>
        private bool IsVisibleButtonsForSave()
        {
            // Returns false while the save or erase button is not yet available.
            if (this.btnSpeichern == null || this.btnSerialsEntrysErase == null)
            {
                return false;
            }

            bool tmp = this.isBtnSaveEnabled;
            string toolTipText = null;

            // With no time of day chosen, save is refused without a tooltip.
            if (this.cboTimeOfDay.SelectedItem == null)
            {
                return false;
            }

            if (this.entryIsInLockedYear)
            {
                toolTipText = this.entryIsInLockedYearToolTip;
                tmp = false;
            }

            if (this.Users.Count == 0)
            {
                if (toolTipText == null)
                {
                    toolTipText = this.FieldWhoIstEmptyToolTip;
                }
                else
                {
                    toolTipText += Environment.NewLine + this.FieldWhoIstEmptyToolTip;
                }
                tmp = false;
            }

            if (this.serial != null && this.serial.Dates.Count == 0)
            {
                if (toolTipText == null)
                {
                    toolTipText = this.serialsEntrysCreatedToolTip;
                }
                else
                {
                    toolTipText += Environment.NewLine + this.serialsEntrysCreatedToolTip;
                }
                tmp = false;
            }

            if (this.cboStatus.SelectedItem == null)
            {
                if (toolTipText == null)
                {
                    toolTipText = this.entryStatusIsNullToolTip;
                }
                else
                {
                    toolTipText += Environment.NewLine + this.entryStatusIsNullToolTip;
                }
                tmp = false;
            }

            // GlobalStartDatum is optional. When it is set, any entry that starts before it is
            // blocked.
            if (GlobalCache.Instance.GlobalStartDatum.HasValue)
            {
                if (GlobalCache.Instance.GlobalStartDatum > this.calEntry.EntryStart)
                {
                    if (toolTipText == null)
                    {
                        toolTipText = this.serialsEntrysAlterVonGlobalStartDatum;
                    }
                    else
                    {
                        toolTipText += Environment.NewLine + this.serialsEntrysAlterVonGlobalStartDatum;
                    }
                    tmp = false;
                }
            }
          
            // The tooltip is null when nothing blocks saving, so no tooltip is shown.
            this.btnSpeichern.ToolTip = toolTipText;
            return tmp;
        }

        /// <summary>
        /// An entry counts as new while calEntry is null or its ID is not positive, so it stops
        /// being new once a save assigns an ID to calEntry.
        /// </summary>
        public bool IsNewEntry
        {
            get
            {
                bool flag = true;
                if (this.calEntry != null && this.calEntry.ID > 0)
                {
                    flag = false;
                }
                return flag;
            }
        }

        /// <summary>
        /// Entries loaded by the group constructor. The save loop searches it for each user's
        /// existing entry ID.
        /// </summary>
        public List<CalendarEntry> calendarEntryGropuList { get; set; } = new List<CalendarEntry>();
        /// <summary>
        /// Entries loaded by the series constructor. They give the title its range, and a series
        /// edit writes one CHANGE per entry in this list.
        /// </summary>
        public List<CalendarEntry> calendarEntrySerialList { get; set; } = new List<CalendarEntry>();

        /// <summary>
        /// Deputy IDs separated by ";" for the save log line, filled by UpdateDeputy.
        /// </summary>
        private string depLogIDs = string.Empty;
        /// <summary>
        /// Base value for the save check. LoadStatuses sets it to false when the status checks
        /// report an error.
        /// </summary>
        private bool isBtnSaveEnabled = true;
        /// <summary>
        /// The save loop stops before the next user if this is null.
        /// </summary>
        private Dictionary<ActionMessageTyp, Response> dontAsk = new Dictionary<ActionMessageTyp, Response>();

        /// <summary>
        /// Stores one entry template for the users in Users; the save handler passes one user at a
        /// time. The steps are: optional form read, confirmations, custom-field check, creation
        /// requests, ZE type check, then for each request a CREATE or status change followed by
        /// CHANGE through Facade. It returns false at the first refusal, and IsSavedSomething
        /// becomes true only when the end is reached.
        /// </summary>
        private bool SaveCalendarEntry(CalendarEntry calEntryToSave, bool readFormularDaten = true, bool msgBox = true, bool isAlwaysAllowed = false)
        {
            EntryCreationWarningLevel udfLevel = EntryCreationWarningLevel.OK;
            this.IsSavedSomething = false;
            bool isUserGroup = this.entryEditTyp == EdityTyp.Group;

            if (readFormularDaten)
            {
                // The save handler passes false, because it has already called ReadFormulaDaten
                // before the per-user loop.
                this.ReadFormulaDaten();
            }
            if (!this.CheckCalendarEntry(calEntryToSave))
            {
                return false;
            }

            Dictionary<CustomField, string> udfDict = this.ReadUserDefinedFields(this.userDefinedFields, out udfLevel);

            // A FORBIDDEN level from a missing mandatory field stops the save even when the
            // service answers OK.
            if (entryService.EvaluateWarningLevel(udfLevel, false, false, calEntryToSave, null, msgBox, isUserGroup) == Response.Cancel
                || udfLevel == EntryCreationWarningLevel.FORBIDDEN)
            {
                return false;
            }

            bool exceeding = false;

            var creationRequestList = this.createUsersCalendarEntryList(calEntryToSave, this.Users, exceeding);

            // null means a check refused or the user cancelled; an empty list means nothing is
            // left to store. Either way nothing is written.
            if (creationRequestList == null || creationRequestList.Count == 0)
            {
                return false;
            }

            CalendarEntryList entriesToInform = new CalendarEntryList();

            // ZE absence-day and payout entries that span time are refused here, before anything
            // is written.
            string valTypCheck = this.ValidateZETyp(creationRequestList);
            if (valTypCheck != null)
            {
                System.Windows.MessageBox.Show(valTypCheck, SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            string statusChange = null;
            if (this.cboStatus.SelectedItem != null)
            {
                statusChange = ((CalendarEntryChange)this.cboStatus.SelectedItem).ChangeID;
            }

            if (this.serial == null)
            {
                foreach (var request in creationRequestList)
                {
                    var ce = request.CreationEntry;

                    // With time recording active, a ZE_MOD_ABSENCE_DAYS entry in a month already
                    // closed for that user stops the whole save.
                    if (GlobalCache.Instance.zeAktiv && ce.Type.CalClass.Equals("ZE_MOD_ABSENCE_DAYS"))
                    {
                        if (Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.IsMonatAbgeschlossen(ce.User.ID, ce.EntryStart))
                        {
                            // The month is shown as "MMMM yyyy" in the main window's culture.
                            System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("DialogCalendarEntryMsgIsMonatAbgeschlossen"), ce.EntryStart.ToString("MMMM yyyy", new System.Globalization.CultureInfo(mainWindow.LCID))),
                                                           SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }

                    string validationErrMsg = this.ValidateFeiertagsabhaengigkeiten(ce, request);

                    if (validationErrMsg != null)
                    {
                        System.Windows.MessageBox.Show(validationErrMsg, SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    // Colliding entries are adjusted before the new entry is written. Each
                    // adjustment that returns a new ID is reloaded and collected.
                    if (request.AdjustedCollidingEntries != null)
                    {
                        foreach (var adjustment in request.AdjustedCollidingEntries)
                        {
                            ulong adjustmentEntryID = Facade.Instance.AdjustCollidingEntry(adjustment.CollidedEntry, ce);
                            if (adjustmentEntryID != 0)
                            {
                                var adjustmentEntry = Facade.Instance.GetCalendarEntryByID(adjustmentEntryID);
                                entriesToInform.Add(adjustmentEntry);
                            }
                        }
                    }

                    // A new entry is first created with CREATE and no custom fields, then moved to
                    // the selected status together with the custom-field values. A saved entry
                    // gets the status change first and the CHANGE afterwards.
                    if (ce.ID == 0)
                    {
                        using (var w = new WaitCursor())
                        {
                            string lastAction = "";
                            ce.ID = Facade.Instance.SetCalendarEntry(ce, "CREATE", ref lastAction, true, false, "", null,
                                isAlwaysAllowed);
                            // Blocks the UI thread for 250 ms between the two writes, so every
                            // request adds a quarter second to the save.
                            Thread.Sleep(250);

                            if (statusChange != null)
                            {
                                string lastAction2 = "";
                                ce.ID = Facade.Instance.SetCalendarEntry(ce, statusChange, ref lastAction2, true, exceeding, "", udfDict,
                                    isAlwaysAllowed);
                            }
                        }
                    }
                    else
                    {
                        using (var w = new WaitCursor())
                        {
                            if (statusChange != string.Empty)
                            {
                                string lastAction = "";
                                ce.ID = Facade.Instance.SetCalendarEntry(ce, statusChange, ref lastAction, true, false, "", udfDict,
                                    isAlwaysAllowed);
                            }
                            Thread.Sleep(250);

                            string lastAction2 = "";
                            ce.ID = Facade.Instance.SetCalendarEntry(ce, "CHANGE", ref lastAction2, true, false, "", null,
                                isAlwaysAllowed);
                        }
                    }
                    // The stored ID is copied back to the template. With several requests, the
                    // last one's ID remains.
                    calEntryToSave.ID = ce.ID;
                }
            }
            else
            {
                // The series record is stored first to obtain its ID, which every entry carries.
                // Switching entryEditTyp to Serie makes later users in the same save loop go
                // through the SaveOnlyAndReloadNonSerial path.
                this.serial.ID = Facade.Instance.SetSerialCalendarEntry(serial);
                this.entryEditTyp = EdityTyp.Serie;
                foreach (var request in creationRequestList)
                {
                    CalendarEntry ce = request.CreationEntry;
                    ce.SerialID = this.serial.ID;

                    if (ce.ID == 0)
                    {
                        using (var w = new WaitCursor())
                        {
                            string lastAction = "";
                            ce.ID = Facade.Instance.SetCalendarEntry(ce, "CREATE", ref lastAction, true, false, "", null,
                                isAlwaysAllowed);
                            Thread.Sleep(250);

                            if (statusChange != string.Empty)
                            {
                                string lastAction2 = "";
                                ce.ID = Facade.Instance.SetCalendarEntry(ce, statusChange, ref lastAction2, true, exceeding, "", udfDict,
                                    isAlwaysAllowed);
                            }
                        }
                    }
                    else
                    {
                        using (var w = new WaitCursor())
                        {
                            if (statusChange != string.Empty)
                            {
                                string lastAction = "";
                                ce.ID = Facade.Instance.SetCalendarEntry(ce, statusChange, ref lastAction, true, exceeding, "", udfDict,
                                    isAlwaysAllowed);
                            }
                            Thread.Sleep(250);

                            string lastAction2 = "";
                            ce.ID = Facade.Instance.SetCalendarEntry(ce, "CHANGE", ref lastAction2, true, exceeding, "", null,
                                isAlwaysAllowed);
                        }
                    }
                    // Once an entry has a positive ID, its series link is also written separately
                    // through SetCalendarEntrySerialID.
                    if (ce.ID > 0)
                    {
                        using (var w = new WaitCursor())
                        {
                            Facade.Instance.SetCalendarEntrySerialID(ce, this.serial.ID);
                            ce.SerialID = this.serial.ID;
                        }
                    }

                    calEntryToSave.ID = ce.ID;
                }
            }

            foreach (var request in creationRequestList)
            {
                entriesToInform.Add(request.CreationEntry);
                entriesToInform.AddRange(request.AdjustedCollidingEntries.Select(coll => coll.CollidedEntry));
            }

            // Remembers the saved type for the logged user. LoadAbsences reads this setting to
            // preselect the type for the next new entry.
            Facade.Instance.SetUserSettings(Facade.Instance.GetLoggedUser().ID, Evrolor.Common.UserSettingsEnum.LEAVETYPE_FROM_PREVIOUS.ToString(), creationRequestList[0].CreationEntry.Type.ID.ToString());

            foreach (CalendarEntryCreationRequest request in creationRequestList)
            {
                // A template whose user has an empty org-unit name takes the request's user. The
                // loop stops replacing it once that user has a named org unit.
                if (calEntryToSave.User.OrgUnit.Name == String.Empty)
                {
                    calEntryToSave.User = request.CreationEntry.User;
                    calEntryToSave.UserID = request.CreationEntry.User.ID;
                }
            }
            this.IsSavedSomething = true;
            return this.IsSavedSomething;
        }

        private string ValidateFeiertagsabhaengigkeiten(CalendarEntry ce, CalendarEntryCreationRequest entryRequest)
        {
            string result = null;

            return result;
        }

        /// <summary>
        /// With time recording active, a request whose end lies after its start is refused for
        /// ZE_MOD_ABSENCE_DAYS (unless it is custom overtime) and always for ZE_MOD_AUSZAHLUNG.
        /// &amp;&amp; binds tighter than ||, so the custom exception applies only to the
        /// absence-day class. The message names the first such type found.
        /// </summary>
        private string ValidateZETyp(List<CalendarEntryCreationRequest> calEntries)
        {
            string result = null;

            foreach (CalendarEntryCreationRequest request in calEntries)
            {
                CalendarEntry ce = request.CreationEntry;

                if (ce.EntryStart < ce.EntryEnd && GlobalCache.Instance.zeAktiv) 
                {
                    if (ce.Type.CalClass.Equals("ZE_MOD_ABSENCE_DAYS") && !ce.IstOverTimeCustom || ce.Type.CalClass.Equals("ZE_MOD_AUSZAHLUNG"))
                    {
                        string lbl1 = SuiteI18N.Res("DialogCalendarEntryLblValidateZETypPart1");
                        string lbl2 = SuiteI18N.Res("DialogCalendarEntryLblValidateZETypPart2");

                        result = lbl1 + " '" + ce.Type.AbsName + "' " + lbl2;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Turns the template into one creation request per user, or one per series date per user.
        /// It returns null to abort the whole save when a status check, a rights or exceeding
        /// warning, or a collision answer says so. It returns an empty list when the skill check
        /// cancels, and otherwise the requests to store.
        /// </summary>
        private List<CalendarEntryCreationRequest> createUsersCalendarEntryList(CalendarEntry calendarEntryTemplate, List<AbsenceUser> users, bool exceeding = false)
        {
            List<CalendarEntryCreationRequest> results = new List<CalendarEntryCreationRequest>();

            var acAttCheck = Facade.Instance.IsQualifikationLizenzAktiviert();
            // Several users put the collision evaluation into multi-user mode.
            var multimode = users.Count > 1;

            // skill attendance needs to be checked extra for all users range is valid for
            if (acAttCheck && calendarEntryTemplate.Type.IsAbsence)
            {
                // With the qualification licence on and an absence type, skill attendance is
                // checked once for all users' spans and days, before any per-user checks.
                var usersTimespans = this.CreateDateRangeUserAssociations(users, calendarEntryTemplate, serial); // distinct day list and distinct relations day -> user timespans

                var acAttEval = Facade.Instance.TestSkillAttendanceOnDates(usersTimespans.AllDays, usersTimespans.Associations);

                if (entryService.EvaluateWarningLevel(acAttEval, false, false, calendarEntryTemplate, null, true, false) == Response.Cancel ||
                    acAttEval == EntryCreationWarningLevel.FORBIDDEN)
                {
                        return results;
                }
            }

            foreach (EvroLor.Utils.AbsenceUser user in users)
            {
                EntryCreationWarningLevel warningLevel = EntryCreationWarningLevel.OK;

                CalendarEntry calEntry;
                // New entries start from the template's dates. Saved ones reload the stored entry
                // by calEntry.ID so that the status check sees its ActualStatus.
                if (this.IsNewEntry)
                {
                    calEntry = new CalendarEntry(calendarEntryTemplate.EntryStart, calendarEntryTemplate.EntryEnd);
                    calEntry.User = user;
                    calEntry.UserID = user.ID;
                    calEntry.Type = calendarEntryTemplate.Type;
                }
                else
                {
                    calEntry = Facade.Instance.GetCalendarEntryByID(this.calEntry.ID);
                    calEntry.User = user;
                    calEntry.UserID = user.ID;
                    calEntry.Type = calendarEntryTemplate.Type;
                }

                string errorText = string.Empty;
                // The status transition is only checked when the selected status differs from the
                // current one; a refused transition aborts the whole save.
                string nextState = ((CalendarEntryChange)this.cboStatus.SelectedItem).ChangeID;
                if (calEntry.ActualStatus != nextState && !Facade.Instance.CheckCalendarEntryAction(calEntry, nextState, ref errorText, true))
                {
                    return null;
                }

                // Warning levels are combined with |=, so flags from the rights, exceeding and
                // deputy tests accumulate.
                warningLevel |= Facade.Instance.TestEntryCreateRights(calendarEntryTemplate, user, users);
                // The exceeding test runs only for a single user. It marks the local exceeding
                // flag and adds its level.
                if (users.Count == 1)
                {
                    var exceedsOnlyWarn = Facade.Instance.EntryExceeds(calendarEntryTemplate, user);
                    if (exceedsOnlyWarn != EntryCreationWarningLevel.OK)
                    {
                        exceeding = true;
                    }
                    warningLevel |= exceedsOnlyWarn;
                }

                // user-specific and the whole-process-compromising warnings
                if (entryService.EvaluateWarningLevel(warningLevel, false, false, calendarEntryTemplate, null, true, false) != Response.OK
                    || warningLevel == EntryCreationWarningLevel.FORBIDDEN || warningLevel == EntryCreationWarningLevel.FORBIDDEN)
                {
                    return null;
                }

                if (this.serial != null)
                {
                    CalendarEntryList serialEntries = this.createSerialEntries(this.serial, calendarEntryTemplate, user, multimode);
                    results.AddRange(serialEntries.Select(entry => new CalendarEntryCreationRequest()
                    {
                        CreationEntry = entry,
                        AdjustedCollidingEntries = new List<CalendarEntryCollision>()
                    }));
                }
                else
                {
                    // A non-series request copies the template for this user, with the comment
                    // taken freshly from the text box, and adds deputy-collision warnings.
                    CalendarEntry newEntry = new CalendarEntry(calendarEntryTemplate, user);
                    newEntry.Comment = this.txtComment.Text.Trim();
                    warningLevel |= Facade.Instance.TestForDeputyCollisionsRG(newEntry);
                    var result = new CollisionTestResults();

                    Response eval = entryService.EvaluateWarningLevel(warningLevel, multimode, false, newEntry, result, true, false);

                    // add entries that collide at warning level with their adjusted variants to the nonserial list, too
                    if (eval == Response.OK && (warningLevel == EntryCreationWarningLevel.FORBIDDEN || warningLevel == EntryCreationWarningLevel.FORBIDDEN))
                    {
                        continue;
                    }

                    // False skips this user, OK adds a request that lists the FORBIDDEN collisions
                    // as entries to adjust, and Cancel aborts the whole save.
                    switch (eval)
                    {
                        case Response.False:
                            continue;
                        case Response.OK:
                            results.Add(new CalendarEntryCreationRequest()
                            {
                                CreationEntry = newEntry,
                                AdjustedCollidingEntries = result.EntryCollisions
                                     .FindAll(ec => ec.CollisionLevel == EntryCreationWarningLevel.FORBIDDEN)
                            });
                            break;
                        case Response.Cancel:
                            return null;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Builds, for the skill check, each user's list of (start, end) spans and the distinct
        /// days they cover. Without a series, each user gets the template span and the days are
        /// collected once. A date-list series shares its days, so they are collected for the first
        /// user only; an every-workday series depends on each user's work days, so days are
        /// collected for every user.
        /// </summary>
        private UserEntriesTimespans CreateDateRangeUserAssociations(IEnumerable<EvroLor.UserManagement.User> users, CalendarEntry entryTemplate, CalendarEntrySerial serialOrder)
        {
            Dictionary<ulong, List<Tuple<DateTime, DateTime>>> associations = new Dictionary<ulong, List<Tuple<DateTime, DateTime>>>();
            List<DateTime> allDays = new List<DateTime>();
            bool daysCollected = false;

            // Adds each calendar day from "from" to "to" once, so Monday to Wednesday adds three
            // days. Exists is a linear scan, which makes long ranges quadratic.
            void AddDayRange(DateTime from, DateTime to)
            {
                for (DateTime day = from.Date; day <= to.Date; day = day.AddDays(1))
                {
                    if (!allDays.Exists(d => d.Date == day.Date))
                    {
                        allDays.Add(day.Date);
                    }
                }
            }

            foreach (EvroLor.UserManagement.User user in users)
            {
                // Dictionary.Add throws on a duplicate key, so each user may appear only once in
                // users.
                associations.Add(user.ID, new List<Tuple<DateTime, DateTime>>());

                if (serialOrder == null)
                {
                    associations[user.ID].Add(new Tuple<DateTime, DateTime>(entryTemplate.EntryStart, entryTemplate.EntryEnd));
                    if (!daysCollected)
                    {
                        AddDayRange(entryTemplate.EntryStart, entryTemplate.EntryEnd);
                        daysCollected = true;
                    }
                    continue;
                }

                List<DateTime> serialDays = new List<DateTime>();
                bool collectDays;

                if (serialOrder.EveryWorkDay)
                {
                    WorkDayList workDayList = Facade.Instance.GetUserWorkDays(user);
                    DateTime currDay = serialOrder.StartDate;

                    // #reps-variant
                    if (serialOrder.Repeats > 0)
                    {
                        int count = 0;
                        while (count <= serialOrder.Repeats - 1)
                        {
                            if (workDayList.WeekDays.Contains(currDay.DayOfWeek))
                            {
                                serialDays.Add(currDay);
                                count++;
                            }
                            currDay = currDay.AddDays(1);
                        }
                    }
                    // endDate-variant
                    else
                    {
                        while (currDay <= serialOrder.EndDate)
                        {
                            if (workDayList.WeekDays.Contains(currDay.DayOfWeek))
                            {
                                serialDays.Add(currDay);
                            }
                            currDay = currDay.AddDays(1);
                        }
                    }

                    collectDays = true;
                }
                else
                {
                    serialDays.AddRange(serialOrder.Dates);
                    collectDays = !daysCollected;
                }

                foreach (DateTime day in serialDays)
                {
                    DateTime entryStart, entryEnd;

                    if (this.overTimeMode)
                    {
                        entryStart = new DateTime(day.Year, day.Month, day.Day, (int)this.numFromHour.Value.Value, (int)this.numFromMinute.Value.Value, 0);
                        entryEnd = new DateTime(day.Year, day.Month, day.Day, (int)this.numToHour.Value.Value, (int)this.numToMinute.Value.Value, 0);
                    }
                    else if (this.istAuszahlung)
                    {
                        entryStart = new DateTime(day.Year, day.Month, day.Day);
                        entryEnd = new DateTime(day.Year, day.Month, day.Day);
                    }
                    else
                    {
                        entryStart = day;
                        // An entry lasts EntryLength days: length 1 ends on its start day, and
                        // length 3 ends two days later.
                        entryEnd = day.AddDays(serialOrder.EntryLength - 1);
                    }

                    associations[user.ID].Add(new Tuple<DateTime, DateTime>(entryStart, entryEnd));

                    if (collectDays)
                    {
                        AddDayRange(entryStart, entryEnd);
                    }
                }

                if (!serialOrder.EveryWorkDay)
                {
                    daysCollected = true;
                }
            }

            return new UserEntriesTimespans(allDays, associations);
        }

        /// <summary>
        /// Creates the series entries for one user, copying type, day time, caption, comment, first
        /// deputy and overtime from calEntry. Each entry may be tested for deputy collisions. With
        /// SkipsCollisions, a colliding date is dropped and an information message is queued;
        /// otherwise the user answers per entry, and Cancel returns an empty list for this user.
        /// </summary>
        private CalendarEntryList createSerialEntries(CalendarEntrySerial serialOrder, CalendarEntry entryTemplate, AbsenceUser user, bool multimode)
        {
            CalendarEntryList entries = new CalendarEntryList();

            if (serialOrder.EveryWorkDay == false)
            {
                foreach (DateTime day in serialOrder.Dates)
                {
                    DateTime entryStart;
                    DateTime entryEnd;

                    if (this.overTimeMode)
                    {
                        entryStart = new DateTime(day.Year, day.Month, day.Day, (int)this.numFromHour.Value.Value, (int)this.numFromMinute.Value.Value, 0);
                        entryEnd = new DateTime(day.Year, day.Month, day.Day, (int)this.numToHour.Value.Value, (int)this.numToMinute.Value.Value, 0);
                    }
                    else if (this.istAuszahlung)
                    {
                        entryStart = new DateTime(day.Year, day.Month, day.Day);
                        entryEnd = new DateTime(day.Year, day.Month, day.Day);
                    }
                    else
                    {
                        entryStart = day;
                        entryEnd = day.AddDays(serialOrder.EntryLength - 1);
                    }

                    CalendarEntry entry = new CalendarEntry(entryStart, entryEnd);

                    entry.OverTime = this.calEntry.GetOverTimeRichtigWerte();
                    entry.Type = this.calEntry.Type;
                    entry.EntryDayTime = this.calEntry.EntryDayTime;
                    entry.User = user;
                    entry.UserID = user.ID;
                    entry.Caption = this.calEntry.Caption;
                    entry.Comment = this.calEntry.Comment;
                    entry.Deputy = this.calEntry.Deputy;
                    // Date-list series entries are not group members.
                    entry.GroupId = 0;

                    EntryCreationWarningLevel errorLevel = EntryCreationWarningLevel.OK;
                    // Deputy collisions are only tested when the series does not ignore deputy
                    // entries; otherwise every date passes as OK.
                    if (serialOrder.IgnoresDeputyEntries == false)
                    {
                        errorLevel |= Facade.Instance.TestForDeputyCollisions(entry, user);
                    }

                    if (serialOrder.SkipsCollisions)
                    {
                        if (errorLevel == EntryCreationWarningLevel.OK)
                        {
                            entries.Add(entry);
                        }
                        else
                        {
                            ActionMessageEX action = new ActionMessageEX();
                            action.ActionType = AType.INFORMATION;
                            action.AssociatedUser = user;
                            action.dontAskTyp = ActionMessageTyp.DeputyEntryCollisionSkipResume;
                            // Overtime, payout and one-day entries get the single-date text.
                            // Longer ones get the range text, whose end date is taken from
                            // calEntry.EntryEnd.
                            if (this.overTimeMode || this.istAuszahlung || serialOrder.EntryLength <= 1)
                            {
                                action.ShortText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedOnShort"),
                                entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString());

                                action.LongText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedOn"),
                                    entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString());

                            }
                            else
                            {
                                action.ShortText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedFromToShort"),
                                entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString());

                                action.LongText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedFromTo"),
                                    entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString());
                            }

                            // Queued messages are shown by the save handler after this user is
                            // processed.
                            Facade.Instance.InsertActionInfo(action);
                        }
                    }
                    else
                    {
                        switch (entryService.EvaluateWarningLevel(errorLevel, true, false, entry, null, true, false))
                        {
                            case Response.False:
                                break;
                            case Response.OK:
                                entries.Add(entry);
                                break;
                            case Response.Cancel:
                                return new CalendarEntryList();
                        }
                    }
                }
            }
            else
            {
                // The every-workday variant takes the user's work days from their employee record.
                WorkDayList wdl = Facade.Instance.GetMitarbeiter(user.ID, false, false, false).AbsUser.WorkDays;

                DateTime currDay = serialOrder.StartDate;
                List<DateTime> workDays = new List<DateTime>();
                // #reps-variant
                if (serialOrder.Repeats > 0)
                {
                    int count = 0;
                    while (count <= serialOrder.Repeats - 1)
                    {
                        if (wdl.WeekDays.Contains(currDay.DayOfWeek))
                        {
                            workDays.Add(currDay);
                            count++;
                        }

                        currDay = currDay.AddDays(1);
                    }
                }
                // endDate-variant
                else
                {
                    while (currDay <= serialOrder.EndDate)
                    {
                        if (wdl.WeekDays.Contains(currDay.DayOfWeek))
                        {
                            workDays.Add(currDay);
                        }
                        currDay = currDay.AddDays(1);
                    }
                }

                foreach (DateTime day in workDays)
                {
                    DateTime entryStart, entryEnd;

                    if (this.overTimeMode)
                    {
                        entryStart = day;
                        entryEnd = new DateTime(day.Year, day.Month, day.Day, (int)this.numToHour.Value.Value, (int)this.numToMinute.Value.Value, 0);
                    }
                    else if (this.istAuszahlung)
                    {
                        entryStart = day;
                        entryEnd = day;
                    }
                    else
                    {
                        entryStart = day;
                        entryEnd = day.AddDays(serialOrder.EntryLength - 1);
                    }

                    CalendarEntry entry = new CalendarEntry(entryStart, entryEnd);

                    entry.OverTime = this.calEntry.GetOverTimeRichtigWerte();
                    entry.Type = this.calEntry.Type;
                    entry.EntryDayTime = this.calEntry.EntryDayTime;
                    entry.User = user;
                    entry.UserID = user.ID;
                    entry.Caption = this.calEntry.Caption;
                    entry.Comment = this.calEntry.Comment;
                    entry.Deputy = this.calEntry.Deputy;

                    EntryCreationWarningLevel errorLevel = EntryCreationWarningLevel.OK;
                    if (serialOrder.IgnoresDeputyEntries == false)
                    {
                        errorLevel |= Facade.Instance.TestForDeputyCollisions(entry, user);
                    }

                    if (serialOrder.SkipsCollisions)
                    {
                        if (errorLevel == EntryCreationWarningLevel.OK)
                        {
                            entries.Add(entry);
                        }
                        else
                        {
                            ActionMessageEX action = new ActionMessageEX();
                            action.ActionType = AType.INFORMATION;
                            action.AssociatedUser = user;
                            action.dontAskTyp = ActionMessageTyp.DeputyEntryCollisionSkipResume;
                            if (this.overTimeMode || this.istAuszahlung || serialOrder.EntryLength <= 1)
                            {
                                action.ShortText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedOnShort"),
                               entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString());

                                action.LongText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedOn"),
                                    entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString());
                            }
                            else
                            {
                                action.ShortText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedFromToShort"),
                                entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString());

                                action.LongText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGSerialEntryCreationSkippedFromTo"),
                                    entry.Type.AbsName, user.UserFullName, entry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString());
                            }

                            Facade.Instance.InsertActionInfo(action);
                        }
                    }
                    else
                    {
                        switch (entryService.EvaluateWarningLevel(errorLevel, true, false, entry, null, true, false))
                        {
                            case Response.False:
                                break;
                            case Response.OK:
                                entries.Add(entry);
                                break;
                            case Response.Cancel:
                                return new CalendarEntryList();
                        }
                    }
                }
            }

            return entries;
        }

        /// <summary>
        /// Opens the series dialog with the current time of day, start date and series. On OK it
        /// stores the series, copies the chosen time of day by ID, moves both pickers to the series
        /// start, keeps only the first user and limits user selection to one.
        /// </summary>
        private void btnSerials_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndSerialEntries dialog = new WndSerialEntries((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem, this.dtiFrom.SelectedDate.Value, this.serial);
                dialog.Owner = GetWindow(this);
                bool? res = dialog.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    this.serial = dialog.SerialEntry;

                    foreach (CalendarEntryDayTime cdt in this.TimesOfDay)
                    {
                        if (cdt.ID == ((CalendarEntryDayTime)dialog.cboTimeOfDay.SelectedItem).ID)
                        {
                            this.cboTimeOfDay.SelectedItem = cdt;
                            break;
                        }
                    }

                    // Setting the dates runs both date handlers, which reload the times of day and
                    // statuses for the new start.
                    this.dtiTo.SelectedDate = this.serial.StartDate;
                    this.dtiFrom.SelectedDate = this.serial.StartDate;
                    this.reloadFromTo();
                    SetTitle();

                    if (this.Users.Count > 1)
                    {
                        // A series is for one user only: Users is cut to the first user, and the
                        // name list and action lists are refreshed.
                        AbsenceUser firstUser = this.Users[0];
                        this.Users.Clear();
                        this.Users.Add(firstUser);
                        this.UpdateUserList();
                        UpdateActionLists();
                    }
                    this.userCountCelection = Tools.EnumSelectUnitUserTyp.ONE_USER_SELECT;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// The order matters: SetVisibleOverTimePanel sets the mode flags that reloadFromTo reads,
        /// and LoadSollarbeitsZeit runs last because it reads the time of day that LoadTimesOfDay
        /// has just rebuilt.
        /// </summary>
        private void cboAbsences_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.CreateUserDefinedFieldControls();
                this.SetVisibleOverTimePanel();
                this.reloadFromTo();
                this.LoadStatuses();
                this.UpdateDeputy();
                this.LoadTimesOfDay();
                LoadSollarbeitsZeit();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// For ZE absence days with a normal time of day, the hours picker gets the user's target
        /// working time on the start date, halved for a half day. For example, an 8-hour target
        /// gives 8 for ALL_DAY and 4 for MORNING or AFTERNOON. In every other case the picker is
        /// set to 0.
        /// </summary>
        private void LoadSollarbeitsZeit()
        {
            if (this.isZeAbsenceDays && !((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).IstOverTimeCustom)
            {
                if (((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).ID == "ALL_DAY")
                {
                    this.pickerAusZahlung.Value = Facade.Instance.GetSollArbeitsZeit(this.calEntry.User.ID, this.calEntry.EntryStart, false, this.calEntry.ID).TotalHours;
                }
                else
                {
                    this.pickerAusZahlung.Value = Facade.Instance.GetSollArbeitsZeit(this.calEntry.User.ID, this.calEntry.EntryStart, false, this.calEntry.ID).TotalHours / 2;
                }
            }
            else if (this.isZeAbsenceDays)
            {
                this.pickerAusZahlung.Value = 0;
            }
            else
            {
                this.pickerAusZahlung.Value = 0;
            }
        }

        /// <summary>
        /// Sets the three mode flags and their panels from the chosen type, tested in this order:
        /// overtime, FLEXI_CAPTION, payout, ZE absence days with the custom time, plain ZE absence
        /// days, other. At most one flag ends up true. Plain ZE absence days also cut Users to the
        /// first user. The window height is adjusted last.
        /// </summary>
        private void SetVisibleOverTimePanel()
        {
            CalendarEntryType cet = (CalendarEntryType)this.cboAbsences.SelectedItem;
            // Multi-user selection is allowed again unless a series is set; the ZE absence-day
            // branch below narrows it back to one.
            if (this.serial == null)
            {
                this.userCountCelection = Tools.EnumSelectUnitUserTyp.USERS_SELECT;
            }
            if (cet.IsOvertime)
            {
                this.lblOverTime.Visibility = Visibility.Visible;
                this.lblOverTime.Height = 30;
                this.stackOverTime.Visibility = Visibility.Visible;
                this.lblHourResult.Visibility = Visibility.Visible;
                this.lblHourResult.IsEnabled = true;
                this.lblInfo.Visibility = Visibility.Visible;
                this.lblInfo.Height = 30;
                this.txtSubject.Visibility = Visibility.Visible;
                this.overTimeMode = true;
                this.istAuszahlung = false;
                this.isZeAbsenceDays = false;
                this.stackauszahlung.Visibility = Visibility.Collapsed;
                this.txtOverTime.Text = SuiteI18N.Res("DialogCalendarEntryLblOvertime");
            }
            else if (cet.CalClass == "FLEXI_CAPTION")
            {
                this.lblOverTime.Visibility = Visibility.Collapsed;
                this.lblOverTime.Height = 0;
                this.stackOverTime.Visibility = Visibility.Collapsed;
                this.lblHourResult.Visibility = Visibility.Collapsed;
                this.lblInfo.Visibility = Visibility.Visible;
                this.lblInfo.Height = 30;
                this.txtSubject.Visibility = Visibility.Visible;
                this.overTimeMode = false;
                this.istAuszahlung = false;
                this.isZeAbsenceDays = false;
                this.stackauszahlung.Visibility = Visibility.Collapsed;
            }
            else if (cet.IstAusZahlung)
            {
                this.lblOverTime.Visibility = Visibility.Visible;
                this.lblOverTime.Height = 30;
                this.stackOverTime.Visibility = Visibility.Collapsed;
                this.stackauszahlung.Visibility = Visibility.Visible;
                this.stackauszahlung.IsEnabled = true;
                this.lblHourResult.Visibility = Visibility.Visible;
                this.lblHourResult.IsEnabled = true;
                this.lblInfo.Visibility = Visibility.Collapsed;
                this.lblInfo.Height = 0;
                this.txtSubject.Visibility = Visibility.Collapsed;
                this.lblHourResult.Text = SuiteI18N.Res("DialogCalendarEntryLblHours");
                this.txtOverTime.Text = SuiteI18N.Res("CalendarEntryClassZE_MOD_AUSZAHLUNG");
                this.overTimeMode = false;
                this.istAuszahlung = true;
                this.isZeAbsenceDays = false;
            }
            else if (cet.IsZeAbsenceDays && this.cboTimeOfDay.SelectedItem != null && ((CalendarEntryDayTime)cboTimeOfDay.SelectedItem).IstOverTimeCustom)
            {
                this.lblOverTime.Visibility = Visibility.Visible;
                this.lblOverTime.Height = 30;
                this.stackOverTime.Visibility = Visibility.Visible;
                this.lblHourResult.Visibility = Visibility.Visible;
                this.lblHourResult.IsEnabled = true;
                this.lblInfo.Visibility = Visibility.Visible;
                this.lblInfo.Height = 30;
                this.txtSubject.Visibility = Visibility.Visible;
                this.overTimeMode = true;
                this.istAuszahlung = false;
                this.isZeAbsenceDays = false;
                this.stackauszahlung.Visibility = Visibility.Collapsed;
                this.txtOverTime.Text = SuiteI18N.Res("TxtZeitraum");
            }
            else if (cet.IsZeAbsenceDays)
            {
                this.lblOverTime.Visibility = Visibility.Visible;
                this.lblOverTime.Height = 30;
                this.stackOverTime.Visibility = Visibility.Collapsed;
                this.stackauszahlung.Visibility = Visibility.Visible;
                this.stackauszahlung.IsEnabled = false;
                this.lblHourResult.Visibility = Visibility.Visible;
                this.lblHourResult.IsEnabled = false;
                this.lblInfo.Visibility = Visibility.Collapsed;
                this.lblInfo.Height = 0;
                this.txtSubject.Visibility = Visibility.Collapsed;
                this.lblHourResult.Text = SuiteI18N.Res("DialogCalendarEntryLblHours");
                this.txtOverTime.Text = SuiteI18N.Res("UberstundenEintragArt.Abfeiern");
                this.overTimeMode = false;
                this.istAuszahlung = false;
                this.isZeAbsenceDays = true;

                if (Users.Count > 1)
                {
                    // RemoveRange(1, Count - 1) keeps only the first user: with three users it
                    // removes two.
                    Users.RemoveRange(1, Users.Count - 1);
                    this.UpdateUserList();
                    UpdateActionLists();
                }
                this.userCountCelection = Tools.EnumSelectUnitUserTyp.ONE_USER_SELECT;

            }
            else
            {
                this.lblOverTime.Visibility = Visibility.Collapsed;
                this.lblOverTime.Height = 0;
                this.stackOverTime.Visibility = Visibility.Collapsed;
                this.lblHourResult.Visibility = Visibility.Collapsed;
                this.lblInfo.Visibility = Visibility.Collapsed;
                this.lblInfo.Height = 0;
                this.txtSubject.Visibility = Visibility.Collapsed;
                this.overTimeMode = false;
                this.istAuszahlung = false;
                this.isZeAbsenceDays = false;
                this.stackauszahlung.Visibility = Visibility.Collapsed;
            }

            this.SetDialogHeight();
        }

        /// <summary>
        /// Returns the IDs of the current Users. After a save this is only the last user processed.
        /// </summary>
        public List<ulong> GetSelectedUserId()
        {
            List<ulong> ids = new List<ulong>();
            foreach (var user in this.Users)
            {
                ids.Add(user.ID);
            }
            return ids;
        }

        /// <summary>
        /// Height is 455 plus the overtime label, the info label and, when there are custom fields,
        /// the panel height plus 20. For example, an overtime type with two fields gives 455 + 30 +
        /// 30 + 80 = 595.
        /// </summary>
        private void SetDialogHeight()
        {
            double d = 0d;
            if (stackForUserField.Height > 0)
            {
                d = stackForUserField.Height + 20;
            }
            this.Height = this.dialogHeight + this.lblOverTime.Height + this.lblInfo.Height + d;
        }

        /// <summary>
        /// Clears every deputy slot. Deputy becomes an empty AbsenceUser rather than null, because
        /// UpdateDeputy and the save path read Deputy.ID.
        /// </summary>
        private void btnDelDeputy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DeputyUsers.Clear();
                this.calEntry.Deputy = new AbsenceUser();
                this.calEntry.Deputy2 = null;
                this.calEntry.Deputy3 = null;
                this.calEntry.Deputy4 = null;
                this.calEntry.Deputy5 = null;
                this.txtRepresentative.Text = string.Empty;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Opens the user picker with the current IDs. On OK it removes users who were unselected,
        /// adds newly picked ones loaded through GetMitarbeiter, then refreshes the names,
        /// statuses, action lists, title and target time.
        /// </summary>
        private void btnUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndSelectUnitUsers dlg = new WndSelectUnitUsers(this.userCountCelection, Tools.EnumAbtAuswahlHierarchischVisible.Off, Tools.EnumButtonsVisible.Off, TreeViewControlTypEnum.USERS_ONLY);
                dlg.Owner = GetWindow(this);
                foreach (var user in this.Users)
                {
                    dlg.ListOfUsersId.Add(user.ID);
                }

                bool? res = dlg.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    bool contains;
                    List<ulong> deleteUsers = new List<ulong>();
                    foreach (var user in this.Users)
                    {
                        contains = false;
                        foreach (var userDialog in dlg.ListOfUsersId)
                        {
                            if (userDialog == user.ID)
                            {
                                contains = true;
                                break;
                            }
                        }
                        if (!contains)
                        {
                            deleteUsers.Add(user.ID);
                        }
                    }

                    foreach (var userId in deleteUsers)
                    {
                        foreach (var user in this.Users)
                        {
                            if (userId == user.ID)
                            {
                                // The break after Remove is needed because a List may not change
                                // while a foreach runs over it.
                                this.Users.Remove(user);
                                break;
                            }
                        }
                    }

                    foreach (var userId in dlg.ListOfUsersId)
                    {
                        contains = false;
                        foreach (var user in this.Users)
                        {
                            if (userId == user.ID)
                            {
                                contains = true;
                                break;
                            }
                        }
                        if (!contains)
                        {
                            var user = Facade.Instance.GetMitarbeiter(userId, false, false, false).AbsUser;
                            this.Users.Add(user);
                        }
                    }

                    this.UpdateUserList();
                    this.LoadStatuses();

                    UpdateActionLists();

                    SetTitle();
                    LoadSollarbeitsZeit();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Decides how many deputies must be picked: the single user's ObligatorySubstitutionNumber
        /// with 0 raised to 1, otherwise 1, and 1 whenever the deputy cut-off applies to an entry
        /// starting before today.
        /// </summary>
        private void btnRepresentative_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int deputyCount = 1;
                if (this.Users.Count == 1)
                {
                    deputyCount = this.Users[0].ObligatorySubstitutionNumber;

                    if (deputyCount == 0)
                    {
                        deputyCount = 1;
                    }
                }

                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.STOP_CALENDARENTRY_DEPUTY.Description(), true) == "1")
                {
                    if (this.calEntry.EntryStart < DateTime.Now.Date)
                    {
                        deputyCount = 1;
                    }
                }

                WndSelectUnitUsers dlg = new WndSelectUnitUsers(Tools.EnumSelectUnitUserTyp.DEPUTYS_SELECT, Tools.EnumAbtAuswahlHierarchischVisible.Off,
                            Tools.EnumButtonsVisible.Off, TreeViewControlTypEnum.ALL,
                            obligatorySelectionNumberUser: deputyCount, entry: this.calEntry);
                dlg.Owner = GetWindow(this);

                if (this.Users.Count == 1)
                {
                    // A single user's deputy group is added to the picker for the entry's date
                    // range.
                    StellvertreterGruppe stellvertreterGruppe = Facade.Instance.GetStellvertreterGruppe(this.Users[0].ID);
                    if (stellvertreterGruppe != null)
                    {
                        dlg.AddGruppeAbteilung(stellvertreterGruppe.KtxId, stellvertreterGruppe.UserID, this.calEntry.EntryStart, this.calEntry.EntryEnd);
                    }
                }
                if (this.Users.Count >= 1)
                {
                    dlg.CurentUserID = this.Users[0].ID;
                }
                dlg.ListOfUsersId = this.DeputyUsers;
                bool? res = dlg.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    // On OK the picker's list replaces DeputyUsers, and the slots are refilled
                    // from it.
                    this.DeputyUsers = dlg.ListOfUsersId;

                    // Slots 2 to 5 are cleared first, so a shorter pick leaves no stale deputies.
                    // Only the first five picked IDs are placed in slots.
                    this.calEntry.Deputy2 = null;
                    this.calEntry.Deputy3 = null;
                    this.calEntry.Deputy4 = null;
                    this.calEntry.Deputy5 = null;

                    if (dlg.ListOfUsersId.Count > 0)
                    {
                        this.calEntry.Deputy = Facade.Instance.GetMitarbeiter(dlg.ListOfUsersId[0], false, true, false).AbsUser;
                        if (dlg.ListOfUsersId.Count > 1)
                        {
                            this.calEntry.Deputy2 = Facade.Instance.GetMitarbeiter(dlg.ListOfUsersId[1], false, true, false).AbsUser;
                            if (dlg.ListOfUsersId.Count > 2)
                            {
                                this.calEntry.Deputy3 = Facade.Instance.GetMitarbeiter(dlg.ListOfUsersId[2], false, true, false).AbsUser;
                                if (dlg.ListOfUsersId.Count > 3)
                                {
                                    this.calEntry.Deputy4 = Facade.Instance.GetMitarbeiter(dlg.ListOfUsersId[3], false, true, false).AbsUser;
                                    if (dlg.ListOfUsersId.Count > 4)
                                    {
                                        this.calEntry.Deputy5 = Facade.Instance.GetMitarbeiter(dlg.ListOfUsersId[4], false, true, false).AbsUser;
                                    }
                                }
                            }
                        }
                        // Redraws the deputy text and buttons from the new slots.
                        this.UpdateDeputy();
                    }
                    else
                    {
                        // An empty pick clears Deputy to an empty AbsenceUser and blanks the text.
                        this.calEntry.Deputy = new AbsenceUser();
                        this.txtRepresentative.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Colours the deputy button by comparing the chosen count with the single user's
        /// obligatory count: equal is orange, fewer is red with a warning tooltip, more is green.
        /// </summary>
        private void SetDeputyButton()
        {
            if (this.Users.Count == 1)
            {
                if (this.DeputyUsers.Count == this.Users[0].ObligatorySubstitutionNumber)
                {
                    this.btnRepresentative.Background = System.Windows.Media.Brushes.Orange;
                    this.pathRepresentative.Data = (System.Windows.Media.Geometry)this.FindResource("StatusWarnung");
                    this.btnRepresentative.ToolTip = null;
                }
                else if (this.DeputyUsers.Count < this.Users[0].ObligatorySubstitutionNumber)
                {
                    this.btnRepresentative.Background = System.Windows.Media.Brushes.Red;
                    this.pathRepresentative.Data = (System.Windows.Media.Geometry)this.FindResource("StatusFehler");
                    this.btnRepresentative.ToolTip = SuiteI18N.Res("DialogCalendarEntryMsgObligatorischeAnzahlStellvertreter");
                }
                else
                {
                    this.btnRepresentative.Background = System.Windows.Media.Brushes.Green;
                    this.pathRepresentative.Data = (System.Windows.Media.Geometry)this.FindResource("ButtonTrue");
                    this.btnRepresentative.ToolTip = SuiteI18N.Res("DialogCalendarEntryBtnToolTipGrossereAnzahlDefiniert");
                }
            }
        }

        private void cboStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Choosing or leaving the custom time of day switches overtime mode, so the panels, the
        /// from/to layout and the target hours are all reloaded.
        /// </summary>
        private void cboTimeOfDay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.StartNachmittagEndeVormittagSichtbarSteuern();
                this.SetVisibleOverTimePanel();
                this.reloadFromTo();
                this.LoadSollarbeitsZeit();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Lays out the date fields for the current mode. Overtime, payout and ZE absence-day modes
        /// show a single "on" date, hide the to-picker and the half-day boxes, and clear those
        /// boxes. ALL_DAY shows a range. A half day shows one date but keeps the boxes' values.
        /// </summary>
        private void reloadFromTo()
        {
            if (this.overTimeMode)
            {
                this.lblFrom_On.Text = SuiteI18N.Res("DialogCalendarEntryLblOn");
                this.lblUntil.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.Visibility = Visibility.Hidden;
                this.chkEndeVormittag.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.IsChecked = false;
                this.chkEndeVormittag.IsChecked = false;
                this.dtiTo.Visibility = Visibility.Hidden;
            }
            else if (this.istAuszahlung)
            {
                this.lblFrom_On.Text = SuiteI18N.Res("DialogCalendarEntryLblOn");
                this.lblUntil.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.Visibility = Visibility.Hidden;
                this.chkEndeVormittag.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.IsChecked = false;
                this.chkEndeVormittag.IsChecked = false;
                this.dtiTo.Visibility = Visibility.Hidden;
            }
            else if (this.isZeAbsenceDays)
            {
                this.lblFrom_On.Text = SuiteI18N.Res("DialogCalendarEntryLblOn");
                this.lblUntil.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.Visibility = Visibility.Hidden;
                this.chkEndeVormittag.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.IsChecked = false;
                this.chkEndeVormittag.IsChecked = false;
                this.dtiTo.Visibility = Visibility.Hidden;
            }
            else if (((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).ID == "ALL_DAY")
            {
                this.lblFrom_On.Text = SuiteI18N.Res("DialogCalendarEntryLblFrom");
                this.lblUntil.Visibility = Visibility.Visible;
                this.chkStartNachmittag.Visibility = Visibility.Visible;
                this.chkEndeVormittag.Visibility = Visibility.Visible;
                this.dtiTo.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblFrom_On.Text = SuiteI18N.Res("DialogCalendarEntryLblOn");
                this.lblUntil.Visibility = Visibility.Hidden;
                this.chkStartNachmittag.Visibility = Visibility.Hidden;
                this.chkEndeVormittag.Visibility = Visibility.Hidden;
                this.dtiTo.Visibility = Visibility.Hidden;
            }

            // Called last, because the visibility set above decides whether it changes the
            // half-day boxes.
            this.StartNachmittagEndeVormittagSichtbarSteuern();
        }

        /// <summary>
        /// Keeps from no later than to by moving to up to from, with its handler detached so it
        /// does not run as well. It then reloads the times of day, the overtime span, the statuses
        /// and the target hours for the new start.
        /// </summary>
        private void dtiFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dtiFrom.SelectedDate.Value.Date > this.dtiTo.SelectedDate.Value.Date)
                {
                    this.dtiTo.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(this.dtiTo_SelectedDateChanged);
                    this.dtiTo.SelectedDate = this.dtiFrom.SelectedDate.Value.Date;
                    this.dtiTo.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(this.dtiTo_SelectedDateChanged);
                }

                StartNachmittagEndeVormittagSichtbarSteuern();
                LoadTimesOfDay();
                UpdateOverTime();
                LoadStatuses();
                LoadSollarbeitsZeit();

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Keeps to no earlier than from by moving from down, with its handler detached. Unlike the
        /// from handler, it does not reload statuses or target hours.
        /// </summary>
        private void dtiTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dtiFrom.SelectedDate.Value.Date > this.dtiTo.SelectedDate.Value.Date)
                {
                    this.dtiFrom.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(this.dtiFrom_SelectedDateChanged);
                    this.dtiFrom.SelectedDate = this.dtiTo.SelectedDate.Value.Date;
                    this.dtiFrom.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(this.dtiFrom_SelectedDateChanged);
                }

                StartNachmittagEndeVormittagSichtbarSteuern();
                LoadTimesOfDay();
                UpdateOverTime();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Each of the four time pickers recomputes the overtime span and its hour label.
        /// </summary>
        private void numFromHour_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateOverTime();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void numFromMinute_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateOverTime();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void numToHour_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateOverTime();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void numToMinute_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateOverTime();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// The title is set each time the window becomes visible, after the constructors and
        /// Window_Loaded have chosen the mode.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (((bool)e.NewValue) == true)
                {
                    SetTitle();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// The half-day boxes are shown only for a range of more than one day outside overtime
        /// mode. When the to-picker is Hidden, as in the single-date layouts, the boxes are left as
        /// they are.
        /// </summary>
        private void StartNachmittagEndeVormittagSichtbarSteuern()
        {
            if (this.dtiTo.Visibility == Visibility.Hidden)
            {
                return;
            }

            bool f = false;
            if (this.dtiTo.SelectedDate.HasValue)
            {
                if (this.dtiFrom.SelectedDate.HasValue)
                {
                    f = this.dtiTo.SelectedDate.Value.Date > this.dtiFrom.SelectedDate.Value.Date;
                }
            }
            if (f)
            {
                if (!this.overTimeMode)
                {
                    this.chkStartNachmittag.Visibility = Visibility.Visible;
                    this.chkEndeVormittag.Visibility = Visibility.Visible;
                    return;
                }
            }
            else
            {
                this.chkStartNachmittag.Visibility = Visibility.Collapsed;
                this.chkEndeVormittag.Visibility = Visibility.Collapsed;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// The save command's availability, and the save button's tooltip, come from
        /// IsVisibleButtonsForSave.
        /// </summary>
        private void CalendarEntrySpeichern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsVisibleButtonsForSave();
        }

        /// <summary>
        /// Set just before the dialog closes after a save, for callers to read.
        /// </summary>
        public bool isSaved;

        /// <summary>
        /// Saves the form for every user. It reads the form, refuses zero-minute overtime, payout
        /// and ZE absence-day entries, logs, and gives a multi-user single entry a new group ID.
        /// Then, for each user, it deep-clones calEntry, sets the user and the matching entry ID,
        /// asks CheckCalenderEntryPrio how to store it, saves, and shows the queued messages. The
        /// dialog closes when the last save succeeded or several users were involved.
        /// </summary>
        private void CalendarEntrySpeichern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                bool allSaved = false;
                // Passed to the saves as isAlwaysAllowed.
                bool ignoreReason = true;

                using (var w = new WaitCursor())
                {
                    Facade.Instance.ClearActionMessageList();
                    this.ReadFormulaDaten();
                }

                // For example, an overtime span of 09:00–09:00 gives 0 minutes, so the save stops
                // with an information message.
                if (this.overTimeMode && calEntry.OverTimeMinutes == 0)
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("DialogCalendarEntryMsgUeberstundenIstNull"),
                        SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (this.istAuszahlung && calEntry.OverTimeMinutes == 0)
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("DialogCalendarEntryMsgAuszahlungIstNull"),
                        SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (this.isZeAbsenceDays && calEntry.OverTimeMinutes == 0)
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("DialogCalendarEntryMsgAuszahlungIstNull"),
                        SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                this.entryService = new CalendarEntryLocalService();

                // A copy is taken because the loop below overwrites Users with one user at a time.
                var tmpUsers = new List<AbsenceUser>(Users);

                string logString = string.Empty;
                foreach (var user in tmpUsers)
                {
                    logString += user.ID.ToString() + ";";
                }
                if (logString.Length > 0)
                {
                    logString = logString.Substring(0, logString.Length - 1);
                }

                // Cuts the trailing ";" from the deputy IDs for the log line.
                if (this.depLogIDs.Length > 0)
                {
                    this.depLogIDs = this.depLogIDs.Substring(0, this.depLogIDs.Length - 1);
                }

                AppLogManager.Info(string.Format("CalendarEntry, StartSave, ID({0}), UserIds({1}), startDate({2}), endDate({3}), Typ({4}), Save to Status({5}), DeputyIds({6}), priority({7}))", this.calEntry.ID, logString,
                    this.calEntry.EntryStart.ToShortDateString(), this.calEntry.EntryEnd.ToShortDateString(), this.calEntry.Type.AbsName,
                    ((CalendarEntryChange)this.cboStatus.SelectedItem).ChangeID, this.depLogIDs, this.calEntry.Type.prioritaet), LogAppModul.GUI);

                var isMultiUser = tmpUsers.Count > 1;
                // A single entry saved for several users becomes a group: a new group ID is stored
                // on calEntry and the mode switches to Group.
                if (this.entryEditTyp == EdityTyp.Entry && tmpUsers.Count > 1)
                {
                    using (var w = new WaitCursor())
                    {
                        this.calEntry.GroupId = Facade.Instance.SetNewCalendarEntryGroup();
                    }
                    this.entryEditTyp = EdityTyp.Group;
                }

                var loopOver = new List<AbsenceUser>();

                // A group save walks the change, add and delete lists. Other modes walk Users as
                // it stands.
                if (this.entryEditTyp == EdityTyp.Group)
                {
                    loopOver.AddRange(this.changeUserList);
                    loopOver.AddRange(this.addUserList);
                    loopOver.AddRange(this.deleteUserList);
                }
                else
                {
                    loopOver.AddRange(this.Users);
                }

                foreach (var user in loopOver)
                {
                    if (this.dontAsk == null)
                    {
                        break;
                    }

                    // Each user gets a deep clone, so the user and ID set below do not change the
                    // template for the next user.
                    CalendarEntry ce = this.calEntry.DeepClone();

                    // Users is narrowed to this one user because SaveCalendarEntry builds its
                    // requests from this.Users.
                    this.Users.Clear();
                    this.Users.Add(user);
                    ce.User = user;
                    ce.UserID = user.ID;

                    // Kept and removed group members get their existing entry ID from the group
                    // list; added users get ID 0 and are created new.
                    if (this.changeUserList.Any(c => c.ID == user.ID))
                    {
                        if (this.entryEditTyp == EdityTyp.Group)
                        {
                            foreach (var groupEntry in this.calendarEntryGropuList)
                            {
                                if (groupEntry.UserID == user.ID)
                                {
                                    ce.ID = groupEntry.ID;
                                    break;
                                }
                            }
                        }
                    }
                    else if (this.addUserList.Any(c => c.ID == user.ID))
                    {
                        ce.ID = 0;
                    }
                    else if (this.deleteUserList.Any(c => c.ID == user.ID))
                    {
                        if (this.entryEditTyp == EdityTyp.Group)
                        {
                            foreach (var groupEntry in this.calendarEntryGropuList)
                            {
                                if (groupEntry.UserID == user.ID)
                                {
                                    ce.ID = groupEntry.ID;
                                    break;
                                }
                            }
                        }
                    }

                    EnumCheckCalenderEntryPrio evalCalenderEntry;
                    // A series is never checked for priority and always goes through the
                    // non-serial reload path.
                    if (this.entryEditTyp == EdityTyp.Serie)
                    {
                        evalCalenderEntry = EnumCheckCalenderEntryPrio.SaveOnlyAndReloadNonSerial;
                    }
                    else
                    {
                        evalCalenderEntry = this.entryService.CheckCalenderEntryPrio(ce);
                    }

                    switch (evalCalenderEntry)
                    {
                        // The check's OK answers (every go_* but go_stop) save as DirectSave.
                        case EnumCheckCalenderEntryPrio.go_on:
                        case EnumCheckCalenderEntryPrio.go_add:
                        case EnumCheckCalenderEntryPrio.go_add_new:
                        case EnumCheckCalenderEntryPrio.go_add_pending:
                        case EnumCheckCalenderEntryPrio.go_change_pending:
                        case EnumCheckCalenderEntryPrio.go_möte:
                        case EnumCheckCalenderEntryPrio.go_mötte:
                        case EnumCheckCalenderEntryPrio.DirectSave:
                        {
                            allSaved = SaveCalendarEntry(ce, false, true, ignoreReason);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.SaveOnlyAndReloadNonSerial:
                        {
                            // A single entry saved this way leaves its series and its group: the
                            // series link is cleared in storage and the group ID on the clone.
                            if (this.entryEditTyp == EdityTyp.Entry)
                            {
                                if (ce.SerialID > 0)
                                {
                                    ce.SerialID = 0;
                                    using (var w = new WaitCursor())
                                    {
                                        ce.BeatragtStatus = "CHANGE";
                                        Facade.Instance.SetCalendarEntrySerialID(ce, 0);
                                    }
                                }
                                if (ce.GroupId > 0)
                                {
                                    ce.GroupId = 0;
                                }
                            }

                            if (this.entryEditTyp == EdityTyp.Serie)
                            {
                                // Each stored series entry is written with CHANGE, using that
                                // entry's ID and dates on the clone. allSaved becomes true after
                                // the first write.
                                foreach (var entry in this.calendarEntrySerialList)
                                {
                                    string lastAction = "";
                                    ce.ID = entry.ID;
                                    ce.EntryStart = entry.EntryStart;
                                    ce.EntryEnd = entry.EntryEnd;
                                    ce.User = user;
                                    using (var w = new WaitCursor())
                                    {
                                        Facade.Instance.SetCalendarEntry(ce, "CHANGE", ref lastAction, true, false,
                                            "", null, ignoreReason);
                                    }
                                    allSaved = true;
                                }
                            }
                            else
                            {
                                ce.BeatragtStatus = "CHANGE";
                                allSaved = this.entryService.ChangeCalendarEntry(ce);
                            }
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.UserChangeOrgUnit:
                        {
                            allSaved = SaveCalendarEntry(ce, false, true, ignoreReason);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.SaveOnlyAndReloadUserChangeOrgUnit:
                        {
                            allSaved = this.entryService.ChangeCalendarEntry(ce);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.WarningOucChangeDeputy:
                        {
                            allSaved = SaveCalendarEntry(ce, false, true, ignoreReason);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.SaveOnlyAndReloadWarningDeputy:
                        {
                            allSaved = this.entryService.ChangeCalendarEntry(ce);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.SaveReloadSerialRelation:
                        {
                            allSaved = this.entryService.ChangeCalendarEntry(ce);
                            break;
                        }
                        case EnumCheckCalenderEntryPrio.None:
                        {
                            //nothing to do
                            break;
                        }
                    }
                    // After each user, queued messages are fetched, those the user chose not to be
                    // asked about again are skipped, and the rest are shown with their don't-ask
                    // choices stored.
                    List<ActionMessageEX> actionLst;
                    using (var w = new WaitCursor())
                    {
                        actionLst = Facade.Instance.GetLastActionInfo();
                        this.entryService.SkipDontAsk(actionLst);
                    }

                    if (actionLst != null)
                    {
                        if (actionLst.Any())
                        {
                            WndActionMessages winMessages = new WndActionMessages(actionLst);
                            winMessages.SetTitle(ce);
                            winMessages.SetShowSkipQuestions(ce);
                            winMessages.Owner = GetWindow(this);
                            winMessages.ShowDialog();
                            this.entryService.UpdateDontAsk(winMessages.newDontAsk);
                        }
                    }
                }

                // weitere Anliegen zu Meldungen bei mehr als einem Benutzer
                List<ActionMessageEX> actionLstX;
                // A second round picks up messages queued after the loop. With several users, a
                // message list with OK/Abort buttons is not shown.
                using (var w = new WaitCursor())
                {
                    actionLstX = Facade.Instance.GetLastActionInfo();
                    this.entryService.SkipDontAsk(actionLstX);
                }

                if (actionLstX != null)
                {
                    if (actionLstX.Any())
                    {
                        WndActionMessages winMessages = new WndActionMessages(actionLstX);
                        if (!isMultiUser || winMessages.Buttons != ButtonLayout.OkAbort)
                        {
                            winMessages.SetTitle(this.calEntry);
                            winMessages.SetShowSkipQuestions(this.calEntry);
                            winMessages.Owner = GetWindow(this);
                            winMessages.ShowDialog();
                            this.entryService.UpdateDontAsk(winMessages.newDontAsk);
                        }
                    }
                }


                // Several users close the dialog even when the last save returned false.
                if (allSaved || isMultiUser)
                {
                    this.isSaved = true;
                    this.IsSavedSomething = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Erasing is only possible while a series is set.
        /// </summary>
        private void CalendarSerialEntryErase_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.serial != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void CalendarSerialEntryErase_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Drops the series and allows selecting several users again; the title switches
                // back to a single or group entry.
                this.serial = null;
                this.userCountCelection = Tools.EnumSelectUnitUserTyp.USERS_SELECT;
                SetTitle();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Benutzerdefinierte Felder auslesen
        /// </summary>
        private Dictionary<CustomField, string> ReadUserDefinedFields(ObservableCollection<FeldBenutzerdefiniert> userDefinedFields, out EntryCreationWarningLevel udfLevel)
        {
            // Empty text and list fields queue a message. Mandatory ones are errors and set the
            // level to FORBIDDEN; optional ones are warnings that raise OK to BOOKING_CAN_CONTINUE
            // but never lower FORBIDDEN. Numeric fields are not checked. Every field's Value goes
            // into the result.
            udfLevel = EntryCreationWarningLevel.OK;
            Dictionary<CustomField, string> udfDict = new Dictionary<CustomField, string>();
            foreach (FeldBenutzerdefiniert udf in userDefinedFields)
            {
                if (udf.UDFClass == "TEXT" || udf.UDFClass == "LISTVALUE")
                {
                    if (String.IsNullOrWhiteSpace(udf.Value))
                    {
                        ActionMessageEX action = new ActionMessageEX();
                        action.AssociatedUser = this.loggedUser;
                        action.ShortText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGUserFieldUnset"), udf.Name);
                        action.LongText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGUserFieldUnset"), udf.Name);
                        action.dontAskTyp = ActionMessageTyp.CalendarEntryUserInputSkip;
                        if (udf.IsMandatory)
                        {
                            action.ActionType = AType.Error;
                            udfLevel = EntryCreationWarningLevel.FORBIDDEN;
                        }
                        else
                        {
                            action.ActionType = AType.Warn;
                            if (udfLevel != EntryCreationWarningLevel.FORBIDDEN)
                            {
                                udfLevel = EntryCreationWarningLevel.BOOKING_CAN_CONTINUE;
                            }
                        }
                        Facade.Instance.InsertActionInfo(action);
                    }
                }
                // Each field object is the key, so one field list holds no duplicate keys.
                udfDict.Add(udf, udf.Value);
            }
            return udfDict;
        }

        /// <summary>
        /// Copies the form into calEntry. Dates come from the pickers as whole days. Overtime mode
        /// then replaces them with the clock span and derives the day time. Payout uses
        /// overTimeFrom and overTimeTo with hours from the picker. ZE absence days end on their
        /// start day. The type, and the requested status when it changed, are set last.
        /// </summary>
        private void ReadFormulaDaten()
        {
            // Cleared first, so the flag is only true when overtime mode sets it below.
            calEntry.IstOverTimeCustom = false;
            if (this.dtiFrom.SelectedDate.HasValue)
            {
                this.calEntry.EntryStart = this.dtiFrom.SelectedDate.Value.Date;
            }
            if (this.dtiTo.SelectedDate.HasValue)
            {
                this.calEntry.EntryEnd = this.dtiTo.SelectedDate.Value.Date;
            }
            // Requires both check boxes to hold a value; IsChecked.Value throws on an
            // indeterminate state.
            this.calEntry.StartNachmittag = this.chkStartNachmittag.IsChecked.Value;
            this.calEntry.EndVormittag = this.chkEndeVormittag.IsChecked.Value;
            this.calEntry.Caption = this.txtSubject.Text.Trim();
            this.calEntry.Comment = this.txtComment.Text.Trim();

            if (this.overTimeMode)
            {
                this.calEntry.EntryStart = this.overTimeFrom;
                this.calEntry.EntryEnd = this.overTimeTo;
                // The span in minutes, so 09:30–12:00 gives 150.
                this.calEntry.OverTime = Convert.ToInt32(this.overTimeTo.Subtract(this.overTimeFrom).TotalMinutes);

                DateTime middDayDate = new DateTime(this.calEntry.EntryStart.Year, this.calEntry.EntryStart.Month, this.calEntry.EntryStart.Day, 12, 0, 0);
                TimeSpan v1 = middDayDate - this.overTimeFrom;
                TimeSpan v2 = this.overTimeTo - middDayDate;

                CalendarEntryDayTime cdt;
                // Up to 360 minutes counts as a half day: AFTERNOON when the span reaches at least
                // as far past noon as it starts before it. For example, 09:00–12:30 has v1 = 3 h
                // and v2 = 0.5 h, giving MORNING; 11:00–15:00 has v1 = 1 h and v2 = 3 h, giving
                // AFTERNOON. Longer spans count as ALL_DAY.
                if (this.calEntry.OverTimeMinutes <= 360)
                {
                    if (v1 <= v2)
                    {
                        string txtNachmittag = SuiteI18N.Res("CalendarEntryDayTimeAFTERNOON");
                        cdt = new CalendarEntryDayTime("AFTERNOON", txtNachmittag);
                    }
                    else
                    {
                        string txtVormittag = SuiteI18N.Res("CalendarEntryDayTimeMORNING");
                        cdt = new CalendarEntryDayTime("MORNING", txtVormittag);
                    }

                    this.calEntry.EntryDayTime = cdt;
                }
                else
                {
                    string txtGanzerTag = SuiteI18N.Res("CalendarEntryDayTimeALL_DAY");
                    cdt = new CalendarEntryDayTime("ALL_DAY", txtGanzerTag);

                    this.calEntry.EntryDayTime = cdt;
                }


                // The custom time of day on a ZE absence-day type marks the entry as custom
                // overtime, which ValidateZETyp lets span time.
                if (((CalendarEntryType)this.cboAbsences.SelectedItem).IsZeAbsenceDays && ((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).IstOverTimeCustom)
                {
                    this.calEntry.IstOverTimeCustom = true;
                }
            }
            else if (this.istAuszahlung)
            {
                this.calEntry.EntryStart = this.overTimeFrom;
                this.calEntry.EntryEnd = this.overTimeTo;
                if (this.pickerAusZahlung.Value.HasValue)
                {
                    // Picker hours become minutes: 1.5 gives 90.
                    this.calEntry.OverTime = (int)System.TimeSpan.FromHours(this.pickerAusZahlung.Value.Value).TotalMinutes;
                }
            }
            else if (this.isZeAbsenceDays)
            {
                // ZE absence days always end on their start day, whatever the to-picker shows.
                this.calEntry.EntryEnd = this.calEntry.EntryStart;
                if (this.pickerAusZahlung.Value.HasValue)
                {
                    this.calEntry.OverTime = (int)System.TimeSpan.FromHours(this.pickerAusZahlung.Value.Value).TotalMinutes;
                }
                this.calEntry.EntryDayTime = (CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem;
            }
            else
            {
                // Ordinary types carry no overtime minutes and take the selected day time.
                this.calEntry.OverTime = 0;
                this.calEntry.EntryDayTime = (CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem;
            }
            this.calEntry.Type = (CalendarEntryType)this.cboAbsences.SelectedItem;

            // The requested status is only set when it differs from the current one, so an
            // unchanged status keeps the "CHANGE" set when the entry was loaded.
            if (this.calEntry.ActualStatus != ((CalendarEntryChange)this.cboStatus.SelectedItem).ChangeID)
            {
                this.calEntry.BeatragtStatus = ((CalendarEntryChange)this.cboStatus.SelectedItem).ChangeID;
            }
        }

        /// <summary>
        /// Asks for confirmation on new entries only. A series needs a Yes to its entry count, and
        /// a non-sickness entry starting today or earlier needs a Yes to the past-date question. In
        /// group mode that question uses QuestionsBox and its answer is kept in previousAnswer, so
        /// AllOK accepts and Cancel refuses all remaining users without asking again.
        /// </summary>
        private bool CheckCalendarEntry(CalendarEntry calEntryToSave)
        {
            bool isSave = true;

            //Meldung im Zukunftsfall, wann der Benutzer etwas in der Vergangenheit (Resturlaub muss gebucht werden) anlegt
            if (this.IsNewEntry)
            {
                // The series question does not stop the past-date question: both can be shown, and
                // either No refuses the save.
                if (this.serial != null)
                {
                    if (System.Windows.MessageBox.Show(
                       string.Format(SuiteI18N.Res("DialogCalendarEntryMsgForCreatedSerializationEntrys"), this.serial.Dates.Count, Environment.NewLine),
                       SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        isSave = false;
                    }
                }
                if (!calEntryToSave.Type.IsSickness)//  Meldung naturlich nur, wenn keine Krankmeldung!
                {
                    if (calEntryToSave.EntryStart.Date <= DateTime.Now.Date)
                    {
                        string caption = SuiteI18N.Res("UMTitleSuite");
                        string defaultScreenMessage;
                        // The logged user's own entry and someone else's entry get different
                        // texts; the second names the user.
                        if (calEntryToSave.UserID == Facade.Instance.GetLoggedUser().ID)
                        {
                            defaultScreenMessage = string.Format(SuiteI18N.Res("DialogCalendarEntryLblCreateEntryInThePast"), Environment.NewLine);
                        }
                        else
                        {
                            defaultScreenMessage = string.Format(SuiteI18N.Res("DialogCalendarEntryLblCreateEntryInThePast2"), Environment.NewLine,
                                calEntryToSave.User.UserFullName);
                        }

                        if (this.entryEditTyp == EdityTyp.Group)
                        {
                            if (this.previousAnswer != AnswerQuestions.AllOK && this.previousAnswer != AnswerQuestions.Cancel)
                            {
                                QuestionsBox qb = new QuestionsBox(caption, defaultScreenMessage);
                                qb.IsOkVisible = true;
                                qb.IsAllOkVisible = true;
                                qb.IsNoVisible = true;
                                qb.IsCancelVisible = true;
                                qb.Owner = GetWindow(this);
                                qb.ShowDialog();
                                this.previousAnswer = qb.Answer;
                            }

                            // NO and Cancel refuse this user. NO and OK ask again for the next
                            // user, and AllOK does not.
                            if (this.previousAnswer == AnswerQuestions.NO || this.previousAnswer == AnswerQuestions.Cancel)
                            {
                                isSave = false;
                            }
                        }
                        else
                        {
                            if (System.Windows.MessageBox.Show(defaultScreenMessage, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                isSave = false;
                            }
                        }
                    }
                }
            }

            return isSave;
        }
    }
}
