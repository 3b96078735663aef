using Evrolor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.ChangeLog;
using EvroLor.Utils.Data.BL;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using UMLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace QuavaTor
{
    /// <summary>
    /// Wnd_SupportEinstellungen.xaml 
    /// </summary>
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        private MainWindow mainWindow;
        private const string defaultValue = "Default";
        private List<CalendarEntryLight> entryDayTimeErrors;
        private List<HistorischeItem> historischeList;
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isCalendarEntryChanged;

        private ChangeLogTyp currentLogTyp;
        public ObservableCollection<ChangeLog> ChangeLogs = new ObservableCollection<ChangeLog>();

        private List<string> listOfADAttributes = new List<string>();
        private List<string> listOfSuiteAttributes = new List<string>();
#if DUPLICATE_OF_WndSupportEinstellungen_AuszahlungMinusWerte_xaml
        private string fileFullName = "";
#endif

        List<ADDomainEntry> listFromDomains;
        List<ADDomainEntry> listToDomains;

        #region create
        public WndSupportEinstellungen()
        {
            InitializeComponent();
            // Speichern uses this reference to refresh the info board and reload the grid.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        private void Speichern()
        {

            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked and is
            // saved as "0".
            if (chcErweiterteJahresUrlaub.IsChecked == true)
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ErweiterteJahresurlaubsverwaltung.Description(), "1");
            else
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ErweiterteJahresurlaubsverwaltung.Description(), "0");

            if (chcIsEntryAlwaysRequest.IsChecked == true)
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ZeitKalenderDarfNichtGelöschtWerden.Description(), "1");
            else
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ZeitKalenderDarfNichtGelöschtWerden.Description(), "0");

            if (chcExtendedLog.IsChecked == true)
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.WithExtendedLog.Description(), "1");
            else
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.WithExtendedLog.Description(), "0");

            if (chcNeedTestSaveMethods.IsChecked == true)
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.NeedTestSaveMethods.Description(), "1");
            else
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.NeedTestSaveMethods.Description(), "0");

            if (sbtInfoBoardAktivieren.Value)
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.InfoBoardVisible.Description(), "1");
            else
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.InfoBoardVisible.Description(), "0");

            // This runs after the InfoBoardVisible parameter is written, so the main window is
            // updated against the value just saved.
            mainWindow.SetInfoBoardVisible();

            // A reload of all entries happens only when the flag is set, and it runs under a wait
            // cursor.
            if (isCalendarEntryChanged)
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.EntrysReload);
                }
            }
        }

        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            this.Speichern();
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // The settings are saved before the window closes. The Uebernehmen button saves
            // without closing.
            this.Speichern();
            Close();
        }
        
        /// <summary>
        /// Each step assumes the ones before it succeeded. On an exception the remaining controls
        /// keep their XAML defaults, and the error is only logged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                borderFehlerList.Visibility = Visibility.Collapsed;
                borderHistorischList.Visibility = Visibility.Collapsed;
                //Erweiterte Jahresurlaubsverwaltung
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ErweiterteJahresurlaubsverwaltung.Description()) == "1")
                    chcErweiterteJahresUrlaub.IsChecked = true;
                else
                    chcErweiterteJahresUrlaub.IsChecked = false;


                // Unlike the other flags, only an exact "0" clears this box. Any other stored
                // value checks it, so the box is checked unless the parameter was saved as "0".
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZeitKalenderDarfNichtGelöschtWerden.Description()) == "0")
                    chcIsEntryAlwaysRequest.IsChecked = false;
                else
                    chcIsEntryAlwaysRequest.IsChecked = true;


                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.WithExtendedLog.Description()) == "1")
                    chcExtendedLog.IsChecked = true;
                else
                    chcExtendedLog.IsChecked = false;

                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.NeedTestSaveMethods.Description()) == "1")
                    chcNeedTestSaveMethods.IsChecked = true;
                else
                    chcNeedTestSaveMethods.IsChecked = false;


                numUeberstundenJahr.Value = DateTime.Now.Year;
                sbtnAusgeblendete.Value = true;


                //Verfallsdatum
                int thisYear = DateTime.Now.Year;
                numVerfallsdatumAbWann.Value = thisYear;
                // The expiry date defaults to 1 April of the current year, and the picker is
                // limited to that same year.
                dtiVacationExpiryDate.SelectedDate = new DateTime(thisYear, 4, 1);
                dtiVacationExpiryDate.DisplayDateStart = new DateTime(thisYear, 1, 1);
                dtiVacationExpiryDate.DisplayDateEnd = new DateTime(thisYear, 12, 31);
                sbtnVacationExpiryDateAusgeblendete.Value = true;
                // The resource text's {0} placeholder is replaced with a line break.
                VerfallsdatumResetbHelpText.ToolTip = string.Format(SuiteI18N.Res("DialogMitarbeiterTab2UrlaubsdatenHilfeText"),Environment.NewLine);
                //Buttons

                if (Facade.Instance.IsHistorischeArbeitszeitenModulAktiviert())
                    btnHistorischCheck.IsEnabled = true;
                else
                    btnHistorischCheck.IsEnabled = false;

                
                //Urlaub von alte Jahr in neue Jahr Übernehmen
                numUvonAlteJahr.Value = 0;

                //User Berechtigungen Ausgeblendete
                sbtnUserBerechtigungenAusgeblendete.Value = true;

                indexesRebuidHeloText.ToolTip = "Script that reorganizes or rebuilds all indexes having an average fragmentation" +
                                       Environment.NewLine + Environment.NewLine +
                                       "* This script supports only SQL Server 2005 or later" + Environment.NewLine +
                                       "* You must be SysAdmin";

                DomeinToolEnableChanged();


                //s Ab-/Aufwertung
                numAnnualReductionJahr.Value = DateTime.Now.Year;
                sbtnAnnualReductionAusgeblendete.Value = true;
                //Samstag=Wochenende setzen
                sbtnSetSamstagAusgeblendete.Value = true;

                
                //Nutzerimport
                sbtnADImportAusgeblendete.Value = true;
                // UberstundenMigration
                sbtUMUberstundenMigation.Value = true;

                //Überstunden Maximal
                sbtUberstundenMaximalAusgeblendete.Value = true;

                NeuJahrStatus();


                //change log
                ChangeLogFilterLoad();

                //NEW version in der basis neu holen
                txtDBVersion.Text = Facade.Instance.GetDBVersion().ToString();

                // The year picker starts at 1 January of the current year.
                dtiSetSamstagJahr.SelectedDate = new DateTime(DateTime.Now.Year, 1, 1);

                //InfoBoard:
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.InfoBoardVisible.Description()) != "1")
                    sbtInfoBoardAktivieren.Value = false;
                else
                    sbtInfoBoardAktivieren.Value = true;

                // This runs last, so the layout is adjusted after all controls have been filled.
                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region change log

        /// <summary>
        /// Setting CurrentLogTyp starts a chain. The setter fills the subtype combo and selects
        /// index 0, which rebuilds the property combo. That selects index 0 in turn, and
        /// cboLogProperty_SelectionChanged then loads the list.
        /// </summary>
        private void ChangeLogFilterLoad()
        {
            listChangeLogs.ItemsSource = ChangeLogs;
            CurrentLogTyp = ChangeLogTyp.User;
        }

        private void ChangeLogFilterrefresh()
        {
            // Both null checks are needed because the combos are refilled in steps, and
            // SelectionChanged fires while one of them has no selection.
            if (cboLogSubTyp.SelectedItem == null)
                return;

            ChangeLogSubTyp typ = (ChangeLogSubTyp)cboLogSubTyp.SelectedItem;

            if (cboLogProperty.SelectedItem == null)
                return;

            ChangeLogProperty property = (ChangeLogProperty)cboLogProperty.SelectedItem;
            // The collection is bound to listChangeLogs, so clearing it and adding items one by
            // one updates the list as it goes.
            ChangeLogs.Clear();

            foreach (var item in Facade.Instance.GetChangeLogs(CurrentLogTyp, typ, property))
            {
                ChangeLogs.Add(item);
            }
        }

        public ChangeLogTyp CurrentLogTyp
        {
            get { return currentLogTyp; }
            set
            {
                currentLogTyp = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentLogTyp"));

                // Clearing ItemsSource first fires cboLogSubTyp_SelectionChanged with no selected
                // subtype. ChangeLogFilterrefresh then returns early on the null check, so no
                // query runs for the half-built filter.
                cboLogSubTyp.ItemsSource = null;
                List<ChangeLogSubTyp> list = new List<ChangeLogSubTyp>();
                // Every branch adds at least one entry, so selecting index 0 below never falls
                // outside the list.
                switch (currentLogTyp)
                {
                    case ChangeLogTyp.Uberstunden:
                        list.Add(ChangeLogSubTyp.UberstundenChange);
                        break;
                    case ChangeLogTyp.Wawi:
                        list.Add(ChangeLogSubTyp.WawiPriceChange);
                        list.Add(ChangeLogSubTyp.WawiWerkzeugPassChange);
                        list.Add(ChangeLogSubTyp.WawiServerConectChange);
                        break;
                    default:
                        list.Add(ChangeLogSubTyp.Empty);
                        break;
                }
                cboLogSubTyp.ItemsSource = list;
                cboLogSubTyp.SelectedIndex = 0;
            }
        }

        private void cboLogSubTyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The property choices depend on CurrentLogTyp, not on the selected subtype. Empty is
            // always first, so SelectedIndex 0 is always valid here.
            List<ChangeLogProperty> list = new List<ChangeLogProperty>();
            list.Add(ChangeLogProperty.Empty);
            switch (CurrentLogTyp)
            {
                case ChangeLogTyp.User:
                    list.Add(ChangeLogProperty.AdminVisible);
                    break;
                case ChangeLogTyp.Wawi:
                    list.Add(ChangeLogProperty.WawiPrice);
                    list.Add(ChangeLogProperty.WawiStockLevel);
                    list.Add(ChangeLogProperty.WawiMinimumStockReached);
                    list.Add(ChangeLogProperty.WawiServiceCommandExecuted);
                    list.Add(ChangeLogProperty.WawiSynchronisation);
                    break;
                case ChangeLogTyp.Uberstunden:
                    list.Add(ChangeLogProperty.UberstundenChange);
                    break;
                default:
                    break;
            }
            cboLogProperty.ItemsSource = list;
            cboLogProperty.SelectedIndex = 0;
        }

        private void cboLogProperty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeLogFilterrefresh();
        }
        #endregion

        #region  Nutzerimport
        //Import von AD
        private void ImportAusActiveDirectory_Load()
        {
            listOfADAttributes.Clear();
            List<string> listMapping = new List<string>();
            // The search starts at the domain's default naming context, which is read from
            // RootDSE.
            DirectoryEntry rootDSE = new DirectoryEntry("LDAP://RootDSE");
            string defaultNamingContext = rootDSE.Properties["defaultNamingContext"][0]?.ToString();
            DirectoryEntry adRootEntry = new DirectoryEntry(@"LDAP://" + defaultNamingContext);
            // objectCategory=person is needed because computer accounts also have
            // objectClass=user.
            string query = "(&(objectClass=user)(objectCategory=person))";
            DirectorySearcher ds = new DirectorySearcher(adRootEntry);
            ds.Filter = query;
            SearchResultCollection allUsers = ds.FindAll();
            foreach (SearchResult result in allUsers)
            {
                try
                {
                    // A SearchResult holds only attributes that have a value on that object. The
                    // list is therefore the union of attributes set on at least one user, not the
                    // full schema.
                    foreach (string property in result.Properties.PropertyNames)
                    {
                        // This is an exact, case-sensitive comparison, so each name is kept once.
                        if (listOfADAttributes.Any(a => a == property) == false)
                            listOfADAttributes.Add(property);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            cboADProperty.ItemsSource = null;
            // The sort uses the current culture's string comparer.
            listOfADAttributes = listOfADAttributes.OrderBy(a => a).ToList();
            // When no attributes are found, the combo stays unbound and has no selection.
            if (listOfADAttributes.Count > 0)
            {
                cboADProperty.ItemsSource = listOfADAttributes;
                cboADProperty.SelectedIndex = 0;
            }

            cboDBProperty.Items.Clear();

            // Tag holds a number for some fixed fields and null for others. Code that reads the
            // selected item's Tag has to allow for null.
            ComboBoxItem comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Firstname";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Surname";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Position";
            comboBoxItem.Tag = 3;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Organisational unit";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Personal number";
            comboBoxItem.Tag = 5;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Holidays(Region)";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Email";
            comboBoxItem.Tag = 4;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Gender";
            comboBoxItem.Tag = 1;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Birthday";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);

            comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = "Login name";
            comboBoxItem.Tag = null;
            cboDBProperty.Items.Add(comboBoxItem);


            // listMapping must list the same names as the fixed combo items above. It is what
            // stops an attribute with the same name from being added a second time.
            listMapping.Add("Firstname");
            listMapping.Add("Surname");
            listMapping.Add("Position");
            listMapping.Add("Organisational unit");
            listMapping.Add("Personal number");
            listMapping.Add("Holidays(Region)");
            listMapping.Add("Email");
            listMapping.Add("Gender");
            listMapping.Add("Birthday");
            listMapping.Add("Login name");

            UserAttributeList listDynamicAttributes = Facade.Instance.GetAttributeListUM(true);
            UserAttributeList listStaticAttributes = Facade.Instance.GetAttributeListUM(false);

            List<UserAttribute> listVDynamicAttributes = listDynamicAttributes.FindAll(a => a.Visible == true).ToList();
            List<UserAttribute> listVStaticAttributes = listStaticAttributes.FindAll(a => a.Visible == true).ToList();

            // Dynamic attributes are added before static ones, so on a name clash the dynamic
            // attribute's ID is the one kept.
            foreach (var atr in listVDynamicAttributes)
            {
                if(listMapping.Any(a=> a == atr.Name) == false)
                {
                    listMapping.Add(atr.Name);
                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = atr.Name;
                    comboBoxItem.Tag = atr.ID;
                    cboDBProperty.Items.Add(comboBoxItem);
                }
            }

            foreach (var atr in listVStaticAttributes)
            {
                if (listMapping.Any(a => a == atr.Name) == false)
                {
                    listMapping.Add(atr.Name);
                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = atr.Name;
                    comboBoxItem.Tag = atr.ID;
                    cboDBProperty.Items.Add(comboBoxItem);
                }
            }
            // This is always true, because the ten fixed names are added above.
            if (listMapping.Count > 0)
            {
                cboDBProperty.SelectedIndex = 0;
            }
        }

        #endregion

        #region vaction Export

        private void btnExportJahresUrlaub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The timestamp goes down to the second, so two exports in the same second get the
                // same file name.
                string fileName = "JahresUrlaub_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                string filepath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);

                string filepath1 = System.IO.Path.GetDirectoryName(filepath);
                // Directory.CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(filepath1))
                {
                    Directory.CreateDirectory(filepath1);
                }
                // The window closes before the export starts. An export error is then only logged,
                // with no dialog left open to show it.
                Close();
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    filepath = GeVacationLimit_InExcelFormat(filepath);
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
    }
}
