/*
 * Lets the user pick employees or departments for a report, and sets which option panels the
 * window shows for the chosen report type. Window_Loaded hides every optional panel and then shows
 * only those the current bericht needs. It also adds the sync-template extras, sizes the window to
 * the panels left visible and filters the employee list. The selection dialogs replace Mitarbeiter
 * or Abteilungen and set IAbteilungenSelected, which decides whether the count label shows
 * departments or filtered employees. MitarbeiterFiltering derives MitarbeiterNachFilter from
 * Mitarbeiter, so it must run after any change to Mitarbeiter or to the filters and before the
 * employee count is refreshed.
 */
namespace QuavaTor
{
    using System.ComponentModel;
    using System.Windows.Controls;

    using Evrolor.Zeiterfassung.Data;
    using Evrolor.Zeiterfassung.Logic;
    using QuavaTor.Businnes;
    using QuavaTor.Common;
    using QuavaTor.MWTabs.Tools;
    using EvroLor;
    using QuavaTor.Core;
    using QuavaTor.Properties;
    using System.Collections.Generic;
    using System.Windows;
    using EvroLor.Common;
    using Evrolor.Common.WPF;
    using System;
    using Evrolor.Common;
    using Evrolor.Common.Core;
    using EvroLor.UserManagement;
    using EvroLor.Utils.SyncService;
    using EvroLor.Utils;
    using Evrolor.Suite.Core.Services;
    using System.Windows.Controls.Primitives;
    using System.Linq;
    using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

    /// <summary>
    /// Interaction logic for BerichtOptionen.xaml
    /// </summary>
    public partial class BerichtOptionen : Window
    {
        #region Mitarbeitersuche
        /// <summary>
        /// Opens the user selection dialog in the mode the report type needs and, on OK, replaces
        /// Mitarbeiter with freshly loaded employees. On cancel, Mitarbeiter stays as it was, but
        /// the filter, the count label and SetVonBis at the end still run.
        /// </summary>
        private void Mitarbeitersuche() {
            // The IDs of the employees already chosen are passed to the dialog so it opens with
            // them preselected.
            List<ulong> listOfUsersId = new List<ulong>();
            foreach(Mitarbeiter mitarbeiter in this.Mitarbeiter){
                listOfUsersId.Add(mitarbeiter.ID);
            }

            // The branches are tested in order, so the first matching report type wins.
            // ZEITERFASSUNG_AUSWERTUNG takes its own branch only outside a sync template; inside
            // one it falls through to the final else branch.
            if (bericht == BerichtTyp.DETAIL_JAHRESKALENDER)
            {
                
                // In this branch only, the department flag is cleared before the dialog opens, so
                // it stays cleared even when the user cancels. The other branches clear it only on
                // OK.
                this.IAbteilungenSelected = false; 
                
                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ONE_USER_SELECT, EnumAbtAuswahlHierarchischVisible.On , EnumButtonsVisible.Off , listOfUsersId, null, EnumAbtAuswahlHierarchisch.alle, false, false, false);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    // The whole selection is replaced, not merged, so employees the user
                    // deselected in the dialog disappear.
                    Mitarbeiter.Clear();
                    foreach(ulong id in userSelectDialog.ListOfUsersId){
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        Mitarbeiter.Add(mitarbeiter);
                    }
                }
            }
            else if (bericht == BerichtTyp.VOLLE_WOCHE)
            {
                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ONE_USER_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, listOfUsersId, null, EnumAbtAuswahlHierarchisch.alle, false, false, false);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    this.IAbteilungenSelected = false;
                    Mitarbeiter.Clear();

                    foreach (ulong id in userSelectDialog.ListOfUsersId)
                    {
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        // Settings are loaded per employee here because the Kleinstarbeitnehmer
                        // check below needs them. GetMitarbeiter is called with all flags false
                        // and the result is not relied on to carry them.
                        mitarbeiter.Einstellungen = Facade.Instance.GetMitarbeiterEinstellungen(mitarbeiter.ID);
                        // Only employees whose settings have Kleinstarbeitnehmer set are kept;
                        // every other selected ID is dropped without notice. If none qualify,
                        // Mitarbeiter ends up empty.
                        if (mitarbeiter.Einstellungen.Kleinstarbeitnehmer)
                        {
                            Mitarbeiter.Add(mitarbeiter);
                        }
                    }
                }
            }
            else if (bericht == BerichtTyp.JAHRESKALENDER)
            {

                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ONE_USER_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, listOfUsersId, null, EnumAbtAuswahlHierarchisch.alle, false, false, false);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    this.IAbteilungenSelected = false;
                    Mitarbeiter.Clear();

                    foreach (ulong id in userSelectDialog.ListOfUsersId)
                    {
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        Mitarbeiter.Add(mitarbeiter);
                    }
                    // The flag is reset first because FillcboKalendarYear returns at once while it
                    // is true; without this the year list would keep showing the previous
                    // employee's years.
                    isCbokalendareSet = false;

                    // Only the first returned ID decides the year list. If the dialog returns no
                    // IDs, the combo box is cleared and disabled through the null path.
                    if (userSelectDialog.ListOfUsersId.Count > 0)
                    {
                        FillcboKalendarYear(userSelectDialog.ListOfUsersId[0]);
                    }

                    else
                    {
                        FillcboKalendarYear(null);
                    }
                }
            }
            else if (bericht == BerichtTyp.ZEITERFASSUNG_AUSWERTUNG && !IsSyncTemplate)
            {
                // Single-user selection with includesAbsenceAdmin passed as true; the same report
                // type inside a sync template uses the multi-user dialog in the final else branch
                // instead.
                bool multiuserNeed = false;
                bool includesAbsenceAdmin = true;

                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ONE_USER_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, listOfUsersId, null, 
                    EnumAbtAuswahlHierarchisch.alle, multiuserNeed, includesAbsenceAdmin, false);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    this.IAbteilungenSelected = false;
                    Mitarbeiter.Clear();

                    foreach (ulong id in userSelectDialog.ListOfUsersId)
                    {
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        Mitarbeiter.Add(mitarbeiter);
                    }
                }
            }
            else if (bericht == BerichtTyp.ABWESENHEITSLISTE_AUSGEBLENDETE_NEHMEN)
            {
                bool multiuserNeed = false;
                bool includesAbsenceAdmin = false;
                // Multi-user selection in which withoutEmployeeAppVisible is passed as true; this
                // is the only branch that passes that argument as true.
                bool withoutEmployeeAppVisible = true;

                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, listOfUsersId, null, EnumAbtAuswahlHierarchisch.alle,
                    multiuserNeed, includesAbsenceAdmin, withoutEmployeeAppVisible);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();

                if (result.HasValue && result.Value == true)
                {
                    this.IAbteilungenSelected = false;
                    Mitarbeiter.Clear();

                    foreach (ulong id in userSelectDialog.ListOfUsersId)
                    {
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        Mitarbeiter.Add(mitarbeiter);
                    }
                }
            }
            else
            {
                bool multiuserNeed = false;
                bool includesAbsenceAdmin = false;
                // Inside a sync template, ZEITERFASSUNG_AUSWERTUNG also reaches this branch, so
                // this check still gives it includesAbsenceAdmin true, like the two other listed
                // report types.
                if ((bericht == BerichtTyp.ZEITERFASSUNG_AUSWERTUNG) ||
                    (bericht == BerichtTyp.MONTSERFASSUNG_ABTEILUNGEN_MONATSWEISE) ||
                    (bericht == BerichtTyp.KAPAZITAETSPLANUNG_MONTHLY_EXCEL))
                {
                    includesAbsenceAdmin = true;
                }

                WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, listOfUsersId, null, EnumAbtAuswahlHierarchisch.alle, multiuserNeed, includesAbsenceAdmin, false);
                userSelectDialog.Owner = GetWindow(this);
                bool? result = userSelectDialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    this.IAbteilungenSelected = false;
                    Mitarbeiter.Clear();
                    foreach (ulong id in userSelectDialog.ListOfUsersId)
                    {
                        Mitarbeiter mitarbeiter = Facade.Instance.GetMitarbeiter(id, false, false, false);
                        Mitarbeiter.Add(mitarbeiter);
                    }
                } 
            }
            // Runs after every branch, including cancel. The filtered list has to be rebuilt
            // before the count label, because the label counts MitarbeiterNachFilter and not
            // Mitarbeiter.
            MitarbeiterFiltering();
            this.AnzahlMitarbeiterAktualisieren();
            SetVonBis();
        }
        #endregion

        #region Abteilungensuche
        /// <summary>
        /// Opens the dialog in department mode with the current departments preselected and, on OK,
        /// replaces Abteilungen. The employee list is left untouched; only the flag decides which
        /// of the two lists the count label shows.
        /// </summary>
        private void AbteilungenSuche() {
            List<ulong> listOfUnitsId = new List<ulong>();
            foreach (OrganisationalUnit unit in this.Abteilungen)
            {
                // Unit IDs are cast to ulong for the dialog and back to int when loading, so both
                // conversions assume the IDs are non-negative and fit in an int.
                listOfUnitsId.Add((ulong)unit.ID);
            }

            // abt carries the hierarchical selection mode from the last OK back into the next
            // dialog, so the user's choice survives reopening.
            WndSelectUnitUsers userSelectDialog = new WndSelectUnitUsers(EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT, listOfUnitsId,abt);
            userSelectDialog.Owner = GetWindow(this);
            bool? result = userSelectDialog.ShowDialog();
			if (result.HasValue && result.Value == true) {
				this.IAbteilungenSelected = true;
				Abteilungen.Clear();
				foreach (ulong unityId in userSelectDialog.ListOfUsersId) {
					// Units are loaded through the cached lookup, one call per selected ID, in the
					// order the dialog returns them.
					OrganisationalUnit unit = Facade.Instance.GetUnitsWithCache((int)unityId);
					Abteilungen.Add(unit);
				}
                abt = userSelectDialog.abteilungenTreeControl.AbtAuswahlHierarchish;
            }
            this.AnzahlMitarbeiterAktualisieren();
            SetVonBis();
        }
        #endregion

        /// <summary>
        /// Fills the year combo box from the years known for one employee. A null userId, or an
        /// employee with no years, leaves the box empty and disabled. selectedYear 0 means "use the
        /// year of mainWindow.EntryStartDate".
        /// </summary>
        private void FillcboKalendarYear(ulong? userId, int selectedYear = 0){
            // Guard that makes repeated calls a no-op until a caller resets isCbokalendareSet, as
            // Mitarbeitersuche does before refilling.
            if(isCbokalendareSet){
                return;
            }
            // Cleared even when the new user has no years, so no year of a previously chosen
            // employee can stay selectable.
            cboKalendarYear.Items.Clear();
            if(userId != null)
            {
                List<int> listYears = Facade.Instance.GetUsersYearsList(userId.Value);
                foreach (int year in listYears)
                {
                    cboKalendarYear.Items.Add(year);
                }
                if (listYears.Count > 0)
                {
                    cboKalendarYear.IsEnabled = true;
                    if (selectedYear == 0)
                    {
                        selectedYear = mainWindow.EntryStartDate.Year;
                    }
                    // If the wanted year is in the list, it is selected. Otherwise the last entry
                    // is selected: for a list of three years that lacks it, SelectedIndex becomes
                    // 2, whatever the order in which GetUsersYearsList returns them.
                    if (listYears.Exists(d => d == selectedYear))
                    {
                        cboKalendarYear.SelectedItem = selectedYear;
                    }
                    else
                    {
                        cboKalendarYear.SelectedIndex = listYears.Count - 1;
                    }
                }
                else
                {
                    cboKalendarYear.IsEnabled = false;
                }
            }
            else
            {
                cboKalendarYear.IsEnabled = false;
            }
        }

        /// <summary>
        /// The label follows the last kind of selection made: departments after AbteilungenSuche,
        /// otherwise the filtered employee count. With five employees chosen and two removed by
        /// MitarbeiterFiltering, it shows 2.
        /// </summary>
        private void AnzahlMitarbeiterAktualisieren() {
            if (this.IAbteilungenSelected) {
                LblAnzahlMitarbeiter.Text = Abteilungen.Count.ToString() + " " + SuiteI18N.Res("LblAbteilungen");
            } else {
                LblAnzahlMitarbeiter.Text = MitarbeiterNachFilter.Count.ToString() + " " + SuiteI18N.Res("LblMitarbeiter");
            }
        }

        /// <summary>
        /// The count appears only while manual selection is checked; in any other mode the label is
        /// blanked instead of showing a stale number.
        /// </summary>
        private void AnzahToSendListAktualisieren() {
            if (rcbManualSelect.IsChecked == true) {
                LblToSendAnzahl_Status.Text = manualToSendList.Count.ToString() + " " + SuiteI18N.Res("LblMitarbeiter");
            } else {
                LblToSendAnzahl_Status.Text = "";
            }
        }
        
        // Anzahl der An-Abwesenheits-Calendarentry
        private void AnzahlAn_AbwesenheitenAktualisieren()
         {
            // Recounted from zero on every call, so the field always matches the current
            // IstSelected flags and never accumulates across calls.
            lstvAbsencesCount = 0;
            foreach (var item in listCalendarEntryTypes)
            {
                if(item.IstSelected)
                {
                    lstvAbsencesCount ++;
                }
            }

            LblAnzahlAn_Abwesenheiten.Text = lstvAbsencesCount.ToString() + " " + SuiteI18N.Res("DialogBerichteLbAn_Abwesenheiten");
        }

        // Anzahl der Status-Mitarbeiter
        private void AnzahlAn_Status()
        {
            // Same recount-from-zero pattern as the absence count, applied to listStatuses.
            lstvStatusCount = 0;
            foreach (var item in listStatuses)
            {
                if (item.IstSelected)
                {
                    lstvStatusCount++;
                }
            }
            LblAnzahlAn_Status.Text = lstvStatusCount.ToString() + " " + SuiteI18N.Res("DialogBerichteLbStatuse");
        }

        private void AnAbwesenheiten_Status()
        {
            // Reads AnAbwesenheitenSelektiert, so it is only current after
            // UpdateSelektierteAnAbwesenheiten has rebuilt that list.
            LblAnAbwesenheiten_Status.Text = AnAbwesenheitenSelektiert.Count.ToString() + " " + SuiteI18N.Res("DialogBerichteAnAbwesenheitenLbStatus");
        }
        #region Event / Sortieren von MitarbeiterListe
         // Sortierung des Mitarbeiterlist
        private void SortingMitarbeiter() {
            // Clearing first keeps exactly one sort key, so switching sortBy replaces the previous
            // order instead of becoming a secondary key. sortBy is a property path on the list
            // items.
            lstvMitarbeiter.Items.SortDescriptions.Clear();
            lstvMitarbeiter.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        /// <summary>
        /// Reads the sort settings in a fixed order, and each true setting overwrites the one
        /// before. The last true one wins: OrgUnitName over PersonnelNumber over FirstName over
        /// SurName. If none parses as true, SurName stays as the default.
        /// </summary>
        private void InitialeSortierungMitarbeiter() {
            sortBy = "SurName";
            bool SortBySurName = false;
            // TryParse keeps a missing or non-boolean setting from throwing; such a value counts
            // as false and leaves sortBy unchanged.
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortBySurName), out SortBySurName)) {
                if (SortBySurName) {
                    sortBy = "SurName";
                }
            }
            bool SortByFirstName = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortByFirstName), out SortByFirstName)) {
                if (SortByFirstName) {
                    sortBy = "FirstName";
                }
            }
            bool SortByPersonnelNumber = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortByPersonnelNumber), out SortByPersonnelNumber)) {
                if (SortByPersonnelNumber) {
                    sortBy = "PersonnelNumber";
                }
            }
            bool SortByOrgUnitName = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortByOrgUnitName), out SortByOrgUnitName)) {
                if (SortByOrgUnitName) {
                    sortBy = "OrgUnitName";
                }
            }
            SortingMitarbeiter();
        }
        #endregion

        /// <summary>
        /// Same last-true-wins rule as InitialeSortierungMitarbeiter, mapped to UserSortBy values.
        /// This one reads no first-name setting, and it falls back to TIMETRACKING_ID when no
        /// setting is true.
        /// </summary>
        private Evrolor.Common.UserSortBy GetUserSorttBy()
        {
            Evrolor.Common.UserSortBy sortBy = Evrolor.Common.UserSortBy.TIMETRACKING_ID;
            bool SortBySurName = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortBySurName), out SortBySurName))
            {
                if (SortBySurName)
                {
                    sortBy = Evrolor.Common.UserSortBy.SURNAME;
                }
            }
            bool SortByPersonnelNumber = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortByPersonnelNumber), out SortByPersonnelNumber))
            {
                if (SortByPersonnelNumber)
                {
                    sortBy = Evrolor.Common.UserSortBy.NUMBER;
                }
            }
            bool SortByOrgUnitName = false;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.SortByOrgUnitName), out SortByOrgUnitName))
            {
                if (SortByOrgUnitName)
                {
                    sortBy = Evrolor.Common.UserSortBy.DEPARTMENT;
                }
            }

            return sortBy;
        }

        
        #region AnAbwesenheiten
        // Synchronisieren von Liste AnAbwesenheiten
        private void SyncAnAbwesenheiten() {
            // Pushes the IsSelected state of AnAbwesenheiten onto the check boxes. Every CheckBox
            // under icAnwAbw must carry an EvrolorAnAbwesenheitPresentationElement in Tag,
            // otherwise the cast or the Name access throws. Matching is by Name, and only the
            // first match is set.
            IEnumerable<CheckBox> chkAnAbwesenheiten = Services.GUIServices.FindVisualChildren<CheckBox>(icAnwAbw);
            foreach (EvrolorAnAbwesenheitPresentationElement anAbwesenheit in this.AnAbwesenheiten) {
                foreach (CheckBox chk in chkAnAbwesenheiten) {
                    if(((EvrolorAnAbwesenheitPresentationElement)chk.Tag).Name.Equals(anAbwesenheit.Name)){
                        
                        if (anAbwesenheit.IsSelected)
                        {
                            chk.IsChecked = true;
                        }
                        else
                        {
                            chk.IsChecked = false;
                        }
                        break;
                    }
                }
            }
            // The check boxes now mirror the model, so the derived selected list and its status
            // label are rebuilt from the same IsSelected flags.
            UpdateSelektierteAnAbwesenheiten();
        }

        // Updating Selektierte an-Abwesenheiten
        private void UpdateSelektierteAnAbwesenheiten() {
            // Rebuilt from scratch in the order of AnAbwesenheiten, so an entry can never appear
            // twice and deselected entries drop out.
            AnAbwesenheitenSelektiert.Clear();
            foreach (EvrolorAnAbwesenheitPresentationElement anAbwesenheit in AnAbwesenheiten) {
                if (anAbwesenheit.IsSelected) {
                    AnAbwesenheitenSelektiert.Add(anAbwesenheit);
                }
            }
            AnAbwesenheiten_Status();
        }
        #endregion

        #region Window Event
        // ***********WINDOWS EVENT**************
        
        // was passiert wenn window geladen wird  
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The report's enum description serves as the resource key for both the name box and
            // the window title.
            this.txtBerichtName.Text = SuiteI18N.Res(EnumUtil.Description(bericht));
            this.Title = SuiteI18N.Res(EnumUtil.Description(bericht));
            this.helpMinusWerteAnzeigenn.ToolTip = string.Format(SuiteI18N.Res("DialogBerichteLblHideNegativeValuesHelp"), Environment.NewLine);            
            // Every optional panel is hidden first so that each report branch below only has to
            // show what it needs; the window height at the end is computed from whatever remains
            // visible.
            this.panelAbsences.Visibility = Visibility.Collapsed;
            this.panelStatus.Visibility = Visibility.Collapsed;
            this.panelAnAbwesenheiten.Visibility = Visibility.Collapsed;
            this.rcbExcelWerte.Visibility = Visibility.Collapsed;

            MitarbeiterauswahlAusblenden();

            // Die Default Optionen ausblenden
            DatumAusblenden();
            JahrAusblenden();
            CustomTitleAusblenden();
            JahrForJahresKalendarAusblenden();
            JahrUndMonatAusblenden();
            MonatDruckOptonenAusblenden();
            JahreKalendarOptionenAusblenden();
            WochentlichDatumAusblenden();
            WochenVonBisDatumAusblenden();
            EintrageOpcionsAusblenden();
            UrlaubsuebersichtOpcionsAusblenden();
            MitarbeiterAusgeblendeteAusblenden();
            JubileumOpcionsEinblendenAusblenden();
            StammDatenKompletAusblenden();
            VerfallsDatumOrFixedAusblenden();
            ToSentlAusblenden();
            MonatAuswahlAusblenden();
            MonatVonBosAuswahlAusblenden();
            IsIndustriestundenAusblenden();
            spFerienUrlaub.Visibility = Visibility.Collapsed;
            // hier kommt es daher ,dass es pro Bericht verschiedene Einstellungen existiert. 
            if (bericht == BerichtTyp.KAPAZITAETSPLANUNG_ANWESENHEITSCHECK)
            {
                StandardwerteKapazitaetsplanung();
                this.stackFileTyp.Visibility = Visibility.Collapsed;
                this.stackBerichtName.Visibility = Visibility.Collapsed;
                // This report is forced to manual selection with PDF output, and both selection
                // radio buttons are hidden so the user cannot change the mode.
                rcbManualSelect.IsChecked = true;
                rcbPDF.IsChecked = true;
                rcbDirectoBerichtUser.Visibility = Visibility.Collapsed;
                rcbManualSelect.Visibility = Visibility.Collapsed;
                this.isNeedPeriod = false;
            }
            else if(bericht == BerichtTyp.ZEITERFASSUNG_AUSWERTUNG){
                MitarbeiterauswahlEinblenden();
                MonatAuswahlEinblenden_forZE();
                IsIndustriestundenEinblenden();
                this.isNeedPeriod = true;
                rcbExcelDatei.Visibility = Visibility.Collapsed;
                rcbExcelWerte.Visibility = Visibility.Collapsed;
                this.rcbPDF.IsChecked = true;
            }
            else if(bericht == BerichtTyp.MONTSERFASSUNG_ABTEILUNGEN_MONATSWEISE){
                MitarbeiterauswahlEinblenden();
                MonatAuswahlEinblenden_forZE();
                IsIndustriestundenEinblenden();
                ZEAbteilingMonatsEinblenden();
                this.isNeedPeriod = true;
                rcbPDF.Visibility = Visibility.Visible;
                rcbExcelDatei.Visibility = Visibility.Collapsed;
                rcbExcelWerte.Visibility = Visibility.Collapsed;
                this.rcbPDF.IsChecked = true;
            }
            else if(bericht == BerichtTyp.KAPAZITAETSPLANUNG_MONTHLY_EXCEL)
            {
                MitarbeiterauswahlEinblenden();
                MonatAuswahlEinblenden_forZuschlage();
                IsIndustriestundenEinblenden();
                rcbPDF.Visibility = Visibility.Collapsed;
                rcbDesigner.Visibility = Visibility.Collapsed;
                rcbExcelDatei.Visibility = Visibility.Collapsed;
                rcbDruckvorschau.Visibility = Visibility.Collapsed;
                // Only Excel output remains visible for this report, so Excel is preselected to
                // keep a visible choice checked.
                this.rcbExcel.IsChecked = true;
            }
            else if (bericht == BerichtTyp.KAPAZITAETSPLANUNG)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                StandardwerteKapazitaetsplanung();
            }
            else if (bericht == BerichtTyp.KRANKHEITSTAGE)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                StandardwerteKrankheitstage();
                KrankheitstageEinblenden();
            }
            else if (bericht == BerichtTyp.ABWESENHEITVERLAUFPDF)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                StandardwerteKrankheitstage();
                AnAbwesenheitenEinblenden();
            }
            else if (bericht == BerichtTyp.VOLLE_WOCHE)
            {
                MitarbeiterauswahlEinblenden();
                StandardWochentlichDatum();
                WochentlichDatumEinblenden();
                this.isNeedPeriod = true;
            }
            else if (bericht == BerichtTyp.URLAUBSUEBERSICHT_ANZAHL_ABWESENHEIT)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                UrlaubsuebersichtOpcionsEinblenden();
                StandardwerteKrankheitstage();
            }
            else if (bericht == BerichtTyp.ABWESENHEITSLISTE_AUSGEBLENDETE_NEHMEN)
            {
                MitarbeiterauswahlEinblenden();
                MitarbeiterAusgeblendeteEinblenden();
                DatumEinblenden();
                StandardwerteKrankheitstage();
            }
            else if (bericht == BerichtTyp.DETAIL_JAHRESKALENDER)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                DetailBerichtJahresListEinblenden();
            }
            else if (bericht == BerichtTyp.MITARBEITER_STAMMDATEN)
            {
                MitarbeiterauswahlEinblenden();
                StammDatenKompletEinblenden();
            }
            else if (bericht == BerichtTyp.GEBURTSTLISTE)
            {
                MitarbeiterauswahlEinblenden();
                MitarbeiterAusgeblendeteEinblenden();
                JubileumOpcionsEinblenden();
                // The hidden-employee toggle starts on; MitarbeiterFiltering then drops employees
                // who are not visible in the app, because this branch also shows the
                // spAusgeblendete panel.
                this.sbtnAusgeblendete.Value = true;
                this.chkMitGeburtsTag.IsChecked = false;
            }
            else if (bericht == BerichtTyp.JUBILAEUMSLISTE)
            {
                MitarbeiterauswahlEinblenden();
            }
            else if (bericht == BerichtTyp.INTERESSANTEDATEN)
            {
                MitarbeiterauswahlEinblenden();
            }
            else if (bericht == BerichtTyp.MITARBEITER_SALDEN)
            {
            }
            else if (bericht == BerichtTyp.EINTRAEGE_VALIDIEREN)
            {
                MitarbeiterauswahlEinblenden();
                DatumEinblenden();
                EintraegeEinblenden();
                StandardwerteKrankheitstage();
                EintrageInfoEinblenden();
            }
            else if (bericht == BerichtTyp.MONATSERFASSUNG)
            {
                MitarbeiterauswahlEinblenden();
                MonatsKalendarEinblenden();
                MonatDruckOptonenEinblenden();
                EntryTypListEinblenden();
                this.isNeedPeriod = true;
            }
            else if (bericht == BerichtTyp.JAHRESKALENDER)
            {
                MitarbeiterauswahlEinblenden();
                JahresKalendarEinblenden();
                this.isNeedPeriod = true;
            }
            else if (bericht == BerichtTyp.WOCHENERFASSUNG_VONBIS)
            {
                StandardWochenVonBisDatum();
                WochenVonBisDatumEinblenden();
                this.isNeedPeriod = true;
            }
            else if (bericht == BerichtTyp.URLAUBSUEBERSICHT_VERFALL) // Einstellungen für Urlaubsübersicht / Verfall Urlaub
            {
                MitarbeiterauswahlEinblenden();
                VerfallsDatumOrFixedEinblenden();
                MitarbeiterAusgeblendeteEinblenden();                
                FillcboVerfallsYear();
                // The fixed date defaults to January 1 of the year after the current one, and the
                // VerfallsDatum option is preselected rather than the fixed date.
                this.dpFixDatum.SelectedDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
                this.sbtnAusgeblendete.Value = true;
                this.rcVerfallsDatum.IsChecked = true;
            }
            else if (bericht == BerichtTyp.FERIENUEBERSICHT)
            {
                DatumEinblenden(); // Einstellung für Ferienübersicht
                MitarbeiterAusgeblendeteEinblenden();
                MitarbeiterauswahlEinblenden();
                spFerienUrlaub.Visibility = Visibility.Visible;
                sbtnAusgeblendete.Value = true;
                // Both ends of the range start at the current day.
                SetVonFilter(DateTime.Now);
                SetBisFilter(DateTime.Now);
            }

            // For sync templates, fixed period inputs are hidden. The relative-period panel is
            // shown only for reports that set isNeedPeriod above, and the save button gets a save
            // caption instead of the report title.
            if (IsSyncTemplate)            {
                CustomTitleEinblenden();
                spTimeInterval.Visibility = Visibility.Visible;
                this.rcbExcelDatei.Visibility = Visibility.Collapsed;
                this.rcbDruckvorschau.Visibility = Visibility.Collapsed;
                this.rcbDesigner.Visibility = Visibility.Collapsed;
                ToSentEinblenden();
                this.txtBntSave.Text = SuiteI18N.Res("BtnSpeichern");

                spJahr.Visibility = Visibility.Collapsed;
                spVon.Visibility = Visibility.Collapsed;
                spBis.Visibility = Visibility.Collapsed;
                this.panelWochendatum.Visibility = Visibility.Collapsed;
                spJahrForJahresKalendar.Visibility = Visibility.Collapsed;

                if (this.isNeedPeriod == true)
                {
                    this.spRelativeView.Visibility = Visibility.Visible;
                }
                else
                {
                    this.spRelativeView.Visibility = Visibility.Collapsed;
                }
                // This branch reads syncServiceJob without a null check, so a sync template must
                // be opened with a job already set.
                SyncSettingsList syncConf = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.TEMPLATECONFIG);
                emailtemplateList = new List<EmailTemplate>();
                // A placeholder entry with ID 0 is always put first, so the combo box has a valid
                // "no template" choice even when no templates are configured.
                EmailTemplate none = new EmailTemplate();
                none.ID = 0;
                none.Name = SuiteI18N.Res("SyncServiceTabEmailLblNoEmailTemplate");
                none.Template = "";
                emailtemplateList.Add(none);
                foreach (EmailTemplate email in syncConf.GetEmailTemplates())
                {
                    emailtemplateList.Add(email);
                }
                cboEmailTemplate.ItemsSource = emailtemplateList;
                // If the job refers to a template ID that is no longer configured, the job is
                // reset to 0 and the placeholder is selected. For example, stored ID 7 with only
                // templates 3 and 5 configured ends as 0.
                if (emailtemplateList.Exists(t => t.ID == syncServiceJob.EmailTemplateId))
                {
                    cboEmailTemplate.SelectedItem = emailtemplateList.Find(t => t.ID == syncServiceJob.EmailTemplateId);
                }
                else
                {
                    syncServiceJob.EmailTemplateId = 0;
                    cboEmailTemplate.SelectedIndex = 0;
                }
            }
            else
            {
                spRelativeView.Visibility = Visibility.Collapsed;
                spTimeInterval.Visibility = Visibility.Collapsed;
                this.ToSentlAusblenden();
                this.txtBntSave.Text = SuiteI18N.Res("DialogBerichteTab1Title");
            }

            // Outside sync templates syncServiceJob may be null, hence the check here.
            if (syncServiceJob != null)
            {
                SetPanelRelativeView(syncServiceJob.IntervalDaten.Interval);
            }
            
            SetForEdit();
            // Forces a layout pass so ActualHeight reflects the panels just shown or collapsed;
            // without it the heights could still be those from before these changes.
            this.UpdateLayout();
            double height = 0;
            foreach (UIElement element in panelMaster.Children)
            {
                // Every child of panelMaster is cast to StackPanel, so adding any other element
                // type there makes this loop throw. Collapsed panels report an ActualHeight of 0
                // and so add nothing.
                height = height + ((StackPanel)element).ActualHeight;
            }
            // The fixed amounts are added to the sum of the panel heights. Panels of 120 and 200
            // give 30 + 320 + 50 + 40 = 440, and on a 1040-high work area Top becomes (1040 - 440)
            // / 2 = 300.
            height = 30 + height + 50 + 40;


            this.Height = height;
            this.Top = (SystemParameters.WorkArea.Height - height) / 2;
            SetParameters();
            // Runs after all visibility changes because the filter reads whether spAusgeblendete
            // is visible.
            MitarbeiterFiltering();
            WpfScreen.SettingToSmallScreen(this);
        }
        #endregion

        

        /// <summary>
        /// Rebuilds MitarbeiterNachFilter from Mitarbeiter. An employee is kept only if it passes
        /// the hidden-employee check and every active property filter. With no active filters,
        /// every employee passes except those removed by the hidden check.
        /// </summary>
        private void MitarbeiterFiltering(){
            MitarbeiterNachFilter.Clear();

            // The hidden-employee rule applies only while its panel is visible and the toggle is
            // on. For report types that keep the panel collapsed, the toggle's value has no
            // effect.
            bool isMitarbeiterausgeblendeteShow = spAusgeblendete.Visibility == Visibility.Visible;
            bool ok;
            foreach (Mitarbeiter mitarbeiter in Mitarbeiter)
            {
                ok = true;
                if (isMitarbeiterausgeblendeteShow && sbtnAusgeblendete.Value && !mitarbeiter.AbsUser.AppVisible)
                {
                    ok = false;
                    continue;
                }
                // A property filter is active when IsFilterShow is true and FilterBoolValue has a
                // value; a null value means "any" and skips the property.
                foreach (EvroLor.Utils.Property.Property property in PropertyFilterList)
                {

                    if (property.IsFilterShow)
                    {
                        bool? val = property.FilterBoolValue;
                        if (val.HasValue)
                        {
                            // Matching is attempted only when the main window allows filtering or
                            // the logged-in user leads or assists this employee. Otherwise any
                            // active filter excludes the employee outright.
                            if (mainWindow.mayFilterUsing || mitarbeiter.LoggedUserIsLeadeOrAsistent)
                            {
                                // An employee lacking the filtered property, or holding a
                                // different BoolValue, fails. For example, filter true against an
                                // employee value of false drops the employee, and so does an
                                // employee without that property.
                                if (mitarbeiter.ListProperty.Any(p => p.propertyId == property.propertyId))
                                {
                                    val = property.FilterBoolValue;
                                    bool itemVal = mitarbeiter.ListProperty.Find(p => p.propertyId == property.propertyId).BoolValue;

                                    if (val == itemVal)
                                    {
                                        // Continues with the next property filter; the employee is
                                        // added only if no filter hits one of the break
                                        // statements.
                                        continue;
                                    }
                                }
                                ok = false;
                                break; 
                            }
                            else
                            {
                                ok = false;
                                break;
                            }
                        }
                    }
                }
                if (ok)
                {
                    MitarbeiterNachFilter.Add(mitarbeiter);
                }
            }
        }
    }
}
