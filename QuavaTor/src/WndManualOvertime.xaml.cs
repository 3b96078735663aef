/*
 * Dialog for entering or editing one employee's manual overtime as a calendar entry. The
 * constructors load the employee, and optionally an existing entry, through Facade; Window_Loaded
 * then copies that entry into the controls. While the time panel is shown, the change handlers
 * keep the From/To time fields and the overtime-hours field in step: editing the times recomputes
 * the hours, and editing the hours moves the To time. Saving builds or updates the entry, picks
 * its type from the sign of the hours and submits it twice, as "CREATE" and then "APPROVAL". Every
 * handler logs exceptions instead of letting them escape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuavaTor.Businnes;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndManualOvertime.xaml
    /// </summary>
    public partial class WndManualOvertime : System.Windows.Window
    {
        /// <summary>
        /// Set by both id-taking constructors; saving reads its AbsUser as the owner of the entry.
        /// </summary>
        private Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter;
        /// <summary>
        /// Null means saving creates a new entry; otherwise this entry is changed in place and
        /// resubmitted.
        /// </summary>
        private EvroLor.Utils.CalendarEntry entry;
        /// <summary>
        /// Becomes true only after both submissions have run, just before the window closes, so a
        /// caller can tell a save from a cancel.
        /// </summary>
        public bool isSaved = false;


        public WndManualOvertime()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the dialog to edit an existing entry of the given user.
        /// </summary>
        public WndManualOvertime(ulong userId, ulong entryId) : this()
        {
            this.mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, false, false);
            this.entry = Facade.Instance.GetCalendarEntryByID(entryId);
        }

        /// <summary>
        /// Opens the dialog for a new entry; entry stays null.
        /// </summary>
        public WndManualOvertime(ulong userId)
            : this()
        {
            this.mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false, false, false);
        }


        /// <summary>
        /// Mirrors the checkbox state onto the time panel, its label and the grid row, which is 30
        /// high when shown and 0 when hidden.
        /// </summary>
        private void SetPanelOfTime()
        {
            if (this.chkShowTime.IsChecked == true)
            {
                this.panelOfTime.Visibility = Visibility.Visible;
                this.labelOfTime.Visibility = Visibility.Visible;
                this.rowOfTime.Height = new GridLength(30);
            }
            else
            {
                this.panelOfTime.Visibility = Visibility.Collapsed;
                this.labelOfTime.Visibility = Visibility.Collapsed;
                this.rowOfTime.Height = new GridLength(0);
            }
        }


        /// <summary>
        /// Runs after any From/To field changes; the fixed date 2100-01-01 only lets the two times
        /// of day be compared and subtracted.
        /// </summary>
        private void SetHoursValue()
        {
            DateTime dtFrom = new DateTime(2100, 1, 1, Convert.ToInt32(numFromHour.Value), Convert.ToInt32(numFromMinute.Value), 0);
            DateTime dtTo = new DateTime(2100, 1, 1, Convert.ToInt32(numToHour.Value), Convert.ToInt32(numToMinute.Value), 0);

            // A To time earlier than From is pulled up to From, so the span becomes zero; for
            // example From 14:30 and To 13:00 both end at 14:30.
            if (dtFrom > dtTo)
            {
                // Detached so that setting the To fields does not re-enter this method through
                // their own handlers.
                this.numToHour.ValueChanged -= this.numToHour_ValueChanged;
                this.numToMinute.ValueChanged -= this.numToMinute_ValueChanged;

                this.numToHour.Value = this.numFromHour.Value;
                this.numToMinute.Value = this.numFromMinute.Value;

                this.numToHour.ValueChanged += this.numToHour_ValueChanged;
                this.numToMinute.ValueChanged += this.numToMinute_ValueChanged;

                // Rebuilt from the corrected fields so the hours below are computed from what is
                // shown.
                dtTo = new DateTime(2100, 1, 1, Convert.ToInt32(numToHour.Value), Convert.ToInt32(numToMinute.Value), 0);
            }

            // Without the time panel the hours field is left as the user typed it.
            if (this.chkShowTime.IsChecked == true)
            {
                // Detached so that writing the hours does not run SetTimeValue and move the To
                // time again.
                this.numOverTimeHours.ValueChanged -= this.numOverTimeHours_ValueChanged;

                // After the correction above dtTo is never before dtFrom; for example 08:00 to
                // 10:15 gives 2.25 hours.
                this.numOverTimeHours.Value = Math.Abs((dtTo - dtFrom).TotalHours);

                this.numOverTimeHours.ValueChanged += this.numOverTimeHours_ValueChanged;
            }
        }


        /// <summary>
        /// Inverse of SetHoursValue: the To time is set to From plus the overtime hours, for
        /// example 08:00 plus 2.5 gives 10:30.
        /// </summary>
        private void SetTimeValue()
        {
            // With the time panel hidden, the hours can be edited without touching the time
            // fields.
            if (this.chkShowTime.IsChecked == false) return;

            this.numToHour.ValueChanged -= this.numToHour_ValueChanged;
            this.numToMinute.ValueChanged -= this.numToMinute_ValueChanged;

            DateTime dtFrom = new DateTime(2100, 1, 1, Convert.ToInt32(numFromHour.Value), Convert.ToInt32(numFromMinute.Value), 0);
            DateTime dtTo = dtFrom.AddHours(this.numOverTimeHours.ValueDefault(null));

            // Only hour and minute are taken from the sum, so a result past midnight lands on the
            // next day's clock time.
            this.numToHour.Value = dtTo.Hour;
            this.numToMinute.Value = dtTo.Minute;

            this.numToHour.ValueChanged += this.numToHour_ValueChanged;
            this.numToMinute.ValueChanged += this.numToMinute_ValueChanged;
        }


        /// <summary>
        /// Saves the entry for the picked date and closes the window; any failure is logged and
        /// leaves the window open.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a picked date nothing is saved and the window stays open.
                if (this.dtiManualDate.SelectedDate == null) return;

                DateTime date = (DateTime)this.dtiManualDate.SelectedDate;
                DateTime dtFrom;
                DateTime dtTo;

                if (this.chkShowTime.IsChecked == true)
                {
                    dtFrom = new DateTime(((DateTime)this.dtiManualDate.SelectedDate).Year, date.Month, date.Day, Convert.ToInt32(numFromHour.Value), Convert.ToInt32(numFromMinute.Value), 0);
                    dtTo = new DateTime(((DateTime)this.dtiManualDate.SelectedDate).Year, date.Month, date.Day, Convert.ToInt32(numToHour.Value), Convert.ToInt32(numToMinute.Value), 0);
                }
                else
                {
                    // Without times both ends sit at midnight, which Window_Loaded later reads as
                    // "no time given".
                    dtFrom = new DateTime(((DateTime)this.dtiManualDate.SelectedDate).Year, date.Month, date.Day, 0, 0, 0);
                    dtTo = new DateTime(((DateTime)this.dtiManualDate.SelectedDate).Year, date.Month, date.Day, 0, 0, 0);
                }

                EvroLor.Utils.CalendarEntry selected = null;

                if (this.entry != null)
                {
                    selected = entry;
                }
                else
                {
                    selected = new EvroLor.Utils.CalendarEntry { EntryStart = (DateTime)this.dtiManualDate.SelectedDate, EntryEnd = (DateTime)this.dtiManualDate.SelectedDate, Comment = "" };
                }

                // The computed times replace those of an existing entry as well as those of a new
                // one.
                selected.EntryStart = dtFrom;
                selected.EntryEnd = dtTo;
                selected.User = mitarbeiter.AbsUser;
                selected.UserID = selected.User.ID;


                // Wir suchen den passenden Kalendereintragstyp raus
                EvroLor.Utils.CalendarEntryType selectedType = null;

                // Zero or positive hours count as overtime made, negative hours as overtime taken.
                if (this.numOverTimeHours.Value >= 0)
                {
                    selectedType = Facade.Instance.GetCalendarEntrysOfClass("OVERTIME_MADE");
                }
                else
                {
                    selectedType = Facade.Instance.GetCalendarEntrysOfClass("OVERTIME_TAKEN");
                }

                // If the type cannot be found the save stops here, isSaved stays false and the
                // window stays open.
                if (selectedType == null)
                {
                    EvroLor.Utils.Data.BL.AppLogManager.Important("Overtime Type nicht gefunden", EvroLor.Utils.LogAppModul.Undefined);
                    return;
                }

                selected.Type = selectedType;
                // Stored as minutes: 1.5 hours gives 90, and -2.25 hours gives -135.
                selected.OverTime = Convert.ToInt32(this.numOverTimeHours.Value * 60);

                selected.Comment = this.txtComment.Text;

                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    string returnText = "";
                    // The returned ID is written back before the second call, so "APPROVAL" is
                    // sent with the ID from "CREATE".
                    selected.ID = Facade.Instance.SetCalendarEntry(selected, "CREATE", ref returnText, true, false);

                    // Waits 250 milliseconds between the two submissions while the wait cursor is
                    // shown.
                    System.Threading.Thread.Sleep(250);

                    string returnText2 = "";
                    selected.ID = Facade.Instance.SetCalendarEntry(selected, "APPROVAL", ref returnText2, true, false);
                }


                this.isSaved = true;
                this.Close();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// The four From/To handlers all route to SetHoursValue.
        /// </summary>
        private void numFromHour_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetHoursValue();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        private void numFromMinute_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetHoursValue();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        private void numToHour_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetHoursValue();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        private void numToMinute_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetHoursValue();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Editing the hours moves the To time through SetTimeValue.
        /// </summary>
        private void numOverTimeHours_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetTimeValue();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        private void dtiManualDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void txtComment_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Click fires on user toggling, not when IsChecked is set in code, which is why
        /// Window_Loaded calls SetPanelOfTime itself.
        /// </summary>
        private void chkShowTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetPanelOfTime();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Fills the controls from an existing entry; for a new entry only the title is cleared.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.entry != null)
                {
                    if (this.entry.User != null)
                    {
                        this.Title = this.entry.User.UserFullName;
                    }
                    else
                    {
                        this.Title = "";
                    }

                    this.dtiManualDate.SelectedDate = this.entry.EntryStart;

                    // Overtime taken is shown with a negative sign: 90 stored minutes appear as
                    // -1.5 hours.
                    if (this.entry.Type.CalClass == "OVERTIME_TAKEN")
                    {
                        this.numOverTimeHours.Value = this.entry.OverTimeMinutes / 60.0 * -1;
                    }
                    else
                    {
                        this.numOverTimeHours.Value = this.entry.OverTimeMinutes / 60.0;
                    }

                    // Both ends at midnight mean the entry was saved without times, so the time
                    // panel starts hidden.
                    if (this.entry.EntryStart.Hour == 0 && this.entry.EntryStart.Minute == 0 &&
                        this.entry.EntryEnd.Hour == 0 && this.entry.EntryEnd.Minute == 0)
                    {
                        this.chkShowTime.IsChecked = false;
                    }
                    else
                    {
                        // The time handlers are detached during the assignments below, so the
                        // loaded hours and their sign are kept.
                        this.chkShowTime.IsChecked = true;

                        this.numFromHour.ValueChanged -= this.numFromHour_ValueChanged;
                        this.numFromMinute.ValueChanged -= this.numFromMinute_ValueChanged;
                        this.numToHour.ValueChanged -= this.numToHour_ValueChanged;
                        this.numToMinute.ValueChanged -= this.numToMinute_ValueChanged;

                        this.numFromHour.Value = this.entry.EntryStart.Hour;
                        this.numFromMinute.Value = this.entry.EntryStart.Minute;
                        this.numToHour.Value = this.entry.EntryEnd.Hour;
                        this.numToMinute.Value = this.entry.EntryEnd.Minute;

                        this.numFromHour.ValueChanged += this.numFromHour_ValueChanged;
                        this.numFromMinute.ValueChanged += this.numFromMinute_ValueChanged;
                        this.numToHour.ValueChanged += this.numToHour_ValueChanged;
                        this.numToMinute.ValueChanged += this.numToMinute_ValueChanged;
                    }

                    // Copied last so the comment appears for the entry being edited.
                    this.txtComment.Text = this.entry.Comment;
                }
                else
                {
                    this.Title = "";
                }

                // Applies the checkbox state set above to the panel, since setting IsChecked in
                // code does not raise Click.
                this.SetPanelOfTime();

                Core.WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Undefined);
            }
        }
    }
}
