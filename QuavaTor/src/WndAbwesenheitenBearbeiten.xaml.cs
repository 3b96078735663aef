/*
 * Edits a CalendarEntryType in place. Window_Loaded fills the choice lists and copies each field
 * of EntryType into the controls. The save button checks the inputs, writes them back into that
 * same EntryType object, saves it through the Facade, stores the returned ID, sets isSaved and
 * closes. Colours are shown and typed as "#AARRGGBB" through ToHex and FromHex.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;

namespace QuavaTor
{
    /// <summary>
    /// Edits an absence type (calendar entry type) or makes a new one; saved through
    /// Facade.SetCalendarEntryType. The caller reads isSaved and EntryType.
    /// </summary>
    public partial class WndAbwesenheitenBearbeiten : Window
    {
        public CalendarEntryType EntryType { get; private set; }

        public bool isSaved;

        /// <summary>
        /// The defaults for a new type are an opaque black text colour (ToHex gives "#FF000000")
        /// and a background of -1, which ToHex shows as "#FFFFFFFF". The cast needs unchecked
        /// because 0xFF000000 is larger than int.MaxValue.
        /// </summary>
        public WndAbwesenheitenBearbeiten()
            : this(new CalendarEntryType { VisibleInApp = true, IsAbsence = true, ForeColor = unchecked((int)0xFF000000), BackColor = -1 })
        {
        }

        public WndAbwesenheitenBearbeiten(CalendarEntryType entryType)
        {
            InitializeComponent();
            // No copy is made: the caller's object is changed. Its fields are overwritten before
            // the save call, so after a failed save it holds the edited values while isSaved stays
            // false.
            EntryType = entryType;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The classes offered are those the existing types use.
            cboKlasse.ItemsSource = Facade.Instance.GetCalendarEntryTypes()
                .Select(t => t.CalClass).Where(c => !string.IsNullOrEmpty(c)).Distinct().OrderBy(c => c).ToList();
            // The enum values are boxed, so the SelectedItem assignment below finds the matching
            // value by equality.
            cboVertretung.ItemsSource = Enum.GetValues(typeof(DeputyTypesOfActivation));
            // The statuses WndCalendarEntry starts a new entry of the type with.
            cboStandardstatus.ItemsSource = new[] { CalendarEntryChangeTypes.APPLICATION, CalendarEntryChangeTypes.PLAN, CalendarEntryChangeTypes.APPROVAL };

            txtName.Text = EntryType.AbsName;
            cboKlasse.Text = EntryType.CalClass;
            txtTextfarbe.Text = ToHex(EntryType.ForeColor);
            txtHintergrund.Text = ToHex(EntryType.BackColor);
            txtPrioritaet.Text = EntryType.prioritaet.ToString();
            cboVertretung.SelectedItem = EntryType.DeputyActivation;
            chkSichtbar.IsChecked = EntryType.VisibleInApp;
            chkAbwesenheit.IsChecked = EntryType.IsAbsence;
            chkExchange.IsChecked = EntryType.DoExchangeEntry;
            chkAbwesenheitsnotiz.IsChecked = EntryType.OutOfOfficeMail;
            chkPlanung.IsChecked = EntryType.PlanMode;
            // Only the three offered statuses can be selected; any other ChangeID leaves no
            // selection, and saving then falls back to APPLICATION.
            cboStandardstatus.SelectedItem = EntryType.DefaultStatus.ChangeID;
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            int prioritaet;
            int? foreColor = FromHex(txtTextfarbe.Text);
            int? backColor = FromHex(txtHintergrund.Text);
            // Name and class must not be blank, the priority must be an int, and both colours must
            // parse. Every failed check shows the same message and keeps the window open.
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(cboKlasse.Text)
                || !int.TryParse(txtPrioritaet.Text, out prioritaet) || foreColor == null || backColor == null)
            {
                MessageBox.Show(SuiteI18N.Res("MsgFehler"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            EntryType.AbsName = txtName.Text.Trim();
            EntryType.CalClass = cboKlasse.Text.Trim();
            EntryType.ForeColor = foreColor.Value;
            EntryType.BackColor = backColor.Value;
            EntryType.prioritaet = prioritaet;
            // With no selection, the deputy activation becomes UNDEFINED.
            EntryType.DeputyActivation = cboVertretung.SelectedItem == null ? DeputyTypesOfActivation.UNDEFINED : (DeputyTypesOfActivation)cboVertretung.SelectedItem;
            EntryType.VisibleInApp = chkSichtbar.IsChecked == true;
            EntryType.IsAbsence = chkAbwesenheit.IsChecked == true;
            EntryType.DoExchangeEntry = chkExchange.IsChecked == true;
            EntryType.OutOfOfficeMail = chkAbwesenheitsnotiz.IsChecked == true;
            EntryType.PlanMode = chkPlanung.IsChecked == true;
            EntryType.DefaultStatus = new CalendarEntryChange(cboStandardstatus.SelectedItem as string ?? CalendarEntryChangeTypes.APPLICATION);

            try
            {
                // The Facade returns the ID the type is stored under, so a new type gets its ID
                // here.
                EntryType.ID = Facade.Instance.SetCalendarEntryType(EntryType);
                isSaved = true;
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(SuiteI18N.Res("MsgFehler"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static string ToHex(int argb)
        {
            // "X8" prints the int as 8 hex digits of its two's complement: -1 gives "#FFFFFFFF".
            return "#" + argb.ToString("X8");
        }

        private static int? FromHex(string text)
        {
            try
            {
                // ColorConverter also accepts "#RRGGBB", which gets alpha FF, and colour names
                // such as "Red".
                Color color = (Color)ColorConverter.ConvertFromString(text.Trim());
                // The shift of alpha into the top byte gives a negative int when alpha is 128 or
                // more, so "#FF000000" comes back as the same value ToHex was given.
                return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
            {
                // Only text the converter rejects maps to null; other exceptions pass to the
                // caller.
                return null;
            }
        }
    }
}
