/*
 * Dialog window for creating, editing or copying a Zeitprofil. A profile holds a name, short name,
 * comment, flags, a duration, a priority from 0 to 10, a from/to time pair for each weekday and
 * two pauses. The constructors load the profile through Facade, and the change handlers only set
 * IsSomethingChanged, which enables the save and apply commands and triggers the unsaved-changes
 * prompt on closing. Saving runs through ProfilSpeichern: it validates the text boxes, copies them
 * into the Zeitprofil, stores it via Facade, then refreshes the shadow table, the master grid and
 * the profile list in the main window. Validation failures are thrown as ApplicationException with
 * a resource key; the command and closing handlers catch and log them, so the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common.WPF;
using QuavaTor.Schichten;
using QuavaTor.Services.Converters;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using QuavaTor.Businnes;
using QuavaTor.Common;

using Evrolor.Suite.Core.Services;
using QuavaTor.DataFlexGrid;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndZeitProfil.xaml
    /// </summary>
    public partial class WndZeitProfil : Window, IEvrolorWindow
    {
        #region private Memer

        /// <summary>
        /// Application main window, obtained with an as-cast, so it is null if the main window has
        /// another type. ProfilSpeichern and the help button use it to refresh the master grid and
        /// profile tab and to show help.
        /// </summary>
        private MainWindow mainWindow;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set to true by the change handlers below and reset after the first render and after each
        /// save. It gates both save commands, the closing prompt and the shadow table
        /// recalculation.
        /// </summary>
        public bool IsSomethingChanged { get; private set; }
        /// <summary>
        /// The profile being edited. The constructors replace it with the instance loaded from
        /// Facade or with the one passed in, and the apply command replaces it with a freshly
        /// loaded copy after saving.
        /// </summary>
        public Zeitprofil Zeitprofil { get; set; }

        #endregion

        #region Private Methoden

        /// <summary>
        /// Chooses the title from the profile state. A positive id gives the edit title with
        /// Bezeichnung inserted, id 0 in copy mode gives the copy title, and anything else,
        /// including a null profile, gives the create title.
        /// </summary>
        private string GetWindowTitle(Zeitprofil zp)
        {
            string result = string.Empty;

            if (zp != null && zp.ZeitprofilId > 0)
            {
                result = string.Format(SuiteI18N.Res("DialogZeitprofilTitleZeitprofilBearbeiten"), zp.Bezeichnung);
            }
            else if (zp != null && zp.ZeitprofilId == 0 && isKopiermodus)
            {
                result = SuiteI18N.Res("TabZeitProfileKopierenTitle");
            }
            else
            {
                result = SuiteI18N.Res("DialogZeitprofilTitleZeitprofilAnlegen");
            }

            return result;
        }

        /// <summary>
        /// Refreshes the work-day shadow table for each employee the Facade reports for this
        /// profile, but only when the shift module is active and there are unsaved changes.
        /// ProfilSpeichern calls it before it resets IsSomethingChanged; moving that reset ahead of
        /// the call would make this method return early every time.
        /// </summary>
        private void RecalculateWorkdayShadowTable()
        {
            // Besonderheit: Schichten zugeordnet?
            if (!GlobalCache.Instance.IsSchichtenModulAktiv)
                return;

            // ggf. nur bei Änderung aktualisieren
            if (!IsSomethingChanged)
                return;

            var maArray = Facade.Instance.MitarbeiterDesZeitprofilsErmitteln(Zeitprofil);

            foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter ma in maArray)
            {
                Facade.Instance.UpdateWorkDaysShadowTable(ma.ID);
            }
        }

        /// <summary>
        /// Saves the dialog contents. In copy mode the id is cleared first so the Facade receives
        /// id 0. Validation then runs before the other fields are copied into the Zeitprofil or
        /// anything is stored, so an invalid form throws out of here with nothing saved.
        /// </summary>
        private void ProfilSpeichern()
        {
            if (isKopiermodus)
                Zeitprofil.ZeitprofilId = 0;

            ZeitprofilValidieren();
            UI2Zeitprofil();
            // Captured after the copy-mode reset, so a copied or new profile has idVor 0 here.
            var idVor = Zeitprofil.ZeitprofilId;
            Zeitprofil.ZeitprofilId = Facade.Instance.ZeitprofilErstellenAendern(Zeitprofil);
            // Copy mode ends after the first successful store, so a later apply saves under the id
            // just returned instead of clearing it again.
            isKopiermodus = false;


            // Example: an existing profile saved as id 42 and returned as 42 runs the refresh. A
            // new or copied profile has idVor 0, so the refresh is skipped whatever id comes back.
            if(idVor == Zeitprofil.ZeitprofilId && Zeitprofil.ZeitprofilId != 0 )
            {
                // Schattentabelle ggf. aktualisieren
                RecalculateWorkdayShadowTable();

                // A single All entry asks the grid reload dispatcher for a full external-event
                // refresh of the main window's master grid.
                List<ExterneChangedVariant> ht = new List<ExterneChangedVariant>();
                ht.Add(ExterneChangedVariant.All);
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, ht, null);
            }

            // KtxId is kept equal to the profile id after each save, as the id constructor also
            // does.
            Zeitprofil.KtxId = Zeitprofil.ZeitprofilId;

            // Clearing the flag here, after the shadow table step, disables both save commands and
            // keeps the closing handler from prompting when the save command closes the window.
            this.IsSomethingChanged = false;
            // Reruns the profile search in the main window's profile tab so the list reflects the
            // saved profile.
            mainWindow.tabZeitProfile.ZeitprofileSuchen();
        }


        /// <summary>
        /// Checks the form in a fixed order and stops at the first failure. It focuses and selects
        /// the offending box and throws an ApplicationException whose message is a resource key.
        /// The name must not be blank, the duration may be empty or must be an integer, and the
        /// priority is required and must be an integer from 0 to 10.
        /// </summary>
        private void ZeitprofilValidieren()
        {
            if (TxtBezeichnung.Text.Trim().Length == 0)
            {
                TxtBezeichnung.Focus();
                TxtBezeichnung.SelectAll();
                throw new ApplicationException("FehlerZeitprofilKeineBezeichnung");
            }

            // Dauer is optional: empty text passes, and UI2Zeitprofil later stores it as null.
            string dauer = TxtDauer.Text;

            if (!dauer.Equals(string.Empty))
            {
                int number = 0;

                if (!int.TryParse(dauer, out number))
                {
                    TxtDauer.Focus();
                    TxtDauer.SelectAll();
                    throw new ApplicationException("FehlerZeitprofilDauerFormat");
                }
            }


            // test des priorität wertes
            string priorität = txtPrioritaet.Text.Trim();

            // Examples: "0" and "10" pass, while "11" and "-1" fail the range check. "abc" fails
            // parsing, and an empty or blank entry fails too, because the priority is mandatory.
            if (!priorität.Equals(string.Empty))
            {
                int dummy = 0;

                if (int.TryParse(priorität, out dummy))
                {
                    if (dummy < 0 || dummy > 10)
                    {
                        txtPrioritaet.Focus();
                        txtPrioritaet.SelectAll();
                        throw new ApplicationException("FehlerZeitprofilPrioritaetFormat");
                    }
                }
                else
                {
                    txtPrioritaet.Focus();
                    txtPrioritaet.SelectAll();
                    throw new ApplicationException("FehlerZeitprofilPrioritaetFormat");
                }
            }
            else
            {
                txtPrioritaet.Focus();
                txtPrioritaet.SelectAll();
                throw new ApplicationException("FehlerZeitprofilPrioritaetFormat");
            }

           

            // All times are converted against the same standard date from the Facade, so the from
            // and to values of each pair can be compared with each other.
            DateTime standard = Facade.Instance.GetStandardDatumTeilDesZeitprofils();

            // Every box is format-checked before any pair is compared. The comparison helpers
            // below therefore only convert text that already converted once without an exception.
            CheckTimeformat(TxtMontagVon, standard);
            CheckTimeformat(TxtMontagBis, standard);
            CheckTimeformat(TxtDienstagVon, standard);
            CheckTimeformat(TxtDienstagBis, standard);
            CheckTimeformat(TxtMittwochVon, standard);
            CheckTimeformat(TxtMittwochBis, standard);
            CheckTimeformat(TxtDonnerstagVon, standard);
            CheckTimeformat(TxtDonnerstagBis, standard);
            CheckTimeformat(TxtFreitagVon, standard);
            CheckTimeformat(TxtFreitagBis, standard);
            CheckTimeformat(TxtSamstagVon, standard);
            CheckTimeformat(TxtSamstagBis, standard);
            CheckTimeformat(TxtSonntagVon, standard);
            CheckTimeformat(TxtSonntagBis, standard);
            CheckTimeformat(TxtPauseVon, standard);
            CheckTimeformat(TxtPauseBis, standard);
            CheckTimeformat(TxtPause2Von, standard);
            CheckTimeformat(TxtPause2Bis, standard);

            // Each day is checked against the following day's start, and Sunday wraps round to
            // Monday. This keeps a shift running past midnight from overlapping the next day's
            // start.
            CheckTimeKorrektheits(TxtMontagVon, TxtMontagBis, TxtDienstagVon, standard);
            CheckTimeKorrektheits(TxtDienstagVon, TxtDienstagBis, TxtMittwochVon, standard);
            CheckTimeKorrektheits(TxtMittwochVon, TxtMittwochBis, TxtDonnerstagVon, standard);
            CheckTimeKorrektheits(TxtDonnerstagVon, TxtDonnerstagBis, TxtFreitagVon, standard);
            CheckTimeKorrektheits(TxtFreitagVon, TxtFreitagBis, TxtSamstagVon, standard);
            CheckTimeKorrektheits(TxtSamstagVon, TxtSamstagBis, TxtSonntagVon, standard);
            CheckTimeKorrektheits(TxtSonntagVon, TxtSonntagBis, TxtMontagVon, standard);
            // Pauses are only checked for equal from and to times; a pause whose end is before its
            // start is accepted.
            CheckPauseKorrektheits(TxtPauseVon, TxtPauseBis, standard);
            CheckPauseKorrektheits(TxtPause2Von, TxtPause2Bis, standard);
        }

        /// <summary>
        /// Rejects a pause whose start and end convert to the same time. If either box yields no
        /// value, nothing is checked.
        /// </summary>
        private void CheckPauseKorrektheits(TextBox boxVon, TextBox boxBis, DateTime standard)
        {
            DateTime? von = FormatingDateTime.ConvertTimeStringToDateTime(boxVon.Text, standard);
            DateTime? bis = FormatingDateTime.ConvertTimeStringToDateTime(boxBis.Text, standard);

            if ((von.HasValue) && (bis.HasValue))
                if (von == bis)
                {
                    boxBis.Focus();
                    boxBis.SelectAll();
                    throw new ApplicationException("FehlerZeitprofilPauseVonBisGleiche");
                }
        }

        /// <summary>
        /// A to time earlier than the from time is read as a shift past midnight. Example: Monday
        /// 22:00 to 06:00 with Tuesday starting at 05:00 fails, because 05:00 is before 06:00. A
        /// Tuesday start of 06:00 or an empty Tuesday start passes. Equal from and to times are
        /// rejected, and a day with either box empty is skipped.
        /// </summary>
        private void CheckTimeKorrektheits(TextBox boxVon, TextBox boxBis, TextBox boxNextTagVon, DateTime standard)
        {
            DateTime? von = FormatingDateTime.ConvertTimeStringToDateTime(boxVon.Text, standard);
            DateTime? bis = FormatingDateTime.ConvertTimeStringToDateTime(boxBis.Text, standard);
            DateTime? nextTagVon = FormatingDateTime.ConvertTimeStringToDateTime(boxNextTagVon.Text, standard);

            if ((von.HasValue) && (bis.HasValue))
            {
                if (von > bis)
                {
                    // The lifted comparison is false when nextTagVon is null, so an empty next-day
                    // start does not fail here.
                    if ((nextTagVon < bis) && (nextTagVon.HasValue) && (bis.HasValue))
                    {
                        boxNextTagVon.Focus();
                        boxNextTagVon.SelectAll();
                        throw new ApplicationException("FehlerZeitprofilTimeKorrektheitsPruefung");
                    }
                }
                else if (von == bis)
                {
                    boxBis.Focus();
                    boxBis.SelectAll();
                    throw new ApplicationException("FehlerZeitprofilTimeVonBisGleiche");
                }
            }
        }

        /// <summary>
        /// Any exception from the converter, whatever its type, becomes the time-format error for
        /// this box; the converted value itself is discarded.
        /// </summary>
        private void CheckTimeformat(TextBox box, DateTime standard)
        {
            try
            {
                FormatingDateTime.ConvertTimeStringToDateTime(box.Text, standard);
            }
            catch (Exception)
            {
                box.Focus();
                box.SelectAll();
                throw new ApplicationException("FehlerZeitprofilTimeFormat");
            }
        }

        

        /// <summary>
        /// Copies all controls into the Zeitprofil. It relies on ZeitprofilValidieren having run
        /// first, since int.Parse on the priority throws for text that validation rejects.
        /// </summary>
        private void UI2Zeitprofil()
        {
            Zeitprofil.Bezeichnung = TxtBezeichnung.Text;
            Zeitprofil.Kurzbezeichnung = TxtKurzbezeichnung.Text;
            Zeitprofil.Kommentar = TxtKommentar.Text;
            // A null IsChecked counts as unchecked for these two boxes.
            Zeitprofil.Aktiv = ChkAktiv.IsChecked.HasValue ? ChkAktiv.IsChecked.Value : false;
            Zeitprofil.Arbeitszeit = ChkArbeitszeit.IsChecked.HasValue ? ChkArbeitszeit.IsChecked.Value : false;

            int dummy = 0;

            // After validation the duration is either an integer or empty, so empty text becomes
            // null here.
            if (int.TryParse(TxtDauer.Text, out dummy))
                Zeitprofil.Dauer = dummy;
            else
                Zeitprofil.Dauer = null;

            Zeitprofil.ZeitprofilPrio = int.Parse(txtPrioritaet.Text);

            var standardDatum = Facade.Instance.GetStandardDatumTeilDesZeitprofils();

            // Each day and pause becomes an UhrzeitPaar of its two converted values, using the
            // same standard date as validation.
            var montagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtMontagVon.Text, standardDatum);
            var montagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtMontagBis.Text, standardDatum);
            var uhrzeitMontag = new UhrzeitPaar(montagVon, montagBis);
            Zeitprofil.AZMontag = uhrzeitMontag;

            var dienstagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtDienstagVon.Text, standardDatum);
            var dienstagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtDienstagBis.Text, standardDatum);
            var uhrzeitDienstag = new UhrzeitPaar(dienstagVon, dienstagBis);
            Zeitprofil.AZDienstag = uhrzeitDienstag;

            var mittwochVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtMittwochVon.Text, standardDatum);
            var mittwochBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtMittwochBis.Text, standardDatum);
            var uhrzeitMittwoch = new UhrzeitPaar(mittwochVon, mittwochBis);
            Zeitprofil.AZMittwoch = uhrzeitMittwoch;

            var donnerstagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtDonnerstagVon.Text, standardDatum);
            var donnerstagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtDonnerstagBis.Text, standardDatum);
            var uhrzeitDonnerstag = new UhrzeitPaar(donnerstagVon, donnerstagBis);
            Zeitprofil.AZDonnerstag = uhrzeitDonnerstag;

            var freitagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtFreitagVon.Text, standardDatum);
            var freitagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtFreitagBis.Text, standardDatum);
            var uhrzeitFreitag = new UhrzeitPaar(freitagVon, freitagBis);
            Zeitprofil.AZFreitag = uhrzeitFreitag;

            var samstagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtSamstagVon.Text, standardDatum);
            var samstagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtSamstagBis.Text, standardDatum);
            var uhrzeitSamstag = new UhrzeitPaar(samstagVon, samstagBis);
            Zeitprofil.AZSamstag = uhrzeitSamstag;

            var sonntagVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtSonntagVon.Text, standardDatum);
            var sonntagBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtSonntagBis.Text, standardDatum);
            var uhrzeitSonntag = new UhrzeitPaar(sonntagVon, sonntagBis);
            Zeitprofil.AZSonntag = uhrzeitSonntag;

            var pauseVon = FormatingDateTime.ConvertTimeStringToDateTime(TxtPauseVon.Text, standardDatum);
            var pauseBis = FormatingDateTime.ConvertTimeStringToDateTime(TxtPauseBis.Text, standardDatum);
            var uhrzeitPause = new UhrzeitPaar(pauseVon, pauseBis);
            Zeitprofil.Pause = uhrzeitPause;


            var pause2Von = FormatingDateTime.ConvertTimeStringToDateTime(TxtPause2Von.Text, standardDatum);
            var pause2Bis = FormatingDateTime.ConvertTimeStringToDateTime(TxtPause2Bis.Text, standardDatum);
            var uhrzeitPause2 = new UhrzeitPaar(pause2Von, pause2Bis);
            Zeitprofil.Pause2 = uhrzeitPause2;


            Zeitprofil.VorrangFeiertage = (ChkVorrangFeiertage.IsChecked.Value);
            Zeitprofil.VorrangSonntag = (ChkVorrangSonntag.IsChecked.Value);

        }

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Sets up the main window reference, the labels and an initial profile. The other
        /// constructors chain to this one and then replace the profile it loaded.
        /// </summary>
        public WndZeitProfil()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            InitDialog();
        }

        /// <summary>
        /// Copy mode, set by the copying constructor and cleared after the first save. While it is
        /// set, ProfilSpeichern stores the profile with id 0 and an unsaved profile shows the copy
        /// caption.
        /// </summary>
        private bool isKopiermodus = false;

        /// <summary>
        /// Fills the weekday labels from the current UI culture and loads the profile by its id, or
        /// by id 0 when none is set. Exceptions are logged and not rethrown, so the window still
        /// opens.
        /// </summary>
        private void InitDialog()
        {
            using (new WaitCursor())
            {
                try
                {
                    // DayNames starts with Sunday at index 0, so Monday is index 1 and Sunday
                    // takes index 0 at the end.
                    LblMontag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[1];
                    LblDienstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[2];
                    LblMittwoch.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[3];
                    LblDonnerstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[4];
                    LblFreitag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[5];
                    LblSamstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[6];
                    LblSonntag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[0];

                    if (Zeitprofil != null)
                    {
                        // An already set profile is reloaded by its id so the dialog works on the
                        // stored data.
                        Zeitprofil = Facade.Instance.ErmittleZeitprofil(Zeitprofil.ZeitprofilId);
                    }
                    else
                    {
                        ulong tmpId = 0;
                        Zeitprofil = Facade.Instance.ErmittleZeitprofil(tmpId);
                    }

                    // In copy mode both ids are cleared so the next save sends id 0.
                    if (isKopiermodus)
                    {
                        Zeitprofil.KtxId = 0;
                        Zeitprofil.ZeitprofilId = 0;
                    }

                    this.Title = GetWindowTitle(Zeitprofil);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex, LogAppModul.Common);
                }
            }
        }


        /// <summary>
        /// Opens the dialog for the profile with the given id. It reloads by that id after the
        /// chained constructor ran and sets both ZeitprofilId and KtxId on the result to zpId.
        /// </summary>
        public WndZeitProfil(ulong zpId = 0) : this()
        {
            this.Zeitprofil = Facade.Instance.ErmittleZeitprofil(zpId);
            this.Zeitprofil.ZeitprofilId = zpId;
            this.Zeitprofil.KtxId = zpId;
        }



        /// <summary>
        /// Opens the dialog for a given profile, optionally as a copy. zp must not be null, because
        /// its id is read for the chained constructor. After the chain, the loaded profile is
        /// replaced by zp itself and copy mode is set.
        /// </summary>
        public WndZeitProfil(Zeitprofil zp = null, bool kopieren = false) :this(zp.ZeitprofilId)
        {
            this.Zeitprofil = zp;
            this.isKopiermodus = kopieren;
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Asks whether to save unsaved changes. Yes saves and sets DialogResult, No closes without
        /// saving, and Cancel keeps the window open. If saving throws, for example on a validation
        /// error, the exception is logged and closing is cancelled so the input can be corrected.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (IsSomethingChanged)
                {
                    MessageBoxResult dlgResult = MessageBox.Show(
                        SuiteI18N.Res("MsgAenderungenSpeichern"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (dlgResult == MessageBoxResult.Yes)
                    {
                        using (new WaitCursor())
                        {
                            this.ProfilSpeichern();
                        }

                        DialogResult = true;
                        e.Cancel = false;
                    }
                    else if (dlgResult == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                    }
                    else if (dlgResult == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Common);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Any change events raised before the window is first rendered set the flag; resetting it
        /// here means only later edits count as changes.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.IsSomethingChanged = false;
        }

        /// <summary>
        /// Both the save and the apply command are enabled only while there are unsaved changes.
        /// </summary>
        private void ZeitprofilSpeichern_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsSomethingChanged;
        }

        /// <summary>
        /// Saves and closes. Because ProfilSpeichern clears IsSomethingChanged first, the closing
        /// handler does not prompt again. If saving throws, the error is logged and the window
        /// stays open.
        /// </summary>
        private void ZeitprofilSpeichern_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    this.ProfilSpeichern();
                }

                DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Common);
            }
        }

        private void ZeitprofilUebernehmen_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsSomethingChanged;
        }

        /// <summary>
        /// Saves but keeps the window open, then reloads the profile by its id and updates the
        /// title. After a copy or a new profile is stored with a positive id, the title switches to
        /// the edit caption.
        /// </summary>
        private void ZeitprofilUebernehmen_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    this.ProfilSpeichern();
                }

                this.Zeitprofil = Facade.Instance.ErmittleZeitprofil(this.Zeitprofil.ZeitprofilId);
                this.Title = GetWindowTitle(this.Zeitprofil);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Common);
            }
        }

        /// <summary>
        /// Each of these handlers only marks the dialog as changed; the values themselves are read
        /// from the controls when saving.
        /// </summary>
        private void TxtBezeichnung_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtKurzbezeichnung_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtKommentar_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtPauseVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtPauseBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtDauer_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void ChkAktiv_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void ChkAktiv_Checked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtMontagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtMontagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtDienstagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtDienstagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtMittwochVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtMittwochBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtDonnerstagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtDonnerstagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtFreitagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtFreitagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtSamstagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtSamstagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtSonntagVon_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void TxtSonntagBis_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        /// <summary>
        /// Opens the weekly appointments dialog modally for the current profile.
        /// </summary>
        private void btnTermine_Click(object sender, RoutedEventArgs e)
        {
            WndWochentermine wt = new WndWochentermine(this.Zeitprofil);
            wt.ShowDialog();
        }

        /// <summary>
        /// Copies Monday's times into Tuesday; the other copy-down buttons do the same from each
        /// day to the next, ending with Saturday to Sunday. No flag is set here; change tracking
        /// relies on the TextChanged event that setting Text raises on the target boxes.
        /// </summary>
        private void btnCopyDownMo_Click(object sender, RoutedEventArgs e)
        {
            TxtDienstagVon.Text = TxtMontagVon.Text;
            TxtDienstagBis.Text = TxtMontagBis.Text;
        }

        private void btnCopyDownDi_Click(object sender, RoutedEventArgs e)
        {
            TxtMittwochVon.Text = TxtDienstagVon.Text;
            TxtMittwochBis.Text = TxtDienstagBis.Text;
        }

        private void btnCopyDownMi_Click(object sender, RoutedEventArgs e)
        {
            TxtDonnerstagVon.Text = TxtMittwochVon.Text;
            TxtDonnerstagBis.Text = TxtMittwochBis.Text;
        }

        private void btnCopyDownDo_Click(object sender, RoutedEventArgs e)
        {
            TxtFreitagVon.Text = TxtDonnerstagVon.Text;
            TxtFreitagBis.Text = TxtDonnerstagBis.Text;
        }

        private void btnCopyDownFr_Click(object sender, RoutedEventArgs e)
        {
            TxtSamstagVon.Text = TxtFreitagVon.Text;
            TxtSamstagBis.Text = TxtFreitagBis.Text;
        }

        private void btnCopyDownSa_Click(object sender, RoutedEventArgs e)
        {
            TxtSonntagVon.Text = TxtSamstagVon.Text;
            TxtSonntagBis.Text = TxtSamstagBis.Text;
        }


        private void ChkArbeitszeit_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void ChkArbeitszeit_Checked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }
        private void ChkVorrangFeiertage_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void ChkVorrangFeiertage_Checked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }
        private void ChkVorrangSonntag_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        private void ChkVorrangSonntag_Checked(object sender, RoutedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }
        /// <summary>
        /// Same change marker for a control whose change event carries
        /// RoutedPropertyChangedEventArgs instead of TextChangedEventArgs.
        /// </summary>
        private void tpMontagVon_TextChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.IsSomethingChanged = true;
        }

        private void txtPrioritaet_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsSomethingChanged = true;
        }

        /// <summary>
        /// Shows the priority help text through the main window. Any exception, including one from
        /// a null mainWindow, is logged rather than shown.
        /// </summary>
        private void btnHelpPrioritaet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mainWindow.Hilfe(SuiteI18N.Res("DialogZeitprofilPrioritaet"), SuiteI18N.Res("DialogZeitprofilPrioritaetHilfeTxt"));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Common);
            }
        }
    }
}
