/*
 * A WPF dialog for creating or editing one recurring calendar entry definition, held in the field
 * serialEntry, and for previewing or submitting it. The constructor receives a time of day, a
 * start date and an existing definition, or null for a new one. When the window loads,
 * InitializeDialog builds the combo box items and then SetDialog copies the definition's values
 * into the controls. SetDialog must run second, because it selects among the items
 * InitializeDialog creates. Preview and OK copy the controls back with FillSerialEntryObject and
 * then pass the same object by ref to Facade.CreateSerials.
 */
using System;
using EvroLor.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Serie;
using Evrolor.Common.Core.Zeiterfassung;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using QuavaTor.Services;
using EvroLor.UserManagement;

namespace QuavaTor
{

   


    /// <summary>
    /// Interaktionslogik für WndSerialEntries.xaml
    /// </summary>
    public partial class WndSerialEntries : Window
    {

        /// <summary>
        /// Exposes the definition the dialog edits; after OK it holds the control values and
        /// whatever CreateSerials wrote. The setter only swaps the reference and does not refresh
        /// any control.
        /// </summary>
        public CalendarEntrySeriaDefinition SerialEntry
        {
            get
            {
                return serialEntry;
            }
            set
            {
                serialEntry = value;
              
            }
        }
      

        /// <summary>
        /// Obtained with an "as" cast in the constructor, so it is null when the application's main
        /// window is not a MainWindow; Window_Loaded and IsLanguageEditMode dereference it without
        /// a check.
        /// </summary>
        private MainWindow mainWindow;
        private AbsenceUser loggedUser;
        /// <summary>
        /// This default instance is used only for a new entry; the constructor replaces it with the
        /// passed definition when one is given.
        /// </summary>
        private CalendarEntrySeriaDefinition serialEntry = new CalendarEntrySeriaDefinition();
       


        /// <summary>
        /// InitializeDialog makes this window the DataContext of dtiStartDate and dtiEndsOn;
        /// FillSerialEntryObject copies these two properties into the definition.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Holds exactly three entries built in InitializeDialog; it is the ItemsSource of
        /// cboTimeOfDay and is searched by ID in SetDialog.
        /// </summary>
        ObservableCollection<CalendarEntryDayTime> TimesOfDay = new ObservableCollection<CalendarEntryDayTime>();

        /// <summary>
        /// The getter reads the main window's value, but the setter stores nothing: it pushes the
        /// visibility onto every ButtonLanguageEdit in the logical tree. Reading the property after
        /// setting it therefore still returns the main window's value.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get
            {             
                return mainWindow.IsLanguageEditMode;
            }
            set
            {              
                List<Evrolor.WPF.Controls.ButtonLanguageEdit> btns = GUIServices.GetLogicalChildCollection<Evrolor.WPF.Controls.ButtonLanguageEdit>(this);
                foreach (Evrolor.WPF.Controls.ButtonLanguageEdit b in btns)
                {
                    b.Visibility = value;
                }
            }
        }


        /// <summary>
        /// Set from the existing definition in SetDialog and by rbtSerialPatern_Click;
        /// FillSerialEntryObject writes it into the definition.
        /// </summary>
        SerienMusterEnum serienMuster;
        /// <summary>
        /// True when the constructor received null; SetDialog then applies defaults only.
        /// </summary>
        bool isNewSerialEntry;
        /// <summary>
        /// Starts true; InitializeDialog may clear it, and it decides whether cboTimeOfDay can be
        /// changed.
        /// </summary>
        bool halfDaysAllowed = true;

     

        /// <summary>
        /// For null, the end date is tomorrow at the current time of day. Otherwise the passed
        /// object is edited in place and its EndDate is taken. In both cases CalDayTime is
        /// overwritten with calDayTime, and StartDate comes from the parameter, not from the
        /// definition.
        /// </summary>
        public WndSerialEntries(CalendarEntryDayTime calDayTime, DateTime startDate, CalendarEntrySeriaDefinition serial)
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
         
            loggedUser = Facade.Instance.GetLoggedUser();

            if (serial == null)
            {
                this.EndDate = DateTime.Now.AddDays(1d);               
                this.isNewSerialEntry = true;
            }
            else
            {

                this.serialEntry = serial;

                this.EndDate = this.serialEntry.EndDate;
               
                this.isNewSerialEntry = false;
            }

            this.serialEntry.CalDayTime = calDayTime;
            this.StartDate = startDate;
           
         
        }

        /// <summary>
        /// Returns silently in the designer, when the main window is not connected or when no one
        /// is logged in, leaving the controls unfilled. Any exception is logged and not rethrown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {

                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                if (!mainWindow.connected)
                    return;

                if (!mainWindow.IsLoggedIn())
                    return;

                this.IsLanguageEditMode = mainWindow.IsLanguageEditMode;
                this.InitializeDialog();
                this.SetDialog();
            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        /// <summary>
        /// Matches the time of day by ID, not by reference, because TimesOfDay holds fresh
        /// instances. When no ID matches, the combo box keeps no selection; a null CalDayTime
        /// throws here and is logged by Window_Loaded.
        /// </summary>
        void SetDialog()
        {
            //check das richtige CalendarEntryDayTime ist ausgewählt 
            foreach (CalendarEntryDayTime edt in TimesOfDay)
            {
                if (edt.ID == serialEntry.CalDayTime.ID)
                {
                    this.cboTimeOfDay.SelectedItem = edt;
                    break;
                }

            }

            // A new entry gets the first ordinal, the first weekday (Sunday, the first value of
            // DayOfWeek) and the daily pattern; the other controls keep their markup values.
            if (isNewSerialEntry)
            {

                this.cboMonthDay.SelectedIndex = 0;
                this.cboWeekDay.SelectedIndex = 0;
                this.ShowSerienMusten(SerienMusterEnum.DAY);
                return;
            }

            // MonthDay serves directly as the index; items were added with tags 0 to 4 in index
            // order, so MonthDay 4 selects the "last" item.
            this.cboMonthDay.SelectedIndex = this.serialEntry.MonthDay;
          
            this.serienMuster = this.serialEntry.SerienMuster;
            this.ShowSerienMusten(this.serialEntry.SerienMuster);

            // Any value other than EVERYDAY selects the workday option.
            if (this.serialEntry.EveryDay == EveryDayEnum.EVERYDAY)
            {
                this.rbtnEvery.IsChecked = true;
            }
            else
            {
                this.rbtnEveryWorkDay.IsChecked = true;
            }
           
          
            // The numeric controls hold doubles; FillSerialEntryObject casts them back with (int),
            // which truncates a value such as 2.7 to 2.
            this.numEveryDay.Value = (double)this.serialEntry.NumEveryDay;
            this.numEndsAfter.Value = (double)this.serialEntry.Repeats;
            this.numDurationInDays.Value = (double)this.serialEntry.EntryLength;
            this.numEveryXWeek.Value = (double)this.serialEntry.NumEveryXWeek;
            this.numMonthDay.Value = (double)this.serialEntry.NumMonthDay;
            this.numMonthX.Value = (double)this.serialEntry.NumMonthX;
            this.numMonthXByWeekDay.Value = (double)this.serialEntry.NumMonthXByWeekDay;

            if (this.serialEntry.EveryDay == EveryDayEnum.EVERYDAY)
            {
                this.rbtnEvery.IsChecked = true;
            }
            else
            {
                this.rbtnEveryWorkDay.IsChecked = true;
            }

            // Every value other than CountRepeats maps to the end-date option.
            if (this.serialEntry.EndDateTypCalculate == EndDateTypCalculateEnum.CountRepeats)
            {
                this.rbtnEndsAfter.IsChecked = true;
            }
            else
            {
                this.rbtnEndsOn.IsChecked = true;
            }

            // Only checks boxes, so days missing from the list keep their markup state.
            this.FillDayCheckBox(this.serialEntry.DayList);

            if (this.serialEntry.OnMonthlyBy == OnMonthlyByEnum.byDay)
            {
                this.rbtnOnMonthlyByDayOfMonth.IsChecked = true;
            }
            else
            {
                this.rbtnOnMonthlyByWeekdayInMonth.IsChecked = true;
            }

            // Unboxes each Tag as a DayOfWeek, which holds for the items InitializeDialog adds; if
            // no tag matches, the earlier selection stays.
            foreach (ComboBoxItem cbi in cboWeekDay.Items)
            {
                if ((DayOfWeek)cbi.Tag == this.serialEntry.WeekDaySelect)
				{
					this.cboWeekDay.SelectedItem = cbi;
					break;
				}
			}

			// These flags are read back only in btnOK_Click, after CreateSerials, so the preview
			// is built without them.
			this.chkIgnoreDeputyEntries.IsChecked = this.serialEntry.IgnoresDeputyEntries;
			this.chkIgnoreRules.IsChecked = this.serialEntry.IgnoresExclusions;
			this.chkSkipCollisions.IsChecked = this.serialEntry.SkipsCollisions;
        }

        /// <summary>
        /// Collapses all three pattern panels, which ShowSerienMusten relies on because it never
        /// hides a panel. cboMonthDay and cboWeekDay are appended to without clearing, unlike
        /// TimesOfDay, so a second call would list their items twice.
        /// </summary>
        void InitializeDialog()
        {

            //Sichbarkeiten
            this.gridEveryDay.Visibility = Visibility.Collapsed;
            this.gridWeekly.Visibility = Visibility.Collapsed;
            this.gridMonthly.Visibility = Visibility.Collapsed;


            //Halbe Tage erlaubt hat der Benutzer die Recht ?
            String halfDaysAllowests = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.COMPANY_FEIERTAG_PM_AM_AKTIV.Description(), true);         
            // Half days need the global parameter to equal "1" and the user to hold the right.
            // Otherwise the flag is cleared, except for a user with ID 0: with parameter "0", user
            // 5 loses half days and user 0 keeps them.
            if (halfDaysAllowests == "1" && loggedUser.HasAuthorisation(UM4Right.CalKannHalbeFeiertageVergeben.Description()))
            {
                //weiter machen
            }
            else
            {
                if (loggedUser.ID != 0)
                    this.halfDaysAllowed = false;
            }


            //TimesOfDay Combobox  Initialisieren
            this.TimesOfDay.Clear();

            // The IDs "ALL_DAY", "MORNING" and "AFTERNOON" are what SetDialog matches and
            // cboTimeOfDay_SelectionChanged tests; only the display text is localized.
            String allDay = SuiteI18N.Res( "CalendarEntryDayTimeALL_DAY");
            CalendarEntryDayTime calEDT = new CalendarEntryDayTime("ALL_DAY", allDay);
            this.TimesOfDay.Add(calEDT);

            String morning = SuiteI18N.Res( "CalendarEntryDayTimeMORNING");
            CalendarEntryDayTime calEDTMorning = new CalendarEntryDayTime("MORNING", morning);
            TimesOfDay.Add(calEDTMorning);

            String afternoon = SuiteI18N.Res( "CalendarEntryDayTimeAFTERNOON");
            CalendarEntryDayTime calEDTAfternoon = new CalendarEntryDayTime("AFTERNOON", afternoon);
            TimesOfDay.Add(calEDTAfternoon);

            this.cboTimeOfDay.ItemsSource = TimesOfDay ;

            // A disabled box still shows the selection SetDialog makes; the user just cannot
            // change it.
            if (this.halfDaysAllowed == false)
                this.cboTimeOfDay.IsEnabled = false;
            else
                this.cboTimeOfDay.IsEnabled = true;

            //ComboBox MonthDay initialisieren
            ComboBoxItem cboItemFirst = new ComboBoxItem();
            cboItemFirst.Content = SuiteI18N.Res( "DialogSerialEntriesCboItemFirst");
            // The tags equal the insertion index, but FillSerialEntryObject stores SelectedIndex
            // rather than the tag, so the two must stay in step.
            cboItemFirst.Tag = 0;
            this.cboMonthDay.Items.Add(cboItemFirst);

            ComboBoxItem cboItemSecond = new ComboBoxItem();
            cboItemSecond.Content = SuiteI18N.Res( "DialogSerialEntriesCboItemSecond");
            cboItemSecond.Tag = 1;
            this.cboMonthDay.Items.Add(cboItemSecond);

            ComboBoxItem cboItemThird = new ComboBoxItem();
            cboItemThird.Content = SuiteI18N.Res( "DialogSerialEntriesCboItemFThird");
            cboItemThird.Tag = 2;
            this.cboMonthDay.Items.Add(cboItemThird);

            ComboBoxItem cboItemFourth = new ComboBoxItem();
            cboItemFourth.Content = SuiteI18N.Res( "DialogSerialEntriesCboItemFourth");
            cboItemFourth.Tag = 3;
            this.cboMonthDay.Items.Add(cboItemFourth);

            ComboBoxItem cboItemLast = new ComboBoxItem();
            cboItemLast.Content = SuiteI18N.Res( "DialogSerialEntriesCboItemLast");
            cboItemLast.Tag = 4;
            this.cboMonthDay.Items.Add(cboItemLast);


            //ComboBox WeekDay initialisieren

            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                // Enum.GetValues yields Sunday through Saturday, so index 0 is Sunday. The name
                // comes from the current culture, and the tag keeps the DayOfWeek for SetDialog
                // and FillSerialEntryObject.
                ComboBoxItem item = new ComboBoxItem();
                item.Content = System.Globalization.DateTimeFormatInfo.CurrentInfo.GetDayName(day);
                item.Tag = day;
                this.cboWeekDay.Items.Add(item);
            }

            this.dtiStartDate.DataContext = this;
            this.dtiEndsOn.DataContext = this;
        }

        void FillSerialEntryObject()
        {

            this.serialEntry.StartDate = this.StartDate;
            this.serialEntry.EndDate = this.EndDate;
            this.serialEntry.EntryLength =(int)this.numDurationInDays.Value;
            this.serialEntry.CalDayTime = (CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem;
            this.serialEntry.MonthDay = this.cboMonthDay.SelectedIndex;          
            this.serialEntry.SerienMuster = this.serienMuster;
            this.serialEntry.NumEveryDay =(int)this.numEveryDay.Value;
            this.serialEntry.Repeats = (int)this.numEndsAfter.Value;
            this.serialEntry.EntryLength = (int)this.numDurationInDays.Value;
            this.serialEntry.NumEveryXWeek = (int)this.numEveryXWeek.Value;
            this.serialEntry.NumMonthDay =(int)this.numMonthDay.Value;
            this.serialEntry.NumMonthX = (int)this.numMonthX.Value;
            this.serialEntry.NumMonthXByWeekDay = (int)this.numMonthXByWeekDay.Value;


            // EveryDay and EveryWorkDay are always written as a matching pair.
            if (this.rbtnEvery.IsChecked == true)
            {
                this.serialEntry.EveryDay = EveryDayEnum.EVERYDAY;
                this.serialEntry.EveryWorkDay = false;

            }
            else
            {
                this.serialEntry.EveryDay = EveryDayEnum.EVERYXWORKDAY;
                this.serialEntry.EveryWorkDay = true;
            }

            if (this.rbtnEndsAfter.IsChecked == true)
            {
                this.serialEntry.EndDateTypCalculate = EndDateTypCalculateEnum.CountRepeats;
            }
            else
            {
                this.serialEntry.EndDateTypCalculate = EndDateTypCalculateEnum.EndDate;
            }

            // Replaces the day list with a new one in Monday-to-Sunday order, so days unchecked
            // since loading are dropped.
            this.serialEntry.DayList = this.GetDayList();

            if (this.rbtnOnMonthlyByDayOfMonth.IsChecked == true)
            {
                this.serialEntry.OnMonthlyBy = OnMonthlyByEnum.byDay;
            }
            else
            {
                this.serialEntry.OnMonthlyBy = OnMonthlyByEnum.byWeekDay;
            }

            this.serialEntry.WeekDaySelect = (DayOfWeek)((ComboBoxItem)cboWeekDay.SelectedItem).Tag;
        }

        /// <summary>
        /// Because the parameter is ref and both callers pass the field, the field afterwards
        /// refers to whatever object the facade leaves in it.
        /// </summary>
        void CreateSerials(ref CalendarEntrySeriaDefinition serialEntry)
        {


            Facade.Instance.CreateSerials(ref serialEntry);
        }


        /// <summary>
        /// Shifts count as active only when the global SCHICHTEN_AKTIV parameter is exactly "1";
        /// any other value, such as "0" or "", returns false.
        /// </summary>
        public static Boolean IsAktivSchichten()
        {
           
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.SCHICHTEN_AKTIV.Description(), true) != "1")
                return false;

            return true;

        }

        /// <summary>
        /// Writes the control values into the real definition and runs CreateSerials on it before
        /// the preview opens, so the object a caller passed in is changed even if the dialog is
        /// later cancelled.
        /// </summary>
        private void btnSerialPreview_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                this.FillSerialEntryObject();
               

                this.CreateSerials(ref this.serialEntry);

              
                WndSerienVorschau wndPreview = new WndSerienVorschau(this.serialEntry);
                wndPreview.Owner = Window.GetWindow(this);

                wndPreview.ShowDialog();
               

            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

   
        /// <summary>
        /// Fills the definition, generates the series, then copies the three flags, so
        /// CreateSerials runs before the flags are updated. DialogResult can be set only on a
        /// window opened with ShowDialog; otherwise WPF throws, the catch logs it and the window
        /// stays open.
        /// </summary>
        private void btnOK_Click (object sender, RoutedEventArgs e)
        {

            try
            {
                FillSerialEntryObject();


                this.CreateSerials(ref this.serialEntry);



                // The (bool) casts require each check box to be true or false, not null.
                this.serialEntry.IgnoresDeputyEntries = (bool)this.chkIgnoreDeputyEntries.IsChecked;
                this.serialEntry.IgnoresExclusions = (bool)this.chkIgnoreRules.IsChecked;
                this.serialEntry.SkipsCollisions = (bool)this.chkSkipCollisions.IsChecked;

              

                this.DialogResult = true;

              // MessageBox => Shift übernimmt das serielle Löschen/ergänzen

                if(IsAktivSchichten())
                    MessageBox.Show(SuiteI18N.Res("DialogdSerienVorschaMessageForSchicheten"),
                               Evrolor.Suite.Core.Services.SuiteI18N.Res( "UMTitleSuite"),
                               MessageBoxButton.OK,
                               MessageBoxImage.Information);

                this.Close();


            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }
        }

        /// <summary>
        /// Builds the list in a fixed Monday-to-Sunday order, independent of the combo box order;
        /// it is empty when no box is checked.
        /// </summary>
        List<DayOfWeek> GetDayList()
        {
            List<DayOfWeek> dayList = new List<DayOfWeek>();

            if (this.chkMonday.IsChecked == true)
                dayList.Add(DayOfWeek.Monday);

            if (this.chkTuesday.IsChecked == true)
                dayList.Add(DayOfWeek.Tuesday);

            if (this.chkWednesday.IsChecked == true)
                dayList.Add(DayOfWeek.Wednesday);

            if (this.chkThursday.IsChecked == true)
                dayList.Add(DayOfWeek.Thursday);

            if (this.chkFriday.IsChecked == true)
                dayList.Add(DayOfWeek.Friday);

            if (this.chkSaturday.IsChecked == true)
                dayList.Add(DayOfWeek.Saturday);

            if (this.chkSunday.IsChecked == true)
                dayList.Add(DayOfWeek.Sunday);

            return dayList;
        }

        void FillDayCheckBox(List<DayOfWeek> dayList)
        {
            foreach (DayOfWeek d in dayList)
            {
                if (d == DayOfWeek.Monday)
                    this.chkMonday.IsChecked = true;

                if (d == DayOfWeek.Tuesday)
                    this.chkTuesday.IsChecked = true;

                if (d == DayOfWeek.Wednesday)
                    this.chkWednesday.IsChecked = true;

                if (d == DayOfWeek.Thursday)
                    this.chkThursday.IsChecked = true;

                if (d == DayOfWeek.Friday)
                    this.chkFriday.IsChecked = true;

                if (d == DayOfWeek.Saturday)
                    this.chkSaturday.IsChecked = true;

                if (d == DayOfWeek.Sunday)
                    this.chkSunday.IsChecked = true;
            }

        }

        /// <summary>
        /// Opens the language editor with the clicked button's Tag as its key, so the sender must
        /// be a ButtonLanguageEdit with a string Tag. When UserSettings.onloneEditLanguagWnd is not
        /// 0, only a message is shown.
        /// </summary>
        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {

                # region UserConfig
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    BearbeitenSprache wndSprache = new BearbeitenSprache(
                        (string)((Evrolor.WPF.Controls.ButtonLanguageEdit)sender).Tag);
                    wndSprache.Owner = Window.GetWindow(this);
                    wndSprache.ShowDialog();

                }
                else
                {

                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res( "DialogAbteilungMsgEinFensteroffnen"),
                               SuiteI18N.Res( "DialogAbteilungMsgEinFensteroffnenTitle"),
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Information);

                    return;
                }
              
                #endregion

            }
            catch (Exception exp)
            {
                AppLogManager.Error(exp);
            }

        }

        private void rbtnNoSelection_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Hides all panels first, because ShowSerienMusten only makes one visible. The button's
        /// Tag must be a numeric string; "1" becomes SerienMusterEnum value 1, and any non-numeric
        /// tag throws.
        /// </summary>
        private void rbtSerialPatern_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;

            this.gridEveryDay.Visibility = Visibility.Collapsed;
            this.gridWeekly.Visibility = Visibility.Collapsed;
            this.gridMonthly.Visibility = Visibility.Collapsed;

            int nr = int.Parse((string)btn.Tag);
            this.serienMuster = (SerienMusterEnum)nr;

            this.ShowSerienMusten(this.serienMuster);
        }

        /// <summary>
        /// Shows the panel for the pattern and checks its radio button. A value outside the three
        /// cases changes nothing.
        /// </summary>
        private void ShowSerienMusten(SerienMusterEnum serienMuster)
        {
            switch (serienMuster)
            {
                case SerienMusterEnum.DAY:
                    this.gridEveryDay.Visibility = Visibility.Visible;
                    this.rbtnEveryDay.IsChecked = true;
                    break;

                case SerienMusterEnum.WEEK:
                    this.gridWeekly.Visibility = Visibility.Visible;
                    this.rbtnWeekly.IsChecked = true;
                    break;

                case SerienMusterEnum.MONTH:
                    this.gridMonthly.Visibility = Visibility.Visible;
                    this.rbtnMonthly.IsChecked = true;
                    break;
            }

        }

        /// <summary>
        /// This group of handlers checks the radio button that owns the clicked control, so
        /// touching a value also selects its option, which FillSerialEntryObject then reads. The
        /// weekday, ordinal and interval controls select the by-weekday option.
        /// </summary>
        private void cboWeekDay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnOnMonthlyByWeekdayInMonth.IsChecked = true;
        }

        private void cboMonthDay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnOnMonthlyByWeekdayInMonth.IsChecked = true;
        }

        private void numMonthXByWeekDay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnOnMonthlyByWeekdayInMonth.IsChecked = true;
        }

        /// <summary>
        /// numMonthDay and numMonthX belong to the by-day-of-month option.
        /// </summary>
        private void numMonthDay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnOnMonthlyByDayOfMonth.IsChecked = true;
        }

        private void numMonthX_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnOnMonthlyByDayOfMonth.IsChecked = true;
        }

        /// <summary>
        /// The repeat count selects "ends after", and the end date picker selects "ends on".
        /// </summary>
        private void numEndsAfter_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnEndsAfter.IsChecked = true;
        }

        private void dtiEndsOn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnEndsOn.IsChecked = true;
        }

        private void numEveryDay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.rbtnEvery.IsChecked = true;
        }

        /// <summary>
        /// Duration in days is offered only for ALL_DAY. The cast needs a selected item, and the
        /// hidden value is still copied by FillSerialEntryObject.
        /// </summary>
        private void cboTimeOfDay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(((CalendarEntryDayTime)this.cboTimeOfDay.SelectedItem).ID== "ALL_DAY")
            {
                this.lblDurationInDays.Visibility = Visibility.Visible;
                this.numDurationInDays.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblDurationInDays.Visibility = Visibility.Collapsed;
                this.numDurationInDays.Visibility = Visibility.Collapsed;
            }

           }

        /// <summary>
        /// Disables preview and OK and shows a warning when the start year is locked;
        /// Environment.NewLine fills the message's placeholder. With no date selected, both buttons
        /// are disabled without a message. Only the start date is checked.
        /// </summary>
        private void dtiStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dtiStartDate.SelectedDate.HasValue)
            {
                if (Facade.Instance.IsLockedYear(dtiStartDate.SelectedDate.Value.Year))
                {
                    //Button "Vorschau" ausschalten
                    btnSerialPreview.IsEnabled = false;
                    //Sowie button "Ok"
                    btnOK.IsEnabled = false;
                    //Meldung
                    String msgLockedYear = string.Format( SuiteI18N.Res( "DialogCalendarEntryLockedYearErr"), Environment.NewLine);
                    String titLockedYear = Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite");
                    MessageBox.Show(msgLockedYear,
                                    titLockedYear,
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Warning);
                    return;

                }
                //ansonsten Buttons einschalten
                btnSerialPreview.IsEnabled = true;
                btnOK.IsEnabled = true;
                return;
            }
            btnSerialPreview.IsEnabled = false;
            btnOK.IsEnabled = false;
        }
    }
}
