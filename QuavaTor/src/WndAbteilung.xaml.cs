/*
 * Window for editing an existing organisational unit or creating a new one below a parent unit.
 * The constructor loads the unit through Facade.Instance, or builds a new one seeded from its
 * parent. It then fills the general tab (name, staffing limits, colours, weekly work days and
 * hours) and the rights lists, and sets the window title. Other helpers resolve an Outlook or
 * Exchange calendar folder through Redemption into a display path and convert folder IDs through
 * an EWS service. The remaining helpers restrict twelve month calendars to the current year and
 * mark weekdays in them. The two switch properties set shared change flags that later steps can
 * read to decide on recalculation.
 */
using EvroLor.UserManagement;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using Microsoft.Win32;
using Redemption;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Reflection;
using System.Runtime;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Evrolor.Suite.Core.Services;
using Evrolor.Common;
using Evrolor.Common.WPF;
using QuavaTor.MWTabs;
using Microsoft.Exchange.WebServices.Data;

namespace QuavaTor
{
  /// <summary>
  /// Interaction logic for WndAbteilung.xaml
  /// </summary>
  public partial class WndAbteilung : Window, INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// Holds the constructor's unitId when editing and -1 when creating. SetUIDataTab3 compares
    /// against -1 to choose whose rights to load.
    /// </summary>
    private readonly int unitId;
    private readonly List<Mitarbeiter> newLeadersList = new List<Mitarbeiter>();

    private MainWindow mainWindow;
    private Abteilung abt;
    private ObservableCollection<UserLevelAssignmentVM> associationsLeaders;
    private ObservableCollection<UserLevelAssignmentVM> associationsAssistants;
    /// <summary>
    /// Leader assignments removed in the dialog are collected here instead of being dropped
    /// immediately. _assistantsToDelete on the next line does the same for assistants.
    /// </summary>
    private List<UserLevelAssignmentVM> _leadersToDelete = new List<UserLevelAssignmentVM>();
    private List<UserLevelAssignmentVM> _assistantsToDelete = new List<UserLevelAssignmentVM>();
    private UserLevelAssignmentVM selectedLeeders;
    private UserLevelAssignmentVM selectedAssistants;
    private ObservableCollection<ExtendedNotificationRuleVM> notificationRulesVM = new ObservableCollection<ExtendedNotificationRuleVM>();
    private List<ExtendedNotificationRule> removedRulesList = new List<ExtendedNotificationRule>();
    private ExtendedNotificationRuleVM selectedRule;
    private WndExtendedNotificationRules fensterExtendedNotificationRules;

    /// <summary>
    /// The flags from here to need_HistorischeShadowTable_Berechnung record kinds of change. Both
    /// switch setters set dataChanged and need_ZE_Berechnung.
    /// </summary>
    private bool isChangedAbteilungName = false;
    private bool isNewUser;

    private bool IsChanged_Leaders = false;
    private bool IsChanged_Assistants = false;

    private bool need_ZE_Berechnung = false;
    private bool need_ZE_Pause_Berechnung = false;
    private bool need_HistorischeShadowTable_Berechnung = false;

    /// <summary>
    /// Each list starts with the unit's current colour as an ARGB string, followed by every
    /// property name of System.Windows.Media.Colors (filled in SetUIDataTab1).
    /// </summary>
    List<string> listColorNameBacground = new List<string>();
    List<string> listColorNameForeground = new List<string>();
    /// <summary>
    /// Store ID read in LoadMapiFolder and passed with the unit's calendar entry ID to open the
    /// folder.
    /// </summary>
    private string _actStoreID = string.Empty;

    private ObservableCollection<PausenabzugDefinition> ListPausenabzuege = new ObservableCollection<PausenabzugDefinition>();
    private ObservableCollection<PausenabzugDefinition> ListPausenabzuegeJugendlichen = new ObservableCollection<PausenabzugDefinition>();

    #endregion Fields

    #region Properties
    public event RoutedEventHandler EventAddAbteilung;

    public event RoutedEventHandler EventUpdateAbteilung;

    public event RoutedEventHandler EventChangedAbteilungName;

    private bool _dataChanged;
    private bool dataChanged
    {
      get
      {
        return _dataChanged;
      }
      set
      {
        _dataChanged = value;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private Evrolor.Zeiterfassung.Data.Einstellungen.AbteilungEinstellungen standardEinstellungen;
    /// <summary>
    /// Nullable bool, so bound check boxes can also report null. The setter below reacts only when
    /// the value really changes. It then refreshes without a full reload (Aktualisieren(false)),
    /// notifies bindings, updates the inheritable-settings controls and raises the change flags.
    /// </summary>
    private bool? switchAlgemeinEinstellungen = true;
    public bool? SwitchAlgemeinEinstellungen
    {
      get { return switchAlgemeinEinstellungen; }
      set
      {
        if (switchAlgemeinEinstellungen != value)
        {
          switchAlgemeinEinstellungen = value;
          Aktualisieren(false);
          NotifyPropertyChanged("SwitchAlgemeinEinstellungen");
          VererbbareEinstellungenAktivieren();
          dataChanged = true;
          need_ZE_Berechnung = true;
        }
      }
    }

    private bool? switchUberstundenEinstellungen = true;
    /// <summary>
    /// Works like SwitchAlgemeinEinstellungen, in the same order of steps, for the overtime
    /// settings.
    /// </summary>
    public bool? SwitchUberstundenEinstellungen
    {
      get { return switchUberstundenEinstellungen; }
      set
      {
        if (switchUberstundenEinstellungen != value)
        {
          switchUberstundenEinstellungen = value;
          Aktualisieren(false);
          NotifyPropertyChanged("SwitchUberstundenEinstellungen");
          VererbbareEinstellungenAktivieren();
          dataChanged = true;
          need_ZE_Berechnung = true;
        }
      }
    }

    private ObservableCollection<AuthorisationVM> authList { get; set; }

    /// <summary>
    /// Read-only view of the abteilung property, which holds the unit being edited.
    /// </summary>
    public EvroLor.Utils.AbsenceOrganisationalUnit Abteilung { get { return abteilung; } }

    public EvroLor.Utils.AbsenceOrganisationalUnit abteilung { get; set; }

    #endregion Properties

    /// <summary>
    /// For "EDITUNIT", unitId is the unit to load. For "NEWUNIT", it is the ID of the parent under
    /// which the new unit is created.
    /// </summary>
    public WndAbteilung(int unitId, string action)
    {
      try
      {
        // The wait cursor is shown until the using block ends, so it covers loading and filling
        // all tabs.
        using (var wc = new WaitCursor())
        {
          #region Init.

          this.InitializeComponent();

          if (action == "EDITUNIT")
          {
            this.unitId = unitId;

            // Loads the full unit. The general and overtime tabs are enabled only on this path.
            this.abteilung = Facade.Instance.GetAbteilung(unitId);

            this.TabAllgemein.IsEnabled = true;
            this.TabUeberstunden.IsEnabled = true;

            this.isNewUser = false;
          }
          else if (action == "NEWUNIT")
          {
            // A new unit is marked with ID -1 both in the window and on the unit object, before
            // any save assigns a real ID.
            this.unitId = -1;

            this.abteilung = new EvroLor.Utils.AbsenceOrganisationalUnit();

            abteilung.ID = -1;
            EvroLor.Utils.AbsenceOrganisationalUnit parent = Facade.Instance.GetAbteilung(unitId);
            abteilung.Parent = parent;
            // The new unit takes the parent's authorisations object, staffing limits and colours.
            // Its work days come from Facade.Instance.GetOrgUnitWorkDays() rather than from the
            // parent.
            abteilung.Authorisations = parent.Authorisations;
            abteilung.MaxAbsentPersons = parent.MaxAbsentPersons;
            abteilung.MinPresentPersons = parent.MinPresentPersons;
            abteilung.WorkDays = Facade.Instance.GetOrgUnitWorkDays();
            abteilung.ForeColor = parent.ForeColor;
            abteilung.BackColor = parent.BackColor;

            // The general and overtime tabs stay disabled for a unit that does not exist yet.
            this.TabAllgemein.IsEnabled = false;
            this.TabUeberstunden.IsEnabled = false;

            this.isNewUser = true;
          }

          #endregion Init.

          // Positive IDs load the unit's employees including sub-units. ID 0 loads them without
          // sub-units. A negative ID (a new unit) loads none and disables the tabs.
          if (abteilung.ID > 0)
          {
            // abt is a separate Abteilung object built from ID and name. MitarbeiterNachladen
            // receives it by ref and may replace it.
            abt = new Abteilung(abteilung.ID, abteilung.Name);
            bool loadSubUnits = true;
            Facade.Instance.MitarbeiterNachladen(ref abt, loadSubUnits);
          }
          else if (abteilung.ID == 0)
          {
            abt = new Abteilung(abteilung.ID, abteilung.Name);
            bool loadSubUnits = false;
            Facade.Instance.MitarbeiterNachladen(ref abt, loadSubUnits);
          }
          else
          {
            this.TabAllgemein.IsEnabled = false;
            this.TabUeberstunden.IsEnabled = false;
          }

          #region SetUI Resources

          this.txtAnfangsZeitText.Text = SuiteI18N.Res("DialogAbteilungTabNettoZeit_txtAnfangsZeitTextAbteilungTabAufbau_X_8");
          this.txtEndeZeitText.Text = SuiteI18N.Res("DialogAbteilungTabNettoZeit_txtEndeZeitTextAbteilungTabAufbau_X_9");

          SetUIResources();

          #endregion SetUIResources

          #region TabQuavaTorTab1

          SetUIDataTab1();

          #endregion TabQuavaTorTab1

          #region TabQuavaTorTabEinstellungen

          SetUIDataTab3();

          #endregion TabQuavaTorTabEinstellungen

          #region gridTabPausen

          HelpEinblenden();

          #endregion gridTabPausen
        }

        // The title is set after the using block ends, once the cursor has been restored.
        this.Title = GetWindowTitle(abteilung.Name);
      }
      catch (Exception ex)
      {
        // Any exception during setup is logged and swallowed, so the window can open with only
        // part of its controls filled.
        AppLogManager.Error(ex);
      }
    }


    #region Methoden

    /// <summary>
    /// Raises PropertyChanged only when a handler is attached, so a window without bindings does
    /// not throw.
    /// </summary>
    private void NotifyPropertyChanged(string property)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(property));
      }
    }

    /// <summary>
    /// Hides the calendar label and folder combo box first, so they stay hidden on every return
    /// path below.
    /// </summary>
    private void LoadMapiFolder()
    {
      this.lblExchangeCalendar.Visibility = Visibility.Collapsed;
      this.cboPublicFolders.Visibility = Visibility.Collapsed;

      RDOSession oSession;

      try
      {
        oSession = UMLib.RedemptionLoader.new_RDOSession();
        // Passing Type.Missing for every parameter leaves all logon options to Redemption's
        // defaults.
        oSession.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
      }
      catch (Exception ex)
      {
        // A failed logon is logged and ends the method without any message to the user.
        AppLogManager.Error(ex, "Achtung: Vermutlich 32-Bit Outlook im Einsatz (365 Outlook ist auch 32-bit) und die App ist 64-bit");
        return;
      }

      RDOFolder folder = null;

      try
      {
        _actStoreID = Facade.Instance.GetOrgUnitExStoreID(abteilung.ID);
        // Opens the unit's stored calendar entry ID inside the store whose ID Facade returns. Any
        // failure here returns silently.
        folder = oSession.GetFolderFromID(abteilung.ExchangeCalendar, _actStoreID, Type.Missing);
      }
      catch
      {
        return;
      }

      // In the Outlook item-type enumeration, 1 is the appointment (calendar) type. Only such
      // folders are accepted.
      if (folder.DefaultItemType == 1)
      {
        // The readable path is shown to the user, while Tag keeps the entry ID for later use.
        this.txtMapiCalendar.Text = TranslateFolderPath(folder);
        this.txtMapiCalendar.Tag = folder.EntryID;
      }
      else
      {
        var caption = SuiteI18N.Res("UMTitleSuite");
        MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgBoxkeinKalenderordner"), caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
      }
    }


    /// <summary>
    /// Uses the ID for a “Specific Folder” translation into an EWS ID through the ConvertId web-method.
    /// Parameters
    /// id
    /// The ID to be translated.
    /// </summary>
    public string HexIDToEwsID(string id)
    {
      // Wraps the hex entry ID in an AlternatePublicFolderId and asks the main window's Exchange
      // service to convert it. The returned object is cast back to read its FolderId in EWS
      // format.
      AlternatePublicFolderId altPublicFolderId = new AlternatePublicFolderId();
      // convert type HEX
      altPublicFolderId.Format = IdFormat.HexEntryId;
      altPublicFolderId.FolderId = id;
      altPublicFolderId = (AlternatePublicFolderId)this.mainWindow._exService.ConvertId(altPublicFolderId, IdFormat.EwsId);

      return altPublicFolderId.FolderId;
    }

    /// <summary>
    /// Uses the EWS ID for a “Specific Folder” translation into an ID through the ConvertId web-method.
    /// Parameters
    /// id
    /// The ID to be translated.
    /// </summary>
    public string EwsIDToHexID(string id)
    {
      // Reverse of HexIDToEwsID: converts an EWS folder ID back to hex entry-ID format through the
      // same service.
      AlternatePublicFolderId altPublicFolderId = new AlternatePublicFolderId();
      // convert type EWS
      altPublicFolderId.Format = IdFormat.EwsId;
      altPublicFolderId.FolderId = id;
      altPublicFolderId = (AlternatePublicFolderId)this.mainWindow._exService.ConvertId(altPublicFolderId, IdFormat.HexEntryId);

      return altPublicFolderId.FolderId;
    }

    /// <summary>
    /// Übersetzt aus Store-ID und Folder-ID den Outlook-Pfad (mit Locales Dateimanagement)    
    /// </summary>
    /// <param name="Item"></param>
    /// <returns></returns>
    private string TranslateFolderPath(RDOFolder Item)
    {
      // Builds a backslash path by walking from the folder up through its parents and prefixing
      // each name. For example, folder "Urlaub" under "Kalender" under a folder of item type 0
      // gives "Urlaub", then "Kalender\Urlaub", then "StoreName\Kalender\Urlaub".
      String outlookFolderPath = String.Empty;

      try
      {
        // A null folder yields an empty string.
        if (Item == null)
          return outlookFolderPath;

        RDOFolder OutlookFolder = Item;
        outlookFolderPath = OutlookFolder.Name;
        while (OutlookFolder.Parent != null)
        {
          OutlookFolder = (RDOFolder)OutlookFolder.Parent;
          // Item type 0 (mail) on a parent ends the walk with the store name in front. An
          // IPM_SUBTREE parent ends it without adding that name.
          if (OutlookFolder.DefaultItemType == 0)
          {
            outlookFolderPath = OutlookFolder.Store.Name + "\\" + outlookFolderPath;
            return outlookFolderPath;
          }
          else if (OutlookFolder.Name == "IPM_SUBTREE")
            return outlookFolderPath;
          //Für Konten, die im Modus getrennter Speicher konfiguriert sind
          else if (OutlookFolder.Parent == null)
          {
            outlookFolderPath = OutlookFolder.Store.Name + "\\" + outlookFolderPath;
            return outlookFolderPath;
          }

          else
            outlookFolderPath = OutlookFolder.Name + "\\" + outlookFolderPath;
        }
      }
      catch
      {
        outlookFolderPath = string.Empty;
      }
      // Reached only if the loop or lookup ends without returning, including after an exception,
      // and gives an empty string.
      return String.Empty;
    }

    private void SetUIResources()
    {
      // DayNames is indexed by DayOfWeek, where Sunday is 0, so each label gets its day name in
      // the current UI culture.
      this.LblMontag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Monday];
      this.LblDienstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Tuesday];
      this.LblMittwoch.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Wednesday];
      this.LblDonnerstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Thursday];
      this.LblFreitag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Friday];
      this.LblSamstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Saturday];
      this.LblSonntag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[(int)DayOfWeek.Sunday];
    }

    /// <summary>
    /// Converts minutes to hours rounded to two decimals: 450 gives 7.5, and 20 gives 0.33.
    /// </summary>
    public double FormatToHour(int minute)
    {
      return Math.Round((minute / 60.0), 2);
    }

    private void SetUIDataTab1()
    {
      this.txtOrganisationalUnitName.Text = this.abteilung.Name;
      this.numMaxAbsentPersons.Value = this.abteilung.MaxAbsentPersons;
      this.numMinPresentPersons.Value = this.abteilung.MinPresentPersons;

      #region Colors

      System.Drawing.Color myDrawingColor = abteilung.BackColor;
      // Converts the System.Drawing colour to a WPF colour, so its ToString gives the "#AARRGGBB"
      // form placed first in the list.
      var mediaColor = System.Windows.Media.Color.FromArgb(myDrawingColor.A, myDrawingColor.R, myDrawingColor.G, myDrawingColor.B);
      listColorNameBacground.Add(mediaColor.ToString());

      Type color_type = typeof(System.Windows.Media.Colors);
      // get list of colors properties
      foreach (var pi in color_type.GetProperties())
      {
        listColorNameBacground.Add(pi.Name);
      }


      this.comboColorHintergrundfarbe.ItemsSource = listColorNameBacground;
      // Index 0 is the unit's own colour, so the combo box opens on the stored value.
      this.comboColorHintergrundfarbe.SelectedIndex = 0;


      System.Drawing.Color myDrawingColorForeGround = abteilung.ForeColor;
      var mediaForeColor = System.Windows.Media.Color.FromArgb(myDrawingColorForeGround.A, myDrawingColorForeGround.R, myDrawingColorForeGround.G, myDrawingColorForeGround.B);
      listColorNameForeground.Add(mediaForeColor.ToString());


      Type color_type2 = typeof(System.Windows.Media.Colors);
      // get list of colors properties
      foreach (var pi in color_type2.GetProperties())
      {
        listColorNameForeground.Add(pi.Name);
      }


      this.comboColorTextfarbe.ItemsSource = listColorNameForeground;
      this.comboColorTextfarbe.SelectedIndex = 0;
      #endregion Colors

      // The work-time box is unchecked first and checked again by any work day found below. With
      // no work days it stays unchecked.
      chcArebetszeit.IsChecked = false;

      // Each stored work day switches its day on and sets its slider in hours. A day with 0
      // minutes is still switched on but flagged with IsWorkTimeNull.
      foreach (EvroLor.Utils.WorkDay d in abteilung.WorkDays)
      {
        switch (d.WeekDay)
        {
          case EvroLor.Utils.WorkWeekDay.Monday:
            chcArebetszeit.IsChecked = true;
            janain_Montag.Value = true;
            ArbeitszeitSlider_Montag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Montag.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Tuesday:
            chcArebetszeit.IsChecked = true;
            janain_Dienstag.Value = true;
            ArbeitszeitSlider_Dienstag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Dienstag.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Wednesday:
            chcArebetszeit.IsChecked = true;
            janain_Mittwoch.Value = true;
            ArbeitszeitSlider_Mittwoch.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Mittwoch.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Thursday:
            chcArebetszeit.IsChecked = true;
            janain_Donnerstag.Value = true;
            ArbeitszeitSlider_Donnerstag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Donnerstag.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Friday:
            chcArebetszeit.IsChecked = true;
            janain_Freitag.Value = true;
            ArbeitszeitSlider_Freitag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Freitag.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Saturday:
            chcArebetszeit.IsChecked = true;
            janain_Samstag.Value = true;
            ArbeitszeitSlider_Samstag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Samstag.IsWorkTimeNull = true;
            break;

          case EvroLor.Utils.WorkWeekDay.Sunday:
            chcArebetszeit.IsChecked = true;
            janain_Sonntag.Value = true;
            ArbeitszeitSlider_Sonntag.sliderValue = FormatToHour(d.WorkTime);
            if (d.WorkTime == 0)
              janain_Sonntag.IsWorkTimeNull = true;
            break;
        }
      }

      // The weekly total is computed only after all sliders are set, so it reflects the loaded
      // days.
      this.textBlockWochSumme.Text = BerechnenWochSumme().ToString();
    }

    private void SetUIDataTab3()
    {
      // A new unit has no rights of its own yet, so the parent's rights list is shown instead.
      if (unitId != -1)
      { // Vorhandene Abteilung
        authList = Facade.Instance.GetRightsList(unitId);
      }
      else
      { // Neue Abteilung
        authList = Facade.Instance.GetRightsList(abteilung.Parent.ID);
      }

      // Both list controls share the same collection, so a change through one shows in the other.
      this.lstvAuthorisations.ItemsSource = authList;

      this.lstZugeordnete.ItemsSource = authList;
    }

    /// <summary>
    /// Adds slider hours only for days whose toggle is on. For example, Monday and Tuesday on at 8
    /// and 6.5 hours, with every other day off, gives 14.5.
    /// </summary>
    private double BerechnenWochSumme()
    {
      double sum = 0;

      if (janain_Montag.Value)
      {
        sum += ArbeitszeitSlider_Montag.sliderValue;
      }

      if (janain_Dienstag.Value)
      {
        sum += ArbeitszeitSlider_Dienstag.sliderValue;
      }

      if (janain_Mittwoch.Value)
      {
        sum += ArbeitszeitSlider_Mittwoch.sliderValue;
      }

      if (janain_Donnerstag.Value)
      {
        sum += ArbeitszeitSlider_Donnerstag.sliderValue;
      }

      if (janain_Freitag.Value)
      {
        sum += ArbeitszeitSlider_Freitag.sliderValue;
      }

      if (janain_Samstag.Value)
      {
        sum += ArbeitszeitSlider_Samstag.sliderValue;
      }

      if (janain_Sonntag.Value)
      {
        sum += ArbeitszeitSlider_Sonntag.sliderValue;
      }

      return sum;
    }

    /// <summary>
    /// Begrenzt jeden Monatskalender auf seinen Monat im aktuellen Jahr.
    /// </summary>
    private void setCalendarControls()
    {
      DateTime start;
      DateTime ende;
      int year = DateTime.Today.Year;
      int month;

      // The change handler is detached while each calendar's range is changed and reattached
      // afterwards, so setting the range does not trigger Calendar_SelectedDatesChanged.
      foreach (System.Windows.Controls.Calendar cal in this.wrapPanelCalendar.Children)
      {
        cal.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

        // Die Kalender heißen "monat1" bis "monat12"
        month = int.Parse(cal.Name.Substring(5, cal.Name.Length - 5));
        // For month 3, the range runs from 1 March 00:00:00 to 31 March 23:59:59 of the current
        // year.
        start = new DateTime(year, month, 1, 0, 0, 0);
        ende = start.AddMonths(1).AddSeconds(-1);

        cal.DisplayDateStart = start;
        cal.DisplayDateEnd = ende;

        cal.SelectedDatesChanged += Calendar_SelectedDatesChanged;
      }
    }


    /// <summary>
    /// Markiert bzw. entfernt in allen Monatskalendern die Tage des angegebenen Wochentags.
    /// </summary>
    /// <param name="dayOfWeek"></param>
    /// <param name="add"></param>
    private void AddDaysOfWeek(DayOfWeek dayOfWeek, bool add)
    {
      // Applies the same weekday to every calendar in the panel, whether marking or unmarking.
      foreach (System.Windows.Controls.Calendar cal in this.wrapPanelCalendar.Children)
      {
        AddDaysOfWeekInOneMonth(cal, dayOfWeek, add);
      }
    }


    /// <summary>
    /// Markiert bzw. entfernt in einem Monatskalender die Tage des angegebenen Wochentags.
    /// </summary>
    /// <param name="calendar"></param>
    /// <param name="dayOfWeek"></param>
    /// <param name="add"></param>
    private void AddDaysOfWeekInOneMonth(System.Windows.Controls.Calendar calendar, DayOfWeek dayOfWeek, bool add)
    {
      DateTime start;

      int year = DateTime.Today.Year;

      // Detaching the handler stops it from firing once for every date added or removed.
      calendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;
      // Reads the month from DisplayDateStart, so setCalendarControls must already have set it.
      // The year is always today's year.
      start = calendar.DisplayDateStart.Value;
      int month = start.Month;
      var daysInMonth = DateTime.DaysInMonth(year, month);

      // Checks every day of the month. For example, marking Mondays in a month whose 1st is a
      // Monday selects the 1st, 8th, 15th, 22nd and 29th.
      for (int day = 1; day <= daysInMonth; day++)
      {
        var current = new DateTime(year, month, day);
        if (current.DayOfWeek == dayOfWeek)
        {
          if (add)
          {
            calendar.SelectedDates.Add(current);
          }
          else
          {
            calendar.SelectedDates.Remove(current);
          }
        }
      }

      calendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;
    }

    #endregion Methoden

    /// <summary>
    /// Uses the localized title resource as a format string with the unit name as its argument.
    /// With a null name, the resource text is used unchanged.
    /// </summary>
    private string GetWindowTitle(string secondPart)
    {
      string headerText = string.Empty;
      if (secondPart != null)
      {
        headerText = string.Format(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungTitleAbteilungsdaten"), secondPart);
      }
      else
      {
        headerText = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungTitleAbteilungsdaten");
      }
      return headerText;
    }
  }
}
