using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Log context of the entries the program itself writes about the sync service.
    /// </summary>
    public enum WatchDogSyncTyp : ushort
    {
        ApplicationSentLogEntry = 0
    }

    /// <summary>
    /// Kinds of stored files of the sync settings tab.
    /// </summary>
    public enum LargeDataTyp
    {
        LOGO = 0
    }

    /// <summary>
    /// The state of the sync-service settings tab that its partial files use and none declares:
    /// the loaded settings, lists, timers and flags, the switches (with what they enable), and the
    /// saving of a single setting from the control that shows it. A control names its setting in
    /// its Tag; text, password and time fields are saved only after they were changed (Uid "1").
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly MainWindow mainWindow;
        private readonly Cryptor cryptor = new Cryptor();
        private readonly Process myProcess = new Process();

        /// <summary>
        /// The settings of the group the current sub-tab loaded last.
        /// </summary>
        private SyncSettingsList syncSettings;

        /// <summary>
        /// The setting of the first SMTP server's task in the status list (the second is
        /// ServerActive).
        /// </summary>
        private readonly int smtp1ActiveSetting = (int)SyncSettingsEnum.PasswordMailServiceSmtpActive;

        /// <summary>
        /// The settings group the finger-reader settings of the ZE tab are kept in.
        /// </summary>
        private readonly int fingerSettingsTyp = (int)SyncSettingsTyp.FingerTypes;

        private readonly DispatcherTimer syncServicesRefreshTimer = new DispatcherTimer();
        private readonly DispatcherTimer syncZETabRefreshTimer = new DispatcherTimer();

        private ObservableCollection<SyncService> listSyncServices = new ObservableCollection<SyncService>();
        private ObservableCollection<SyncTask> listSyncTasks = new ObservableCollection<SyncTask>();
        private readonly ObservableCollection<EmailTemplate> listEmailTemplate = new ObservableCollection<EmailTemplate>();
        private readonly List<EmailTemplate> internaltemplateList = new List<EmailTemplate>();
        private readonly List<EmailTemplate> externaltemplateList = new List<EmailTemplate>();
        private List<EmailTemplate> emailtemplateListBirthDay = new List<EmailTemplate>();
        private List<EmailTemplate> emailtemplateListAnniversary = new List<EmailTemplate>();
        private int? lastSelectedEmailTemplate;

        /// <summary>
        /// Which e-mail editor had the focus last: 1 the subject, 2 the template.
        /// </summary>
        private int rtxFocused;

        private FingerManager manager;
        private List<FingerReader> listVConnectedReaders = new List<FingerReader>();
        private List<FingerReader> listVisibleReaders = new List<FingerReader>();
        private readonly List<FingerReader> listCboSelectedFingerReader = new List<FingerReader>();
        private readonly List<FingerReader> listCboTargetDevice = new List<FingerReader>();
        private readonly ObservableCollection<FingerPerson> listView_person = new ObservableCollection<FingerPerson>();
        private readonly List<FingerPerson> personsOfDevice = new List<FingerPerson>();
        private int conectCount;

        private bool isRuns_SaveFPToDevice;
        private bool isRuns_AddOrEditUsers;
        private bool isRuns_IsDeviceOnline;
        private bool isRuns_DeleteUser;
        private bool isRuns_TestConnectToDevice;
        private bool isRuns_SearchFingerReaders;
        private bool isRuns_GetUsersOfDevice;
        private bool isRuns_FingerReboots;
        private bool isRuns_DeleteAllRecords;
        private bool isRuns_AddOnlineFP;

        private bool isLoadedTabZE;
        private bool isLoadedTabEmailVorlage;
        private bool isLoadedTabStatus;
        private bool isTabZESelected;
        private bool settingsRuns;
        private bool skiiprefersh;

        private bool isSMTPActive_1;
        private bool isSMTPActive_2;
        private bool is365Checked_1;
        private bool is365Checked_2;
        private bool isSendMessagesEnabled;
        private bool isMonitoringEnabled;
        private bool isEWS1Enabled;
        private bool isEWS2Enabled;
        private bool is365EWS1Checked;
        private bool is365EWS2Checked;
        private bool isOOFEnabled;
        private bool isFingerEnabled;

        public TabSyncServicesEinstellungen()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            // The status list is refreshed at the same pace as the ZE tab's reader list.
            syncServicesRefreshTimer.Interval = TimeSpan.FromSeconds(15);
            syncServicesRefreshTimer.Tick += syncServicesRefreshTimer_Tick;
        }

        /// <summary>
        /// A reader (not the "none" entry) is chosen in the finger tools.
        /// </summary>
        private bool IsReaderSelected
        {
            get
            {
                FingerReader reader = cboSelectedFingerReader.SelectedItem as FingerReader;
                return reader != null && reader.ClientId != 0;
            }
        }

        public bool IsSMTPActive_1
        {
            get { return isSMTPActive_1; }
            set { isSMTPActive_1 = value; OnPropertyChanged("IsSMTPActive_1"); }
        }

        public bool IsSMTPActive_2
        {
            get { return isSMTPActive_2; }
            set { isSMTPActive_2 = value; OnPropertyChanged("IsSMTPActive_2"); }
        }

        public bool Is365Checked_1
        {
            get { return is365Checked_1; }
            set { is365Checked_1 = value; OnPropertyChanged("Is365Checked_1"); Is365Checkked_1_IsChanged(); }
        }

        public bool Is365Checked_2
        {
            get { return is365Checked_2; }
            set { is365Checked_2 = value; OnPropertyChanged("Is365Checked_2"); Is365Checkked_2_IsChanged(); }
        }

        public bool IsSendMessagesEnabled
        {
            get { return isSendMessagesEnabled; }
            set { isSendMessagesEnabled = value; OnPropertyChanged("IsSendMessagesEnabled"); IsSendMessagesEnabled_IsChanged(); }
        }

        public bool IsMonitoringEnabled
        {
            get { return isMonitoringEnabled; }
            set { isMonitoringEnabled = value; OnPropertyChanged("IsMonitoringEnabled"); IsMonitoringEnabled_IsChanged(); }
        }

        public bool IsEWS1Enabled
        {
            get { return isEWS1Enabled; }
            set { isEWS1Enabled = value; OnPropertyChanged("IsEWS1Enabled"); IsEWS1Enable_IsChanged(); }
        }

        public bool IsEWS2Enabled
        {
            get { return isEWS2Enabled; }
            set { isEWS2Enabled = value; OnPropertyChanged("IsEWS2Enabled"); IsEWS2Enable_IsChanged(); }
        }

        public bool Is365EWS1Checked
        {
            get { return is365EWS1Checked; }
            set { is365EWS1Checked = value; OnPropertyChanged("Is365EWS1Checked"); Is365EWS1Checked_IsChanged(); }
        }

        public bool Is365EWS2Checked
        {
            get { return is365EWS2Checked; }
            set { is365EWS2Checked = value; OnPropertyChanged("Is365EWS2Checked"); Is365EWS2Checked_IsChanged(); }
        }

        public bool IsOOFEnabled
        {
            get { return isOOFEnabled; }
            set { isOOFEnabled = value; OnPropertyChanged("IsOOFEnabled"); IsOOFEnable_IsChanged(); }
        }

        /// <summary>
        /// The sync service runs the finger readers: the tools for working on a reader from here
        /// are then locked.
        /// </summary>
        public bool IsFingerEnabled
        {
            get { return isFingerEnabled; }
            set { isFingerEnabled = value; OnPropertyChanged("IsFingerEnabled"); IsFingerEnabled_IsChanged(); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void Is365Checkked_1_IsChanged()
        {
            // Microsoft 365 uses client id, tenant id and secret instead of the login.
            boxAuthDataSMTP1_365.Visibility = Is365Checked_1 ? Visibility.Visible : Visibility.Collapsed;
            boxAuthDataSMTP1.Visibility = Is365Checked_1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Is365Checkked_2_IsChanged()
        {
            boxAuthDataSMTP2_365.Visibility = Is365Checked_2 ? Visibility.Visible : Visibility.Collapsed;
            boxAuthDataSMTP2.Visibility = Is365Checked_2 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void IsSendMessagesEnabled_IsChanged()
        {
            panelSendMessages.IsEnabled = IsSendMessagesEnabled;
        }

        private void IsMonitoringEnabled_IsChanged()
        {
            panelMonitoring.IsEnabled = IsMonitoringEnabled;
        }

        private void MonitorBirgthda_IsChanged()
        {
            panelBirthday.IsEnabled = chkMonitorBirgthday.IsChecked == true;
        }

        private void MonitorAnniversary_IsChanged()
        {
            panelAnniversary.IsEnabled = chkMonitorAnniversary.IsChecked == true;
        }

        private void IsEWS1Enable_IsChanged()
        {
            panelEWS1.IsEnabled = IsEWS1Enabled;
        }

        private void IsEWS2Enable_IsChanged()
        {
            panelEWS2.IsEnabled = IsEWS2Enabled;
        }

        private void Is365EWS2Checked_IsChanged()
        {
            // As for server 1: 365 mode hides the on-premises login, server and version.
            Visibility onPremises = Is365EWS2Checked ? Visibility.Collapsed : Visibility.Visible;
            boxAuthDataEWS2.Visibility = onPremises;
            boxAuthDataEWS2_365.Visibility = Is365EWS2Checked ? Visibility.Visible : Visibility.Collapsed;
            lblServerEWS2.Visibility = onPremises;
            txtServerEWS2.Visibility = onPremises;
            lblServerVersionEWS2.Visibility = onPremises;
            cboServerVersionEWS2.Visibility = onPremises;
        }

        private void IsOOFEnable_IsChanged()
        {
            panelOOF.IsEnabled = IsOOFEnabled;
        }

        private void IsFingerEnabled_IsChanged()
        {
            boxFingerDataTool.IsEnabled = !IsFingerEnabled;
            object hinweis = IsFingerEnabled ? Evrolor.Suite.Core.Services.SuiteI18N.Res("SyncServiceTabFingerErforderlichDeaktivieren") : null;
            boxFingerDataTool.ToolTip = hinweis;
            boxConnectedReaders.ToolTip = hinweis;
        }

        /// <summary>
        /// The status sub-tab shows the sync services and their tasks, and the switches that let
        /// the service send the scheduled reports, in the groups the service reads them from.
        /// </summary>
        private void TabStatusLoad()
        {
            lstvSyncServic.ItemsSource = listSyncServices;
            lstvSyncJobs.ItemsSource = listSyncTasks;
            chkUMBerichte.IsChecked = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailService).ToBool(SyncSettingsEnum.OhneSMSVersand);
            chkZEBerichte.IsChecked = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.ZEBerichtBearbeitung).ToBool(SyncSettingsEnum.OhneZEBearbeitungVersand);
            isLoadedTabStatus = true;
        }

        private void SyncService_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = lstvSyncServic.SelectedItem is SyncService;
        }

        private void SyncServiceStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetSyncServiceActivity(SyncServiceActivity.Start);
        }

        private void SyncServiceStop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetSyncServiceActivity(SyncServiceActivity.Stop);
        }

        /// <summary>
        /// Starts or stops the chosen sync service: it runs its jobs only while its Activity is
        /// Start. The list then shows the stored state.
        /// </summary>
        private void SetSyncServiceActivity(SyncServiceActivity activity)
        {
            try
            {
                SyncService service = (SyncService)lstvSyncServic.SelectedItem;
                service.Activity = activity;
                Facade.Instance.UpdateSyncService(service);
                SyncServicesRefreshLis();
                lstvSyncServic.Items.Refresh();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the maintenance settings (group MAINTENANCE) in the maintenance boxes.
        /// </summary>
        private void MaintanceRefresh()
        {
            SyncSettingsList maintenance = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.MAINTENANCE);
            foreach (CheckBox box in panelMaintenance.Children.OfType<CheckBox>())
            {
                box.IsChecked = maintenance.ToBool((SyncSettingsEnum)Enum.Parse(typeof(SyncSettingsEnum), (string)box.Tag));
            }
        }

        /// <summary>
        /// Shows the core-time settings: the core-time boxes (group CORE) and which team leaders'
        /// group planner gets the core-time entries (CORE_TEAM_LEADER_GROUPPLANNER).
        /// </summary>
        private void TabKernArbeitsZeitLoad()
        {
            SyncSettingsList core = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.CORE);
            foreach (CheckBox box in panelKernArbeitsZeit.Children.OfType<CheckBox>())
            {
                box.IsChecked = core.ToBool((SyncSettingsEnum)Enum.Parse(typeof(SyncSettingsEnum), (string)box.Tag));
            }
            string gruppe = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EXCHANGE).ToMyString(SyncSettingsEnum.CORE_TEAM_LEADER_GROUPPLANNER, "0");
            foreach (RadioButton option in panelKernTeamLeader.Children.OfType<RadioButton>())
            {
                option.IsChecked = (string)option.Tag == gruppe;
            }
        }

        /// <summary>
        /// Saves the setting the control shows (its Tag names it) in the group settingsTyp: a box
        /// or switch as True/False, a list by its position, a number or time as its value, a
        /// text as it is; a password, and a text whose setting ends in "Secret", encrypted.
        /// A text, password or time field is saved only when it was changed (Uid "1").
        /// </summary>
        private void SaveSyncServiceSetting(object sender, SyncSettingsTyp settingsTyp)
        {
            FrameworkElement control = sender as FrameworkElement;
            string setting = control != null ? control.Tag as string : null;
            if (string.IsNullOrEmpty(setting))
            {
                return;
            }
            string value;
            if (control is ToggleButton)
            {
                value = (((ToggleButton)control).IsChecked == true).ToString();
            }
            else if (control is YesNoControl)
            {
                value = ((YesNoControl)control).Value.ToString();
            }
            else if (control is Selector)
            {
                value = ((Selector)control).SelectedIndex.ToString(CultureInfo.InvariantCulture);
            }
            else if (control is NumericUpDownControl)
            {
                value = ((NumericUpDownControl)control).ValueDefault().ToString(CultureInfo.InvariantCulture);
            }
            else if (control is CustomWPFColorPicker)
            {
                System.Windows.Media.Color farbe = ((CustomWPFColorPicker)control).CurrentColor.Color;
                value = System.Drawing.Color.FromArgb(farbe.A, farbe.R, farbe.G, farbe.B).ToArgb().ToString(CultureInfo.InvariantCulture);
            }
            else if (control.Uid != "1")
            {
                return;
            }
            else if (control is PasswordBox)
            {
                value = cryptor.Encrypt(((PasswordBox)control).Password);
            }
            else if (control is TimePicker)
            {
                double? time = ((TimePicker)control).Value;
                value = time.HasValue ? time.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
            else if (control is TextBox)
            {
                value = ((TextBox)control).Text.Trim();
                if (setting.EndsWith("Secret", StringComparison.Ordinal))
                {
                    value = cryptor.Encrypt(value);
                }
            }
            else if (control is RichTextBox)
            {
                RichTextBox box = (RichTextBox)control;
                value = new TextRange(box.Document.ContentStart, box.Document.ContentEnd).Text.TrimEnd();
            }
            else
            {
                return;
            }
            Facade.Instance.SaveSyncServiceSetting(new SyncSetting(settingsTyp, 0, setting, value));
            control.Uid = "0";
        }

        // The view's handlers for the fields and switches without a handler of their own: each
        // saves into the group its sub-tab loads from.

        private void settingSMTP_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.SMTP);
        }

        private void settingEWS_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.EWS);
        }

        private void settingReminder_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.Reminder);
        }

        private void settingFinger_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.FingerTypes);
        }

        private void settingUMBericht_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.EmailService);
        }

        private void settingZEBericht_Changed(object sender, RoutedEventArgs e)
        {
            SaveSetting(sender, SyncSettingsTyp.ZEBerichtBearbeitung);
        }

        private void SaveSetting(object sender, SyncSettingsTyp settingsTyp)
        {
            try
            {
                SaveSyncServiceSetting(sender, settingsTyp);
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }
    }
}
