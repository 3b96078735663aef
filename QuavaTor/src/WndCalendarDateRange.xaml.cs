/*
 * Edits a named range of days in a Datelist, storing each day from start to end as a FIXED_DATE
 * CalendarDate that carries the caption. The constructor replaces a null range with a new empty
 * one and remembers that no dates were given. On load the pickers and caption are filled according
 * to isNewRangeList. On save the inputs are checked, the old span is removed when editing, and one
 * entry per day is added after any entry with the same date is dropped. The list is optionally
 * persisted through Facade. The change handlers reset red error borders and set
 * isSomethingChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuavaTor.Businnes;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;
using CalendarDateRange = EvroLor.Utils.CalendarDateRange;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndCalendarDateRange.xaml
    /// </summary>
    public partial class WndCalendarDateRange : Window
    {
        MainWindow mainWindow;
        /// <summary>
        /// Never null after the constructor: a null range is replaced by a new CalendarDateRange,
        /// and isDatesEmpty records that case.
        /// </summary>
        CalendarDateRange originalCalendarDateRange;
        Datelist dateList;
        /// <summary>
        /// False means an existing range is edited: its caption is loaded, and on save every date
        /// inside its old span is removed first.
        /// </summary>
        bool isNewRangeList;
        /// <summary>
        /// Public so the caller can read it after the dialog closes; set by any caption or date
        /// change.
        /// </summary>
        public bool isSomethingChanged;
        /// <summary>
        /// When true the whole Datelist is saved through Facade before the dialog closes; otherwise
        /// the caller has to persist it.
        /// </summary>
        private bool hierSofortSpeichern;
        private bool isDatesEmpty;

        public WndCalendarDateRange(CalendarDateRange range, Datelist d, bool isNewRangeList, bool hierSofortSpeichern = false)
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
            
            if (range == null)
            {
                this.originalCalendarDateRange = new CalendarDateRange();
                this.isDatesEmpty = true;
            }
            else
            {
                this.originalCalendarDateRange = range;
                this.isDatesEmpty = false;
            }
            this.isNewRangeList = isNewRangeList;
            this.dateList = d;
            this.hierSofortSpeichern = hierSofortSpeichern;
        }

        /// <summary>
        /// A new range with no dates leaves both pickers empty, a new range with dates fills them
        /// but leaves the caption empty, and an edited range fills both dates and the caption from
        /// StartDate.Name.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetDialogTitle();

            if (this.isNewRangeList)
            {
                if (this.isDatesEmpty)
                {
                    this.dtiStart.SelectedDate = null;
                    this.dtiEnd.SelectedDate = null;
                }
                else
                {
                    this.dtiStart.SelectedDate = this.originalCalendarDateRange.StartDate.DateValue;
                    this.dtiEnd.SelectedDate = this.originalCalendarDateRange.EndDate.DateValue;
                }
                this.txtCaption.Text = string.Empty;
            }
            else
            {
                this.dtiStart.SelectedDate = this.originalCalendarDateRange.StartDate.DateValue;
                this.dtiEnd.SelectedDate = this.originalCalendarDateRange.EndDate.DateValue;
                this.txtCaption.Text = this.originalCalendarDateRange.StartDate.Name;
            }
        }

        /// <summary>
        /// All three fields are checked before returning, so every missing field is marked red at
        /// once.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            bool contentError = false;
            if (string.IsNullOrWhiteSpace(this.txtCaption.Text))
            {
                this.txtCaption.BorderThickness = new Thickness(2.0);
                this.txtCaption.BorderBrush = Brushes.Red;
                contentError = true;
            }
            if (this.dtiStart.SelectedDate == null)
            {
                this.dtiStart.BorderThickness = new Thickness(2.0);
                this.dtiStart.BorderBrush = Brushes.Red;
                contentError = true;
            }
            if (this.dtiEnd.SelectedDate == null)
            {
                this.dtiEnd.BorderThickness = new Thickness(2.0);
                this.dtiEnd.BorderBrush = Brushes.Red;
                contentError = true;
            }
            if (contentError)
            {
                return;
            }

            if (this.isNewRangeList == false)
            {
                // alte Einträge dieser Range löschen

                CalendarDateList subList = new CalendarDateList();
                foreach (CalendarDate cd in this.dateList.Dates)
                {
                    if (cd.DateValue >= this.originalCalendarDateRange.StartDate.DateValue &&
                        cd.DateValue <= this.originalCalendarDateRange.EndDate.DateValue)
                    {
                        subList.Add(cd);
                    }
                }
                foreach (CalendarDate cd in subList)
                {
                    this.dateList.Dates.Remove(cd);
                }
            }

            // neue Einträge dieser Range hinzufügen
            CalendarDate cdold = null;
            // Both ends are inclusive: a start of the 3rd and an end of the 5th adds three
            // entries. An end before the start adds none, even after an edit has already removed
            // the old span.
            for (DateTime dt = (DateTime)this.dtiStart.SelectedDate; dt <= (DateTime)this.dtiEnd.SelectedDate; dt = dt.AddDays(1))
            {
                cdold = new CalendarDate();

                ulong id = 0; // == new Item
                if (this.isNewRangeList == false)
                {
                    cdold.ID = this.originalCalendarDateRange.StartDate.ID;
                }

                // Iterates a copy so an entry can be removed from Dates inside the loop; break
                // drops only the first entry whose DateValue equals dt exactly.
                CalendarDateList cdlist = new CalendarDateList();
                cdlist.AddRange(this.dateList.Dates);
                foreach (CalendarDate cd in cdlist)
                {
                    if (cd.DateValue == dt)
                    {
                        this.dateList.Dates.Remove(cd);
                        break;
                    }
                }

                // Every day of the range gets the same trimmed caption and an ID of 0.
                CalendarDate cd2 = new CalendarDate();
                cd2.Name = this.txtCaption.Text.Trim();
                cd2.DateValue = dt;
                cd2.ID = id;
                cd2.CalendarDateType = DateListEntryType.FIXED_DATE;

                this.dateList.Dates.Add(cd2);
            }

            if (hierSofortSpeichern)
            {
                Facade.Instance.SetDateList(dateList);
            }

            // Setting DialogResult tells a ShowDialog caller that the range was stored in
            // dateList.
            DialogResult = true;
            Close();
        }


        private void SetDialogTitle()
        {
            // The title is formatted with the list's name, so dateList must be non-null by the
            // time the window loads.
            this.Title = string.Format(SuiteI18N.Res("DialogCalendarDateRangeTitle"), this.dateList.DateListName);
        }

        private void CalendarHeuteButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Expects the Calendar as command parameter and the DatePicker as sender; the new date
        /// raises SelectedDateChanged, which clears any red border.
        /// </summary>
        private void CalendarHeuteButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (e.Parameter as Calendar).SelectedDate = DateTime.Now.Date;
            (sender as DatePicker).IsDropDownOpen = false;
        }

        /// <summary>
        /// Restores the normal border from a window resource. Filling the caption in Window_Loaded
        /// also raises this event, so the flag can already be true before the user edits anything.
        /// </summary>
        private void txtCaption_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtCaption.BorderThickness = new Thickness(1.0);
            this.txtCaption.BorderBrush = new SolidColorBrush((Color)this.FindResource("TextBoxStyleNo1BorderBrush"));
            this.isSomethingChanged = true;
        }

        /// <summary>
        /// Same reset for the start picker; the end picker's handler below works the same way.
        /// </summary>
        private void dtiStart_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.dtiStart.BorderThickness = new Thickness(1.0);
            this.dtiStart.BorderBrush = new SolidColorBrush((Color)this.FindResource("CheckBoxStyleNo1BorderBrush"));
            this.isSomethingChanged = true;
        }

        private void dtiEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.dtiEnd.BorderThickness = new Thickness(1.0);
            this.dtiEnd.BorderBrush = new SolidColorBrush((Color)this.FindResource("CheckBoxStyleNo1BorderBrush"));
            this.isSomethingChanged = true;
        }


        private void dtiStartDatePickerTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
