/*
 * Shows and edits one employee's vacation data inside the employee window: the yearly entitlement,
 * additional leave, entry and retirement dates, the default leave expiry date, and a list of
 * vacation years with overtime figures. SetUIDataTab fills the controls. It calls GetUrlaubsDaten
 * and SetVerfalsDatum, and for a stored employee also LoadRemainingLeave, which rebuilds the year
 * list and then decides whether the apply-to-all-years button stays enabled. Change handlers raise
 * private and public flags, and SaveUrlaubsDaten reads them to decide which user settings to write
 * back through the business facade. All members share the owning WndMitarbeiter's
 * SpeichernMitarbeiter: its AbsUser record and its listUserVacationData collection, which the year
 * list is bound to. The year commands open dialogs and reload that list afterwards, and several of
 * them act on the year last selected in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using QuavaTor.Businnes;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using Evrolor.WPF.Controls;
using EvroLor.UserManagement;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Common;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabBenutzerUrlaubsdaten.xaml
    /// </summary>
    public partial class TabBenutzerUrlaubsdaten : UserControl
    {
        /// <summary>
        /// Application main window; this class reads it only for the logged-in user's special-leave
        /// right when a year is edited.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Employee window that hosts this tab; nearly every member reads the employee record and
        /// the year collection through it.
        /// </summary>
        private WndMitarbeiter mitarbeiterWindow;

        /// <summary>
        /// Dialog last opened for a new or selected year; kept in a public field so other code can
        /// reach it after ShowDialog returns.
        /// </summary>
        public WndMitarbeiterInformationen fensterMitarbeiterInformationen;
        /// <summary>
        /// Year of the row selected in the year list, or 0 when nothing is selected; set by
        /// lstRemainingLeave_SelectionChanged and used by the edit, delete, print and overtime
        /// actions.
        /// </summary>
        private int year;
        /// <summary>
        /// Result of the delete rules evaluated on each selection change; DeleteYear_CanExecute
        /// only reports it.
        /// </summary>
        private bool isEnableDeleteButton;
        /// <summary>
        /// Becomes true on the first GetUrlaubsDaten call; after that the entitlement controls are
        /// not reloaded from the facade and only the relative label is recomputed.
        /// </summary>
        public bool isUrlaubsDatenLoaded = false;
        /// <summary>
        /// Set whenever an entitlement value changes and cleared once in UserControl_Loaded; public
        /// so the hosting window can read it.
        /// </summary>
        public bool isUrlaubsDatenChenged = false;
        /// <summary>
        /// Set by a new entry-date selection and cleared in UserControl_Loaded.
        /// </summary>
        public bool isChangedEntryDate = false;
        /// <summary>
        /// Set by a new retirement-date selection and cleared in UserControl_Loaded.
        /// </summary>
        public bool isChangedRetirementDate = false;
        /// <summary>
        /// Gates the write of the fixed entitlement in SaveUrlaubsDaten; the two relative modes
        /// save without checking it.
        /// </summary>
        private bool numAnnualLeave_IsChanged = false;
        /// <summary>
        /// Gates the write of the additional-leave amount and its text in SaveUrlaubsDaten.
        /// </summary>
        private bool isZusatzurlaubChanged = false;
        /// <summary>
        /// Makes UserControl_Loaded do its work only once, even though WPF can raise Loaded again
        /// when the tab is shown again.
        /// </summary>
        private bool isLoaded = false;

        public bool loaded = false;

        /// <summary>
        /// Initialisiert die Klasse <see cref="TabBenutzerUrlaubsdaten"/>.
        /// </summary>
        public TabBenutzerUrlaubsdaten()
        {
            try
            {
                InitializeComponent();

                // The cast yields null when the main window is of another type.
                mainWindow = Application.Current.MainWindow as MainWindow;

                // Takes the WndMitarbeiter among the open windows; if there are several, the last
                // one enumerated wins, and if there are none the field stays null.
                foreach (Window window in Application.Current.Windows.OfType<WndMitarbeiter>())
                {
                    this.mitarbeiterWindow = (WndMitarbeiter)window;
                }
            }
            catch (Exception ex)
            {
                // Any failure during construction is logged, so the control can still exist with
                // some fields left unset.
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Returns early in the designer, so nothing else in the handler runs at design
                // time.
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    return;
                
                Visibility visibility = this.Visibility;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }
        /// <summary>
        /// Diagnostic aid: with Shift and Ctrl both held, a click shows the name of this class in a
        /// message box.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var isShiftKeyPressed = Keyboard.IsKeyDown(Key.LeftShift)
          || Keyboard.IsKeyDown(Key.RightShift);
            var isCtrlKeyPressed = Keyboard.IsKeyDown(Key.LeftCtrl)
          || Keyboard.IsKeyDown(Key.RightCtrl);

            // Every click is written to the console with the modifier state, whether or not the
            // message box appears.
            System.Console.WriteLine($"UserControl_MouseDown {e}, Shift:{isShiftKeyPressed} ctrl:{isCtrlKeyPressed}");
            if (isShiftKeyPressed && isCtrlKeyPressed)
            {
                MessageBox.Show(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, "Modul");
            }
        }

        /// <summary>
        /// Set verfalsdatum on ui
        /// </summary>
        private void SetVerfalsDatum()
        {
            // The local year hides the field of the same name; here it is always the current
            // calendar year.
            int year = DateTime.Today.Year;

            // Only the month and day of the stored default are used, and they are moved into next
            // year. For a current year Y, the picker shows year Y+1. A stored year of 2200 or
            // later is shown as an empty picker, the same as a missing value.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultVacationExpiryDate != null && mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultVacationExpiryDate.Value.Year < 2200)
                this.dayPicker.Value = new DateTime(year + 1, mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultVacationExpiryDate.Value.Month, mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultVacationExpiryDate.Value.Day);
            else
                this.dayPicker.Value = null;

            // A new employee (ID 0) has no stored years yet, so both apply-to-all-years buttons
            // are turned off.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID == 0)
            {
                this.btnApplyAnnualLeaveToAllYears.IsEnabled = false;
                this.btnApplyExpiryDateToAllYears.IsEnabled = false;
            }

            // The global default expiry is read as text so that a new employee can be preset from
            // it below.
            var globalDefaultExpirDate = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubVerfalldatum.Description());

            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID == 0)
            {
                // The text "00-00" means no global default, and the picker is cleared. Any other
                // value is joined with the year as year-month-day, so "03-31" would give that day
                // in the current year. Unlike the stored-default case above, this uses the current
                // year, not next year.
                if (globalDefaultExpirDate != "00-00")
                {
                    DateTime date = DateTime.Parse(DateTime.Now.Year.ToString() + "-" + globalDefaultExpirDate + "T00:00:00");

                    this.dayPicker.Value = date;
                }
                else
                {
                    this.dayPicker.Value = null;
                }
            }
        }

        /// <summary>
        /// Setzt die Datens für das Tab URlaubes 
        /// </summary>
        public void SetUIDataTab()
        {
            // Detaching the list first lets the collection be replaced below without the view
            // holding the old one.
            this.lstRemainingLeave.ItemsSource = null;

            // An entry year of 1900 or earlier counts as no entry date, so the picker is left
            // empty and its calendar may start from the first year allowed here.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate.Year <= 1900)
            {
                dtiDateOfEntry.SelectedDate = null;
                dtiDateOfEntry.DisplayDateStart = new DateTime(1900, 1, 1, 0, 0, 0);
            }
            else
            {
                // A date the user has already picked is kept; the stored entry date fills the
                // picker only when it is empty.
                if (!dtiDateOfEntry.SelectedDate.HasValue)
                {
                    dtiDateOfEntry.SelectedDate = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate;
                }

                // The calendar cannot show days before the selected entry date.
                dtiDateOfEntry.DisplayDateStart = dtiDateOfEntry.SelectedDate;
            }
            // Upper bound of the entry-date calendar, whichever branch ran.
            this.dtiDateOfEntry.DisplayDateEnd = new DateTime(2100, 12, 31, 23, 59, 59);

            // Equal entry and retirement dates are treated as no retirement date.
            if(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate == mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate)
            {
                this.dtiDateOfExpiration.SelectedDate = null;
            }

            // Only an empty expiration picker is refilled, so a date the user has chosen survives
            // a refresh.
            if (!dtiDateOfExpiration.SelectedDate.HasValue)
            {
                // After the user has cleared the picker, the record is set to the first day of
                // year 2200 instead of being refilled. That is the value the branch below shows as
                // empty.
                if(!dtiDateOfExpiration.IsDeletedClicked)
                {
                    // A retirement year of exactly 2200, or of 1900 and earlier, is shown as an
                    // empty picker.
                    if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate.Year == 2200)
                    {
                        dtiDateOfExpiration.SelectedDate = null;
                    }
                    else if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate.Year <= 1900)
                    {
                        dtiDateOfExpiration.SelectedDate = null;
                    }
                    else
                    {
                        dtiDateOfExpiration.SelectedDate = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate;
                    }
                }
                else
                {
                    mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate = new DateTime(2200, 1, 1);
                }

            }
            // A new employee never shows a retirement date, whatever the earlier steps set.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID == 0)
            {
                dtiDateOfExpiration.SelectedDate = null;
            }

            // GetUrlaubsDaten has to run before SetVerfalsDatum and LoadRemainingLeave. On the
            // first call it chooses which entitlement panel is visible, and it always recomputes
            // the relative-days label.
            this.GetUrlaubsDaten();
            this.SetVerfalsDatum();

            // A fresh collection replaces the shared one, so code holding the previous instance no
            // longer sees updates.
            mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData = new ObservableCollection<VacationYearStatisticsVM>();

            // Years are loaded only for a stored employee; a new one keeps an empty list.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID > 0)
            {
                this.LoadRemainingLeave();
            }

            // The list is bound again only after it has been filled, so loading does not update
            // the view row by row.
            this.lstRemainingLeave.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData;
        }

        private void ShowUrlaubtageRealtivInfoLabel()
        {
            // Until the entitlement controls have been loaded, the labels are blanked, because
            // their values would be defaults.
            if(!isUrlaubsDatenLoaded)
            {
                this.txtUrlaubtageRealtiv.Text = "";
                this.txtUrlaubStundenRealtiv.Text = "";

                return;
            }

            var userId = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID;
            // The label always covers the whole current calendar year, from the first of month 1
            // to day 31 of month 12, not the employee's own period.
            var dateOfEntry = new DateTime(DateTime.Now.Year, 1, 1);
            var dateOfExpiration = new DateTime(DateTime.Now.Year, 12, 31);
            // Stays 0 in fixed mode, where neither facade call below is made.
            decimal calculatedAnnualLeave = 0;

            var globalParameter = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnung.Description());

            // Setting "1" counts the entitlement in days and passes the day count with no hour
            // count. Setting "2" counts it in hours and does the reverse. The facade works out how
            // much of that entitlement falls in the current year.
            if (globalParameter == "1")
            {
                // The control values are read as double and then converted, so a fractional count
                // such as 5.7 reaches the facade as 5.
                calculatedAnnualLeave = QuavaTor.Businnes.Facade.Instance.GetCalculatedAnnualLeave(userId, dateOfEntry, dateOfExpiration, (decimal)(double)this.numAnnualLeaveBeiTagen.Value, (int)(double)numTagenAnzahl.Value, null);
            }
            else if (globalParameter == "2")
            {
                calculatedAnnualLeave = QuavaTor.Businnes.Facade.Instance.GetCalculatedAnnualLeave(userId, dateOfEntry, dateOfExpiration, (decimal)(double)this.numAnnualLeaveBeiStunden.Value, null, (int)(double)numStundenAnzahl.Value);
            }

            // Both labels get the same text; only the panel for the active mode is visible.
            this.txtUrlaubtageRealtiv.Text = string.Format(SuiteI18N.Res("DialogMitarbeiterTab2AktuelleTageLabel"), DateTime.Now.Year.ToString(), calculatedAnnualLeave.ToString());
            this.txtUrlaubStundenRealtiv.Text = string.Format(SuiteI18N.Res("DialogMitarbeiterTab2AktuelleTageLabel"), DateTime.Now.Year.ToString(), calculatedAnnualLeave.ToString());
        }
        /// <summary>
        /// Get UrlaubsDaten for UI
        /// </summary>
        public void GetUrlaubsDaten()
        {
            // All loading happens only on the first call; later calls go straight to the label
            // refresh at the end.
            if (!isUrlaubsDatenLoaded)
            {
                // Global setting "1" selects days-relative mode, "2" selects hours-relative mode,
                // and anything else, including an empty value, selects fixed mode.
                var setting = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnung.Description());
                var userId = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID;

                // Each mode shows its own panel and fills only its own controls; the other panels
                // keep whatever values they had.
                if (setting == "1")
                {
                    this.stackPanelUrlaubFixed.Visibility = Visibility.Collapsed;
                    this.stackPanelUrlaubTagenRealtiv.Visibility = Visibility.Visible;
                    this.stackPanelUrlaubStundenRealtiv.Visibility = Visibility.Collapsed;

                    // A new employee (ID 0) has no user settings yet, so the controls are preset
                    // from global parameters.
                    if (userId == 0)
                    {
                        double res;

                        // Global numbers are parsed with the invariant culture, so a decimal point
                        // is expected whatever the UI language. If the days value is missing or
                        // invalid, the general entitlement is tried next, and 0 is used last.
                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnungTag.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out res))
                        {
                            this.numAnnualLeaveBeiTagen.Value = res;
                        }
                        else if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubAnspruch.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out res))
                        {
                            this.numAnnualLeaveBeiTagen.Value = res;
                        }
                        else
                        {
                            this.numAnnualLeaveBeiTagen.Value = 0;
                        }

                        int tagesAnzahl;
                        // A missing or invalid global day count falls back to 5.
                        if (int.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnungTagAnzahl.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out tagesAnzahl))
                        {
                            this.numTagenAnzahl.Value = tagesAnzahl;
                        }
                        else
                        {
                            this.numTagenAnzahl.Value = 5;
                        }
                    }
                    else 
                    {
                        double res;

                        // Per-user settings are parsed with the current culture, which is the
                        // culture SaveUrlaubsDaten uses when it writes them with ToString.
                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeave), out res))
                        {
                            this.numAnnualLeaveBeiTagen.Value = res;
                        }
                        else
                        {
                            // With no stored per-user value, the facade's default annual leave for
                            // this employee is shown instead.
                            this.numAnnualLeaveBeiTagen.Value = (double)QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                        }

                        int tagesAnzahl;
                        // A missing or invalid per-user day count also falls back to 5.
                        if(int.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlTag), out tagesAnzahl))
                        {
                            this.numTagenAnzahl.Value = tagesAnzahl;
                        }
                        else
                        {
                            this.numTagenAnzahl.Value = 5;
                        }
                    }
                }
                else if(setting == "2")
                {
                    // Hours mode mirrors days mode, but uses the hours parameters and the hours
                    // controls.
                    this.stackPanelUrlaubFixed.Visibility = Visibility.Collapsed;
                    this.stackPanelUrlaubTagenRealtiv.Visibility = Visibility.Collapsed;
                    this.stackPanelUrlaubStundenRealtiv.Visibility = Visibility.Visible;

                    if (userId == 0)
                    {
                        double res;

                        // The global hours value goes through the same fallback chain: the hours
                        // parameter, then the general entitlement, then 0.
                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnungStd.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out res))
                        {
                            this.numAnnualLeaveBeiStunden.Value = res;
                        }
                        else if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubAnspruch.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out res))
                        {
                            this.numAnnualLeaveBeiStunden.Value = res;
                        }
                        else
                        {
                            this.numAnnualLeaveBeiStunden.Value = 0;
                        }

                        int stundenAnzahl;
                        if (int.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnungStdAnzahl.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out stundenAnzahl))
                        {
                            this.numStundenAnzahl.Value = stundenAnzahl;
                        }
                        else
                        {
                            // A missing or invalid global hour count falls back to 40.
                            this.numStundenAnzahl.Value = 40;
                        }
                    }
                    else
                    {
                        double res;

                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeave), out res))
                        {
                            this.numAnnualLeaveBeiStunden.Value = res;
                        }
                        else
                        {
                            this.numAnnualLeaveBeiStunden.Value = (double)QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                        }

                        int stundenAnzahl;
                        if (int.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlStd), out stundenAnzahl))
                        {
                            this.numStundenAnzahl.Value = stundenAnzahl;
                        }
                        else
                        {
                            // A missing or invalid per-user hour count also falls back to 40.
                            this.numStundenAnzahl.Value = 40;
                        }
                    }
                }
                else
                {
                    // Fixed mode has a single entitlement value and no count control.
                    this.stackPanelUrlaubFixed.Visibility = Visibility.Visible;
                    this.stackPanelUrlaubTagenRealtiv.Visibility = Visibility.Collapsed;
                    this.stackPanelUrlaubStundenRealtiv.Visibility = Visibility.Collapsed;

                    if (userId == 0)
                    {
                        double res;

                        // For a new employee only the general global entitlement is used, with 0
                        // as the fallback.
                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubAnspruch.Description()), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out res))
                        {
                            this.numAnnualLeave.Value = res;
                        }
                        else
                        {
                            this.numAnnualLeave.Value = 0;
                        }
                    }
                    else 
                    { 
                        double res;

                        // A stored employee shows the saved value, or the facade's default annual
                        // leave if there is none.
                        if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeave), out res))
                        {
                            this.numAnnualLeave.Value = res;
                        }
                        else
                        {
                            this.numAnnualLeave.Value = (double)QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                        }
                    }
                }

                // Get ZusatzUrlaub
                if (double.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeaveZusatz), out double result2))
                {
                    // Additional leave is loaded in every mode and also for a new employee; an
                    // unreadable value shows 0.
                    this.numZusatzurlaub.Value = result2;
                }
                else
                {
                    this.numZusatzurlaub.Value = 0;
                }

                // Setting this text raises TextChanged, which marks the additional leave as
                // changed.
                this.txtZusatzurlaub.Text = QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.VactionLeaveZusatzText);
            }

            // The flag is set before the label refresh below. ShowUrlaubtageRealtivInfoLabel
            // returns early while it is false, so the relative label is computed once here and not
            // for each control value set during loading.
            // Setting the control values above raises ValueChanged, which marks the fixed
            // entitlement as changed. Resetting the flag here keeps a plain load from being
            // written back by SaveUrlaubsDaten.
            if (!isUrlaubsDatenLoaded)
                numAnnualLeave_IsChanged = false;
            isUrlaubsDatenLoaded = true;

            // Runs on every call, so later refreshes from SetUIDataTab still update the relative
            // label.
            ShowUrlaubtageRealtivInfoLabel();
        }

        /// <summary>
        /// Speichern UrlaubsDaten
        /// </summary>
        public void SaveUrlaubsDaten()
        {
            // The mode is read again here instead of being cached, so a save follows the current
            // global setting.
            var setting = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubBerechnung.Description());
            var userId = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID;

            // The relative modes write all three settings on every save. The count of the unused
            // unit is written as an empty string, so only one count is stored at a time.
            if (setting == "1")
            {
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeave.ToString(), this.numAnnualLeaveBeiTagen.Value.ToString());
                // The count is truncated to an integer before it is stored, so 5.7 is saved as
                // "5".
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlTag.ToString(), ((int)(double)this.numTagenAnzahl.Value).ToString());
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlStd.ToString(), "");
            }
            else if (setting == "2")
            {
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeave.ToString(), this.numAnnualLeaveBeiStunden.Value.ToString());
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlTag.ToString(), "");
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlStd.ToString(), ((int)(double)this.numStundenAnzahl.Value).ToString());
            }
            else
            {
                // Fixed mode writes only after a change and then clears both counts. The flag is
                // reset after the write, so a second save without edits writes nothing.
                if (numAnnualLeave_IsChanged)
                {
                    QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeave.ToString(), this.numAnnualLeave.Value.ToString());
                    QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlTag.ToString(), "");
                    QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveAnzahlStd.ToString(), "");

                    numAnnualLeave_IsChanged = false;
                }
            }

            // Additional leave and its text are written together, and only after one of them has
            // been marked as changed.
            if (isZusatzurlaubChanged)
            {
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveZusatz.ToString(), this.numZusatzurlaub.Value.ToString());
                QuavaTor.Businnes.Facade.Instance.SetUserSettings(userId, UserSettingsEnum.VactionLeaveZusatzText.ToString(), this.txtZusatzurlaub.Text);

                isZusatzurlaubChanged = false;
            }
        }

        /// <summary>
        /// Macht einen Button des Werts abhängig vom Datum
        /// </summary>
        private void SetJahresUrlaubStartDatum()
        {
            // The button starts enabled and is turned off below only when the computed range is a
            // single instant.
            btnApplyAnnualLeaveToAllYears.IsEnabled = true;

            int startYear;
            int endYear;

            // With no listed years, the range runs from the current year to 2100. With one year,
            // it is that year alone. Otherwise it runs from the first to the last listed year,
            // which assumes the facade returned the years in ascending order.
            if (mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData.Count == 0)
            {
                startYear = DateTime.Now.Year;
                endYear = 2100;
            }
            else if (mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData.Count == 1)
            {
                startYear = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData[0].YearNumber;
                endYear = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData[0].YearNumber;
            }
            else
            {
                startYear = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData[0].YearNumber;
                endYear = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData[mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData.Count - 1].YearNumber;
            }

            DateTime compareDateFrom = new DateTime(startYear, 1, 1, 0, 0, 0);
            DateTime compareDateTo = new DateTime(endYear, 12, 31, 23, 59, 59);

            // The start moves forward to the global start date or to the entry date, whichever is
            // later.
            if (GlobalCache.Instance.GlobalStartDatum != null && GlobalCache.Instance.GlobalStartDatum > compareDateFrom)
            {
                compareDateFrom = (DateTime)GlobalCache.Instance.GlobalStartDatum;
            }

            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate > compareDateFrom)
            {
                compareDateFrom = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate;
            }

            // The end moves up to the global start date if that date is later still.
            if (GlobalCache.Instance.GlobalStartDatum != null && GlobalCache.Instance.GlobalStartDatum > compareDateTo)
            {
                compareDateTo = (DateTime)GlobalCache.Instance.GlobalStartDatum;
            }

            // The end moves back to the retirement date if that is earlier.
            if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate < compareDateTo)
            {
                compareDateTo = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate;
            }

            // Only an exact match disables the button; a start that ends up after the end leaves
            // it enabled.
            if (compareDateFrom == compareDateTo)
            {
                btnApplyAnnualLeaveToAllYears.IsEnabled = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first Loaded event resets the flags below.
                if (isLoaded) return;

                // Clearing these flags here means that only changes made after the first load
                // count as user edits.
                mitarbeiterWindow.NeedUpdateShadowTable = false;
                isChangedEntryDate = false;
                isChangedRetirementDate = false;


                // The help text resource takes a line break as its format argument.
                this.JahresUralubHelpText.ToolTip = string.Format(SuiteI18N.Res("DialogMitarbeiterTab2UrlaubsdatenHilfeText"), Environment.NewLine);
                isUrlaubsDatenChenged = false;
                isZusatzurlaubChanged = false;

                isLoaded = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Rebuilds the shared year collection from the facade, one statistics entry per year, and
        /// then recomputes whether the apply-to-all-years button stays enabled.
        /// </summary>
        public void LoadRemainingLeave()
        {
            // The selection handler is detached so that clearing the list and resetting the
            // selection do not run its facade calls. Because of this, the stored year and the
            // delete state keep their previous values.
            this.lstRemainingLeave.SelectionChanged -= this.lstRemainingLeave_SelectionChanged;

            mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData.Clear();
            this.lstRemainingLeave.SelectedItem = null;
            var listYears = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
            foreach (var year in listYears)
            {
                // Years before the global start date are hidden unless showing earlier periods is
                // turned on. Without a global start date every year is shown.
                if(GlobalCache.Instance.GlobalStartDatum != null && !GlobalCache.Instance.FrueherPeriodAnzeigen)
                {
                    if(year < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                    {
                        continue;
                    }
                }
                // One facade request is made per listed year.
                var vacationdata = QuavaTor.Businnes.Facade.Instance.GetVacationYearStatisticsForUserWithID((mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID), year);
                mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData.Add(vacationdata);
            }

            this.lstRemainingLeave.SelectionChanged += this.lstRemainingLeave_SelectionChanged;
            

            // Has to run after the list is filled, because it reads the first and last entries.
            this.SetJahresUrlaubStartDatum();
        }

        private void dtiDateOfEntry_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // An entry-date change marks the hosting window's shadow table for an update.
                isChangedEntryDate = true;
                mitarbeiterWindow.NeedUpdateShadowTable = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void dtiDateOfExpiration_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A retirement-date change is reported to the hosting window and to the
                // information tab as well, so both know offline data has changed.
                mitarbeiterWindow._expDateChanged = true;
                isChangedRetirementDate = true;
                mitarbeiterWindow.tabBenutzerInformation.isOffLineDataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void toolsNewYearData_ListUserIsSet(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the new-year panel and enables again every button and tab that
                // NewYear_Executed disabled, before looking at the chosen year.
                this.toolsNewYearData.Visibility = Visibility.Collapsed;

                this.mitarbeiterWindow.btnUebernehmen.IsEnabled = true;
                this.mitarbeiterWindow.btnSpeichern.IsEnabled = true;
                this.mitarbeiterWindow.btnAbbrechen.IsEnabled = true;

                this.mitarbeiterWindow.tabInformationen.IsEnabled = true;
                this.mitarbeiterWindow.tabAbhangigkeiten.IsEnabled = true;
                this.mitarbeiterWindow.tabBerachtigungen.IsEnabled = true;
                this.mitarbeiterWindow.tabDatenfelder.IsEnabled = true;
                this.mitarbeiterWindow.tabMemo.IsEnabled = true;

                // A year of 0 or less means no year was chosen; the window is unlocked, but
                // nothing is created.
                if (this.toolsNewYearData.Year > 0)
                {
                    // The true argument opens the dialog for a new year.
                    this.fensterMitarbeiterInformationen = new WndMitarbeiterInformationen(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, this.toolsNewYearData.Year, true);

                    // If the dialog reports that it cannot be used, it is not shown and the list
                    // is not reloaded.
                    if (!this.fensterMitarbeiterInformationen.IsDialogCorrect)
                    {
                        return;
                    }

                    this.fensterMitarbeiterInformationen.Owner = Window.GetWindow(this);
                    this.fensterMitarbeiterInformationen.ShowDialog();

                    // After the dialog closes, the year list is rebuilt in the same detach, refill
                    // and reattach order as in SetUIDataTab.
                    this.lstRemainingLeave.ItemsSource = null;

                    mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData = new ObservableCollection<VacationYearStatisticsVM>();

                    if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID > 0)
                    {
                        this.LoadRemainingLeave();
                    }

                    this.lstRemainingLeave.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void NewYear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding a year is always offered; the limits are applied when the panel opens.
            e.CanExecute = true;
        }

        private void NewYear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                // The proposal starts from the current year and is raised to the highest listed
                // year.
                int year = DateTime.Now.Year;

                // While the new-year panel is open, the window's save buttons and the other tabs
                // are disabled, so the year has to be confirmed or cancelled first.
                this.toolsNewYearData.Visibility = Visibility.Visible;

                this.mitarbeiterWindow.btnUebernehmen.IsEnabled = false;
                this.mitarbeiterWindow.btnSpeichern.IsEnabled = false;
                this.mitarbeiterWindow.btnAbbrechen.IsEnabled = false;

                this.mitarbeiterWindow.tabInformationen.IsEnabled = false;
                this.mitarbeiterWindow.tabAbhangigkeiten.IsEnabled = false;
                this.mitarbeiterWindow.tabBerachtigungen.IsEnabled = false;
                this.mitarbeiterWindow.tabDatenfelder.IsEnabled = false;
                this.mitarbeiterWindow.tabMemo.IsEnabled = false;

                foreach (VacationYearStatisticsVM vacationYear in mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData)
                {
                    if (vacationYear.YearNumber > year)
                    {
                        year = vacationYear.YearNumber;
                    }
                }

                // The next year after the current and listed years is proposed. With years up to
                // 2025 in a current year of 2024, the proposal is 2026.
                year++;
                this.toolsNewYearData.numericUpDownYear.Value = year;

                // An entry date of exactly the first day of 1900 counts as unset, so the lower
                // limit comes from the global start date, or is 2000 when there is none.
                if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate.Year == 1900 && mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate.Month == 1 && mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate.Day == 1)
                {
                    if (GlobalCache.Instance.GlobalStartDatum != null)
                    {
                        this.toolsNewYearData.numericUpDownYear.MinValue = GlobalCache.Instance.GlobalStartDatum.Value.Year;
                    }
                    else
                    {
                        this.toolsNewYearData.numericUpDownYear.MinValue = 2000;
                    }
                }
                else if (GlobalCache.Instance.GlobalStartDatum != null && GlobalCache.Instance.GlobalStartDatum > mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate)
                {
                    // A global start date later than the entry date raises the lower limit to its
                    // year.
                    this.toolsNewYearData.numericUpDownYear.MinValue = GlobalCache.Instance.GlobalStartDatum.Value.Year;
                }
                else
                {
                    // Otherwise the entry year is the earliest year that may be added.
                    this.toolsNewYearData.numericUpDownYear.MinValue = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryDate.Year;
                }

                // The retirement year is the upper limit; a retirement year of 2200 allows any
                // year up to 2200.
                this.toolsNewYearData.numericUpDownYear.MaxValue = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.RetirementDate.Year;

                // When the proposal is already past the upper limit, the accept button is disabled
                // instead of the value being clamped.
                if (year > this.toolsNewYearData.numericUpDownYear.MaxValue)
                {
                    this.toolsNewYearData.bntUebernehmen.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void EditYear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Editing needs a selected row, because the dialog opens for the stored year
                // field.
                e.CanExecute = this.lstRemainingLeave.SelectedItem != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void EditYear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The dialog gets the logged-in user's special-leave right and false, in contrast
                // to true when a year is created.
                this.fensterMitarbeiterInformationen = new WndMitarbeiterInformationen(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, this.year, this.mainWindow.loggedUser.HatRechteSonderUrlaub, false);
                this.fensterMitarbeiterInformationen.Owner = Window.GetWindow(this);
                var result = this.fensterMitarbeiterInformationen.ShowDialog();

                // Only a positive dialog result refreshes the tab. The entitlement controls are
                // already loaded, so the refresh rereads the dates and the year list but not the
                // entitlement values.
                if (result == true)
                {
                    this.SetUIDataTab();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void DeleteYear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Reports the value computed in lstRemainingLeave_SelectionChanged; nothing is
                // rechecked here.
                e.CanExecute = this.isEnableDeleteButton;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void DeleteYear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Deletes the stored selected year and then reloads the list.
                QuavaTor.Businnes.Facade.Instance.DeleteVacationYear(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, this.year);
                this.LoadRemainingLeave();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void lstRemainingLeave_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView list = (ListView)sender;

                // With no selection the stored year becomes 0, deletion is blocked, and the
                // overtime figures fall back to the current year.
                if (list.SelectedItem == null)
                {
                    
                    this.year = 0;
                    this.isEnableDeleteButton = false;

                    if (QuavaTor.Businnes.Facade.Instance.IsOverTime(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
                    {
                        this.LoadOvertime();
                    }

                    return;
                }

                // The row's year is stored before LoadOvertime runs, because LoadOvertime reads
                // the field for the carry-over.
                VacationYearStatisticsVM currentVacationData = (VacationYearStatisticsVM)list.SelectedItem;
                this.year = currentVacationData.YearNumber;

                // A fresh year list from the facade is used for the first-or-last check below, not
                // the filtered list on screen.
                List<int> listYears = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

                // Overtime figures are refreshed only for employees the facade marks for overtime.
                if (QuavaTor.Businnes.Facade.Instance.IsOverTime(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
                {
                    this.LoadOvertime();
                }

                if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID == 0)
                {
                    this.isEnableDeleteButton = false;
                }
                else
                {
                    bool entryForThisYear = QuavaTor.Businnes.Facade.Instance.YearHasEntriesForUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, this.year);

                    // && binds tighter than ||, so deletion is blocked for year 0, for an empty
                    // list, or for a year that is neither first nor last. With years 2020 to 2022,
                    // selecting 2021 blocks deletion, while 2020 or 2022 can be deleted if they
                    // have no entries.
                    if (this.year == 0 || listYears.Count == 0 || listYears[0] != this.year && listYears[listYears.Count - 1] != this.year)
                    {
                        this.isEnableDeleteButton = false;
                    }
                    else if (entryForThisYear)
                    {
                        this.isEnableDeleteButton = false;
                    }
                    else
                    {
                        this.isEnableDeleteButton = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        /// <summary>
        /// Fills the four overtime labels for the selected year, or for the current year when
        /// nothing is selected; values are rounded to two places and formatted in the current
        /// culture.
        /// </summary>
        private void LoadOvertime()
        {
            CalendarEntryList ovList = new CalendarEntryList();
            DateTime? DateFrom, DateTo;

            // The range runs from the first day of the year to one second before the next year
            // starts, so it covers the whole year.
            if (lstRemainingLeave.SelectedItem != null)
            {
                var selVac = (VacationYearStatisticsVM)lstRemainingLeave.SelectedItem;
                var selYear = selVac.YearNumber;
                var y = selYear;

                DateFrom = new DateTime(y, 1, 1);
                DateTo = new DateTime(y + 1, 1, 1).AddSeconds(-1);
                ovList = QuavaTor.Businnes.Facade.Instance.GetOvertimeEntriesOfUser((this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID), DateFrom.Value, DateTo.Value, false, false, true);

                // The carry-over uses the stored year field, which the selection handler sets just
                // before calling this method.
                var overtimeLeave = QuavaTor.Businnes.Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, this.year);

                // Available hours are the carry-over plus the overtime total of this year's
                // entries. For example, 3.5 carried and 10.25 booked shows 13.75.
                lblAvaliable.Text = Math.Round(overtimeLeave + ovList.TotalOvertimeInHours, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
                lblCarry.Text = Math.Round(overtimeLeave, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                // The unselected branch does the same for the current calendar year.
                DateFrom = new DateTime(DateTime.Now.Year, 1, 1);
                DateTo = new DateTime(DateTime.Now.Year + 1, 1, 1).AddSeconds(-1);
                ovList = QuavaTor.Businnes.Facade.Instance.GetOvertimeEntriesOfUser((this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID), DateFrom.Value, DateTo.Value, false, false, true);

                var overtimeLeave = QuavaTor.Businnes.Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, DateTime.Now.Year);

                lblAvaliable.Text = Math.Round(overtimeLeave + ovList.TotalOvertimeInHours, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
                lblCarry.Text = Math.Round(overtimeLeave, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
            }

            // Hours made and hours taken come from the same entry list in both branches.
            lblTotal.Text = Math.Round(ovList.OvertimeMadeInHours, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
            lblTaken.Text = Math.Round(ovList.OvertimeTakenInHours, 2).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
        }

        private void btnApplyAnnualLeaveToAllYears_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing changes unless the user confirms the recalculation.
                if (MessageBox.Show(string.Format(SuiteI18N.Res("DialogMitarbeiterTab2UrlaubsDatenApplyingNeueBerechnen"), Environment.NewLine), SuiteI18N.Res("DialogAbteilungMsgLeaveJaNeinTitle"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // The hosting window saves the vacation settings first, so the recalculation
                    // works from the stored values.
                    mitarbeiterWindow.SaveUrlaubsDaten(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                    // The fixed entitlement control is stored under year 0, whatever mode is
                    // active.
                    QuavaTor.Businnes.Facade.Instance.SetAnnualLeave(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, 0, (decimal)this.numAnnualLeave.Value, false);

                    // Each year from the global start year on that is not locked is recalculated
                    // and written back. The others keep their values.
                    foreach (var year in QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
                    {
                        if (GlobalCache.Instance.GlobalStartDatum != null)
                        {
                            if (year < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                            {
                                continue;
                            }
                        }

                        if (QuavaTor.Businnes.Facade.Instance.IsLockedYear(year))
                        {
                            continue;
                        }

                        var annualLeave = QuavaTor.Businnes.Facade.Instance.GetCalculatedAnnualLeave(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, year);

                        // The record ends up with the value of the last year processed.
                        mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultAnnualLeave = annualLeave;
                        QuavaTor.Businnes.Facade.Instance.SetAnnualLeave(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, year, annualLeave, false);
                    }

                    // Carried leave is recalculated from the earliest year, but not before the
                    // global start year. Min throws on an empty year list, and the catch below
                    // logs that and skips the rest.
                    var minyear = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID).Min();
                    if (GlobalCache.Instance.GlobalStartDatum != null)
                    {
                        if (minyear < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                        {
                            minyear = GlobalCache.Instance.GlobalStartDatum.Value.Year;
                        }
                    }
                    QuavaTor.Businnes.Facade.Instance.UpdateCarriedLeaveForUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, minyear);

                    // Reloads the year list and then the whole tab, so the new figures and button
                    // states are shown.
                    this.LoadRemainingLeave();
                    this.SetUIDataTab();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void btnApplyExpiryDateToAllYears_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing changes unless the user confirms.
                if (MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgExpirationJaNein"), SuiteI18N.Res("DialogAbteilungMsgExpirationJaNeinTitle"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    DateTime defaultExpiryDate;

                    // An empty picker stores the first day of year 2200 as the default, which
                    // SetVerfalsDatum shows as empty.
                    if (dayPicker.Value == null)
                    {
                        defaultExpiryDate = new DateTime(2200, 1, 1);
                    }
                    else
                    {
                        // The default keeps only month and day, moved into year 1900. The day is
                        // clamped to the month's length, so day 29 of month 2 becomes 28, because
                        // 1900 is not a leap year.
                        defaultExpiryDate = new DateTime(1900, dayPicker.Value.Value.Month, Math.Min(dayPicker.Value.Value.Day, DateTime.DaysInMonth(1900, dayPicker.Value.Value.Month)));
                    }

                    // The default is stored under year 1900.
                    QuavaTor.Businnes.Facade.Instance.SetAnnualLeaveExpiration(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, 1900, defaultExpiryDate);

                    DateTime? expiryDate;

                    // Only years from the global start year on that are not locked get a new
                    // expiry.
                    foreach (var year in QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID))
                    {
                        if (GlobalCache.Instance.GlobalStartDatum != null)
                        {
                            if (year < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                            {
                                continue;
                            }
                        }

                        if (QuavaTor.Businnes.Facade.Instance.IsLockedYear(year))
                        {
                            continue;
                        }

                        // An empty picker clears each year's expiry instead of storing a date.
                        if (dayPicker.Value == null)
                        {
                            expiryDate = null;
                        }
                        else
                        {
                            // Leave of a year expires in the following year. The day is clamped in
                            // that year, so day 29 of month 2 stays 29 only when year+1 is a leap
                            // year.
                            expiryDate = new DateTime(year + 1, dayPicker.Value.Value.Month, Math.Min(dayPicker.Value.Value.Day, DateTime.DaysInMonth(year + 1, dayPicker.Value.Value.Month)));
                        }

                        // The expiry is stored under year+1 as well, matching the date built
                        // above.
                        QuavaTor.Businnes.Facade.Instance.SetAnnualLeaveExpiration(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, year + 1, expiryDate);
                    }

                    // The earliest year is clamped to the global start year, as in the
                    // annual-leave handler; an empty year list throws here and is logged.
                    int minyear = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID).Min();
                    if (GlobalCache.Instance.GlobalStartDatum != null)
                    {
                        if (minyear < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                        {
                            minyear = GlobalCache.Instance.GlobalStartDatum.Value.Year;
                        }
                    }
                    // The record gets the stored default back before SetUIDataTab runs, so
                    // SetVerfalsDatum shows the new value.
                    mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.DefaultVacationExpiryDate = QuavaTor.Businnes.Facade.Instance.GetDefaultVacationExpiryDate(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                    QuavaTor.Businnes.Facade.Instance.UpdateCarriedLeaveForUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, minyear);

                    this.LoadRemainingLeave();
                    this.SetUIDataTab();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void LstRemainingLeave_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same routed command as the edit action, so its CanExecute
            // rule applies too.
            QuavaTor.MWTabs.Tools.CustomCommands.EditYear.Execute(sender, this);
        }

        private void Eintragubersicht_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The overview needs a host window, a stored employee and a selected row; this is
                // the only place in this class that checks the host window for null.
                e.CanExecute = this.mitarbeiterWindow != null && this.mitarbeiterWindow.SpeichernMitarbeiter != null && this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID != 0 && this.lstRemainingLeave.SelectedItem != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void Eintragubersicht_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Uses the year of the selected row directly instead of the stored year field.
                WndEntryOverview window = new WndEntryOverview(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, ((VacationYearStatisticsVM)this.lstRemainingLeave.SelectedItem).YearNumber);
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void JahresubersihtDrucken_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.lstRemainingLeave.SelectedItem != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void JahresubersihtDrucken_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The report dialog is owned by the employee window and uses the stored selected
                // year.
                new BerichtOptionen(this.year, mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, false) { Owner = this.mitarbeiterWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void btnEditOvertime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int y = DateTime.Now.Year;
                // With no selected year, the overtime details open for the current year.
                if (year > 0)
                {
                    y = year;
                }

                new WndOvertimeDetails(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, y) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
            catch (Exception ex)
            {
                 AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void AnnualLeave_DateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any entitlement change marks the fixed entitlement and the additional leave for
                // saving and recomputes the relative label at once.
                numAnnualLeave_IsChanged = true;
                isUrlaubsDatenChenged = true;
                isZusatzurlaubChanged = true;
                ShowUrlaubtageRealtivInfoLabel();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }

        private void txtZusatzurlaub_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Editing the additional-leave text marks the amount and the text for saving
                // together.
                isZusatzurlaubChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.GUI);
            }
        }
    }
}
