/*
 * Fills a day-by-row cell cache on dataGridPanel with calendar entries, deputy entries, work-day,
 * holiday and shift data, tooltip text and comment markers, and counts available staff per
 * department cell. Approve, disapprove and cancel requests go through Facade.Instance for one
 * entry or for every entry of a group or series; the facade's action messages are shown and a
 * GridReloadDispatcher reload follows. Two bottom lists of pending and all entries are filtered by
 * entry type and date range, and selecting an item marks its cells in the grid. Loaded settings
 * steer the drawing, and pane sizes and states are stored per user.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.BO;
using EvroLor.Utils.Data.Utils;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Interface;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using CalendarDateRange = EvroLor.Utils.CalendarDateRange;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaction logic for MasterTabUM.xaml
    /// </summary>
    public partial class MasterTabUM : UserControl, IAbteilungenTree
    {
        #region Private Felder

        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor. Most members dereference
        /// it without a null check, so the control expects to live inside a MainWindow. The visible
        /// range (startDate/endDate), the logged user, the search box and the masterTabUM reference
        /// used by several reloads all come from it.
        /// </summary>
        public MainWindow mainWindow;

        /// <summary>
        /// Set by LoadGlobalParameter from the user setting or its default. SetGUI and
        /// SetMitarbeiterInformationenenPanel read it to show the employee info panel with its
        /// remembered row height, or to collapse the panel and set that row to zero height.
        /// SetmitarbeiterInformationenenUserId records clicked rows only while it is true.
        /// </summary>
        public bool ShowMitarbeiterInformationenenVisible = false;

        /// <summary>
        /// Id of the employee chosen for the info panel. Null means no choice, which collapses the
        /// panel in SetMitarbeiterInformationenenPanel. It is set from a clicked employee row and
        /// cleared again by ResetToNewLoginUser.
        /// </summary>
        public ulong? mitarbeiterInformationenenUserId = null;

        /// <summary>
        /// Id of the entry selected in whichever bottom list changed last. Both selection handlers
        /// reset it to 0 first and set it only when an item is selected. The button and menu
        /// handlers pass it to the action methods, which return at once for 0, so a click with
        /// nothing selected does nothing.
        /// </summary>
        private ulong selectionEntryId;

        /// <summary>
        /// Filled by LoadAllProjects. CreateMultiToolTip filters it when a user's ActualProjects is
        /// still null, so with showProjects on, LoadAllProjects has to run before the cache is
        /// built.
        /// </summary>
        private DateListCollection AllProjects;

        /// <summary>
        /// Read from a global parameter in LoadGlobalParameter; a null, empty or blank value is
        /// replaced by string.Empty.
        /// </summary>
        private string feiertageKurzbezeichnung;

        /// <summary>
        /// True only when the global parameter is exactly "1". The pending and all-entries lists
        /// pass it to the deputy-approval checks that decide whether a status is labelled as a
        /// deputy request.
        /// </summary>
        public bool deputyApprovals;

        public bool showPersonalNr = false;

        public bool showSubstitutions = false;

        public bool showAvailability;

        /// <summary>
        /// Whether pending entries make an employee unavailable in RefreshAvailabilityForAll; for
        /// half-day entries calcHalfDaysAvailability must be on as well.
        /// </summary>
        private bool calcApplicatedAvailability = false;

        /// <summary>
        /// Whether half-day entries make an employee unavailable in RefreshAvailabilityForAll. A
        /// completed half day needs only this flag; a pending half day needs this flag and
        /// calcApplicatedAvailability.
        /// </summary>
        private bool calcHalfDaysAvailability = false;

        public bool markEntryAndExpiry;

        /// <summary>
        /// Holds the inverse of the show-description setting: LoadGlobalParameter stores the
        /// negated parsed value, so a stored "True" gives false here and labels stay visible.
        /// </summary>
        public bool bHideEntryLabels;

        public bool isFullOrgUnitPath;

        /// <summary>
        /// Property path and direction shared by both bottom lists. A header click takes the path
        /// from the column's Tag and re-sorts only the list that owns the header.
        /// </summary>
        private string sortBy;

        private ListSortDirection sortDir;

        /// <summary>
        /// The header that currently carries the sort arrow, shared by both lists. Any header click
        /// first removes the adorner from this one, so at most one arrow is shown across the two
        /// lists.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;

        private SortAdorner listViewSortAdorner = null;

        /// <summary>
        /// Width restored when the left pane is shown again. It is only updated from positive
        /// widths (when hiding and after a drag) and starts from the setting or 290 in SetGUI, so
        /// showing the pane again does not restore a zero width.
        /// </summary>
        private double LetzteBreiteDerRessourcenGrids;

        /// <summary>
        /// Height restored when the bottom pane is shown again. It is kept positive the same way
        /// and defaults to 180 in SetGUI.
        /// </summary>
        private double LetzteHoeheDerOffenenEintraegeGrids;

        /// <summary>
        /// Height of the info-panel row in the department area, default 300. It is applied whenever
        /// the panel is shown and updated after a splitter drag that ends above zero.
        /// </summary>
        private double LetzteHoeheAbteilungGridHeight;

        private string IsDeputylongLabel;

        private string IsDeputyshortLabel;
        public bool isStopWorkerFillHistorischeArbeitszeiten = false;

        /// <summary>
        /// btnSearch_Click reloads only while this is true, and both search handlers reset it to
        /// false after their reload.
        /// </summary>
        public bool txtSearchIsChanged;

        /// <summary>
        /// Set only when the respective global parameter is exactly "1"; any other value leaves the
        /// flag false.
        /// </summary>
        private bool istVorrangFeiertage;
        private bool istVorrangSonntag;

        private Color LineColorDefault = (Color)ColorConverter.ConvertFromString("#AAAAAA");

        private Color FreeDayColorDefault = Colors.LemonChiffon;

        private Color WorkDayColorDefault = Colors.Beige;

        private Color SelectionLineColorDefault = Colors.Blue;

        private bool showProjects = true;

        /// <summary>
        /// With true, RefreshAvailabilityForShownUnits adds each department's own count to every
        /// ancestor. With false, isSummingAvailabilityToRoot decides whether the count goes to the
        /// root row (ContextId 0) alone or nowhere.
        /// </summary>
        private bool isHierarchicalAvailabilitySumming = true;

        private bool isSummingAvailabilityToRoot = true;

        private bool showBirthdays = true;

        private bool showJubilees = true;

        public bool showCommentMarkers = true;

        /// <summary>
        /// True means the left pane is shown; the next field does the same for the bottom pane.
        /// SetGUI loads both from user settings, and SetButtonForAllGridSplitters picks the
        /// combined button's icon from the pair.
        /// </summary>
        private bool SplitterAllStateLeft = true;

        private bool SplitterAllStateBottom = true;

        #endregion Private Felder

        #region Offentliche Eigenschaften

        /// <summary>
        /// Checked when the control becomes visible: while true, the department tree is configured
        /// and the grid is loaded with ReloadTyp.FirstLoad instead of NewLogin.
        /// </summary>
        public bool isErsteStart { get; set; } = true;

        /// <summary>
        /// Set by ResetToNewLoginUser and cleared after the visibility handler has rebuilt the
        /// layout and reloaded the grid for the new user.
        /// </summary>
        public bool isLoginNewUser { get; set; } = true;
        /// <summary>
        /// Visible range of the timeline, read live from the main window on every access. The day
        /// loops here stop before endDate, while the list date filters accept values equal to
        /// endDate.
        /// </summary>
        public DateTime startDate { get { return mainWindow.EntryStartDate; } }

        public DateTime endDate { get { return mainWindow.EntryEndDate; } }
        public int colCount { get; set; }
        public int rowCount { get; set; }
        public List<int> yearsInCache = new List<int>();
        public List<int> newYearsinCache = new List<int>();

        /// <summary>
        /// Look-back window in days for the bottom lists. When a logged user with a non-zero id
        /// holds UM_SeeEntriesInPast, entries starting before today minus Math.Abs of this value
        /// are skipped. With 30, an entry that started 31 days ago is left out.
        /// </summary>
        private int iMaxDaysBack = 30;

        private string LabelCultureBirthday { get; set; }

        private string LabelCultureEntryDate { get; set; }

        private string LabelCultureAnniversary { get; set; }

        /// <summary>
        /// Localised labels set by LoadCultureLabels and concatenated into cell tooltips. They stay
        /// null until that method has run.
        /// </summary>
        public string LabelKommentar { get; set; }

        public string labelSchichten { get; set; }

        public string LabelStellvertreter { get; set; }

        #endregion Offentliche Eigenschaften

        #region Properties

        /// <summary>
        /// Synchronisiert die Sprache
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            // No backing field. The getter reports the main window's mode, while the setter only
            // pushes the value to the Visibility of every ButtonLanguageEdit among the logical
            // children. Reading the property therefore need not return the last value set.
            get
            {
                return this.mainWindow.IsLanguageEditMode;
            }
            set
            {
                foreach (ButtonLanguageEdit b in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    b.Visibility = value;
                }
            }
        }

        #endregion Properties

        public MasterTabUM()
        {
            InitializeComponent();
            // The main window must be fetched before the next line, whose right-hand side reads
            // its IsLanguageEditMode. The as-cast yields null if the application's main window is
            // not a MainWindow.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
        }

        /// <summary>
        /// Check items behind lstvAbsences. SetAbsencesList rebuilds them, and
        /// RefreshFilterEntryLists copies the checked ones into FilterEntryTypes.
        /// </summary>
        private ObservableCollection<CalendarEntryTypeCheckItem> listCalendarEntryTypes = new ObservableCollection<CalendarEntryTypeCheckItem>();

        /// <summary>
        /// Unfiltered pending entries built by FillPendingListInBottomList.
        /// RefreshListPendingCalendarEntryForBinding filters them into the bound collection below.
        /// </summary>
        private List<Evrolor.Common.CalendarEntryLight> listPendingCalendarEntry = new List<Evrolor.Common.CalendarEntryLight>();

        public ObservableCollection<Evrolor.Common.CalendarEntryLight> listPendingCalendarEntryForBinding = new ObservableCollection<Evrolor.Common.CalendarEntryLight>();

        /// <summary>
        /// Accumulated by FillAllCalendarEntryInBottomList with one item per entry Id. Nothing in
        /// this class clears it, so entries from earlier cache loads stay in it.
        /// </summary>
        public List<Evrolor.Common.CalendarEntryLight> listAllCalendarEntry = new List<Evrolor.Common.CalendarEntryLight>();

        public ObservableCollection<Evrolor.Common.CalendarEntryLight> listAllCalendarEntryForBinding = new ObservableCollection<Evrolor.Common.CalendarEntryLight>();

        /// <summary>
        /// Checked entry types. An empty list means no type filter in both list refreshes.
        /// </summary>
        private List<EvroLor.Utils.CalendarEntryType> FilterEntryTypes = new List<EvroLor.Utils.CalendarEntryType>();

        private List<CalendarEntry> currentViewEntries = new List<CalendarEntry>();

        /// <summary>
        /// Entries checked in the active bottom list. While it is non-empty, isSyncOk is false and
        /// the fill and refresh methods of the bottom lists return early, so a reload does not
        /// rebuild the lists and reset the user's checks.
        /// </summary>
        public List<Evrolor.Common.CalendarEntryLight> SyncList = new List<Evrolor.Common.CalendarEntryLight>();
        private bool isSyncOk = true;

        #region Offentliche Methoden

        /// <summary>
        /// "Don't ask again" answers keyed by message type, shared by every entry of one group or
        /// series operation. Each action starts with a new empty dictionary. UpdateDontAsk merges
        /// dialog answers into it and may set it to null, which makes SkipDontAsk drop every later
        /// message and makes the cancel loops skip their remaining entries.
        /// </summary>
        private Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response> dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();

        /// <summary>
        /// Removes from the list, in place, every message whose type already has a stored answer,
        /// so the next dialog shows only new questions. With a null dictionary the whole list is
        /// cleared and false returned. Meeting a message whose stored answer is YesToAll returns
        /// false at once and leaves the list as it was. The callers here ignore the result and look
        /// only at what remains in the list.
        /// </summary>
        private bool SkipDontAsk(List<ActionMessageEX> actions)
        {
            if (dontAsk == null)
            {
                actions.Clear();
                return false;
            }

            // Matches are collected first and removed in a second loop, because removing from a
            // List<T> while a foreach enumerates it throws InvalidOperationException.
            List<ActionMessageEX> removeAction = new List<ActionMessageEX>();
            foreach (ActionMessageEX action in actions)
            {
                if (dontAsk.Keys.Contains(action.dontAskTyp))
                {
                    if (dontAsk[action.dontAskTyp] == Response.YesToAll)
                    {
                        return false;
                    }
                    else if (dontAsk.ContainsKey(action.dontAskTyp))
                    {
                        removeAction.Add(action);
                    }
                }
            }
            foreach (ActionMessageEX action in removeAction)
            {
                actions.Remove(action);
            }
            return true;
        }

        /// <summary>
        /// Merges the answers from the last WndActionMessages dialog. A type that already has an
        /// answer keeps it, even when a later dialog answers that type differently. A null argument
        /// sets dontAsk to null. The result is true on both paths.
        /// </summary>
        private bool UpdateDontAsk(Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response> newDontAsk)
        {
            if (newDontAsk == null)
            {
                dontAsk = null;
                return true;
            }
            foreach (var action in newDontAsk.Keys)
            {
                if (!dontAsk.Keys.Contains(action))
                {
                    dontAsk.Add(action, newDontAsk[action]);
                }
            }
            return true;
        }

        public void PropertiesSelected(ulong entryId)
        {
            // Modal properties window owned by this control's window, so it stays above that
            // window and blocks it until closed.
            WndEntryProperties f = new WndEntryProperties(entryId);
            f.Owner = Window.GetWindow(this);
            f.ShowDialog();
        }

        /// <summary>
        /// Records the deputy's approval of an entry, passing isAlwaysAllowed: false to the facade.
        /// The message dialog and the grid reload follow only when SetCalendarEntry returns a value
        /// above 0.
        /// </summary>
        public void DeputyAccept(ulong entryId)
        {
            if (entryId == 0)
            {
                return;
            }
            string error = "";

            CalendarEntry entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
            var b = QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, CalendarEntryChangeTypes.DEPUTYAPPROVAL, ref error, isAlwaysAllowed: false);
            if (b > 0)
            {
                var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                if (actions.Any())
                {
                    WndActionMessages dlg = new WndActionMessages(actions);
                    dlg.Owner = Window.GetWindow(this);
                    dlg.ShowDialog();
                }

                List<ulong> l = new List<ulong>();
                l.Add(entry.User.ID);

                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                }
            }
        }

        /// <summary>
        /// Approves an entry, or every entry of its group or series. A GroupId above 0 takes
        /// precedence over a SerialID. Each member is approved in turn, and its facade messages,
        /// minus types already answered, are shown with skip questions so one answer can cover the
        /// remaining members. A lone entry goes through CheckCalenderEntryPrio instead. msgBox
        /// controls only the final dialog; the per-member dialogs appear regardless.
        /// </summary>
        public void ToApproveEntry(ulong entryId, bool msgBox = true)
        {
            if (entryId == 0)
            {
                return;
            }
            string error = "";
            CalendarEntry entry;
            using (var wc = new WaitCursor())
            {
                entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
                // BeatragtStatus is set on the fetched object before any branch uses it. The
                // single-entry branch writes this same object back through ChangeCalendarEntry,
                // and Prio_Split_geaendert replaces the value with "CHANGE".
                entry.BeatragtStatus = "APPROVAL";
            }
            error = "";
            // A fresh dictionary per call, so answers given during an earlier action do not
            // suppress the messages of this one.
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            if (entry.GroupId > 0)
            {
                List<CalendarEntry> liste = null;
                using (var wc = new WaitCursor())
                {
                    liste = QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInyGroup(entry.GroupId);
                }
                foreach (CalendarEntry ce in liste)
                {
                    using (var wc = new WaitCursor())
                    {
                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPROVAL, ref error);
                    }
                    var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                    // Drops messages whose type was answered in an earlier member's dialog; no
                    // dialog opens when nothing is left.
                    SkipDontAsk(actions);
                    if (actions.Any())
                    {
                        WndActionMessages dlg = new WndActionMessages(actions);
                        dlg.Owner = Window.GetWindow(this);
                        // Passes the current member so the dialog can offer its skip questions.
                        // The answers in newDontAsk are merged right after the dialog closes and
                        // apply to the next member.
                        dlg.SetShowSkipQuestions(ce);
                        dlg.ShowDialog();
                        UpdateDontAsk(dlg.newDontAsk);
                    }
                }
            }
            else if (entry.SerialID > 0)
            {
                // Series members are fetched without a wait cursor, unlike group members; the
                // per-member handling is the same.
                var liste = QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInySerial(entry.SerialID.Value);

                foreach (CalendarEntry ce in liste)
                {
                    using (var wc = new WaitCursor())
                    {
                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPROVAL, ref error);
                    }
                    var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                    SkipDontAsk(actions);
                    if (actions.Any())
                    {
                        WndActionMessages dlg = new WndActionMessages(actions);
                        dlg.Owner = Window.GetWindow(this);
                        dlg.SetShowSkipQuestions(ce);
                        dlg.ShowDialog();
                        UpdateDontAsk(dlg.newDontAsk);
                    }
                }
            }
            else
            {
                EnumCheckCalenderEntryPrio resultPrio;
                // Local service used both for the priority check and for writing the entry back in
                // the non-approval cases below.
                CalendarEntryLocalService dbs = new CalendarEntryLocalService();
                if (entry.SerialID > 0)
                {
                    resultPrio = EnumCheckCalenderEntryPrio.Prio_Split_geaendert;
                }
                else
                {
                    resultPrio = dbs.CheckCalenderEntryPrio(entry);
                }

                // A result not listed in any case leaves the switch without writing anything; only
                // the final message dialog and the reload follow.
                switch (resultPrio)
                {
                    // The check's OK answers (every go_* but go_stop) approve like Prio_Split_Antrag.
                    case EnumCheckCalenderEntryPrio.go_on:
                    case EnumCheckCalenderEntryPrio.go_add:
                    case EnumCheckCalenderEntryPrio.go_add_new:
                    case EnumCheckCalenderEntryPrio.go_add_pending:
                    case EnumCheckCalenderEntryPrio.go_change_pending:
                    case EnumCheckCalenderEntryPrio.go_möte:
                    case EnumCheckCalenderEntryPrio.go_mötte:
                    case EnumCheckCalenderEntryPrio.Prio_Split_Antrag:
                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPROVAL, ref error);
                        break;

                    // Prio_Split_geaendert sets the status to "CHANGE" and writes the entry back
                    // through the local service, without a facade approval.
                    case EnumCheckCalenderEntryPrio.Prio_Split_geaendert:
                        entry.BeatragtStatus = "CHANGE";
                        dbs.ChangeCalendarEntry(entry);
                        break;

                    // The five Prio_Clean_* results do the same thing: they write the entry back
                    // through the local service, carrying the "APPROVAL" status set above, instead
                    // of calling SetCalendarEntry.
                    case EnumCheckCalenderEntryPrio.Prio_Clean_Customer_Voll:
                        dbs.ChangeCalendarEntry(entry);
                        break;

                    case EnumCheckCalenderEntryPrio.Prio_Clean_Customer_Vormittag:
                        dbs.ChangeCalendarEntry(entry);
                        break;

                    case EnumCheckCalenderEntryPrio.Prio_Clean_Customer_Nachmittag:
                        dbs.ChangeCalendarEntry(entry);
                        break;

                    case EnumCheckCalenderEntryPrio.Prio_Clean_Company:
                        dbs.ChangeCalendarEntry(entry);
                        break;

                    case EnumCheckCalenderEntryPrio.Prio_Clean_Sonstige:
                        dbs.ChangeCalendarEntry(entry);
                        break;
                }
            }
            // Read once more after all branches. For a group or series this runs after the
            // per-member dialogs, and msgBox false suppresses only this dialog.
            var ac = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
            if (ac.Any())
            {
                if (msgBox)
                {
                    WndActionMessages dlg = new WndActionMessages(ac);
                    dlg.Owner = Window.GetWindow(this);
                    dlg.ShowDialog();
                }
            }
            // The reload runs on every path, including results that wrote nothing.
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Rejects an entry, or every entry of its group or series, choosing the change by the
        /// current status. APPLICATION becomes DISAPPROVAL, or DEPUTYDISAPPROVAL when
        /// stellvertretung is true. CANCELAPPLICATION goes through
        /// SetCalendarEntryToPreviousStatus. Any other status gets DISAPPROVAL and an info log
        /// line. The closing dialog appears whenever messages exist; there is no msgBox switch.
        /// </summary>
        public void ToDisapproveEntry(ulong entryId, bool stellvertretung = false)
        {
            if (entryId == 0)
            {
                return;
            }
            CalendarEntry entry;
            using (var wc = new WaitCursor())
            {
                entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
            }
            string error = "";
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            if (entry.GroupId > 0)
            {
                List<CalendarEntry> liste;
                using (var wc = new WaitCursor())
                {
                    liste = QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInyGroup(entry.GroupId);
                }
                foreach (CalendarEntry ce in liste)
                {
                    using (var wc = new WaitCursor())
                    {
                        // Status strings are compared exactly; stellvertretung matters only for
                        // entries still in APPLICATION.
                        if (ce.ActualStatus == "APPLICATION")
                        {
                            if (stellvertretung)
                            {
                                QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DEPUTYDISAPPROVAL, ref error);
                            }
                            else
                            {
                                QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);
                            }
                        }
                        else if (ce.ActualStatus == "CANCELAPPLICATION")
                        {
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntryToPreviousStatus(ce, ref error);
                        }
                        else
                        {
                            // Statuses other than the two above, such as APPROVAL, also receive
                            // DISAPPROVAL here.
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);

                            AppLogManager.Info($"ToDisapproveEntry, EntryId:{ce.ID.ToString()}, EntryStatus:{ce.ActualStatus}");
                        }
                    }
                    var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                    SkipDontAsk(actions);
                    if (actions.Any())
                    {
                        WndActionMessages dlg = new WndActionMessages(actions);
                        dlg.Owner = Window.GetWindow(this);
                        dlg.SetShowSkipQuestions(ce);
                        dlg.ShowDialog();
                        UpdateDontAsk(dlg.newDontAsk);
                    }
                }
            }
            else if (entry.SerialID > 0)
            {
                List<CalendarEntry> liste;
                using (var wc = new WaitCursor())
                {
                    liste = QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInySerial(entry.SerialID.Value);
                }
                foreach (CalendarEntry ce in liste)
                {
                    using (var wc = new WaitCursor())
                    {
                        if (ce.ActualStatus == "APPLICATION")
                        {
                            if (stellvertretung)
                            {
                                QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DEPUTYDISAPPROVAL, ref error);
                            }
                            else
                            {
                                QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);
                            }
                        }
                        else if (ce.ActualStatus == "CANCELAPPLICATION")
                        {
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntryToPreviousStatus(ce, ref error);
                        }
                        else
                        {
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(ce, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);

                            AppLogManager.Info($"ToDisapproveEntry, EntryId:{ce.ID.ToString()}, EntryStatus:{ce.ActualStatus}");
                        }
                    }
                    var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                    SkipDontAsk(actions);
                    if (actions.Any())
                    {
                        WndActionMessages dlg = new WndActionMessages(actions);
                        dlg.Owner = Window.GetWindow(this);
                        dlg.SetShowSkipQuestions(ce);
                        dlg.ShowDialog();
                        UpdateDontAsk(dlg.newDontAsk);
                    }
                }
            }
            else
            {
                using (var wc = new WaitCursor())
                {
                    if (entry.ActualStatus == "APPLICATION")
                    {
                        if (stellvertretung)
                        {
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DEPUTYDISAPPROVAL, ref error);
                        }
                        else
                        {
                            QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);
                        }
                    }
                    else if (entry.ActualStatus == "CANCELAPPLICATION")
                    {
                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntryToPreviousStatus(entry, ref error);
                    }
                    else
                    {
                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, ref error);

                        AppLogManager.Info($"ToDisapproveEntry, EntryId:{entry.ID.ToString()}, EntryStatus:{entry.ActualStatus}");
                    }
                }
            }
            var ac = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
            if (ac.Any())
            {
                WndActionMessages dlg = new WndActionMessages(ac);
                dlg.Owner = Window.GetWindow(this);
                dlg.ShowDialog();
            }
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Answers a cancellation by sending the entry through the APPROVAL change.
        /// ToDisapproveEntry handles CANCELAPPLICATION through SetCalendarEntryToPreviousStatus
        /// instead. The dialog and the reload follow only when SetCalendarEntry returns above 0.
        /// </summary>
        private void RejectCancelation(ulong entryId)
        {
            if (entryId == 0)
            {
                return;
            }
            CalendarEntry entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
            string error = "";
            var b = QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPROVAL, ref error);
            if (b > 0)
            {
                var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                if (actions.Any())
                {
                    WndActionMessages dlg = new WndActionMessages(actions);
                    dlg.Owner = Window.GetWindow(this);
                    dlg.ShowDialog();
                }

                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                }
            }
        }

        /// <summary>
        /// Parameter msgBox wird false gesetzt bei einem Genehmigen oder Ablehnen wenn nur ein Datensatz angezeigt oder markiert ist.
        /// Damit Boxen verschiedene Ergebnisse anzeigen können.
        /// Z.B. Boxen Info über Löschen des Alias
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="msgBox"></param>
        private void CancelEntry_2(CalendarEntry entry, bool msgBox = true, bool isAlwaysAllowed = false, bool sendMails = true)
        {
            // Cancels one entry that is already loaded; entries in CANCELATION are left alone. If
            // isAlwaysAllowed is set or the facade's check answers CANCELATION, the entry is
            // cancelled directly. Any other answer leads to a cancellation request, which is
            // skipped when one is already pending and otherwise needs a Yes in a question box.
            // Messages pass through the shared dontAsk filter. No reload happens here; the callers
            // reload.
            if (entry.ActualStatus != CalendarEntryChangeTypes.CANCELATION)
            {
                if (isAlwaysAllowed || QuavaTor.Businnes.Facade.Instance.CheckIfCancelOrCancelApplication(entry, 0) == CalendarEntryChangeTypes.CANCELATION)
                {
                    // With time recording active, entries of the classes ZE_MOD_ABSENCE_DAYS and
                    // ZE_MOD_AUSZAHLUNG are blocked in a closed month. A warning naming the month
                    // of EntryStart, formatted "MMMM yyyy" as full month name and four-digit year,
                    // is shown and the method returns before any write.
                    if (QuavaTor.Businnes.GlobalCache.Instance.zeAktiv && (entry.Type.CalClass.Equals("ZE_MOD_ABSENCE_DAYS") || entry.Type.CalClass.Equals("ZE_MOD_AUSZAHLUNG")))
                    {
                        if (SingletonBusinessFacade.Instance.IsMonatAbgeschlossen(entry.User.ID, entry.EntryStart))
                        {
                            MessageBox.Show(string.Format(SuiteI18N.Res("DialogTimeLineMsgBoxIsMonatAbgeschlossen"), entry.EntryStart.ToString("MMMM yyyy")), SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }

                    string error = "";
                    // isAlwaysAllowed and sendMails are passed on unchanged from the caller.
                    QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, CalendarEntryChangeTypes.CANCELATION, ref error, isAlwaysAllowed: isAlwaysAllowed, sendMails: sendMails);
                    // With msgBox false the messages are neither filtered nor shown, and dontAsk
                    // is not updated.
                    if (msgBox)
                    {
                        var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                        SkipDontAsk(actions);
                        if (actions.Any())
                        {
                            WndActionMessages dlg = new WndActionMessages(actions);
                            dlg.Owner = Window.GetWindow(this);
                            dlg.SetShowSkipQuestions(entry);
                            dlg.ShowDialog();
                            UpdateDontAsk(dlg.newDontAsk);
                        }
                    }
                }
                else
                {
                    if (entry.ActualStatus == CalendarEntryChangeTypes.CANCELAPPLICATION)
                    {
                        return;
                    }

                    // This question is asked per entry, so cancelling a group or series whose
                    // members need a request asks once for each of them.
                    if (System.Windows.MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelApplicationQuestion"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        string error = "";

                        QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, CalendarEntryChangeTypes.CANCELAPPLICATION, ref error, isAlwaysAllowed: isAlwaysAllowed, sendMails: sendMails);

                        if (msgBox)
                        {
                            var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                            SkipDontAsk(actions);
                            if (actions.Any())
                            {
                                WndActionMessages dlg = new WndActionMessages(actions);
                                dlg.Owner = Window.GetWindow(this);
                                dlg.SetShowSkipQuestions(entry);
                                dlg.ShowDialog();
                                UpdateDontAsk(dlg.newDontAsk);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every entry of a group after one optional confirmation, calling CancelEntry_2
        /// per member and reloading once at the end. A groupId of 0 returns before anything is
        /// asked.
        /// </summary>
        public void CancelEntryGruppe(int groupId, bool stornoQuestion = true, bool msgBox = true)
        {
            if (groupId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            foreach (CalendarEntry ce in QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInyGroup(groupId))
            {
                // dontAsk becomes null when a message dialog hands back no answers (see
                // UpdateDontAsk). The remaining members are then skipped, but the grid is still
                // reloaded.
                if (dontAsk != null)
                {
                    CancelEntry_2(ce, msgBox);
                }
            }
            using (var wc = new WaitCursor())
            {
                // Unlike the approve paths, the cancel paths reload through this control directly
                // rather than through mainWindow.masterTabUM.
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Same flow as CancelEntryGruppe, applied to the members of a series.
        /// </summary>
        public void CancelEntrySerien(ulong serienId, bool stornoQuestion = true, bool msgBox = true)
        {
            if (serienId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            foreach (CalendarEntry ce in QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInySerial(serienId))
            {
                if (dontAsk != null)
                {
                    CancelEntry_2(ce, msgBox);
                }
            }
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Single-entry cancel: an optional confirmation, then CancelEntry_2 with every flag passed
        /// on, then one reload. Pass stornoQuestion false when the caller has already asked.
        /// </summary>
        public void CancelEntry(ulong entryId, bool stornoQuestion = true, bool msgBox = true, bool isAlwaysAllowed = false, bool sendMails = true)
        {
            if (entryId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            CalendarEntry entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
            // Reset before CancelEntry_2 so that answers from an earlier action do not hide this
            // entry's messages.
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            CancelEntry_2(entry, msgBox, isAlwaysAllowed, sendMails);
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Requests a cancellation instead of cancelling. Whenever the facade's check answers
        /// CANCELATION or CANCELAPPLICATION, the entry gets CANCELAPPLICATION, with no Yes/No
        /// question and no isAlwaysAllowed bypass. Entries already in CANCELATION and other check
        /// results are left unchanged. The closed-month guard and the message handling match
        /// CancelEntry_2.
        /// </summary>
        public void ApplicationCancelEntry_2(CalendarEntry entry, bool msgBox = true)
        {
            if (entry.ActualStatus != CalendarEntryChangeTypes.CANCELATION)
            {
                string status = QuavaTor.Businnes.Facade.Instance.CheckIfCancelOrCancelApplication(entry, 0);
                if (status == CalendarEntryChangeTypes.CANCELATION || status == CalendarEntryChangeTypes.CANCELAPPLICATION)
                {
                    if (QuavaTor.Businnes.GlobalCache.Instance.zeAktiv && (entry.Type.CalClass.Equals("ZE_MOD_ABSENCE_DAYS") || entry.Type.CalClass.Equals("ZE_MOD_AUSZAHLUNG")))
                    {
                        if (SingletonBusinessFacade.Instance.IsMonatAbgeschlossen(entry.User.ID, entry.EntryStart))
                        {
                            MessageBox.Show(string.Format(SuiteI18N.Res("DialogTimeLineMsgBoxIsMonatAbgeschlossen"), entry.EntryStart.ToString("MMMM yyyy")), SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    string error = "";
                    QuavaTor.Businnes.Facade.Instance.SetCalendarEntry(entry, CalendarEntryChangeTypes.CANCELAPPLICATION, ref error);
                    if (msgBox)
                    {
                        var actions = QuavaTor.Businnes.Facade.Instance.GetLastActionInfo();
                        SkipDontAsk(actions);
                        if (actions.Any())
                        {
                            WndActionMessages dlg = new WndActionMessages(actions);
                            dlg.Owner = Window.GetWindow(this);
                            dlg.SetShowSkipQuestions(entry);
                            dlg.ShowDialog();
                            UpdateDontAsk(dlg.newDontAsk);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-entry wrapper around ApplicationCancelEntry_2 with its own confirmation text. The
        /// group and series variants below loop the same call over their members and skip the rest
        /// once dontAsk becomes null.
        /// </summary>
        public void ApplicationCancelEntry_Normal(ulong entryId, bool stornoQuestion = true, bool msgBox = true)
        {
            if (entryId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelApproveEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            CalendarEntry entry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            ApplicationCancelEntry_2(entry, msgBox);
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        public void ApplicationCancelEntry_Gruppe(int groupId, bool stornoQuestion = true, bool msgBox = true)
        {
            if (groupId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelApproveEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            foreach (CalendarEntry ce in QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInyGroup(groupId))
            {
                if (dontAsk != null)
                {
                    ApplicationCancelEntry_2(ce, msgBox);
                }
            }
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        public void ApplicationCancelEntry_Serien(ulong serienId, bool stornoQuestion = true, bool msgBox = true)
        {
            if (serienId == 0)
            {
                return;
            }
            if (stornoQuestion && MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxCancelApproveEntryProceed"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return; //Abbruch
            }
            dontAsk = new Dictionary<EvroLor.Utils.ActionMessageTyp, EvroLor.Utils.Data.BO.Response>();
            foreach (CalendarEntry ce in QuavaTor.Businnes.Facade.Instance.GetCalendarEntrysInySerial(serienId))
            {
                if (dontAsk != null)
                {
                    ApplicationCancelEntry_2(ce, msgBox);
                }
            }
            using (var wc = new WaitCursor())
            {
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.GlobalCacheTemporaryEntrys);
            }
        }

        /// <summary>
        /// Opens the date-range dialog to add a new date to a date list, prefilled with the given
        /// start and end. The map must hold DateTime values under "startDate" and "endDate" and a
        /// Datelist under "datelist"; the casts fail otherwise. Only a dialog result of true
        /// triggers the reload.
        /// </summary>
        public void TerminLeistenEintragHinzufuegen(StringHashMap parameters)
        {
            DateTime startDate = (DateTime)parameters.Value("startDate");
            DateTime endDate = (DateTime)parameters.Value("endDate");
            Datelist datelist = (Datelist)parameters.Value("datelist");

            // Each DateTime is wrapped in its own CalendarDate; only DateValue is set here.
            CalendarDateRange calendarDateRange = new CalendarDateRange();
            calendarDateRange.StartDate = new CalendarDate();
            calendarDateRange.StartDate.DateValue = startDate;
            calendarDateRange.EndDate = new CalendarDate();
            calendarDateRange.EndDate.DateValue = endDate;

            bool isSave = true;
            bool isAddNewDate = true;

            WndCalendarDateRange dlg = new WndCalendarDateRange(calendarDateRange, datelist, isAddNewDate, isSave);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                // fensterTerminLeisten_Saved ignores both arguments, so passing null is enough to
                // start the TerminLeistenChanged reload.
                fensterTerminLeisten_Saved(null, null);
            }
        }

        /// <summary>
        /// Edits the range that contains the given date: GetCalendarDateRange finds it in the list,
        /// and the dialog opens on that range with isAddNewDate false.
        /// </summary>
        public void TerminLeistenEintragBearbeiten(KeyValuePair<Datelist, CalendarDate> pair)
        {
            Datelist datelist = pair.Key;
            CalendarDate givenDate = pair.Value;

            CalendarDateRange calendarDateRange = datelist.GetCalendarDateRange(givenDate);

            bool isSave = true;
            bool isAddNewDate = false;

            WndCalendarDateRange dlg = new WndCalendarDateRange(calendarDateRange, datelist, isAddNewDate, isSave);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                fensterTerminLeisten_Saved(null, null);
            }
        }

        /// <summary>
        /// Deletes the range containing the given date after a Yes/No question that names the
        /// range's start date. The edit window serves only as a helper and is never shown:
        /// DeleteCalendarDateRange removes the range, Speicher is called, then the grid reloads.
        /// </summary>
        public void TerminLeistenEintragAusblenden(KeyValuePair<Datelist, CalendarDate> pair)
        {
            Datelist datelist = pair.Key;
            CalendarDate givenDate = pair.Value;
            CalendarDateRange calendarDateRange = datelist.GetCalendarDateRange(givenDate);
            if (MessageBox.Show(string.Format(SuiteI18N.Res("DialogTimeLineMsgBoxTerminleistenLoeschen"), calendarDateRange.StartDate.Name), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                bool isSave = true;
                bool isAddNewDate = false;

                WndTerminleistenBearbeiten dlg = new WndTerminleistenBearbeiten(datelist, isAddNewDate, isSave);
                dlg.DeleteCalendarDateRange(calendarDateRange);
                dlg.Speicher();
                fensterTerminLeisten_Saved(null, null);
            }
        }

        /// <summary>
        /// Opens the date-list window modally; no reload follows here, whatever the dialog did.
        /// </summary>
        public void TerminLeistenHinzufuegen()
        {
            WndTerminLeisten dlg = new WndTerminLeisten();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Edits a whole date list; the reload runs only when the dialog returns true.
        /// </summary>
        public void TerminLeistenBearbeiten(Datelist datelist)
        {
            bool isAddNewDate = false;
            bool isSave = true;
            WndTerminleistenBearbeiten dlg = new WndTerminleistenBearbeiten(datelist, isAddNewDate, isSave);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                fensterTerminLeisten_Saved(null, null);
            }
        }

        /// <summary>
        /// Detaches one date list from an org unit by rebuilding the unit's assignments. The unit's
        /// lists are fetched, the one with the same DateListID is removed from the local copy,
        /// every assignment is cleared, and each remaining list is assigned again. Matching is by
        /// DateListID, not by reference; with no match, the same lists are cleared and assigned
        /// again.
        /// </summary>
        public void TerminLeistenAusblenden(KeyValuePair<int, Datelist> pair)
        {
            int orgUnitId = pair.Key;
            Datelist datelist = pair.Value;

            DateListCollection dlc = QuavaTor.Businnes.Facade.Instance.GetUserDefinedDateListsOfOrganisationalUnit(orgUnitId);
            foreach (Datelist dl in dlc)
            {
                if (dl.DateListID == datelist.DateListID)
                {
                    dlc.Remove(dl);
                    // Stops at the first match; continuing the foreach after Remove would step
                    // over a collection that was changed under it.
                    break;
                }
            }

            // Clearing runs before the loop, so the loop assigns the remaining lists to a unit
            // with no lists.
            QuavaTor.Businnes.Facade.Instance.ClearOrganisationalUnitDateLists(orgUnitId);

            foreach (Datelist dl in dlc)
            {
                QuavaTor.Businnes.Facade.Instance.SetDateListToOrganisationalUnit(orgUnitId, dl);
            }

            fensterTerminLeisten_Saved(null, null);
        }

        /// <summary>
        /// Culturebezogene Liste nach der zu erstellenden neuen Zellen wird aufgebaut
        /// </summary>
        public void LoadCultureLabels()
        {
            // Resource keys are resolved once here. The labels are concatenated into tooltips
            // while the cache is built, so this must run before AddToCache; otherwise the text
            // starts with an empty label, since concatenating null yields an empty string.
            LabelCultureBirthday = SuiteI18N.Res("stringInCellBirthday");
            LabelCultureEntryDate = SuiteI18N.Res("stringInCellEntryDate");
            LabelCultureAnniversary = SuiteI18N.Res("stringInCellAnniversary");
            LabelKommentar = SuiteI18N.Res("DialogTimeLineLabelKommentar");
            labelSchichten = SuiteI18N.Res("TabGruppenCboItemSchichten");
            LabelStellvertreter = SuiteI18N.Res("DialogTimeLineDeputyToolTip");
            IsDeputylongLabel = SuiteI18N.Res("DialogTimeLineDeputyLongLabel");
            IsDeputyshortLabel = SuiteI18N.Res("DialogTimeLineDeputyShortLabel");
        }

        /// <summary>
        /// Reads the display switches. Global parameters are compared as strings. User settings are
        /// parsed with bool.TryParse and fall back to Core.DefaultValues when the text is missing
        /// or not a boolean; TryParse accepts "True" or "false" in any letter case with surrounding
        /// white space, while "1" or "yes" fail and take the default.
        /// </summary>
        public void LoadGlobalParameter()
        {
            // Any value other than "0" turns birthdays on, including an empty one.
            showBirthdays = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AnzeigeGeburtstag.Description(), true) != "0";
            string showJubileesString = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AnzeigeJubilaum.Description(), true);
            // "0" and "1" set jubilees directly; any other value copies the birthday switch, so an
            // unset parameter with birthdays on shows jubilees too. This depends on showBirthdays
            // being set above first.
            if (showJubileesString == "0")
            {
                showJubilees = false;
            }
            else if (showJubileesString == "1")
            {
                showJubilees = true;
            }
            else
            {
                showJubilees = showBirthdays;
            }

            feiertageKurzbezeichnung = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.KrankenstandFeiertage_Kuerzel.Description(), true);
            if (string.IsNullOrWhiteSpace(feiertageKurzbezeichnung))
            {
                feiertageKurzbezeichnung = string.Empty;
            }

            this.deputyApprovals = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Stellvertretung_MussFreigegebenWerden.Description(), true) == "1";

            bool buf;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowSubstitutions), out buf))
            {
                this.showSubstitutions = buf;
            }
            else
            {
                this.showSubstitutions = Core.DefaultValues.UM4_ShowSubstitutions;
            }

            bool buf2;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowProjects), out buf2))
            {
                this.showProjects = buf2;
            }
            else
            {
                this.showProjects = Core.DefaultValues.UM4_ShowProjects;
            }

            bool buf3;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_DetectDayOfEntryAndSeparation), out buf3))
            {
                this.markEntryAndExpiry = buf3;
            }
            else
            {
                this.markEntryAndExpiry = Core.DefaultValues.UM4_DetectDayOfEntryAndSeparation;
            }

            bool buf4;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_DisplayPersonalNumbers), out buf4))
            {
                this.showPersonalNr = buf4;
            }
            else
            {
                this.showPersonalNr = Core.DefaultValues.UM4_DisplayPersonalNumbers;
            }

            bool buf5;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowCommentMarkers), out buf5))
            {
                this.showCommentMarkers = buf5;
            }
            else
            {
                this.showCommentMarkers = Core.DefaultValues.UM4_ShowCommentMarkers;
            }

            bool buf6;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowDescription), out buf6))
            {
                // Stored as the inverse: a true show-description setting gives bHideEntryLabels
                // false.
                this.bHideEntryLabels = !buf6;
            }
            else
            {
                this.bHideEntryLabels = !Core.DefaultValues.UM4_ShowLabels;
            }

            bool buf7;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowAvailability), out buf7))
            {
                this.showAvailability = buf7;
            }
            else
            {
                this.showAvailability = Core.DefaultValues.UM4_ShowAvailability;
            }
            bool calcAvailability2;
            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_CalcApplicatedAvailability), out calcAvailability2))
            {
                var showAvailability2 = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GenehmigteTageTageVerfuegbarkeitBerechnen.Description(), true) == "1";
                calcAvailability2 = showAvailability2;
            }
            // An unset setting takes the global parameter.
            this.calcApplicatedAvailability = calcAvailability2;

            bool calcAvailability3;
            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_CalcHalfDaysAvailability), out calcAvailability3))
            {
                var showAvailability3 = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GenehmigteTageTageVerfuegbarkeitBerechnen.Description(), true) == "1";
                calcAvailability3 = showAvailability3;
            }
            // Same rule: an unparsable setting takes the global parameter.
            this.calcHalfDaysAvailability = calcAvailability3;
            bool showFullOrgUnitPath;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowFullOrgUnitPath), out showFullOrgUnitPath))
            {
                this.isFullOrgUnitPath = showFullOrgUnitPath;
            }
            else
            {
                this.isFullOrgUnitPath = Core.DefaultValues.UM4_ShowFullOrgUnitPath;
            }

            bool isMitarbeiterInformationenenVisible;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM_ShowMitarbeiterInformationenenPanel), out isMitarbeiterInformationenenVisible))
            {
                this.ShowMitarbeiterInformationenenVisible = isMitarbeiterInformationenenVisible;
            }
            else
            {
                this.ShowMitarbeiterInformationenenVisible = Core.DefaultValues.UM4_ShowMitarbeiterInformationenenPanel;
            }

            // Only an exact "1" turns these precedence flags on.
            istVorrangFeiertage = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UrlaubskalenderFeiertageVorrangVor.Description(), true) == "1";
            istVorrangSonntag = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UrlaubskalenderSonntageVorrangVor.Description(), true) == "1";

            bool quickEntryDialogOpening;
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.Suite_QuickNewGroupEntryDialog), out quickEntryDialogOpening))
            {
                // This setting is stored on dataGridPanel, not on this control.
                dataGridPanel.quickEntryDialogOpening = quickEntryDialogOpening;
            }
            else
            {
                dataGridPanel.quickEntryDialogOpening = Core.DefaultValues.Suite_QuickNewGroupEntryDialog;
            }
        }

        /// <summary>
        /// Sets localised captions and tool tips. FindResource throws
        /// ResourceReferenceKeyNotFoundException when "MenuItemPathIcon" is missing, and the
        /// as-cast yields null if that resource is not a Style.
        /// </summary>
        public void SetVisualControls()
        {
            chkOnlySelectedYear.Content = SuiteI18N.Res("DialogTimeLineCheckBoxOnlySelectedYear");
            chkOnlyShowTimeline.Content = SuiteI18N.Res("DialogTimeLineCheckBoxOnlyShowTimeline");

            dataGridPanel.btnGridSplitterAll.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterAllToOff");
            dataGridPanel.btnGridSplitterVertikal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToLeft");
            dataGridPanel.btnGridSplitterHorizontal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToBottom");
            dataGridPanel.menuItemStyle = this.FindResource("MenuItemPathIcon") as Style;
        }

        /// <summary>
        /// User konfigurierte Daten laden (Grössenangaben Dialog etc.)
        /// </summary>
        public void LoadUserSettings()
        {
            // Uses the overload that takes the logged user's id. Setting IsChecked from code
            // raises no Click event, so the checkbox click handlers and their reloads do not run
            // here.
            bool buf1;
            if (bool.TryParse(Facade.Instance.GetUserSettings(mainWindow.loggedUser.ID, UserSettingsEnum.UM_ShowTimelineOnly), out buf1))
            {
                this.chkOnlyShowTimeline.IsChecked = buf1;
            }
            else
            {
                this.chkOnlyShowTimeline.IsChecked = Core.DefaultValues.UM4_ShowTimelineOnly;
            }

            bool buf2;
            if (bool.TryParse(Facade.Instance.GetUserSettings(mainWindow.loggedUser.ID, UserSettingsEnum.UM_ShowSelectedYearOnly), out buf2))
            {
                this.chkOnlySelectedYear.IsChecked = buf2;
            }
            else
            {
                this.chkOnlySelectedYear.IsChecked = Core.DefaultValues.UM4_ShowSelectedYearOnly;
            }
        }

        /// <summary>
        /// Der Cache kennt schon die Termine, diese werden abgefragt.
        /// </summary>
        /// <param name="startCacheDate"></param>
        /// <param name="endCacheDate"></param>
        /// <param name="newCommentCells">Für den soft-refresh übergeben</param>
        public void AddToCache(DateTime startCacheDate, DateTime endCacheDate, ulong userId, int number,
                               ref List<Evrolor.Common.CalendarEntryLight> newStellvertreterEntries,
                               ref List<CommentControl> newCommentCells
            )
        {
            // Loads one employee's entries for the cache period into grid row number. Entries are
            // fetched as light objects, their class names localised, added to the all-entries
            // list, drawn into the row's cells by AddEntrys, and then deputy entries are added by
            // AddDeputyEntrys. Both ref lists may be null; when given, they collect the deputy
            // entries and comment markers added in this call.
            List<Evrolor.Common.CalendarEntryLight> calEntries = Facade.Instance.GetCalendarEntrieLightFromUser(userId, startCacheDate, endCacheDate);
            foreach (Evrolor.Common.CalendarEntryLight lightEntry in calEntries)
            {
                // Resource key built from the class id: id 7 gives "CalendarEntryClass7", and the
                // localised text replaces CalendarEntryClassName on the entry itself.
                string buf = "CalendarEntryClass" + lightEntry.LightType.ClassLabel.CalendarEntryClassID;
                lightEntry.LightType.ClassLabel.CalendarEntryClassName = SuiteI18N.Res(buf);
            }

            // Runs before drawing, on the same objects that AddEntrys writes into cells; it may
            // set their ActualStatus.DisplayName.
            FillAllCalendarEntryInBottomList(calEntries);
            Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, false, false);

            DateTime tbuf = DateTime.Now;
            AddEntrys(startCacheDate, endCacheDate, calEntries, mitarbeiter, number, ref newCommentCells);

            // Adds the time spent in AddEntrys to GlobalTimeForTest_1 and counts the call in
            // GlobalTestCountIN.
            QuavaTor.Businnes.GlobalCache.Instance.GlobalTimeForTest_1 = QuavaTor.Businnes.GlobalCache.Instance.GlobalTimeForTest_1 + (DateTime.Now - tbuf);

            QuavaTor.Businnes.GlobalCache.Instance.GlobalTestCountIN++;

            AddDeputyEntrys(startCacheDate, endCacheDate, mitarbeiter, number, ref newStellvertreterEntries);
        }

        /// <summary>
        /// Die Termine in den Gridcache laden
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="calEntries"></param>
        /// <param name="mitarbeiter"></param>
        /// <param name="newCommentCells">Für den soft-refresh übergeben</param>
        public void AddEntrys(DateTime startDate, DateTime endDate,
                              List<Evrolor.Common.CalendarEntryLight> calEntries, Mitarbeiter mitarbeiter, int number,
                              ref List<CommentControl> newCommentCells)
        {
            // Writes one employee's data into row number for each day from startDate.Date up to
            // but excluding endDate.Date. Per day it marks days outside the employment period,
            // writes every entry first met on this day, sets the work-day flag from one of three
            // sources, fills the holiday fields, and lets CreateMultiToolTip add birthdays,
            // jubilees, projects and the holiday name. The entry loop logs and skips a day whose
            // cell is missing.
            List<TimeTableHoliday> holidays = null;
            DateTimeOffset offset;
            int days = 0;
            DateTime bufDate;
            PreVisualOneCell cellD;
            PreVisualOneCell c;
            bool isFreiGeben = false;
            bool? isWorkDayBuf;

            // The shadow-table switch and range are read once per call from GlobalCache.
            bool isShadowNutzen = QuavaTor.Businnes.GlobalCache.Instance.IsShadowTabelleAktiviert;
            DateTime ShadowStart = QuavaTor.Businnes.GlobalCache.Instance.ShadowTabelleStartDate;
            DateTime ShadowEnd = QuavaTor.Businnes.GlobalCache.Instance.ShadowTabelleEndDate;

            WorkDayShadow tShadowData;
            CommentControl commentControl;
            System.Drawing.Color d;

            // isGetOnlyIsWorkDayME, listShadow and isWorkDayDict let the work-day data be fetched
            // once per call for the whole range instead of once per day.
            bool isGetOnlyIsWorkDayME = false;
            List<WorkDayShadow> listShadow = null;
            Dictionary<DateTime, bool> isWorkDayDict = null;
            for (DateTime currentDateCell = startDate.Date; currentDateCell < endDate.Date; currentDateCell = currentDateCell.AddDays(1))
            {
                if (currentDateCell < endDate)
                {
                    // Days before EntryDate or after RetirementDate get a UserNotWorking item,
                    // which RefreshAvailabilityForAll treats as unavailable. Entries are still
                    // drawn on these days.
                    if (currentDateCell < mitarbeiter.EntryDate || currentDateCell > mitarbeiter.RetirementDate)
                    {
                        dataGridPanel.FlexGridDataCache[number].TryGetValue(currentDateCell, out cellD);
                        SomethingInCell userNotWorking = new SomethingInCell(TypOfSometingInCellEnum.UserNotWorking);
                        cellD.ListOfSomething.Add(userNotWorking);
                        cellD.CellTyp = CellTypEnum.Something;
                    }

                    foreach (Evrolor.Common.CalendarEntryLight ce in calEntries)
                    {
                        // Skips entries that do not cover this day, comparing date parts only, so
                        // the times on EntryStart and EntryEnd play no part here.
                        if (ce.EntryStart.Date > currentDateCell || ce.EntryEnd.Date < currentDateCell)
                        {
                            continue;
                        }

                        dataGridPanel.FlexGridDataCache[number].TryGetValue(currentDateCell, out c);

                        if (c == null)
                        {
                            AppLogManager.Info($"INFO: cellTemp is Null, CalendarEntryId={ce.Id}, number={number}, date={currentDateCell.ToShortDateString()}");
                            continue;
                        }
                        isFreiGeben = false;
                        // An entry is written into all of its cells when it is first met, on its
                        // start day or on the first day of the range. On its later days the loop
                        // finds it already in the cell and skips it, so each entry is written once
                        // per row.
                        foreach (SomethingInCell sic in c.ListOfSomething)
                        {
                            if (sic.calendarEntry != null && sic.calendarEntry.Id == ce.Id)
                            {
                                isFreiGeben = true;
                                break;
                            }
                        }
                        if (isFreiGeben)
                        {
                            continue;
                        }
                        // Number of cells to fill from this day, clipped to the range. A 5-day
                        // entry starting 2 days before startDate gives 5 - 2 = 3 cells, starting
                        // at startDate. A 4-day entry ending 1 day after endDate gives 4 - (1 + 1)
                        // = 2, since endDate itself lies outside the loop. The clipping treats
                        // EntryDaysCount as the inclusive calendar-day span.
                        days = ce.EntryDaysCount;

                        if (ce.EntryStart.Date < startDate)
                        {
                            days = days - (startDate - ce.EntryStart.Date).Days;
                        }
                        if (ce.EntryEnd.Date >= endDate)
                        {
                            days = days - ((ce.EntryEnd.Date - endDate).Days + 1);
                        }

                        for (int i = 0; i < days; i++)
                        {
                            bufDate = currentDateCell.AddDays(i);
                            dataGridPanel.FlexGridDataCache[number].TryGetValue(bufDate, out c);
                            SomethingInCell sic = new SomethingInCell(ce);
                            c.ListOfSomething.Add(sic);
                            c.CellTyp = CellTypEnum.Something;
                            // Restricted entries still occupy the cell but add no tooltip text and
                            // no comment marker.
                            if (!ce.IsRestricted)
                            {
                                if (c.MultiToolTip != null)
                                {
                                    c.MultiToolTip += Environment.NewLine + VariousServices.GetEntryToolTipp(ce);
                                }
                                else
                                {
                                    c.MultiToolTip = VariousServices.GetEntryToolTipp(ce);
                                }
                                if (showCommentMarkers && !string.IsNullOrWhiteSpace(ce.Comment))
                                {
                                    // The comment marker goes only on the first drawn cell, so a
                                    // long entry shows one marker; where allowed, the comment text
                                    // still goes into each cell's tooltip.
                                    if (i == 0)
                                    {
                                        commentControl = new CommentControl();
                                        commentControl.Date = bufDate;
                                        commentControl.Row = number;
                                        commentControl.Typ = CommentTypEnum.EntryComment;
                                        commentControl.KontextId = ce.Id;
                                        dataGridPanel.CommentCells.Add(commentControl);
                                        // newCommentCells may be null; the marker then goes only
                                        // into dataGridPanel.CommentCells.
                                        if (newCommentCells != null)
                                        {
                                            newCommentCells.Add(commentControl);
                                        }
                                    }

                                    if (c.MultiToolTip != null)
                                    {
                                        // Comment text is added only when the entry type allows
                                        // visible comments or isAdminOrLeaderOrAssistant is true.
                                        // Otherwise a cell without a tooltip gets two spaces
                                        // instead of the text.
                                        if (ce.LightType.IsCommentVisible || this.mainWindow.isAdminOrLeaderOrAssistant)
                                        {
                                            c.MultiToolTip += Environment.NewLine + "  " + LabelKommentar + ": " + ce.Comment;
                                        }
                                        else
                                        {
                                            c.MultiToolTip = c.MultiToolTip;
                                        }
                                    }
                                    else
                                    {
                                        if (ce.LightType.IsCommentVisible || this.mainWindow.isAdminOrLeaderOrAssistant)
                                        {
                                            c.MultiToolTip = "  " + LabelKommentar + ": " + ce.Comment;
                                        }
                                        else
                                        {
                                            c.MultiToolTip = "  ";
                                        }
                                    }
                                }
                            }

                            // Disapproved and cancelled entries keep their cell but change the
                            // item's kind. lstAllEntriesSelectionChanged still finds these kinds;
                            // lstCurrentEntriesSelectionChanged looks only for Entry.
                            if (ce.ActualStatus.StringId == CalendarEntryChangeTypes.DISAPPROVAL || ce.ActualStatus.StringId == CalendarEntryChangeTypes.DEPUTYDISAPPROVAL)
                            {
                                sic.TypOfSometingInCell = TypOfSometingInCellEnum.IsDisaproval;
                            }
                            if (ce.ActualStatus.StringId == CalendarEntryChangeTypes.CANCELATION || ce.ActualStatus.StringId == CalendarEntryChangeTypes.CANCELAPPROVAL)
                            {
                                sic.TypOfSometingInCell = TypOfSometingInCellEnum.IsCancelEntry;
                            }
                            // A series marker takes precedence over a group marker; either goes
                            // only on the first drawn cell, at the same date as a comment marker.
                            if (ce.SerialID != null && ce.SerialID > 0ul && i == 0)
                            {
                                commentControl = new CommentControl();
                                commentControl.Date = bufDate;
                                commentControl.Row = number;
                                commentControl.Typ = CommentTypEnum.Serial;
                                commentControl.KontextId = ce.Id;
                                dataGridPanel.CommentCells.Add(commentControl);
                            }
                            else if (ce.GroupId > 0 && i == 0)
                            {
                                commentControl = new CommentControl();
                                commentControl.Date = bufDate;
                                commentControl.Row = number;
                                commentControl.Typ = CommentTypEnum.EntryGroup;
                                commentControl.KontextId = ce.Id;
                                dataGridPanel.CommentCells.Add(commentControl);
                            }

                            // Half-day flags: a one-day MORNING entry sets EndVormittag on its end
                            // date, a one-day AFTERNOON entry sets StartNachmittag on its start
                            // date. Longer entries copy their own EndVormittag and StartNachmittag
                            // to their last and first day and clear IsOneDayEntry. When a longer
                            // entry is clipped at startDate, its start day is not drawn, so
                            // StartNachmittag is not set on any cell.
                            if (ce.EntryDaysCount == 1)
                            {
                                if (ce.EntryDayTime.ID == "MORNING" && ce.EntryEnd.Date == bufDate)
                                {
                                    sic.EndVormittag = true;
                                    continue;
                                }
                                else if (ce.EntryDayTime.ID == "AFTERNOON" && ce.EntryStart.Date == bufDate)
                                {
                                    sic.StartNachmittag = true;
                                }
                            }
                            else
                            {
                                if (ce.EndVormittag && ce.EntryEnd.Date == bufDate)
                                {
                                    sic.EndVormittag = true;
                                }
                                else if (ce.StartNachmittag && ce.EntryStart.Date == bufDate)
                                {
                                    sic.StartNachmittag = true;
                                }
                                sic.IsOneDayEntry = false;
                            }
                        }
                    }

                    dataGridPanel.FlexGridDataCache[number].TryGetValue(currentDateCell, out cellD);
                    offset = new DateTimeOffset(currentDateCell);
                    // Holidays are fetched per day for this employee; only the first item decides
                    // IsHoliday and HolidayName below.
                    holidays = QuavaTor.Businnes.Facade.Instance.GetHolidaysOfUser(mitarbeiter.ID, offset);

                    // Three sources for the work-day flag. Without the shift module, a dictionary
                    // of work days for the whole range from HistorischeArbeitszeitManager. With
                    // shifts and an active shadow table, the shadow rows for the range. Otherwise
                    // GetWorktime per day. Only the last two can add a shift marker and a tooltip
                    // line.
                    if (!QuavaTor.Businnes.GlobalCache.Instance.IsSchichtenModulAktiv)
                    {
                        //Keine Schichten
                        if (isWorkDayDict == null)
                        {
                            isWorkDayDict = HistorischeArbeitszeitManager.GetIsUserWorkDayInPeriod(mitarbeiter.AbsUser, startDate, endDate);
                        }
                        bool isUserWorkDay;
                        // A date missing from the dictionary leaves isUserWorkDay false, so that
                        // day counts as a non-work day.
                        isWorkDayDict.TryGetValue(currentDateCell, out isUserWorkDay);
                        cellD.IsWorkDay = isUserWorkDay;
                    }
                    else if (isShadowNutzen && !QuavaTor.Businnes.GlobalCache.Instance.ShadowTabelleIsOFF)
                    {
                        if (!isGetOnlyIsWorkDayME)
                        {
                            listShadow = QuavaTor.Businnes.Facade.Instance.ErmittleIsWorkDayData(mitarbeiter.ID, startDate, endDate);
                            isGetOnlyIsWorkDayME = true;
                        }

                        // Inside [ShadowStart, ShadowEnd), a shadow row for the day gives
                        // IsWorkDay and, with a SchichtenId, a shift marker; with no row the
                        // weekday rule of AbsUser.IsWorkDay applies. Outside that range
                        // GetIsUserWorkDayNewMetod decides, and a null answer counts as no work
                        // day.
                        if (listShadow != null)
                        {
                            // Der Shadow-Bereich deckt ab
                            if (currentDateCell >= ShadowStart && currentDateCell < ShadowEnd)
                            {
                                // in der Shadow-Tabelle vorhanden
                                if (listShadow.Exists(h => h.Date == currentDateCell))
                                {
                                    tShadowData = listShadow.Find(h => h.Date == currentDateCell);
                                    cellD.IsWorkDay = tShadowData.IsWorkDay;
                                    if (tShadowData.SchichtenId != null)
                                    {
                                        commentControl = new CommentControl();
                                        commentControl.Date = currentDateCell;
                                        commentControl.Row = number;
                                        commentControl.KontextId = tShadowData.SchichtenId.Value;
                                        commentControl.Typ = CommentTypEnum.ZeitProfil;
                                        // System.Drawing.Color.FromArgb splits the stored integer
                                        // into alpha, red, green and blue bytes, for example
                                        // 0xFF0000FF gives A 255, R 0, G 0, B 255, which become a
                                        // WPF Color for the marker. A row with a SchichtenId must
                                        // carry SchichteBackground, because Value on an empty
                                        // nullable throws InvalidOperationException.
                                        d = System.Drawing.Color.FromArgb(tShadowData.SchichteBackground.Value);
                                        commentControl.background = System.Windows.Media.Color.FromArgb(d.A, d.R, d.G, d.B);
                                        dataGridPanel.CommentCells.Add(commentControl);
                                        if (cellD.MultiToolTip != null)
                                        {
                                            cellD.MultiToolTip += Environment.NewLine + this.labelSchichten + ": " + tShadowData.SchichtenName;
                                        }
                                        else
                                        {
                                            cellD.MultiToolTip = this.labelSchichten + ": " + tShadowData.SchichtenName;
                                        }

                                        // The shift id goes into the cell as its own item, so the
                                        // cell has content even without an entry.
                                        SomethingInCell sic = new SomethingInCell(tShadowData.SchichtenId);
                                        cellD.ListOfSomething.Add(sic);
                                        cellD.CellTyp = CellTypEnum.Something;
                                    }
                                }
                                else // kein Eintrag in der Tabelle
                                {
                                    cellD.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(currentDateCell.DayOfWeek);
                                }
                            }
                            else
                            {
                                isWorkDayBuf = Facade.Instance.GetIsUserWorkDayNewMetod(mitarbeiter.ID, currentDateCell);
                                if (isWorkDayBuf.HasValue)
                                {
                                    cellD.IsWorkDay = isWorkDayBuf.Value;
                                }
                                else
                                {
                                    cellD.IsWorkDay = false;
                                }
                            }
                        }
                        else // Schichten aktiv, aber nichts aus der Tabelle geholt
                        {
                            cellD.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(currentDateCell.DayOfWeek);
                        }
                    }
                    else //Schichten aktiv ohne Shadowtabelle
                    {
                        // Without a shadow table, a day becomes a shift day only when GetWorktime
                        // returns a worktime above 0 and at least one shift. The first shift then
                        // supplies the marker, colour and tooltip name, and its group name is
                        // looked up and stored on it. Any other answer falls back to the weekday
                        // rule.
                        isWorkDayBuf = false;
                        WorktimeInfo workInfo = Facade.Instance.GetWorktime(currentDateCell, mitarbeiter);
                        if (workInfo.Worktime.HasValue && workInfo.Schichten.Count > 0)
                        {
                            workInfo.Schichten[0].GruppeName = QuavaTor.Businnes.Facade.Instance.GetGruppe(workInfo.Schichten[0].GruppeId).Bezeichnung;
                            if (workInfo.Worktime.HasValue)
                            {
                                isWorkDayBuf = workInfo.Worktime.Value > 0;
                            }
                        }
                        if (isWorkDayBuf == true)
                        {
                            cellD.IsWorkDay = isWorkDayBuf.Value;
                            commentControl = new CommentControl();
                            commentControl.Date = currentDateCell;
                            commentControl.Row = number;
                            commentControl.KontextId = workInfo.Schichten[0].Id;
                            commentControl.Typ = CommentTypEnum.ZeitProfil;
                            d = System.Drawing.Color.FromArgb(workInfo.Schichten[0].hFarbe.Value);
                            commentControl.background = System.Windows.Media.Color.FromArgb(d.A, d.R, d.G, d.B);
                            dataGridPanel.CommentCells.Add(commentControl);
                            if (cellD.MultiToolTip != null)
                            {
                                cellD.MultiToolTip += Environment.NewLine + this.labelSchichten + ": " + workInfo.Schichten[0].Bezeichnung;
                            }
                            else
                            {
                                cellD.MultiToolTip = this.labelSchichten + ": " + workInfo.Schichten[0].Bezeichnung;
                            }

                            SomethingInCell sic = new SomethingInCell(workInfo.Schichten[0].Id);
                            cellD.ListOfSomething.Add(sic);
                            cellD.CellTyp = CellTypEnum.Something;
                        }
                        else
                        {
                            cellD.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(currentDateCell.DayOfWeek);
                        }
                    }

                    // IsHoliday needs a first holiday whose own IsWorkDay is false; a holiday
                    // marked as a work day still supplies HolidayName.
                    cellD.IsRegionHoliday = Facade.Instance.GetIsRegionHoliday(mitarbeiter.AbsUser, currentDateCell);
                    cellD.IsHoliday = (holidays.Count > 0 && !holidays[0].IsWorkDay);
                    if (holidays.Count > 0)
                    {
                        cellD.HolidayName = holidays[0].Name;
                    }

                    // Runs after the work-day and holiday fields are set, because it appends
                    // HolidayName to the tooltip.
                    CreateMultiToolTip(cellD, mitarbeiter.AbsUser, (DateTime)currentDateCell, number);
                }
            }
        }

        /// <summary>
        /// Stellvertretungen holen
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="mitarbeiter"></param>
        /// <param name="number"></param>
        public void AddDeputyEntrys(DateTime startDate, DateTime endDate, Mitarbeiter mitarbeiter, int number, ref List<Evrolor.Common.CalendarEntryLight> newStellvertreterEntries)
        {
            // Draws entries in which this employee acts as deputy into row number, when
            // substitutions are shown. Cancelled and disapproved entries are left out, and an
            // entry already in dataGridPanel.StellvertreterEntries is not drawn again, whichever
            // row it was drawn for. The day loop starts from startDate itself, not its date part.
            // CreateMultiToolTip runs for each day of the range, whether or not a deputy entry
            // touched it.
            if (!this.showSubstitutions)
            {
                return;
            }

            List<Evrolor.Common.CalendarEntryLight> stellvertreterCalEntries = QuavaTor.Businnes.Facade.Instance.GetLightCalendarEntriesOfDeputies(mitarbeiter.ID, startDate, endDate);

            if (stellvertreterCalEntries.Count == 0)
            {
                return;
            }

            int conts = 0;
            for (DateTime currentDateCell = startDate; currentDateCell < endDate; currentDateCell = currentDateCell.AddDays(1.0))
            {
                foreach (Evrolor.Common.CalendarEntryLight ce in stellvertreterCalEntries)
                {
                    if (ce.EntryStart.Date > currentDateCell || ce.EntryEnd.Date < currentDateCell)
                    {
                        continue;
                    }

                    // isFreiGeben here means newly listed: it becomes true only for an entry added
                    // to StellvertreterEntries just now, which is what lets it be drawn once.
                    bool isFreiGeben = false;

                    if (ce.ActualStatus.StringId != CalendarEntryChangeTypes.CANCELATION && ce.ActualStatus.StringId != CalendarEntryChangeTypes.DISAPPROVAL && ce.ActualStatus.StringId != CalendarEntryChangeTypes.DEPUTYDISAPPROVAL)
                    {
                        bool isBereitsGelistet = false;
                        foreach (Evrolor.Common.CalendarEntryLight ST in dataGridPanel.StellvertreterEntries)
                        {
                            if (ST.Id == ce.Id)
                            {
                                isBereitsGelistet = true;
                                break;
                            }
                        }
                        if (!isBereitsGelistet)
                        {
                            dataGridPanel.StellvertreterEntries.Add(ce);
                            if (newStellvertreterEntries != null)
                            {
                                newStellvertreterEntries.Add(ce);
                            }
                            isFreiGeben = true;
                        }
                    }

                    if (isFreiGeben)
                    {
                        PreVisualOneCell cellD;
                        PreVisualOneCell cellS;
                        dataGridPanel.FlexGridDataCache[number].TryGetValue(currentDateCell, out cellS);

                        // Same clipping as in AddEntrys, but with full DateTime values instead of
                        // date parts, so times of day take part: an entry starting one and a half
                        // days before startDate subtracts 1, because TimeSpan.Days truncates.
                        conts = ce.EntryDaysCount;
                        // Falls der Eintrag vor dem gewählten Cachezeitraum startet
                        if (ce.EntryStart < startDate)
                        {
                            conts = conts - (startDate - ce.EntryStart).Days;
                        }

                        // Falls der Eintrag nach dem gewählten Cachezeitraum endet
                        if (ce.EntryEnd >= endDate)
                        {
                            conts = conts - ((ce.EntryEnd - endDate).Days + 1);
                        }

                        for (int i = 0; i < conts; i++)
                        {
                            DateTime bufDate = currentDateCell.AddDays(i);

                            if (ce.ActualStatus.StringId != CalendarEntryChangeTypes.DISAPPROVAL && ce.ActualStatus.StringId != CalendarEntryChangeTypes.DEPUTYDISAPPROVAL)
                            {
                                dataGridPanel.FlexGridDataCache[number].TryGetValue(bufDate, out cellD);
                                if (cellD.MultiToolTip != null)
                                {
                                    cellD.MultiToolTip += Environment.NewLine + VariousServices.GetDeputyEntryToolTipp(ce, LabelStellvertreter);
                                }
                                else
                                {
                                    cellD.MultiToolTip = VariousServices.GetDeputyEntryToolTipp(ce, LabelStellvertreter);
                                }

                                SomethingInCell sic = new SomethingInCell(ce, true);
                                cellD.ListOfSomething.Add(sic);
                                cellD.CellTyp = CellTypEnum.Something;

                                // Tests the clipped count, so a longer entry clipped to one day in
                                // range takes the one-day MORNING/AFTERNOON rule; the date
                                // comparisons here use full DateTime values.
                                if (conts == 1)
                                {
                                    if (ce.EntryDayTime.ID == "MORNING" && ce.EntryEnd == bufDate)
                                    {
                                        sic.EndVormittag = true;
                                    }
                                    else if (ce.EntryDayTime.ID == "AFTERNOON" && ce.EntryStart == bufDate)
                                    {
                                        sic.StartNachmittag = true;
                                    }
                                }
                                else
                                {
                                    if (ce.EndVormittag && ce.EntryEnd == bufDate)
                                    {
                                        sic.EndVormittag = true;
                                    }
                                    else if (ce.StartNachmittag && ce.EntryStart == bufDate)
                                    {
                                        sic.StartNachmittag = true;
                                    }
                                    sic.IsOneDayEntry = false;
                                }
                            }
                        }
                    }
                }
                PreVisualOneCell cellS2;
                dataGridPanel.FlexGridDataCache[number].TryGetValue(currentDateCell, out cellS2);
                CreateMultiToolTip(cellS2, mitarbeiter.AbsUser, (DateTime)currentDateCell, number);
            }
        }

        /// <summary>
        /// Builds a date-list row. Every cell in [startDate, endDate) becomes
        /// CellTypEnum.CalendarDate, then each list date in that range adds an item to the cell
        /// whose key equals its DateValue. An exception is logged and the row stays as far as it
        /// got.
        /// </summary>
        public void AddOneDateListInFlexGridCache(DateTime startDate, DateTime endDate, FlexGrid_LeftHeader left)
        {
            try
            {
                PreVisualOneCell cellD;
                CalendarDateList calList = left.DList.Dates;

                for (DateTime currentDateCell = startDate; currentDateCell < endDate; currentDateCell = currentDateCell.AddDays(1.0))
                {
                    dataGridPanel.FlexGridDataCache[left.No].TryGetValue(currentDateCell, out cellD);

                    cellD.CellTyp = CellTypEnum.CalendarDate;
                }

                List<CalendarDate> accendingList = calList.FindAll(c => c.DateValue >= startDate && c.DateValue < endDate);

                foreach (CalendarDate cDate in accendingList)
                {
                    dataGridPanel.FlexGridDataCache[left.No].TryGetValue(cDate.DateValue, out cellD);
                    SomethingInCell sic = new SomethingInCell(cDate);
                    cellD.ListOfSomething.Add(sic);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion Offentliche Methoden

        #region Private Methoden

        /// <summary>
        /// Removes and then adds both tree handlers, so calling this again, as the visibility
        /// handler does after a new login, leaves one subscription per event.
        /// </summary>
        public void SetAbtAuswahlHierarchisch()
        {
            this.abteilungenTreeControl.CheckedUnitChanged -= new RoutedEventHandler(abteilungenTreeControl_CheckedUnitChanged);
            this.abteilungenTreeControl.HierarchicalCheckIsFinished -= new RoutedEventHandler(abteilungenTreeControl_HierarchicalCheckIsFinished);
            this.abteilungenTreeControl.CheckedUnitChanged += new RoutedEventHandler(abteilungenTreeControl_CheckedUnitChanged);
            this.abteilungenTreeControl.HierarchicalCheckIsFinished += new RoutedEventHandler(abteilungenTreeControl_HierarchicalCheckIsFinished);
        }

        /// <summary>
        /// Loads all projects and gives each employee row's AbsUser a fresh ActualProjects list
        /// holding the projects whose UserList contains that employee's id.
        /// </summary>
        public void LoadAllProjects()
        {
            this.AllProjects = QuavaTor.Businnes.Facade.Instance.GetAllProjects(false);

            Mitarbeiter m = null;
            foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader_ALL)
            {
                if (!left.IsMitarbeiter())
                {
                    continue;
                }
                m = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter((ulong)left.ContextId, false, false, false);
                m.AbsUser.ActualProjects = new DateListCollection();
                m.AbsUser.ActualProjects.AddRange(this.AllProjects.Where(cd => cd.UserList.Exists(du => du.ID == m.ID)).ToList());
            }
        }

        /// <summary>
        /// Aufruf von MainWindow
        /// Festlegen von AbteilungenTree
        /// </summary>
        /// <param name="abtAuswahlHierarchischVisible"></param>
        /// <param name="buttonsVisible"></param>
        /// <param name="abt"></param>
        public void SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible, EnumButtonsVisible buttonsVisible, EvroLor.Common.EnumAbtAuswahlHierarchisch abt)
        {
            // Configures the department tree before its list is loaded: hierarchy option and
            // buttons as passed, employees not loaded, employees within a department not allowed,
            // and org-unit date lists requested.
            this.abteilungenTreeControl.abtAuswahlHierarchischVisible = abtAuswahlHierarchischVisible;
            this.abteilungenTreeControl.needLoadedMitarbeiter = false;
            this.abteilungenTreeControl.IsAllowedArbeiterInnerhalbAbteilung = false;
            this.abteilungenTreeControl.buttonsVisible = buttonsVisible;
            abteilungenTreeControl.AbsenceOrganisationalUnit_Datelists_IsNeed = true;
        }

        /// <summary>
        /// Leeren des Textfelds bei einem Klick auf das "X"
        /// </summary>
        public void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Reloads only when there is something to clear: non-blank search text, or a changed
            // search that has not been applied yet.
            if (!string.IsNullOrWhiteSpace(mainWindow.ribbonTextUMSearch.Text) || this.txtSearchIsChanged)
            {
                mainWindow.ribbonTextUMSearch.Text = string.Empty;
                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.ChangedAbteilungSelection);
                this.txtSearchIsChanged = false;
            }
        }

        /// <summary>
        /// Adds the per-day extras to one cell: birthday, entry day or anniversary, projects on
        /// that date, and the holiday name last. Each of the first three also places a comment
        /// marker at (date, row). New text goes on a new line after any existing tooltip text.
        /// </summary>
        public void CreateMultiToolTip(PreVisualOneCell cellD, AbsenceUser absenceUser, DateTime date, int row)
        {
            StringBuilder sb = new StringBuilder();

            string holidays = string.Join(", ", absenceUser.ActualRegionHolidays.Where(cd => cd.GetHolidayValue(date.Year) == date).Select(cd => cd.Name));

            if (!string.IsNullOrEmpty(holidays))
            {
                sb.AppendLine(holidays);
            }

            // Birthdays must lie after the 1900 cutoff and match on month and day only, so a
            // leap-day birthday shows only in leap years; the entry-day check below works the same
            // way.
            if (showBirthdays && absenceUser.Birthday > new DateTime(1900, 1, 1))
            {
                if (date.Month == absenceUser.Birthday.Month)
                {
                    if (date.Day == absenceUser.Birthday.Day)
                    {
                        if (cellD.MultiToolTip != null)
                        {
                            cellD.MultiToolTip += Environment.NewLine + LabelCultureBirthday;
                        }
                        else
                        {
                            cellD.MultiToolTip = LabelCultureBirthday;
                        }

                        CommentControl commentControl = new CommentControl();
                        commentControl.Date = date;
                        commentControl.Row = row;
                        commentControl.Typ = CommentTypEnum.Birthday;
                        dataGridPanel.CommentCells.Add(commentControl);
                    }
                }
            }
            if (showJubilees)
            {
                if (absenceUser.EntryDate > new DateTime(1900, 1, 1) && date < absenceUser.RetirementDate)
                {
                    if (date.Month == absenceUser.EntryDate.Month)
                    {
                        if (date.Day == absenceUser.EntryDate.Day)
                        {
                            // Years since entry: 0 is the entry day itself and gets the entry-date
                            // label; a positive value gets "N. " plus the anniversary label, so
                            // entry year Y and cell year Y + 10 give "10. ". Dates before the
                            // entry year give a negative value and add nothing. Only dates before
                            // RetirementDate count.
                            int year = date.Year - absenceUser.EntryDate.Year;
                            if (year == 0)
                            {
                                if (cellD.MultiToolTip != null)
                                {
                                    cellD.MultiToolTip += Environment.NewLine + LabelCultureEntryDate;
                                }
                                else
                                {
                                    cellD.MultiToolTip = LabelCultureEntryDate;
                                }

                                CommentControl commentControl = new CommentControl();
                                commentControl.Date = date;
                                commentControl.Row = row;
                                commentControl.Typ = CommentTypEnum.Jubilee;
                                dataGridPanel.CommentCells.Add(commentControl);
                            }
                            else if (year > 0)
                            {
                                if (cellD.MultiToolTip != null)
                                {
                                    cellD.MultiToolTip += Environment.NewLine + year.ToString() + ". " + LabelCultureAnniversary;
                                }
                                else
                                {
                                    cellD.MultiToolTip = year.ToString() + ". " + LabelCultureAnniversary;
                                }

                                CommentControl commentControl = new CommentControl();
                                commentControl.Date = date;
                                commentControl.Row = row;
                                commentControl.Typ = CommentTypEnum.Jubilee;
                                dataGridPanel.CommentCells.Add(commentControl);
                            }
                        }
                    }
                }
            }
            if (showProjects)
            {
                // Filled lazily from AllProjects when the user has no project list yet; this needs
                // LoadAllProjects to have run first.
                if (absenceUser.ActualProjects == null)
                {
                    absenceUser.ActualProjects = new DateListCollection();
                    absenceUser.ActualProjects.AddRange(this.AllProjects.Where(cd => cd.UserList.Exists(du => du.ID == absenceUser.ID)).ToList());
                }

                // One line per project whose dates include exactly this date: the list name,
                // followed by ": " and the owner's full name when an owner with an id above 0 is
                // set.
                var string2 = string.Join(Environment.NewLine, absenceUser.ActualProjects.Where(prj => prj.Dates.Any(dt => dt.DateValue == date)).Select(prj => prj.DateListName + (prj.Owner != null && prj.Owner.ID > 0 ? ": " + prj.Owner.UserFullName : string.Empty)));

                if (!string.IsNullOrEmpty(string2))
                {
                    if (cellD.MultiToolTip != null)
                    {
                        cellD.MultiToolTip += Environment.NewLine + string2;
                    }
                    else
                    {
                        cellD.MultiToolTip = string2;
                    }

                    CommentControl commentControl = new CommentControl();
                    commentControl.Date = date;
                    commentControl.Row = row;
                    commentControl.Typ = CommentTypEnum.Project;
                    dataGridPanel.CommentCells.Add(commentControl);
                }
            }

            // The holiday name is appended last, so it sits below all other tooltip lines.
            if (cellD != null && !string.IsNullOrWhiteSpace(cellD.HolidayName))
            {
                if (cellD.MultiToolTip != null)
                {
                    cellD.MultiToolTip += Environment.NewLine + cellD.HolidayName;
                    return;
                }
                else
                {
                    cellD.MultiToolTip = cellD.HolidayName;
                    return;
                }
            }
        }

        /// <summary>
        /// Aufruf von MainWindow
        /// Zurücksetzen auf neuen User
        /// </summary>
        public void ResetToNewLoginUser()
        {
            // Prepares for a different user: logs off the suite instance and marks a new login, so
            // the next visibility change rebuilds the layout with ReloadTyp.NewLogin. It also
            // unhooks the tree events, which SetAbtAuswahlHierarchisch hooks again, and clears the
            // search text and the info-panel user.
            SuiteInstanceManager.LogOff();
            this.isLoginNewUser = true;
            this.abteilungenTreeControl.CheckedUnitChanged -= new RoutedEventHandler(this.abteilungenTreeControl_CheckedUnitChanged);
            this.abteilungenTreeControl.HierarchicalCheckIsFinished -= new RoutedEventHandler(this.abteilungenTreeControl_HierarchicalCheckIsFinished);
            mainWindow.ribbonTextUMSearch.Text = string.Empty;
            this.mitarbeiterInformationenenUserId = null;
        }

        /// <summary>
        /// Einstellen der Buttons für "Alle-GridSplitter"
        /// </summary>
        private void SetButtonForAllGridSplitters()
        {
            // Icon and tool tip of the combined toggle: both panes hidden shows the expand icon,
            // both shown the collapse icon, and one of each the mixed icon.
            if (!SplitterAllStateLeft && !SplitterAllStateBottom)
            {
                dataGridPanel.btnGridSplitterAllContent.Data = (Geometry)TryFindResource("arrowExpand");
                dataGridPanel.btnGridSplitterAll.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterAllToOn");
            }
            else
            {
                if (SplitterAllStateLeft && SplitterAllStateBottom)
                {
                    dataGridPanel.btnGridSplitterAllContent.Data = (Geometry)TryFindResource("arrowCollapsed");
                    dataGridPanel.btnGridSplitterAll.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterAllToOff");
                }
                else
                {
                    dataGridPanel.btnGridSplitterAllContent.Data = (Geometry)TryFindResource("arrowMixed");
                    dataGridPanel.btnGridSplitterAll.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterAllMix");
                }
            }
        }

        /// <summary>
        /// Linke Seite unsichtbar machen
        /// </summary>
        private void HideLeftSide()
        {
            // The left-pane state is stored under UM_GridSplitterLeftBottom_States; the bottom
            // pane uses UM_GridSplitterBottom_States.
            HideLeftSideOhneSpeichern();

            SetButtonForAllGridSplitters();
            Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterLeftBottom_States.ToString(), SplitterAllStateLeft.ToString());
        }

        private void HideLeftSideOhneSpeichern()
        {
            // The width is remembered only while positive, so hiding a pane that is already hidden
            // keeps the earlier width for the next show.
            if (gridColumnNo0.ActualWidth > 0)
            {
                LetzteBreiteDerRessourcenGrids = gridColumnNo0.ActualWidth;
            }

            gridColumnNo0.Width = new GridLength(0);
            // The arrow is rotated 180 degrees while the pane is hidden and back to 0 when it is
            // shown.
            dataGridPanel.btnGridSplitterVericalContent.LayoutTransform = new RotateTransform(180);
            dataGridPanel.btnGridSplitterVertikal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToRight");
            SplitterAllStateLeft = false;
        }

        /// <summary>
        /// Linke Seite anzeigen
        /// </summary>
        private void DisplayLeftSide()
        {
            DisplayLeftSideOhneSpeichern();
            SetButtonForAllGridSplitters();
            Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterLeftBottom_States.ToString(), SplitterAllStateLeft.ToString());
        }

        private void DisplayLeftSideOhneSpeichern()
        {
            gridColumnNo0.Width = new GridLength(LetzteBreiteDerRessourcenGrids);
            dataGridPanel.btnGridSplitterVericalContent.LayoutTransform = new RotateTransform(0);
            dataGridPanel.btnGridSplitterVertikal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToLeft");
            SplitterAllStateLeft = true;
        }

        /// <summary>
        /// Maps a Y coordinate to a visible row and records it for the info panel only if it is an
        /// employee row. Other rows and positions outside the rows keep the previous id. Does
        /// nothing while the panel is switched off.
        /// </summary>
        public void SetmitarbeiterInformationenenUserId(Point p)
        {
            if (ShowMitarbeiterInformationenenVisible)
            {
                int? rowNo = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);

                if (rowNo != null)
                {
                    FlexGrid_LeftHeader left = dataGridPanel.leftHeader[rowNo.Value];
                    if (left.IsMitarbeiter())
                    {
                        mitarbeiterInformationenenUserId = (ulong)left.ContextId;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the employee info panel and the yellow frame around the chosen employee's row
        /// header, removing the old frame first. With the panel on and a user chosen,
        /// SelectedUserId is updated, the panel collapses again when maySeePanel is false, and a
        /// new frame is drawn if the employee has a visible row. With no user chosen or the panel
        /// off, the panel collapses and its row height drops to 0.
        /// </summary>
        public void SetMitarbeiterInformationenenPanel(ulong userid = 0, bool isRefresh = false)
        {
            if (dataGridPanel.LeftHeaderSelected != null)
            {
                dataGridPanel.leftHeaderCanvas.Children.Remove(dataGridPanel.LeftHeaderSelected);
                dataGridPanel.LeftHeaderSelected = null;
            }
            if (ShowMitarbeiterInformationenenVisible)
            {
                mitarbeiterInformationenen.Visibility = Visibility.Visible;
                gridAteilungRowNo2.Height = new GridLength(LetzteHoeheAbteilungGridHeight);
                if (mitarbeiterInformationenenUserId != null)
                {
                    if (mitarbeiterInformationenenUserId == 0 && userid != 0)
                    {
                        // Falls zwei Abteilungen gleiche Benutzer haben diese Behandlung
                        mitarbeiterInformationenen.SelectedUserId = 0;
                        // Assigning 0 first makes the final assignment a change even when userid
                        // equals the previous value.
                        mitarbeiterInformationenen.SelectedUserId = userid;
                    }
                    else if (mitarbeiterInformationenen.SelectedUserId != mitarbeiterInformationenenUserId)
                    {
                        mitarbeiterInformationenen.SelectedUserId = mitarbeiterInformationenenUserId;
                    }
                    else
                    {
                        // With an unchanged id, isRefresh true assigns the same value again;
                        // otherwise the panel is left as it is.
                        if (isRefresh)
                        {
                            mitarbeiterInformationenen.SelectedUserId = mitarbeiterInformationenenUserId;
                        }
                    }
                    if (!mitarbeiterInformationenen.maySeePanel)
                    {
                        mitarbeiterInformationenen.Visibility = Visibility.Collapsed;
                        gridAteilungRowNo2.Height = new GridLength(0);
                        mitarbeiterInformationenen.SelectedUserId = null;
                    }

                    // i ends as the employee's index in dataGridPanel.leftHeader, the visible
                    // rows; no frame is drawn when the employee is not among them.
                    int i = 0;
                    bool found = false;
                    foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
                    {
                        if (left.IsMitarbeiter() && left.ContextId == (long)mitarbeiterInformationenenUserId.Value)
                        {
                            found = true;
                            break;
                        }
                        ++i;
                    }

                    if (!found)
                    {
                        return;
                    }

                    dataGridPanel.LeftHeaderSelected = new Rectangle();
                    dataGridPanel.LeftHeaderSelected.Height = FlexGridConstants.cellWidthNetto;
                    dataGridPanel.LeftHeaderSelected.Width = FlexGridConstants.leftHeaderWidth - FlexGridConstants.strokeThickness;
                    dataGridPanel.LeftHeaderSelected.StrokeThickness = 1;
                    dataGridPanel.LeftHeaderSelected.Stroke = System.Windows.Media.Brushes.Yellow;
                    dataGridPanel.LeftHeaderSelected.Fill = System.Windows.Media.Brushes.Transparent;
                    dataGridPanel.LeftHeaderSelected.Opacity = FlexGridConstants.strokeThickness * 2.0;
                    // Top offset of row i is i * (cellWidthNetto + strokeThickness) +
                    // strokeThickness: with row height h and stroke s, row 3 starts at 3(h + s) +
                    // s.
                    var vertikalePosition = i * (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness) + FlexGridConstants.strokeThickness;
                    dataGridPanel.LeftHeaderSelected.Margin = new Thickness(FlexGridConstants.strokeThickness, vertikalePosition, 0, 0);
                    dataGridPanel.leftHeaderCanvas.Children.Add(dataGridPanel.LeftHeaderSelected);
                }
                else
                {
                    mitarbeiterInformationenen.Visibility = Visibility.Collapsed;
                    gridAteilungRowNo2.Height = new GridLength(0);
                    mitarbeiterInformationenen.SelectedUserId = null;

                    if (dataGridPanel.LeftHeaderSelected != null)
                    {
                        dataGridPanel.leftHeaderCanvas.Children.Remove(dataGridPanel.LeftHeaderSelected);
                        dataGridPanel.LeftHeaderSelected = null;
                    }
                }
            }
            else
            {
                mitarbeiterInformationenen.Visibility = Visibility.Collapsed;
                gridAteilungRowNo2.Height = new GridLength(0);
                mitarbeiterInformationenen.SelectedUserId = null;
                if (dataGridPanel.LeftHeaderSelected != null)
                {
                    dataGridPanel.leftHeaderCanvas.Children.Remove(dataGridPanel.LeftHeaderSelected);
                    dataGridPanel.LeftHeaderSelected = null;
                }
            }
        }

        /// <summary>
        /// Initialisierung der GUI
        /// </summary>
        private void SetGUI()
        {
            // Applies the stored pane sizes and states for the logged user. Each size falls back
            // to a default when the setting is missing or not a number: left pane 290, bottom pane
            // 180, info-panel row 300, lower column 300. The states are applied without writing
            // settings back.
            ulong userID = mainWindow.loggedUser.ID;

            double dbl;
            if (double.TryParse(Facade.Instance.GetUserSettings(userID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterLeft), out dbl))
            {
                gridColumnNo0.Width = new GridLength(dbl);
            }
            else
            {
                gridColumnNo0.Width = new GridLength(290);
            }
            // dbl is 0 after a failed TryParse, so the remembered width falls back to 290. A
            // stored 0 also sets the pane itself to width 0, while 290 is remembered for the next
            // show.
            if (dbl > 0)
            {
                LetzteBreiteDerRessourcenGrids = dbl;
            }
            else
            {
                LetzteBreiteDerRessourcenGrids = 290;
            }

            if (double.TryParse(Facade.Instance.GetUserSettings(userID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterBottom), out dbl))
            {
                gridRowNo2.Height = new GridLength(dbl);
            }
            else
            {
                gridRowNo2.Height = new GridLength(180);
            }
            // Same rule for the bottom pane, with 180 as the fallback.
            if (dbl > 0)
            {
                LetzteHoeheDerOffenenEintraegeGrids = dbl;
            }
            else
            {
                LetzteHoeheDerOffenenEintraegeGrids = 180;
            }

            if (double.TryParse(Facade.Instance.GetUserSettings(userID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterAbteilung), out dbl))
            {
                LetzteHoeheAbteilungGridHeight = dbl;
            }
            else
            {
                LetzteHoeheAbteilungGridHeight = 300;
            }
            if (ShowMitarbeiterInformationenenVisible)
            {
                gridAteilungRowNo2.Height = new GridLength(LetzteHoeheAbteilungGridHeight);
            }
            else
            {
                gridAteilungRowNo2.Height = new GridLength(0);
            }

            if (double.TryParse(Facade.Instance.GetUserSettings(userID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterUntenWidth), out dbl))
            {
                GridSplitterUntenWidthNo0.Width = new GridLength(dbl);
            }
            else
            {
                GridSplitterUntenWidthNo0.Width = new GridLength(300);
            }

            // The state settings are read with the overload that takes no user id. An unparsable
            // value keeps the field's initial true, so the pane is shown.
            bool dbl2;
            if (bool.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.UM_GridSplitterLeftBottom_States), out dbl2))
            {
                this.SplitterAllStateLeft = dbl2;
            }

            if (bool.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.UM_GridSplitterBottom_States), out dbl2))
            {
                this.SplitterAllStateBottom = dbl2;
            }

            // The OhneSpeichern variants change only the layout, so loading the layout writes no
            // settings.
            if (SplitterAllStateLeft)
            {
                DisplayLeftSideOhneSpeichern();
            }
            else
            {
                HideLeftSideOhneSpeichern();
            }

            if (SplitterAllStateBottom)
            {
                DisplayBottomSideOhneSpeichern();
            }
            else
            {
                HideBottomSideOhneSpeichern();
            }

            SetButtonForAllGridSplitters();
        }

        private void HideBottomSide()
        {
            HideBottomSideOhneSpeichern();
            SetButtonForAllGridSplitters();
            Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterBottom_States.ToString(), SplitterAllStateBottom.ToString());
        }

        private void HideBottomSideOhneSpeichern()
        {
            // As for the left pane, only a positive height is remembered.
            if (gridRowNo2.ActualHeight > 0)
            {
                LetzteHoeheDerOffenenEintraegeGrids = gridRowNo2.ActualHeight;
            }

            gridRowNo2.Height = new GridLength(0);
            // The arrow is rotated 90 degrees while the pane is hidden and 270 degrees while it is
            // shown.
            dataGridPanel.btnGridSplitterHorizontalContent.LayoutTransform = new RotateTransform(90);
            dataGridPanel.btnGridSplitterHorizontal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToTop");
            SplitterAllStateBottom = false;
        }

        private void DisplayBottomSide()
        {
            DisplayBottomSideOhneSpeichern();
            SetButtonForAllGridSplitters();
            Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterBottom_States.ToString(), SplitterAllStateBottom.ToString());
        }

        private void DisplayBottomSideOhneSpeichern()
        {
            gridRowNo2.Height = new GridLength(LetzteHoeheDerOffenenEintraegeGrids);
            dataGridPanel.btnGridSplitterHorizontalContent.LayoutTransform = new RotateTransform(270);
            dataGridPanel.btnGridSplitterHorizontal.ToolTip = SuiteI18N.Res("DialogTimeLineBtnGridSplitterToBottom");
            SplitterAllStateBottom = true;
        }

        #region TABS

        /// <summary>
        /// Marks the pending-list selection in the grid. It finds the owner's row among the visible
        /// headers and scans its days from startDate for the first cell holding the entry as Entry;
        /// that day's offset is the first column. If the owner's row does not show it, the rows of
        /// employees who are its deputies are searched for a Deputy item. When found, the range is
        /// marked and the grid scrolls to the entry start; otherwise area stays null.
        /// </summary>
        private void lstCurrentEntriesSelectionChanged()
        {
            PreVisualOneCell ce = null;
            Evrolor.Common.CalendarEntryLight pcel;
            CellRange area = null;
            // Cleared first, so a failed or empty selection leaves no entry id for the buttons and
            // menus.
            this.selectionEntryId = 0ul;

            if (lstCurrentEntries.SelectedItem != null)
            {
                pcel = (Evrolor.Common.CalendarEntryLight)lstCurrentEntries.SelectedItem;

                int row = 0;
                int col = 0;
                int col2 = 0;
                bool isFound = false;
                int d1, d2;

                foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
                {
                    if (left.IsMitarbeiter() && left.ContextId == (long)pcel.UserId)
                    {
                        col = 0;

                        for (System.DateTime datum = this.startDate; datum < this.endDate; datum = datum.AddDays(1))
                        {
                            dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out ce);

                            foreach (SomethingInCell sic in ce.ListOfSomething)
                            {
                                if (sic.TypOfSometingInCell == TypOfSometingInCellEnum.Entry && sic.calendarEntry.Id == pcel.Id)
                                {
                                    if (sic.calendarEntry.EntryStart < this.startDate)
                                    {
                                        d1 = (startDate - sic.calendarEntry.EntryStart).Days;
                                    }
                                    else
                                    {
                                        d1 = 0;
                                    }
                                    if (sic.calendarEntry.EntryEnd > this.endDate)
                                    {
                                        d2 = (sic.calendarEntry.EntryEnd - endDate).Days + 1;
                                    }
                                    else
                                    {
                                        d2 = 0;
                                    }
                                    // Last column: first column plus entry length minus the days
                                    // cut off before startDate (d1) and after endDate (d2). A
                                    // 5-day entry starting 2 days before startDate is found at
                                    // column 0 with d1 = 2, so col2 = 0 + 5 - 1 - 2 = 2, covering
                                    // columns 0 to 2.
                                    col2 = (col + sic.calendarEntry.EntryDaysCount) - 1 - d1 - d2;
                                    isFound = true;
                                    break;
                                }
                            }

                            if (isFound)
                            {
                                break;
                            }
                            ++col;
                        }
                        break;
                    }
                    // row counts only the headers before the match; the break above leaves it at
                    // the matching row's index.
                    ++row;
                }

                if (!isFound)
                {
                    row = 0;

                    foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
                    {
                        // Fallback for entries shown as deputy items: isDeputy is asked with each
                        // employee row's id.
                        if (left.IsMitarbeiter() && pcel.isDeputy((ulong)left.ContextId))
                        {
                            col = 0;

                            for (System.DateTime datum = this.startDate; datum < this.endDate; datum = datum.AddDays(1))
                            {
                                dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out ce);

                                foreach (SomethingInCell sic in ce.ListOfSomething)
                                {
                                    if (sic.TypOfSometingInCell == TypOfSometingInCellEnum.Deputy && sic.calendarEntry.Id == pcel.Id)
                                    {
                                        if (sic.calendarEntry.EntryStart < this.startDate)
                                        {
                                            d1 = (startDate - sic.calendarEntry.EntryStart).Days;
                                        }
                                        else
                                        {
                                            d1 = 0;
                                        }
                                        if (sic.calendarEntry.EntryEnd > this.endDate)
                                        {
                                            d2 = (sic.calendarEntry.EntryEnd - endDate).Days + 1;
                                        }
                                        else
                                        {
                                            d2 = 0;
                                        }
                                        col2 = (col + sic.calendarEntry.EntryDaysCount) - 1 - d1 - d2;
                                        isFound = true;
                                        break;
                                    }
                                }

                                if (isFound)
                                {
                                    break;
                                }
                                ++col;
                            }
                            break;
                        }
                        ++row;
                    }
                }

                if (isFound)
                {
                    area = new CellRange(row, col, row, col2);
                    // ScrollTooDate receives the entry's own start, which may lie before
                    // startDate.
                    dataGridPanel.ScrollTooDate(pcel.EntryStart, row);
                }

                SetControlButtons(pcel);
                this.selectionEntryId = pcel.Id;
            }
            else
            {
                pcel = null;
                ResetButtons();
            }
            dataGridPanel.selectedManager.SetEntryArea(area);
        }

        /// <summary>
        /// Same search as for the pending list, but it also matches items marked as disapproved or
        /// cancelled, has no deputy fallback, and marks the range and scrolls without checking
        /// isFound.
        /// </summary>
        private void lstAllEntriesSelectionChanged()
        {
            PreVisualOneCell ce = null;
            Evrolor.Common.CalendarEntryLight pcel;
            CellRange area = null;
            this.selectionEntryId = 0ul;

            if (lstAllEntries.SelectedItem != null)
            {
                pcel = (Evrolor.Common.CalendarEntryLight)lstAllEntries.SelectedItem;

                int row = 0;
                int col = 0;
                int col2 = 0;
                int d1, d2;
                bool isFound = false;

                foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
                {
                    if (left.IsMitarbeiter() && left.ContextId == (long)pcel.UserId)
                    {
                        col = 0;

                        for (System.DateTime datum = this.startDate; datum < this.endDate; datum = datum.AddDays(1))
                        {
                            dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out ce);

                            foreach (SomethingInCell sic in ce.ListOfSomething)
                            {
                                if (sic.TypOfSometingInCell == TypOfSometingInCellEnum.Entry || sic.TypOfSometingInCell == TypOfSometingInCellEnum.IsDisaproval || sic.TypOfSometingInCell == TypOfSometingInCellEnum.IsCancelEntry)
                                {
                                    if (sic.calendarEntry.Id == pcel.Id)
                                    {
                                        if (sic.calendarEntry.EntryStart < this.startDate)
                                        {
                                            d1 = (startDate - sic.calendarEntry.EntryStart).Days;
                                        }
                                        else
                                        {
                                            d1 = 0;
                                        }
                                        if (sic.calendarEntry.EntryEnd > this.endDate)
                                        {
                                            d2 = (sic.calendarEntry.EntryEnd - endDate).Days + 1;
                                        }
                                        else
                                        {
                                            d2 = 0;
                                        }
                                        col2 = (col + sic.calendarEntry.EntryDaysCount) - 1 - d1 - d2;
                                        isFound = true;
                                        break;
                                    }
                                }
                            }

                            if (isFound)
                            {
                                break;
                            }
                            ++col;
                        }
                        break;
                    }
                    ++row;
                }

                area = new CellRange(row, col, row, col2);
                dataGridPanel.ScrollTooDate(pcel.EntryStart, row);

                SetControlButtons(pcel);
                this.selectionEntryId = pcel.Id;
            }
            else
            {
                pcel = null;
                ResetButtons();
            }
            dataGridPanel.selectedManager.SetEntryArea(area);
        }

        private void ResetButtons()
        {
        }

        private void SetControlButtons(Evrolor.Common.CalendarEntryLight light)
        {
        }

        /// <summary>
        /// Rebuilds the entry-type check list; ItemsSource is detached first and set again at the
        /// end. A type is skipped when it is an overtime type and the global parameter is not "1",
        /// when it is not VisibleInApp, or when Visible is neither true nor false.
        /// </summary>
        public void SetAbsencesList()
        {
            lstvAbsences.ItemsSource = null;
            listCalendarEntryTypes.Clear();

            CalendarEntryTypeList calendarEntryTypes = Facade.Instance.GetCalendarEntryTypes();
            var showOvertimes2 = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitenUeberstundenAnzeigen.Description(), true) == "1";

            foreach (CalendarEntryType calendarType in calendarEntryTypes)
            {
                if (calendarType.IsOvertime && !showOvertimes2)
                {
                    continue;
                }
                if (!calendarType.VisibleInApp)
                {
                    continue;
                }
                if (calendarType.Visible != true && calendarType.Visible != false)
                {
                    continue;
                }
                CalendarEntryTypeCheckItem listItem = new CalendarEntryTypeCheckItem(calendarType);
                listCalendarEntryTypes.Add(listItem);
            }
            lstvAbsences.ItemsSource = listCalendarEntryTypes;
        }

        public void RefreshFilterEntryLists()
        {
            FilterEntryTypes.Clear();
            foreach (CalendarEntryTypeCheckItem cetci in listCalendarEntryTypes)
            {
                if (cetci.IsChecked)
                {
                    // The check item is added as a CalendarEntryType, so the list filters compare
                    // its ID with the entry's LightType.Id.
                    FilterEntryTypes.Add(cetci);
                }
            }
        }

        /// <summary>
        /// Rebuilds the unfiltered pending list unless items are checked (isSyncOk false) or no
        /// refill is requested. For logged user id 0 the users are every accessible user; otherwise
        /// the users of the org units returned by GetLeaderOrgUnitOfUser. Their pending entries are
        /// sorted by CompareTo, filtered by the look-back window and turned into light items with a
        /// display status.
        /// </summary>
        public void FillPendingListInBottomList(bool isNeedFillPendingList)
        {
            if (!isSyncOk)
            {
                return;
            }
            if (!isNeedFillPendingList)
            {
                return;
            }
            listPendingCalendarEntry.Clear();
            string calClassLabel;

            // The query runs to the last second of the highest year that has entries.
            int maxYear = QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesYearsList().Max;

            var users = new List<AbsenceUser>();

            if (QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID == 0)
            {
                users = QuavaTor.Businnes.Facade.Instance.GetAllAccessibleUsersLight();
            }
            else
            {
                users = new List<AbsenceUser>();
                foreach (AbsenceOrganisationalUnit lo in QuavaTor.Businnes.Facade.Instance.GetLeaderOrgUnitOfUser(QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID, 3))
                {
                    users.AddRange(QuavaTor.Businnes.Facade.Instance.GetUserListOnlyInOrgUnitWithAlias(lo));
                }
            }

            // The logged user is added when missing, so the user's own pending entries are listed
            // even outside the units they lead.
            if (!users.Any(m => m.ID == QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID))
            {
                users.Add(QuavaTor.Businnes.Facade.Instance.GetLoggedUser());
            }

            // The whole span is queried, so the look-back window below is the only date limit
            // applied while filling this list.
            this.currentViewEntries = QuavaTor.Businnes.Facade.Instance.GetPendingEntriesCanView(users, new DateTime(1900, 1, 1), new DateTime(maxYear, 12, 31, 23, 59, 59));
            currentViewEntries.Sort((x, y) => x.CompareTo(y));
            foreach (CalendarEntry ce in this.currentViewEntries)
            {
                if (mainWindow.loggedUser.ID != 0)
                {
                    if (mainWindow.loggedUser.HasAuthorisation(UM4Right.UM_SeeEntriesInPast.Description()))
                    {
                        // Math.Abs makes the sign of the setting irrelevant: 30 and -30 both give
                        // today minus 30 days.
                        DateTime generousDate = DateTime.Today.AddDays(Math.Abs(this.iMaxDaysBack) * -1);
                        if (ce.EntryStart < generousDate)
                        {
                            continue;
                        }
                    }
                }

                Evrolor.Common.CalendarEntryLight pcel = new Evrolor.Common.CalendarEntryLight(ce);

                //falls es Änderungen am geplanten Eintrag gab, diese Channge anzeigen:
                if (ce.ChangeEntries.Count > 0)
                {
                    // Keeps the entry's real status before the display fields are replaced from
                    // the last change. If the logged user is a deputy of a deputy-approval
                    // application, it is labelled a deputy request with StringId
                    // "Stellvertretung"; another deputy-approval application with a deputy set
                    // uses the DialogTimeLineLabelStellvertretungBeantragt label; otherwise the
                    // change id is localised, e.g. CANCELAPPLICATION looks up
                    // "CalendarEntryChangeTypeCANCELAPPLICATION".
                    pcel.ActualStatusOriginal = ce.ActualStatus;
                    CalendarEntryChange change = ce.ChangeEntries.Last();
                    var isApprovalMussAuchVonStellvetreterGenehmigtWerden = ce.isStellvetreterMussGenehmigt(mainWindow.masterTabUM.deputyApprovals, null);

                    if (isApprovalMussAuchVonStellvetreterGenehmigtWerden && change.ChangeID == "APPLICATION" && ce.isDeputy(mainWindow.loggedUser.ID) && mainWindow.loggedUser.ID != 0)
                    {
                        pcel.ActualStatus.DisplayName = SuiteI18N.Res("DialogTimeLineLabelStellvertreteranfrage");
                        pcel.ActualStatus.StringId = "Stellvertretung";
                    }
                    else if (isApprovalMussAuchVonStellvetreterGenehmigtWerden && change.ChangeID == "APPLICATION" && ce.Deputy.ID != 0)
                    {
                        pcel.ActualStatus.DisplayName = SuiteI18N.Res("DialogTimeLineLabelStellvertretungBeantragt");
                        pcel.ActualStatus.StringId = change.ChangeID;
                    }
                    else
                    {
                        calClassLabel = "CalendarEntryChangeType" + change.ChangeID;
                        pcel.ActualStatus.DisplayName = SuiteI18N.Res(calClassLabel);
                        pcel.ActualStatus.StringId = change.ChangeID;
                    }
                }
                listPendingCalendarEntry.Add(pcel);
            }
        }

        /// <summary>
        /// Filters the pending list into the bound collection. Timeline-only keeps entries whose
        /// owner has a visible, non-alias employee row; a non-empty type filter keeps matching
        /// types; selected-year keeps entries whose start or end lies within [startDate, endDate].
        /// An entry starting before startDate and ending after endDate matches neither test and is
        /// left out.
        /// </summary>
        public void RefreshListPendingCalendarEntryForBinding()
        {
            if (!isSyncOk)
            {
                return;
            }
            listPendingCalendarEntryForBinding.Clear();
            // ItemsSource is detached while the collection is rebuilt and set again at the end.
            lstCurrentEntries.ItemsSource = null;
            bool isShow;
            foreach (Evrolor.Common.CalendarEntryLight pcel in listPendingCalendarEntry)
            {
                // Checks are reset on every refresh; the early return above prevents this while
                // the user has items checked.
                pcel.IsChecked = false;
                isShow = false;
                if (chkOnlyShowTimeline.IsChecked == true)
                {
                    foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
                    {
                        if (left.IsMitarbeiter() && left.ContextId == (long)pcel.UserId && !left.IsAlias)
                        {
                            isShow = true;
                            break;
                        }
                    }
                }
                else
                {
                    isShow = true;
                }
                if (isShow)
                {
                    if (FilterEntryTypes.Count > 0)
                    {
                        isShow = false;
                        foreach (CalendarEntryType filterType in FilterEntryTypes)
                        {
                            if (filterType.ID == pcel.LightType.Id)
                            {
                                isShow = true;
                                break;
                            }
                        }
                    }
                    if (isShow)
                    {
                        if (chkOnlySelectedYear.IsChecked == true)
                        {
                            if (!(pcel.EntryStart >= this.startDate && pcel.EntryStart <= this.endDate))
                            {
                                if (!(pcel.EntryEnd <= this.endDate && pcel.EntryEnd >= this.startDate))
                                {
                                    isShow = false;
                                }
                            }
                        }
                        if (isShow)
                        {
                            listPendingCalendarEntryForBinding.Add(pcel);
                        }
                    }
                }
            }

            lstCurrentEntries.ItemsSource = listPendingCalendarEntryForBinding;
        }

        /// <summary>
        /// Adds the entries just loaded for one employee to the all-entries list, with localised
        /// status texts. For a logged user other than id 0, only entries of the staff returned by
        /// GetAllMitarbeiterFromLoggedLeader pass, and the look-back window applies as in the
        /// pending list. Entries already listed by Id are skipped; new ones are added by org-unit
        /// and rights rules.
        /// </summary>
        private void FillAllCalendarEntryInBottomList(List<Evrolor.Common.CalendarEntryLight> calEntries)
        {
            if (calEntries == null)
            {
                AppLogManager.Info("FillAllCalendarEntryInBottomList, null object");
                return;
            }
            string calClassLabel;
            AbsenceUser loggedUser = Facade.Instance.GetLoggedUser();
            if (loggedUser == null)
            {
                AppLogManager.Info("FillAllCalendarEntryInBottomList, loggedUser null object");
                return;
            }
            List<Mitarbeiter> liste = new List<Mitarbeiter>();

            //Wenn Entries gefunden wurden
            //Zur Performance-Verbesserung den einen Aufruf von GetAllMitarbeiterFromLoggedLeader
            if (Facade.Instance.GetLoggedUser().ID != 0 && calEntries.Count > 0)
            {
                // Fetched only when there are entries and the user id is not 0, once for all
                // entries of this call.
                liste = Facade.Instance.GetAllMitarbeiterFromLoggedLeader();
            }
            foreach (Evrolor.Common.CalendarEntryLight entry in calEntries)
            {
                if (loggedUser.ID != 0 && loggedUser.HasAuthorisation(UM4Right.UM_SeeEntriesInPast.Description()))
                {
                    DateTime generousDate = DateTime.Today.AddDays(Math.Abs(this.iMaxDaysBack) * -1);

                    if (entry.EntryStart < generousDate)
                    {
                        continue;
                    }
                }
                if (Facade.Instance.GetLoggedUser().ID == 0 || liste.Any(m => m.ID == entry.UserId))
                {
                    if (entry.ActualStatus != null)
                    {
                        entry.ActualStatusOriginal = entry.ActualStatus.StringId;
                        var mitarbeiter = Facade.Instance.GetMitarbeiter(entry.UserId, false, false, false);
                        // Labelled a deputy request only when deputy approval is required for this
                        // employee, the status is APPLICATION and the logged user is the entry's
                        // deputy. Otherwise the status id is localised, e.g. APPROVAL looks up
                        // "CalendarEntryChangeTypeAPPROVAL".
                        if (entry.isDeputyMustApprove(this.deputyApprovals, mitarbeiter.AbsUser) && entry.ActualStatus.StringId == CalendarEntryChangeTypes.APPLICATION && entry.DeputyId == loggedUser.ID)
                        {
                            entry.ActualStatus.DisplayName = SuiteI18N.Res("DialogTimeLineLabelStellvertreteranfrage");
                        }
                        else
                        {
                            calClassLabel = "CalendarEntryChangeType" + entry.ActualStatus.StringId;
                            entry.ActualStatus.DisplayName = SuiteI18N.Res(calClassLabel);
                        }
                    }
                    if (listAllCalendarEntry.Exists(u => u.Id == entry.Id) == false)
                    {
                        if (loggedUser.ID == 0)
                        {
                            listAllCalendarEntry.Add(entry);
                            continue;
                        }

                        // Rules for new entries: id 0 adds everything. An entry from the logged
                        // user's own org unit is added when OrgUnitLevel is 1 or 2. An entry from
                        // a different unit, or any entry when the user holds one of the three
                        // see-entries rights, is added when IDExistsInTrees finds its unit.
                        // Otherwise only the user's own entries are added.
                        if (entry.UserOrgUnitId == loggedUser.OrgUnit.ID)
                        {
                            if (loggedUser.OrgUnitLevel == 2 || loggedUser.OrgUnitLevel == 1)
                            {
                                listAllCalendarEntry.Add(entry);
                                continue;
                            }
                        }

                        if (entry.UserOrgUnitId != mainWindow.li.LoggedUser.OrgUnit.ID ||
                            loggedUser.HasAuthorisation(UM4Right.UM_SeeEntriesFromCompany.Description()) ||
                            loggedUser.HasAuthorisation(UM4Right.UM_SeeEntriesFromOrganisationalUnit.Description()) ||
                            loggedUser.HasAuthorisation(UM4Right.UM_SeeEntriesFromSubordinatedOrganisationalUnit.Description()))
                        {
                            if (QuavaTor.Businnes.Facade.Instance.um.am.AuthOrgUnits.IDExistsInTrees(entry.UserOrgUnitId))
                            {
                                listAllCalendarEntry.Add(entry);
                            }
                        }
                        else
                        {
                            if (entry.UserId == loggedUser.ID)
                            {
                                listAllCalendarEntry.Add(entry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the all-entries list into the bound collection: restricted entries are dropped,
        /// the type filter works as for pending entries, and the date test (start or end within
        /// [startDate, endDate]) applies unconditionally, not only with the selected-year box.
        /// </summary>
        public void RefreshlistAllCalendarEntryForBinding()
        {
            if (!isSyncOk)
            {
                return;
            }
            listAllCalendarEntryForBinding.Clear();
            lstAllEntries.ItemsSource = null;
            bool isShow = true;
            foreach (Evrolor.Common.CalendarEntryLight pcel in listAllCalendarEntry)
            {
                if (pcel.IsRestricted)
                {
                    continue;
                }
                isShow = true;

                pcel.IsChecked = false;
                if (FilterEntryTypes.Count > 0)
                {
                    isShow = false;
                    foreach (CalendarEntryType filterType in FilterEntryTypes)
                    {
                        if (filterType.ID == pcel.LightType.Id)
                        {
                            isShow = true;
                            break;
                        }
                    }
                }

                if (isShow)
                {
                    if (!(pcel.EntryStart >= this.startDate && pcel.EntryStart <= this.endDate))
                    {
                        if (!(pcel.EntryEnd <= this.endDate && pcel.EntryEnd >= this.startDate))
                        {
                            isShow = false;
                        }
                    }
                    if (isShow)
                    {
                        listAllCalendarEntryForBinding.Add(pcel);
                    }
                }
            }

            lstAllEntries.ItemsSource = listAllCalendarEntryForBinding;
        }

        /// <summary>
        /// Decides whether a full entry belongs in the pending view. Hidden types are excluded
        /// unless the overtime parameter is "1"; approved, deleted, PLAN entries and entries
        /// without changes are excluded. User id 0, holders of UM_SeeAllEntries, the owner and the
        /// first deputy get true at once. Other users need the owner's unit in their authorised
        /// trees at level 1 or 2, and the last change must be an open kind.
        /// </summary>
        private bool EntryIsShownInCurrent(CalendarEntry ce)
        {
            if (!ce.Type.VisibleInApp && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitenUeberstundenAnzeigen.Description(), true) != "1")
            {
                return false;
            }
            if (ce.ActualStatus == CalendarEntryChangeTypes.APPROVAL || ce.IsDeleted || ce.ActualStatus == CalendarEntryChangeTypes.PLAN)
            {
                return false;
            }
            if (ce.ChangeEntries.Count == 0)
            {
                return false;
            }
            AbsenceOrganisationalUnit ceOrgUnit;
            bool isShow = false;
            if (mainWindow.loggedUser.ID == 0 || mainWindow.loggedUser.HasAuthorisation(UM4Right.UM_SeeAllEntries.Description()))
            {
                return true;
            }
            else if (ce.User.ID == mainWindow.loggedUser.ID)
            {
                return true;
            }
            else if (ce.Deputy.ID == mainWindow.loggedUser.ID)
            {
                return true;
            }
            else if (ce.Deputy.ID > 0)
            {
                // Deputies 2 to 5 are checked in a chain that stops at the first null. With a
                // first deputy set, the org-unit branch below is not reached, so a user who is
                // none of the deputies gets false even at level 1 or 2.
                if (ce.Deputy2 != null)
                {
                    if (ce.Deputy2.ID == mainWindow.loggedUser.ID)
                    {
                        return true;
                    }
                    if (ce.Deputy3 != null)
                    {
                        if (ce.Deputy3.ID == mainWindow.loggedUser.ID)
                        {
                            return true;
                        }
                        if (ce.Deputy4 != null)
                        {
                            if (ce.Deputy4.ID == mainWindow.loggedUser.ID)
                            {
                                return true;
                            }
                            if (ce.Deputy5 != null)
                            {
                                if (ce.Deputy5.ID == mainWindow.loggedUser.ID)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            //Im Suitebetrieb
            else if (QuavaTor.Businnes.Facade.Instance.um.am.AuthOrgUnits.IDExistsInTrees(ce.User.OrgUnit.ID))
            {
                ceOrgUnit = (AbsenceOrganisationalUnit)QuavaTor.Businnes.Facade.Instance.um.am.AuthOrgUnits.GetOrganisationalUnitByIDInTrees(ce.User.OrgUnit.ID);
                if (ceOrgUnit.OrgUnitLevelOfLoggedUser == 1 || ceOrgUnit.OrgUnitLevelOfLoggedUser == 2)
                {
                    isShow = true;
                }
            }

            if (isShow)
            {
                // Open kinds are CREATE, APPLICATION, DEPUTYAPPROVAL and CANCELAPPLICATION;
                // PARTIALAPPROVAL counts only while the logged user has not yet given a partial
                // approval.
                if (ce.ChangeEntries.Last().ChangeID == "CREATE" ||
                    ce.ChangeEntries.Last().ChangeID == "APPLICATION" ||
                    ce.ChangeEntries.Last().ChangeID == "DEPUTYAPPROVAL" ||
                    ce.ChangeEntries.Last().ChangeID == "CANCELAPPLICATION" ||
                    (ce.ChangeEntries.Last().ChangeID == "PARTIALAPPROVAL" && !ce.HasPartialApprovalBy(mainWindow.loggedUser)))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion TABS

        #region Sortiert List of Absences and Entries

        /// <summary>
        /// Sorting goes through the view's SortDescriptions, with sortBy as the property path;
        /// clearing first leaves a single sort key.
        /// </summary>
        private void SortingCurrentEntriesList()
        {
            lstCurrentEntries.Items.SortDescriptions.Clear();
            lstCurrentEntries.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        private void SortingAllEntriesList()
        {
            this.lstAllEntries.Items.SortDescriptions.Clear();
            this.lstAllEntries.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(sortBy, sortDir));
        }

        #endregion Sortiert List of Absences and Entries

        #endregion Private Methoden

        /// <summary>
        /// Uses the cache range, not the visible range. It does nothing before a cache range exists
        /// and expects CacheEndDate to be set whenever CacheStartDate is.
        /// </summary>
        public void RecalculationAvailabilityForAll()
        {
            if (dataGridPanel.CacheStartDate != null)
            {
                RefreshAvailabilityForAll(dataGridPanel.CacheStartDate.Value, dataGridPanel.CacheEndDate.Value);
            }
        }

        /// <summary>
        /// Counts, per department cell and day of [start, end), the department's available
        /// employees. First each department cell's AvailabilityCount is set to 0; then each
        /// employee row adds 1 to its parent department's cell for each available day, skipping
        /// hidden rows unless showDeactivated is on. Does nothing when availability display is off
        /// or the personnel module is inactive.
        /// </summary>
        public void RefreshAvailabilityForAll(DateTime start, DateTime end)
        {
            if (!showAvailability || !QuavaTor.Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                return;
            }
            PreVisualOneCell cellGroup; PreVisualOneCell cellAbteilung;
            FlexGrid_LeftHeader parent;
            bool isUserAvailability;

            foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader_ALL)
            {
                if (!left.IsAbteilung())
                {
                    continue;
                }
                for (System.DateTime datum = start; datum < end; datum = datum.AddDays(1))
                {
                    dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out cellGroup);
                    cellGroup.AvailabilityCount = 0;
                }
            }

            foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader_ALL)
            {
                if (left.IsMitarbeiter())
                {
                    if (!mainWindow.showDeactivated && left.IsAusgeblendet)
                    {
                        continue;
                    }
                    // The parent is the department row whose ContextId equals the employee's
                    // UnitParentId; First throws InvalidOperationException when leftHeader_ALL has
                    // no such row.
                    parent = dataGridPanel.leftHeader_ALL.First(l => l.ContextId == left.UnitParentId && l.IsAbteilung());

                    for (System.DateTime datum = start; datum < end; datum = datum.AddDays(1))
                    {
                        dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out cellGroup);
                        dataGridPanel.FlexGridDataCache[parent.No].TryGetValue(datum, out cellAbteilung);
                        isUserAvailability = true;

                        // Non-work days and holidays make the employee unavailable before any
                        // entry is looked at.
                        if (!cellGroup.IsWorkDay || cellGroup.IsHoliday)
                        {
                            isUserAvailability = false;
                        }

                        if (isUserAvailability && cellGroup.IsSomethingInCell)
                        {
                            foreach (SomethingInCell sic in cellGroup.ListOfSomething)
                            {
                                if (sic.IsUserNotWorking)
                                {
                                    isUserAvailability = false;
                                    break;
                                }
                                // A half day is an absence type with MORNING or AFTERNOON. A
                                // completed full-day entry blocks; a completed half day blocks
                                // only with calcHalfDaysAvailability; a pending full day only with
                                // calcApplicatedAvailability; a pending half day needs both flags.
                                // A completed morning absence with calcHalfDaysAvailability false
                                // leaves the employee counted as available.
                                if (sic.IsEntryInCell)
                                {
                                    bool isHalfday = false;
                                    if (sic.calendarEntry.LightType.IsAbsence)
                                    {
                                        if (sic.calendarEntry.EntryDayTime.ID == "AFTERNOON" || sic.calendarEntry.EntryDayTime.ID == "MORNING")
                                        {
                                            isHalfday = true;
                                        }
                                    }
                                    bool isCompleted = sic.calendarEntry.IsCompleted;
                                    bool isPending = sic.calendarEntry.IsPending;

                                    if (!isHalfday && isCompleted)
                                    {
                                        isUserAvailability = false;
                                        break;
                                    }
                                    if (calcHalfDaysAvailability && isHalfday && isCompleted)
                                    {
                                        isUserAvailability = false;
                                        break;
                                    }
                                    if (!isHalfday && calcApplicatedAvailability && isPending)
                                    {
                                        isUserAvailability = false;
                                        break;
                                    }
                                    if (calcHalfDaysAvailability && isHalfday && calcApplicatedAvailability && isPending)
                                    {
                                        isUserAvailability = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (isUserAvailability)
                        {
                            ++cellAbteilung.AvailabilityCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds AvailabilityHierarchicalSummingCount for visible department rows over the visible
        /// range. Each row first takes its own count, then adds it to every ancestor along
        /// UnitParentId, or only to the root row. A row resets its sum when visited, so parents
        /// must precede their descendants in leftHeader. Root R (own 2), child A (3), grandchild B
        /// (1), in that order, give A = 3 + 1 = 4 and R = 2 + 3 + 1 = 6.
        /// </summary>
        public void RefreshAvailabilityForShownUnits()
        {
            if (!showAvailability || !QuavaTor.Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                return;
            }

            PreVisualOneCell cell;
            PreVisualOneCell cellSum;
            FlexGrid_LeftHeader parent;
            int? praParentId;

            foreach (FlexGrid_LeftHeader left in dataGridPanel.leftHeader)
            {
                if (!left.IsAbteilung())
                {
                    continue;
                }
                for (System.DateTime datum = startDate; datum < endDate; datum = datum.AddDays(1))
                {
                    dataGridPanel.FlexGridDataCache[left.No].TryGetValue(datum, out cell);

                    cell.AvailabilityHierarchicalSummingCount = cell.AvailabilityCount;

                    praParentId = left.UnitParentId;

                    if (isHierarchicalAvailabilitySumming)
                    {
                        while (praParentId != null)
                        {
                            parent = dataGridPanel.leftHeader_ALL.First(l => l.ContextId == praParentId && l.IsAbteilung());

                            dataGridPanel.FlexGridDataCache[parent.No].TryGetValue(datum, out cellSum);

                            cellSum.AvailabilityHierarchicalSummingCount = cellSum.AvailabilityHierarchicalSummingCount + cell.AvailabilityCount;
                            praParentId = parent.UnitParentId;
                        }
                    }
                    else if (isSummingAvailabilityToRoot)
                    {
                        parent = dataGridPanel.leftHeader_ALL.First(l => l.ContextId == 0 && l.IsAbteilung());

                        dataGridPanel.FlexGridDataCache[parent.No].TryGetValue(datum, out cellSum);

                        cellSum.AvailabilityHierarchicalSummingCount = cellSum.AvailabilityHierarchicalSummingCount + cell.AvailabilityCount;
                    }
                }
            }
        }

        public void Cheking()
        {
        }

        public void RefreshList()
        {
        }

        /// <summary>
        /// Nach Speichern des Termins für dieses Panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void fensterTerminLeisten_Saved(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the grid with ReloadTyp.ExterneEventRefresh and the single reason
            // TerminLeistenChanged. sender and e are not used, so the date-list methods above call
            // it with nulls.
            using (var wc = new WaitCursor())
            {
                List<ExterneChangedVariant> reloadActions = new List<ExterneChangedVariant>();
                reloadActions.Add(ExterneChangedVariant.TerminLeistenChanged);
                GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, reloadActions);
            }
        }

        /// <summary>
        /// Reasons collected for the next full reload; the visibility handler passes them with
        /// ReloadTyp.LocalPropertyChanged and clears them afterwards.
        /// </summary>
        public List<ExterneChangedVariant> reloadActions = new List<ExterneChangedVariant>();

        /// <summary>
        /// Does deferred work when the tab becomes visible. Without login info on the main window,
        /// it only records the visibility. On the first start or after a new login it applies the
        /// stored layout, sets up and loads the department tree, hooks its events and reloads with
        /// FirstLoad or NewLogin. Otherwise it reloads only if the main window flagged a full
        /// reload. Exceptions are logged, not rethrown.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                // Recorded before the login check, so the main window knows the tab's visibility
                // even when nothing is loaded.
                mainWindow.MasterTabUMIsVisible = (bool)e.NewValue;
                if (mainWindow.li == null)
                {
                    return;
                }
                if ((bool)e.NewValue)
                {
                    if (isLoginNewUser || isErsteStart)
                    {
                        using (var wc = new WaitCursor())
                        {
                            SetGUI();

                            if (isErsteStart)
                            {
                                this.SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.On, EvroLor.Common.EnumAbtAuswahlHierarchisch.CheckBox);
                            }
                            this.ResetButtons();
                            // Hooks the tree events again after ResetToNewLoginUser removed them;
                            // the remove-then-add in SetAbtAuswahlHierarchisch prevents double
                            // handlers.
                            this.SetAbtAuswahlHierarchisch();
                            this.abteilungenTreeControl.SetAbteilungList();
                        }

                        if (isErsteStart)
                        {
                            GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.FirstLoad);
                        }
                        else
                        {
                            using (var wc = new WaitCursor())
                            {
                                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.NewLogin);
                            }
                        }
                        // The tree is enabled after the reload, and the flags are cleared so later
                        // visibility changes take the lighter branch.
                        this.abteilungenTreeControl.gridTvAbteilungen.IsEnabled = true;
                        this.isLoginNewUser = false;
                        mainWindow.NeedReloadFlexGridAll = false;
                    }
                    else if (mainWindow.NeedReloadFlexGridAll)
                    {
                        using (var wc = new WaitCursor())
                        {
                            GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.LocalPropertyChanged, reloadActions);
                            mainWindow.NeedReloadFlexGridAll = false;

                            reloadActions.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Gecheckte Abteilungen haben sich geändert.
        /// Alle DatenGrids updaten
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void abteilungenTreeControl_CheckedUnitChanged(object sender, RoutedEventArgs e)
        {
            // Both tree events start the same ChangedAbteilungSelection reload.
            try
            {
                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.ChangedAbteilungSelection);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        public void abteilungenTreeControl_HierarchicalCheckIsFinished(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.ChangedAbteilungSelection);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button für "Alle-GridSplitters"
        /// </summary>
        public void GridSplitterAllClick()
        {
            // Toggles each pane from its own state rather than setting both to one state: left
            // shown with bottom hidden becomes left hidden with bottom shown. Each toggle stores
            // its state and refreshes the combined button.
            try
            {
                if (!SplitterAllStateLeft)
                {
                    DisplayLeftSide();
                }
                else
                {
                    HideLeftSide();
                }
                if (!SplitterAllStateBottom)
                {
                    DisplayBottomSide();
                }
                else
                {
                    HideBottomSide();
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
            }
        }

        /// <summary>
        /// Doppelklick auf den vertikalen GridSplitter - Linke Seite verstecken bzw. anzeigen
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterVertikal_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Decides by the actual width rather than SplitterAllStateLeft, so a pane dragged
                // to zero width counts as hidden.
                if (gridColumnNo0.ActualWidth == 0)
                {
                    DisplayLeftSide();
                }
                else
                {
                    HideLeftSide();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// vertikalen GridSplitter geschlossen - Breite der linken Seite speichern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterVertikal_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                // A drag that ends at zero width is not stored, so the last non-zero width is kept
                // for showing the pane again.
                if (gridColumnNo0.ActualWidth != 0)
                {
                    LetzteBreiteDerRessourcenGrids = gridColumnNo0.ActualWidth;
                    Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterLeft.ToString(), gridColumnNo0.ActualWidth.ToString());
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button für vertikalen GridSplitter - Linke Seite verstecken bzw. anzeigen
        /// </summary>
        public void GridSplitterVertikalClick()
        {
            try
            {
                if (gridColumnNo0.ActualWidth == 0)
                {
                    DisplayLeftSide();
                }
                else
                {
                    HideLeftSide();
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
            }
        }

        /// <summary>
        /// Doppelklick auf den horizontalen GridSplitter - Untere Seite verstecken bzw. anzeigen
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterHorizontal_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (gridRowNo2.ActualHeight == 0)
                {
                    DisplayBottomSide();
                }
                else
                {
                    HideBottomSide();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// horizontalen GridsSplitter vorbei-geschoben - Höhe der unteren Seite speichern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterHorizontal_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                if (gridRowNo2.ActualHeight != 0)
                {
                    LetzteHoeheDerOffenenEintraegeGrids = gridRowNo2.ActualHeight;
                    Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterBottom.ToString(), gridRowNo2.ActualHeight.ToString());
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button für horizontalen GridSplitter - Untere Seite verstecken bzw. anzeigen
        /// </summary>
        public void GridSplitterHorizontalClick()
        {
            try
            {
                if (gridRowNo2.ActualHeight == 0)
                {
                    DisplayBottomSide();
                }
                else
                {
                    HideBottomSide();
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
            }
        }

        /// <summary>
        /// Abwesenheit ausgewählt (Checkbox) => Refresh Panel
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AbsenceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.EntryTypeCheckChanged);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Tabellenreitung auswaehlen = > Termin im Grid markieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstCurrentEntries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                lstCurrentEntriesSelectionChanged();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Tabellenreitung auswaehlen = > Termin im Grid markieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstAllEntries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                lstAllEntriesSelectionChanged();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// CheckBox ausgewählt
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnlySelectedYear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.EntryTypeCheckChanged);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// CheckBox ausgewählt
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnlyShowTimeline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wc = new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.EntryTypeCheckChanged);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Neu-Sortieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstCurrentEntries_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The column's Tag holds the property path to sort by. Clicking the header that is
                // already sorted ascending switches to descending; any other click, including a
                // third click on the same header, sorts ascending. The previous arrow is removed
                // from whichever list it was on.
                GridViewColumnHeader column = sender as GridViewColumnHeader;

                sortBy = column.Tag.ToString();

                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;

                // listViewSortAdorner is set together with listViewSortCol, so it is non-null
                // whenever the header matches.
                if (listViewSortCol == column && listViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, sortDir);

                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                SortingCurrentEntriesList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Neu-Sortieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstAllEntries_Header_Click(object sender, RoutedEventArgs e)
        {
            // Same logic as the pending-list header click, sorting lstAllEntries instead.
            try
            {
                GridViewColumnHeader column = sender as GridViewColumnHeader;

                sortBy = column.Tag.ToString();

                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;

                if (listViewSortCol == column && listViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, sortDir);

                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                SortingAllEntriesList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button Freigabe eines Stellvetreters
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeputyAccept_Click(object sender, RoutedEventArgs e)

        {
            try
            {
                // The button and menu handlers act on selectionEntryId and log any exception
                // instead of letting it propagate.
                DeputyAccept(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button Stellvertreter lehnt ab
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeputyDisapprove_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Button bestätigen eines Antrags
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApprove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // msgBox keeps its default true, so the final message dialog is shown.
                ToApproveEntry(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button jemanden verweigern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void btnRejectCancelation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RejectCancelation(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Button fuer Stornieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CancelEntryOrApplicatinEntry(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void CancelEntryOrApplicatinEntry(ulong selectionEntryId)
        {
        }

        /// <summary>
        /// Stellvetreter freigeben
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDeputyAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DeputyAccept(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Stellvertreter lehnt ab
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void menuDeputyDisapprove_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Antrag bestätigen
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuApprove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToApproveEntry(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Jemanden verweigern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void menuRejectCancelation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RejectCancelation(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Termin stornieren
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void menuCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CancelEntryOrApplicatinEntry(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs only on a real change of tab: tabControlSelectedIndex starts at 99, which is
        /// neither tab's index, so the first selection of either tab runs. Switching clears every
        /// check and re-applies the new tab's list selection to the grid, so selectionEntryId
        /// follows the visible list.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tabControl.SelectedIndex == 0)
                {
                    if (tabControlSelectedIndex != 0)
                    {
                        this.ClearChecked();
                        lstCurrentEntriesSelectionChanged();
                        tabControlSelectedIndex = 0;
                    }
                }
                else if (tabControl.SelectedIndex == 1)
                {
                    if (tabControlSelectedIndex != 1)
                    {
                        this.ClearChecked();
                        lstAllEntriesSelectionChanged();
                        tabControlSelectedIndex = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Termin Eigenschaften anzeigen
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertiesSelected(selectionEntryId);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private int tabControlSelectedIndex = 99;

        public void abteilungenTreeControl_SelectedChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Textfeld geändert für Suche nach Mitarbeiter oder Abteilung
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a pending change of the search text the click does nothing.
                if (!txtSearchIsChanged)
                {
                    return;
                }

                GridReloadDispatcher.ReloadFlexGridControl(this, ReloadTyp.FilterChanged);
                this.txtSearchIsChanged = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// horizontalen GridsSplitter vorbei-geschoben - Höhe des Abteilungsbaum speichern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterAbteilungHorizontal_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                // A collapsed row of height 0 is not stored.
                if (gridAteilungRowNo2.ActualHeight != 0)
                {
                    Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterAbteilung.ToString(), gridAteilungRowNo2.ActualHeight.ToString());
                    LetzteHoeheAbteilungGridHeight = gridAteilungRowNo2.ActualHeight;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Horizontale GridsSplitter vorbei-geschoben - Breite der anzuzeigenden Spalten speichern
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitterUntenWidth_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                // Stored after every drag, whatever the resulting width.
                Facade.Instance.SetUserSettings(mainWindow.loggedUser.ID, Evrolor.Common.UserSettingsEnum.UM_GridSplitterUntenWidth.ToString(), GridSplitterUntenWidthNo0.ActualWidth.ToString());
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Rightclick on Entries - Show ContextMenu
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntrysList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Builds a new context menu for the clicked item on each right-button press and
                // opens it at once; the entry comes from the item's Content, and both false flags
                // go to AddEntryContextMenu unchanged.
                var listViewItem = (System.Windows.Controls.ListViewItem)sender;
                if (listViewItem == null || listViewItem.Content == null)
                {
                    return;
                }
                Evrolor.Common.CalendarEntryLight lightEntry = (Evrolor.Common.CalendarEntryLight)listViewItem.Content;
                ContextMenu mnu = new ContextMenu();
                this.dataGridPanel.AddEntryContextMenu(ref mnu, lightEntry, false, false);
                listViewItem.ContextMenu = mnu;

                listViewItem.ContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// List  IsChecked_Click
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsChecked_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds SyncList from the checked items of the active tab's list:
            // tabControlSelectedIndex 0 means the pending list, any other value the all-entries
            // list. isSyncOk stays false while at least one item is checked.
            try
            {
                SyncList.Clear();
                var grid = tabControlSelectedIndex == 0 ? lstCurrentEntries : lstAllEntries;
                foreach (Evrolor.Common.CalendarEntryLight bind in grid.Items)
                {
                    if (bind.IsChecked)
                    {
                        SyncList.Add(bind);
                    }
                }
                isSyncOk = SyncList.Count == 0;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Acts only when something is checked: it empties SyncList, sets isSyncOk back to true so
        /// list refreshes run again, and unchecks the items in both bound lists.
        /// </summary>
        public void ClearChecked()
        {
            if (SyncList.Count > 0)
            {
                SyncList.Clear();
                isSyncOk = true;
                foreach (Evrolor.Common.CalendarEntryLight bind in listPendingCalendarEntryForBinding)
                {
                    bind.IsChecked = false;
                }
                foreach (Evrolor.Common.CalendarEntryLight bind in listAllCalendarEntryForBinding)
                {
                    bind.IsChecked = false;
                }
            }
        }
    }
}
