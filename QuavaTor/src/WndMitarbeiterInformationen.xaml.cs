/*
 * Shows one employee's leave figures for one year and lets them be edited and saved. Construction
 * loads the year's statistics through Facade, ensures the year records exist, can recalculate
 * annual leave, and fills the name and organisation labels. Window_Loaded puts the next year's
 * expiry date into the picker and renders every figure through FillContents. Each LostFocus
 * handler parses its box with CheckAndGetDecimal, writes the value into the shared
 * userVacationData and renders again. Saving writes the statistics, the next year's expiry date,
 * next year's carried leave and the extra leave, then raises Saved and closes.
 */
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using static EvroLor.Utils.Data.ObjectExtensions;
using static QuavaTor.Services.GUIServices;

namespace QuavaTor
{
    /// <summary>
    /// Mitarbeiterbezogene Informationen anzeigen
    /// </summary>
    public partial class WndMitarbeiterInformationen : Window
    {
        /// <summary>
        /// Shared state for the whole dialog: every edit handler writes into this object and
        /// FillContents reads all displayed figures from it.
        /// </summary>
        public VacationYearStatistics userVacationData { get; set; }



        /// <summary>
        /// Assigned only in Window_Loaded, so reading IsLanguageEditMode before the window has
        /// loaded dereferences null.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Stays 0 when no user is given; the special-leave double-click does nothing in that case,
        /// and the user record is loaded only for ids greater than zero.
        /// </summary>
        private ulong UserId;
        private int selectedYear;
        /// <summary>
        /// Loaded only when the user id is greater than zero; save copies it into
        /// userVacationData.User, whose ID keys the expiry and carried-leave calls.
        /// </summary>
        private AbsenceUser user;

        /// <summary>
        /// Read at construction for selectedYear + 1, pushed into dayPicker on load and refreshed
        /// from the picker on each change and on save.
        /// </summary>
        public DateTime? nextYearExpiryDate { get; set; }



        /// <summary>
        /// Becomes true only when initialisation reaches the label setup without an exception and
        /// without the early return for missing statistics.
        /// </summary>
        public bool IsDialogCorrect;

        //Rechte
        private bool _hatRechteSonderUrlaub;

        /// <summary>
        /// The setter refreshes the controls only while firstload is still true, that is before
        /// Window_Loaded has finished; exceptions are logged and not rethrown.
        /// </summary>
        public decimal AnnualLeave {

            get { return userVacationData.AnnualLeave; }

            set
            {
                try
                {
                    userVacationData.AnnualLeave = value;
                    if (firstload)
                    {
                        FillContents();
                    }

                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
        }
        /// <summary>
        /// Same pattern as AnnualLeave: stores into userVacationData and refreshes only while
        /// firstload is true, logging any exception.
        /// </summary>
        public decimal CarriedLeave
        {
            get { return userVacationData.CarriedLeave; }

            set
            {
                try
                {
                    userVacationData.CarriedLeave = value;
                    if (firstload)
                    {
                        FillContents();
                    }
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// Cleared at the end of Window_Loaded; if loading throws before that line it stays true.
        /// </summary>
        private bool firstload = true;

        /// <summary>
        /// Raised through IsSaved after every save step has succeeded and before the dialog closes;
        /// the event args passed are null.
        /// </summary>
        public event RoutedEventHandler Saved;
        /// <summary>
        /// Set by the extra-leave LostFocus handler even when the entry did not parse; save writes
        /// the extra leave separately only while this is true, then clears it.
        /// </summary>
        private bool isZusatzurlaubChanged = false;
        /// <summary>
        /// Used by CheckAndGetDecimal after commas are turned into dots, so "4,5" and "4.5" both
        /// become 4.5, while "1.000,5" becomes "1.000.5" and is rejected.
        /// </summary>
        private CultureInfo enCulture = new CultureInfo("en-US");



        /// <summary>
        /// Parameterless constructor for the designer; it loads no data, so userVacationData stays
        /// null.
        /// </summary>
        public WndMitarbeiterInformationen()
        {
            try
            {
                InitializeComponent();

                Title = "ONLY FOR WINDOWS FORMS DESIGNER";
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// The rights flag only changes how the special-leave label is styled.
        /// </summary>
        public WndMitarbeiterInformationen(ulong userId, int year, bool hatRechteSonderUrlaub, bool recalculation)
        {
            _hatRechteSonderUrlaub = hatRechteSonderUrlaub;
            WndMitarbeiterInformationenInit(userId, year, recalculation);
        }


        /// <summary>
        /// Compact variant: without recalculation, it hides the leave data and expiry boxes,
        /// collapses both leave rows to zero height and shrinks the window by 425 units to match.
        /// </summary>
        public WndMitarbeiterInformationen(ulong userId, int year)
        {
            WndMitarbeiterInformationenInit(userId, year, false);
            boxDaten.Visibility = Visibility.Collapsed;
            boxVerfallsDatum.Visibility = Visibility.Collapsed;
            rowUrlaubsDaten.Height = new GridLength(0);
            rowUrlaubsNotizen.Height = new GridLength(0);
            Height -= 425;
        }

        public WndMitarbeiterInformationen(ulong userId, int year, bool recalculation)
        {
            WndMitarbeiterInformationenInit(userId, year, recalculation);
        }

        /// <summary>
        /// Shared by the data constructors. The order matters: statistics are loaded, the year
        /// records are ensured, the statistics are loaded again, optionally recalculated, and only
        /// then are the labels and titles filled.
        /// </summary>
        private void WndMitarbeiterInformationenInit(ulong userId, int year, bool recalculation)
        {
            try
            {
                // The wait cursor stays for the whole load and is released when the using block
                // ends, including on the early return.
                using (new WaitCursor())
                {
                    InitializeComponent();

                    UserId = userId;
                    selectedYear = year;
                    userVacationData = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(userId, selectedYear);
                    // The expiry date belongs to the following year, because it limits how long
                    // leave carried out of selectedYear stays valid.
                    nextYearExpiryDate = Facade.Instance.GetLeaveExpiration(userId, selectedYear + 1);



                    // Clamps the ensure call to the global start year; for example, with
                    // selectedYear 2019 and a global start date in 2021, the records are ensured
                    // for 2021.
                    int loadingYear = selectedYear;
                    if (GlobalCache.Instance.GlobalStartDatum.HasValue)
                    {
                        if (GlobalCache.Instance.GlobalStartDatum.Value.Year > loadingYear)
                        {
                            loadingYear = GlobalCache.Instance.GlobalStartDatum.Value.Year;
                        }
                    }
                    //Hier werden nur die Jahre ab GlobalStartDatum mit dazuholen geladen
                    //über GlobalStartDatum könnten die vorherigen Jahre zur Gänze gelöscht werden
                    //darf nicht für das Detailierte holen verwendet werden
                    Facade.Instance.EnsureVacationYearForUser(UserId, loadingYear);
                    // Loaded again after the ensure call so records created there are included; if
                    // the result is still null, the method returns with IsDialogCorrect false and
                    // no labels filled.
                    userVacationData = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(userId, selectedYear);
                    if (userVacationData == null)
                    {
                        return;
                    }

                    if (userId > 0)
                    {
                        user = Facade.Instance.GetUser(userId, false, false, false, false, false);

                       
                        //holen neu, für aktuelle Sonderurlaube und aktuelles Jahr

                        if (recalculation)
                        {
                            // Recalculation first stores the computed annual leave for the year
                            // and then reloads the statistics for a period clipped to the
                            // employee's entry and retirement dates.
                            decimal al = Facade.Instance.GetCalculatedAnnualLeave(userId, year);
                            Facade.Instance.SetAnnualLeave(userId, year, al);


                            DateTime start = new DateTime(year, 1, 1);
                            DateTime end = new DateTime(year, 12, 31);
                            // Example: entry on 1 April 2023 with year 2023 gives a period from 1
                            // April to 31 December; an entry in another year keeps 1 January.
                            if (user.EntryDate.Year == year)
                            {
                                start = user.EntryDate;
                            }

                            if (user.RetirementDate.Year == year)
                            {
                                end = user.RetirementDate;
                            }

                            // The end of the clipped period is passed both as the calculation date
                            // and as the period end.
                            userVacationData = Facade.Instance.GetVacationYearStatisticsForUserWithID(userId, selectedYear, end, false, start, end);

                        }
                    }


                    // Both box titles carry the selected year, once through a format placeholder
                    // and once appended after a space.
                    titleBoxUrlaubsdaten.Text = string.Format(SuiteI18N.Res("DialogMitarbeiterInformationenBoxUrlaubsdaten"), selectedYear);
                    titleBoxUraubsNotizen.Text = SuiteI18N.Res("DialogMitarbeiterInformationenLblUrlaubsnotizen") + " " + selectedYear;

                    lblFullName.Text = user.UserFullName;
                    lblOrgUnit.Text = user.OrgUnit.Name;
                    lblEmail.Text = user.Email;

                    if (userVacationData != null)
                    {
                        // Restores the custom carried-leave checkbox from the stored flag; the
                        // default carried value for the year is shown next to it for comparison.
                        chkCustomCarriedLeave.IsChecked = userVacationData.CarriedLeaveIsModified.ToBoolOrDefault();
                    }

                    // Urlaubsübertrag von Vorjahr
                    txtDefaultCarriedLeave.Text = Facade.Instance.GetCalculatedCarriedLeaveIntoYear(userId, selectedYear).ToString();

                    IsDialogCorrect = true;

                    if (_hatRechteSonderUrlaub)
                    {
                        // With special-leave rights the label is bold and black; without them it
                        // is normal weight and blue.
                        txtLabelSpecialLeave.Foreground = new SolidColorBrush(Colors.Black);
                        txtLabelSpecialLeave.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        txtLabelSpecialLeave.Foreground = new SolidColorBrush(Colors.Blue);
                        txtLabelSpecialLeave.FontWeight = FontWeights.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading is only logged; the window can then open with partly
                // filled controls.
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Rundet einen Urlaubsanspruch auf die nächste ganze oder halbe Zahl,
        /// genau mittige Werte werden vom Nullpunkt weg gerundet (4.25 wird zu 4.50, -4.25 wird zu -4.50).
        /// </summary>
        /// <returns></returns>
        public decimal RoundToNearestHalfOrWhole(decimal d)
        {
            // Doubling turns halves into whole steps. Example: 4.3 becomes 8.6, rounds to 9, and
            // halves to 4.5; 4.2 becomes 8.4, rounds to 8, and halves to 4.
            return Decimal.Round(2 * d, MidpointRounding.AwayFromZero) / 2;
        }

        /// <summary>
        /// Returns the share of referenceYear between entry and retirement. Dates outside that year
        /// are replaced by 1 January of the year and 1 January of the next year. Example: entry 1
        /// April 2023 with no retirement date gives 275 days / 365 = 0.753.
        /// </summary>
        public double EmploymentYearPercentage(DateTime? entryD, DateTime? retirementD, int referenceYear)
        {
            DateTime entryDate;
            if (entryD != null)
            {
                entryDate = entryD.Value;
            }
            else
            {
                // A missing date becomes year 1, which differs from any normal reference year, so
                // it is then replaced by the year boundary below.
                entryDate = new DateTime(1, 1, 1);
            }

            DateTime retirementDate;
            if (retirementD != null)
            {
                retirementDate = retirementD.Value;
            }
            else
            {
                retirementDate = new DateTime(1, 1, 1);
            }

            if (entryDate.Year != referenceYear)
            {
                entryDate = new DateTime(referenceYear, 1, 1);
            }

            // 1 January of the next year is an exclusive end, so a full year gives 365/365 or
            // 366/366 = 1.
            if (retirementDate.Year != referenceYear)
            {
                retirementDate = new DateTime(referenceYear + 1, 1, 1);
            }


            int dayOfYearCount;

            //Das Austrittsdatum ist immer das erste Datum des Folgetages z.B. wenn der Mitarbeiter am 1.5.2020 austritt 
            //dann ist Das Datum 1.5.2020 00:00:00
            if (DateTime.IsLeapYear(referenceYear))
            {
                dayOfYearCount = 366;
            }
            else
            {
                dayOfYearCount = 365;
            }
            // TotalDays keeps fractions of a day, so times of day on either date change the result
            // slightly.
            var YearPercentage = (retirementDate.Subtract(entryDate).TotalDays) / dayOfYearCount;

            return YearPercentage;
        }

        /// <summary>
        /// The setter only toggles the visibility of every ButtonLanguageEdit in the logical tree
        /// and stores nothing, so the getter keeps reporting the main window's value.
        /// </summary>
        public System.Windows.Visibility IsLanguageEditMode
        {
            get { return mainWindow.IsLanguageEditMode; }
            set
            {
                foreach (ButtonLanguageEdit btnLanguageEdit in GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    btnLanguageEdit.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Called once from Window_Loaded; it fills the picker and then renders every figure for
        /// the first time.
        /// </summary>
        private void SetExpirationDate()
        {
            dayPicker.Value = nextYearExpiryDate;
            FillContents();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the designer no data is loaded, so the rest of loading is skipped.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                // If the application's main window is not a MainWindow, the next line throws; the
                // catch logs it and firstload stays true.
                mainWindow = Application.Current.MainWindow as MainWindow;
                IsLanguageEditMode = mainWindow.IsLanguageEditMode;

                SetExpirationDate();

                WpfScreen.SettingToSmallScreen(this);

                // From here on the AnnualLeave and CarriedLeave setters no longer refresh the
                // controls.
                firstload = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Renders every figure from userVacationData with the "0.##" format in the current
        /// culture; for example, 12.50 shows as "12.5" and 3.00 as "3". It also overwrites whatever
        /// text the boxes held, so an entry that failed to parse is replaced by the stored value.
        /// </summary>
        private void FillContents()
        {
            #region Urlaubsdaten Controls anzeigen
            // Urlaubsübertrag von Vorjahr
            // letztes Jahr tatsächlich übertragen Mitarbeiter
            txtLeavePrevYear.Text = userVacationData.CarriedLeave.ToString("0.##");
            // letztes Jahr bezahlt Mitarbeiter
            txtPaidPrevYear.Text = userVacationData.LeavePaidBeforeExpiry.ToString("0.##");

            // Jahresurlaub
            txtAnnualLeave.Text = userVacationData.AnnualLeave.ToString("0.##");

            // Zusatzurlaub
            txtZusatzurlaub.Text = userVacationData.Zusatzurlaub.ToString("0.##");

            // Sonderurlaub
            txtSpecialLeave.Text = userVacationData.SpecialLeave.ToString("0.##");

            // Korrekturwert
            lblModificationValue.Text = userVacationData.LeaveModifiersTotal.ToString("0.##");

            // Anspruch
            txtEntitlement.Text = userVacationData.LeaveEntitlement.ToString("0.##");
            
            // Verfallen
            lblExpired.Text = userVacationData.ExpiredLeave.ToString("0.##");

            // ausbezahlt
            txtPaydLeave.Text = userVacationData.LeavePaidAfterExpiry.ToString("0.##");

            // Verbleibender Urlaub (was als nächster Jahresübertrag ins nächste Jahr kommt)
            userVacationData.CalculateRequestedEx = true;
            // The flag is switched on only around this read and reset right after, so the
            // remaining value shown here is the only one computed with it.
            txtAvaliable.Text = userVacationData.LeaveRemaining.ToString("0.##");
            userVacationData.CalculateRequestedEx = false;

            // Urlaubsnotizen
            tbVacationNotes.Text = userVacationData.VacationNote;

            // Verfällt am
            lblVerfaellt.Text = userVacationData.VerfaelltText(
                                          SuiteI18N.Res("DialogMitarbeiterInformationenLblExpiredAm"),
                                          SuiteI18N.Res("DialogMitarbeiterInformationenLblExpiredIst"),
                                          SuiteI18N.Res("DialogEntryPropertiesLabelNoExpirationDate"),
                                          selectedYear);
            // Genehmigt
            bool showDenied = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Zeitwirtschaft_GenehmigteRequests__Siehe_auch_Abwesenheiten.Description(), true) != "0";
            // showDenied is false only when the global approval parameter reads exactly "0"; any
            // other value shows the denied requests too.
            lblApproved.Text = userVacationData.GenemigtText(showDenied);
            lblApproved.ToolTip = userVacationData.GenemigtToolTip(showDenied);
            // beantragt
            lblRequested.Text = userVacationData.BeantragtText(showDenied);
            lblRequested.ToolTip = userVacationData.BeantragtToolTip(showDenied);
           
            // The cast assumes the checkbox never has an indeterminate (null) state.
            txtLeavePrevYear.IsEnabled = (bool)chkCustomCarriedLeave.IsChecked;

            #endregion
        }


        #region Eventhandler

        /// <summary>
        /// Setting DialogResult is valid only for a window opened with ShowDialog; otherwise WPF
        /// throws, the catch logs it, and Close is not reached.
        /// </summary>
        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Abbrechen geht immer zuerst DialogResult dann 
                DialogResult = false;
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// The order of the save steps matters: this year's statistics are stored first, then the
        /// next year's expiry date, then next year's carried leave, then the extra leave, and only
        /// then are Saved raised and the dialog closed.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // The start time is used only for the duration written to the extended log.
            DateTime n = DateTime.Now;
            try
            {

                using (new WaitCursor())
                {
                    userVacationData.VacationNote = tbVacationNotes.Text;
                    FillContents();

                    userVacationData.User = user;
                    userVacationData.YearNumber = selectedYear;
                    // The calculation date and year end are the last second of the year, so events
                    // on 31 December still fall inside the year.
                    userVacationData.CalculationDate = new DateTime(selectedYear, 12, 31, 23, 59, 59);
                    userVacationData.YearStartDate = new DateTime(selectedYear, 1, 1);
                    userVacationData.YearEndDate = new DateTime(selectedYear, 12, 31, 23, 59, 59);

                    //neuer Urlaubsverfallswert wird gesetzt 
                    nextYearExpiryDate = dayPicker.Value;


                    // letztes Jahr tatsächlich übertragen Mitarbeiter 
                    if (chkCustomCarriedLeave.IsChecked == true)
                    {
                        // Decimal.Parse uses the current culture, which matches the text
                        // FillContents wrote; a parse failure jumps to the catch and leaves the
                        // dialog open.
                        userVacationData.CarriedLeave = Decimal.Parse(txtLeavePrevYear.Text);
                    }
                    else
                    {
                        userVacationData.CarriedLeave = Decimal.Parse(txtDefaultCarriedLeave.Text);
                    }

                    // The cache receives the same value that is stored, so both stay equal after
                    // saving.
                    userVacationData.CarriedLeaveCache = userVacationData.CarriedLeave;
                    userVacationData.CarriedLeaveIsModified = (bool)chkCustomCarriedLeave.IsChecked;

                    // A locked year makes the save throw; the catch below recognises this from the
                    // message text.
                    Facade.Instance.SaveVacationYearStatistics(userVacationData, true);

                    //Urlaubsverfallsdatum
                    if (dayPicker.Value != null)
                    {
                        // Only the month and day are taken from the picker, and the year is forced
                        // to selectedYear + 1, with the day clamped to that month. Example: 29
                        // February with selectedYear 2024 becomes 28 February 2025.
                        Facade.Instance.SetAnnualLeaveExpiration(userVacationData.User.ID, selectedYear+1, new DateTime(selectedYear + 1, dayPicker.Value.Value.Month, Math.Min(dayPicker.Value.Value.Day, DateTime.DaysInMonth(selectedYear + 1, dayPicker.Value.Value.Month))));
                    }
                    else
                    {
                        // With no date chosen, 31 December 2200 is stored as the expiry date.
                        Facade.Instance.SetAnnualLeaveExpiration(userVacationData.User.ID, selectedYear+1, new DateTime(2200, 12, 31));
                    }

                    //Aktualisieren von den Urlaub des nachfolgenden Jahres
                    Facade.Instance.UpdateCarriedLeaveForUser(userVacationData.User.ID, selectedYear+1); // im nächsten Jahr muss Jahressperre beachtet werden

                    // The extra leave is written separately only after its box has lost focus
                    // since the last save.
                    if (isZusatzurlaubChanged == true)
                    {
                        Facade.Instance.SetZusatzurlaub(userVacationData.User.ID, selectedYear, userVacationData.Zusatzurlaub);
                        isZusatzurlaubChanged = false;
                    }
                    // Listeners are notified before DialogResult is set and the window closes.
                    IsSaved();

                    //Übernehmen und Schließen
                    DialogResult = true;
                    // Logh
                    AppLogManager.Extended($"WndMitarbeiterInformationen.btnSpeichern_Click()" + $", dauert {Math.Round((DateTime.Now - n).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}");
                    Close();
                }
            }
            catch (Exception ex)
            {
                //Speichern geht fehlt weil jahr gesperrt ist.
                if (ex.Message == "Year is locked!" || ex.Message == "Jahr gesperrt!" || ex.Message == "Jahr ist gesperrt!")
                {
                    // Locked years are detected by exact English or German message texts; the year
                    // and a line break fill the placeholders of the message. Any other failure is
                    // only logged, and the dialog stays open without a message.
                    MessageBox.Show(string.Format(SuiteI18N.Res("DialogMitarbeiterTabMsgBoxYearLocked"), selectedYear, Environment.NewLine),
                                    SuiteI18N.Res("UMTitleSuite"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                }
                else
                {
                    AppLogManager.Error(ex);
                }
            }
        }



        /// <summary>
        /// Unchecking resets the carried leave to the default shown for the year, in both the box
        /// and the data. Checking only unlocks the box.
        /// </summary>
        private void ChkCustomCarriedLeave_Click(object sender, RoutedEventArgs e)
        {
            txtLeavePrevYear.IsEnabled = (bool)chkCustomCarriedLeave.IsChecked;
            if (txtLeavePrevYear.IsEnabled == false)
            {
                txtLeavePrevYear.Text = txtDefaultCarriedLeave.Text;
                userVacationData.CarriedLeave = Decimal.Parse(txtLeavePrevYear.Text);
            }

            FillContents();
        }

        /// <summary>
        /// Raises Saved with the window as sender and no event args when a handler is attached.
        /// </summary>
        private void IsSaved()
        {
            if (Saved != null)
            {
                Saved(this, null);
            }
        }


        private void lblDeductions_Click(object sender, RoutedEventArgs e)
        {
        }
        private void lblRequest_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion


        /// <summary>
        /// Holt den Angegeben Decimalwert aus der TextBox
        /// macht Fehlermeldung und setzt den Fokus bei einem Falscheintrag
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        private decimal? CheckAndGetDecimal(TextBox box)
        {
            // Commas become dots before parsing with the en-US culture. On failure it shows a
            // warning and returns null, so the caller keeps the old value.
            decimal returnValue = default(decimal);
            try
            {
                returnValue = Convert.ToDecimal(box.Text.Replace(",", "."), enCulture);
            }
            catch
            {
                MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterInformationenLblEntryFormatError"),
                    SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                // Focus is queued through the dispatcher so it is applied after the current
                // LostFocus handling, while the focus change still in progress could otherwise
                // take it away again.
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    box.Focus();
                }));
                return null;
            }

            return returnValue;
        }

        #region urlaub TextChaned Events

        // letztes Jahr tatsächlich übertragen Mitarbeiter
        private void txtLeavePrevYear_LostFocus(object sender, RoutedEventArgs e)
        {
            // An invalid entry leaves the carried leave unchanged, and the FillContents call then
            // puts the stored value back into the box.
            var value = CheckAndGetDecimal(txtLeavePrevYear);
            if (value.HasValue)
            {
                userVacationData.CarriedLeave = value.Value;
            }
            FillContents();
        }

        // letztes Jahr bezahlt Mitarbeiter
        private void txtPaidPrevYear_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same pattern for leave paid before expiry: only a parsed value is stored, then
            // everything is rendered again.
            var value = CheckAndGetDecimal(txtPaidPrevYear);
            if (value.HasValue)
            {
                userVacationData.LeavePaidBeforeExpiry = value.Value;
            }
            FillContents();
        }


        // Jahresurlaub
        private void txtAnnualLeave_LostFocus(object sender, RoutedEventArgs e)
        {
            // A parsed annual leave value is stored directly on the statistics, bypassing the
            // AnnualLeave property and its firstload check.
            var value = CheckAndGetDecimal(txtAnnualLeave);
            if (value.HasValue)
            {
                userVacationData.AnnualLeave = value.Value;
            }
            FillContents();
        }



        // Sonderurlaub
        private void txtSpecialLeave_LostFocus(object sender, RoutedEventArgs e)
        {
            // A typed special leave value replaces the stored one; the special-leave double-click
            // dialog can also set it.
            var value = CheckAndGetDecimal(txtSpecialLeave);
            if (value.HasValue)
            {
                userVacationData.SpecialLeave = value.Value;
            }
            FillContents();
        }
        private void txtZusatzurlaub_LostFocus(object sender, RoutedEventArgs e)
        {

            var value = CheckAndGetDecimal(txtZusatzurlaub);
            if (value.HasValue)
            {
                userVacationData.Zusatzurlaub = value.Value;
            }
            // The flag is set even when parsing failed, so the unchanged extra leave is written
            // again on save.
            isZusatzurlaubChanged = true;
            FillContents();
        }
        // ausbezahlt



        private void txtPaydLeave_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only a parsed value is stored as leave paid after expiry; other entries are replaced
            // by the stored value.
            var value = CheckAndGetDecimal(txtPaydLeave);
            if (value.HasValue)
            {
                userVacationData.LeavePaidAfterExpiry = value.Value;
            }
            FillContents();
        }

        #endregion

        private void dayPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the field in step with the picker; save reads the picker again before writing
            // the expiry date.
            nextYearExpiryDate = dayPicker.Value;
        }

        private void SonderUrlaub_OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (UserId != 0 )
            {
                // The special-leave dialog works on the same statistics object; with NoSave set,
                // its result is copied back here only when it reports isSaved, and it is stored in
                // the database only when this dialog saves.
                WndSpecialVacation w = new WndSpecialVacation(QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.Sonderurlaub, UserId, selectedYear, userVacationData);
                w.Owner = Window.GetWindow(this);
                w.NoSave = true;

                w.ShowDialog();
                if (w.isSaved)
                {
                    userVacationData.SpecialLeave = w.SonderUrlaub;
                    userVacationData.SpecialLeaveComment = w.SonderUrlaubText;
                    FillContents();

                }
            }
        }

        private void txtLeavePrevYear_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void tbVacationNotes_LostFocus(object sender, RoutedEventArgs e)
        {

            // The notes are stored on the statistics only when the box loses focus; save also
            // copies the box text itself before writing.
            userVacationData.VacationNote = tbVacationNotes.Text;

        }

    }
}
