/*
 * Edits a tree of holiday date lists in a WPF dialog. The root list comes from the facade, and
 * each selected list shows a preview of the holidays it gathers through GetAllDatesVM, including
 * those found in ancestor lists. Selecting a holiday loads it into an editor that describes it as
 * a fixed date, a rotation with up to two weekday rules, an Easter offset, an offset from another
 * holiday, or a complex week and weekday rule. The editor handlers write into selectedDate and set
 * isSomethingChanged on the holiday and its list. While values are loaded, isFirstSelected and
 * temporarily detached handlers keep those writes from flowing back. Deletions are queued, and
 * SaveAll (run by the two buttons or on closing) saves flagged lists and holidays before carrying
 * out the queued deletions; holidays can also be copied or moved between lists by drag and drop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Evrolor.Common;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Core;
using System.Diagnostics.Eventing.Reader;
using QuavaTor.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndFeiertage.xaml
    /// </summary>
    public partial class WndFeiertage : Window
    {
        /// <summary>
        /// Cast from Application.Current.MainWindow in Window_Loaded. Only its LCID is read, to
        /// localize the weekday names and the Easter date, so it must be set before a tree node is
        /// selected.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Root of the tree, loaded once by LoadHolidays. SaveAll walks its descendants, and it
        /// becomes the selection again after a list is deleted.
        /// </summary>
        private DatelistVM dateListVM;
        /// <summary>
        /// The list whose holidays are shown and edited. Every edit handler sets its
        /// isSomethingChanged so the save pass picks it up; new holidays and sublists are added to
        /// it.
        /// </summary>
        private DatelistVM selectedCountriesRegions;
        /// <summary>
        /// The holiday loaded in the editor. Handlers write straight into it, so it must be
        /// non-null whenever an editor control raises an event.
        /// </summary>
        private CalendarDateVM selectedDate;
        /// <summary>
        /// Lists removed from the tree. They are deleted through the facade only when SaveAll runs,
        /// and the queue is then cleared.
        /// </summary>
        private List<DatelistVM> dateListForDelete = new List<DatelistVM>();
        /// <summary>
        /// Preview rows for the selected list, both its own and inherited ones. LoadDates refills
        /// this same instance, and numPreviewYear_ValueChanged recomputes each row for the chosen
        /// year.
        /// </summary>
        private List<CalendarDateVM> calDatesVM = new List<CalendarDateVM>();
        /// <summary>
        /// Holidays removed by DeleteHoliday_Executed. SaveAll deletes each one by ID and then
        /// clears the list.
        /// </summary>
        private List<CalendarDateVM> calDatesVMListForDelete = new List<CalendarDateVM>();
        /// <summary>
        /// True only while a non-root list is selected. It gates the edit and delete region
        /// commands, so the root can never be renamed or removed through them.
        /// </summary>
        bool IsReadyForEditCountriesRegions;
        /// <summary>
        /// True only when the selected holiday is in the selected list's own DatesVM. Inherited
        /// rows can be viewed but not deleted.
        /// </summary>
        bool IsReadyForEditCalendarDate;
        /// <summary>
        /// Set together with the non-root check, so holidays can only be added to a child list,
        /// never to the root.
        /// </summary>
        bool IsReadyForAddCalendarDate;
        /// <summary>
        /// Timestamp in milliseconds of the previous left press on a holiday row; zero means no
        /// press yet. The gap between presses decides whether a drag may start.
        /// </summary>
        int prevTimestamp;
        /// <summary>
        /// Mouse position at the last press on a holiday row. tvCountriesRegions_DragOver measures
        /// the pointer's distance from it.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// True while LoadCalendarDate pushes a holiday into the controls, so the type radio-button
        /// handlers skip re-deriving offsets and references and leave the change flags alone. Its
        /// initial true value has the same effect before the first holiday has been loaded.
        /// </summary>
        private bool isFirstSelected = true;

        #region Init, Load, tvCountriesRegions.SelectedItemChanged
        public WndFeiertage()
        {
            try
            {
                // A failure here is only logged, so the constructor never throws.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the designer nothing is loaded, so the facade and the main window are never
                // touched there.
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    return;

                // The as cast yields null when the application's main window is of another type;
                // the tree selection handler later reads its LCID.
                mainWindow = Application.Current.MainWindow as MainWindow;

                // All editor panels start hidden; one is shown only once a holiday type is chosen.
                SetHideForAllSetings();
                LoadHolidays();
                // The resource text is used as a format string whose {0} placeholder receives a
                // line break.
                this.DragAndDropHelpText.ToolTip = string.Format(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageDragAndDropHelpText"), System.Environment.NewLine);
                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            
        }

        /// <summary>
        /// Runs on every tree selection and rebuilds the right-hand side for the chosen list:
        /// weekday combos, preview year, editor defaults and the holiday preview.
        /// </summary>
        private void tvCountriesRegions_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                TreeView tv = (TreeView)sender;

                // A null selection disables the region commands and leaves everything else as it
                // was.
                if (tv.SelectedItem == null)
                {
                    IsReadyForEditCountriesRegions = false;
                    return;
                }

                this.selectedCountriesRegions = (DatelistVM)tv.SelectedItem;

                // Only a child list can be renamed, deleted or given new holidays; selecting the
                // root clears and disables the editor instead.
                if (selectedCountriesRegions.isRootNode == false)
                {
                    IsReadyForEditCountriesRegions = true;
                    IsReadyForAddCalendarDate = true;
                }
                else
                {
                    IsReadyForEditCountriesRegions = false;
                    IsReadyForAddCalendarDate = false;

                    SetHideForAllSetings();
                    // The name box is cleared with its handler detached. Otherwise
                    // txtName_TextChanged would write an empty name into the previously selected
                    // holiday and flag it.
                    txtName.TextChanged -= new TextChangedEventHandler(txtName_TextChanged);
                    txtName.Text = "";
                    txtName.TextChanged += new TextChangedEventHandler(txtName_TextChanged);

                    panelTitle.Text = "...";
                    grpAddEditHoliday.IsEnabled = false;
                }
                // Weekday names follow the main window's LCID rather than the thread culture.
                System.Globalization.CultureInfo newCulture = new System.Globalization.CultureInfo(mainWindow.LCID);
                cboCase1.SelectionChanged -= new SelectionChangedEventHandler(cboCase1_SelectionChanged);
                cboCase2.SelectionChanged -= new SelectionChangedEventHandler(cboCase2_SelectionChanged);
                cboComplexWeekDay.SelectionChanged -= new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
                // The three weekday combos are rebuilt on each selection. Enum.GetValues lists
                // DayOfWeek from Sunday (0) to Saturday (6), so an item's index equals its Tag's
                // numeric value. LoadCalendarDate relies on this when it sets SelectedIndex from
                // SwitchWeekDay1.
                cboCase1.Items.Clear();
                cboCase2.Items.Clear();
                cboComplexWeekDay.Items.Clear();
                foreach (System.DayOfWeek d in Enum.GetValues(typeof(System.DayOfWeek)))
                {
                    ComboBoxItem cboItem = new ComboBoxItem();
                    cboItem.Content = newCulture.DateTimeFormat.GetDayName(d);
                    cboItem.Tag = d;
                    cboCase1.Items.Add(cboItem);
                }
                foreach (System.DayOfWeek d in Enum.GetValues(typeof(System.DayOfWeek)))
                {
                    ComboBoxItem cboItem = new ComboBoxItem();
                    cboItem.Content = newCulture.DateTimeFormat.GetDayName(d);
                    cboItem.Tag = d;
                    cboCase2.Items.Add(cboItem);
                }
                foreach (System.DayOfWeek d in Enum.GetValues(typeof(System.DayOfWeek)))
                {
                    ComboBoxItem cboItem = new ComboBoxItem();
                    cboItem.Content = newCulture.DateTimeFormat.GetDayName(d);
                    cboItem.Tag = d;
                    cboComplexWeekDay.Items.Add(cboItem);
                }
                cboCase1.SelectionChanged -= new SelectionChangedEventHandler(cboCase1_SelectionChanged);
                cboCase2.SelectionChanged -= new SelectionChangedEventHandler(cboCase2_SelectionChanged);
                // With the handlers detached, index 0 (Sunday) is selected without writing into
                // selectedDate.
                cboCase1.SelectedIndex = 0;
                cboCase2.SelectedIndex = 0;
                cboCase1.SelectionChanged += new SelectionChangedEventHandler(cboCase1_SelectionChanged);
                cboCase2.SelectionChanged += new SelectionChangedEventHandler(cboCase2_SelectionChanged);
                cboComplexWeekDay.SelectionChanged -= new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
                cboComplexWeekDay.SelectedIndex = 0;
                cboComplexWeekDay.SelectionChanged += new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
                // Shows Easter Sunday of the current calendar year, not the preview year,
                // formatted dd.MM.yyyy in the LCID culture.
                lblEasterSunday.Text = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxVearbeitenEasterLblOstersonntag") + " (" + string.Format(newCulture, "{0:dd.MM.yyyy}", DateTimeUtil.GetEasterOfYear(DateTime.Now.Year)) + ")";

                numPreviewYear.ValueChanged -= new SelectionChangedEventHandler(numPreviewYear_ValueChanged);
                // The preview year restarts at the current year for each selected list, with its
                // handler detached so no recomputation runs yet.
                numPreviewYear.Value = DateTime.Now.Year;
                numPreviewYear.ValueChanged += new SelectionChangedEventHandler(numPreviewYear_ValueChanged);

                // The complex reference combo returns to month mode with January selected.
                FillCboHolidayListWithMonths();
                cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
                cboHolidayList.SelectedIndex = 0;
                cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
                // Editor controls return to their defaults before the list's holidays are loaded.
                ResetForNewCalendarDate();

                //Fall 2 / 2. Regel
                this.chkCase2.IsEnabled = false;
                this.cboCase2.IsEnabled = false;
                this.sbtnCase2PlusMinus.IsEnabled = false;
                this.numDaysCase2.IsEnabled = false;
                this.lblDaysCase2.IsEnabled = false;
                this.grpAddEditHoliday.IsEnabled = false;
                // The preview rows are refilled for the selected list, each computed for the
                // preview year.
                LoadDates();

                // Selecting the first row fires lstvHolidays_SelectionChanged, which loads that
                // holiday into the editor and decides whether the editor group is enabled.
                if (lstvHolidays.Items.Count > 0)
                    lstvHolidays.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void rcbDeduction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Maps the three radio buttons to the deduction value: rbtnNoHoliday gives 1,
                // rbtnHolidayNoDeduction gives 0 and any other choice gives 0.5. LoadCalendarDate
                // maps back the same way, showing anything other than 1 or 0 as half day.
                if (this.rbtnNoHoliday.IsChecked == true)
                    this.selectedDate.VacationSubtractionValue = 1;
                else if (this.rbtnHolidayNoDeduction.IsChecked == true)
                    this.selectedDate.VacationSubtractionValue = 0;
                else
                    this.selectedDate.VacationSubtractionValue = Convert.ToDecimal(0.5);

                this.selectedDate.IsVacationLabelChanged();
                // The preview row is recomputed for the year shown in numPreviewYear.
                this.selectedDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                // Both the holiday and its list are flagged, because SaveAll only reaches holidays
                // through a flagged list.
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves, then closes. If SaveAll throws, the exception is logged and the window
                // stays open; otherwise Window_Closing finds the queues empty and the flags reset.
                SaveAll();
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves without closing. The cleared queues and reset flags leave nothing for a
                // later close or apply to repeat.
                SaveAll();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void rcbComplex_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The week count is stored positive first, and only the before case negates it, so
                // the sign records the direction: 2 weeks before gives -2, and 2 weeks after gives
                // 2.
                this.selectedDate.CalendarWeekOffset = (int)numComplexWeek.Value.Value;
                switch (((RadioButton)sender).Name)
                {
                    case "rbtnBefore":
                        // The combo is refilled with eligible holidays and preselects the current
                        // reference when there is one.
                        FillCboHolidayListWithHolidays();
                        //negative Kalenderwoche
                        this.selectedDate.CalendarWeekOffset = -1 * this.selectedDate.CalendarWeekOffset;
                        // With no holiday to refer to, the type falls back to a fixed date;
                        // FillCboHolidayListWithHolidays has already shown a message in that case.
                        if (this.cboHolidayList.SelectedItem != null)
                        {
                            this.selectedDate.RelatedCalendarDate = (CalendarDateVM)((ComboBoxItem)cboHolidayList.SelectedItem).Tag;
                        }
                        else
                            this.rbtnFixedDate.IsChecked = true;
                        break;
                    case "rbtnAfter":
                        FillCboHolidayListWithHolidays();
                        // ComplexMonth 0 marks the rule as holiday-based rather than month-based.
                        this.selectedDate.ComplexMonth = 0;
                        if (this.cboHolidayList.SelectedItem != null)
                            this.selectedDate.RelatedCalendarDate = (CalendarDateVM)((ComboBoxItem)cboHolidayList.SelectedItem).Tag;
                        else
                            this.rbtnFixedDate.IsChecked = true;
                        break;
                    case "rbtnIn":
                        // In month mode the combo lists the twelve month names and starts on
                        // January, so ComplexMonth becomes 0 + 1 = 1 and the holiday reference is
                        // dropped.
                        FillCboHolidayListWithMonths();
                        cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
                        cboHolidayList.SelectedIndex = 0;
                        cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
                        this.selectedDate.ComplexMonth = cboHolidayList.SelectedIndex + 1;
                        this.selectedDate.RelatedCalendarDate = null;
                        break;
                }
                // While LoadCalendarDate runs, the flags and preview stay untouched, so merely
                // viewing a complex holiday does not mark it changed.
                if (isFirstSelected == false)
                {
                    this.selectedDate.isSomethingChanged = true;
                    this.selectedCountriesRegions.isSomethingChanged = true;
                    this.selectedDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstvHolidays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Console.WriteLine("SelectionChanged");
                // SelectedItem is null when the list's selection is cleared, for example while
                // LoadDates swaps the ItemsSource.
                this.selectedDate = (CalendarDateVM)lstvHolidays.SelectedItem;
                if (this.selectedDate != null)
                {
                    // The holiday is loaded into the controls before its editability is decided.
                    LoadCalendarDate(this.selectedDate);

                    // Only holidays stored in the selected list itself are editable; inherited
                    // ones appear in the preview but keep the editor group disabled.
                    if (this.selectedCountriesRegions.DatesVM.Contains(this.selectedDate))
                    {
                        this.IsReadyForEditCalendarDate = true;
                        this.grpAddEditHoliday.IsEnabled = true;
                    }
                    else
                    {
                        this.IsReadyForEditCalendarDate = false;
                        this.grpAddEditHoliday.IsEnabled = false;
                    }
                }
                else
                {
                    this.IsReadyForEditCalendarDate = false;
                    this.grpAddEditHoliday.IsEnabled = false;
                }
                // Marks the routed event handled so it does not bubble further up to parent
                // elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void rbtnFixedDate_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shared by the five type radio buttons. Each case hides all panels, shows its
                // own, sets the localized title and stores the type string that LoadCalendarDate
                // switches on: FIXED_DATE, ROTATION, RELATED_TO_EASTER, RELATED_TO_OTHER_HOLIDAY
                // or COMPLEX.
                switch (((RadioButton)sender).Name)
                {
                    case "rbtnFixedDate":
                        SetHideForAllSetings();

                        panelFixedDate.Visibility = System.Windows.Visibility.Visible;
                        string title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxBearbeitenTitkeFixedDate");
                        panelTitle.Text = title;
                        this.selectedDate.CalendarDateType = "FIXED_DATE";
                        break;
                    case "rbtnCycle":
                        SetHideForAllSetings();

                        panelCycle.Visibility = System.Windows.Visibility.Visible;
                        title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxBearbeitenTitkeCycle");
                        panelTitle.Text = title;
                        this.selectedDate.CalendarDateType = "ROTATION";
                        break;
                    case "rbtnEaster":
                        SetHideForAllSetings();

                        panelEaster.Visibility = System.Windows.Visibility.Visible;
                        title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxBearbeitenTitkeOstern");
                        panelTitle.Text = title;
                        this.selectedDate.CalendarDateType = "RELATED_TO_EASTER";
                        break;
                    case "rbtnRelation":
                        SetHideForAllSetings();

                        panelRelation.Visibility = System.Windows.Visibility.Visible;
                        title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxBearbeitenTitkeRelation");
                        panelTitle.Text = title;

                        this.selectedDate.CalendarDateType = "RELATED_TO_OTHER_HOLIDAY";
                        // Only on a user choice is the relation combo refilled and its selected
                        // holiday stored as the reference; during loading, LoadCalendarDate fills
                        // the combo itself.
                        if (isFirstSelected == false)
                        {
                            FillCboRelation();
                            if (this.cboRelation.SelectedItem != null)
                            {
                                ComboBoxItem cbi = (ComboBoxItem)cboRelation.SelectedItem;
                                this.selectedDate.RelatedCalendarDate = (CalendarDateVM)cbi.Tag;
                            }
                        }
                        break;
                    case "rbtnComplex":
                        SetHideForAllSetings();

                        panelComplex.Visibility = System.Windows.Visibility.Visible;
                        title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxBearbeitenTitkeKomplex");
                        panelTitle.Text = title;
                        this.selectedDate.CalendarDateType = "COMPLEX";
                        // On a user choice, the complex rule is rebuilt from whatever the complex
                        // controls currently show: week offset and its sign, the reference holiday
                        // or month, the weekday and the signed day offset.
                        if (isFirstSelected == false)
                        {
                            this.selectedDate.CalendarWeekOffset = (int)numComplexWeek.Value.Value;

                            // For before, the week count is negated only when a reference holiday
                            // exists; otherwise the type falls back to a fixed date.
                            if (rbtnBefore.IsChecked == true)
                            {
                                FillCboHolidayListWithHolidays();
                                if (this.cboHolidayList.SelectedItem != null)
                                {
                                    this.selectedDate.CalendarWeekOffset = -1 * this.selectedDate.CalendarWeekOffset;
                                    this.selectedDate.RelatedCalendarDate = (CalendarDateVM)((ComboBoxItem)cboHolidayList.SelectedItem).Tag;
                                }
                                else
                                    this.rbtnFixedDate.IsChecked = true;
                            }
                            else if (this.rbtnAfter.IsChecked == true)
                            {
                                FillCboHolidayListWithHolidays();
                                if (this.cboHolidayList.SelectedItem != null)
                                {
                                    this.selectedDate.ComplexMonth = 0;
                                    this.selectedDate.RelatedCalendarDate = (CalendarDateVM)((ComboBoxItem)cboHolidayList.SelectedItem).Tag;
                                }
                                else
                                    this.rbtnFixedDate.IsChecked = true;
                            }
                            else
                            {
                                // Month mode takes the combo's current index; for example, index 4
                                // gives ComplexMonth 5.
                                if (this.cboHolidayList.SelectedItem != null)
                                {
                                    this.selectedDate.ComplexMonth = cboHolidayList.SelectedIndex + 1;
                                    this.selectedDate.RelatedCalendarDate = null;
                                }
                            }

                            // The weekday combo's Tag holds the DayOfWeek. A toggle value of true
                            // means a positive offset: 3 days with the toggle false stores -3.
                            ComboBoxItem cbiComplexWeekDay = (ComboBoxItem)cboComplexWeekDay.SelectedItem;
                            this.selectedDate.SwitchWeekDay1 = (DayOfWeek)cbiComplexWeekDay.Tag;
                            if (this.sbtnComplexPlusMinus.Value == true)
                                this.selectedDate.OffsetDaysSWD1 = (int)numComplexOffsetDays.Value.Value;
                            else
                                this.selectedDate.OffsetDaysSWD1 = -1 * (int)numComplexOffsetDays.Value.Value; ;
                        }
                        break;
                }
                // Type changes made by LoadCalendarDate are not flagged; user changes refresh the
                // type name and the preview date.
                if (isFirstSelected == false)
                {
                    this.selectedDate.isSomethingChanged = true;
                    this.selectedCountriesRegions.isSomethingChanged = true;
                    this.selectedDate.CalendarDateTypeNameChanged();
                    this.selectedDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void tvCountriesRegions_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The sender is a TreeViewItem whose Header is the list. When the click landed on
                // a TextBox whose text equals the list name, the node is selected through
                // GUIServices.SelectNodeInTreeView.
                DatelistVM dtVM = (DatelistVM)((TreeViewItem)sender).Header;
                if (typeof(TextBox).Equals(e.OriginalSource.GetType()))
                {
                    if (dtVM.DateListName == ((TextBox)e.OriginalSource).Text)
                    {
                        var tvi = GUIServices.SelectNodeInTreeView(tvCountriesRegions, dtVM);
                        if (tvi != null)
                            tvi.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numPreviewYear_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every preview row, own and inherited, is recomputed for the new year. Nothing is
                // flagged, because only the preview changes.
                if (this.selectedCountriesRegions != null)
                {
                    foreach (CalendarDateVM calDate in calDatesVM)
                    {
                        calDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numComplexWeek_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Stored positive and then negated for before, as in rcbComplex_Click: 3 with
                // rbtnBefore checked yields -3. The preview date is not recomputed here.
                this.selectedDate.CalendarWeekOffset = (int)numComplexWeek.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
                if (rbtnBefore.IsChecked == true)
                {
                    //negative Kalenderwoche
                    this.selectedDate.CalendarWeekOffset = -1 * this.selectedDate.CalendarWeekOffset;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboComplexWeekDay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The item's Tag holds the DayOfWeek set when the combo was filled.
                ComboBoxItem cbi = (ComboBoxItem)((ComboBox)sender).SelectedItem;
                this.selectedDate.SwitchWeekDay1 = (DayOfWeek)cbi.Tag;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Writes the typed name into the holiday on every change. Because this handler
                // dereferences selectedDate, programmatic writes to txtName detach it first.
                this.selectedDate.Name = txtName.Text;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
                this.selectedDate.NameChanged();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numComplexOffsetDays_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The offset's sign comes from the plus/minus toggle: true keeps the count, false
                // negates it, so 2 with false gives -2. sbtnComplexPlusMinus_ValueChanged computes
                // the same value, so either control can change last.
                if (this.sbtnComplexPlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD1 = (int)numComplexOffsetDays.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD1 = -1 * (int)numComplexOffsetDays.Value.Value;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void sbtnComplexPlusMinus_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same computation as numComplexOffsetDays_ValueChanged, triggered by the sign
                // toggle instead of the count.
                if (this.sbtnComplexPlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD1 = (int)numComplexOffsetDays.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD1 = -1 * (int)numComplexOffsetDays.Value.Value; ;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboHolidayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // In month mode the combo index maps to ComplexMonth 1 to 12 (index 0 is January)
                // and the reference is cleared. Otherwise the item's Tag is the reference holiday,
                // and ComplexMonth 0 marks holiday mode.
                if (this.rbtnIn.IsChecked == true)
                {
                    this.selectedDate.ComplexMonth = cboHolidayList.SelectedIndex + 1;
                    this.selectedDate.RelatedCalendarDate = null;
                }
                else
                {
                    ComboBoxItem cbiChild = (ComboBoxItem)((ComboBox)sender).SelectedItem;
                    this.selectedDate.ComplexMonth = 0;
                    this.selectedDate.RelatedCalendarDate = (CalendarDateVM)cbiChild.Tag;
                }
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                // Renames the selected list rather than the list bound to the sending TextBox;
                // EditRegion_Executed only unlocks the TextBox of the selected node.
                this.selectedCountriesRegions.DateListName = txt.Text;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                // Leaving the name box ends the rename started by EditRegion_Executed, making it
                // read-only again with a hand cursor.
                txt.IsReadOnly = true;
                txt.Cursor = System.Windows.Input.Cursors.Hand;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void sbtnEasterPlusMinus_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // For the Easter offset the toggle gives the sign, so 10 days with the toggle on
                // stores 10 and with it off stores -10.
                if (this.sbtnEasterPlusMinus.Value == true)
                    this.selectedDate.OffsetDays = (int)numEasterDays.Value.Value;
                else
                    this.selectedDate.OffsetDays = -1 * (int)numEasterDays.Value.Value; ;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numEasterDays_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Reads the same count and sign as the toggle handler, so the order in which the
                // two controls change does not matter.
                if (this.sbtnEasterPlusMinus.Value == true)
                    this.selectedDate.OffsetDays = (int)numEasterDays.Value.Value;
                else
                    this.selectedDate.OffsetDays = -1 * (int)numEasterDays.Value.Value; ;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboRelation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The item's Tag is the referenced holiday. FillCboRelation detaches this handler
                // while filling, so refilling does not reach here.
                ComboBoxItem cbi = (ComboBoxItem)cboRelation.SelectedItem;
                this.selectedDate.RelatedCalendarDate = (CalendarDateVM)cbi.Tag;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void sbtnRelationPlusMinus_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Offset from the related holiday, signed by the toggle exactly as for Easter.
                if (this.sbtnRelationPlusMinus.Value == true)
                    this.selectedDate.OffsetDays = (int)numRelationDays.Value.Value;
                else
                    this.selectedDate.OffsetDays = -1 * (int)numRelationDays.Value.Value;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numRelationDays_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.sbtnRelationPlusMinus.Value == true)
                    this.selectedDate.OffsetDays = (int)numRelationDays.Value.Value;
                else
                    this.selectedDate.OffsetDays = -1 * (int)numRelationDays.Value.Value;

                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void dtiCycle_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared date picker leaves DateValue unchanged but still flags the holiday and
                // its list.
                if (this.dtiCycle.SelectedDate != null)
                {
                    this.selectedDate.DateValue = (DateTime)this.dtiCycle.SelectedDate;
                    this.selectedDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                }
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkCase1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turning on the first rule enables the second rule's controls. The first rule's
                // weekday and signed offset are taken from the current controls: Saturday with 2
                // days and the toggle on gives SwitchWeekDay1 Saturday and OffsetDaysSWD1 2.
                this.chkCase2.IsEnabled = true;
                this.cboCase2.IsEnabled = true;
                this.sbtnCase2PlusMinus.IsEnabled = true;
                this.numDaysCase2.IsEnabled = true;
                this.lblDaysCase2.IsEnabled = true;

                this.selectedDate.SwitchWeekDay1 = (DayOfWeek)((ComboBoxItem)this.cboCase1.SelectedItem).Tag;
                if (this.sbtnCase1PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD1 = (int)this.numDaysCase1.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD1 = -1 * (int)this.numDaysCase1.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void chkCase1_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second rule's controls are disabled and the first rule's offset is cleared.
                this.chkCase2.IsEnabled = false;
                this.cboCase2.IsEnabled = false;
                this.sbtnCase2PlusMinus.IsEnabled = false;
                this.numDaysCase2.IsEnabled = false;
                this.lblDaysCase2.IsEnabled = false;
                this.selectedDate.OffsetDaysSWD1 = 0;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkCase2_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second rule's weekday and signed offset are captured the same way as the
                // first rule's.
                this.selectedDate.SwitchWeekDay2 = (DayOfWeek)((ComboBoxItem)this.cboCase2.SelectedItem).Tag;
                if (this.sbtnCase2PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD2 = (int)this.numDaysCase2.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD2 = -1 * (int)this.numDaysCase2.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkCase2_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second rule's offset is cleared, as for the first rule.
                this.selectedDate.OffsetDaysSWD2 = 0;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboCase1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the weekday changes; the offset keeps the value last written by the first
                // rule's other handlers.
                this.selectedDate.SwitchWeekDay1 = (DayOfWeek)((ComboBoxItem)this.cboCase1.SelectedItem).Tag;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboCase2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.selectedDate.SwitchWeekDay2 = (DayOfWeek)((ComboBoxItem)this.cboCase2.SelectedItem).Tag;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void sbtnCase1PlusMinus_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The sign toggle and the day count of the first rule both recompute
                // OffsetDaysSWD1 from the current pair; a count of 0 stores 0 whatever the sign.
                if (this.sbtnCase1PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD1 = (int)this.numDaysCase1.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD1 = -1 * (int)this.numDaysCase1.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void sbtnCase2PlusMinus_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same as for the first rule, writing OffsetDaysSWD2.
                if (this.sbtnCase2PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD2 = (int)this.numDaysCase2.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD2 = -1 * (int)this.numDaysCase2.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numDaysCase1_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.sbtnCase1PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD1 = (int)this.numDaysCase1.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD1 = -1 * (int)this.numDaysCase1.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numDaysCase2_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.sbtnCase2PlusMinus.Value == true)
                    this.selectedDate.OffsetDaysSWD2 = (int)this.numDaysCase2.Value.Value;
                else
                    this.selectedDate.OffsetDaysSWD2 = -1 * (int)this.numDaysCase2.Value.Value;
                this.selectedDate.isSomethingChanged = true;
                this.selectedCountriesRegions.isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void dtiFixesDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Unlike the cycle picker, a cleared date here writes and flags nothing.
                if (this.dtiFixesDate.SelectedDate != null)
                {
                    this.selectedDate.DateValue = (DateTime)this.dtiFixesDate.SelectedDate;
                    this.selectedDate.HolidayDateChanged((int)numPreviewYear.Value.Value);
                    this.selectedDate.isSomethingChanged = true;
                    this.selectedCountriesRegions.isSomethingChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Asks only when a deletion is queued or some list below the root is flagged.
                // Holiday edits count as well, because every editor handler also flags the
                // selected list.
                if (dateListForDelete.Count > 0 || calDatesVMListForDelete.Count > 0 || IsSomethingChanged(dateListVM))
                {
                    var result = MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgAenderungenSpeichern"), Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Cancel is set before saving, so if SaveAll throws, the catch leaves it
                        // set and the window stays open; after a successful save the close
                        // proceeds.
                        e.Cancel = true;
                        SaveAll();
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        // Keeps the window open with all pending changes and queued deletions
                        // intact.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region Helpers
        private void LoadHolidays()
        {
            // The tree holds a single top item: the root list from the facade, renamed with a
            // localized label.
            tvCountriesRegions.Items.Clear();
            this.dateListVM = Facade.Instance.GetHolidaysDateListVM();
            this.dateListVM.DateListName = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxLaenderRotName");
            tvCountriesRegions.Items.Add(dateListVM);
            // The selection starts on the root, and the editor group stays disabled until a
            // holiday of a child list is selected.
            selectedCountriesRegions = dateListVM;
            grpAddEditHoliday.IsEnabled = false;
        }

        private void FillCboHolidayListWithHolidays()
        {
            // The handler is detached for the whole refill, so clearing and preselecting items
            // never rewrites the holiday's reference.
            cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
            cboHolidayList.Items.Clear();
            foreach (CalendarDateVM calDateVM in selectedCountriesRegions.GetAllDatesVM())
            {
                // COMPLEX and RELATED_TO_OTHER_HOLIDAY entries are left out, so a reference never
                // points at a holiday of either type. Each label shows the holiday's name followed
                // by its current-year date in short date format.
                if (calDateVM.CalendarDateType != "COMPLEX" && calDateVM.CalendarDateType != "RELATED_TO_OTHER_HOLIDAY")
                {
                    ComboBoxItem cboItem = new ComboBoxItem();
                    cboItem.Content = calDateVM.Name + " (" + calDateVM.GetHolidayValue(DateTime.Now.Year).ToShortDateString() + ")";
                    cboItem.Tag = calDateVM;
                    cboHolidayList.Items.Add(cboItem);
                }
            }
            // With no candidates, the type falls back to a fixed date and an information message
            // is shown; otherwise the first candidate is preselected.
            if (cboHolidayList.Items.Count > 0)
                cboHolidayList.SelectedIndex = 0;
            else
            {
                rbtnFixedDate.IsChecked = true;
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageOhneFixDatumMsg"), Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            // The holiday's existing reference, matched by ID, replaces the default selection.
            foreach (ComboBoxItem item in cboHolidayList.Items)
            {
                if (this.selectedDate.RelatedCalendarDate != null && ((CalendarDateVM)item.Tag).ID == this.selectedDate.RelatedCalendarDate.ID)
                {
                    cboHolidayList.SelectedItem = item;
                    break;
                }
            }
            cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
        }

        private void FillCboHolidayListWithMonths()
        {
            cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
            cboHolidayList.Items.Clear();
            // Month names come from the MMMM format in the thread culture, while the weekday
            // combos use the LCID culture. Items are plain strings whose index 0 to 11 maps to
            // ComplexMonth 1 to 12.
            for (int i = 1; i <= 12; i++)
            {
                cboHolidayList.Items.Add(new DateTime(DateTime.Now.Year, i, 1).ToString("MMMM"));
            }
            cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
        }

        private void FillCboRelation()
        {
            cboRelation.SelectionChanged -= new SelectionChangedEventHandler(cboRelation_SelectionChanged);
            cboRelation.Items.Clear();
            // Without a selected tree node the combo is left empty.
            if (tvCountriesRegions.SelectedItem == null)
                return;

            // Candidates are filtered and labelled the same way as in
            // FillCboHolidayListWithHolidays.
            foreach (CalendarDateVM calDateVM in selectedCountriesRegions.GetAllDatesVM())
            {
                if (calDateVM.CalendarDateType != "COMPLEX" && calDateVM.CalendarDateType != "RELATED_TO_OTHER_HOLIDAY")
                {
                    ComboBoxItem cboItem = new ComboBoxItem();
                    cboItem.Content = calDateVM.Name + " (" + calDateVM.GetHolidayValue(DateTime.Now.Year).ToShortDateString() + ")";
                    cboItem.Tag = calDateVM;
                    cboRelation.Items.Add(cboItem);
                }
            }
            if (cboRelation.Items.Count > 0)
            {
                // A saved reference (ID above 0) is reselected by ID, and if no candidate matches,
                // nothing is selected. Without one, the first candidate is chosen, which
                // rbtnFixedDate_Checked then stores as the reference.
                if (this.selectedDate.RelatedCalendarDate != null && this.selectedDate.RelatedCalendarDate.ID > 0)
                {
                    foreach (ComboBoxItem item in cboRelation.Items)
                    {
                        CalendarDateVM calDateVM = (CalendarDateVM)item.Tag;
                        if (this.selectedDate.RelatedCalendarDate.ID == calDateVM.ID)
                        {
                            cboRelation.SelectedItem = item;
                            break;
                        }
                    }
                }
                else
                    cboRelation.SelectedIndex = 0;
            }
            else
            {
                // With no candidates, the type falls back to a fixed date and a message explains
                // why.
                rbtnFixedDate.IsChecked = true;
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageOhneFixDatumMsg"), Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            cboRelation.SelectionChanged += new SelectionChangedEventHandler(cboRelation_SelectionChanged);

        }

        private void LoadCalendarDate(CalendarDateVM calDate)
        {
            // Pushes one holiday into every editor control. Each handler is detached around its
            // control's write, and isFirstSelected quiets the type radio buttons, so loading
            // neither writes back into the holiday nor flags it changed.
            this.txtName.TextChanged -= new TextChangedEventHandler(txtName_TextChanged);
            this.txtName.Text = calDate.Name;
            this.txtName.TextChanged += new TextChangedEventHandler(txtName_TextChanged);

            this.isFirstSelected = true;

            // The date is computed for today's year, not the preview year, and it fills both date
            // pickers further down.
            DateTime? dtHoliday = calDate.GetHolidayValue(DateTime.Today.Year);
            switch (calDate.CalendarDateType)
            {
                case "COMPLEX":
                    // Checking the radio button runs its handler with isFirstSelected true, which
                    // only shows the panel and sets the type.
                    this.rbtnComplex.IsChecked = true;
                    this.cboComplexWeekDay.SelectionChanged -= new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
                    // The index is the DayOfWeek's numeric value, which works because the combo
                    // was filled in DayOfWeek order: Wednesday (3) selects index 3.
                    this.cboComplexWeekDay.SelectedIndex = (int)calDate.SwitchWeekDay1;
                    this.cboComplexWeekDay.SelectionChanged += new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
                    // A referenced holiday (ID above 0) means holiday mode, and the sign of the
                    // week offset picks before or after: -2 checks rbtnBefore and shows 2.
                    if (calDate.RelatedCalendarDate != null && calDate.RelatedCalendarDate.ID > 0)
                    {
                        if (calDate.CalendarWeekOffset < 0)
                            this.rbtnBefore.IsChecked = true;
                        else
                            this.rbtnAfter.IsChecked = true;

                        FillCboHolidayListWithHolidays();

                        this.numComplexWeek.ValueChanged -= new SelectionChangedEventHandler(numComplexWeek_ValueChanged);
                        this.numComplexWeek.Value = Math.Abs(calDate.CalendarWeekOffset);
                        this.numComplexWeek.ValueChanged += new SelectionChangedEventHandler(numComplexWeek_ValueChanged);
                    }
                    // A positive ComplexMonth means month mode; for example, 3 selects index 2,
                    // March.
                    if (calDate.ComplexMonth > 0)
                    {
                        this.rbtnIn.IsChecked = true;

                        FillCboHolidayListWithMonths();
                        cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
                        cboHolidayList.SelectedIndex = calDate.ComplexMonth - 1;
                        cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);

                        this.numComplexWeek.ValueChanged -= new SelectionChangedEventHandler(numComplexWeek_ValueChanged);
                        this.numComplexWeek.Value = Math.Abs(calDate.CalendarWeekOffset);
                        this.numComplexWeek.ValueChanged += new SelectionChangedEventHandler(numComplexWeek_ValueChanged);
                    }

                    this.sbtnComplexPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnComplexPlusMinus_ValueChanged);
                    // Only a strictly positive offset turns the toggle on. An offset of 0 shows it
                    // off, which is harmless because -1 * 0 is still 0.
                    if (calDate.OffsetDaysSWD1 > 0)
                        this.sbtnComplexPlusMinus.Value = true;
                    else
                        this.sbtnComplexPlusMinus.Value = false;
                    this.sbtnComplexPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnComplexPlusMinus_ValueChanged);

                    this.numComplexOffsetDays.ValueChanged -= new SelectionChangedEventHandler(numComplexOffsetDays_ValueChanged);
                    if (calDate.OffsetDaysSWD1 != 0)
                        this.numComplexOffsetDays.Value = Math.Abs(calDate.OffsetDaysSWD1);
                    else
                        this.numComplexOffsetDays.Value = 0;
                    this.numComplexOffsetDays.ValueChanged += new SelectionChangedEventHandler(numComplexOffsetDays_ValueChanged);
                    break;
                case "RELATED_TO_EASTER":
                    this.rbtnEaster.IsChecked = true;

                    this.numEasterDays.ValueChanged -= new SelectionChangedEventHandler(numEasterDays_ValueChanged);
                    // The spin box shows the magnitude and the toggle the sign: OffsetDays -2
                    // shows 2 with the toggle off, and 0 or more turns it on.
                    this.numEasterDays.Value = Math.Abs(calDate.OffsetDays);
                    this.numEasterDays.ValueChanged += new SelectionChangedEventHandler(numEasterDays_ValueChanged);

                    this.sbtnEasterPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnEasterPlusMinus_ValueChanged);
                    if (calDate.OffsetDays >= 0)
                        this.sbtnEasterPlusMinus.Value = true;
                    else
                        this.sbtnEasterPlusMinus.Value = false;
                    this.sbtnEasterPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnEasterPlusMinus_ValueChanged);
                    break;
                case "RELATED_TO_OTHER_HOLIDAY":
                    this.rbtnRelation.IsChecked = true;

                    // Fills the relation combo and reselects the stored reference by ID.
                    this.FillCboRelation();

                    this.numRelationDays.ValueChanged -= new SelectionChangedEventHandler(numRelationDays_ValueChanged);
                    this.numRelationDays.Value = Math.Abs(calDate.OffsetDays);
                    this.numRelationDays.ValueChanged += new SelectionChangedEventHandler(numRelationDays_ValueChanged);

                    this.sbtnRelationPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnRelationPlusMinus_ValueChanged);
                    if (calDate.OffsetDays >= 0)
                        this.sbtnRelationPlusMinus.Value = true;
                    else
                        this.sbtnRelationPlusMinus.Value = false;
                    this.sbtnRelationPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnRelationPlusMinus_ValueChanged);
                    break;
                case "ROTATION":
                    this.rbtnCycle.IsChecked = true;

                    this.numDaysCase1.ValueChanged -= new SelectionChangedEventHandler(numDaysCase1_ValueChanged);
                    this.numDaysCase2.ValueChanged -= new SelectionChangedEventHandler(numDaysCase2_ValueChanged);
                    // Both rule counts show magnitudes, and a rule counts as set when its offset
                    // is not zero: OffsetDaysSWD1 -1 checks chkCase1, selects SwitchWeekDay1 and
                    // leaves the first toggle off.
                    this.numDaysCase1.Value = Math.Abs(calDate.OffsetDaysSWD1);
                    this.numDaysCase2.Value = Math.Abs(calDate.OffsetDaysSWD2);
                    this.numDaysCase1.ValueChanged += new SelectionChangedEventHandler(numDaysCase1_ValueChanged);
                    this.numDaysCase2.ValueChanged += new SelectionChangedEventHandler(numDaysCase2_ValueChanged);

                    if (calDate.OffsetDaysSWD1 != 0)
                    {
                        // chkCase1_Checked is detached, so checking the box does not overwrite the
                        // loaded weekday and offset with the controls' values.
                        this.chkCase1.Checked -= new RoutedEventHandler(chkCase1_Checked);
                        this.cboCase1.SelectionChanged -= new SelectionChangedEventHandler(cboCase1_SelectionChanged);
                        this.chkCase1.IsChecked = true;
                        // The weekday item is found by comparing each item's Tag.
                        foreach (ComboBoxItem item in cboCase1.Items)
                        {
                            System.DayOfWeek dow = (System.DayOfWeek)item.Tag;
                            if (calDate.SwitchWeekDay1 == dow)
                            {
                                this.cboCase1.SelectedItem = item;
                                break;
                            }
                        }
                        this.cboCase1.SelectionChanged += new SelectionChangedEventHandler(cboCase1_SelectionChanged);
                        this.chkCase1.Checked += new RoutedEventHandler(chkCase1_Checked);
                    }
                    this.sbtnCase1PlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnCase1PlusMinus_ValueChanged);
                    if (calDate.OffsetDaysSWD1 >= 0)
                        this.sbtnCase1PlusMinus.Value = true;
                    else
                        this.sbtnCase1PlusMinus.Value = false;
                    this.sbtnCase1PlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnCase1PlusMinus_ValueChanged);

                    //Fall 2 / 2. Regel
                    if (calDate.OffsetDaysSWD2 != 0)
                    {
                        // The second rule loads the same way whenever OffsetDaysSWD2 is not zero.
                        this.chkCase2.Checked -= new RoutedEventHandler(chkCase2_Checked);
                        this.cboCase2.SelectionChanged -= new SelectionChangedEventHandler(cboCase2_SelectionChanged);
                        this.chkCase2.IsChecked = true;
                        foreach (ComboBoxItem item in cboCase2.Items)
                        {
                            System.DayOfWeek dow = (System.DayOfWeek)item.Tag;
                            if (calDate.SwitchWeekDay2 == dow)
                            {
                                this.cboCase2.SelectedItem = item;
                                break;
                            }
                        }
                        this.cboCase2.SelectionChanged += new SelectionChangedEventHandler(cboCase2_SelectionChanged);
                        this.chkCase2.Checked += new RoutedEventHandler(chkCase2_Checked);
                    }
                    this.sbtnCase2PlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnCase2PlusMinus_ValueChanged);
                    if (calDate.OffsetDaysSWD2 >= 0)
                        this.sbtnCase2PlusMinus.Value = true;
                    else
                        this.sbtnCase2PlusMinus.Value = false;
                    this.sbtnCase2PlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnCase2PlusMinus_ValueChanged);
                    break;
                default:
                    this.rbtnFixedDate.IsChecked = true;
                    break;
            }

            // Years up to 1900 are replaced by today's date before reaching the pickers, so a
            // computed date in 1900 shows today. The same value goes to the fixed-date and cycle
            // pickers with their handlers detached.
            this.dtiFixesDate.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(dtiFixesDate_SelectedDateChanged);
            if (dtHoliday.HasValue)
            {
                if (dtHoliday.Value.Year <= 1900)
                    dtHoliday = DateTime.Now.Date;
            }
            this.dtiFixesDate.SelectedDate = dtHoliday;
            this.dtiFixesDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dtiFixesDate_SelectedDateChanged);
            //BugFix Datumsproblem
            this.dtiCycle.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(dtiCycle_SelectedDateChanged);
            this.dtiCycle.SelectedDate = dtHoliday;
            this.dtiCycle.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dtiCycle_SelectedDateChanged);

            // Radio-button type changes after this point are treated as user edits.
            this.isFirstSelected = false;

            // For the deduction radios, 1 selects rbtnNoHoliday, 0 selects rbtnHolidayNoDeduction,
            // and any other value, such as 0.5, selects rbtnHalfDay.
            if (calDate.VacationSubtractionValue == 1)
            {
                this.rbtnNoHoliday.IsChecked = true;
            }
            else if (calDate.VacationSubtractionValue == 0)
            {
                this.rbtnHolidayNoDeduction.IsChecked = true;
            }
            else
            {
                this.rbtnHalfDay.IsChecked = true;
            }
        }

        private void SetHideForAllSetings()
        {
            // Hidden rather than Collapsed, so the panels keep their layout space and the editor
            // does not resize when the type changes.
            this.panelFixedDate.Visibility = Visibility.Hidden;
            this.panelCycle.Visibility = Visibility.Hidden;
            this.panelEaster.Visibility = Visibility.Hidden;
            this.panelRelation.Visibility = Visibility.Hidden;
            this.panelComplex.Visibility = Visibility.Hidden;
        }

        private DatelistVM getOriginatingDateList(CalendarDateVM cd, DatelistVM dl)
        {
            DatelistVM retVal = null;

            // Returns the nearest list, starting with dl itself, whose own DatesVM contains cd. It
            // climbs through ParentVM only while the parent's DateListID is above 0, and returns
            // null when no such list holds it.
            if (dl.DatesVM.Contains(cd))
            {
                retVal = dl;
            }
            else
            {
                if (dl.ParentVM != null && dl.ParentVM.DateListID > 0)
                {
                    retVal = getOriginatingDateList(cd, dl.ParentVM);
                }
            }

            return retVal;
        }

        public static TextBox findChildInTreeView(TreeViewItem parentItem, DatelistVM dtVM)
        {
            TextBox retVal = null;

            // Depth-first search of the generated TreeViewItem containers. It stops at the first
            // match and returns the first TextBox in that item's visual tree, or null when none is
            // found.
            for (int i = 0; i < parentItem.Items.Count; i++)
            {
                if (retVal == null)
                {
                    DatelistVM itemData = (DatelistVM)parentItem.Items[i];
                    // The search runs over containers from ItemContainerGenerator, because the
                    // TextBox lives in the visual tree rather than in the data items.
                    TreeViewItem item = (TreeViewItem)parentItem.ItemContainerGenerator.ContainerFromItem(parentItem.Items[i]);

                    if (itemData.Equals(dtVM))
                    {
                        foreach (TextBox tb in QuavaTor.Services.GUIServices.FindVisualChildren<TextBox>(item))
                        {
                            retVal = tb;
                            break;
                        }
                    }
                    else
                    {
                        retVal = findChildInTreeView(item, dtVM);
                    }
                }
                else
                {
                    break;
                }
            }

            return retVal;
        }

        private bool IsSomethingChanged(DatelistVM parent)
        {
            bool retVal = false;

            // True when any descendant list of parent is flagged; parent's own flag is not read.
            // Children are checked in order, and a flagged child ends the loop; otherwise that
            // child's subtree is searched.
            foreach (var child in parent.ChildrenVM)
            {
                if (child.isSomethingChanged)
                {
                    retVal = true;
                    break;
                }
                else
                {
                    retVal = IsSomethingChanged(child) || retVal;
                }
            }

            return retVal;
        }

        private void SaveDatelist(DatelistVM dateVM)
        {
            // The list is saved first and its returned ID stored, so a new list (ID 0) has a real
            // ID before its holidays are saved against it.
            dateVM.DateListID = Facade.Instance.SetRegionDateList(dateVM);

            foreach (var dtVM in dateVM.DatesVM)
            {
                // Only flagged holidays are sent. Each gets the ID returned by the facade and has
                // its flag reset, so a repeat save skips it.
                if (dtVM.isSomethingChanged)
                {
                    dtVM.ID = Facade.Instance.SetRegionHoliday(dtVM, dateVM.DateListID);
                    dtVM.isSomethingChanged = false;
                }
            }
        }

        private void RecursiveSearchAll(DatelistVM parent)
        {
            foreach (var child in parent.ChildrenVM)
            {
                // Each flagged child is saved and reset before its own children are visited, so a
                // new parent already has its DateListID when its children are saved. The list
                // passed in is never saved itself.
                if (child.isSomethingChanged)
                {
                    SaveDatelist(child);
                    child.isSomethingChanged = false;
                }
                RecursiveSearchAll(child);
            }
        }

        private void SaveAll()
        {
            // Changed lists and holidays are saved first, then queued list deletions run, then
            // queued holiday deletions by ID. Each queue is cleared after processing, so each
            // deletion runs once.
            RecursiveSearchAll(this.dateListVM);

            if (dateListForDelete.Count > 0)
            {
                foreach (var dl in dateListForDelete)
                {
                    Facade.Instance.DeleteDateList(dl);
                }
                dateListForDelete.Clear();
            }

            if (calDatesVMListForDelete.Count > 0)
            {
                foreach (var dt in calDatesVMListForDelete)
                {
                    Facade.Instance.DeleteRegionHoliday(dt.ID);
                }
                calDatesVMListForDelete.Clear();
            }
        }

        private void ResetForNewCalendarDate()
        {
            // Returns every editor control to its default with its handler detached, so the reset
            // writes nothing into selectedDate and flags nothing.
            this.dtiFixesDate.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(dtiFixesDate_SelectedDateChanged);
            this.dtiFixesDate.SelectedDate = DateTime.Now.Date;
            this.dtiFixesDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dtiFixesDate_SelectedDateChanged);

            this.dtiCycle.SelectedDateChanged -= new EventHandler<SelectionChangedEventArgs>(dtiCycle_SelectedDateChanged);
            this.dtiCycle.SelectedDate = DateTime.Now;
            this.dtiCycle.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dtiCycle_SelectedDateChanged);

            //Fall 1
            this.chkCase1.Checked -= new RoutedEventHandler(chkCase1_Checked);
            this.chkCase1.Unchecked -= new RoutedEventHandler(chkCase1_Unchecked);
            this.chkCase1.IsChecked = false;
            this.chkCase1.Unchecked += new RoutedEventHandler(chkCase1_Unchecked);
            this.chkCase1.Checked += new RoutedEventHandler(chkCase1_Checked);
            this.cboCase1.SelectionChanged -= new SelectionChangedEventHandler(cboCase1_SelectionChanged);
            // Index 1 is Monday, since the weekday combos start at Sunday.
            this.cboCase1.SelectedIndex = 1;
            this.cboCase1.SelectionChanged += new SelectionChangedEventHandler(cboCase1_SelectionChanged);
            this.sbtnCase1PlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnCase1PlusMinus_ValueChanged);
            // The toggle off means minus, but with a count of 0 the resulting offset is 0 either
            // way.
            this.sbtnCase1PlusMinus.Value = false;
            this.sbtnCase1PlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnCase1PlusMinus_ValueChanged);
            this.numDaysCase1.ValueChanged -= new SelectionChangedEventHandler(numDaysCase1_ValueChanged);
            this.numDaysCase1.Value = 0;
            this.numDaysCase1.ValueChanged += new SelectionChangedEventHandler(numDaysCase1_ValueChanged);

            //Fall 2 / 2. Regel
            this.chkCase2.Checked -= new RoutedEventHandler(chkCase2_Checked);
            this.chkCase2.Unchecked -= new RoutedEventHandler(chkCase2_Unchecked);
            this.chkCase2.IsChecked = false;
            this.chkCase2.Unchecked += new RoutedEventHandler(chkCase2_Unchecked);
            this.chkCase2.Checked += new RoutedEventHandler(chkCase2_Checked);
            this.cboCase2.SelectionChanged -= new SelectionChangedEventHandler(cboCase2_SelectionChanged);
            this.cboCase2.SelectedIndex = 1;
            this.cboCase2.SelectionChanged += new SelectionChangedEventHandler(cboCase2_SelectionChanged);
            this.sbtnCase2PlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnCase2PlusMinus_ValueChanged);
            this.sbtnCase2PlusMinus.Value = false;
            this.sbtnCase2PlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnCase2PlusMinus_ValueChanged);
            this.numDaysCase2.ValueChanged -= new SelectionChangedEventHandler(numDaysCase2_ValueChanged);
            this.numDaysCase2.Value = 0;
            this.numDaysCase2.ValueChanged += new SelectionChangedEventHandler(numDaysCase2_ValueChanged);

            //Ostern
            this.lblEasterSunday.Text = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxVearbeitenEasterLblOstersonntag");
            this.sbtnEasterPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnEasterPlusMinus_ValueChanged);
            this.sbtnEasterPlusMinus.Value = false;
            this.sbtnEasterPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnEasterPlusMinus_ValueChanged);
            this.numEasterDays.ValueChanged -= new SelectionChangedEventHandler(numEasterDays_ValueChanged);
            this.numEasterDays.Value = 0;
            this.numEasterDays.ValueChanged += new SelectionChangedEventHandler(numEasterDays_ValueChanged);

            //Relation
            this.sbtnRelationPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnRelationPlusMinus_ValueChanged);
            this.sbtnRelationPlusMinus.Value = false;
            this.sbtnRelationPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnRelationPlusMinus_ValueChanged);
            this.numRelationDays.ValueChanged -= new SelectionChangedEventHandler(numRelationDays_ValueChanged);
            this.numRelationDays.Value = 0;
            this.numRelationDays.ValueChanged += new SelectionChangedEventHandler(numRelationDays_ValueChanged);

            //Complex
            FillCboHolidayListWithMonths();
            // Complex defaults are month mode on January, day offset 0, weekday Monday and one
            // week.
            cboHolidayList.SelectionChanged -= new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);
            cboHolidayList.SelectedIndex = 0;
            cboHolidayList.SelectionChanged += new SelectionChangedEventHandler(cboHolidayList_SelectionChanged);

            this.numComplexOffsetDays.ValueChanged -= new SelectionChangedEventHandler(numComplexOffsetDays_ValueChanged);
            this.numComplexOffsetDays.Value = 0;
            this.numComplexOffsetDays.ValueChanged += new SelectionChangedEventHandler(numComplexOffsetDays_ValueChanged);

            this.cboComplexWeekDay.SelectionChanged -= new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);
            this.cboComplexWeekDay.SelectedIndex = 1;
            this.cboComplexWeekDay.SelectionChanged += new SelectionChangedEventHandler(cboComplexWeekDay_SelectionChanged);

            this.numComplexWeek.ValueChanged -= new SelectionChangedEventHandler(numComplexWeek_ValueChanged);
            this.numComplexWeek.Value = 1;
            this.numComplexWeek.ValueChanged += new SelectionChangedEventHandler(numComplexWeek_ValueChanged);

            this.sbtnComplexPlusMinus.ValueChanged -= new SelectionChangedEventHandler(sbtnComplexPlusMinus_ValueChanged);
            this.sbtnComplexPlusMinus.Value = false;
            this.sbtnComplexPlusMinus.ValueChanged += new SelectionChangedEventHandler(sbtnComplexPlusMinus_ValueChanged);

            this.rbtnIn.Checked -= new RoutedEventHandler(rcbComplex_Click);
            // rbtnIn becomes the default complex mode, matching the month list just loaded.
            this.rbtnIn.IsChecked = true;
            this.rbtnIn.Checked -= new RoutedEventHandler(rcbComplex_Click);
        }

        //DetailDateForPreview
        private void LoadDates()
        {
            // Rebuilds the preview from GetAllDatesVM of the selected list. Each row gets its date
            // for the preview year and a source label: empty for the list's own holidays,
            // otherwise the name of the ancestor that holds it, or a generic label when
            // getOriginatingDateList finds none.
            this.calDatesVM.Clear();
            this.calDatesVM.AddRange(this.selectedCountriesRegions.GetAllDatesVM());
            foreach (var dtVM in this.calDatesVM)
            {
                dtVM.HolidayDate = (dtVM.GetHolidayValue((int)(this.numPreviewYear.Value.Value)));

                if (this.selectedCountriesRegions.DatesVM.Contains(dtVM))
                {
                    dtVM.IsFromParent = false;
                    dtVM.OrginalDateListName = String.Empty;
                }
                else
                {
                    dtVM.IsFromParent = true;
                    DatelistVM dateListVM = getOriginatingDateList(dtVM, this.selectedCountriesRegions);

                    if (dateListVM == null)
                        dtVM.OrginalDateListName = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxLaenderDefinedInParent");
                    else
                        dtVM.OrginalDateListName = String.Format(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxLaenderDefinedIn"), dateListVM.DateListName);
                }
            }
            // ItemsSource is cleared first, so with no rows the list stays empty.
            lstvHolidays.ItemsSource = null;
            if (this.calDatesVM.Count > 0)
            {
                lstvHolidays.ItemsSource = this.calDatesVM;
                var view = System.Windows.Data.CollectionViewSource.GetDefaultView(lstvHolidays.ItemsSource) as System.Windows.Data.CollectionView;
                // Own holidays (IsFromParent false) sort before inherited ones, and each group is
                // sorted by DateValue.
                view.SortDescriptions.Add(new SortDescription("IsFromParent", ListSortDirection.Ascending));
                view.SortDescriptions.Add(new SortDescription("DateValue", ListSortDirection.Ascending));
            }

        }
        #endregion

        #region ContextMenu
        private void NewRegion_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Adding a sublist is always allowed, including under the root.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void NewRegion_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // A new list starts with ID 0 and is flagged, so the next save creates it and
                // SaveDatelist stores the returned ID.
                DatelistVM newDateListVM = new DatelistVM(0, string.Empty, DateListType.Region);
                newDateListVM.DateListName = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageBoxLaenderNeueListe");
                newDateListVM.ParentVM = this.selectedCountriesRegions;
                newDateListVM.isSomethingChanged = true;
                this.selectedCountriesRegions.ChildrenVM.Add(newDateListVM);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EditRegion_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.IsReadyForEditCountriesRegions;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EditRegion_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
                try
                {
                    // Searches from the container of the tree's first top item for the TextBox of
                    // the selected node, then unlocks it for typing; TextBox_LostFocus locks it
                    // again.
                    var t = findChildInTreeView((TreeViewItem)this.tvCountriesRegions.ItemContainerGenerator.ContainerFromItem(tvCountriesRegions.Items[0]), this.selectedCountriesRegions);
                    t.Cursor = System.Windows.Input.Cursors.IBeam;
                    t.IsReadOnly = false;
                    t.Focus();
                    t.SelectAll();
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
        }

        private void DeleteRegion_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.IsReadyForEditCountriesRegions;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DeleteRegion_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // The list is only queued here; the facade deletes it at the next save. The
                // command is disabled while the root is selected.
                this.dateListForDelete.Add(this.selectedCountriesRegions);
                this.selectedCountriesRegions.ParentVM.isSomethingChanged = true;
                this.selectedCountriesRegions.ParentVM.ChildrenVM.Remove(this.selectedCountriesRegions);
                // The selection falls back to the root, and the region commands are disabled.
                this.selectedCountriesRegions = this.dateListVM;
                this.IsReadyForEditCountriesRegions = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ImportRegion_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ImportRegion_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // A file dialog limited to iCalendar extensions; cancelling it does nothing.
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = "iCalendar|*.ics;*.ical;*.ifb;*.icalendar";
                ofd.Multiselect = false;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The imported list becomes a child of the selected list. It and every holiday
                    // in it are flagged, so the next save stores them all under the new list's ID.
                    DatelistVM newDateListVM = Facade.Instance.importICal(new FileInfo(ofd.FileName));
                    newDateListVM.isSomethingChanged = true;
                    newDateListVM.ParentVM = this.selectedCountriesRegions;
                    this.selectedCountriesRegions.ChildrenVM.Add(newDateListVM);
                    foreach (CalendarDateVM dtVM in newDateListVM.DatesVM)
                    {
                        dtVM.isSomethingChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void NewHoliday_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Adding is allowed only while a child list is selected.
                e.CanExecute = this.IsReadyForAddCalendarDate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void NewHoliday_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // The new holiday starts dated today with a localized default name and is flagged,
                // as is its list.
                CalendarDateVM newCalendarDateVM = new CalendarDateVM();
                newCalendarDateVM.DateValue = DateTime.Today;
                newCalendarDateVM.isSomethingChanged = true;
                newCalendarDateVM.Name = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogFeiertageNeuCalendarDateLabel");
                this.selectedCountriesRegions.DatesVM.Add(newCalendarDateVM);
                this.selectedCountriesRegions.isSomethingChanged = true;
                // After the preview is rebuilt and the editor reset, selecting the new row fires
                // lstvHolidays_SelectionChanged. That loads the holiday and enables the editor,
                // since the holiday is in the list's own DatesVM.
                LoadDates();
                ResetForNewCalendarDate();
                this.lstvHolidays.SelectedItem = newCalendarDateVM;
                this.grpAddEditHoliday.IsEnabled = true;
                // The name is written again with the handler detached, so nothing is flagged
                // twice.
                this.txtName.TextChanged -= new TextChangedEventHandler(txtName_TextChanged);
                this.txtName.Text = newCalendarDateVM.Name;
                this.txtName.TextChanged += new TextChangedEventHandler(txtName_TextChanged);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DeleteHoliday_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Only holidays owned by the selected list can be deleted.
                e.CanExecute = this.IsReadyForEditCalendarDate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DeleteHoliday_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // The holiday is queued for deletion by ID at the next save and removed from its
                // list and from the preview; the first remaining row is then selected.
                this.calDatesVMListForDelete.Add(this.selectedDate);
                this.selectedCountriesRegions.DatesVM.Remove(this.selectedDate);
                this.selectedCountriesRegions.isSomethingChanged = true;
                this.calDatesVM.Remove(this.selectedDate);
                this.LoadDates();
                if (lstvHolidays.Items.Count > 0)
                    lstvHolidays.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region Drag'n'Drop
        private void lstvHolidays_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Runs before the row handles the click. The first press counts as 0 ms since the
                // previous one, so it never starts a drag. Presses 300 ms apart do not start one
                // either, while a press 800 ms after the last does, but only on an already
                // selected row.
                Console.WriteLine("PreviewMouseLeftButtonDown");
                this.startPoint = e.GetPosition(null);
                if (prevTimestamp == 0)
                    prevTimestamp = e.Timestamp;
                int diffTicks = e.Timestamp - prevTimestamp;

                CalendarDateVM source = ((CalendarDateVM)((ListViewItem)sender).Content);
                bool itsMe = false;
                object draggedData = null;
                if (lstvHolidays.SelectedItems != null)
                {
                    foreach (var item in lstvHolidays.SelectedItems)
                    {
                        // The pressed row counts as selected when any selected holiday has the
                        // same ID.
                        if (((CalendarDateVM)item).ID == source.ID)
                        {
                            itsMe = true;
                            break;
                        }
                    }
                }
                if ((e.LeftButton == MouseButtonState.Pressed && diffTicks > 500) && itsMe == true)
                {
                    // All selected holidays travel as one data object under the custom format key
                    // myFormat. DoDragDrop blocks until the drop ends, and its result is written
                    // to the console.
                    draggedData = lstvHolidays.SelectedItems;
                    DataObject dataObject = new DataObject("myFormat", draggedData);
                    Console.WriteLine(DragDrop.DoDragDrop(this.lstvHolidays, dataObject, DragDropEffects.Copy | DragDropEffects.Move));
                }
                // Every press updates the timestamp, whether or not a drag started.
                prevTimestamp = e.Timestamp;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void tvCountriesRegions_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Effects are set only once the pointer has moved beyond the system minimum drag
                // distance from startPoint; closer than that, the default effects are kept.
                Point mousePos = e.GetPosition(this);
                Vector diff = this.startPoint - mousePos;

                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {

                    if (e.Data.GetDataPresent("myFormat"))
                    {
                        // KeyStates must match exactly: Ctrl plus the left button copies, the left
                        // button alone moves, and any other combination (for example with Shift
                        // also held) refuses the drop.
                        if (e.KeyStates == (DragDropKeyStates.ControlKey | DragDropKeyStates.LeftMouseButton))
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                        else if (e.KeyStates == DragDropKeyStates.LeftMouseButton)
                        {
                            e.Effects = DragDropEffects.Move;
                        }
                        else
                        {
                            e.Effects = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
                e.Handled = true;
            }
            catch
            {
                // Failures here are logged with a fixed message, and the exception itself is not
                // kept.
                AppLogManager.Important("tvCountriesRegions_DragOver; ?");
            }
        }

        private void tvCountriesRegions_Drop(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                // Only payloads in the custom format are accepted, and dropping onto the list that
                // is already selected does nothing.
                if (e.Data.GetDataPresent("myFormat"))
                {
                    DatelistVM dlVM = (DatelistVM)((TreeViewItem)sender).Header;
                    if (dlVM.DateListID == this.selectedCountriesRegions.DateListID)
                        return;

                    // Ctrl alone copies; any other key state moves.
                    if (e.KeyStates == DragDropKeyStates.ControlKey)
                    {
                        //Hintergrund des Drag & Drop Effekts
                        if (lstvHolidays.SelectedItems.Count > 0)
                        {
                            // The target list is flagged, and the first dragged holiday becomes
                            // selectedDate.
                            dlVM.isSomethingChanged = true;
                            this.selectedDate = (CalendarDateVM)lstvHolidays.SelectedItems[0];
                        }
                        foreach (CalendarDateVM dtVM in lstvHolidays.SelectedItems)
                        {
                            // Each holiday is copied with GetCopyInstance, given the target's
                            // DateListID and flagged; the originals and their list stay as they
                            // were.
                            CalendarDateVM dtVMTemp = dtVM.GetCopyInstance();
                            dtVMTemp.DateListID = dlVM.DateListID;
                            dlVM.DatesVM.Add(dtVMTemp);
                            dtVMTemp.isSomethingChanged = true;
                        }
                    }
                    else
                    {
                        if (lstvHolidays.SelectedItems.Count > 0)
                        {
                            // A move flags both lists, since the target gains the holidays and the
                            // selected list loses them.
                            dlVM.isSomethingChanged = true;
                            this.selectedCountriesRegions.isSomethingChanged = true;
                            this.selectedDate = (CalendarDateVM)lstvHolidays.SelectedItems[0];
                        }
                        foreach (CalendarDateVM dtVM in lstvHolidays.SelectedItems)
                        {
                            // Each holiday is re-pointed at the target, added to it, flagged and
                            // removed from the selected list's own DatesVM. It is saved under the
                            // target's ID when the target list is saved.
                            dtVM.DateListID = dlVM.DateListID;
                            dlVM.DatesVM.Add(dtVM);
                            dtVM.isSomethingChanged = true;
                            this.selectedCountriesRegions.DatesVM.Remove(dtVM);
                        }
                    }
                }
            }
            catch
            {
                AppLogManager.Important("tvCountriesRegions_Drop; ?");
            }
        }
        #endregion

        /// <summary>
        /// The column last sorted and the adorner drawn on it; both are null until the first header
        /// click.
        /// </summary>
        GridViewColumnHeader listViewSortCol;
        SortAdorner listViewSortAdorner;
        private void lstvHolidaysHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                // The header's Tag names the property to sort by.
                string sortBy = column.Tag.ToString();
                // On every click after the first, the previous adorner and all sort descriptions
                // are removed before the new sort is applied.
                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    lstvHolidays.Items.SortDescriptions.Clear();
                }
                ListSortDirection newDir = ListSortDirection.Ascending;
                // Clicking the same column while it is ascending switches to descending, and every
                // other click sorts ascending; three clicks on one column give ascending,
                // descending, ascending.
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                    newDir = ListSortDirection.Descending;

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                lstvHolidays.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
