/*
 * Sets up a window of options for one report type (BerichtTyp), either for a one-off report or as
 * a sync service job template. Each constructor calls InitializeComponent and stores the report
 * type. Depending on the entry point, it then picks the sync job type, preloads one employee with
 * a date range or calendar year, stores a year and user for later, or loads an existing job by id
 * for editing. SetDefaultInterval runs last in three of the four constructors and fills the job's
 * interval and relative view only for sync templates. The edit constructor skips it, so a loaded
 * job keeps its own values. IAbteilungenSelected switches the window between an organisational
 * unit list and an employee list, and it must only be set after the controls exist.
 */
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Property;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;


namespace QuavaTor
{
    public partial class BerichtOptionen : Window
    {
        /// <summary>
        /// Report type that every branch below tests; each constructor sets it, and the edit
        /// constructor does so by casting the loaded job's ContextTyp.
        /// </summary>
        public BerichtTyp bericht { get; set; }

        /// <summary>
        /// Null when the application's main window is not a MainWindow, because it is taken with an
        /// as cast.
        /// </summary>
        private MainWindow mainWindow;

        public DateTime Von { get; set; }
        public DateTime Bis { get; set; }

        /// <summary>
        /// Nullable start and end passed to the user/range constructor; for
        /// UrlaubsUebersichtBericht they are stored before SetVonBis is called.
        /// </summary>
        public DateTime? metaVon { get; set; }
        public DateTime? metaBis { get; set; }

        public DateTime Jahr { get; set; }
        public DateTime DpKW { get; set; }
        public DateTime DpKWVon { get; set; }
        public DateTime DpKWBis { get; set; }

        /// <summary>
        /// Kept false while the calendar year combo box is being filled in the user/range
        /// constructor and set true right after, so anything reading it during the fill sees false.
        /// </summary>
        private bool isCbokalendareSet = false;
        /// <summary>
        /// SetDefaultInterval writes defaults into syncServiceJob only when this is true; the edit
        /// constructor forces it to true.
        /// </summary>
        private bool IsSyncTemplate { get; set; } = false;

        /// <summary>
        /// Set true only by the constructor that loads an existing job by id.
        /// </summary>
        private bool IsBerictEdit { get; set; }= false;
        public ObservableCollection<Mitarbeiter> Mitarbeiter { get; set; } = new ObservableCollection<Mitarbeiter>();

        /// <summary>
        /// Public backing field: writing it directly changes the flag without updating any control,
        /// whereas the property below also switches lists and buttons.
        /// </summary>
        public bool iAbteilungenSelected;
        public bool IAbteilungenSelected
        {
            get
            {
                return iAbteilungenSelected;
            }
            set
            {
                iAbteilungenSelected = value;
                // True shows the unit list and disables the oneself and sub-employee buttons;
                // false shows the employee list and enables all four buttons. The own-unit and
                // sub-unit buttons stay enabled either way. The setter touches controls, so it
                // needs InitializeComponent to have run.
                if (value)
                {
                    lstvAbteilungen.Visibility = Visibility.Visible;
                    lstvMitarbeiter.Visibility = Visibility.Collapsed;
                    btnOneself.IsEnabled = false;
                    btnbOwnUnit.IsEnabled = true;
                    btnSubUnits.IsEnabled = true;
                    btnMySubMitarbeiter.IsEnabled = false;
                }
                else
                {
                    lstvAbteilungen.Visibility = Visibility.Collapsed;
                    lstvMitarbeiter.Visibility = Visibility.Visible;
                    btnOneself.IsEnabled = true;
                    btnbOwnUnit.IsEnabled = true;
                    btnSubUnits.IsEnabled = true;
                    btnMySubMitarbeiter.IsEnabled = true;
                }
            }
        }

        public ObservableCollection<OrganisationalUnit> Abteilungen { get; set; } = new ObservableCollection<OrganisationalUnit>();
        public ObservableCollection<Mitarbeiter> MitarbeiterNachFilter { get; set; } = new ObservableCollection<Mitarbeiter>();

        private List<ulong> manualToSendList = new List<ulong>();
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        private string sortBy;
        private ListSortDirection sortDir;

        private ObservableCollection<SkillVM> skillsListVM = new ObservableCollection<SkillVM>();
        private CalendarEntryTypeList calEntryTypes = new CalendarEntryTypeList();
        private ObservableCollection<CalendarEntryType> listCalendarEntryTypes;
        private ObservableCollection<CalendarEntryType> CalendarEntryTypes = new ObservableCollection<CalendarEntryType>();

        private ObservableCollection<Evrolor.Common.Core.EvrolorAnAbwesenheitPresentationElement> AnAbwesenheiten { get; set; } = new ObservableCollection<Evrolor.Common.Core.EvrolorAnAbwesenheitPresentationElement>();
        public List<EvrolorAnAbwesenheitPresentationElement> AnAbwesenheitenSelektiert { get; set; } = new List<EvrolorAnAbwesenheitPresentationElement>();

        private List<EvrolorAnAbwesenheitPresentationElement> entryTypList { get; set; } = new List<Evrolor.Common.Core.EvrolorAnAbwesenheitPresentationElement>();
        private ObservableCollection<CalendarEntryChange> listStatuses;
        private ObservableCollection<CalendarEntryChange> Status = new ObservableCollection<CalendarEntryChange>();

        private int lstvAbsencesCount = 0;
        private int lstvStatusCount = 0;

        /// <summary>
        /// Starts as a new job; the edit constructor replaces it with the job loaded by id before
        /// InitializeComponent runs.
        /// </summary>
        public SyncServiceJob syncServiceJob { get; set; } = new SyncServiceJob();

        /// <summary>
        /// Initial value is UMBericht, which the constructors keep unless the report is
        /// ZegeitgutschriftKabinenUserBericht; the user/range and year/user constructors never
        /// change it.
        /// </summary>
        private SyncServiceJobs syncServiceJobTyp = SyncServiceJobs.UMBericht;

        public List<Property> PropertyFilterList = new List<Property>();

        /// <summary>
        /// Set only by the year/user constructor, which stores selectedYear and userId instead of
        /// loading the employee.
        /// </summary>
        private bool needSetParameters = false;

        private int selectedYear;

        private ulong userId;

        private bool isNeedPeriod = false;
        private List<EmailTemplate> emailtemplateList;
        private EnumAbtAuswahlHierarchisch abt;

        /// <summary>
        /// Absence reports map to the absence template and ZegeitgutschriftKabinenUserBericht maps
        /// to the work-time template. Every other type keeps EvrolorReportSyncTemplate.
        /// </summary>
        public BerichtOptionen(BerichtTyp bericht, bool isSyncTemplate = false)
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;
            this.bericht = bericht;

            IsSyncTemplate = isSyncTemplate;           

            // The three ABW branches assign the value the field already starts with, so only the
            // ZegeitgutschriftKabinenUserBericht branch changes the result.
            if (this.bericht == BerichtTyp.EvrolorABWMitgliederBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if (this.bericht == BerichtTyp.EvrolorABWMitarbeiterBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if (this.bericht == BerichtTyp.EvrolorABWMArbeiterBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if (this.bericht == BerichtTyp.ZegeitgutschriftKabinenUserBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.ZEBericht;
            }
            // Runs after IsSyncTemplate is stored, because it returns at once when that flag is
            // false.
            SetDefaultInterval();

        }

        public BerichtOptionen(BerichtTyp bericht, ulong userId, DateTime? von, DateTime? bis, bool isSyncTemplate = false)
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;

            this.bericht = bericht;
            if (bericht == BerichtTyp.UrlaubsUebersichtBericht)
            {
                // The employee is added to Mitarbeiter before MitarbeiterFiltering and
                // AnzahlMitarbeiterAktualisieren run, so the filtered list and count include it.
                var mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, false, false);
                this.Mitarbeiter.Add(mitarbeiter);
                MitarbeiterFiltering();
                AnzahlMitarbeiterAktualisieren();

                this.metaVon = von;
                this.metaBis = bis;
                this.SetVonBis();
            }
            else if (bericht == BerichtTyp.BerichtJahresKalendar)
            {
                var mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, false, false);
                this.Mitarbeiter.Add(mitarbeiter);
                MitarbeiterFiltering();
                AnzahlMitarbeiterAktualisieren();

                // von.Value throws InvalidOperationException when von is null, so this report type
                // needs a start date; only its year is passed on, and bis is not used in this
                // branch.
                int metaYearVon = von.Value.Year;
                this.isCbokalendareSet = false;
                this.FillcboKalendarYear(userId, metaYearVon);
                this.isCbokalendareSet = true;
            }
            // Assigned after the report branches but before SetDefaultInterval, which depends on
            // it; report types other than the two above only get the interval defaults here.
            IsSyncTemplate = isSyncTemplate;
            SetDefaultInterval();
        }

        public BerichtOptionen(int selectedYear, ulong userId, bool isSyncTemplate = false)
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;

            // The report type is fixed to the annual calendar; no employee is loaded, and the year
            // and user are only kept in fields.
            this.bericht = BerichtTyp.BerichtJahresKalendar;
            needSetParameters = true;

            this.selectedYear = selectedYear;
            this.userId = userId;

            IsSyncTemplate = isSyncTemplate;
            SetDefaultInterval();
        }

        public BerichtOptionen(int syncServiceJobId)
        {
            // The job is fetched before InitializeComponent, so syncServiceJob already holds it
            // when the controls are built.
            syncServiceJob = Facade.Instance.GetSyncServiceJob(syncServiceJobId);
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;

            // The report type comes from the stored job, so the branches below pick the sync job
            // type from what was saved.
            this.bericht = (BerichtTyp)syncServiceJob.ContextTyp;

            IsBerictEdit = true;
            IsSyncTemplate = true;

            if (this.bericht == BerichtTyp.EvrolorABWMitgliederBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if(this.bericht == BerichtTyp.EvrolorABWMitarbeiterBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if(this.bericht == BerichtTyp.EvrolorABWMArbeiterBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.UMBericht;
            }
            else if(this.bericht == BerichtTyp.ZegeitgutschriftKabinenUserBericht)
            {
                syncServiceJobTyp = SyncServiceJobs.ZEBericht;
            }    

            // Set after InitializeComponent because the setter changes control visibility;
            // SetDefaultInterval is not called, so the job's saved interval stays as loaded.
            IAbteilungenSelected = GetIsAbteilungenSelected(syncServiceJob);
        }

        // Setter der Standard Werte Intervall
        private void SetDefaultInterval()
        {
            // For non-templates nothing is written; with isSyncTemplate true and AUZeitenBericht,
            // the job becomes Monatlich with VorigenMonat. The five calendar-week and jubilee
            // types match an empty branch and keep the job's existing interval, as do types that
            // no branch lists.
            if (!IsSyncTemplate) return;

            if (this.bericht == BerichtTyp.ZegeitgutschriftKabinenUserBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.EvrolorABWMitgliederBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.EvrolorABWMitarbeiterBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.EvrolorABWMArbeiterBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.MitarbeiterBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.ExcelEintraegeBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.DetaillierterMitarbeiterBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.AUZeitenBericht)
            {
                // Monthly reports look back one whole month instead of one week.
                syncServiceJob.IntervalDaten.Interval = Interval.Monatlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.VorigenMonat;
            }
            else if (this.bericht == BerichtTyp.StundenbuchBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.MonatsübersichtBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.UrlaubsUebersichtBericht)
            {
                // Most branches, this one included, set the same weekly interval looking at the
                // previous week.
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.BerichtKWProWoche
                || this.bericht == BerichtTyp.BerichtJubilareProWoche
                || this.bericht == BerichtTyp.BerichtKalendarWoche
                || this.bericht == BerichtTyp.BerichtKWProWocheUnitBericht
                || this.bericht == BerichtTyp.BerichtKalendarWocheUnitBericht
            )
            {
            }
            else if (this.bericht == BerichtTyp.JahresAUBericht)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }             
            else if (this.bericht == BerichtTyp.BerichtSaldo)
            {
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.LetzteWoche;
            }
            else if (this.bericht == BerichtTyp.BerichtJahresKalendar)
            {
                // Weekly interval like most types, but the relative view covers the current year
                // rather than the last week.
                syncServiceJob.IntervalDaten.Interval = Interval.Wöchentlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.DiesesJahr;
            }             
            else if (this.bericht == BerichtTyp.NachtarbeitUserBericht)
            {
                // Same monthly defaults as AUZeitenBericht: a monthly run looking at the previous
                // month.
                syncServiceJob.IntervalDaten.Interval = Interval.Monatlich;
                syncServiceJob.IntervalDaten.RelativeView = BerichtRelativeView.VorigenMonat;
            }
        }
    }
}
