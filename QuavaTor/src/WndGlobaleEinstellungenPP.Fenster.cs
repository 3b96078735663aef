/*
 * The global settings window. The constructor fills the fixed combo box choices and attaches the
 * list events. Window_Loaded reads the stored values into the controls under a wait cursor, then
 * clears the change marks that the controls' change handlers set during that filling. Stored
 * settings are strings read with Facade.GetGlobalParameter and written with SetGlobalParameter;
 * each loader here reads the same encoding its saver writes, for example card id format, start
 * date and data protection. Speichern runs AllesSpeichern for both Apply and Save; only Save
 * closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Evrolor.Common;
using Evrolor.Common.PersonalAkte;
using Evrolor.Common.WPF;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using Calendar = System.Windows.Controls.Calendar;

namespace QuavaTor
{
    /// <summary>
    /// The global settings: window setup, the state the other parts share, loading the values the
    /// saving parts write, and the list handlers.
    /// </summary>
    public partial class WndGlobaleEinstellungenPP : Window
    {
        /// <summary>
        /// This is null when the application's main window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow;

        // values as loaded, to see what changed
        private DateTime? AltGlobalStartDatum;
        private bool isShadowTabelle_Alt;
        private bool sbtnShiftModuleOldInformation;
        private bool isNeedUpdateShadowTable;

        // change marks read by the save methods
        private bool IsChanged_DefaultCalendarEntryTyp;
        private bool IsChanged_ImporteAUKrank;
        private bool IsChanged_KundenLogop;
        private bool IsChanged_PermissionsInheritance;
        private bool _rootUnitRenamed;
        private bool manualTypChanged;
        private bool isDocProperyChanged;
        private bool isPersonalAkteLoaded;

        // customer logo chosen in the dialog
        private string GSSPictureName;
        private string tempOutpath;

        // the lists of the dialog
        private CalendarEntryTypeList calendarEntryTypeList;
        private ObservableCollection<UserAttributeVM> internalAttributes;
        private ObservableCollection<UserAttributeVM> customAttributes;
        /// <summary>
        /// Removed items that were already stored (ID above 0) are collected here so that saving
        /// can delete them; the list starts empty.
        /// </summary>
        private ObservableCollection<UserAttributeVM> deletedCustomAttributes = new ObservableCollection<UserAttributeVM>();
        private ObservableCollection<SkillVM> skillCheck;
        private ObservableCollection<SkillVM> deletedSkillVM = new ObservableCollection<SkillVM>();
        private DateListCollection sequencialList;
        private ulong? noALMitarbeiterId;

        // sorting of the absence type list
        private GridViewColumnHeader listViewSortCol;
        private SortAdorner listViewSortAdorner;
        private string sortBy;
        private ListSortDirection sortDir;

        public WndGlobaleEinstellungenPP()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;

            FillCboStartOfBusinessYear();
            FillCboExpirationMonth();
            // Days 1 to 31 are offered for every month; MakeExDate moves a day the month lacks to
            // its last day.
            for (int tag = 1; tag <= 31; tag++)
            {
                cboExpirationDay.Items.Add(tag);
            }

            // The item and text box events of the lists (the style connections of the generated
            // part) are attached here.
            lstvCustomUserAttributes.ItemContainerStyle = ListItemStyle(UIElement.PreviewMouseUpEvent, new MouseButtonEventHandler(lstvCustomUserAttributes_MouseUp));
            lstvSkillCheck.ItemContainerStyle = ListItemStyle(UIElement.PreviewMouseUpEvent, new MouseButtonEventHandler(ListViewItem_MouseUp));
            lstvDocEigenschaften.ItemContainerStyle = ListItemStyle(Control.MouseDoubleClickEvent, new MouseButtonEventHandler(lstvDocEigenschaften_MouseDoubleClick));
            lstvCustomUserAttributes.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(txtInformationen_LostFocus));
            lstvSkillCheck.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(txtSkillName_LostFocus));
        }

        private static Style ListItemStyle(RoutedEvent routedEvent, Delegate handler)
        {
            Style style = new Style(typeof(ListViewItem));
            style.Setters.Add(new EventSetter(routedEvent, handler));
            return style;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    // The values are loaded in this order; the types are read once and shared by
                    // the three methods that need them.
                    SetUIResources();
                    LoadSettings();
                    SetUIDataTab1();
                    textBlockWochSumme.Text = BerechnenWochSumme().ToString();
                    SetShadowTablePanel();

                    txtOrgName.Text = Facade.Instance.GetOrganisationName(0);
                    // Cleared right after the name is filled, so only later edits count as a
                    // rename.
                    _rootUnitRenamed = false;

                    LoadStartOfBusinessYear();
                    LoadAllowHalfDay();
                    LoadExpirationDate();
                    LoadUeberstundenAbzug();
                    LoadUrlaubsDaten();
                    LoadLogo();
                    LoadCardIdFormat();

                    // One read of all absence types serves the attribute list and both type combo
                    // boxes.
                    CalendarEntryTypeList allAbsences = Facade.Instance.GetCalendarEntryTypes();
                    LoadAttributes(allAbsences);
                    FilldefaultCalendarEntryTyp(allAbsences);
                    FilleAUImportKrank(allAbsences);
                    // Filling the combo boxes raises SelectionChanged, whose handlers set these
                    // marks; clearing them here keeps the loaded selection from counting as a
                    // change.
                    IsChanged_DefaultCalendarEntryTyp = false;
                    IsChanged_ImporteAUKrank = false;
                    LoadSkills();
                    FillHolidayList();
                    FillUnlockedYears();
                    FillLockedYears();
                    FillNoALMitarbeiter();
                    FillBackupComboBox();
                    LoadPersonalAkte();
                    // LoadLogo sets the colour and width controls, whose change handlers set this
                    // mark, so it is cleared only after everything is loaded.
                    IsChanged_KundenLogop = false;
                }
            }
            catch (Exception ex)
            {
                // An error is only logged; the dialog stays open with whatever had been loaded up
                // to that point.
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Apply: saves and keeps the window open.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            Speichern(false);
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            Speichern(true);
        }

        /// <summary>
        /// With schliessen true, the window closes with DialogResult true after a successful save.
        /// On an exception, the message is shown and the window stays open, whichever button was
        /// used.
        /// </summary>
        private void Speichern(bool schliessen)
        {
            try
            {
                using (new WaitCursor())
                {
                    AllesSpeichern();
                }
                if (schliessen)
                {
                    DialogResult = true;
                    Close();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message, Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Laden der Werte, die die Speicherteile schreiben

        private void LoadUeberstundenAbzug()
        {
            numEntireDay.Value = ParameterAlsZahl("OVERTIME_DEDUCTION_FULL_DAY");
            numOverTimeDeductionHalfDay.Value = ParameterAlsZahl("OVERTIME_DEDUCTION_HALF_DAY");
        }

        private void LoadUrlaubsDaten()
        {
            // "1" is relative by days, "2" is relative by hours, and anything else, a missing
            // value included, is fixed.
            string typ = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UR_Typ.Description(), true);
            rcbRelativTagen.IsChecked = typ == "1";
            rcbRelativStunden.IsChecked = typ == "2";
            rcbFixed.IsChecked = typ != "1" && typ != "2";

            numAnnualLeave.Value = ParameterAlsZahl(UM4GlobaleEinstellung.UR_Fix_Beschreibung.Description());
            numAnnualLeaverelativTage.Value = ParameterAlsZahl(UM4GlobaleEinstellung.UR_Relativ_Beschreibung.Description());
            numAnnualLeaverelativStunden.Value = ParameterAlsZahl(UM4GlobaleEinstellung.UR_Relativ_Anzahltag.Description());
            numTagenAnzahl.Value = ParameterAlsZahl(UM4GlobaleEinstellung.UR_Relativ_Anzahl.Description());
            numStundenAnzahl.Value = ParameterAlsZahl(UM4GlobaleEinstellung.UR_Relativ_Stunde_tag.Description());

            chcErweiterteJahresUrlaub.IsEnabled = Facade.Instance.IsErweiterteJahresUrlaubAktiviert();
            // The box is ticked only when the feature is enabled and stored as "1".
            // SetErweiterteJahresUrlaub then hides the relative options and selects fixed when it
            // is not ticked, so a stored relative type shows as fixed.
            chcErweiterteJahresUrlaub.IsChecked = chcErweiterteJahresUrlaub.IsEnabled
                && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UR_Erweitert.Description(), true) == "1";
            SetErweiterteJahresUrlaub();
        }

        private void LoadLogo()
        {
            int stretch;
            // A stored index that is not a number or lies outside the combo box's items falls back
            // to the first entry.
            cboLogoStretch.SelectedIndex = int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LogoStretch.Description(), true), out stretch)
                && stretch >= 0 && stretch < cboLogoStretch.Items.Count ? stretch : 0;

            int argb;
            // The background is stored as an ARGB int; a stored 0 has alpha 0 and ticks
            // Transparent. With no valid value, Transparent is ticked and the colour control keeps
            // its colour.
            if (int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LogoBackground.Description(), true), out argb))
            {
                // The int is split into its four bytes by System.Drawing and rebuilt as a WPF
                // colour for the brush.
                System.Drawing.Color c = System.Drawing.Color.FromArgb(argb);
                chcTransparent.IsChecked = c.A == 0;
                colorLogoBackground.CurrentColor = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            else
            {
                chcTransparent.IsChecked = true;
            }
            numPictureLength.Value = ParameterAlsZahl(UM4GlobaleEinstellung.LogoBreit.Description());
            SetPhoto();
        }

        /// <summary>
        /// The format the card reader gives the card id in: ZeiterfCardReaderFormat "true" a
        /// number, "false" bytes, anything else a hex string; and whether it is stored big-endian.
        /// </summary>
        private void LoadCardIdFormat()
        {
            bool alsZahl;
            // bool.TryParse ignores case, so "True" also selects index 0. The value "hex" that
            // SaveCardIdFormat writes for index 2 fails to parse and lands on index 2.
            if (bool.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZeiterfCardReaderFormat.Description(), true), out alsZahl))
            {
                cboCardIdFormat.SelectedIndex = alsZahl ? 0 : 1;
            }
            else
            {
                cboCardIdFormat.SelectedIndex = 2;
            }
            bool bigEndian;
            // A missing or invalid value counts as little-endian.
            chkCardIdBigEndian.IsChecked = bool.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZeiterfCardReaderStorageFormatIsBigEndian.Description(), true), out bigEndian) && bigEndian;
        }

        private static double? ParameterAlsZahl(string key)
        {
            double wert;
            // Read with the invariant culture, so "7.5" gives 7.5; a missing or non-numeric value
            // gives null.
            return double.TryParse(Facade.Instance.GetGlobalParameter(key, true), NumberStyles.Any, CultureInfo.InvariantCulture, out wert) ? wert : (double?)null;
        }

        /// <summary>
        /// The personnel file tab shows only with the module licensed; its document properties
        /// are read once (again after a save).
        /// </summary>
        private void LoadPersonalAkte()
        {
            // Without the licence the tab is hidden and nothing is loaded.
            if (!Facade.Instance.IsPersonalAktaAktiviert())
            {
                TabPersonalAkte.Visibility = Visibility.Collapsed;
                return;
            }
            TabPersonalAkte.Visibility = Visibility.Visible;
            if (isPersonalAkteLoaded)
            {
                return;
            }
            Facade.Instance.LoadProperties();
            // Resetting to null first makes the list read the properties again, even when
            // AllPropertys is the same collection instance as before.
            lstvDocEigenschaften.ItemsSource = null;
            lstvDocEigenschaften.ItemsSource = Property.AllPropertys;
            isPersonalAkteLoaded = true;
        }

        private void FillBackupComboBox()
        {
            cboBackups.Items.Clear();
            // Newest first. Uid keeps the time stamp text and Tag keeps the backup id for the
            // backup actions.
            foreach (AnnualLeaveBackupListItem backup in Facade.Instance.GetAllAnnualLeaveBackupItems().OrderByDescending(b => b.timeStamp))
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = backup.timeStamp.ToString("g") + "  " + backup.comment;
                item.Uid = backup.timeStamp.ToString("g");
                item.Tag = backup.backupId;
                item.ToolTip = backup.comment;
                cboBackups.Items.Add(item);
            }
            if (cboBackups.Items.Count > 0)
            {
                cboBackups.SelectedIndex = 0;
            }
            // With no backups, the combo box is empty and the save button is disabled.
            btnBackupSave.IsEnabled = cboBackups.Items.Count > 0;
        }
        #endregion

        #region Speichern

        /// <summary>
        /// Writes the start date of the data (the years before it are no longer loaded) and whether
        /// earlier periods are still shown, and keeps the cache in step.
        /// </summary>
        private void SaveGlobalStartDatumWithWork()
        {
            DateTime? neu = dateGlobalStartDatum.SelectedDate;
            // A date is stored as "yyyy-MM-dd" in the invariant culture; no date is stored as an
            // empty string.
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.GlobalStartDatum.Description(),
                neu.HasValue ? neu.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "");
            // Earlier periods are always shown when there is no start date, whatever the switch
            // says.
            bool frueher = !neu.HasValue || sbtnFrueherPeriodAnzeigen.Value;
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.FrueherPeriodAnzeigen.Description(), frueher ? "1" : "0");

            // The cache gets the new values so the running program uses them at once, and
            // AltGlobalStartDatum becomes the base for the next comparison.
            GlobalCache.Instance.GlobalStartDatum = neu;
            GlobalCache.Instance.FrueherPeriodAnzeigen = frueher;
            AltGlobalStartDatum = neu;
        }

        private void SaveStartOfBusinessYear()
        {
            // Nothing is written without a selection; otherwise the stored value is the position
            // plus one, so the third entry stores "3".
            if (cboStartOfBusinessYear.SelectedIndex >= 0)
            {
                Facade.Instance.SetGlobalParameter("START_OF_BUSINESS_YEAR", (cboStartOfBusinessYear.SelectedIndex + 1).ToString());
            }
        }

        private void SaveCardIdFormat()
        {
            string format;
            switch (cboCardIdFormat.SelectedIndex)
            {
                case 0:
                    format = "true";
                    break;
                case 1:
                    format = "false";
                    break;
                default:
                    // Any other index, including none, stores "hex"; LoadCardIdFormat reads every
                    // value that is not a bool as index 2.
                    format = "hex";
                    break;
            }
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ZeiterfCardReaderFormat.Description(), format);
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ZeiterfCardReaderStorageFormatIsBigEndian.Description(),
                chkCardIdBigEndian.IsChecked == true ? "true" : "false");
        }

        private void SaveMaxArbeitsZeit()
        {
            // The text is stored as typed, with no check of its format.
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.MaximaleArbeitszeit.Description(), txtMaxArbeitsZeitText.Text);
        }

        /// <summary>
        /// Data protection: whether birthdays and anniversaries of the staff are shown in the
        /// calendar grid (AnzeigeGeburtstag, AnzeigeJubilaum), as the switches for them say.
        /// </summary>
        private void SaveDatenSchutz()
        {
            // Both switches are stored as "1" or "0".
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.AnzeigeGeburtstag.Description(), sbtnDisplayBirthdays.Value ? "1" : "0");
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.AnzeigeJubilaum.Description(), sbtnDisplayAnniversaries.Value ? "1" : "0");
        }
        #endregion

        #region Jahresurlaub

        /// <summary>
        /// The extended annual leave offers the relative calculations; without it only the fixed
        /// annual leave is left.
        /// </summary>
        private void SetErweiterteJahresUrlaub()
        {
            // A null IsChecked counts as off.
            if (chcErweiterteJahresUrlaub.IsChecked == true)
            {
                rcbRelativTagen.Visibility = Visibility.Visible;
                rcbRelativStunden.Visibility = Visibility.Visible;
            }
            else
            {
                rcbRelativTagen.Visibility = Visibility.Collapsed;
                rcbRelativStunden.Visibility = Visibility.Collapsed;
                rcbFixed.IsChecked = true;
            }
            SetBtnJahresUrlaubBerechnenVisible();
        }

        /// <summary>
        /// Recalculating the annual leave of all staff is offered for the relative calculations.
        /// </summary>
        private void SetBtnJahresUrlaubBerechnenVisible()
        {
            // The button shows only while a relative calculation is selected; it is hidden for
            // fixed leave.
            bool relativ = rcbRelativTagen.IsChecked == true || rcbRelativStunden.IsChecked == true;
            btnJahresUrlaubBerechnen.Visibility = relativ ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The expiry of the carried leave in the year, from the month and day chosen; null when
        /// none is chosen. A day the month lacks becomes its last day.
        /// </summary>
        private DateTime? MakeExDate(int year)
        {
            // Without both a month and a day, there is no expiry date.
            if (cboExpirationMonth.SelectedIndex < 0 || cboExpirationDay.SelectedIndex < 0)
            {
                return null;
            }
            int monat = cboExpirationMonth.SelectedIndex + 1;
            // Day 30 in February of a non-leap year becomes the 28th, since DaysInMonth gives 28.
            int tag = Math.Min(cboExpirationDay.SelectedIndex + 1, DateTime.DaysInMonth(year, monat));
            return new DateTime(year, monat, tag);
        }
        #endregion

        #region Listen

        /// <summary>
        /// Sorts the absence types by the clicked column (sortBy, sortDir).
        /// </summary>
        private void SortingCurrentEntriesList()
        {
            if (calendarEntryTypeList == null || string.IsNullOrEmpty(sortBy))
            {
                return;
            }
            // sortBy must name a public property of CalendarEntryType; any other name leaves the
            // list as it is.
            PropertyInfo spalte = typeof(CalendarEntryType).GetProperty(sortBy);
            if (spalte == null)
            {
                return;
            }
            // The keys are boxed property values compared by the default comparer, so the
            // property's type must be comparable, such as string or int. ItemsSource gets a new
            // sorted list, and calendarEntryTypeList keeps its own order.
            lstvAbwesenheit.ItemsSource = sortDir == ListSortDirection.Ascending
                ? calendarEntryTypeList.OrderBy(t => spalte.GetValue(t, null)).ToList()
                : calendarEntryTypeList.OrderByDescending(t => spalte.GetValue(t, null)).ToList();
        }

        /// <summary>
        /// Mouse-up on any part of the row, a text box inside it included, selects that row.
        /// </summary>
        private void lstvCustomUserAttributes_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((ListViewItem)sender).IsSelected = true;
        }

        private void ListViewItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((ListViewItem)sender).IsSelected = true;
        }

        private void lstvDocEigenschaften_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DocEigneschaftenEdit();
        }

        /// <summary>
        /// The name of a custom attribute was edited: it is trimmed; an attribute whose name was
        /// emptied is removed (and deleted on save when it was stored).
        /// </summary>
        private void txtInformationen_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only a text box whose DataContext is a UserAttributeVM is handled; focus leaving any
            // other element is ignored.
            TextBox box = e.OriginalSource as TextBox;
            UserAttributeVM attribut = box?.DataContext as UserAttributeVM;
            if (attribut == null || customAttributes == null)
            {
                return;
            }
            attribut.Label = (attribut.Label ?? "").Trim();
            // The name always follows the label.
            attribut.Name = attribut.Label;
            if (attribut.Label.Length == 0)
            {
                customAttributes.Remove(attribut);
                // An attribute with ID 0 was never stored and is just dropped.
                if (attribut.ID > 0)
                {
                    deletedCustomAttributes.Add(attribut);
                }
            }
        }

        /// <summary>
        /// The name of a skill or category was edited: it is trimmed; one whose name was emptied is
        /// removed (and deleted on save when it was stored).
        /// </summary>
        private void txtSkillName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = e.OriginalSource as TextBox;
            SkillVM skill = box?.DataContext as SkillVM;
            if (skill == null || skillCheck == null)
            {
                return;
            }
            skill.Name = (skill.Name ?? "").Trim();
            // IndexOf must be above 0, so the first entry of the list is kept even when its name
            // is emptied.
            if (skill.Name.Length == 0 && skillCheck.IndexOf(skill) > 0)
            {
                skillCheck.Remove(skill);
                if (skill.ID > 0)
                {
                    deletedSkillVM.Add(skill);
                }
            }
        }
        #endregion

        #region Änderungen merken

        private void sbtnPermissionsInheritance_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only marked here; saving reads the mark.
            IsChanged_PermissionsInheritance = true;
        }

        private void cboDefaulrCealendarEtryTyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsChanged_DefaultCalendarEntryTyp = true;
        }

        private void cboImporteAuKrank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsChanged_ImporteAUKrank = true;
        }

        private void chcMalualTypsEnable_Click(object sender, RoutedEventArgs e)
        {
            manualTypChanged = true;
        }

        private void Logo_Changed(object sender, RoutedEventArgs e)
        {
            IsChanged_KundenLogop = true;
        }

        private void colorLogoBackground_ColorChanged(object sender, EventArgs e)
        {
            IsChanged_KundenLogop = true;
        }

        private void numPictureLength_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            IsChanged_KundenLogop = true;
        }

        private void txtReportPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A path typed by hand is saved first; the reports can only be copied there after that.
            txtReportPath.Foreground = Brushes.Gray;
            btnReportUpdate.IsEnabled = false;
        }
        #endregion

        #region Arbeitswoche

        private void numWorkTime_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            numWorkTimeChangeValue();
        }

        private void chcArebetszeit_Click(object sender, RoutedEventArgs e)
        {
            // Per-day times replace the one time for every day.
            numWorkTime.IsEnabled = chcArebetszeit.IsChecked != true;
            textBlockWochSumme.Text = BerechnenWochSumme().ToString();
        }

        private void Arbeitstag_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            // foreach casts each child, so every child of the panel must be a Calendar.
            foreach (Calendar kalender in wrapPanelCalendar.Children)
            {
                WochentageMarkieren(kalender);
            }
        }

        private void ArbeitszeitSlider_ValueChanged(object sender, TextChangedEventArgs e)
        {
            textBlockWochSumme.Text = BerechnenWochSumme().ToString();
        }

        /// <summary>
        /// The month calendars show the days off of the working week as selected; a change made
        /// in a calendar is put back to that.
        /// </summary>
        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            Calendar kalender = sender as Calendar;
            if (kalender != null)
            {
                WochentageMarkieren(kalender);
            }
        }

        private void WochentageMarkieren(Calendar kalender)
        {
            // A calendar with no DisplayDateStart is skipped.
            if (!kalender.DisplayDateStart.HasValue)
            {
                return;
            }
            // Each weekday is passed as true when its switch is off, that is, when it is a day
            // off.
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Monday, !janain_Montag.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Tuesday, !janain_Dienstag.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Wednesday, !janain_Mittwoch.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Thursday, !janain_Donnerstag.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Friday, !janain_Freitag.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Saturday, !janain_Samstag.Value);
            AddDaysOfWeekInOneMonth(kalender, DayOfWeek.Sunday, !janain_Sonntag.Value);
        }
        #endregion
    }
}
