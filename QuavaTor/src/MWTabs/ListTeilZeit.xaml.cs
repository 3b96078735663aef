/*
 * Edits one employee's list of dated working-time definitions inside the employee window found at
 * construction, and reports the resulting current working time to the host through ValueChanged.
 * Every add, date change or removal follows the same steps: sort newest first, recompute the
 * current working time from that order, retake the date snapshot used for duplicate checks, then
 * reapply the window's filter, which may replace the collection. New dates are moved past days
 * already taken and refused in locked or missing calendar years or before the employee's entry
 * date. Removed stored entries are queued by Id in PartForDeleteList, and changeDatum keeps the
 * earliest date any edit touched.
 */
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using System.Windows.Input;
using QuavaTor.Services.Converters;
using System.Linq;
using EvroLor.UserManagement;

namespace QuavaTor.MWTabs
{
    public partial class ListTeilZeit : UserControl
    {
        /// <summary>
        /// Kept sorted by ValidFrom descending after edits, so index 0 is the newest definition;
        /// the field is replaced, not just changed, by sorting and filtering.
        /// </summary>
        ObservableCollection<ArbeitszeitDefinition>
            listPartTime = new ObservableCollection<ArbeitszeitDefinition>();

        /// <summary>
        /// Date-only copy of every ValidFrom as of the last edit. The date-picker check compares a
        /// new date against it, and when the check fails it finds the old date there.
        /// </summary>
        List<DateTime> listPartTimeDateCopy = new List<DateTime>();

        /// <summary>
        /// Ids of stored definitions the user removed, so they can be deleted later.
        /// </summary>
        List<ulong> partForDeleteList = new List<ulong>();

        /// <summary>
        /// Last open WndMitarbeiter found in the constructor; filter bounds, the user's years,
        /// entry date and work days are read from it.
        /// </summary>
        WndMitarbeiter mitarbeiterWindow;

        /// <summary>
        /// int.MaxValue means the add button is never disabled unless a host sets a lower limit.
        /// </summary>
        int maxTeile = int.MaxValue;
        int visualMaxTeile = 4;
        double currentWorkingTime = 0;
        bool isAktiv = true;

        /// <summary>
        /// Earliest date touched by any edit so far; stays null until the first change, and
        /// SetChangeDatum only ever moves it earlier.
        /// </summary>
        public DateTime? changeDatum = null;

        public ListTeilZeit()
        {
            this.InitializeComponent();

            // If several employee windows are open, the last one in the enumeration wins; if none
            // is open the field stays null.
            foreach (Window mv in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                mitarbeiterWindow = (WndMitarbeiter)mv;
            }
        }

        public event SelectionChangedEventHandler AddToOtherTags;

        /// <summary>
        /// Setting false forces the current working time to 0 and raises ValueChanged even if the
        /// list is non-empty.
        /// </summary>
        public bool IsAktiv
        {
            get { return isAktiv; }
            set
            {
                isAktiv = value;
                ChangeCurrentWorkingTime();
            }
        }

        public event TextChangedEventHandler ValueChanged;
        public event TextChangedEventHandler AbzugTeilChanged;

        /// <summary>
        /// The setter does not sort; ChangeCurrentWorkingTime reads index 0 as the newest entry, so
        /// the assigned list should already be newest first. Filtering runs after the snapshot, so
        /// the snapshot covers entries the filter hides.
        /// </summary>
        public ObservableCollection<ArbeitszeitDefinition> ListPartTime
        {
            get { return listPartTime; }
            set
            {
                listPartTime = value;
                ChangeCurrentWorkingTime();
                CreatelistPartTimeCopy();
                FilteredListPartTime();
                NeuesUndVerborgenesDefinition_Test();
            }
        }

        public List<ulong> PartForDeleteList
        {
            get { return partForDeleteList; }
            set { partForDeleteList = value; }
        }


        public double CurrentWorkingTime => currentWorkingTime;



        public WorkWeekDay WorkWeekDay { get; set; }

        public int MaxTeile
        {
            get { return maxTeile; }
            set { maxTeile = value; }
        }

        public int VisualMaxTeile
        {
            get { return visualMaxTeile; }
            set
            {
                // Each row gets 26 units plus a fixed 22; with the default of 4 rows the list is
                // capped at 126.
                visualMaxTeile = value;
                listView.MaxHeight = visualMaxTeile * 26 + 22;
            }
        }

        /// <summary>
        /// Reapplies the window's current filter bounds and repeats the hidden-entry warning;
        /// failures are only logged.
        /// </summary>
        public void FilterChanged(KeyValuePair<ErwTagesdefinitionFilterElement, ErwTagesdefinitionFilterElement> filterPair)
        {
            try
            {
                FilteredListPartTime();
                NeuesUndVerborgenesDefinition_Test();

            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Time of day is dropped so later comparisons match on year, month and day only; entries
        /// without ValidFrom are skipped.
        /// </summary>
        private void CreatelistPartTimeCopy()
        {
            listPartTimeDateCopy.Clear();
            foreach (var def in listPartTime)
            {
                if (def.ValidFrom.HasValue)
                {
                    DateTime dateOnly = new DateTime(def.ValidFrom.Value.Year, def.ValidFrom.Value.Month, def.ValidFrom.Value.Day);
                    listPartTimeDateCopy.Add(dateOnly);
                }
            }
        }

        private void FilteredListPartTime()
        {
            // ItemsSource is cleared first because the facade gets the field by ref and may swap
            // in another collection, which is then bound again.
            listView.ItemsSource = null;
            Facade.Instance.FilteredArbeitszeitDefinitionen(ref listPartTime,
                mitarbeiterWindow.tabBenutzerInformation.ErwDefFilterVon,
                mitarbeiterWindow.tabBenutzerInformation.ErwDefFilterBis
                );
            listView.ItemsSource = listPartTime;

        }

        /// <summary>
        /// Picks the entry in force now: the newest one, unless it starts in the future, in which
        /// case the first older entry that has already started. Example: entries valid from next
        /// month (20) and from last year (40) give 40; if both start in the future the newest, 20,
        /// stays. An empty list or IsAktiv false gives 0. ValueChanged is raised in every case,
        /// with null event args.
        /// </summary>
        private void ChangeCurrentWorkingTime()
        {

            if (listPartTime.Count > 0 && isAktiv)
            {
                currentWorkingTime = listPartTime[0].BerechnenSt;
                if (DateTime.Now < listPartTime[0].ValidFrom)
                {
                    for (int i = 1; i < listPartTime.Count; i++)
                    {
                        if (DateTime.Now >= listPartTime[i].ValidFrom)
                        {
                            currentWorkingTime = listPartTime[i].BerechnenSt;
                            break;
                        }

                    }

                }

            }

            else
            {
                currentWorkingTime = 0;
            }


            var handler = ValueChanged;
            handler?.Invoke(this, null);
        }


        private DateTime? TestAndChangevalidFromDate(DateTime date)
        {
            //überreife Änderung durch user bei ausgabe
            bool toDoNextDay = true;
            // Time of day is cut off, so the returned date is midnight.
            DateTime? reiferTag = new DateTime(date.Year, date.Month, date.Day);
            // Moves the date forward one day whenever an existing entry already starts on it and
            // rescans the whole list after each step. Example: entries on day D and D+1 with input
            // D at 14:00 return D+2 at midnight. Every entry must have ValidFrom set here.
            do
            {
                toDoNextDay = true;
                foreach (var comp in listPartTime)
                {
                    if (reiferTag.Value.Year == comp.ValidFrom.Value.Year)
                        if (reiferTag.Value.Month == comp.ValidFrom.Value.Month)
                            if (reiferTag.Value.Day == comp.ValidFrom.Value.Day)
                            {
                                reiferTag = reiferTag.Value.AddDays(1);
                                toDoNextDay = false;
                                break;
                            }
                }

            } while (!toDoNextDay);

            //test ob Jahr gesperrt
            List<int> listCalendarEntriesYear = new List<int>();
            foreach (var jahr in Facade.Instance.GetCalendarEntriesYearsList())
            {
                if (!Facade.Instance.IsLockedYear(jahr))
                    listCalendarEntriesYear.Add(jahr);
            }


            // When no unlocked year exists at all, no year check is made; otherwise null means the
            // year of the passed date, not the shifted one, is not among the unlocked years.
            if (listCalendarEntriesYear.Count > 0)
            {
                if (!listCalendarEntriesYear.Contains(date.Year))
                    reiferTag = null;
            }
            return reiferTag;
        }

        /// <summary>
        /// Checks a date chosen in a row's picker in order: day already used by another entry, year
        /// locked, year not created for this user. A later failure overwrites an earlier message,
        /// and the last check runs only if nothing failed before. The cast throws if the picker has
        /// no date; the caller logs that.
        /// </summary>
        private bool TestAndChangevalidDatePicker(DatePicker picker)
        {
            bool istAlles_ok = true;
            string message = "";
            var gesetzteTag = (DateTime)picker.SelectedDate;

            foreach (var listDate in listPartTimeDateCopy)
            {
                if (gesetzteTag.Year == listDate.Year && gesetzteTag.Month == listDate.Month && gesetzteTag.Day == listDate.Day)
                {
                    istAlles_ok = false;
                    message = SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgDatumIstVerwendet");
                    break;
                }
            }

            var gesperrteJahre = new List<int>();
            var verfueteJahre = new List<int>();
            foreach (var jahr in Facade.Instance.GetCalendarEntriesYearsList())
            {
                if (Facade.Instance.IsLockedYear(jahr))
                    gesperrteJahre.Add(jahr);
            }

            foreach (var jahr in Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
            {
                verfueteJahre.Add(jahr);
            }

            if (gesperrteJahre.Count > 0 && gesperrteJahre.Contains(gesetzteTag.Year))
            {
                istAlles_ok = false;
                message = SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgDatumIstGesperrten");
            }

            if (istAlles_ok && !verfueteJahre.Contains(gesetzteTag.Year))
            {
                istAlles_ok = false;
                message = string.Format(SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgYearIsNotCreated"), gesetzteTag.Year.ToString());
            }



            // On failure the picker is set back to the first snapshot date that no current entry
            // carries anymore. The handler is detached around the assignment so this reset does
            // not run the change handler again.
            if (!istAlles_ok)
            {
                foreach (var listDate in listPartTimeDateCopy)
                {
                    bool flag = false;
                    foreach (var currDef in listPartTime)
                    {
                        if (listDate.Year == currDef.ValidFrom.Value.Year && listDate.Month == currDef.ValidFrom.Value.Month && listDate.Day == currDef.ValidFrom.Value.Day)
                        {
                            flag = true;
                            break;
                        }

                    }
                    if (!flag)
                    {
                        picker.SelectedDateChanged -= DatePicker_SelectedDateChanged;
                        picker.SelectedDate = (DateTime?)listDate;
                        picker.SelectedDateChanged += DatePicker_SelectedDateChanged;
                        break;
                    }
                }

                MessageBox.Show(message, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return istAlles_ok;

        }

        private void Listensortierung()
        {
            // Builds a new collection in descending ValidFrom order, so the list view still shows
            // the old instance until FilteredListPartTime rebinds it. Entries without ValidFrom
            // end up last.
            listPartTime = new ObservableCollection<ArbeitszeitDefinition>((
                                    from d in listPartTime
                                    orderby d.ValidFrom descending
                                    select d).ToList());
        }

        /// <summary>
        /// Warns once if any entry has no Id and IsVisible is false, so the user learns an entry is
        /// hidden by the current filter.
        /// </summary>
        private void NeuesUndVerborgenesDefinition_Test()
        {
            bool flag = false;
            foreach (ArbeitszeitDefinition def in listPartTime)
            {
                if (!def.Id.HasValue && !def.IsVisible)
                {
                    flag = true;
                    break;
                }
            }

            if (flag)
                MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgFilterAusgeblendet"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Takes a definition copied from another control. It is accepted only while this control
        /// is visible and only if its ValidFrom needs no shifting. A date with a time of day, or
        /// one on a day already used here, is silently refused, as is a year outside the unlocked
        /// ones. ValidFrom must be set or the call throws.
        /// </summary>
        public void ExternalAddDefinition(ArbeitszeitDefinition newDef)
        {
            if (this.Visibility != Visibility.Visible) return;

            DateTime? testAndChangeDefDate = TestAndChangevalidFromDate(newDef.ValidFrom.Value);
            if (!testAndChangeDefDate.HasValue) return;

            if (newDef.ValidFrom.HasValue && testAndChangeDefDate != newDef.ValidFrom)
                return;

            // A Clone is stored, not the passed instance.
            listPartTime.Add(newDef.Clone());

            // Sorting must come before ChangeCurrentWorkingTime, which reads index 0 as the newest
            // entry.
            Listensortierung();
            ChangeCurrentWorkingTime();
            CreatelistPartTimeCopy();
            FilteredListPartTime();

            // Enables or disables the add button against MaxTeile, counting every entry, including
            // hidden ones.
            if (listPartTime.Count >= MaxTeile)
                btnAddPartTime.IsEnabled = false;
            else
                btnAddPartTime.IsEnabled = true;
        }

        private void AddToOtherTagsHandler(ArbeitszeitDefinition def)
        {
            var handler = AddToOtherTags;
            // The definition is passed as the sender, with null event args.
            handler?.Invoke(def, null);
        }


        #region Event-Functionality

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same height rule as the VisualMaxTeile setter, applied here because the setter
                // may never be called.
                listView.MaxHeight = visualMaxTeile * 26 + 22;
                listView.ItemsSource = listPartTime;
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ListBoxItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Selects the clicked row's definition; a content that is not a definition is
                // ignored by the inner catch.
                ListBoxItem listItem = (ListBoxItem)sender;
                try
                {
                    ArbeitszeitDefinition def = (ArbeitszeitDefinition)listItem.Content;
                    listView.SelectedItem = def;
                }
                catch
                {
                    //muss nichts passieren alt-case
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps only the earliest date passed in; null is ignored. Example: with changeDatum at
        /// D+5, D+2 replaces it and D+7 leaves it.
        /// </summary>
        private void SetChangeDatum(DateTime? date)
        {
            if (date != null)
            {
                if (changeDatum != null)
                {
                    if (date < changeDatum)

                        changeDatum = Evrolor.Common.DateTimeUtil.Clone(date);
                }
                else
                {
                    changeDatum = Evrolor.Common.DateTimeUtil.Clone(date);
                }
            }
        }
        #endregion

        private void btnAddPartTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               
                // The new definition's ValidFrom comes from its constructor; it is refused
                // outright when it lies before the employee's entry date.
                DateTime entryDate = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate;

                ArbeitszeitDefinition newDef = new ArbeitszeitDefinition(mitarbeiterWindow.tabBenutzerInformation.AbteilungworkDays, WorkWeekDay);

                if(entryDate > newDef.ValidFrom)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgBeforeEntryDate"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // A null result means the year is not unlocked; the add is dropped with only a log
                // entry.
                DateTime? testAndChangeDefDate = TestAndChangevalidFromDate(newDef.ValidFrom.Value);
                if (!testAndChangeDefDate.HasValue)
                {
                    AppLogManager.Info("datetime ist nicht validated");
                    return;
                }
                // The shifted date is written back so the new entry does not start on a day
                // already used.
                newDef.ValidFrom = testAndChangeDefDate.Value;

                SetChangeDatum(newDef.ValidFrom);

                //converter für visibility notwendig
                BoolToVisibilityConverter converter = new BoolToVisibilityConverter();
                // The deduction field and the new entry's deduction column follow the same window
                // flag.
                txtAbzug.Visibility = (Visibility)converter.Convert(mitarbeiterWindow.IstUrlaubsTeilabzugAktiv, null, null, null);
                newDef.IsAbzugVisibility = mitarbeiterWindow.IstUrlaubsTeilabzugAktiv;

                listPartTime.Add(newDef);
                Listensortierung();

                ChangeCurrentWorkingTime();
                CreatelistPartTimeCopy();
                FilteredListPartTime();

                // Same MaxTeile rule as for external adds; the count includes the entry just
                // added.
                if (listPartTime.Count >= MaxTeile)
                    btnAddPartTime.IsEnabled = false;
                else
                    btnAddPartTime.IsEnabled = true;
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numericProzent_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The control's Tag carries the date of its row; that date is recorded as changed
                // before the working time is recomputed.
                DateTime? date = (DateTime?)((NumericUpDownControl)sender).Tag;
                SetChangeDatum(date);


                ChangeCurrentWorkingTime();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numericStunden_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // Same as the percent handler: record the row's date, then recompute.
                DateTime? date = (DateTime?)((NumericUpDownControl)sender).Tag;
                SetChangeDatum(date);

                ChangeCurrentWorkingTime();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The duplicate, locked-year and missing-year check runs first and resets the
                // picker itself on failure.
                DatePicker picker = (DatePicker)sender;
                //condition test ob datepicker.SelectedDate schon einmal verwendet
                if (!TestAndChangevalidDatePicker(picker))
                    return;

                DateTime entryDate = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate;
                // A date before the entry date is undone by restoring the previous value from
                // RemovedItems, with the handler detached so the restore does not re-enter here.
                if (entryDate > picker.SelectedDate)
                {
                    if (e.RemovedItems.Count > 0)
                    {
                        picker.SelectedDateChanged -= DatePicker_SelectedDateChanged;
                        picker.SelectedDate = (DateTime?)e.RemovedItems[0];
                        picker.SelectedDateChanged += DatePicker_SelectedDateChanged;
                    }
                    MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitMsgBeforeEntryDate"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Both the new and the old date are recorded, so changeDatum reaches back to
                // whichever is earlier. Example: moving an entry from D+10 to D+3 or from D+3 to
                // D+10 both leave D+3.
                SetChangeDatum(picker.SelectedDate);
                try
                {
                    foreach (var item in e.RemovedItems)
                    {
                        SetChangeDatum((DateTime)item);
                    }
                }
                catch
                {
                    //muss nichts passieren alt-case
                }

                // The date edit can change the order, so the full sort, recompute, snapshot,
                // filter and warning sequence runs again.
                Listensortierung();
                ChangeCurrentWorkingTime();
                CreatelistPartTimeCopy();
                FilteredListPartTime();
                NeuesUndVerborgenesDefinition_Test();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BtnCopyToOtherPartTime_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ((Button)sender).ToolTip = SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitBtnAddCopyToOther"); ;

            }
            catch (System.Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The tooltip is picked once from the button's enabled state when it loads and is not
        /// updated later.
        /// </summary>
        private void BtnRemovePartTime_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                if (btn.IsEnabled)
                {
                    btn.ToolTip = SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitBtnRemovePartTimeToolTip");
                }
                else
                {
                    btn.ToolTip = SuiteI18N.Res("DialogMitarbeiterTab1TeilArbeitZeitBtnRemovePartTimeToolTipDisable");
                }


            }
            catch (System.Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }


        private void BtnRemovePartTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Entries that already have an Id are queued for deletion; entries without an Id
                // are simply dropped.
                ArbeitszeitDefinition def = (ArbeitszeitDefinition)listView.SelectedItem;

                if (def.Id != null)
                {
                    partForDeleteList.Add((ulong)def.Id);
                }

                listPartTime.Remove(def);

                // Removing always frees a slot, so the add button is re-enabled without checking
                // MaxTeile; no resort is needed because removal keeps the order.
                btnAddPartTime.IsEnabled = true;
                ChangeCurrentWorkingTime();
                CreatelistPartTimeCopy();
                FilteredListPartTime();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BtnCopyToOtherPartTime_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Nothing happens without a selection; otherwise the selected definition is handed
                // to AddToOtherTags listeners.
                var selected = listView.SelectedItem;
                if (selected is null) return;
                var def = (ArbeitszeitDefinition)selected;

                AddToOtherTagsHandler(def);
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }


        /// <summary>
        /// Only forwards the change to AbzugTeilChanged; neither the working time nor changeDatum
        /// is updated here.
        /// </summary>
        private void NumericUpDownAbzugProzent_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            var handler = AbzugTeilChanged;
            handler?.Invoke(this, null);
        }
    }
}
