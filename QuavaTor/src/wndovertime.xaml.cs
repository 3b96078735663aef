/*
 * Runs a WPF dialog that creates or edits a single overtime-related calendar entry for one
 * employee: time off taken from the flex account, payout, one-time credit, reduction, or payout or
 * conversion of taxed and tax-free surcharge hours. Each constructor resolves the employee, and
 * the edit constructor also keeps the existing entry. Window_Loaded copies values into the
 * controls and only then attaches the date, day-part and hours handlers. Every later change runs
 * KontostandAktualisieren to check the period and fetch balances, then
 * NeuenKontostandAktualisieren and DatenValidation to show projected balances and enable the
 * Request button. btnRequest_Click builds a CalendarEntry, passes it to the facade, reports the
 * outcome and sets DialogResult.
 */
using QuavaTor.Businnes;
using Evrolor.Zeiterfassung;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Overtime;
using QuavaTor.DataFlexGrid;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data;
using Evrolor.Zeiterfassung.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for wndOvertime.xaml
    /// </summary>
    public partial class wndOvertime : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Read from Application.Current.MainWindow in every constructor; supplies the version
        /// suffix for the title and the tab control whose grid is reloaded after a time-off entry
        /// is saved.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Employee whose accounts are shown and changed; the settings lookup, the schedule
        /// queries, the balance fetch and the saved entry's UserID all read it.
        /// </summary>
        private Mitarbeiter mitarbeiter;
        /// <summary>
        /// Entry being edited, set only by the CalendarEntry constructor; being null is what makes
        /// Window_Loaded open in create mode, and its ID is reused on save and excluded from the
        /// day data during validation.
        /// </summary>
        CalendarEntry ZahlungAbfeiernListeneintrag;
        /// <summary>
        /// True once KontostandAktualisieren has passed the period checks and fetched balances for
        /// the selected date; while true, later calls skip the fetch, and a date change sets it
        /// back to false to force a new lookup. It also gates the Request button.
        /// </summary>
        bool KontostandAktualisieren_RequestEnabled = false;
        /// <summary>
        /// Set in Window_Loaded; decides whether the saved entry gets ID 0 or the ID of the entry
        /// being edited.
        /// </summary>
        private bool isNewEntry;

        /// <summary>
        /// Filled by LoadUberstundenEntnahmeArten before InitializeComponent; List&lt;T&gt; raises
        /// no change events, so the items must already be present when the XAML bindings first read
        /// the list.
        /// </summary>
        private List<UeberstundenArtEintrag> artListe = new List<UeberstundenArtEintrag>();
        public List<UeberstundenArtEintrag> ArtListe
        {
            get => artListe;
            set
            {
                artListe = value;
                // Notifies the binding that the whole list was replaced; adding items to the
                // existing list does not notify.
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ArtListe"));
            }
        }
        /// <summary>
        /// Global settings read from the cache on each access; used to drop surcharge types under
        /// automatic conversion and to reject dates before time recording was activated.
        /// </summary>
        public GlobaleEinstellungen ge => GlobalCache.Instance.GlobaleEinstellungen;
        public MitarbeiterEinstellungen me
        {
            get
            {
                // Returns null while no employee is set; otherwise the settings are fetched from
                // the facade again on every read.
                if (mitarbeiter == null) { return null; }
                return Facade.Instance.GetMitarbeiterEinstellungen(mitarbeiter.ID);
            }
        }

        /// <summary>
        /// Items of the day-part combo box, rebuilt by LoadZeittypen. The custom from/to item is
        /// added last when present, which Window_Loaded and getStunden rely on through Last().
        /// </summary>
        List<ComboBoxItem> Zeittypen = new List<ComboBoxItem>();

        private UeberstundenArtEintrag artSelected;
        public UeberstundenArtEintrag ArtSelected
        {
            get =>artSelected;
            set
            {
                // Besides notifying the binding, the setter reruns cboArtSelectionChanged (panels,
                // hours, balances) and then LoadZeittypen, so the custom day-part item appears or
                // disappears with the type. Both touch controls, so the setter must not run before
                // InitializeComponent.
                artSelected = value;
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ArtSelected"));
                cboArtSelectionChanged();
                LoadZeittypen();
            }
        }

        private bool artIsEnabled = true;
        public bool ArtIsEnabled
        {
            // Bound enabled state of the type selector; Window_Loaded sets it to false in edit
            // mode so the type of an existing entry cannot change.
            get => artIsEnabled;
            set
            {
                artIsEnabled = value;
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ArtIsEnabled"));
            }
        }


        /// <summary>
        /// Current flex account balance in hours, written by GetArbeitsZeitKonto through a ref
        /// parameter and reset to 0 whenever the period checks fail.
        /// </summary>
        public decimal Kontostand = 0;
        /// <summary>
        /// Remaining taxed surcharge hours, computed in GetArbeitsZeitKonto; the surcharge types
        /// with tax read it when validating and displaying.
        /// </summary>
        public decimal ZuschlageTaxStand = 0;
        /// <summary>
        /// Remaining tax-free surcharge hours, used by the tax-free payout and conversion types in
        /// the same way.
        /// </summary>
        public decimal ZuschlageTaxFreeStand = 0;

        /// <summary>
        /// Brushes for the current balance texts. The default brush is also the one
        /// SettxtKontostandText assigns when a balance is negative or could not be fetched.
        /// </summary>
        public static DependencyProperty KontostandColorProperty = DependencyProperty.Register("KontostandColor", typeof(SolidColorBrush), typeof(wndOvertime), new PropertyMetadata((SolidColorBrush)new BrushConverter().ConvertFrom("#FFA00000")));
        public static DependencyProperty ZuschlagetandColorProperty = DependencyProperty.Register("ZuschlagetandColor", typeof(SolidColorBrush), typeof(wndOvertime), new PropertyMetadata((SolidColorBrush)new BrushConverter().ConvertFrom("#FFA00000")));

        public event PropertyChangedEventHandler PropertyChanged;

        public SolidColorBrush KontostandColor
        {
            get
            {
                return (SolidColorBrush)this.GetValue(KontostandColorProperty);
            }
            set
            {
                this.SetValue(KontostandColorProperty, value);
            }
        }

        public SolidColorBrush ZuschlagetandColor
        {
            get
            {
                return (SolidColorBrush)this.GetValue(ZuschlagetandColorProperty);
            }
            set
            {
                this.SetValue(ZuschlagetandColorProperty, value);
            }
        }

        /// <summary>
        /// Passed to both schedule lookups through GetWorkDayDataForTimeInterval; the field is
        /// never reassigned, so those lookups always receive true.
        /// </summary>
        private bool kuerzenAufZEAktivierungszeit = true;

		/// <summary>
		/// Opens in create mode for a User: a minimal Mitarbeiter is built from the user's ID,
		/// names and org unit. No type is preselected here, so Window_Loaded picks the first entry
		/// of ArtListe.
		/// </summary>
		public wndOvertime(User selectedUser)
		{
			// Runs before InitializeComponent so the type list is complete when the bindings
			// resolve.
			LoadUberstundenEntnahmeArten();
			InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            // The signed user ID is cast to ulong because Mitarbeiter.ID is unsigned.
            Mitarbeiter metmp = new Mitarbeiter { ID = (ulong)selectedUser.ID, FirstName = selectedUser.FirstName, SurName = selectedUser.SurName, OrgUnit = new Evrolor.Zeiterfassung.Data.OrganisationalUnit { ID = selectedUser.OrgUnit.ID, Name = selectedUser.OrgUnit.Name } };
			mitarbeiter = metmp;
			txtAbteilung.Text = mitarbeiter.OrgUnit.Name;
			// ArtSelected is still null at this point, so only the three standard day parts are
			// created.
			LoadZeittypen();
			// Starts with zero hours and a disabled Request button; NeuenKontostandAktualisieren
			// enables the button once the inputs validate.
			tpStunden.Value = 0;
			btnRequest.IsEnabled = false;
		}

		/// <summary>
		/// Opens in create mode with a preselected type whose enum value equals artSelect; if no
		/// listed type matches, artSelected stays null and Window_Loaded falls back to the first
		/// list entry.
		/// </summary>
		public wndOvertime(Mitarbeiter selectedMitarbeiter, int artSelect)
		{
			LoadUberstundenEntnahmeArten();
            // Writes the backing field rather than the property, because the property setter would
            // call cboArtSelectionChanged and LoadZeittypen on controls that InitializeComponent
            // has not created yet.
            artSelected = artListe.FirstOrDefault(f=>(int)f.Art == artSelect);
			InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
			mitarbeiter = selectedMitarbeiter;
			txtAbteilung.Text = mitarbeiter.OrgUnit.Name;
			// At this point a preselected time-off type already adds the custom item.
			LoadZeittypen();
			tpStunden.Value = 0;
			btnRequest.IsEnabled = false;
		}

		/// <summary>
		/// Opens in edit mode: the employee is loaded from the facade through the entry's UserID
		/// without the optional details, and Window_Loaded later copies the entry's date, hours,
		/// day part and comment into the controls.
		/// </summary>
		public wndOvertime(CalendarEntry selektierterEintrag)
		{
			LoadUberstundenEntnahmeArten();
			InitializeComponent();
			ZahlungAbfeiernListeneintrag = selektierterEintrag;
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
			mitarbeiter = Facade.Instance.GetMitarbeiter(selektierterEintrag.UserID, false, false, false);
			txtAbteilung.Text = mitarbeiter.OrgUnit.Name;
			LoadZeittypen();
			tpStunden.Value = 0;
			btnRequest.IsEnabled = false;
		}

		/// <summary>
		/// TIMRA-86
		/// </summary>
		private void LoadZeittypen()
        {
            // Builds one day-part item whose text is localised from a resource key and whose Tag
            // carries the EventTimeTypes value; the save path and the handlers read that Tag back.
            ComboBoxItem CreateComboBoxItem(string text, EventTimeTypes tag)
            {
                return new ComboBoxItem()
                {
                    Content = SuiteI18N.Res(text),
                    Tag = tag
                };
            }

            //Die ComboBoxItems werden aus der Funktion geholt und ansonsten nicht gehalten. Danach wird die CbBox auf diese Items gebinden.
            //Damit der Index erhalten bleibt, muss dieser vorher gespeichert und am Ende am SelectedIndex gesetzt werden...
            int sIndex = cboTageszeit.SelectedIndex;

            // ItemsSource is cleared before the shared list is changed and assigned again
            // afterwards, so the combo box rereads the items; List<T> itself gives no change
            // notification.
            cboTageszeit.ItemsSource = null;
            Zeittypen.Clear();
            Zeittypen.Add(CreateComboBoxItem("TxtDaytimeAllDay", EventTimeTypes.WholeDay));
            Zeittypen.Add(CreateComboBoxItem("TxtDaytimeAM", EventTimeTypes.MorningHalfDay));
            Zeittypen.Add(CreateComboBoxItem("TxtDaytimePM", EventTimeTypes.AfternoonHalfDay));
            // The custom from/to item, tagged Uberstunden, exists only for time off from the flex
            // account and sits at index 3.
            if (ArtSelected != null && ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
            {
                Zeittypen.Add(CreateComboBoxItem("DialogMitarbeiterTab3Benutzerdefiniert", EventTimeTypes.Uberstunden));
            }
            cboTageszeit.ItemsSource = Zeittypen;
            cboTageszeit.DisplayMemberPath = "Content";

            //Sondersituation:
            //cboTageszeit enthält nur drei Einträge. Das bedeutet, der Index des SelectedItems muss der jenige Index bleiben,
            //über den abgeprüft wird, ob "Benutzerdefiniert" gesetzt ist bzw. der die ("Benutzerdefinierten") Stunden eintragen also umrechnen muss.
            //Da es beim Abfeiern die Möglichkeit gibt, den gewünschten Zeitraum auch auf ganztätig, AM und PM zu setzen, ist es nötig zu prüfen,
            //ob es diesen Index zuvor gab bzw. gibt. Falls dieser Fall eintritt wird der Index einfach auf 0 gesetzt...
            if (sIndex == 3 && Zeittypen.Count < 4) { cboTageszeit.SelectedIndex = 0; }
            else { cboTageszeit.SelectedIndex = sIndex; }
        }

        /// <summary>
        /// Appends one entry per withdrawal type returned by the facade, with a localised
        /// description taken from the enum's Description text. With global automatic surcharge
        /// conversion switched on, the four surcharge payout and conversion types are skipped. The
        /// list is not cleared first.
        /// </summary>
        private void LoadUberstundenEntnahmeArten()
        {
            // TIMRA-86

            var kontotyp = Facade.Instance.GetUeberstundenEntnahmeArten();
            foreach (var item in kontotyp)
            {
                // Checked per item; when the flag is off, every type from the facade is listed.
                if (ge.ZuschlagAutoUmwandlung)
                {
                    if (false
                        || item == UberstundenEintragArt.ZuschlagTaxAusbezahlen
                        || item == UberstundenEintragArt.ZuschlagFreeAusbezahlen
                        || item == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo
                        || item == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
                    {
                        continue;
                    }
                }
                // The enum Description is used as a resource key, and its localised text becomes
                // the label shown in the type combo box.
                var description = SuiteI18N.Res(EvroLor.Utils.EnumUtil.Description(item));
                this.ArtListe.Add(new UeberstundenArtEintrag(item, description));
            }

            // Sorts by the enum's numeric value, so the display order follows the enum declaration
            // rather than the order from the facade; this is also the order Window_Loaded uses to
            // pick a default.
            this.ArtListe.Sort((x, y) => x.Art.CompareTo(y.Art));
        }

        /// <summary>
        /// Shows, hides and enables the rows for hours, day part and balances according to the
        /// selected type. Rows are hidden by setting their height to 0. A default layout is applied
        /// first and each type then overrides it. Every branch that hides the day-part row also
        /// resets it to index 0, so the save path records a whole day.
        /// </summary>
        private void SetAusbezahlen_Abfeiern_panels()
        {
            // TIMRA-86

            if (ArtSelected == null)
            {
                // With no type selected, both the hours panel and the day-part panel are disabled
                // and the day-part row is hidden.
                dockAusbezahlen.IsEnabled = false;

                cboTageszeit.SelectedIndex = 0;
                dockAbfeiern.IsEnabled = false;
                dockAbfeiern.Height = new GridLength(0);

                return;
            }

            // Default layout: day-part row and flex balance rows visible, surcharge rows hidden.
            dockAbfeiern.Height = new GridLength(32);

            panelNeueKontoStand.Height = new GridLength(40);
            panelZusclageStand.Height = new GridLength(0);
            panelKontoStand.Height = new GridLength(40);
            panelNeueZushlagetand.Height = new GridLength(0);
            panelNeueKontoStand.Height = new GridLength(40);

            dockAusbezahlen.IsEnabled = true;

            if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
            {
                // Time off takes its hours from the work schedule, so the hours panel is disabled.
                dockAusbezahlen.IsEnabled = false;

                TimeTableDay curDayTTD;
                // The schedule query works with the time-recording User form of the employee;
                // without a selected date, today is queried.
                User atmUser = AbsenceManagementConversions.ToZeiterfassungUser(mitarbeiter.AbsUser);
                if (datepickerDate.SelectedDate != null)
                    curDayTTD = Facade.Instance.GetWorkDayDataForTimeInterval(atmUser, datepickerDate.SelectedDate.Value, datepickerDate.SelectedDate.Value, kuerzenAufZEAktivierungszeit).SingleOrDefault();
                else
                    curDayTTD = Facade.Instance.GetWorkDayDataForTimeInterval(atmUser, (DateTimeOffset)DateTime.Now, (DateTimeOffset)DateTime.Now, kuerzenAufZEAktivierungszeit).SingleOrDefault();

                // A day carrying a holiday with multiplier 0.5 offers no day-part choice.
                // DefaultIfEmpty(1) makes a day without holidays yield 1, so the row stays
                // visible. For example, multipliers {1, 0.5} give a minimum of 0.5 and hide the
                // row, and no holidays gives 1 and keeps it. The query expects exactly one day
                // back.
                if ((curDayTTD.Holidays.Select(hd => hd.Multiplier).DefaultIfEmpty(1).Min() == 0.5))
                {
                    cboTageszeit.SelectedIndex = 0;
                    dockAbfeiern.IsEnabled = false;
                    dockAbfeiern.Height = new GridLength(0);
                    return;
                }

                // Any other working day keeps the whole-day, morning and afternoon choice.
                dockAbfeiern.IsEnabled = true;
                dockAbfeiern.Height = new GridLength(32);
                return;
            }

            if (ArtSelected.Art == UberstundenEintragArt.Auszahlen)
            {
                // Payouts carry no day part: index 0, the whole-day item, is selected and the row
                // is hidden.
                cboTageszeit.SelectedIndex = 0;
                dockAbfeiern.IsEnabled = false;
                dockAbfeiern.Height = new GridLength(0);
                return;
            }
            else if (ArtSelected.Art == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
            {
                // A one-time credit is handled like a payout: whole day, row hidden.
                cboTageszeit.SelectedIndex = 0;
                dockAbfeiern.IsEnabled = false;
                dockAbfeiern.Height = new GridLength(0);
                return;
            }
            else if (ArtSelected.Art == UberstundenEintragArt.Reduzierung)
            {
                // A reduction is also recorded as a whole day without a day-part choice.
                cboTageszeit.SelectedIndex = 0;
                dockAbfeiern.IsEnabled = false;
                dockAbfeiern.Height = new GridLength(0);
                return;
            }
            else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
            {
                // Surcharge types have no day part; the save path writes ALL_DAY for them.
                dockAbfeiern.Height = new GridLength(0);

                panelZusclageStand.Height = new GridLength(20);
                panelNeueZushlagetand.Height = new GridLength(20);

                // Payouts only lower the surcharge balance, so the flex balance rows are hidden.
                // Conversions move the hours into the flex account, which DatenValidation adds to
                // Kontostand, so both balances are shown.
                if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen)
                {
                    panelKontoStand.Height = new GridLength(0);
                    panelNeueKontoStand.Height = new GridLength(0);
                }
                else
                {
                    panelKontoStand.Height = new GridLength(20);
                    panelNeueKontoStand.Height = new GridLength(20);
                }

                // The label names the taxed balance for the two taxed types and the tax-free
                // balance otherwise, matching the balance SettxtKontostandText puts next to it.
                lblZushlage.Text = ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo
                    ? SuiteI18N.Res("TxtZuschlageStandMitSteuern")
                    : SuiteI18N.Res("TxtZuschlageStandOhneSteuern");

            }
        }

		private void SetCboArtSelectedItem()
		{
			// Edit mode only, since it reads ZahlungAbfeiernListeneintrag without a null check.
			// Finds the list entry whose type matches the flags on the stored entry's Type; the
			// first match wins. If the matching type was filtered out of ArtListe, nothing is
			// selected.
			foreach (UeberstundenArtEintrag art in ArtListe)
			{
				if (art.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto && ZahlungAbfeiernListeneintrag.Type.IsZeAbsenceDays ||
					art.Art == UberstundenEintragArt.Auszahlen && ZahlungAbfeiernListeneintrag.Type.IstAusZahlung ||
					art.Art == UberstundenEintragArt.EinmaligeUeberstundengutschrift && ZahlungAbfeiernListeneintrag.Type.IstGutSchrift ||
					art.Art == UberstundenEintragArt.Reduzierung && ZahlungAbfeiernListeneintrag.Type.IstReduzierung ||
					art.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen && ZahlungAbfeiernListeneintrag.Type.IstZuschlageTaxAuszahlung ||
                    art.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen && ZahlungAbfeiernListeneintrag.Type.IstZuschlageTaxFreeAuszahlung ||
                    art.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo && ZahlungAbfeiernListeneintrag.Type.IstZuschlageTaxConvert ||
					art.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo && ZahlungAbfeiernListeneintrag.Type.IstZuschlageTaxFreeConvert)
				{
					// Assigning the property runs cboArtSelectionChanged and LoadZeittypen. An
					// already selected type is kept, and the sign box is then set from that type.
					if (ArtSelected == null) { ArtSelected = art; }

					// The sign box is shown for time off and payout. cboArtSelectionChanged, which
					// Window_Loaded runs afterwards, recomputes this and also shows it for
					// reductions.
					if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto || ArtSelected.Art == UberstundenEintragArt.Auszahlen)
					{
						BoxVorzeichen.Visibility = Visibility.Visible;
					}
					else
					{
						BoxVorzeichen.Visibility = Visibility.Collapsed;
					}

					break;
				}
			}
		}

		/// <summary>
		/// TIMRA-84
		/// </summary>
		private void SetCboZeittypenSelectedItem()
		{
			//-> Wichtig zu unterscheiden wird hier zwischen ausserhalb einer Arbeitstagesraster und innerhalb eines Arbeitstagesraster
			//-> Einträgen im Fenster und nach dem Auslesen eines CalenderEintrags muss sogar noch zwischen Überstunden und Überstundenabwesenheit unterschieden werden
			//-> Dies hier ist ein Fall, um im Fenster einen Abfeiern-Eintrag einzustellen

			cboTageszeit.SelectionChanged -= new SelectionChangedEventHandler(cboTageszeit_SelectionChanged);

			// Maps the stored day-time ID (ALL_DAY, MORNING, AFTERNOON) to the item with the
			// matching Tag. Any other ID leaves the current selection unchanged. The change
			// handler is detached during the loop so selecting the item does not overwrite the
			// loaded hours.
			foreach (ComboBoxItem item in Zeittypen)
			{
				if (ZahlungAbfeiernListeneintrag.EntryDayTime.ID == "ALL_DAY")
				{
					if ((EventTimeTypes)item.Tag == EventTimeTypes.WholeDay)
					{
						cboTageszeit.SelectedItem = item;
						break;
					}
				}
				else if (ZahlungAbfeiernListeneintrag.EntryDayTime.ID == "MORNING")
				{
					if ((EventTimeTypes)item.Tag == EventTimeTypes.MorningHalfDay)
					{
						cboTageszeit.SelectedItem = item;
						break;
					}
				}
				else if (ZahlungAbfeiernListeneintrag.EntryDayTime.ID == "AFTERNOON" && (EventTimeTypes)item.Tag == EventTimeTypes.AfternoonHalfDay)
				{
					cboTageszeit.SelectedItem = item;
					break;
				}
			}

			cboTageszeit.SelectionChanged += new SelectionChangedEventHandler(cboTageszeit_SelectionChanged);
		}

		/// <summary>
		/// Prepares the dialog once it is shown. In edit mode the controls are filled from the
		/// stored entry and the type selector is locked; in create mode a default type, whole day
		/// and today's date are set. Panels and balances are then recomputed, and the change
		/// handlers are attached last so that the initial filling does not trigger them. Exceptions
		/// are only logged.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                txtMitarbeiter.Text = mitarbeiter.FullName;

                if (ZahlungAbfeiernListeneintrag != null)
                {
                    isNewEntry = false;
                    ArtIsEnabled = false;
                    Title = SuiteI18N.Res("BtnChangeOvertimeEntry");
                    Title += " " + mainWindow.titleVersion;

                    // No date handler is attached yet, so this does not fetch balances; that
                    // happens through cboArtSelectionChanged further down.
                    datepickerDate.SelectedDate = ZahlungAbfeiernListeneintrag.EntryStart;

                    // Stored minutes become hours without their sign, e.g. -150 minutes shows as
                    // 2.5 hours.
                    tpStunden.Value = Math.Abs(ZahlungAbfeiernListeneintrag.OverTimeMinutes) / 60.0;


                    SetCboArtSelectedItem();

                    if (ZahlungAbfeiernListeneintrag.IstOverTimeCustom)
                    {
                        // A custom entry selects the last item, which is the from/to item once a
                        // time-off type has rebuilt the list, and shows the from/to pickers with
                        // the stored times as fractional hours, e.g. 08:30 becomes 8.5.
                        cboTageszeit.SelectedItem = Zeittypen.Last();

                        dockVonBis.Visibility = Visibility.Visible;
                        dockAusbezahlen.Visibility = Visibility.Collapsed;

                        dtpVon.Value = ZahlungAbfeiernListeneintrag.EntryStart.TimeOfDay.TotalHours;
                        dtpBis.Value = ZahlungAbfeiernListeneintrag.EntryEnd.TimeOfDay.TotalHours;
                    }
                    else
                    {
                        SetCboZeittypenSelectedItem();
                    }

                    txtKommentar.Text = ZahlungAbfeiernListeneintrag.Comment;
                }
                else
                {
                    isNewEntry = true;
                    ArtIsEnabled = true;
                    Title = SuiteI18N.Res("BtnNewOvertimeEntry");
                    Title += " " + mainWindow.titleVersion;

                    // Picks the first type in enum order unless a constructor preselected one; the
                    // setter runs cboArtSelectionChanged before any date is set, so no balances
                    // are fetched yet.
                    if (ArtListe.Count > 0 && ArtSelected == null) { ArtSelected = ArtListe[0]; }

                    cboTageszeit.SelectedIndex = 0;
                    datepickerDate.SelectedDate = DateTime.Now;
                }

                // Run again now that type, date and day part are all set, so the panels and
                // balances reflect the final state.
                SetAusbezahlen_Abfeiern_panels();

                cboArtSelectionChanged();

                cboTageszeit.SelectionChanged += new SelectionChangedEventHandler(cboTageszeit_SelectionChanged);
                datepickerDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(datepickerDate_SelectedDateChanged);
                tpStunden.LostFocus += new RoutedEventHandler(tpStunden_LostFocus);

                // Focuses the hours box and marks its first two characters, the same selection the
                // Tab focus handler makes.
                tpStunden.Focus();
                tpStunden.Select(0, 2);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog with a negative result.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Restores the window when it is activated while minimised.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (this.WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Saves the entry. Without a date nothing happens. Without edit rights for the employee's
        /// time stamps, a type-specific message is shown and the dialog closes with false.
        /// Otherwise a CalendarEntry is built from the controls, given a calendar class and a day
        /// part, and passed to the facade; success closes with true, failure with false. Any
        /// exception is logged, reported and closes with false.
        /// </summary>
        private void btnRequest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                

                if (!datepickerDate.SelectedDate.HasValue) { return; }

                if (Facade.Instance.LoggedUserMayEditTimeStampsOfUser((long)mitarbeiter.ID))
                {
                    UberstundenEintragArt typ = ArtSelected.Art;

                    CalendarEntry uebEintrag = new CalendarEntry();
                    if (isNewEntry)
                    {
                        // ID 0 creates a new entry; in edit mode the stored ID is reused so the
                        // facade receives the existing entry's ID.
                        uebEintrag.ID = 0;
                    }
                    else
                    {
                        uebEintrag.ID = (ulong)ZahlungAbfeiernListeneintrag.ID;
                    }

                    uebEintrag.UserID = mitarbeiter.ID;
                    // Start and end both begin as the selected date; only the custom time-off
                    // branch adds times of day.
                    uebEintrag.EntryStart = datepickerDate.SelectedDate.Value;
                    uebEintrag.EntryEnd = datepickerDate.SelectedDate.Value;

                    // Each type maps to one calendar class string; SetCboArtSelectedItem reads
                    // these types back through the flags on the entry's Type.
                    if (typ == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZE_MOD_ABSENCE_DAYS";
                    }
                    else if (typ == UberstundenEintragArt.Auszahlen)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZE_MOD_AUSZAHLUNG";
                    }
                    else if (typ == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZE_GUT_SCHRIFT";
                    }
                    else if (typ == UberstundenEintragArt.Reduzierung)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZE_REDUZIERUNG";
                    }
                    else if (typ == UberstundenEintragArt.ZuschlagTaxAusbezahlen)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZUSCHLAGE_TAX_AUS";
                    }
                    else if (typ == UberstundenEintragArt.ZuschlagFreeAusbezahlen)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZUSCHLAGE_FREE_AUS";
                    }
                    else if (typ == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZUSCHLAGE_TAX_CONV";
                    }
                    else if (typ == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
                    {
                        uebEintrag.Type = new CalendarEntryType();
                        uebEintrag.Type.CalClass = "ZUSCHLAGE_FREE_CONV";
                    }


                    // Custom time off: minutes come from the from/to difference, e.g. from 8.0 to
                    // 12.5 gives 4.5 hours, which is 270 minutes, and start and end get those
                    // times of day. The pickers must hold values here;
                    // NeuenKontostandAktualisieren keeps the button disabled while either is
                    // empty.
                    if (ArtSelected != null && ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto && cboTageszeit.SelectedItem != null && (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag == EventTimeTypes.Uberstunden)
                    {
                        uebEintrag.OverTime = (int)TimeSpanUtil.FromDoubleHours(dtpBis.Value.Value - dtpVon.Value.Value).TotalMinutes;
                        uebEintrag.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");

                        uebEintrag.EntryStart = (DateTimeUtil.GetStartOfDay(uebEintrag.EntryStart) + TimeSpan.FromHours(dtpVon.Value.Value));
                        uebEintrag.EntryEnd = (DateTimeUtil.GetStartOfDay(uebEintrag.EntryEnd) + TimeSpan.FromHours(dtpBis.Value.Value));
                        uebEintrag.IstOverTimeCustom = true;
                    }
                    else
                    {
                        // Other types take the hours box, e.g. 2.25 hours gives 135; the int cast
                        // drops any fraction of a minute.
                        uebEintrag.OverTime = (int)TimeSpanUtil.FromDoubleHours(tpStunden.Value.Value).TotalMinutes;
                    }

                    uebEintrag.Comment = this.txtKommentar.Text;


                    // Buchung im GUI verarbeiten
                    string antragAusgabeText = string.Empty;

                    // Read once for the standard branches below; the custom branch reads the Tag
                    // again.
                    EventTimeTypes eventTimeType = (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag;
					
					// Surcharge types are always recorded as a whole day.
					if (typ == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
						typ == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
						typ == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo ||
						typ == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
					{
						uebEintrag.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
					}
					else if (typ == UberstundenEintragArt.AbfeiernVonGleitzeitkonto && (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag == EventTimeTypes.Uberstunden)
					{
						//are both dates on the same day
						if ((uebEintrag.EntryStart.Year == uebEintrag.EntryEnd.Year) &&
							(uebEintrag.EntryStart.Month == uebEintrag.EntryEnd.Month) &&
							(uebEintrag.EntryStart.Day == uebEintrag.EntryEnd.Day))
						{
							//just one day selected
							if (uebEintrag.OverTimeMinutes <= (60 * 6))
							{
								// Noon of the entry's day is the reference point for deciding
								// which half a short custom range belongs to.
								DateTime lm = new DateTime(uebEintrag.EntryStart.Year, uebEintrag.EntryStart.Month, uebEintrag.EntryStart.Day, 12, 0, 0);

								//use difference between times to middle of day to be flexible in case half day is not exactly in middle of day (when rasters are used)
								//-> 9:00 - 12:30 vs. 13:00 - 16:30
								TimeSpan startdiff = lm - uebEintrag.EntryStart;
								// Traced: 09:00–12:30 gives startdiff 3 h and enddiff 0.5 h, so
								// MORNING; 13:00–16:30 gives startdiff -1 h and enddiff 4.5 h, so
								// AFTERNOON. Equal distances give AFTERNOON.
								TimeSpan enddiff = uebEintrag.EntryEnd - lm;

								if (startdiff <= enddiff)
								{
									uebEintrag.EntryDayTime = new CalendarEntryDayTime("AFTERNOON", "AFTERNOON");
								}								
								else
								{
									uebEintrag.EntryDayTime = new CalendarEntryDayTime("MORNING", "MORNING");
								}							
							}
							else
							{
								// Custom ranges with OverTimeMinutes above 360 (six hours) count
								// as a whole day.
								uebEintrag.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
							}
						}
						else
						{
							uebEintrag.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
						}
					}
                    else if (eventTimeType == EventTimeTypes.WholeDay)
                    {
                        // Non-custom entries take the day part straight from the selected item's
                        // Tag.
                        uebEintrag.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
                    }
                    else if (eventTimeType == EventTimeTypes.MorningHalfDay)
                    {
                        uebEintrag.EntryDayTime = new CalendarEntryDayTime("MORNING", "MORNING");
                    }
                    else if (eventTimeType == EventTimeTypes.AfternoonHalfDay)
                    {
                        uebEintrag.EntryDayTime = new CalendarEntryDayTime("AFTERNOON", "AFTERNOON");
                    }


                    // Localised texts for a same-type entry in the same period and for an overtime
                    // collision, keyed by their resource names and handed to the facade.
                    Dictionary<string, string> fText = new Dictionary<string, string>();

                    fText.Add("DialogCalendarEntryMSGGleicTypInGleichPeriod", SuiteI18N.Res("DialogCalendarEntryMSGGleicTypInGleichPeriod"));

                    fText.Add("DialogUeberstundenEntryCollision", SuiteI18N.Res("DialogUeberstundenEntryCollision"));

                    // A non-zero result means the entry was stored. antragAusgabeText can still
                    // come back filled; that text is then shown as a warning in place of the
                    // type's success message.
                    if (Facade.Instance.CreateOvertimeEntryInUM4(uebEintrag, fText, ref antragAusgabeText) != 0)
                    {

                        if(antragAusgabeText.Equals(string.Empty))
                        {
                            if (typ == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
{
                                MessageBox.Show(SuiteI18N.Res("DialogUeberstundenAbfeiernGespeichert"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
                            else if (typ == UberstundenEintragArt.Auszahlen)
                            {
                                MessageBox.Show(SuiteI18N.Res("DialogUeberstundenAuszahlenGespeichert"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
                            else if (typ == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
                            {
                                MessageBox.Show(SuiteI18N.Res("DialogUeberstundenUberstundengutschriftGespeichert"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
                            else if (typ == UberstundenEintragArt.Reduzierung)
                            {
                                MessageBox.Show(SuiteI18N.Res("DialogUeberstundenReduzierungGespeichert"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
							else if (typ == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
									 typ == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
									 typ == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo ||
									 typ == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
							{
								MessageBox.Show(SuiteI18N.Res("TxtZuschlageEntryGespeichert"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
                        }
                        else
                        {
                            MessageBox.Show(antragAusgabeText, SuiteI18N.Res("TxtInformationen"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        
                        
                        // Only time-off entries trigger a full reload of the main window's grid.
                        if (typ == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
                        {
                            var lotypL = new List<ExterneChangedVariant>();
                            lotypL = FlexGridUtil.AddNewAction(lotypL, ExterneChangedVariant.All);
                            GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.LocalPropertyChanged, lotypL);
                        }
                    }
                    else
                    {
                        // On failure the facade's text goes into the error message, and the dialog
                        // closes with false.
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichErstellen") + Environment.NewLine + Environment.NewLine + antragAusgabeText + string.Format(SuiteI18N.Res("DialogUeberstundenBitteDenEintraginDerSuiteErstellen"), Environment.NewLine), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        this.DialogResult = false;
                        return;
                    }

                    // Reached only after a successful save.
                    this.DialogResult = true;
                }
                else
                {
                    
                    // No edit rights: the message depends on the type and nothing is sent to the
                    // facade.
                    if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtAbfeiernBerechtigungsproblem"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (ArtSelected.Art == UberstundenEintragArt.Auszahlen)
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtAuszahlenBerechtigungsproblem"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (ArtSelected.Art == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtUberstundengutschriftBerechtigungsproblem"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (ArtSelected.Art == UberstundenEintragArt.Reduzierung)
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtReduzierungBerechtigungsproblem"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
							 ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
							 ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo ||
							 ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
					{
						MessageBox.Show(SuiteI18N.Res("TxtZuschlageEntryBerechtigungsproblem"), SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}

					this.DialogResult = false;
                }
            }
            catch(Exception ex)
            {
                // Exceptions anywhere in the save are logged and reported with the generic
                // not-created message.
                AppLogManager.Error(ex);
                MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichErstellen"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.DialogResult = false;
            }
        }

		/// <summary>
		/// Decides whether the given hours may be requested for the selected type and date, and
		/// writes the projected balances into the text blocks as a side effect. Time off is checked
		/// against the day itself; the other types only project a new balance. Returns false
		/// without a date, with negative hours, or when a time-off check fails.
		/// </summary>
		private bool DatenValidation(double stunden)
        {
            // TIMRA-86

            decimal neuKontostand = 0;
            decimal zuschlageTaxStand = 0;

            bool validationResult = true;

            // The reduction notice is hidden and the new-balance panel shown on every call; time
            // off in a non-future month swaps them further down.
            this.txtReduzieren.Visibility = Visibility.Collapsed;
            panelNewKontoStand.Visibility = Visibility.Visible;

            if (!datepickerDate.SelectedDate.HasValue) { return false; }
            if (stunden < 0) { return false; }

            if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
            {
                bool abwesenheitenAnzeigen = true;
                ulong ignoredIDZeitsaldo = 0; //-> für custom Dayperiod mit Zeiten

                if (ZahlungAbfeiernListeneintrag != null)
                {
                    // Excludes the entry being edited (0 for a new entry) from the day data, so
                    // its own hours do not count against the day.
                    ignoredIDZeitsaldo = ZahlungAbfeiernListeneintrag.ID;
                }

                AuswertungMonatsberichtTagDto tagDaten = Facade.Instance.ErmittleTagesdaten(mitarbeiter, datepickerDate.SelectedDate.Value, null, null, null, null, null, null, null, null, ohneCalendarEntry: ignoredIDZeitsaldo);
                // Holidays and days without planned work are rejected with a message; every other
                // time-off failure returns silently.
                if (tagDaten.IsFeiertag)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenAbfeiernAnFeiertag"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else if (tagDaten.keineArbeitszeitGeplant)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenAbfeiernAnNichtArbeitstag"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Hours must be above 0 and at most the day's target time, e.g. with an 8-hour
                // target, 9 fails and 4 passes.
                TimeSpan span = tagDaten.SollTagesarbeitszeit;
                if (stunden > span.TotalHours)
                {
                    return false;
                }

                if (stunden < 0)
                {
                    return false;
                }

                if (stunden == 0)
                {
                    return false;
                }
            }
            else if (ArtSelected.Art == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
            {
                // Credit and conversion add to the flex balance and reduction subtracts; surcharge
                // payouts leave it unchanged; the remaining type, payout, subtracts. For example,
                // a balance of 10 with a 3-hour payout projects 7.
                neuKontostand = Kontostand + (decimal)stunden;
            }
			else if (ArtSelected.Art == UberstundenEintragArt.Reduzierung)
			{
                neuKontostand = Kontostand - (decimal)stunden;
            }
			else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
					 ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen)
			{
                neuKontostand = Kontostand;
            }
            else if (ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo ||
                     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
            {
                neuKontostand = Kontostand + (decimal)stunden;
            }
            else
            {
                neuKontostand = Kontostand - (decimal)stunden;
            }

            // Projected texts are written only for dates up to the current month; later months get
            // a dash from DateIsInFuture.
            if (!DateIsInFuture(datepickerDate.SelectedDate.Value))
            {
                if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
                {
                    // For time off the panel shows how much the target time is reduced instead of
                    // a new balance.
                    this.txtReduzieren.Visibility = Visibility.Visible;
                    panelNewKontoStand.Visibility = Visibility.Collapsed;

                    if (ArtSelected != null && ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto && cboTageszeit.SelectedItem != null &&
                        (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag == EventTimeTypes.Uberstunden)
                    {
                        // The custom range uses the from/to difference, which is 0 while either
                        // picker is empty.
                        double vonBisStunden = 0;
                        if (dtpBis.Value != null && dtpVon.Value != null)
                        {
                            vonBisStunden = dtpBis.Value.Value - dtpVon.Value.Value;
                        }

                        this.txtReduzieren.Text = SuiteI18N.Res("DialogUeberstundenErfassenAbfeiernSollzeitWirdReduziert") + " " + TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours(vonBisStunden), false) + " " + SuiteI18N.Res("TxtHours");
                        this.txtVonBisStunden.Text = (TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours(vonBisStunden), false));
                    }
                    else
                    {
                        this.txtReduzieren.Text = SuiteI18N.Res("DialogUeberstundenErfassenAbfeiernSollzeitWirdReduziert") + " " + TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours(stunden), false) + " " + SuiteI18N.Res("TxtHours");
                    }
                }
                else if (ArtSelected.Art == UberstundenEintragArt.EinmaligeUeberstundengutschrift)
                {
                    this.txtKontostandNeu.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)neuKontostand), false);
                }
                else
                {
#pragma warning disable CA1305 // Specify IFormatProvider
                    this.txtKontostandNeu.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)neuKontostand), false);
#pragma warning restore CA1305 // Specify IFormatProvider
                }
            }

                

			// The taxed and tax-free payouts and conversions all lower their own surcharge balance
			// by the hours, e.g. 5 hours taxed minus 2 converted projects 3.
			if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
				ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo)
			{
                zuschlageTaxStand = ZuschlageTaxStand - (decimal)stunden;
                this.txtZuschlageKontoNeu.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)zuschlageTaxStand), false);
            }
			else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
				     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
			{
                zuschlageTaxStand = ZuschlageTaxFreeStand - (decimal)stunden;
                this.txtZuschlageKontoNeu.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)zuschlageTaxStand), false);
            }

            // Called again after the surcharge text was written, so a date in a later month
            // replaces that text with a dash as well.
            DateIsInFuture(datepickerDate.SelectedDate.Value);

            return validationResult;
        }

        /// <summary>
        /// Compares only year and month with today: any date in a later month counts as future, a
        /// later day in the current month does not. With today mid-March, 31 March gives false and
        /// 1 April gives true. On true both projected texts are set to a dash.
        /// </summary>
        private bool DateIsInFuture(DateTime date)
        {
            bool result = false;
            if (date.Year > DateTime.Now.Year || (date.Year == DateTime.Now.Year && date.Month > DateTime.Now.Month))
            {
                txtKontostandNeu.Text = "-";
                txtZuschlageKontoNeu.Text = "-";

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Refreshes the balances, validates the current input and enables Request only when both
        /// the period checks and the validation pass. Custom time off validates the from/to
        /// difference and other cases the hours box; an empty value disables the button. Validation
        /// runs only after balances were fetched.
        /// </summary>
        private void NeuenKontostandAktualisieren()
        {
            // TIMRA-86

            bool enableRequest = true;
            using (new WaitCursor())
            {
                if (datepickerDate.SelectedDate.HasValue)
                {
                    // Without a date the fetch is skipped, the flag stays as it was, and a false
                    // flag keeps the button disabled.
                    KontostandAktualisieren();
                }

                if (KontostandAktualisieren_RequestEnabled)
                {
                    if (ArtSelected != null && ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto && cboTageszeit.SelectedItem != null && (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag == EventTimeTypes.Uberstunden)
                    {
                        if (!dtpBis.Value.HasValue || !dtpVon.Value.HasValue)
                        {
                            enableRequest = false;
                        }
                        else
                        {
                            enableRequest = DatenValidation(dtpBis.Value.Value - dtpVon.Value.Value);
                        }
                    }
                    else if (!tpStunden.Value.HasValue)
                    {
                        enableRequest = false;
                    }
                    else
                    {
                        enableRequest = DatenValidation(tpStunden.Value.Value);
                    }
                }

                btnRequest.IsEnabled = enableRequest && KontostandAktualisieren_RequestEnabled;
            }
        }

        /// <summary>
        /// Fills the three balances through ref parameters, so the caller writes straight into its
        /// fields. The report is always taken for the current month, not the selected date.
        /// Surcharge balances are the month's surcharge total minus payments minus hours already
        /// converted, e.g. 12 − 3 − 4 = 5 hours.
        /// </summary>
        private void GetArbeitsZeitKonto(ref decimal kontostand, ref decimal zuschlageTaxStand, ref decimal zuschlageTaxFreeKonto)
        {
            DateTime curDate = DateTimeUtil.GetFirstDayOfMonth(DateTime.Now);
            bool kuerzenAufZEAktivierungszeitTrue = true;

            MonatsAllWerte mitarbeiterdaten = Facade.Instance.GetData4Monatsbericht(mitarbeiter, curDate, kuerzenAufZEAktivierungszeitTrue);

            kontostand = (decimal)mitarbeiterdaten.StandardkontoAktuell;
         zuschlageTaxStand = (decimal)mitarbeiterdaten.ZuschlagWerte.SaldoMonatTax().TotalHours
            - (decimal)mitarbeiterdaten.ZuschlageZahlungTax
            - (decimal)mitarbeiterdaten.UeberstundenAusZuschlageTax;
         zuschlageTaxFreeKonto = (decimal)mitarbeiterdaten.ZuschlagWerte.SaldoMonatTaxFree().TotalHours
            - (decimal)mitarbeiterdaten.ZuschlageZahlungTaxFree
            - (decimal)mitarbeiterdaten.UeberstundenAusZuschlageTaxFree;
        }

        /// <summary>
        /// Runs the period checks and fetches balances only while the flag is false; once it is
        /// true, only a missing date counts as failure. A date before global activation, before the
        /// employee's activation, or in a closed month (or one followed by a closed month) shows an
        /// error, resets the date to today and the hours to 0. Failures zero the balances and clear
        /// the flag so the next call retries; success sets it. The display is refreshed at the end.
        /// </summary>
        private void KontostandAktualisieren()
        {
            using (new WaitCursor())
            {
                bool requestPossible = true;

                if (!KontostandAktualisieren_RequestEnabled)
                {
                    if (datepickerDate.SelectedDate.HasValue)
                    {
                        // A month counts as closed here if it, or at least one later month, is
                        // closed for the employee.
                        bool isMonatAbgeschlossen = Facade.Instance.IsMonatAbgeschlossen(mitarbeiter.ID, datepickerDate.SelectedDate.Value) || Facade.Instance.IsMindEinFolgemonatAbgeschlossen(mitarbeiter.ID, datepickerDate.SelectedDate.Value);


                        // The selected date is paired with the current local offset so it can be
                        // compared with the DateTimeOffset activation dates.
                        DateTimeOffset offsetDateTime = new DateTimeOffset(datepickerDate.SelectedDate.Value, DateTimeOffset.Now.Offset);

                        // The global check compares full instants, while the employee check
                        // compares only the date parts.
                        bool zeitstampVorZeitaktivierung = ge.ZeiterfassungAktiv && ge.ZeiterfassungAktivSeit.HasValue && ge.ZeiterfassungAktivSeit > offsetDateTime;
                        bool zeitstamptVorMitarbeiterAktiviert = me.ZeiterfassungAktiv && me.ZeiterfassungAktivSeit.HasValue && me.ZeiterfassungAktivSeit.Value.Date > offsetDateTime.Date;
                        if (zeitstampVorZeitaktivierung)
                        {
                            MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenVorAktivierung"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                            datepickerDate.SelectedDate = DateTime.Now.Date;
                            tpStunden.Value = 0;
                            requestPossible = false;
                        }
                        else if (zeitstamptVorMitarbeiterAktiviert)
                        {
                            MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenVorAktivierungMitarbeiter"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                            datepickerDate.SelectedDate = DateTime.Now.Date;
                            tpStunden.Value = 0;
                            requestPossible = false;
                        }
                        else if (isMonatAbgeschlossen)
                        {
                            MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenAbgeschlossenerZeitraum"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
                            datepickerDate.SelectedDate = DateTime.Now.Date;
                            tpStunden.Value = 0;
                            requestPossible = false;
                        }
                        else
                        {
                            // Reached only when every check passes; the fields are filled in
                            // place.
                            GetArbeitsZeitKonto(ref Kontostand, ref ZuschlageTaxStand, ref ZuschlageTaxFreeStand);
                        }
                    }
                    else
                    {
                        requestPossible = false;
                    }
                }
                else
                {
                    if (!datepickerDate.SelectedDate.HasValue)
                    {
                        requestPossible = false;
                    }
                }

                if (!requestPossible)
                {
#pragma warning disable CA1305 // Specify IFormatProvider
                    // Balances are zeroed so that nothing stale is shown for a rejected date.
                    Kontostand = 0;
                    ZuschlageTaxStand = 0;
                    ZuschlageTaxFreeStand = 0;
#pragma warning restore CA1305 // Specify IFormatProvider
                    KontostandAktualisieren_RequestEnabled = false;
                }
                else
                {
                    KontostandAktualisieren_RequestEnabled = true;
                }

                SettxtKontostandText();
            }
        }

        /// <summary>
        /// Writes the current flex balance and, for surcharge types, the matching taxed or tax-free
        /// surcharge balance into the text blocks, then chooses their brushes. A balance of 0 or
        /// above with fetched data gets one brush; a negative or unfetched balance gets the default
        /// brush. Other types leave the surcharge text and brush untouched. ArtSelected must be
        /// set.
        /// </summary>
        private void SettxtKontostandText()
        {
            this.txtKontostand.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)Kontostand), false);
			
			if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
				ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo)
			{
                this.txtZuschlagetand.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)ZuschlageTaxStand), false);
            }
			else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
				     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
			{
                this.txtZuschlagetand.Text = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)ZuschlageTaxFreeStand), false);
            }




            // 0 <= Kontostand counts zero as non-negative, so an empty account uses the same brush
            // as a positive one.
            if (KontostandAktualisieren_RequestEnabled && 0 <= this.Kontostand) { this.KontostandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF008700"); } else { this.KontostandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFA00000"); }
			if (ArtSelected.Art == UberstundenEintragArt.ZuschlagTaxAusbezahlen ||
			    ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo)
            {
				if (KontostandAktualisieren_RequestEnabled && 0 <= this.ZuschlageTaxStand) { this.ZuschlagetandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF008700"); } else { this.ZuschlagetandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFA00000"); }
            }
            else if (ArtSelected.Art == UberstundenEintragArt.ZuschlagFreeAusbezahlen ||
				     ArtSelected.Art == UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo)
            {
                if (KontostandAktualisieren_RequestEnabled && 0 <= this.ZuschlageTaxFreeStand) { this.ZuschlagetandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF008700"); } else { this.ZuschlagetandColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFA00000"); }
            }
        }

        /// <summary>
        /// Reruns everything that depends on the type: panel layout, hours from the schedule,
        /// balances and validation, and the sign box, which is shown for time off, payout and
        /// reduction. Called by the ArtSelected setter and by Window_Loaded. Exceptions are only
        /// logged.
        /// </summary>
        private void cboArtSelectionChanged()
        {
            try
            {
                SetAusbezahlen_Abfeiern_panels();

                // The hours are recomputed before validation so NeuenKontostandAktualisieren
                // checks the value for the new type.
                tpStunden.Value = getStunden();
                NeuenKontostandAktualisieren();

                if (ArtSelected != null)
                {
                        if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto || ArtSelected.Art == UberstundenEintragArt.Auszahlen || ArtSelected.Art == UberstundenEintragArt.Reduzierung)
                        {
                            BoxVorzeichen.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            BoxVorzeichen.Visibility = Visibility.Collapsed;
                        }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Leaving the hours box revalidates the typed value and updates the projected balance and
        /// the Request button.
        /// </summary>
        private void tpStunden_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                NeuenKontostandAktualisieren();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A new date can change the half-holiday check, the schedule hours and the period checks.
        /// The panels are recomputed first, then the flag is cleared to force a fresh fetch, then
        /// the hours are recomputed, and finally everything is revalidated.
        /// </summary>
        private void datepickerDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (datepickerDate.SelectedDate.HasValue)
                {
                    SetAusbezahlen_Abfeiern_panels();

                    KontostandAktualisieren_RequestEnabled = false;
                    this.KontostandAktualisieren();
                    this.tpStunden.Value = getStunden();
                    this.NeuenKontostandAktualisieren();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// TIMRA-86
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboTageszeit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The custom item shows the from/to pickers and starts both at 8, a difference of 0
            // that DatenValidation rejects until the user changes them. Any other day part shows
            // the hours box with hours recomputed from the schedule.
            try
            {
                if (ArtSelected != null && ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto&& cboTageszeit.SelectedItem != null && (EventTimeTypes)((ComboBoxItem)cboTageszeit.SelectedItem).Tag == EventTimeTypes.Uberstunden)
                {
                    dockVonBis.Visibility = Visibility.Visible;
                    dockAusbezahlen.Visibility = Visibility.Collapsed;

                    dtpVon.Value = 8;
                    dtpBis.Value = 8;
                }
                else
                {
                    dockVonBis.Visibility = Visibility.Collapsed;
                    dockAusbezahlen.Visibility = Visibility.Visible;

                    tpStunden.Value = getStunden();
                }

                NeuenKontostandAktualisieren();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// TIMRA-44
        /// </summary>
        private double getStunden()
        {
            // Starts from the hours box. For time off, when editing a non-custom entry or when the
            // selection is not the last day-part item, the hours come from the schedule: planned
            // account time on a planned work day, otherwise regular time on a regular work day.
            // They are halved for any index other than 0 and are 0 without a selection. The result
            // is rounded to two decimals away from zero, e.g. 6.25 halved gives 3.125, which
            // rounds to 3.13.
            double stunden = 0;

            if (tpStunden.Value.HasValue)
            {
                stunden = tpStunden.Value.Value;
            }

            if (ArtSelected.Art == UberstundenEintragArt.AbfeiernVonGleitzeitkonto)
            {
                if ((ZahlungAbfeiernListeneintrag != null && !ZahlungAbfeiernListeneintrag.IstOverTimeCustom) ||
                    (cboTageszeit.SelectedItem != null && cboTageszeit.SelectedItem != Zeittypen.Last()))
                {
                    TimeTableDay curDayTTD;
                    User atmUser = AbsenceManagementConversions.ToZeiterfassungUser(mitarbeiter.AbsUser);

                    if (this.datepickerDate.SelectedDate != null)
                        curDayTTD = Facade.Instance.GetWorkDayDataForTimeInterval(atmUser, datepickerDate.SelectedDate.Value, datepickerDate.SelectedDate.Value, kuerzenAufZEAktivierungszeit).SingleOrDefault();
                    else
                        curDayTTD = Facade.Instance.GetWorkDayDataForTimeInterval(atmUser, (DateTimeOffset)DateTime.Now, (DateTimeOffset)DateTime.Now, kuerzenAufZEAktivierungszeit).SingleOrDefault();

                    // On a day that is neither planned nor regular work, the value from the hours
                    // box is kept.
                    if (curDayTTD.IsPlannedWorkDay) { stunden = curDayTTD.AccountPlannedWorkTime.TotalHours; }
                    else if (curDayTTD.IsRegularWorkDay) { stunden = curDayTTD.RegularWorkTime.TotalHours; }

                    if (cboTageszeit.SelectedItem == null) { stunden = 0; }
                    else if (cboTageszeit.SelectedIndex != 0) { stunden /= 2; }
                }
            }

            // Two decimals keep the value consistent with what the hours box can display.
            stunden = Math.Round(stunden, 2, MidpointRounding.AwayFromZero);

            return stunden;
        }

        /// <summary>
        /// Zeitfeld markiert, wenn Tastatureingabefokus nur per Tab gesetzt wird
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tpStunden_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only Tab-driven focus marks the text; a mouse click keeps the caret where the user
            // clicked.
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                var picker = (Evrolor.WPF.Controls.TimePicker)sender;
				picker.Select(0, 2);
            }
        }

        /// <summary>
        /// TIMRA-86, Aktuallisiert bei Veränderung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtpVonBis_LostFocus(object sender, RoutedEventArgs e)
        {
            // Revalidates the from/to range after either picker loses focus, updating the
            // reduction text and the Request button.
            try
            {
                NeuenKontostandAktualisieren();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
