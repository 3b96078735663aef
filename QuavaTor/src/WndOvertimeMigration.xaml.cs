/*
 * Dialog that takes over an employee's overtime balance into the overtime account for the month
 * before a reference date. The reference date is the activation date of time recording if set,
 * otherwise now. On load it shows the employee and the target month, then displays a proposed
 * value and the standard-account balance for that month. It also asks the facade whether the
 * transfer may be saved, enabling or disabling the save button and explaining why. Saving checks
 * that the balance text parses as a number in the UI culture, then writes it with a marker remark
 * to the month stored in vorhMonat. Window_Loaded must therefore run before btnSave_Click.
 */
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Common;
using Evrolor.Zeiterfassung.Data.Overtime;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using System.Globalization;

namespace QuavaTor
{
    /// <summary>
    /// Interactions logic for WndOvertimeMigration.xaml
    /// </summary>
    public partial class WndOvertimeMigration : Window
    {
        #region Felder

        private MainWindow mainWindow;
        private Mitarbeiter mitarbeiter;
        /// <summary>
        /// Target month of the migration. It starts as the current time, is replaced in
        /// Window_Loaded by the month before the reference date, and is read again by
        /// btnSave_Click.
        /// </summary>
        private DateTime vorhMonat = DateTime.Now;

        #endregion

        #region Konstruktoren

        public WndOvertimeMigration(Mitarbeiter mitarbeiter)
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
            this.mitarbeiter = mitarbeiter;
        }

        #endregion

        #region Ereignisbehandlung

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TxtMitarbeiter.Text = mitarbeiter.FullName;
            TxtAbteilung.Text = mitarbeiter.OrgUnit.Name;

            var globaleEinstellungen = Facade.Instance.ErmittleGlobaleEinstellungen();
            var mitarbeiterEinstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungenHierarchisch(mitarbeiter.ID);

            // Reference date: now, unless time recording has an activation date. That keeps the
            // migration month before activation.
            DateTime today = DateTime.Now;

            // Abfrage der Migration im Monat welche vor der Aktivierung voraus nicht sinvoll!
            if (mitarbeiterEinstellungen.ZeiterfassungAktivSeit.HasValue)
            {
                // Example: activation on the 15th of a month gives a reference at that day's
                // start, and vorhMonat becomes the 15th of the previous month.
                today = mitarbeiterEinstellungen.ZeiterfassungAktivSeit.Value.Date.GetStartOfDay();
            }

            // AddMonths clamps the day to the target month's length, so the 31st of a month maps
            // to the last day of a shorter previous month.
            vorhMonat = today.AddMonths(-1);

            // Vormonat und Jahr
            var monatJahr = vorhMonat.ToString("MMMM yyyy");
            // "MMMM yyyy" uses the current culture's month names, so the label is localized.
            TxtZumMonat.Text = monatJahr;

            // Passed by ref to the cache-based proposal call. Its value afterwards is not read in
            // this method.
            Dictionary<ulong, int> kontostaendeBuchungenAnzahl = null;

            // Übernahmevorschlag
            decimal results = Facade.Instance.GetVorschlagUMFuerUeberstundenkontoWithCache(mitarbeiter.ID, true, ref kontostaendeBuchungenAnzahl);

            // The proposal is treated as minutes: the decimal is cut to whole minutes and shown as
            // hours. Example: 150 becomes 2.5 hours, displayed as "2.50" with "N" in an en-US UI
            // culture.
            TimeSpan tsResults = new TimeSpan(0, (int)results, 0);
            TxtVorschlagUM.Text = tsResults.TotalHours.ToString("N", CultureInfo.CurrentUICulture.NumberFormat);

            // UM Konto Standard Vorheriger Monat
            decimal stdKontoStandVMon = Facade.Instance.GetKontostandUeberstundenStandardkonto((long)mitarbeiter.ID, vorhMonat);
            // The account balance is shown as is, without minute conversion. This box is the value
            // that gets saved, so the user edits starting from the existing balance. "N" may add
            // group separators, which the later double.Parse with the same culture accepts.
            TxtNeuerKontostand.Text = stdKontoStandVMon.ToString("N", CultureInfo.CurrentUICulture.NumberFormat);

            // Berechtigung prüfen
            UebertragSpeicherbarStatus verbuchenStatus = Facade.Instance.IsUMUebertragSpeicherbar(mitarbeiter.ID, globaleEinstellungen);
            // Saving is possible only on success. A failure code matching none of the four handled
            // cases disables saving without any message.
            btnSave.IsEnabled = verbuchenStatus.Erfolgreich;
            if (!verbuchenStatus.Erfolgreich)
            {
                if (verbuchenStatus.Fehler == UebertragSpeicherbarStatusFehler.KeinAbteilungsleiterEintritt)
                {
                    // Nicht möglich, da Eintritt vorh.Monat nicht verbucht werden kann durch eine Benutzer ohne EDIT Privileg!
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenMigrationMsgEintritt"), SuiteI18N.Res("DialogUeberstundenMigrationNichtMoeglich"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (verbuchenStatus.Fehler == UebertragSpeicherbarStatusFehler.MonatAbschlussVorhanden)
                {
                    // Nicht möglich, da Abschlüsse existieren für die Mitarbeiter.
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenMigrationMsgAbschluesseExistieren"), SuiteI18N.Res("DialogUeberstundenMigrationNichtMoeglich"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (verbuchenStatus.Fehler == UebertragSpeicherbarStatusFehler.ZeiterfassungIstNichtAktiv)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenMigrationMsgZENichtAktiv"), SuiteI18N.Res("DialogUeberstundenMigrationNichtMoeglich"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (verbuchenStatus.Fehler == UebertragSpeicherbarStatusFehler.BerechtigungRechteFehlt)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenMigrationMsgBerechtigungFehlt"), SuiteI18N.Res("DialogUeberstundenMigrationNichtMoeglich"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // Checked for the reference date, not for vorhMonat. If that month is closed, editing
            // the balance is blocked.
            if (Facade.Instance.IsMonatAbgeschlossen(mitarbeiter.ID, today))
            {
                // Aktuell Monat ist abgeschlossen, so macht es keinen Sinn im Vormonat zu starten.
                TxtNeuerKontostand.IsEnabled = false;
                // The help marker becomes visible and carries the reason as tooltip;
                // Environment.NewLine fills the message's format argument.
                HelTextNeuerKontostand.Visibility = Visibility.Visible;
                HelTextNeuerKontostand.ToolTip = string.Format(SuiteI18N.Res("DialogUeberstundenMigrationMsgEinMonatIsSchliessen"), Environment.NewLine);
            }
            else
            {
                // Both branches set enabled state and visibility explicitly, so the result does
                // not depend on the XAML defaults.
                TxtNeuerKontostand.IsEnabled = true;
                HelTextNeuerKontostand.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // A minimized dialog is restored whenever it is activated again.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        #region Speichern

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation only checks that the text parses as a number; it sets no range
                // limits.
                GuiValidatingResult gvr = ValidateUeberstundenSaldo();

                if (!gvr.valide)
                {
                    Validator.Fehlermeldung(gvr);
                }
                else
                {
                    // Parsed with the same culture as in validation, so a text that passed
                    // validation parses the same way here.
                    double ueberstunden = double.Parse(TxtNeuerKontostand.Text, CultureInfo.CurrentUICulture.NumberFormat);

                    // Remark is "*init.month*", the value formatted "#.00", "*", today's short
                    // date, "*". Example: 12.5 gives "12.50" in en-US, while 0.5 gives ".50"
                    // because "#" drops a leading zero.
                    var bemerkung = "*init.month*" + ueberstunden.ToString("#.00") + "*" + DateTime.Now.ToShortDateString() + "*";

                    // Anpassung auf Monat Ueberstundenkonto anwenden
                    Facade.Instance.SetKontostandUeberstunden(mitarbeiter.ID, vorhMonat, ueberstunden, bemerkung);

                    // Shown only after SetKontostandUeberstunden returned without an exception.
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenMigrationMsgGespeichert"),
                                    SuiteI18N.Res("DialogUeberstundenMigrationMsgSpeicherungErfolgreich"),
                                    MessageBoxButton.OK, MessageBoxImage.Information);

                    // Setting DialogResult on a modal dialog also closes it.
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the dialog closes with false and the user sees no
                // message.
                AppLogManager.Error(ex);
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Validiert den Saldo
        /// </summary>
        /// <returns></returns>
        private GuiValidatingResult ValidateUeberstundenSaldo()
        {
            // All fields start at the valid state. Only a FormatException below switches them to
            // an error that names and focuses the balance box.
            GuiValidatingResult gvr = new GuiValidatingResult();
            gvr.valide = true;
            gvr.msg = "";
            gvr.targetName = "";
            gvr.focusTarget = null;
            gvr.targetType = null;

            if (gvr.valide)
            {
                try
                {
                    // The parsed value is discarded; only whether parsing succeeds matters.
                    // Exceptions other than FormatException are not caught here and reach
                    // btnSave_Click's handler.
                    double val = double.Parse(TxtNeuerKontostand.Text, CultureInfo.CurrentUICulture.NumberFormat);
                }
                catch (FormatException e)
                {
                    gvr.valide = false;
                    gvr.msg = e.Message;
                    gvr.focusTarget = TxtNeuerKontostand;
                    gvr.targetName = SuiteI18N.Res("DialogUeberstundenMigrationBezeichnungKontostand");
                    gvr.targetType = typeof(TextBox);
                }
            }
            return gvr;
        }
        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // False closes the modal dialog and tells the caller nothing was saved.
            DialogResult = false;
        }

        #endregion

    }
}
