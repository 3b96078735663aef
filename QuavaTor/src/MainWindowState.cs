using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Microsoft.Exchange.WebServices.Data;
using NFCSharp;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Themes;
using Property = EvroLor.Utils.Property.Property;

namespace QuavaTor
{
    /// <summary>
    /// The main window's constructor and the state that its partial files and the dialogs read
    /// (Application.Current.MainWindow as MainWindow): login, rights, timers, display period and
    /// the methods that apply them to the code-built window.
    /// </summary>
    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the progress (0..100) as sender while the Exchange public folders are read.
        /// </summary>
        public event RoutedEventHandler PublicFoldersStatusChanged;

        #region login and rights
        public LoginInfo li;
        public AbsenceUser loggedUser;
        public bool connected;
        public Evrolor.Zeiterfassung.Data.User autoLoginUser;
        public bool bWindowsUser;

        public bool mayAdmUsers;
        public bool mayAdmEntryTypes;
        public bool mayAdmProjects;
        public bool mayMonatAbschlissen;
        public bool mayAdmDateLists;
        public bool mayAdmGS;
        public bool mayAdmZEGS;
        public bool mayPrintReports;
        public bool mayReportPlanung;
        public bool mayAdmLicenses;
        public bool mayFilterUsing;
        public bool mayCardIdAdd;
        public bool isAdminOrLeaderOrAssistant;
        public bool CanAdministrate;
        public bool IsEnableDatebarsAdministration;
        public bool IsEnableDatebarsVisible = true;
        public bool IsTimeLineRestricted;
        /// <summary>
        /// The shift module is switched on (global setting) and licensed.
        /// </summary>
        public bool ModulSchichtenAktiv
        {
            get { return GlobalCache.Instance.IsSchichtenModulAktiv && Facade.Instance.IsSchichtenModulAktiviert(); }
        }
        #endregion

        #region start dialog, language, theme
        public ErsteDialoge ersteDialog = new ErsteDialoge();
        public List<ComboBoxItem> clientSprachen = new List<ComboBoxItem>();
        public int selektierteSprache;
        public int LCID;
        public bool bearbeitenSprache;
        public Visibility editiermodusVisibility = Visibility.Collapsed;
        private Visibility isLanguageEditMode = Visibility.Collapsed;
        public Visibility IsLanguageEditMode
        {
            get { return isLanguageEditMode; }
            set
            {
                isLanguageEditMode = value;
                OnPropertyChanged(nameof(IsLanguageEditMode));
            }
        }
        public ThemesEnum actualTheme = ThemesEnum.Default;
        #endregion

        #region installed programs, update, help
        public string zePath;
        public string infoBoardPath;
        public bool isZeiterfassungReady;
        public bool isInfoBoardReady;
        private UpdateChecker updatecheck;
        private string sNetworkUpdatePath;
        private string sNetworkUpdateParam;
        private string sNetworkUpdateVersion;
        private bool bAutoUpdate;
        private bool bNetworkUpdate;
        private WndHilfe hilfeFenster;
        public bool IsHilfeFensterGeoeffnet;
        public WndProtokoll dialogProtokoll;
        public SyncServiceJob selectedJobForLogs;
        public string sqlPathGlobal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");

        /// <summary>
        /// The program version as the dialogs append it to their titles.
        /// </summary>
        public string titleVersion
        {
            get { return VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version); }
        }
        #endregion

        #region timers and workers
        private DispatcherTimer resizeTimer;
        public DispatcherTimer entriesSyncTimer;
        public DispatcherTimer calculationWorksSyncTimer;
        private DispatcherTimer autoShutdown;
        public BackgroundWorker bgGetPublicFolders;
        private BackgroundWorker bgWaitForNextPublicFolders;
        public bool isBgGetPublicFoldersCancel;
        public ExchangeFolderList ExchangePublicFolders = new ExchangeFolderList();
        public ExchangeService _exService;
        public NFCReader nfcReader;
        public bool isInLogoutProcess;
        #endregion

        #region planner grid
        public List<Property> PropertyFilterList = new List<Property>();
        public bool showDeactivated;
        public ulong startSelectedEntryId;
        public int numberOfMonthsForDisplay = 3;
        public DateTime EntryStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

        /// <summary>
        /// Exclusive end of the displayed period: numberOfMonthsForDisplay months after the start.
        /// </summary>
        public DateTime EntryEndDate
        {
            get { return EntryStartDate.AddMonths(numberOfMonthsForDisplay); }
        }
        public bool FlexGridToolTipIsStop;
        public bool NeedReloadFlexGridAll;
        public bool FillHistorischeArbeitszeitenWorkerIsFinished = true;
        public bool isBerichListeChanged;
        public int unitID;
        public bool IsLoggedPersonalAkteLoaded;
        private bool masterTabUMIsVisible;
        public bool MasterTabUMIsVisible
        {
            get { return masterTabUMIsVisible; }
            set
            {
                masterTabUMIsVisible = value;
                SetRibbonButtondependsOnMasetUMISVisible(value);
            }
        }
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            // The code-built view hands the two side panels' choices on to their handlers.
            toolsControlListUser.IsSelectedUsers += toolsControlListUser_IsSelectedUsers;
            toolsControlListUnit.IsSelectedUnit += toolsControlListUnit_IsSelectedUnit;

            resizeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            entriesSyncTimer = new DispatcherTimer();
            calculationWorksSyncTimer = new DispatcherTimer();

            LoadUserSettings();
        }

        /// <summary>
        /// Before login: the login tab alone, the ribbon hidden.
        /// </summary>
        public void SetAllTabs()
        {
            SetAllTabs(2);
        }

        /// <summary>
        /// Gives every view grid the visibility; closing them all (logout) returns to the login tab.
        /// </summary>
        public void SetAllTabs(Visibility visibility)
        {
            foreach (FrameworkElement child in TabsQuavaTor.Children)
            {
                if (child.GetType() == typeof(Grid))
                {
                    child.Visibility = visibility;
                }
            }
            if (visibility != Visibility.Visible)
            {
                SetAllTabs(2);
            }
        }

        /// <summary>
        /// Applies the logged user's rights to the window (again after they changed).
        /// </summary>
        public void setLoggedUserRights()
        {
            CheckLoggedUserUIRights();
            IsEnableDatebarsAdministration = mayAdmDateLists;
        }

        /// <summary>
        /// The search and property filter of the ribbon work on the planner grid only.
        /// </summary>
        private void SetRibbonButtondependsOnMasetUMISVisible(bool isVisible)
        {
            ribbonTextUMSearch.IsEnabled = isVisible;
            btnSearch.IsEnabled = isVisible;
            btnSearchClear.IsEnabled = isVisible;
            expandePropertyView.IsEnabled = isVisible;
            stackPropertyFilterOnlyOne.IsEnabled = isVisible;
        }

        /// <summary>
        /// The window is built in code (InitializeComponent), so its texts are set here from the
        /// language files, keyed by the names of the controls.
        /// </summary>
        private void ManualLocalization()
        {
            Title = SuiteI18N.Res("Programtitle");
            foreach (RibbonTab tab in RibbonMenu.Items)
            {
                tab.Header = SuiteI18N.Res(FieldName(tab));
                foreach (object group in tab.Items)
                {
                    RibbonGroup ribbonGroup = group as RibbonGroup;
                    if (ribbonGroup == null)
                        continue;
                    ribbonGroup.Header = SuiteI18N.Res(FieldName(ribbonGroup));
                    foreach (object item in ribbonGroup.Items)
                    {
                        RibbonButton button = item as RibbonButton;
                        if (button != null)
                            button.Label = SuiteI18N.Res(FieldName(button));
                    }
                }
            }
            logoMenuItem.Header = SuiteI18N.Res(nameof(logoMenuItem));
        }

        /// <summary>
        /// The name of the field of this window that holds the element.
        /// </summary>
        private string FieldName(object element)
        {
            foreach (FieldInfo field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (ReferenceEquals(field.GetValue(this), element))
                    return field.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Hooks the planner sync to its timer with the user's interval (seconds), and only while
        /// the user has entry sync switched on.
        /// </summary>
        public void SetEntriesSyncTimerHabdler()
        {
            entriesSyncTimer.Stop();
            entriesSyncTimer.Tick -= EntriesSyncTimer_Tick;
            entriesSyncTimer.Interval = TimeSpan.FromSeconds(SyncInterval());

            bool isActive;
            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.IsEntrySuncActivated), out isActive))
            {
                isActive = DefaultValues.Suite_IsEntrySuncActivated;
            }
            if (isActive)
            {
                entriesSyncTimer.Tick += EntriesSyncTimer_Tick;
            }
        }

        /// <summary>
        /// Hooks the update of the employee cache from open calculation works; GridReloadDispatcher
        /// starts the timer after each grid reload.
        /// </summary>
        public void SetCalculationWorksSyncTimerHabdler()
        {
            calculationWorksSyncTimer.Stop();
            calculationWorksSyncTimer.Tick -= SetCalculationWorksSyncTimer_Tick;
            calculationWorksSyncTimer.Interval = TimeSpan.FromSeconds(SyncInterval());
            calculationWorksSyncTimer.Tick += SetCalculationWorksSyncTimer_Tick;
        }

        private int SyncInterval()
        {
            int interval;
            if (!int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SynchronizingEntriesInterval), out interval) || interval <= 0)
            {
                interval = DefaultValues.Suite_SynchronizingEntriesInterval;
            }
            return interval;
        }

        /// <summary>
        /// Shows the customer logo as the global settings say: none ("Kundenlogo" 0), the one
        /// stored in the database or the local file, with the stored stretch, background and width.
        /// </summary>
        public void SetKundenLogo()
        {
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Kundenlogo.Description(), true) == "0")
            {
                imgLogo.Source = null;
                return;
            }

            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.KundenlogoDateisystem.Description(), true) == "1"
                && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.KundenlogoSource.Description(), true) != "1")
            {
                SetLocalFileLogo();
            }
            else
            {
                SetCommonLogo();
            }

            int stretch;
            if (int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LogoStretch.Description(), true), out stretch)
                && Enum.IsDefined(typeof(Stretch), stretch))
            {
                imgLogo.Stretch = (Stretch)stretch;
            }

            int argb;
            if (int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LogoBackground.Description(), true), out argb))
            {
                System.Drawing.Color c = System.Drawing.Color.FromArgb(argb);
                PanelForLogo.Background = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            }

            double width;
            if (double.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LogoBreit.Description(), true), out width) && width > 0)
            {
                kundenLogoColumnDefinition.Width = new GridLength(width);
            }
        }

        /// <summary>
        /// The logo stored in the database for all users.
        /// </summary>
        private void SetCommonLogo()
        {
            LargeData logo = Facade.Instance.ErmittleKundenLogo();
            imgLogo.Source = logo?.data != null ? FileUtil.BytesToImage(logo.data) : null;
        }

        /// <summary>
        /// The logo copied to this computer by the logo menu (MyPhoto.jpg).
        /// </summary>
        private void SetLocalFileLogo()
        {
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\EvroLor Solutions\UrlaubsManager 4\Photo\MyPhoto.jpg";
            if (!File.Exists(filePath))
            {
                imgLogo.Source = null;
                return;
            }
            BitmapImage source = new BitmapImage();
            source.BeginInit();
            source.CacheOption = BitmapCacheOption.OnLoad;
            source.UriSource = new Uri(filePath, UriKind.Absolute);
            source.EndInit();
            imgLogo.Source = source;
        }

        /// <summary>
        /// After a licence was installed or removed: the licence types shown and the modules the
        /// licences switch on. Before login RunAfterLogin does this.
        /// </summary>
        public void LicenceIsChanged()
        {
            if (!IsLoggedIn())
                return;
            InformationenZeigen();
            ZEAktivierungInit();
        }
    }
}
