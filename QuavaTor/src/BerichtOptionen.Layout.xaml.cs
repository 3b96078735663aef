/*
 * Builds the report options window entirely in code and connects its controls to their handlers.
 * InitializeComponent runs once, guarded by _contentLoaded. It binds the nine static commands to
 * their Executed and CanExecute handlers and creates every control through small factory helpers.
 * It then stacks the sections in panelMaster inside a scroll viewer, with the save and cancel bar
 * docked below. The expiry year list is filled from Facade and narrows the fixed-date picker to
 * the following year. The filter and hidden-employee events re-run MitarbeiterFiltering and log
 * any failure.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs.Tools;
using Evrolor.Suite.Core.Services;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.Remoting;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for the report options window
    /// </summary>
    public partial class BerichtOptionen : Window
    {
        /// <summary>
        /// These static commands are shared by every window instance. InitializeComponent binds
        /// each one to its handlers, and their Text is reused as button and menu captions, so
        /// changing a text changes the visible label.
        /// </summary>
        private static readonly RoutedUICommand cmdMitarbeiterAuswaehlen = new RoutedUICommand("Mitarbeiter auswählen", "MitarbeiterAuswaehlen", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdAbteilungAuswaehlen = new RoutedUICommand("Abteilung auswählen", "AbteilungAuswaehlen", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdMitarbeiterEntfernen = new RoutedUICommand("Entfernen", "MitarbeiterEntfernen", typeof(BerichtOptionen));
        /// <summary>
        /// Three commands share the caption "Alle auswählen" and two share "Keine auswählen". Only
        /// their command objects and bindings tell them apart, so each list's button still reaches
        /// its own handler.
        /// </summary>
        private static readonly RoutedUICommand cmdAbsencesSelectAll = new RoutedUICommand("Alle auswählen", "AbsencesSelectAll", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdAbsencesDeselectAll = new RoutedUICommand("Keine auswählen", "AbsencesDeselectAll", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdStatuseSelectAll = new RoutedUICommand("Alle auswählen", "StatuseSelectAll", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdStatuseDeselectAll = new RoutedUICommand("Keine auswählen", "StatuseDeselectAll", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdAbwesenheitSelectAll = new RoutedUICommand("Alle auswählen", "AbwesenheitSelectAll", typeof(BerichtOptionen));
        private static readonly RoutedUICommand cmdAbwesenheitDeselectAll = new RoutedUICommand("Keine auswählen", "AbwesenheitDeselectAll", typeof(BerichtOptionen));

        /// <summary>
        /// Set on the first InitializeComponent call so that a second call returns at once instead
        /// of building the control tree and attaching every handler again.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Refers to the window itself; Loaded, PreviewKeyUp and Closing are attached through it.
        /// </summary>
        internal BerichtOptionen ucMyUserControl;
        /// <summary>
        /// IsDefault lets Enter press this button. Its content is the txtBntSave TextBlock, so the
        /// caption can be changed through txtBntSave.Text without replacing the button content.
        /// </summary>
        internal Button btnSave;
        internal TextBlock txtBntSave;
        /// <summary>
        /// IsCancel lets Escape press this button; it has no Click handler of its own.
        /// </summary>
        internal Button btnCancel;
        internal StackPanel panelMaster;
        internal StackPanel spBerichtsname;
        internal StackPanel stackBerichtName;
        internal TextBlock txtBerichtName;
        internal StackPanel spTitle;
        internal TextBox txtTitle;
        internal StackPanel spTimeInterval;
        internal IntervalPicker intervalPickerZEBericht;
        internal ComboBox cboEmailTemplate;
        internal StackPanel spRelativeView;
        internal GroupBox boxRelativeView;
        /// <summary>
        /// The eight relative-period buttons have no GroupName, so WPF groups them by their common
        /// parent, the four-column UniformGrid. Checking one unchecks the other seven.
        /// </summary>
        internal RadioButton sbtnYearCurrent;
        internal RadioButton sbtnMonthCurrent;
        internal RadioButton sbtnWeekCurrent;
        internal RadioButton sbtnDayCurrent;
        internal RadioButton sbtnYearLast;
        internal RadioButton sbtnMonthLast;
        internal RadioButton sbtnWeekLast;
        internal RadioButton sbtnDayLast;
        internal StackPanel spFerienUrlaub;
        internal StackPanel spJahr;
        internal DatePicker dpJahr;
        internal TextBlock dpJahrText;
        internal Button btnResetJahr;
        internal StackPanel spVon;
        internal DatePicker dpVon;
        internal TextBlock dpVonText;
        internal Button btnResetVon;
        internal Button btnHeute;
        internal StackPanel spBis;
        internal DatePicker dpBis;
        internal TextBlock dpBisText;
        internal Button btnResetBis;
        internal StackPanel spUrlaubsuebersichtOpcions;
        internal CheckBox chkDreiSpaltenAnzeigen;
        internal StackPanel spEintintrageOpcionsAnzeigen;
        internal CheckBox chkPersonalAnzeigen;
        internal CheckBox chkEintrageInfoAnzeigen;
        internal StackPanel spJubileumOpcionsAnzeigen;
        internal CheckBox chkMitGeburtsTag;
        internal StackPanel panelWochendatum;
        internal DatePicker dpKW;
        internal TextBlock dpKWText;
        internal Button btnResetdpKW;
        internal StackPanel panelVonBisWochendatum;
        internal StackPanel panelVonBisTeil;
        internal DatePicker dpKWVon;
        internal TextBlock dpKWVonText;
        internal Button btnResetdpKWVon;
        internal DatePicker dpKWBis;
        internal TextBlock dpKWBisText;
        internal Button btnResetdpKWBis;
        /// <summary>
        /// Shares the group "Ausrichtung" with rcbQuerformat, and both report clicks to
        /// optAusrichtung_Click.
        /// </summary>
        internal RadioButton rcbHochformat;
        internal RadioButton rcbQuerformat;
        internal TextBlock txtAnzahlWochen;
        internal ItemsControl skillsList;
        internal StackPanel spJahrForJahresKalendar;
        /// <summary>
        /// A change of year here runs cboKalendarYear_SelectionChanged.
        /// </summary>
        internal ComboBox cboKalendarYear;
        internal StackPanel spMonatAuswahl;
        internal ComboBox cboYear_2;
        internal ComboBox cboMonth_2;
        internal StackPanel spVonBisMonatAuswahl;
        internal ComboBox cboYear_Von;
        internal ComboBox cboMonth_Von;
        internal ComboBox cboYear_Bis;
        internal ComboBox cboMonth_Bis;
        internal StackPanel spJahrUndMonat;
        internal StackPanel spJahrUndMonatTail;
        internal ComboBox cboMonth;
        internal ComboBox cboYear;
        internal Evrolor.WPF.Controls.NumericUpDownControl numMonatAnzahl;
        internal Evrolor.WPF.Controls.CustomWPFColorPicker cpWorkDays;
        internal Evrolor.WPF.Controls.CustomWPFColorPicker cpFreeDays;
        internal StackPanel spIsIndustriestunden;
        internal CheckBox chcIndustriestunden;
        internal StackPanel spMonatDruckOptonen;
        internal CheckBox chkPrintLegend;
        internal CheckBox chkIgnoreApplicationEntries;
        internal CheckBox chkDisplayOrgUnits;
        internal CheckBox chkShowHolidays;
        internal CheckBox chkPrintProjects;
        internal CheckBox chkLeaveColumn;
        internal CheckBox chkRemLeaveColumn;
        internal CheckBox chkSkipUserWithoutData;
        internal CheckBox chkPrintSubstitutes;
        internal CheckBox chkPlain;
        internal CheckBox chkDisplayPersonalNumber;
        internal ItemsControl icEntryTyp;
        /// <summary>
        /// Unlike the command-based select-all buttons of the lists, this pair uses plain Click
        /// handlers, so no CanExecute check ever disables it.
        /// </summary>
        internal Button sellectAlTyps;
        internal Button deselectAllTyps;
        internal StackPanel spJahreKalendarOptionen;
        internal CheckBox chkIgnoreApplicationEntries2;
        internal CheckBox chkPrintSickLeave;
        internal CheckBox chkPrintHolidays;
        internal CheckBox chkPrintLegend2;
        internal CheckBox chkPrintLeaveTable;
        internal Evrolor.WPF.Controls.CustomWPFColorPicker cpJahreWorkDays;
        internal Evrolor.WPF.Controls.CustomWPFColorPicker cpJahreFreeDays;
        internal Evrolor.WPF.Controls.NumericUpDownControl numericPrioritaat;
        internal CheckBox chkPrintStellvetretung;
        internal StackPanel spAusgeblendete;
        /// <summary>
        /// Its ValueChanged event refilters the employee list through
        /// sbtnAusgeblendete_ValueChanged.
        /// </summary>
        internal Evrolor.WPF.Controls.YesNoControl sbtnAusgeblendete;
        internal StackPanel spVerfallsDatumOr;
        /// <summary>
        /// Holds years as boxed ints, which the cast in cboVerfallsYear_SelectionChanged depends
        /// on.
        /// </summary>
        internal ComboBox cboVerfallsYear;
        /// <summary>
        /// Shares the group "Verfall" with rcFixDatum. It is checked automatically whenever the
        /// year list has no selection.
        /// </summary>
        internal RadioButton rcVerfallsDatum;
        internal RadioButton rcFixDatum;
        /// <summary>
        /// Its allowed range and preset date are rewritten by each year selection in
        /// cboVerfallsYear.
        /// </summary>
        internal DatePicker dpFixDatum;
        internal TextBlock dpFixDatumText;
        internal Button btnResetFixDatum;
        internal CheckBox chkHideNegativeValues;
        internal Evrolor.WPF.Controls.HelpControl helpMinusWerteAnzeigenn;
        internal StackPanel spStammDatenKompletBericht;
        internal CheckBox chkStammDatenKompletBericht;
        internal StackPanel spMitarbeiterauswahl;
        internal StackPanel stackPropertyFilter;
        /// <summary>
        /// Bound once to MitarbeiterNachFilter when built. Extended selection allows Shift and Ctrl
        /// multi-select for the remove command in its context menu.
        /// </summary>
        internal ListView lstvMitarbeiter;
        internal ListView lstvAbteilungen;
        /// <summary>
        /// Only this one of the three selection buttons is kept in a field; the select-department
        /// and remove buttons exist only inside their panel.
        /// </summary>
        internal Button btnMitarbeiterAuswaehlen;
        internal Grid gridSelbSelect;
        /// <summary>
        /// All four buttons in gridSelbSelect share btnToSentTyp_Click, which receives the pressed
        /// button as sender.
        /// </summary>
        internal Button btnOneself;
        internal Button btnbOwnUnit;
        internal Button btnSubUnits;
        internal Button btnMySubMitarbeiter;
        internal TextBlock LblAnzahlMitarbeiter;
        internal StackPanel spSendTo;
        internal RadioButton rcbDirectoBerichtUser;
        internal RadioButton rcbManualSelect;
        internal Button brnSendenList;
        /// <summary>
        /// Created by DateText, so it uses the same margins and vertical centring as the date
        /// labels.
        /// </summary>
        internal TextBlock LblToSendAnzahl_Status;
        internal StackPanel panelAbsences;
        internal CheckBox chkDeaktiviertAbwesenheitenAnzeigen;
        /// <summary>
        /// Multiple selection mode toggles an item on each click without modifier keys. Every item
        /// container also sends PreviewMouseDown to ListViewItem_PreviewMouseDown before that
        /// toggle.
        /// </summary>
        internal ListView lstvAbsences;
        internal TextBlock LblAnzahlAn_Abwesenheiten;
        internal StackPanel panelStatus;
        /// <summary>
        /// Built like lstvAbsences, but its item containers send PreviewMouseDown to
        /// lstvStatus_PreviewMouseDown.
        /// </summary>
        internal ListView lstvStatus;
        internal CheckBox chkAllStatus;
        internal TextBlock LblAnzahlAn_Status;
        internal StackPanel panelAnAbwesenheiten;
        /// <summary>
        /// Each item is shown as a CheckBox whose content is the item itself. Every click on such a
        /// box goes to CheckBox_Click.
        /// </summary>
        internal ItemsControl icAnwAbw;
        internal TextBlock LblAnAbwesenheiten_Status;
        internal StackPanel stackFileTyp;
        /// <summary>
        /// The six output format buttons come from FileTypeRadio, which puts them in one group and
        /// one click handler.
        /// </summary>
        internal RadioButton rcbPDF;
        internal RadioButton rcbExcel;
        internal RadioButton rcbExcelDatei;
        internal RadioButton rcbDruckvorschau;
        internal RadioButton rcbDesigner;
        internal RadioButton rcbExcelWerte;

        /// <summary>
        /// Builds the window's controls and connects their events.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            ucMyUserControl = this;
            Width = 720;
            Height = 800;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ucMyUserControl.Loaded += Window_Loaded;
            ucMyUserControl.PreviewKeyUp += Window_PreviewKeyUp;
            ucMyUserControl.Closing += Window_Closing;

            CommandBindings.Add(new CommandBinding(cmdMitarbeiterAuswaehlen, BerichtOptionenBtnMitarbeiterAuswaehlen_Executed, BerichtOptionenBtnMitarbeiterAuswaehlen_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdAbteilungAuswaehlen, BerichtOptionenBtnAbteilungAuswaehlen_Executed, BerichtOptionenBtnAbteilungAuswaehlen_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdMitarbeiterEntfernen, BerichtOptionenBtnMitarbeiterEntfernen_Executed, BerichtOptionenBtnMitarbeiterEntfernen_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdAbsencesSelectAll, BerichtOptionenBtnAbsencesSelectAll_Executed, BerichtOptionenBtnAbsencesSelectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdAbsencesDeselectAll, BerichtOptionenBtnAbsencesDeselectAll_Executed, BerichtOptionenBtnAbsencesDeselectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdStatuseSelectAll, BerichtOptionenBtnStatuseSelectAll_Executed, BerichtOptionenBtnStatuseSelectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdStatuseDeselectAll, BerichtOptionenBtnStatuseDeselectAll_Executed, BerichtOptionenBtnStatuseDeselectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdAbwesenheitSelectAll, BerichtMonatlichAn_AbwesenheitSelectAll_Executed, BerichtMonatlichAn_AbwesenheitSelectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(cmdAbwesenheitDeselectAll, BerichtMonatlichAn_AbwesenheitDeselectAll_Executed, BerichtMonatlichAn_AbwesenheitDeselectAll_CanExecute));

            // Button bar
            txtBntSave = new TextBlock { Text = "Speichern" };
            btnSave = new Button { Content = txtBntSave, IsDefault = true, MinWidth = 90, Margin = new Thickness(4) };
            btnSave.Click += btnSave_Click;
            btnCancel = new Button { Content = "Abbrechen", IsCancel = true, MinWidth = 90, Margin = new Thickness(4) };
            var buttonBar = HPanel(btnSave, btnCancel);
            buttonBar.HorizontalAlignment = HorizontalAlignment.Right;

            // Report name and title
            txtBerichtName = new TextBlock { FontWeight = FontWeights.Bold };
            stackBerichtName = HPanel(txtBerichtName);
            spBerichtsname = VPanel(stackBerichtName);

            txtTitle = new TextBox { MinWidth = 300 };
            spTitle = HPanel(Caption("Titel"), txtTitle);

            // Time interval
            intervalPickerZEBericht = new IntervalPicker();
            cboEmailTemplate = new ComboBox { MinWidth = 200 };
            spTimeInterval = VPanel(intervalPickerZEBericht, HPanel(Caption("E-Mail-Vorlage"), cboEmailTemplate));

            // Relative period
            sbtnYearCurrent = new RadioButton { Content = "Aktuelles Jahr", Margin = new Thickness(2) };
            sbtnMonthCurrent = new RadioButton { Content = "Aktueller Monat", Margin = new Thickness(2) };
            sbtnWeekCurrent = new RadioButton { Content = "Aktuelle Woche", Margin = new Thickness(2) };
            sbtnDayCurrent = new RadioButton { Content = "Heute", Margin = new Thickness(2) };
            sbtnYearLast = new RadioButton { Content = "Letztes Jahr", Margin = new Thickness(2) };
            sbtnMonthLast = new RadioButton { Content = "Letzter Monat", Margin = new Thickness(2) };
            sbtnWeekLast = new RadioButton { Content = "Letzte Woche", Margin = new Thickness(2) };
            sbtnDayLast = new RadioButton { Content = "Gestern", Margin = new Thickness(2) };
            var relativeGrid = new System.Windows.Controls.Primitives.UniformGrid { Columns = 4 };
            relativeGrid.Children.Add(sbtnYearCurrent);
            relativeGrid.Children.Add(sbtnMonthCurrent);
            relativeGrid.Children.Add(sbtnWeekCurrent);
            relativeGrid.Children.Add(sbtnDayCurrent);
            relativeGrid.Children.Add(sbtnYearLast);
            relativeGrid.Children.Add(sbtnMonthLast);
            relativeGrid.Children.Add(sbtnWeekLast);
            relativeGrid.Children.Add(sbtnDayLast);
            boxRelativeView = new GroupBox { Header = "Relativer Zeitraum", Content = relativeGrid };
            spRelativeView = VPanel(boxRelativeView);

            // Year, from, to
            dpJahr = new DatePicker { Width = 130 };
            dpJahr.SelectedDateChanged += dpJahr_SelectedDateChanged;
            dpJahrText = DateText();
            btnResetJahr = ResetButton();
            btnResetJahr.Click += btnResetJahr_Click;
            spJahr = HPanel(Caption("Jahr"), dpJahr, dpJahrText, btnResetJahr);

            dpVon = new DatePicker { Width = 130 };
            dpVon.SelectedDateChanged += dpVon_SelectedDateChanged;
            dpVonText = DateText();
            btnResetVon = ResetButton();
            btnResetVon.Click += btnResetVon_Click;
            btnHeute = new Button { Content = "Heute", Margin = new Thickness(4, 0, 0, 0) };
            btnHeute.Click += BtnHeute_Click;
            spVon = HPanel(Caption("Von"), dpVon, dpVonText, btnResetVon, btnHeute);

            dpBis = new DatePicker { Width = 130 };
            dpBis.SelectedDateChanged += dpBis_SelectedDateChanged;
            dpBisText = DateText();
            btnResetBis = ResetButton();
            btnResetBis.Click += btnResetBis_Click;
            spBis = HPanel(Caption("Bis"), dpBis, dpBisText, btnResetBis);

            spFerienUrlaub = VPanel(spJahr, spVon, spBis);

            // Overview options
            chkDreiSpaltenAnzeigen = new CheckBox { Content = "Drei Spalten anzeigen" };
            spUrlaubsuebersichtOpcions = VPanel(chkDreiSpaltenAnzeigen);

            chkPersonalAnzeigen = new CheckBox { Content = "Personal anzeigen" };
            chkEintrageInfoAnzeigen = new CheckBox { Content = "Eintragsinfo anzeigen" };
            spEintintrageOpcionsAnzeigen = VPanel(chkPersonalAnzeigen, chkEintrageInfoAnzeigen);

            chkMitGeburtsTag = new CheckBox { Content = "Mit Geburtstag" };
            spJubileumOpcionsAnzeigen = VPanel(chkMitGeburtsTag);

            // Calendar week
            dpKW = new DatePicker { Width = 130 };
            dpKW.SelectedDateChanged += dpKW_SelectedDateChanged;
            dpKWText = DateText();
            btnResetdpKW = ResetButton();
            btnResetdpKW.Click += btnResetdpKW_Click;
            panelWochendatum = HPanel(Caption("Woche"), dpKW, dpKWText, btnResetdpKW);

            dpKWVon = new DatePicker { Width = 130 };
            dpKWVon.SelectedDateChanged += dpKWVon_SelectedDateChanged;
            dpKWVonText = DateText();
            btnResetdpKWVon = ResetButton();
            btnResetdpKWVon.Click += btnResetdpKWVon_Click;
            dpKWBis = new DatePicker { Width = 130 };
            dpKWBis.SelectedDateChanged += dpKWBis_SelectedDateChanged;
            dpKWBisText = DateText();
            btnResetdpKWBis = ResetButton();
            btnResetdpKWBis.Click += btnResetdpKWBis_Click;
            panelVonBisTeil = VPanel(
                HPanel(Caption("Von Woche"), dpKWVon, dpKWVonText, btnResetdpKWVon),
                HPanel(Caption("Bis Woche"), dpKWBis, dpKWBisText, btnResetdpKWBis));

            rcbHochformat = new RadioButton { Content = "Hochformat", GroupName = "Ausrichtung", Margin = new Thickness(0, 0, 8, 0) };
            rcbHochformat.Click += optAusrichtung_Click;
            rcbQuerformat = new RadioButton { Content = "Querformat", GroupName = "Ausrichtung" };
            rcbQuerformat.Click += optAusrichtung_Click;
            txtAnzahlWochen = new TextBlock();
            skillsList = new ItemsControl();
            panelVonBisWochendatum = VPanel(panelVonBisTeil, HPanel(rcbHochformat, rcbQuerformat), txtAnzahlWochen, skillsList);

            // Year and month selection
            cboKalendarYear = new ComboBox { MinWidth = 90 };
            cboKalendarYear.SelectionChanged += cboKalendarYear_SelectionChanged;
            spJahrForJahresKalendar = HPanel(Caption("Jahr"), cboKalendarYear);

            cboYear_2 = new ComboBox { MinWidth = 90 };
            cboMonth_2 = new ComboBox { MinWidth = 120 };
            spMonatAuswahl = HPanel(Caption("Monat"), cboYear_2, cboMonth_2);

            cboYear_Von = new ComboBox { MinWidth = 90 };
            cboMonth_Von = new ComboBox { MinWidth = 120 };
            cboYear_Bis = new ComboBox { MinWidth = 90 };
            cboMonth_Bis = new ComboBox { MinWidth = 120 };
            spVonBisMonatAuswahl = VPanel(
                HPanel(Caption("Von"), cboYear_Von, cboMonth_Von),
                HPanel(Caption("Bis"), cboYear_Bis, cboMonth_Bis));

            cboMonth = new ComboBox { MinWidth = 120 };
            cboYear = new ComboBox { MinWidth = 90 };
            spJahrUndMonatTail = HPanel(Caption("Monat / Jahr"), cboMonth, cboYear);
            numMonatAnzahl = new Evrolor.WPF.Controls.NumericUpDownControl();
            cpWorkDays = new Evrolor.WPF.Controls.CustomWPFColorPicker();
            cpFreeDays = new Evrolor.WPF.Controls.CustomWPFColorPicker();
            spJahrUndMonat = VPanel(
                spJahrUndMonatTail,
                HPanel(Caption("Anzahl Monate"), numMonatAnzahl),
                HPanel(Caption("Arbeitstage"), cpWorkDays),
                HPanel(Caption("Freie Tage"), cpFreeDays));

            chcIndustriestunden = new CheckBox { Content = "Industriestunden" };
            spIsIndustriestunden = VPanel(chcIndustriestunden);

            // Monthly print options
            chkPrintLegend = new CheckBox { Content = "Legende drucken" };
            chkIgnoreApplicationEntries = new CheckBox { Content = "Anträge ignorieren" };
            chkDisplayOrgUnits = new CheckBox { Content = "Organisationseinheiten anzeigen" };
            chkShowHolidays = new CheckBox { Content = "Feiertage anzeigen" };
            chkPrintProjects = new CheckBox { Content = "Projekte drucken" };
            chkLeaveColumn = new CheckBox { Content = "Urlaubsspalte" };
            chkRemLeaveColumn = new CheckBox { Content = "Resturlaubsspalte" };
            chkSkipUserWithoutData = new CheckBox { Content = "Mitarbeiter ohne Daten überspringen" };
            chkPrintSubstitutes = new CheckBox { Content = "Vertretungen drucken" };
            chkPlain = new CheckBox { Content = "Schlicht" };
            chkDisplayPersonalNumber = new CheckBox { Content = "Personalnummer anzeigen" };
            icEntryTyp = new ItemsControl();
            sellectAlTyps = new Button { Content = "Alle auswählen", Margin = new Thickness(0, 0, 4, 0) };
            sellectAlTyps.Click += sellectAlTyps_Click;
            deselectAllTyps = new Button { Content = "Keine auswählen" };
            deselectAllTyps.Click += deselectAllTyps_Click;
            spMonatDruckOptonen = VPanel(chkPrintLegend, chkIgnoreApplicationEntries, chkDisplayOrgUnits, chkShowHolidays,
                chkPrintProjects, chkLeaveColumn, chkRemLeaveColumn, chkSkipUserWithoutData, chkPrintSubstitutes,
                chkPlain, chkDisplayPersonalNumber, icEntryTyp, HPanel(sellectAlTyps, deselectAllTyps));

            // Yearly calendar options
            chkIgnoreApplicationEntries2 = new CheckBox { Content = "Anträge ignorieren" };
            chkPrintSickLeave = new CheckBox { Content = "Krankheit drucken" };
            chkPrintHolidays = new CheckBox { Content = "Feiertage drucken" };
            chkPrintLegend2 = new CheckBox { Content = "Legende drucken" };
            chkPrintLeaveTable = new CheckBox { Content = "Urlaubstabelle drucken" };
            cpJahreWorkDays = new Evrolor.WPF.Controls.CustomWPFColorPicker();
            cpJahreFreeDays = new Evrolor.WPF.Controls.CustomWPFColorPicker();
            numericPrioritaat = new Evrolor.WPF.Controls.NumericUpDownControl();
            chkPrintStellvetretung = new CheckBox { Content = "Stellvertretung drucken" };
            spJahreKalendarOptionen = VPanel(chkIgnoreApplicationEntries2, chkPrintSickLeave, chkPrintHolidays, chkPrintLegend2,
                chkPrintLeaveTable,
                HPanel(Caption("Arbeitstage"), cpJahreWorkDays),
                HPanel(Caption("Freie Tage"), cpJahreFreeDays),
                HPanel(Caption("Priorität"), numericPrioritaat),
                chkPrintStellvetretung);

            // Hidden employees
            sbtnAusgeblendete = new Evrolor.WPF.Controls.YesNoControl();
            sbtnAusgeblendete.ValueChanged += sbtnAusgeblendete_ValueChanged;
            spAusgeblendete = HPanel(Caption("Ausgeblendete Mitarbeiter"), sbtnAusgeblendete);

            // Expiry date
            cboVerfallsYear = new ComboBox { MinWidth = 90 };
            cboVerfallsYear.SelectionChanged += cboVerfallsYear_SelectionChanged;
            rcVerfallsDatum = new RadioButton { Content = "Verfallsdatum", GroupName = "Verfall" };
            rcFixDatum = new RadioButton { Content = "Festes Datum", GroupName = "Verfall", Margin = new Thickness(0, 0, 6, 0) };
            dpFixDatum = new DatePicker { Width = 130 };
            dpFixDatum.SelectedDateChanged += dpFixDatum_SelectedDateChanged;
            dpFixDatumText = DateText();
            btnResetFixDatum = ResetButton();
            btnResetFixDatum.Click += btnResetFixDatum_Click;
            chkHideNegativeValues = new CheckBox { Content = "Minuswerte ausblenden", VerticalAlignment = VerticalAlignment.Center };
            helpMinusWerteAnzeigenn = new Evrolor.WPF.Controls.HelpControl();
            spVerfallsDatumOr = VPanel(
                HPanel(Caption("Jahr"), cboVerfallsYear),
                rcVerfallsDatum,
                HPanel(rcFixDatum, dpFixDatum, dpFixDatumText, btnResetFixDatum),
                HPanel(chkHideNegativeValues, helpMinusWerteAnzeigenn));

            chkStammDatenKompletBericht = new CheckBox { Content = "Kompletter Stammdatenbericht" };
            spStammDatenKompletBericht = VPanel(chkStammDatenKompletBericht);

            // Employee selection
            stackPropertyFilter = new StackPanel { Orientation = Orientation.Horizontal };

            lstvMitarbeiter = new ListView { Height = 200, SelectionMode = SelectionMode.Extended, ItemsSource = MitarbeiterNachFilter };
            var mitarbeiterView = new GridView();
            mitarbeiterView.Columns.Add(HeaderColumn("Name", "SurName"));
            mitarbeiterView.Columns.Add(HeaderColumn("Vorname", "FirstName"));
            mitarbeiterView.Columns.Add(HeaderColumn("Personalnummer", "PersonnelNumber"));
            mitarbeiterView.Columns.Add(HeaderColumn("Abteilung", "OrgUnitName"));
            lstvMitarbeiter.View = mitarbeiterView;
            lstvMitarbeiter.ContextMenu = new ContextMenu();
            lstvMitarbeiter.ContextMenu.Items.Add(new MenuItem { Command = cmdMitarbeiterEntfernen });

            lstvAbteilungen = new ListView { Height = 150, SelectionMode = SelectionMode.Extended, ItemsSource = Abteilungen };
            var abteilungenView = new GridView();
            // The header click sorts the employee list, so these headers have none; a unit has no
            // description, so that column stays without a member.
            abteilungenView.Columns.Add(new GridViewColumn { Header = "Abteilung", DisplayMemberBinding = new System.Windows.Data.Binding("Name") });
            abteilungenView.Columns.Add(new GridViewColumn { Header = "Beschreibung" });
            lstvAbteilungen.View = abteilungenView;

            btnMitarbeiterAuswaehlen = new Button { Content = cmdMitarbeiterAuswaehlen.Text, Command = cmdMitarbeiterAuswaehlen, Margin = new Thickness(0, 0, 4, 0) };
            var btnAbteilungAuswaehlen = new Button { Content = cmdAbteilungAuswaehlen.Text, Command = cmdAbteilungAuswaehlen, Margin = new Thickness(0, 0, 4, 0) };
            var btnMitarbeiterEntfernen = new Button { Content = cmdMitarbeiterEntfernen.Text, Command = cmdMitarbeiterEntfernen };

            btnOneself = new Button { Content = "Selbst", Margin = new Thickness(2) };
            btnOneself.Click += btnToSentTyp_Click;
            btnbOwnUnit = new Button { Content = "Eigene Einheit", Margin = new Thickness(2) };
            btnbOwnUnit.Click += btnToSentTyp_Click;
            btnSubUnits = new Button { Content = "Untereinheiten", Margin = new Thickness(2) };
            btnSubUnits.Click += btnToSentTyp_Click;
            btnMySubMitarbeiter = new Button { Content = "Meine Mitarbeiter", Margin = new Thickness(2) };
            btnMySubMitarbeiter.Click += btnToSentTyp_Click;
            gridSelbSelect = new Grid();
            for (int i = 0; i < 4; i++)
                gridSelbSelect.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(btnOneself, 0);
            Grid.SetColumn(btnbOwnUnit, 1);
            Grid.SetColumn(btnSubUnits, 2);
            Grid.SetColumn(btnMySubMitarbeiter, 3);
            gridSelbSelect.Children.Add(btnOneself);
            gridSelbSelect.Children.Add(btnbOwnUnit);
            gridSelbSelect.Children.Add(btnSubUnits);
            gridSelbSelect.Children.Add(btnMySubMitarbeiter);

            LblAnzahlMitarbeiter = new TextBlock();
            spMitarbeiterauswahl = VPanel(stackPropertyFilter, lstvMitarbeiter, lstvAbteilungen,
                HPanel(btnMitarbeiterAuswaehlen, btnAbteilungAuswaehlen, btnMitarbeiterEntfernen),
                gridSelbSelect, LblAnzahlMitarbeiter);

            // Recipients
            rcbDirectoBerichtUser = new RadioButton { Content = "Direkt an den Mitarbeiter", GroupName = "SendTo" };
            rcbManualSelect = new RadioButton { Content = "Manuelle Auswahl", GroupName = "SendTo", Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
            brnSendenList = new Button { Content = "Bearbeiten", Margin = new Thickness(0, 0, 6, 0) };
            brnSendenList.Click += brnSendenListEdit_Click;
            LblToSendAnzahl_Status = DateText();
            spSendTo = VPanel(rcbDirectoBerichtUser, HPanel(rcbManualSelect, brnSendenList, LblToSendAnzahl_Status));

            // Absence types
            chkDeaktiviertAbwesenheitenAnzeigen = new CheckBox { Content = "Deaktivierte Abwesenheiten anzeigen" };
            chkDeaktiviertAbwesenheitenAnzeigen.Click += chkDeaktiviertAbwesenheitenAnzeigen_Click;
            lstvAbsences = new ListView { Height = 150, SelectionMode = SelectionMode.Multiple };
            lstvAbsences.SelectionChanged += lstvAbsences_SelectionChanged;
            var absencesItemStyle = new Style(typeof(ListViewItem));
            absencesItemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(ListViewItem_PreviewMouseDown)));
            lstvAbsences.ItemContainerStyle = absencesItemStyle;
            LblAnzahlAn_Abwesenheiten = new TextBlock();
            panelAbsences = VPanel(chkDeaktiviertAbwesenheitenAnzeigen, lstvAbsences,
                HPanel(CommandButton(cmdAbsencesSelectAll), CommandButton(cmdAbsencesDeselectAll)),
                LblAnzahlAn_Abwesenheiten);

            // Status
            lstvStatus = new ListView { Height = 120, SelectionMode = SelectionMode.Multiple };
            lstvStatus.SelectionChanged += lstvStatus_SelectionChanged;
            var statusItemStyle = new Style(typeof(ListViewItem));
            statusItemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(lstvStatus_PreviewMouseDown)));
            lstvStatus.ItemContainerStyle = statusItemStyle;
            chkAllStatus = new CheckBox { Content = "Alle Status" };
            chkAllStatus.Click += chkAllStatus_Click;
            LblAnzahlAn_Status = new TextBlock();
            panelStatus = VPanel(lstvStatus, chkAllStatus,
                HPanel(CommandButton(cmdStatuseSelectAll), CommandButton(cmdStatuseDeselectAll)),
                LblAnzahlAn_Status);

            // Presence and absence
            icAnwAbw = new ItemsControl();
            var checkBoxFactory = new FrameworkElementFactory(typeof(CheckBox));
            checkBoxFactory.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding());
            checkBoxFactory.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(CheckBox_Click));
            icAnwAbw.ItemTemplate = new DataTemplate { VisualTree = checkBoxFactory };
            LblAnAbwesenheiten_Status = new TextBlock();
            panelAnAbwesenheiten = VPanel(icAnwAbw,
                HPanel(CommandButton(cmdAbwesenheitSelectAll), CommandButton(cmdAbwesenheitDeselectAll)),
                LblAnAbwesenheiten_Status);

            // Output format
            rcbPDF = FileTypeRadio("PDF");
            rcbExcel = FileTypeRadio("Excel");
            rcbExcelDatei = FileTypeRadio("Excel-Datei");
            rcbDruckvorschau = FileTypeRadio("Druckvorschau");
            rcbDesigner = FileTypeRadio("Designer");
            rcbExcelWerte = FileTypeRadio("Excel-Werte");
            stackFileTyp = HPanel(rcbPDF, rcbExcel, rcbExcelDatei, rcbDruckvorschau, rcbDesigner, rcbExcelWerte);

            panelMaster = VPanel(spBerichtsname, spTitle, spTimeInterval, spRelativeView, spFerienUrlaub,
                spUrlaubsuebersichtOpcions, spEintintrageOpcionsAnzeigen, spJubileumOpcionsAnzeigen,
                panelWochendatum, panelVonBisWochendatum, spJahrForJahresKalendar, spMonatAuswahl,
                spVonBisMonatAuswahl, spJahrUndMonat, spIsIndustriestunden, spMonatDruckOptonen,
                spJahreKalendarOptionen, spAusgeblendete, spVerfallsDatumOr, spStammDatenKompletBericht,
                spMitarbeiterauswahl, spSendTo, panelAbsences, panelStatus, panelAnAbwesenheiten, stackFileTyp);
            panelMaster.Margin = new Thickness(8);

            var root = new DockPanel();
            DockPanel.SetDock(buttonBar, Dock.Bottom);
            root.Children.Add(buttonBar);
            root.Children.Add(new ScrollViewer { Content = panelMaster, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = root;
        }

        /// <summary>
        /// Children are added in argument order, which is their left-to-right order on screen. A
        /// WPF element can have only one parent, so passing an element already placed in another
        /// panel throws.
        /// </summary>
        private static StackPanel HPanel(params UIElement[] children)
        {
            // The vertical margin of 2 is added at every nesting level, so a row inside a VPanel
            // gets 4 pixels of spacing above it.
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            foreach (var child in children)
                panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// Works like HPanel but stacks top to bottom. The argument order given to panelMaster is
        /// the section order of the dialog.
        /// </summary>
        private static StackPanel VPanel(params UIElement[] children)
        {
            var panel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(0, 2, 0, 2) };
            foreach (var child in children)
                panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// Every labelled row starts with this caption; a longer text widens it past 110 and shifts
        /// only that row's inputs.
        /// </summary>
        private static TextBlock Caption(string text)
        {
            // The fixed MinWidth keeps the inputs of consecutive rows lined up behind their
            // captions.
            return new TextBlock { Text = text, MinWidth = 110, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
        }

        /// <summary>
        /// Starts empty. The date handlers fill it, and it is also reused for
        /// LblToSendAnzahl_Status.
        /// </summary>
        private static TextBlock DateText()
        {
            return new TextBlock { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
        }

        private static Button ResetButton()
        {
            // Returns a bare button; each caller attaches its own Click handler.
            return new Button { Content = "X", MinWidth = 24 };
        }

        /// <summary>
        /// The caption is copied once from command.Text. The button is enabled or disabled by the
        /// command's CanExecute handler in the window's bindings.
        /// </summary>
        private static Button CommandButton(RoutedUICommand command)
        {
            return new Button { Content = command.Text, Command = command, Margin = new Thickness(0, 0, 4, 0) };
        }

        /// <summary>
        /// Every header of the employee list reports its click to MitarbeiterListHeader_Click. The
        /// column shows the member of its employee, and the header's Tag holds that member as the
        /// sort key.
        /// </summary>
        private GridViewColumn HeaderColumn(string header, string member)
        {
            // The Tag keeps the binding path, for example "SurName", so
            // MitarbeiterListHeader_Click can read the sort key from the clicked header.
            var columnHeader = new GridViewColumnHeader { Content = header, Tag = member };
            columnHeader.Click += MitarbeiterListHeader_Click;
            // The same member string serves as the display binding, so column content and sort key
            // always name the same property.
            return new GridViewColumn { Header = columnHeader, DisplayMemberBinding = new System.Windows.Data.Binding(member) };
        }

        private RadioButton FileTypeRadio(string text)
        {
            // The shared group name makes the six output formats mutually exclusive, and every
            // choice goes through optFileFormat_Click.
            var radio = new RadioButton { Content = text, GroupName = "FileTyp", Margin = new Thickness(0, 0, 8, 0) };
            // Clicking a button that is already checked raises Click as well, so the handler also
            // runs when the format does not change.
            radio.Click += optFileFormat_Click;
            return radio;
        }

        private void btnResetFixDatum_Click(object sender, RoutedEventArgs e)
        {
            // Clearing only the date would leave the old text behind, so the placeholder from the
            // resources is restored with it.
            dpFixDatum.SelectedDate = null;
            // The placeholder text comes from the suite resources under the key
            // "DatumsauswahlText", not from a fixed string.
            dpFixDatumText.Text = SuiteI18N.Res("DatumsauswahlText");
        }

        private void cboVerfallsYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The cast needs the items to be boxed ints, as added by FillcboVerfallsYear; any
                // other type throws and is only logged. With no year selected, for example after
                // the list is cleared, the choice falls back to the expiry-date option.
                if (cboVerfallsYear.SelectedItem != null)
                {
                    // The fixed date is limited to the year after the chosen one and preset to its
                    // first day: year Y allows 1 Jan to 31 Dec of Y+1. A year of 9999 would
                    // overflow DateTime and end up in the catch.
                    dpFixDatum.DisplayDateStart = new DateTime((int)cboVerfallsYear.SelectedItem + 1, 1, 1);
                    dpFixDatum.DisplayDateEnd = new DateTime((int)cboVerfallsYear.SelectedItem + 1, 12, 31);
                    // Setting SelectedDate raises SelectedDateChanged, so
                    // dpFixDatum_SelectedDateChanged also runs for this preset. With year 2023 the
                    // picker spans 1 Jan to 31 Dec 2024 and shows 1 Jan 2024.
                    dpFixDatum.SelectedDate = new DateTime((int)cboVerfallsYear.SelectedItem + 1, 1, 1);
                }
                else
                    rcVerfallsDatum.IsChecked = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a bad selection cannot escape the event
                // handler.
                AppLogManager.Error(ex);

            }
        }

        /// <summary>
        /// Refills the expiry year list from the calendar entry years stored through Facade and
        /// chooses a default year.
        /// </summary>
        private void FillcboVerfallsYear()
        {
            // While isCbokalendareSet is true the list is left untouched and keeps its current
            // year.
            if (isCbokalendareSet == true)
                return;

            // Clearing drops the selection. This raises SelectionChanged with no item and switches
            // back to the expiry-date option before a year is chosen again.
            cboVerfallsYear.Items.Clear();
            // The result is enumerated and then queried with Contains and Count. It is read only
            // once, so items and default choice come from the same snapshot.
            var alldates = Facade.Instance.GetCalendarEntriesYearsList();
            foreach (var i in alldates)
            {
                // Years are added in the order the facade returns them, so SelectedIndex 0 is
                // whatever year comes first there.
                cboVerfallsYear.Items.Add(i);
            }
            // The previous year is preferred; otherwise the first listed year is used. An empty
            // list leaves nothing selected. Every selection runs cboVerfallsYear_SelectionChanged
            // and moves the fixed date.
            if (alldates.Contains(DateTime.Now.Year - 1))
                cboVerfallsYear.SelectedItem = DateTime.Now.Year - 1;
            else if (alldates.Count > 0) 
                cboVerfallsYear.SelectedIndex = 0;
        }

        /// <summary>
        /// Shares its body with sbtnAusgeblendete_ValueChanged; only the event that triggers the
        /// refilter differs.
        /// </summary>
        private void FilterChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The filter selection and the hidden-employees switch both refilter the employee
                // list; failures are only logged.
                MitarbeiterFiltering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Attached to the YesNoControl's ValueChanged in InitializeComponent, so every toggle of
        /// the hidden-employees switch refilters the list at once.
        /// </summary>
        private void sbtnAusgeblendete_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MitarbeiterFiltering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
