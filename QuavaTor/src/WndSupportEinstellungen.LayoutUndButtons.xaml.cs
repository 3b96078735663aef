#region using Directiven
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ClosedXML.Excel;
using Microsoft.Win32;
using Stimulsoft.Report;

using EvroLor.Utils;
using QuavaTor.Businnes.Service;
using QuavaTor.MWTabs.Tools;

using Mitarbeiter = Evrolor.Zeiterfassung.Data.Mitarbeiter;
using User = EvroLor.UserManagement.User;

using Common = QuavaTor;
using Logic = Evrolor.Zeiterfassung.Logic;

#endregion

namespace QuavaTor
{
    #region SubClasse
    /// <summary>
    /// Row type of alleHistorischenUser, which is created anew for each historical check.
    /// </summary>
    internal class HistorischeItem
    {
        #region Property: UserID-ulong
        public ulong UserId { get; set; }
        #endregion
        #region Property: UserFullName-string
        public string UserFullName { get; set; }
        #endregion
        #region Property: DefinitionCount-int
        public int DefinitionCount { get; set; }
        #endregion
        #region Property: DefinitionDetails-string
        public string DefinitionDetails { get; set; }
        #endregion
        #region Property: ActivOld-bool
        public bool ActivOld { get; set; }
        #endregion
        #region Property: Activ-bool
        public bool Activ { get; set; }
        #endregion
    }

    /// <summary>
    /// Per-user data for the annual reduction. NeuJahresurlaub is rescaled in place before
    /// MitarbeiterAnnualReduction runs.
    /// </summary>
    internal class AnnualReductionItem
    {
        #region Property: UserID-ulong
        public ulong UserId { get; set; }
        #endregion
        #region Property: UserFullName-string
        public string UserFullName { get; set; }
        #endregion
        #region Property: AltJahresurlaub-decimal
        public decimal AltJahresurlaub { get; set; }
        #endregion
        #region Property: NeuJahresurlaub-decimal
        public decimal NeuJahresurlaub { get; set; }
        #endregion
        /// <summary>
        /// Compared against 30 in btnAnnualReduction_Click. Values below 30 scale NeuJahresurlaub
        /// down proportionally.
        /// </summary>
        public decimal workTimeVonFreiteag { get; set; }

    }

    /// <summary>
    /// One attribute change for one user in the directory import. AtributId selects which field is
    /// written.
    /// </summary>
    internal class ADImportItem
    {
        #region Property: UserID-ulong
        public ulong UserId { get; set; }
        #endregion
        #region Property: UserFullName-string
        public string UserFullName { get; set; }
        #endregion
        #region Property: AltValue-object
        /// <summary>
        /// Cast to string for organisational units. Any other type makes that attribute fail.
        /// </summary>
        public object AltValue { get; set; }
        #endregion
        #region Property: AltValueString-string
        public string AltValueString { get; set; }
        #endregion
        #region Property: NeuValue-string
        public string NeuValue { get; set; }
        #endregion
        #region Property: AtributID-int
        public int AtributId { get; set; }
        #endregion
        #region Property: AltOrgUnitId-int
        /// <summary>
        /// Set only when an organisational-unit change is applied, and holds the unit ID from
        /// before the change.
        /// </summary>
        public int AltOrgUnitId { get; set; }
        #endregion
        #region Property: IsChanged-bool
        public bool IsChanged { get; set; }
        #endregion

    }
    #endregion

    /// <summary>
    /// Interaction logic for WndSupportEinstellungen.xaml
    /// </summary>
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        #region Global Definitions
#if DUPLICATE_OF_WndSupportEinstellungen_LayoutUndButtons_copies
        private QuavaTor.Businnes.MandantenProvider provider;
        private QuavaTor.Businnes.Models.Mandant clMandant;
        private DbHandler dbHandler;
        private AnnualReductionService annualReductionService;
#endif
        #endregion

        #region Layout
        internal Button btnUebernehmen;
        internal Button btnSpeichern;
        internal Button btnCancel;
        internal TabControl TabControl;
        internal TabItem Tab1;
        internal CheckBox chcErweiterteJahresUrlaub;
        internal CheckBox chcIsEntryAlwaysRequest;
        internal Button btnExportPruefung;
        internal Button btnExportJahresUrlaub;
        internal Button btnImportJahresUrlaub;
        internal Button btnExportRestUrlaubToExcel;
        internal Evrolor.WPF.Controls.NumericUpDownControl numUeberstundenJahr;
        internal Evrolor.WPF.Controls.YesNoControl sbtnAusgeblendete;
        internal Button btnExportUeberstundenWerte;
        internal Evrolor.WPF.Controls.NumericUpDownControl numVerfallsdatumAbWann;
        internal Evrolor.WPF.Controls.DatePickerVer2 dtiVacationExpiryDate;
        internal Evrolor.WPF.Controls.YesNoControl sbtnVacationExpiryDateAusgeblendete;
        internal CheckBox chcNurNullValue;
        internal Button btnVerfallsdatumReset;
        internal Evrolor.WPF.Controls.HelpControl VerfallsdatumResetbHelpText;
        internal Button btnEntryDayTimeCheck;
        internal Button btnEntryDayTimeRepair;
        internal Button btnHistorischCheck;
        internal Button btnSynchronizeEntriesAllOff;
        internal Button btnDeleteDuplicateDolidays;
        internal Evrolor.WPF.Controls.NumericUpDownControl numUvonAlteJahr;
        internal Button btnExportResturlaub2019VonAlte;
        internal Button btnImportResturlaub2019InNEue;
        internal Button btnZEFehlerCacheDelete;
        internal Evrolor.WPF.Controls.YesNoControl sbtnUserBerechtigungenAusgeblendete;
        internal Button btnExportUserBerechtigungen;
        internal Button btnIndexesRebuid;
        internal Evrolor.WPF.Controls.HelpControl indexesRebuidHeloText;
        internal CheckBox chcDomeinToolEnabled;
        internal Evrolor.WPF.Controls.HelpControl HelpDomeinToolEnabled;
        internal ComboBox cboFromDomains;
        internal Button btnFindFrom;
        internal Button btnExportADUsers;
        internal ComboBox cboToDomains;
        internal Button btnFindTo;
        internal Button btnImportADUsers;
        internal Border borderFehlerList;
        internal TextBlock txtFehlerListTitle;
        internal ListView errorsList;
        internal Border borderHistorischList;
        internal TextBlock txtHistorischListTitle;
        internal Button btnHistorischRepair;
        internal ListView listViewHistorischList;
        internal TabItem Tab2;
        internal Evrolor.WPF.Controls.NumericUpDownControl numAnnualReductionJahr;
        internal Evrolor.WPF.Controls.NumericUpDownControl numAnnualReductionAltUrlaub;
        internal Evrolor.WPF.Controls.NumericUpDownControl numAnnualReductionNeuUrlaub;
        internal Evrolor.WPF.Controls.YesNoControl sbtnAnnualReductionAusgeblendete;
        internal Button btnAnnualReduction;
        internal Evrolor.WPF.Controls.DatePickerVer2 dtiSetSamstagJahr;
        internal Evrolor.WPF.Controls.YesNoControl sbtnSetSamstagAusgeblendete;
        internal Button btnSamstagSet;
        internal Button btnLoadImportTool;
        internal ComboBox cboADProperty;
        internal ComboBox cboDBProperty;
        internal Evrolor.WPF.Controls.YesNoControl sbtnUpdateIfExists;
        internal Evrolor.WPF.Controls.YesNoControl sbtnADImportAusgeblendete;
        internal Button btnADimport;
        internal CheckBox chcExtendedLog;
        internal CheckBox chcNeedTestSaveMethods;
        internal Button btnSNeuesJahrErstellen;
        internal TextBlock txtNeuesJahrStatus;
        internal Button btnMigrationVonCheckToDinamischeProperty;
        internal Evrolor.WPF.Controls.YesNoControl sbtUberstundenMaximalAusgeblendete;
        internal Button btnUberstundenMaximal;
        internal Button btnOrganisationalUnit_has_User;
        internal Evrolor.WPF.Controls.NumericUpDownControl numdeyForLogsdelete;
        internal Button btnManualLogsDelete;
        internal Button btnManualFullLogsDelete;
        internal TextBlock txtLogsTotal;
        internal TextBlock txtLogsForDelete;
        internal Button btnShowLogStats;
        internal Button btnWawiPriceChange;
        internal QuavaTor.MWTabs.Tools.ControlNewYearData toolsNewYearData;
        internal TabItem Tab3;
        internal Evrolor.WPF.Controls.YesNoControl sbtInfoBoardAktivieren;
        internal TextBox txtDBVersion;
        internal Button btnDBVersionSave;
        internal Button btnUberstundenAusGleichBerechnung;
        internal Button btnIsLeerEmail;
        internal Button btnNeedRecalculation;
        internal Button btnAuszahlungMinusWerteExport;
        internal Button btnAuszahlungMinusWerteAusfuren;
        internal Button btnAdminNameAktivieren;
        internal TextBlock TxtAdminNameErledigt;
        internal Evrolor.WPF.Controls.YesNoControl sbtUMUberstundenMigation;
        internal Button btnUMUberstundenMigation;
        internal Button btnUMUberstundenMigationBericht;
        internal Button btnMehrArbeitsZeitGenehmigen;
        internal TabItem Tab4;
        internal ComboBox cboLogTyp;
        internal ComboBox cboLogSubTyp;
        internal ComboBox cboLogProperty;
        internal ListBox listChangeLogs;

        /// <summary>
        /// Aufbau der Oberfläche
        /// </summary>
        public void InitializeComponent()
        {
            Title = "Support Einstellungen";
            Width = 900;
            Height = 700;
            Loaded += Window_Loaded;

            btnUebernehmen = CreateButton("Übernehmen", btnUebernehmen_Click);
            btnSpeichern = CreateButton("Speichern", btnSpeichern_Click);
            btnCancel = CreateButton("Abbrechen", null);
            btnCancel.IsCancel = true;

            #region Tab1
            chcErweiterteJahresUrlaub = new CheckBox { Content = "Erweiterter Jahresurlaub", Margin = new Thickness(3) };
            chcIsEntryAlwaysRequest = new CheckBox { Content = "Eintrag immer beantragen", Margin = new Thickness(3) };
            btnExportPruefung = CreateButton("Export Prüfung", btnExportPruefung_Click);
            btnExportJahresUrlaub = CreateButton("Jahresurlaub exportieren", btnExportJahresUrlaub_Click);
            btnImportJahresUrlaub = CreateButton("Jahresurlaub importieren", btnImportJahresUrlaub_Click);
            btnExportRestUrlaubToExcel = CreateButton("Resturlaub nach Excel", btnExportRestUrlaubToExcel_Click);
            numUeberstundenJahr = new Evrolor.WPF.Controls.NumericUpDownControl();
            sbtnAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnExportUeberstundenWerte = CreateButton("Überstunden exportieren", btnExportUeberstundenWerte_Click);
            numVerfallsdatumAbWann = new Evrolor.WPF.Controls.NumericUpDownControl();
            dtiVacationExpiryDate = new Evrolor.WPF.Controls.DatePickerVer2();
            sbtnVacationExpiryDateAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            chcNurNullValue = new CheckBox { Content = "Nur leere Werte", Margin = new Thickness(3) };
            btnVerfallsdatumReset = CreateButton("Verfallsdatum zurücksetzen", btnVerfallsdatumReset_Click);
            VerfallsdatumResetbHelpText = new Evrolor.WPF.Controls.HelpControl();
            btnEntryDayTimeCheck = CreateButton("Tageszeiten prüfen", btnEntryDayTimeCheck_Click);
            btnEntryDayTimeRepair = CreateButton("Tageszeiten reparieren", btnEntryDayTimeRepair_Click);
            btnHistorischCheck = CreateButton("Historische Definitionen prüfen", btnHistorischCheck_Click);
            btnSynchronizeEntriesAllOff = CreateButton("Synchronisierung aller Einträge ausschalten", btnSynchronizeEntriesAllOff_Click);
            btnDeleteDuplicateDolidays = CreateButton("Doppelte Feiertage löschen", btnDeleteDuplicateDolidays_Click);
            numUvonAlteJahr = new Evrolor.WPF.Controls.NumericUpDownControl();
            btnExportResturlaub2019VonAlte = CreateButton("Resturlaub exportieren", btnExportResturlaub2019VonAlte_Click);
            btnImportResturlaub2019InNEue = CreateButton("Resturlaub importieren", btnImportResturlaub2019InNEue_Click);
            btnZEFehlerCacheDelete = CreateButton("Zeitcache korrigieren", btnZEFehlerCacheDelete_Click);
            sbtnUserBerechtigungenAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnExportUserBerechtigungen = CreateButton("Benutzerberechtigungen exportieren", btnExportUserBerechtigungen_Click);
            btnIndexesRebuid = CreateButton("Indizes neu aufbauen", btnIndexesRebuid_Click);
            indexesRebuidHeloText = new Evrolor.WPF.Controls.HelpControl();
            chcDomeinToolEnabled = new CheckBox { Content = "Domänenwerkzeug aktivieren", Margin = new Thickness(3) };
            chcDomeinToolEnabled.Click += chcDomeinToolEnabled_Click;
            HelpDomeinToolEnabled = new Evrolor.WPF.Controls.HelpControl();
            cboFromDomains = new ComboBox { MinWidth = 200, Margin = new Thickness(3) };
            btnFindFrom = CreateButton("Suchen", btnFindFrom_Click);
            btnExportADUsers = CreateButton("AD-Benutzer exportieren", btnExportADUsers_Click);
            cboToDomains = new ComboBox { MinWidth = 200, Margin = new Thickness(3) };
            btnFindTo = CreateButton("Suchen", btnFindTo_Click);
            btnImportADUsers = CreateButton("AD-Benutzer importieren", btnImportADUsers_Click);

            txtFehlerListTitle = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(3) };
            errorsList = new ListView { MaxHeight = 300 };
            System.Windows.Style errorsListItemStyle = new System.Windows.Style(typeof(ListViewItem));
            errorsListItemStyle.Setters.Add(new EventSetter(System.Windows.Controls.Control.MouseDoubleClickEvent,
                new System.Windows.Input.MouseButtonEventHandler(errorsList_MouseDoubleClick)));
            errorsList.ItemContainerStyle = errorsListItemStyle;
            StackPanel fehlerListPanel = CreatePanel(CreateRow(txtFehlerListTitle, CreateButton("Schließen", btnFehlerList_Click)), errorsList);
            borderFehlerList = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Margin = new Thickness(3), Child = fehlerListPanel };

            txtHistorischListTitle = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(3) };
            btnHistorischRepair = CreateButton("Reparieren", btnHistorischRepair_Click);
            listViewHistorischList = new ListView { MaxHeight = 300 };
            StackPanel historischListPanel = CreatePanel(CreateRow(txtHistorischListTitle, btnHistorischRepair, CreateButton("Schließen", btnHistorischClose_Click)), listViewHistorischList);
            borderHistorischList = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Margin = new Thickness(3), Child = historischListPanel };

            Tab1 = new TabItem
            {
                Header = "Allgemein",
                Content = new ScrollViewer
                {
                    Content = CreatePanel(
                        chcErweiterteJahresUrlaub,
                        chcIsEntryAlwaysRequest,
                        CreateRow(btnExportPruefung, btnExportJahresUrlaub, btnImportJahresUrlaub, btnExportRestUrlaubToExcel),
                        CreateRow(numUeberstundenJahr, sbtnAusgeblendete, btnExportUeberstundenWerte),
                        CreateRow(numVerfallsdatumAbWann, dtiVacationExpiryDate, sbtnVacationExpiryDateAusgeblendete, chcNurNullValue, btnVerfallsdatumReset, VerfallsdatumResetbHelpText),
                        CreateRow(btnEntryDayTimeCheck, btnEntryDayTimeRepair, btnHistorischCheck),
                        CreateRow(btnSynchronizeEntriesAllOff, btnDeleteDuplicateDolidays),
                        CreateRow(numUvonAlteJahr, btnExportResturlaub2019VonAlte, btnImportResturlaub2019InNEue),
                        btnZEFehlerCacheDelete,
                        CreateRow(sbtnUserBerechtigungenAusgeblendete, btnExportUserBerechtigungen),
                        CreateRow(btnIndexesRebuid, indexesRebuidHeloText),
                        CreateRow(chcDomeinToolEnabled, HelpDomeinToolEnabled),
                        CreateRow(cboFromDomains, btnFindFrom, btnExportADUsers),
                        CreateRow(cboToDomains, btnFindTo, btnImportADUsers),
                        borderFehlerList,
                        borderHistorischList)
                }
            };
            #endregion

            #region Tab2
            numAnnualReductionJahr = new Evrolor.WPF.Controls.NumericUpDownControl();
            numAnnualReductionAltUrlaub = new Evrolor.WPF.Controls.NumericUpDownControl();
            numAnnualReductionNeuUrlaub = new Evrolor.WPF.Controls.NumericUpDownControl();
            sbtnAnnualReductionAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnAnnualReduction = CreateButton("Urlaub reduzieren", btnAnnualReduction_Click);
            dtiSetSamstagJahr = new Evrolor.WPF.Controls.DatePickerVer2();
            sbtnSetSamstagAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnSamstagSet = CreateButton("Samstag setzen", btnSamstagSet_Click);
            btnLoadImportTool = CreateButton("Importdatei laden", btnLoadImportTool_Click);
            cboADProperty = new ComboBox { MinWidth = 150, Margin = new Thickness(3) };
            cboDBProperty = new ComboBox { MinWidth = 150, Margin = new Thickness(3) };
            sbtnUpdateIfExists = new Evrolor.WPF.Controls.YesNoControl();
            sbtnADImportAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnADimport = CreateButton("AD-Import", btnADimport_Click);
            chcExtendedLog = new CheckBox { Content = "Erweitertes Protokoll", Margin = new Thickness(3) };
            chcNeedTestSaveMethods = new CheckBox { Content = "Speichermethoden testen", Margin = new Thickness(3) };
            btnSNeuesJahrErstellen = CreateButton("Neues Jahr erstellen", btnSNeuesJahrErstellen_Click);
            txtNeuesJahrStatus = new TextBlock { Margin = new Thickness(3) };
            btnMigrationVonCheckToDinamischeProperty = CreateButton("Migration zu dynamischen Eigenschaften", btnMigrationVonCheckToDinamischeProperty_Click);
            sbtUberstundenMaximalAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            btnUberstundenMaximal = CreateButton("Überstunden maximal", btnUberstundenMaximal_Click);
            btnOrganisationalUnit_has_User = CreateButton("Organisationseinheiten prüfen", btnOrganisationalUnit_has_User_Click);
            numdeyForLogsdelete = new Evrolor.WPF.Controls.NumericUpDownControl();
            btnManualLogsDelete = CreateButton("Logs löschen", btnManualLogsDelete_Click);
            btnManualFullLogsDelete = CreateButton("Alle Logs löschen", btnManualFullLogsDelete_Click);
            txtLogsTotal = new TextBlock { Margin = new Thickness(3) };
            txtLogsForDelete = new TextBlock { Margin = new Thickness(3) };
            btnShowLogStats = CreateButton("Log-Statistik", btnShowLogStats_Click);
            btnWawiPriceChange = CreateButton("Preisänderung", WawiPriceChange_Click);
            toolsNewYearData = new QuavaTor.MWTabs.Tools.ControlNewYearData();

            Tab2 = new TabItem
            {
                Header = "Werkzeuge",
                Content = new ScrollViewer
                {
                    Content = CreatePanel(
                        CreateRow(numAnnualReductionJahr, numAnnualReductionAltUrlaub, numAnnualReductionNeuUrlaub, sbtnAnnualReductionAusgeblendete, btnAnnualReduction),
                        CreateRow(dtiSetSamstagJahr, sbtnSetSamstagAusgeblendete, btnSamstagSet),
                        CreateRow(btnLoadImportTool, cboADProperty, cboDBProperty, sbtnUpdateIfExists, sbtnADImportAusgeblendete, btnADimport),
                        chcExtendedLog,
                        chcNeedTestSaveMethods,
                        CreateRow(btnSNeuesJahrErstellen, txtNeuesJahrStatus),
                        btnMigrationVonCheckToDinamischeProperty,
                        CreateRow(sbtUberstundenMaximalAusgeblendete, btnUberstundenMaximal),
                        btnOrganisationalUnit_has_User,
                        CreateRow(numdeyForLogsdelete, btnManualLogsDelete, btnManualFullLogsDelete),
                        CreateRow(txtLogsTotal, txtLogsForDelete, btnShowLogStats),
                        btnWawiPriceChange,
                        toolsNewYearData)
                }
            };
            #endregion

            #region Tab3
            sbtInfoBoardAktivieren = new Evrolor.WPF.Controls.YesNoControl();
            txtDBVersion = new TextBox { MinWidth = 120, Margin = new Thickness(3) };
            btnDBVersionSave = CreateButton("Version speichern", btnDBVersionSave_Click);
            btnUberstundenAusGleichBerechnung = CreateButton("Überstundenausgleich berechnen", btnUberstundenAusGleichBerechnung_Click);
            btnIsLeerEmail = CreateButton("Leere E-Mails", btnIsLeerEmail_Click);
            btnNeedRecalculation = CreateButton("Neuberechnung", bbtnNeedRecalculation_Click);
            btnAuszahlungMinusWerteExport = CreateButton("Auszahlung Minuswerte exportieren", btnAuszahlungMinusWerteExport_Click);
            btnAuszahlungMinusWerteAusfuren = CreateButton("Auszahlung Minuswerte ausführen", btnAuszahlungMinusWerteAusfuren_Click);
            btnAdminNameAktivieren = CreateButton("Adminname aktivieren", btnAdminNameAktivieren_Click);
            TxtAdminNameErledigt = new TextBlock { Margin = new Thickness(3) };
            sbtUMUberstundenMigation = new Evrolor.WPF.Controls.YesNoControl();
            btnUMUberstundenMigation = CreateButton("Überstunden Migration", UMUberstundenMigation_Click);
            btnUMUberstundenMigationBericht = CreateButton("Migrationsbericht", btnUMUberstundenMigationBericht_Click);
            btnMehrArbeitsZeitGenehmigen = CreateButton("Mehrarbeit genehmigen", btnMehrArbeitsZeitGenehmigen_Click);

            Tab3 = new TabItem
            {
                Header = "Erweitert",
                Content = new ScrollViewer
                {
                    Content = CreatePanel(
                        sbtInfoBoardAktivieren,
                        CreateRow(txtDBVersion, btnDBVersionSave),
                        btnUberstundenAusGleichBerechnung,
                        btnIsLeerEmail,
                        btnNeedRecalculation,
                        CreateRow(btnAuszahlungMinusWerteExport, btnAuszahlungMinusWerteAusfuren),
                        CreateRow(btnAdminNameAktivieren, TxtAdminNameErledigt),
                        CreateRow(sbtUMUberstundenMigation, btnUMUberstundenMigation, btnUMUberstundenMigationBericht),
                        btnMehrArbeitsZeitGenehmigen)
                }
            };
            #endregion

            #region Tab4
            cboLogTyp = new ComboBox { MinWidth = 150, Margin = new Thickness(3) };
            cboLogSubTyp = new ComboBox { MinWidth = 150, Margin = new Thickness(3) };
            cboLogSubTyp.SelectionChanged += cboLogSubTyp_SelectionChanged;
            cboLogProperty = new ComboBox { MinWidth = 150, Margin = new Thickness(3) };
            cboLogProperty.SelectionChanged += cboLogProperty_SelectionChanged;
            listChangeLogs = new ListBox { Margin = new Thickness(3) };

            DockPanel logPanel = new DockPanel();
            StackPanel logFilter = CreateRow(cboLogTyp, cboLogSubTyp, cboLogProperty);
            DockPanel.SetDock(logFilter, Dock.Top);
            logPanel.Children.Add(logFilter);
            logPanel.Children.Add(listChangeLogs);
            Tab4 = new TabItem { Header = "Änderungsprotokoll", Content = logPanel };
            #endregion

            TabControl = new TabControl();
            TabControl.Items.Add(Tab1);
            TabControl.Items.Add(Tab2);
            TabControl.Items.Add(Tab3);
            TabControl.Items.Add(Tab4);

            StackPanel buttonBar = CreateRow(btnUebernehmen, btnSpeichern, btnCancel);
            buttonBar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            DockPanel.SetDock(buttonBar, Dock.Bottom);

            DockPanel root = new DockPanel();
            root.Children.Add(buttonBar);
            root.Children.Add(TabControl);
            Content = root;
        }

        /// <summary>
        /// A null handler leaves the button without a Click handler, as with Cancel, which relies
        /// on IsCancel instead.
        /// </summary>
        private static Button CreateButton(string content, RoutedEventHandler click)
        {
            Button button = new Button { Content = content, Margin = new Thickness(3), Padding = new Thickness(5, 2, 5, 2) };
            if (click != null)
            {
                button.Click += click;
            }
            return button;
        }

        /// <summary>
        /// Elements are added left to right in argument order. A WPF element can have only one
        /// parent, so passing an element already placed in another panel throws
        /// InvalidOperationException.
        /// </summary>
        private static StackPanel CreateRow(params UIElement[] elements)
        {
            StackPanel row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(2) };
            foreach (UIElement element in elements)
            {
                row.Children.Add(element);
            }
            return row;
        }

        /// <summary>
        /// Elements are stacked top to bottom in argument order, with the same single-parent rule
        /// as CreateRow.
        /// </summary>
        private static StackPanel CreatePanel(params UIElement[] elements)
        {
            StackPanel panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, Margin = new Thickness(5) };
            foreach (UIElement element in elements)
            {
                panel.Children.Add(element);
            }
            return panel;
        }
        #endregion

        #region Button ZEFehlerCacheDelete
#if DUPLICATE_OF_WndSupportEinstellungen_FeiertageUndResturlaub2019_xaml
        private void btnZEFehlerCacheDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The overlay is hidden in finally, so it disappears even when an exception
                // escapes. There is no catch, so the exception still reaches the caller.
                mouseOverlay.Visibility = Visibility.Visible;
                MitarbeiterProvider mitarbeiterProvider = new MitarbeiterProvider();
                List<Mitarbeiter> mitarbeiter = mitarbeiterProvider.GetActiveUserList();
                // Entries with ID 0 are dropped before the cache check.
                mitarbeiter = mitarbeiter.FindAll(m => m.ID != 0);
                // The cast throws InvalidCastException if AbsUser is not a User. Only users with
                // AppVisible set are checked.
                mitarbeiter = mitarbeiter.FindAll(m => ((User)m.AbsUser).AppVisible);

                StatistikProvider statistikProvider = new StatistikProvider();
                lstFehlerList = statistikProvider.ZEFehlerCacheDiffWorkTimeToMitarbeiter(mitarbeiter);

                // A null result means there is nothing to correct, and the message then reports 0.
                if (lstFehlerList != null)
                {
                    int anzahlFehler = 0;
                    FehlerListen.CollectionViewSource fehlerlist = new FehlerListen.CollectionViewSource();
                    fehlerlist.LstFehlerList = lstFehlerList;

                    // Each pass handles the first entry and then removes it. The loop therefore
                    // runs once per entry and leaves lstFehlerList empty when done.
                    while (lstFehlerList.Count > 0)
                    {
                        lstFehlerList[0].ZeitModell.LoadZeiterfassung();
                        lstFehlerList[0].ZeitModell.Calculate();

                        foreach (Mitarbeiter user in fehlerlist.CollectionView)
                        {
                            if (user.ID == lstFehlerList[0].ID)
                            {
                                user.ZeitModell.LoadZeiterfassung();
                                user.ZeitModell.Calculate();
                                if (lstFehlerList[0].ZeitModell.Summarys.SaldoBonusProTag != user.ZeitModell.Summarys.SaldoBonusProTag)
                                {
                                    user.CorrectZECache();
                                    ++anzahlFehler;
                                    break;
                                }
                            }
                        }
                        // Without this removal the loop would never end.
                        lstFehlerList.RemoveAt(0);
                    }
                    MessageBox.Show(Properties.Resources.FehlerZeitCacheCorrektiert + anzahlFehler, "Evrolor", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.FehlerZeitCacheCorrektiert + 0, "Evrolor", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            finally
            {
                mouseOverlay.Visibility = Visibility.Hidden;
            }

        }
#endif
        #endregion

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void WawiPriceChange_Click(object sender, RoutedEventArgs e)
        {
            mouseOverlay.Visibility = Visibility.Visible;
            // WawiPriceChange runs on a thread-pool thread, so it must not touch WPF controls,
            // which belong to the UI thread.
            Task task = Task.Factory.StartNew(() => WawiPriceChange());

            // The continuation uses the UI context captured in this handler. It runs however the
            // task ended, including after an exception, so the overlay is always hidden.
            task.ContinueWith(t => mouseOverlay.Visibility = Visibility.Hidden, TaskScheduler.FromCurrentSynchronizationContext());
        }
#endif
        
        
        #region Button UserBerechtigungenExportieren
        /// <summary>
        /// Exportieren um Userberechtigungen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen
        private void btnExportUserBerechtigungen_Click(object sender, RoutedEventArgs e)
        {
            ExportUserBerechtigungen();
        }
#endif



        #endregion

        #region Button ExportPruefung
        /// <summary>
        /// Export von Mitarbeiter für die Passpointeplätze Prüfung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenWerteUndReparaturen_xaml
        private void btnExportPruefung_Click(object sender, RoutedEventArgs e)
        {
            StatistikProvider statistikprovider = new StatistikProvider();
            List<Mitarbeiter> mitarbeiterListe = statistikprovider.GetExportListe(DateTime.Now.Year);
            RunExport runExport = new RunExport();

            string filename = "";
            SaveFileDialog dlg = new SaveFileDialog();

            string strDir = ApplicationContext.GetLocalAppDataSubPath("QuavaTor");
            // CreateDirectory does nothing when the folder already exists, so repeated clicks need
            // no check.
            System.IO.Directory.CreateDirectory(strDir);

            string brandingFile = ApplicationContext.GetLocalAppDataSubPath("QuavaTor", "Branding.ini");
            ApplicationContext.CopyData(brandingFile, "Branding.ini");

            BrandingINI brandingINI = new BrandingINI(brandingFile);
            // The database type is read before SetDatabseString changes it, so it can be restored
            // after the export.
            string typeDB = ApplicationContext.TypeDB;

            QuavaTor.Businnes.Models.Mandant mandant;
            MandantenProvider mp = new MandantenProvider();
            mandant = (QuavaTor.Businnes.Models.Mandant)mp.GetMandantByName(brandingINI.Mandant); 
            // If no mandant matches the branding name or no connection is made, the click ends
            // without any message.
            if (mandant != null)
            {
                ApplicationContext.SetDatabseString(mandant);
                DbHandler dh = new DbHandler();
                if (dh.SetMandantenconnection(mandant))
                {
                    // The export against the mandant database runs before the save dialog, so it
                    // happens even if the user then cancels.
                    runExport.ExportMalAktuel(mitarbeiterListe);
                    // TypeDB "2" restores SQLITES and any other value restores SQLSERVER. The
                    // else below restores it the same way when no connection is made.
                    ApplicationContext.SetDatabseString(typeDB == "2" ? "SQLITES" : "SQLSERVER");
                    dlg.FileName = "Export";
                    dlg.DefaultExt = ".xlsx";
                    dlg.Filter = "Excel documents (.xlsx)|*.xlsx";
                    dlg.InitialDirectory = @"C:\ProgramData\QuavaTor";
                    #region ShowDialog
                    bool? result = dlg.ShowDialog();
                    if (result == true) { filename = dlg.FileName; }
                    #endregion
                    // An empty file name means the dialog was cancelled, and no file is written.
                    if (filename != "")
                    {
                        ExportMalAktuelMiExcel(filename, mitarbeiterListe);
                        // The file is opened only if it exists after writing.
                        if (File.Exists(filename))
                        {
                            ApplicationContext.RunProcess(filename);
                        }
                    }
                }//if (dh.SetMandantenconnection(mandant))
                else
                {
                    ApplicationContext.SetDatabseString(typeDB == "2" ? "SQLITES" : "SQLSERVER");
                }
            }//if (mandant != null)
        }
#endif
        #endregion

        #region Button Verfallsdatum
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenWerteUndReparaturen_xaml
        private void btnVerfallsdatumReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MitarbeiterProvider userProvider = new MitarbeiterProvider();
                List<Mitarbeiter> users =  userProvider.GetActiveUserListLoadZeitModell();

                foreach (Mitarbeiter user in users)
                {
                    user.ZeitModell.ResetVerfallsDatum();
                    user.ZeitModell.CreateStundenZettel();
                }
                MessageBox.Show("Verfallsdatume berechnet!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_FeiertageUndResturlaub2019_xaml
        private void btnDeleteDuplicateDolidays_Click(object sender, RoutedEventArgs e)
        {
            DateListService dateListService = new DateListService();
            dateListService.DeleteDuplicateHolidays();
        }
#endif

        #endregion

        #region Button ExportADUsers
        /// <summary>
        /// exportieren Ad-User
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen
        private void btnExportADUsers_Click(object sender, RoutedEventArgs e)
        {
            ADExport(true);
        }
#endif
        #endregion

        #region Button FindFrom
        /// <summary>
        /// Suchen Add-User
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen
        private void btnFindFrom_Click(object sender, RoutedEventArgs e)
        {
            myItemsControl.ItemsSource = null;
            ADUser adUser = new ADUser();
            ADUserProvider aduserProvider = new ADUserProvider(false);

            ADDomain adDomain = (ADDomain)cboFromDomains.SelectedItem;
            aduserProvider.ADDomain = (ADDomain)cboFromDomains.SelectedItem;

            string value = ((TextBlock)((StackPanel)((Label)cboFromDomains.Template.FindName("PART_ContentHost", cboFromDomains)).Content).FindName("cboSearchField")).Text;

            // A domain must be selected. With none, adDomain is null and this line throws.
            DirectorySearcher myDirectorySearcher = new DirectorySearcher(new DirectoryEntry("LDAP://" + adDomain.Domain), aduserProvider.Filter);

            // FindOne returns null when nothing matches the filter, and that null is passed on to
            // GetADUser as it is.
            SearchResult searchResult = myDirectorySearcher.FindOne();
            adUser = aduserProvider.GetADUser(searchResult);

            List<ADUser> myADUser = new List<ADUser>() { adUser };
            myItemsControl.ItemsSource = myADUser;
            // Each search appends to lstADUsersFrom while the view shows only the latest result,
            // so repeated searches build up the import source.
            lstADUsersFrom.Add(adUser);
        }
#endif
        #endregion
        #region Button FindTo
#if DUPLICATE_OF_WndSupportEinstellungen_DomainImportUndAnnualChange_xaml
        private void btnFindTo_Click(object sender, RoutedEventArgs e)
        {
            myItemsControlTo.ItemsSource = null;
            ADUser adUser = new ADUser();
            ADUserProvider aduserProvider = new ADUserProvider(false);

            ADDomain adDomain = (ADDomain)cboToDomains.SelectedItem;
            aduserProvider.ADDomain = (ADDomain)cboToDomains.SelectedItem;

            string value = ((TextBlock)((StackPanel)((Label)cboToDomains.Template.FindName("PART_ContentHost", cboToDomains)).Content).FindName("cboSearchField")).Text;

            DirectorySearcher myDirectorySearcher = new DirectorySearcher(new DirectoryEntry("LDAP://" + adDomain.Domain), aduserProvider.Filter);

            SearchResult searchResult = myDirectorySearcher.FindOne();
            adUser = aduserProvider.GetADUser(searchResult);

            List<ADUser> lst = new List<ADUser>();
            lst.Add(adUser);
            myItemsControlTo.ItemsSource = lst;
            // As with the From search, results accumulate in lstADUsersTo.
            lstADUsersTo.Add(adUser);
        }
#endif
        #endregion

        #region Button ImportADUsers
        /// <summary>
        ///  Button Click - AD-Import
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_DomainImportUndAnnualChange_xaml
        private void btnImportADUsers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                ADUserProvider aduserProvider = new ADUserProvider(true);
                UserProvider userProvider = new UserProvider();
                int anzahlUpdate = 0;
                ADImportList = new List<ADImportItem>();

                // Attributes and users must be loaded before the loop reads ADUser.ADUser.
                lstADUsersFrom.LoadAttributes();
                lstADUsersFrom.LoadUsers();

                foreach (Mitarbeiter ADUser in lstADUsersFrom)
                {
                    #region Adaptate the user
                    // Log is replaced for each user, so ShowLog shows only the current user's
                    // entries.
                    Log = new StringBuilder();

                    // Users already marked Imported are skipped. The rest are matched to existing
                    // records by AD GUID, and users without a match are not created.
                    if (ADUser.ADUser.Imported == false)
                    {
                        Mitarbeiter userExist = userProvider.GetUserByADGuid(ADUser.ADUser.ADGuid);
                        if (userExist != null)
                        {
                            Mitarbeiter clUser = null;
                                try
                                {
                                    clUser = ADUser;
                                    int u;
                                    myItemsControl.ItemsSource = null;

                                    foreach (ADImportItem adt in ADImportList)
                                    {
                                        try
                                        {
                                            // AtributId selects the field to write: 1 first name,
                                            // 2 surname, 3 greeting, 4 email, 5 personnel ID, 6
                                            // chef, 7 deputy chef, 8 organisational unit. Any
                                            // other ID changes nothing.
                                            switch (adt.AtributId)
                                            {
                                                case 1:
                                                    clUser.AddPropertyChangedItem("Vorname", clUser.Firstname, (string)adt.NeuValue);
                                                    clUser.Firstname = (string)adt.NeuValue;
                                                    break;
                                                case 2:
                                                    clUser.AddPropertyChangedItem("Nachname", clUser.Surename, (string)adt.NeuValue);
                                                    clUser.Surename = (string)adt.NeuValue;
                                                    break;
                                                case 3:
                                                    clUser.AddPropertyChangedItem("Anrede", clUser.Greeting, (string)adt.NeuValue);
                                                    clUser.Greeting = (string)adt.NeuValue;
                                                    break;
                                                case 4:
                                                    // The address is replaced only when it differs and
                                                    // is not empty, so an empty directory value never
                                                    // clears a stored address.
                                                    if (clUser.AbsUser.Email != (string)adt.NeuValue && (string)adt.NeuValue != "")
                                                    {
                                                        clUser.AddPropertyChangedItem("Email", clUser.AbsUser.Email, (string)adt.NeuValue);
                                                        clUser.AbsUser.Email = (string)adt.NeuValue;
                                                        clUser.AbsUserReference.Load();
                                                    }
                                                    break;
                                                case 5:
                                                    // Non-numeric personnel IDs are skipped instead of
                                                    // throwing.
                                                    if (int.TryParse((string)adt.NeuValue, out u) == true)
                                                    {
                                                        clUser.AddPropertyChangedItem("Personnel ID", clUser.PersonalID, (string)adt.NeuValue);
                                                        clUser.PersonalID = Convert.ToInt32((string)adt.NeuValue);
                                                    }
                                                    break;
                                                case 6:
                                                    // Convert.ToInt32 throws FormatException for
                                                    // non-numeric text and returns 0 for null. A throw
                                                    // is caught below, and only this attribute is
                                                    // skipped.
                                                    clUser.AddPropertyChangedItem("Chef", clUser.ChefID, Convert.ToInt32((string)adt.NeuValue));
                                                    clUser.ChefID = Convert.ToInt32((string)adt.NeuValue);
                                                    break;
                                                case 7:
                                                    clUser.AddPropertyChangedItem("Stellv. Chef", clUser.StvChefID, Convert.ToInt32((string)adt.NeuValue));
                                                    clUser.StvChefID = Convert.ToInt32((string)adt.NeuValue);
                                                    break;
                                                case 8:
                                                    clUser.LogDebug("clUser.OrgUnitID - 1    " + clUser.OrgUnitID);
                                                    // The change item is recorded before the comparison,
                                                    // so it is logged even when the unit stays the same.
                                                    clUser.AddPropertyChangedItem("Organisationseinheit", clUser.OrgUnitID, Convert.ToInt32((string)adt.NeuValue));
                                                    // AltValue is an object. If it is not a string, the
                                                    // cast throws and the catch below skips this
                                                    // attribute.
                                                    if (((string)adt.AltValue == "" && (string)adt.NeuValue != "") || (string)adt.AltValue != (string)adt.NeuValue)
                                                    {
                                                        // The previous unit ID is kept on the item before
                                                        // OrgUnitID is overwritten.
                                                        adt.AltOrgUnitId = clUser.OrgUnitID;
                                                        clUser.OrgUnitID = Convert.ToInt32((string)adt.NeuValue);
                                                        clUser.LogDebug("clUser.OrgUnitID - 2    " + clUser.OrgUnitID);
                                                    }
                                                    break;
                                            }
                                            ADImportList[anzahlUpdate].IsChanged = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            // Failures are logged per attribute, so the remaining
                                            // attributes of the same user are still applied.
                                            clUser.LogDebug("Exception with mitarbeiter id " + clUser.PersMitarbeiterID + "msg-" + ex.Message);
                                        }
                                    }
                                    // Save runs only when there are import items.
                                    if (ADImportList.Count() > 0)
                                    {
                                        clUser.Save();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    clUser.LogError("btnImportADUsers_Click  " + ex.InnerException);
                                }
                            // The counter grows for every matched user, including those whose Save
                            // threw. The total is shown at the end.
                            ++anzahlUpdate;
                            myItemsControl.ItemsSource = ADImportList;
                            ShowLog();
                        }
                    }
                    #endregion
                }
                MessageBox.Show(Properties.Resources.ADImportErgeb + anzahlUpdate, "Evrolor", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                myItemsControl.ItemsSource=null;
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

        #region Button ExportUrlaubProUser
        /// <summary>
        /// Jahres Export
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_xaml
        private void btnExportJahresUrlaub_Click(object sender, RoutedEventArgs e)
        {
            // The year comes from numAnnualReductionJahr on the tools tab. An empty field gives 0,
            // which is passed to OldYear.
            JahresUrlaubExport(OldYear(numAnnualReductionJahr.Value.GetValueOrDefault()));
        }
#endif
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenWerteUndReparaturen_xaml
        private void btnImportJahresUrlaub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                JahresUrlaubImport();
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

        #region Button Resturlaub2019VonAlte
        /// <summary>
        /// Export Resturlaub aus Alte Jahr in Excel-File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_FeiertageUndResturlaub2019_xaml
        private void btnExportResturlaub2019VonAlte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                ExportResturlaub2019VonAlte();
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

        /// <summary>
        /// Import Resturlaub aus Alte Jahr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_FeiertageUndResturlaub2019_xaml
        private void btnImportResturlaub2019InNEue_Click(object sender, RoutedEventArgs e)
        {
            // An empty field passes year 0.
            ImportResturlaubVonAlteJahr(numUvonAlteJahr.Value.GetValueOrDefault());
        }
#endif
        #endregion 

        #region Button ExportRestUrlaubToExcel
        /// <summary>
        /// Export Resturlaub zum Excel-File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_RestUrlaub_xaml
        private void btnExportRestUrlaubToExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                ExportRestUrlaub();
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

        #region ExportUeberstundenWerte
        /// <summary>
        /// Export von Überstunden pro User zum Excel-File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenWerteUndReparaturen_xaml
        private void btnExportUeberstundenWerte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                // An empty field passes 0 to OldYear.
                UeberstundenExport(OldYear(numUeberstundenJahr.Value.GetValueOrDefault()));
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

        #region btnNeuesJahrErstellen_Click
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnSNeuesJahrErstellen_Click(object sender, RoutedEventArgs e)
        {
            FehlerListen fehlerlist = new FehlerListen();
            fehlerlist.ViewFehlerListNeuesJahr();
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen
        private void btnIndexesRebuid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Confirmation comes first. The overlay appears only after Yes, and finally hides
                // it for either answer.
                if ( MessageBox.Show("Ar you sure to rebuilding all indexes? \n This can take a long time? ","Rebuild Indexes",
                    MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.mouseOverlay.Visibility = Visibility.Visible;
                    
                    ApplicationContext.DbHandle.IndexesRebuid();

                    MessageBox.Show("Indexes are completed "+ApplicationContext.DbHandle.Result, "Rebuild Indexes", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnMigrationVonCheckToDinamischeProperty_Click(object sender, RoutedEventArgs e)
        {
            DinamischeProperty dy = new DinamischeProperty();
            dy.MigrationVonCheckToDinamischeProperty();
            dy.Save();
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnUberstundenMaximal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;

                DinamischeProperty dp = new DinamischeProperty();
                dp.UberstundenMaximal(sbtUberstundenMaximalAusgeblendete.Result);
                dp.Save();

                MessageBox.Show("Überstunden maximal eingefügt!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

        #endregion 

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnOrganisationalUnit_has_User_Click(object sender, RoutedEventArgs e)
        {
            PersonalService personalService = new PersonalService();

            PersonalIsLeerUser isLeerUser = new PersonalIsLeerUser();
            isLeerUser.NeedCheckIsLeerMitarbeiter = true;
            // The flag is saved as true before the service call and reset afterwards. If
            // OrganisationalUnit_has_User throws, the saved flag stays true.
            isLeerUser.Save();


            personalService.OrganisationalUnit_has_User();

            isLeerUser.NeedCheckIsLeerMitarbeiter = false;
            isLeerUser.Save();
            

            PersonalIsLeerUser p = new PersonalIsLeerUser();
            p.Load();

            MessageBox.Show("Organisationsuot-has_User ist In Ordnung!" + ApplicationContext.DbHandle.Result, "Organisationsuot-has_User", MessageBoxButton.OK, MessageBoxImage.Information);
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnManualLogsDelete_Click(object sender, RoutedEventArgs e)
        {
            // A missing or negative day count aborts and sets _dayForlogsdelete back to 1. Zero is
            // accepted.
            if (numdeyForLogsdelete.Value == null || numdeyForLogsdelete.Value.GetValueOrDefault() <0)
            {
                MessageBox.Show("Bitte eine Nummer eingeben! Die Loschung ist ausgebrochen.", "Manuele Loschung von LogsDaten", MessageBoxButton.OK, MessageBoxImage.Information);
                _dayForlogsdelete = 1;
                return;
            }

            // The value is copied into a field before the task starts, because the worker thread
            // must not read the control.
            _dayForlogsdelete = numdeyForLogsdelete.Value.GetValueOrDefault();
            Task task = Task.Factory.StartNew(() => this.manualLogsDelete());
            task.ContinueWith(t =>
            {
                // This runs on the UI thread once the task ends in any state, so the success
                // message appears even if the deletion threw.
                manualLogsDeleteTitle.Visibility = Visibility.Hidden;
                MessageBox.Show("Loschung ist erfolgreich!.", "Manuele Loschung von LogsDaten", MessageBoxButton.OK, MessageBoxImage.Information);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnManualFullLogsDelete_Click(object sender, RoutedEventArgs e)
        {
            Task task = Task.Factory.StartNew(() => this.manualFullLogsDelete());
            // As with the partial delete, the message appears however the task ended.
            task.ContinueWith(t =>
            {
                manualLogsDeleteTitle.Visibility = Visibility.Hidden;
                MessageBox.Show("Loschung ist erfolgreich!.", "Manuele Loschung von LogsDaten", MessageBoxButton.OK, MessageBoxImage.Information);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnShowLogStats_Click(object sender, RoutedEventArgs e)
        {
            manualLogsDeleteTitle.Visibility = Visibility.Visible;
            LogService logservice = new LogService();
            txtLogsTotal.Text = logservice.GetCountOfLogs();
            // double.Parse uses the current culture and throws FormatException if GetCountOfLogs
            // returns non-numeric text.
            double y = double.Parse(txtLogsTotal.Text);

            if (y > 1000 || numdeyForLogsdelete.Value == null || numdeyForLogsdelete.Value.GetValueOrDefault() >0)
            {
                txtLogsForDelete.Text = manualLogsQuery();
            }
        }
#endif

        #region Button: btnDBVersionSave_click
        /// <summary>
        /// Version in Exe-File und Datenbanken speichern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnDBVersionSave_Click(object sender, RoutedEventArgs e)
        {
            // Empty text does nothing. Any other text is stored exactly as entered after the user
            // confirms.
            if (txtDBVersion.Text.Length > 0)
            {
                if (MessageBox.Show("Datenbank Version mit Wert " + txtDBVersion.Text + " aktuelisieren?", "Achtung, manuelle Eingabe", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    DbConfiguration dbConfig = new DbConfiguration();

                    dbConfig.DBversion = txtDBVersion.Text;
                    dbConfig.Save();
                }
            }
        }
#endif
        #endregion

        #region HistorischCheck and HistorischRepair button
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenWerteUndReparaturen_xaml
        private void btnHistorischCheck_Click (object sender, RoutedEventArgs e)
        {
            try
            {
                this.mouseOverlay.Visibility = Visibility.Visible;
                FerienProvider feirienProvider = new FerienProvider();
                alleHistorischenUser = new List<HistorischeItem>();

                // On the tools tab only users with deviations are listed. On any other tab all
                // users are listed.
                if (Tab2.IsSelected == true)
                {
                    historischeUser = feirienProvider.GetAbweichungUserHistorsch();
                    listViewHistorischList.ItemsSource = historischeUser;
                }
                else
                {
                    historischeUser = feirienProvider.GetAllUserHistorsch();
                    listViewHistorischList.ItemsSource = historischeUser;
                }
            }
            finally
            {
                this.mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

        #region NeedTestSaveMethod - Einstellungen
        /// <summary>
        /// Globaale einstellung Test Save Methods eingabe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_xaml
        private void chcNeedTestSaveMethods_checked(object sender, RoutedEventArgs e)
        {
            // Nothing is written unless approved is true and the box is checked.
            if (approved & chcNeedTestSaveMethods.IsChecked == true)
            {
                SaveMeta worker = new SaveMeta { NeedTestSaveMetods = true };
                worker.Save();
            }
        }
#endif

        /// <summary>
        /// Globale einstellung Test Save Methods Löschung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#if DUPLICATE_OF_WndSupportEinstellungen_xaml
        private void chcNeedTestSaveMethods_unchecked(object sender, RoutedEventArgs e)
        {
            if (approved & chcNeedTestSaveMethods.IsChecked == false)
            {
                SaveMeta worker = new SaveMeta { NeedTestSaveMetods = false };
                // Only unchecking updates ApplicationContext.NeedTestSaveMethods immediately.
                // Checking only saves the setting.
                ApplicationContext.NeedTestSaveMethods = false;
                worker.Save();
            }
        }
#endif
        #endregion
        #region Bereich umbennant
#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnLoadImportTool_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mouseOverlay.Visibility = Visibility.Visible;
                float result = LoadOfBonusImpFile();
                // A result of zero or less shows no message.
                if (result > 0)
                {
                    MessageBox.Show("Datei lade erfolgreich!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnADimport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mouseOverlay.Visibility = Visibility.Visible;
                bool b = ADImportTool_ClRun();
                // A false result shows no message.
                if (b == true)
                {
                    MessageBox.Show("Daten Import erfolgreich!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnSamstagSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mouseOverlay.Visibility = Visibility.Visible;
                List<WorkDays> list = CreateSaturdayWorkDays();
                // A null list means nothing is applied and no message is shown.
                if (list != null)
                {
                    SetSaturdayWorkTime(list);
                    MessageBox.Show("Automatische Stellung ist erfolgreich!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnAnnualReduction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mouseOverlay.Visibility = Visibility.Visible;
                List<AnnualReductionItem> mitarbeiterReduction = GetMitarbeiterReductionList();
                // A null list leaves every entitlement unchanged.
                if (mitarbeiterReduction != null)
                {
                    decimal thirtydays = 30;
                    foreach (AnnualReductionItem item in mitarbeiterReduction)
                    {
                        // Only items below 30 are scaled. At 30 or more, NeuJahresurlaub keeps the
                        // value it was read with.
                        if (item.workTimeVonFreiteag < 30)
                        {
                            // Values under 30 scale the new entitlement by workTimeVonFreiteag out
                            // of 30, dividing first. For example, 24 days with 20 gives 24 / 30 *
                            // 20 = 16. Math.Round on decimal rounds halves to the nearest even
                            // number, so the result is always whole days.
                            item.NeuJahresurlaub = Math.Round((item.NeuJahresurlaub / thirtydays) * item.workTimeVonFreiteag);
                        }
                    }
                    MitarbeiterAnnualReduction(mitarbeiterReduction);
                    MessageBox.Show("Urlaub Reduzierung ist erledigt!", "Evrolor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                mouseOverlay.Visibility = Visibility.Hidden;
            }
        }
#endif
        #endregion

#if DUPLICATE_OF_WndSupportEinstellungen_AuszahlungMinusWerte_xaml
        private void btnUMUberstundenMigationBericht_Click (object sender, RoutedEventArgs e)
        {
            // The report runs on a thread-pool thread. The continuation hides the overlay on the
            // UI thread once the report ends.
            Task task = Task.Factory.StartNew(() => this.UMUberstundenMigationBericht());

            task.ContinueWith(t => mouseOverlay.Visibility = Visibility.Hidden, TaskScheduler.FromCurrentSynchronizationContext());
        }
#endif

#if DUPLICATE_OF_WndSupportEinstellungen_UeberstundenMigrationUndWerkzeuge_xaml
        private void btnMehrArbeitsZeitGenehmigen_Click(object sender, RoutedEventArgs e)
        {
            ZEBusinnes.ExportManager exp = new ZEBusinnes.ExportManager();
            // The file name and the export period are fixed in this call and do not follow the
            // current date. The DateTime.Now arguments and the ID list are passed as given.
            exp.Init(Evrolor.Zeiterfassung.Data.ZEDatabaseModus.Productive, "", "",
                "Mehrarbeit_2020.xlsx", DateTime.Now, DateTime.Now, null, false, "",
                80, "", new DateTime(2020, 01, 01), new DateTime(2020, 12, 31), new ulong[] { 105020, 105021, 105022, 105025 , 105026 }, null)
            .MehrarbeitenExportieren();
        }
#endif
    }
}
