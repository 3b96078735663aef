/*
 * Edits one shift record in a modal WPF dialog. A shift links a group and a time profile to a
 * validity range that starts at a from-date and is either open-ended or ends at a to-date, and it
 * also has an active flag, a colour, an end offset and a priority from 0 to 10. Window_Loaded
 * fills the controls from the record or with defaults, and every input handler sets
 * IsSomethingChanged, which enables the save and apply commands and triggers the save prompt on
 * closing. Saving validates the inputs, copies the controls into Schicht, updates or creates the
 * record through Facade, recalculates the workday shadow table for affected employees and
 * refreshes the main window's shift views.
 */
using EvroLor.Utils.Data.BL;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using QuavaTor;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using QuavaTor.Services;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EvroLor.Utils;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndSchicht.xaml
    /// </summary>
    public partial class WndSchicht : Window
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow; it supplies the language edit state, the
        /// connection and login checks, the help dialog and the grids that are reloaded after a
        /// save.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Dirty flag: every input handler sets it, and Window_Loaded and a completed
        /// SchichtSpeichern clear it. It gates both save commands, the close prompt and
        /// RecalculateWorkdayShadowTable.
        /// </summary>
        public bool IsSomethingChanged = false;

        /// <summary>
        /// Group and time profile ids the shift had when Window_Loaded read it. Both stay 0 for a
        /// new shift, and RecalculateWorkdayShadowTable compares them with the saved ids to reach
        /// employees the shift moved away from.
        /// </summary>
        private UInt64 altGruppeId;
        private UInt64 altZeitProfilId;
        /// <summary>
        /// The record being edited; an Id of 0 means it has not been stored yet, which selects
        /// creation over update and the create title.
        /// </summary>
        public Schicht Schicht { get; set; }
        /// <summary>
        /// Gruppe and Zeitprofil hold the selected objects, filled by Window_Loaded for a stored
        /// shift or by the chooser dialogs; SchichtSpeichern copies their ids into Schicht.
        /// </summary>
        public Gruppe Gruppe { get; set; }
        public Zeitprofil Zeitprofil { get; set; }

        /// <summary>
        /// Every other constructor runs this one first, so mainWindow is set before
        /// IsLanguageEditMode is read and the language edit buttons are shown or hidden to match
        /// the main window.
        /// </summary>
        public WndSchicht()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
            Schicht = new Schicht();
        }

        /// <summary>
        /// Edits a shift object the caller already holds, so the values saved are written into that
        /// same instance.
        /// </summary>
        public WndSchicht(Schicht schicht)
            : this()
        {
            this.Schicht = schicht;
        }

        /// <summary>
        /// Loads the shift by id through Facade before the window is shown.
        /// </summary>
        public WndSchicht(UInt64 schichtId)
            : this()
        {
            this.Schicht = Facade.Instance.ErmittleSchicht(schichtId);
        }

        /// <summary>
        /// The getter reads the main window's setting; the setter stores nothing and only applies
        /// the visibility to every ButtonLanguageEdit among this window's logical children.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get { return mainWindow.IsLanguageEditMode; }
            set
            {
                foreach (var b in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    b.Visibility = value;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Collects the employees whose workday shadow table the saved shift can affect and updates
        /// each one once. It returns at once when the shift module is off or nothing changed, so
        /// SchichtSpeichern must call it before clearing IsSomethingChanged.
        /// </summary>
        private void RecalculateWorkdayShadowTable()
        {
            if (!GlobalCache.Instance.IsSchichtenModulAktiv) return;
            if (!IsSomethingChanged) return;

            // Employees of the current time profile come first; the ID checks below keep an
            // employee who appears in several lists from being updated twice.
            var alleMitarbeiter = new List<Mitarbeiter>();
            foreach (var m in Facade.Instance.MitarbeiterDesZeitprofilsErmitteln(Zeitprofil))
            {
                if (!(alleMitarbeiter.Exists(mitarbeiter => mitarbeiter.ID == m.ID)))
                {
                    alleMitarbeiter.Add(m);
                }
            }
            // Employees of the previous group are added only when the group changed. For a new
            // shift altGruppeId is 0, so any saved group id other than 0 enters this branch.
            if (altGruppeId != Schicht.GruppeId)
            {
                foreach (Mitarbeiter m in Facade.Instance.ErmittleZugeordneteMitarbeiter(altGruppeId))
                {
                    if (!(alleMitarbeiter.Exists(mitarbeiter => mitarbeiter.ID == m.ID)))
                    {
                        alleMitarbeiter.Add(m);
                    }
                }
            }
            // The previous time profile counts only when one was loaded (id above 0) and it
            // differs from the saved one, so a new shift adds nothing here.
            if (altZeitProfilId > 0 && altZeitProfilId != Schicht.ZeitprofilId)
            {
                foreach (var m in Facade.Instance.MitarbeiterDesZeitprofilsErmitteln(Facade.Instance.ErmittleZeitprofil(altZeitProfilId)))
                {
                    if (!(alleMitarbeiter.Exists(mitarbeiter => mitarbeiter.ID == m.ID)))
                    {
                        alleMitarbeiter.Add(m);
                    }
                }
            }
            // Example: time profile staff with IDs {1, 2} and old group staff with IDs {2, 3} give
            // three updates, for IDs 1, 2 and 3.
            foreach (var m in alleMitarbeiter)
            {
                Facade.Instance.UpdateWorkDaysShadowTable(m.ID);
            }
        }

        /// <summary>
        /// Validates the inputs, writes them into Schicht, then updates or creates the record and
        /// refreshes dependent views. Returns the shift id; a failed check returns 0, which the
        /// callers treat as "not saved".
        /// </summary>
        private UInt64 SchichtSpeichern()
        {
            // Starts as the current id, which is 0 for a new shift, and is replaced by the id that
            // SchichtErstellen returns.
            var retval = this.Schicht.Id;

            /* Validieren */
            if (!SchichtValidieren())
                return 0;

            /* Parameter zuordnen */
            Schicht.GruppeId = this.Gruppe.Id;
            Schicht.ZeitprofilId = this.Zeitprofil.ZeitprofilId;
            Schicht.KtxId = this.Zeitprofil.ZeitprofilId;
            var color = colorBackground.CurrentColor.Color;
            // The picker's WPF colour is packed into one signed ARGB integer for storage. Opaque
            // white (255, 255, 255, 255) becomes -1, and Window_Loaded unpacks the same integer
            // back into a brush.
            var c = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            var acrgb = c.ToArgb();
            Schicht.Aktiv = (bool)ChkAktiv.IsChecked;
            Schicht.hFarbe = acrgb;

            // With an empty from-date the picker is opened and the method returns before anything
            // is stored; SchichtValidieren checks the same condition first.
            if (dateVon.SelectedDate.HasValue)
            {
                Schicht.GueltigVon = dateVon.SelectedDate.Value;
            }
            else
            {
                dateVon.IsDropDownOpen = true;
                return retval;
            }

            // The to-date option stores the chosen end date; the open-ended option stores null as
            // GueltigBis.
            if (rbtnDatumBis.IsChecked == true)
            {
                if (dateBis.SelectedDate.HasValue)
                {
                    Schicht.GueltigBis = dateBis.SelectedDate.Value;
                }
                else
                {
                    dateBis.IsDropDownOpen = true;
                    return retval;
                }
            }
            else
            {
                Schicht.GueltigBis = null;
            }

            Schicht.VersatzAmEnde = Convert.ToInt32(numVersatzEnde.Value);
            // Parse succeeds here because SchichtValidieren accepted only whole numbers from 0 to
            // 10.
            Schicht.Prioritaet = Int32.Parse(txtPrioritaet.Text);

            // An id above 0 updates the stored record in place. Otherwise SchichtErstellen builds
            // the record from the same values and returns the new id, while Schicht.Id itself
            // stays 0.
            if (Schicht.Id > 0)
            {
                Facade.Instance.SchichtAendern(Schicht);
            }
            else
            {
                retval = Facade.Instance.SchichtErstellen(Gruppe.Id, Zeitprofil, Schicht.GueltigVon, Schicht.GueltigBis,
                                                            (bool)ChkAktiv.IsChecked, null, acrgb, Schicht.VersatzAmEnde, Schicht.Prioritaet);
            }
            // Must run while IsSomethingChanged is still true, because the method returns early
            // otherwise. The main tab grid and the shift list are then reloaded so they show the
            // saved values.
            RecalculateWorkdayShadowTable();
            var changedVariants = new List<ExterneChangedVariant> { ExterneChangedVariant.All };
            GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, changedVariants);
            mainWindow.tabSchichten.GetSchichteList();

            // Cleared only after a completed save, which disables both save commands and skips the
            // prompt on closing.
            IsSomethingChanged = false;

            return retval;
        }

        /// <summary>
        /// Checks the inputs in order and stops at the first failure, because each test also
        /// requires retval. Every failure shows a message and sends the user to the field, or to
        /// its chooser, that needs input.
        /// </summary>
        private Boolean SchichtValidieren()
        {
            var retval = true;

            if (retval && txtGruppeName.Text.Trim().Length == 0)
            {
                MessageBox.Show(SuiteI18N.Res("FehlerSchichtKeineGruppe"), SuiteI18N.Res("MsgFehler"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Opens the group chooser directly; the handler does not use sender or its
                // arguments, so null is passed.
                this.btnAddGruppe_Click(null, null);
                retval = false;
            }
            if (retval && txtzeitProfil.Text.Trim().Length == 0)
            {
                MessageBox.Show(SuiteI18N.Res("FehlerSchichtKeinZeitprofil"), SuiteI18N.Res("MsgFehler"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.btnAddZeitprofil_Click(null, null);
                retval = false;
            }
            if (retval && !dateVon.SelectedDate.HasValue)
            {
                MessageBox.Show(SuiteI18N.Res("FehlerSchichtKeinGueltigVon"), SuiteI18N.Res("MsgFehler"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                dateVon.IsDropDownOpen = true;
                retval = false;
            }

            if (retval && rbtnDatumBis.IsChecked == true && !dateBis.SelectedDate.HasValue)
            {
                MessageBox.Show(SuiteI18N.Res("FehlerSchichtKeinGueltigBis"), SuiteI18N.Res("MsgFehler"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                dateBis.IsDropDownOpen = true;
                retval = false;
            }
            // The priority must be a whole number from 0 to 10 inclusive. "10" passes, while "11",
            // "-1", "abc" and an empty box all show the same format message, with the text
            // selected for retyping.
            if (retval)
            {
                var tmpPrioritaet = txtPrioritaet.Text;
                if (!tmpPrioritaet.Equals(string.Empty))
                {
                    var intPrioritaet = 0;
                    if (Int32.TryParse(tmpPrioritaet, out intPrioritaet))
                    {
                        if (intPrioritaet < 0 || intPrioritaet > 10)
                        {
                            txtPrioritaet.Focus();
                            txtPrioritaet.SelectAll();
                            MessageBox.Show(SuiteI18N.Res("FehlerZeitprofilPrioritaetFormat"), SuiteI18N.Res("MsgFehler"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            retval = false;
                        }
                    }
                    else
                    {
                        txtPrioritaet.Focus();
                        txtPrioritaet.SelectAll();
                        MessageBox.Show(SuiteI18N.Res("FehlerZeitprofilPrioritaetFormat"), SuiteI18N.Res("MsgFehler"),
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        retval = false;
                    }
                }
                else
                {
                    txtPrioritaet.Focus();
                    txtPrioritaet.SelectAll();
                    MessageBox.Show(SuiteI18N.Res("FehlerZeitprofilPrioritaetFormat"), SuiteI18N.Res("MsgFehler"),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    retval = false;
                }
            }
            return retval;
        }

        /// <summary>
        /// Chooses the edit title for a stored shift (Id above 0) and the create title for a null
        /// or unsaved one.
        /// </summary>
        private string GetWindowTitle(Schicht s)
        {
            var retval = string.Empty;

            if (s != null && (s.Id > 0))
            {
                retval = SuiteI18N.Res("DialogSchichtTitleSchichtBearbeiten");
            }
            else
            {
                retval = SuiteI18N.Res("DialogSchichtTitleSchichtAnlegen");
            }

            return retval;
        }

        #endregion Methods

        #region Events
        /// <summary>
        /// Fills the controls after the window loads. It does nothing in the designer, without a
        /// connection or when no user is logged in.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this)) return; // is the Window in designmode return witout loading
                if (mainWindow.connected==false) return;
                if (mainWindow.IsLoggedIn() == false) return;

                // A stored shift loads its group and time profile by id and keeps both ids as the
                // old values for RecalculateWorkdayShadowTable.
                if (Schicht.Id > 0)
                {
                    this.Gruppe = Facade.Instance.GetGruppe(Schicht.GruppeId);
                    txtGruppeName.Text = this.Gruppe.Bezeichnung;
                    this.altGruppeId = Schicht.GruppeId;

                    this.Zeitprofil = Facade.Instance.ErmittleZeitprofil(Schicht.ZeitprofilId);
                    txtzeitProfil.Text = this.Zeitprofil.Bezeichnung;
                    this.altZeitProfilId = Schicht.ZeitprofilId;

                    // GueltigVon is shown as local time. An end date selects the to-date option,
                    // and no end date selects the open-ended option.
                    dateVon.SelectedDate = Schicht.GueltigVon.LocalDateTime;
                    if (Schicht.GueltigBis.HasValue)
                    {
                        this.rbtnDatumBis.IsChecked = true;
                        dateBis.SelectedDate = Schicht.GueltigBis.Value.Date;
                    }
                    else
                    {
                        this.rbtnDatumBisNull.IsChecked = true;
                    }

                    ChkAktiv.IsChecked = Schicht.Aktiv;
                    // A missing colour shows as white, so saving without touching the picker
                    // stores white for that shift.
                    if (Schicht.hFarbe.HasValue)
                    {
                        var color = System.Drawing.Color.FromArgb(Schicht.hFarbe.Value);
                        var acolor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                        colorBackground.CurrentColor = new SolidColorBrush(acolor);
                    }
                    else
                    {
                        colorBackground.CurrentColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                    numVersatzEnde.Value = Schicht.VersatzAmEnde;
                    txtPrioritaet.Text = Schicht.Prioritaet.ToString();
                }
                else
                {
                    // Defaults for a new shift: valid from today, inactive, open-ended, end offset
                    // 0 and priority 0.
                    dateVon.SelectedDate = DateTime.Now;
                    ChkAktiv.IsChecked = false;
                    rbtnDatumBisNull.IsChecked = true;
                    numVersatzEnde.Value = 0;
                    txtPrioritaet.Text = "0";
                }
                    
               
                this.Title = GetWindowTitle(Schicht);
                // Setting the controls above fires their change handlers, which mark the dialog as
                // changed. Resetting the flag here lets an untouched dialog close without a
                // prompt.
                IsSomethingChanged = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #region ButtonLanguageEdit
        /// <summary>
        /// Opens the text editor for the key in the button's Tag only when
        /// UserSettings.onloneEditLanguagWnd is 0; otherwise an information message is shown
        /// instead.
        /// </summary>
        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    var winLang = new BearbeitenSprache(((ButtonLanguageEdit)sender).Tag as String);
                    winLang.ShowDialog();
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"),
                                      SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"),
                                      MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
      
        /// <summary>
        /// The null check covers the Checked event arriving while the XAML is still loading, before
        /// dateBis is assigned. The open-ended option disables both end controls.
        /// </summary>
        private void rbtnDatumBisNull_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dateBis != null)
                {
                    this.dateBis.IsEnabled = false;
                    this.numBis.IsEnabled = false;
                }
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Enables the end date and the day count so that a to-date can be chosen.
        /// </summary>
        private void rbtnDatumBis_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dateBis != null)
                {
                    this.dateBis.IsEnabled = true;
                    this.numBis.IsEnabled = true;
                }
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Yes saves and closes (a failed check keeps the dialog open), No closes without saving,
        /// and Cancel keeps the dialog open. Nothing is asked when nothing has changed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {

            try
            {
                if (IsSomethingChanged)
                {
                    MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("MsgAenderungenSpeichern"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        UInt64 id = 0;
                        using (new WaitCursor())
                        {
                            id = SchichtSpeichern();
                        }
                        // A failed check returns 0, so the close is cancelled and the dialog stays
                        // open after the messages from SchichtValidieren.
                        if (id == 0)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Reports success to the caller of ShowDialog.
                        this.DialogResult = true;
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the group chooser for time profile groups. On OK the selected group replaces
        /// Gruppe and its name fills the text box, which marks the dialog as changed.
        /// </summary>
        private void btnAddGruppe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndGruppeWaehlen w = new WndGruppeWaehlen(GruppenTyp.ZeitprofilGruppe) { Owner = Window.GetWindow(this) };
                var erg = w.ShowDialog();
                if (erg.HasValue && erg.Value == true)
                {
                    this.Gruppe = (Gruppe)w.lstvGruppen.SelectedItem;
                    txtGruppeName.Text = this.Gruppe.Bezeichnung;
                    // For a stored shift, SchichtValidator returns a collection for the shift and
                    // the chosen group. A non-empty result only shows a warning that names the
                    // group, and the choice is kept.
                    if (Schicht.Id > 0)
                    {
                        var affectedGroups =
                            SchichtValidator.PruefeAufGleichzeitigeSchichten(Schicht, this.Gruppe);
                        if (affectedGroups.Count > 0)
                        {
                            MessageBox.Show(String.Format(SuiteI18N.Res("MsgWarnungGruppeInMehrerenSchichten"),
                                Gruppe.Bezeichnung, Environment.NewLine, Environment.NewLine),
                                SuiteI18N.Res("MsgWarnung"), MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same pattern as the group chooser: on OK the selected time profile replaces Zeitprofil
        /// and its name fills the text box. No validator is called here.
        /// </summary>
        private void btnAddZeitprofil_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndZeitProfileWaehlen w = new WndZeitProfileWaehlen() { Owner = Window.GetWindow(this) };
                var erg = w.ShowDialog();
                if (erg.HasValue && erg.Value == true)
                {
                    this.Zeitprofil = (Zeitprofil)w.lstZeitprofile.SelectedItem;
                    txtzeitProfil.Text = this.Zeitprofil.Bezeichnung;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the to-date in step with the from-date. The earliest choosable to-date becomes the
        /// next day, and the to-date is set so that numBis counts days inclusively. Example: from
        /// the 1st with 7 days gives the 7th (1 + 7 - 1).
        /// </summary>
        private void dateVon_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dateVon.SelectedDate.HasValue)
                {
                    this.dateBis.DisplayDateStart = this.dateVon.SelectedDate.Value.AddDays(1);
                    this.dateBis.SelectedDate = this.dateVon.SelectedDate.Value.AddDays(this.numBis.ValueDefault(null) - 1);
                    IsSomethingChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Inverse of the rule above: numBis becomes the day difference plus one, so a range from
        /// the 1st to the 7th gives 7. Nothing happens while no from-date is set.
        /// </summary>
        private void dateBis_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dateVon.SelectedDate.HasValue)
                {
                    TimeSpan diff = (TimeSpan)(this.dateBis.SelectedDate.Value - this.dateVon.SelectedDate.Value);

                    numBis.Value = diff.TotalDays + 1;
                    IsSomethingChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Recomputes the to-date from the from-date and the day count. Without a from-date the
        /// Value access throws, and the catch only logs it.
        /// </summary>
        private void numBis_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                dateBis.SelectedDate = dateVon.SelectedDate.Value.AddDays(numBis.ValueDefault(null) - 1);
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// This and the remaining input handlers only mark the dialog as changed.
        /// </summary>
        private void txtGruppeName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtzeitProfil_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ChkAktiv_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ChkAktiv_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorBackground_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void numVersatzEnde_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Both save commands are enabled only while unsaved changes exist.
        /// </summary>
        private void SchichtSpeichern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.IsSomethingChanged;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves and closes. After a failed check the return still runs the finally block, so Close
        /// is called; Window_Closing then asks again, because IsSomethingChanged is still set.
        /// </summary>
        private void SchichtSpeichern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                UInt64 id = 0;
                using (new WaitCursor())
                {
                    id = SchichtSpeichern();
                }
                if (id == 0)
                {
                    return;
                }
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                this.Close();
            }
        }

        private void SchichtUebernehmen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.IsSomethingChanged;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves and keeps the dialog open. Reloading the shift by the returned id gives a new
        /// shift its stored Id, so a later save updates it instead of creating another one, and the
        /// title switches to edit.
        /// </summary>
        private void SchichtUebernehmen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                UInt64 id = 0;
                using (new WaitCursor())
                {
                    id = SchichtSpeichern();
                }
                if (id == 0)
                {
                    return;
                }
                this.Schicht = Facade.Instance.ErmittleSchicht(id);
                this.Title = GetWindowTitle(Schicht);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the priority help text through the main window.
        /// </summary>
        private void btnHelpPrioritaet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mainWindow.Hilfe(SuiteI18N.Res("DialogSchichtPrioritaet"),
                                  SuiteI18N.Res("DialogSchichtPrioritaetHilfeTxt"));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtPrioritaet_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
    
    }
}
