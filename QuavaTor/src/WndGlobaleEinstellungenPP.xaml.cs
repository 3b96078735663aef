/*
 * Loads the global settings window's stored values into its controls and supports the
 * working-time, calendar, shadow-table and report-path parts of the window. LoadSettings reads
 * each global parameter through Facade.Instance.GetGlobalParameter as a string and maps it to a
 * switch, radio button or numeric field. It then calls SetGlobalStartDatum and fills the
 * shadow-table and cache switches. The loaded values of the shift module, shadow table and start
 * date are also kept in the fields sbtnShiftModuleOldInformation, isShadowTabelle_Alt and
 * AltGlobalStartDatum. Where code sets a control that has a change handler (date picker,
 * calendars, report path), it detaches the handler first and reattaches it afterwards, so loading
 * does not run that handler. SetUIDataTab1 loads the report path, the mail-template switch and the
 * org-unit work days, with minutes converted to hours by FormatToHour.
 */
using Microsoft.Win32;
using Evrolor.WPF.Controls;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Components;
using Evrolor.Common;
using QuavaTor.Businnes;
using GalriNex;
using Microsoft.Exchange.WebServices.Data;
using EvroLor;
using QuavaTor;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using Timer = System.Threading.Timer;

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.VisualStyles;
using System.Windows.Media;
using EvroLor.Utils;
using Point = System.Windows.Point;
using Calendar = System.Windows.Controls.Calendar;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.BO;
using EvroLor.Utils.Data;
using System.Diagnostics.Eventing.Reader;


namespace QuavaTor
{
    public partial class WndGlobaleEinstellungenPP
    {
        #region GlobaleEinstellungen
        /// <summary>
        /// Each parameter is mapped by one of a few string rules. Some switches treat only "1" as
        /// on, so an empty or missing value means off. Others treat anything but "0" as on, so a
        /// missing value means on. The rule-type radio pairs check for exactly "ERROR". A few
        /// settings have an explicit fallback for values that are neither "0" nor "1".
        /// </summary>
        private void LoadSettings()
        {
            //Überpüfen, ob es Urlaub versucht aus Reservekonto zubuchen
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.BelegungenAnfordernWennReservekontostand0ist.Description(), true) == "1")
            {
                // Only the exact string "1" turns this switch on; any other stored value,
                // including an empty one, falls through to false.
                sbtnCalculateLeaveRequests.Value = true;
            }
            else
            {
                sbtnCalculateLeaveRequests.Value = false;
            }
            
            //Überprüfung, ob die gesetzliche Runden aus rechliche Gruppen importiert Urlaub taget
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.UrlaubImportMitRundenInEinerBelegung.Description(), true) == "1")
            {
                //wenn ja, setze den Schalter auf true
                sbtnRoundAnnualLeave.Value = true;
            }
            else
            {
                sbtnRoundAnnualLeave.Value = false;
            }

            //die Module Zeiterfassung und Schichten Master werden nur dann freigeschaltet, wenn diese lizensiert
            //sind

            //Zeiterfassung Anzeigen     

           

            if (GlobalCache.Instance.zeAktiv)
            {
                // The time-tracking box is usable only while GlobalCache.Instance.zeAktiv is set;
                // the flag is read once here, so a later change needs another LoadSettings call.
                BoxZERecheEinstelungen.IsEnabled = true;

                BoxZERecheEinstelungen.Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed, unlike Hidden, also removes the box from the layout, so the rest of
                // the panel moves up.
                BoxZERecheEinstelungen.IsEnabled = false;

                BoxZERecheEinstelungen.Visibility = Visibility.Collapsed;
            }

            //Überprüfung die Premium Schichten Master Lizenz
            //Das Modul nur anzeigen, wenn es lizensiert ist
            if (Facade.Instance.IsSchichtenModulAktiviert()==true)
            {
                //Schicht Modul aktiv (true)
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.SchichtenModulSperren.Description(), true) == "1")
                {
                    //wenn ja, setze den Schalter auf true
                    sbtnShiftModule.Value = false;
                }
                else
                {
                    // The switch is the inverse of SchichtenModulSperren: a stored "1" shows false
                    // and any other value shows true. When IsSchichtenModulAktiviert is not true,
                    // the switch shows true without reading the parameter. Only after this value
                    // is final is it copied to sbtnShiftModuleOldInformation and ValueChanged
                    // subscribed, so setting it here does not raise SbtnShiftModule_ValueChanged.
                    sbtnShiftModule.Value = true;
                }
            }
            else
            {
                //Schicht Modul  nicht  aktiv (false)
                sbtnShiftModule.Value = true;                
            }

            //alten Einstellungswert des Schicht Moduls speichern
            sbtnShiftModuleOldInformation = sbtnShiftModule.Value;
            //Ereigniss generieren
            sbtnShiftModule.ValueChanged += SbtnShiftModule_ValueChanged;
            //Dem Administrator die eigenen verwaltungsrechte entziehen
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AdministratorKeineVerwaltungsrechteVorhanden.Description(), true) == "1")
            {
                // A stored "1" for AdministratorKeineVerwaltungsrechteVorhanden shows this switch
                // as on; every other value leaves it off.
                sbtnManagerEditOwnProperties.Value = true;
            }
            else
            {
                sbtnManagerEditOwnProperties.Value = false;
            }

            //Eigene Buchungen dürfen vom Admin Genehmigt werden
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ManagerDarfEigeneBuchungenGenehmigen.Description(), true) == "1")
            {
                sbtnManagerCanApproveOwnEntries.Value = true;
            }
            else
            {
                sbtnManagerCanApproveOwnEntries.Value = false;
            }

            //Der Manager darf die Eigenschaften der Organisationseinheiten bearbeiten??
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ManagerDarfOEigenschaftenVerwalten.Description(), true) == "1")
            {
                sbtnManagerCanEditOrgUnitProperties.Value = true;
            }
            else
            {
                sbtnManagerCanEditOrgUnitProperties.Value = false;
            }

            //Der Manager darf den Benutzereigenschaften bearbeiten
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ManagerDarfBenutzerEigenschaftenVerwalten.Description(), true) == "1")
            {
                sbtnManagerCanEditEmployeeProperties.Value = true;
            }
            else
            {
                sbtnManagerCanEditEmployeeProperties.Value = false;
            }

            //Der Stellvertreter erben alle berechtigungen des Leiters
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.StellvertreterErbenDieRechteDerVertrteBenutzer.Description(), true) == "1")
            {
                sbtnSubstituteInheritUserRights.Value = true;
            }
            else
            {
                sbtnSubstituteInheritUserRights.Value = false;
            }


            //der Zeiterfassung Manager Darf Benutzereigenschaften bearbeiten
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZeiterfassungsManagerKannAnwenderBearbeiten.Description(), true) == "1")
            {
                // Same "1"-only rule; this switch is driven by
                // ZeiterfassungsManagerKannAnwenderBearbeiten.
                sbtnTACannEditEmployeeProperties.Value = true;
            }
            else
            {
                sbtnTACannEditEmployeeProperties.Value = false;
            }

            //Gruppenberechtigungen erben alle Positionsberechtigungen
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.PositionsberechtigungenSindIdentischMitDenGruppenberechtigungen.Description(), true) == "1")
            {
                sbtnPermissionsInheritance.Value = true;
            }
            else
            {
                sbtnPermissionsInheritance.Value = false;
            }

            //Gruppenberechtigungen erben alle Postfachberechtigungen
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.PositionsmailgruppenSindIdentischMitDenGruppenmailgruppen.Description(), true) == "1")
            {
                sbtnPermissionsInheritEmail.Value = true;
            }
            else
            {
                sbtnPermissionsInheritEmail.Value = false;
            }

            //Muss der Stellvertreter per Mail vom Endscheider benachrichtigt werden, um eine Buchung zu Genehmigen??
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GenehmigungenDurchStellvertreterBestaetigen.Description(), true) == "1")
            {
                sbtnDeputyMustApprove.Value = true;
            }
            else
            {
                sbtnDeputyMustApprove.Value = false;
            }
            //Muss der Stellvertreter per Mail vom Endscheider benachrichtigt werden, wenn er vor der Deaktivierung aktiv ist?
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.InformStellVertreterUeberAnstehendeBenachrichtigungen.Description(), true) == "1")
            {
                sbtnBeforeDeputyDeactivate.Value = true;
            }
            else
            {
                sbtnBeforeDeputyDeactivate.Value = false;
            }
            //Gesetzliche Aufzeichung für Alle überwachen? true oder false
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.SerientifizierungNurLeiterAusgewaehlterPositionen.Description(), true) != "0")
            {
                // This switch is inverted: only the exact string "0" turns it on, and any other
                // value turns it off, including an empty or missing one.
                sbtnSerientifikacion.Value = false;
            }
            else
            {
                sbtnSerientifikacion.Value = true;
            }


            //Alte URlaubstage dürfen von einem Admin überzogne werden. True oder false
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.VerfalleneUrlaubstageUeberziehbar.Description(), true) == "1")
            {
                sbtnOverrunReaningLeave.Value = true;
            }
            else
            {
                sbtnOverrunReaningLeave.Value = false;
            }

            //Wenn ist in den Organisationseinheiten ein Ereignis im Kalender eingetragen ist, soll es im WebSite angezeigt werden
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.TerminkalenderEintraegeIHROEEinlogbereichAnAnwesenheitstafelAnzeigen.Description(), true) == "1")
            {
                // This switch is driven by the calendar-entry parameter
                // TerminkalenderEintraegeIHROEEinlogbereichAnAnwesenheitstafelAnzeigen, and it
                // must be set before the block below, which can copy its value.
                sbtnDisplayBirthdays.Value = true;
            }
            else
            {
                sbtnDisplayBirthdays.Value = false;
            }

            //Wenn Geburtstag ein Anwender im Kalender eingetragen ist, soll es im WebSite angezeigt werden
            var p_Sisplaybirthdays = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GeburtstagEinlogbereichAnAnwesenheitstafelAnzeigen.Description(), true);
            // Three-way mapping: "0" gives false and "1" gives true. Any other value copies the
            // switch set just above. For example, an empty birthday parameter with the
            // calendar-entry parameter at "1" shows this switch as on.
            if (p_Sisplaybirthdays == "0")
            {
                sbtnDisplayAnniversaries.Value = false;
            }
            else if (p_Sisplaybirthdays == "1")
            {
                sbtnDisplayAnniversaries.Value = true;
            }
            else
            {
                //not value in data base? use the value of display birthdays
                sbtnDisplayAnniversaries.Value = sbtnDisplayBirthdays.Value;
            }

            //Auf dem Anwesenheitstafel wird Absenzmonate angezeigt 
            var p_Sisplayaddmonthinweb = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitenInDenAnwesenheitstafelAnzeigenDiesLaufendenMonat.Description(), true);             
            // Only "1" turns this on; "0" and any unexpected or missing value both give false.
            if (p_Sisplayaddmonthinweb == "0" )
            {
                sbtnDisplayAddMonthInWeb.Value = false;
            }
            else if (p_Sisplayaddmonthinweb == "1")
            {
                sbtnDisplayAddMonthInWeb.Value = true;
            }
            else
            {
                //not value in data base use the default, error 
                sbtnDisplayAddMonthInWeb.Value = false;
            }

            //Vor Verfall vormerken 
            var p_VorVerfallAnzeigen = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.VonFristenDarfManVorverfallVormerken.Description(), true);
            // The fallback here is true: only an explicit "0" turns the switch off, so an empty
            // value shows it on.
            if (p_VorVerfallAnzeigen == "1")
            {
                sbtnVorVerfallAnzeigen.Value = true;
            }
            else if (p_VorVerfallAnzeigen == "0")
            {
                sbtnVorVerfallAnzeigen.Value = false;
            }
            else
            {
                //not value in data base use the default, error 
                sbtnVorVerfallAnzeigen.Value = true;
            }

            // Globale Synchronisation ein oder ausschalten 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.SyncRootInformationsRekursiv.Description(), true) == "1")
            {
                // Only one radio button of the pair is set checked: "1" selects the global button,
                // and any other value selects the local one.
                sbtnSyncGlobal.IsChecked = true;
            }
            else
            {
                sbtnSyncLokal.IsChecked = true;
            }
            // Jage Manager soll von neuen Abwesenheiten am System informiert am neuen Abwesendheiten werden.
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.InformAlsUeberNeueAbwesendheiten.Description(), true) == "1")
            {
                sbtnNotifyAllALs.Value = true;
            }
            else
            {
                sbtnNotifyAllALs.Value = false;
            }

            //Überschnitung mit Stellvertretungsbuchung 

            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.SystemmeldungenTypKonfliktmitStellvertreterleaveentry.Description(), true) == "ERROR")
            {
                // The comparison is an exact, case-sensitive match on "ERROR"; any other text,
                // including "error" or an empty value, selects the warning button.
                sbtnCollidesWithDeputyEntryActionFehler.IsChecked = true;
            }

            else
            {
                sbtnCollidesWithDeputyEntryActionWarnung.IsChecked = true;
            }

            //Abwesenheit: Qualifikationen Notwedingkeit
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitQualifikationenTypNotwendigkeit.Description(), true) == "ERROR")
            {
                // Same "ERROR" rule for the qualification check: an exact match selects the error
                // button, anything else the warning button.
                sbtnQualifikationenFehler.IsChecked = true;
            }

            else
            {
                sbtnQualifikationenWarnung.IsChecked = true;
            }

            //Abwesenheit: AXOE Ausschluss 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitAXOEAusschlussTyp.Description(), true) == "ERROR")
            {
                // Same exact-match "ERROR" rule for the AXOE exclusion setting; every other value
                // selects the warning button.
                sbtnAbsenceExclusionsFehler.IsChecked = true;
            }
            else
            {
                sbtnAbsenceExclusionsWarnung.IsChecked = true;
            }

            //Abwesenheitseintrag ausserhalb des Mitarbeiterintervall 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AbwesenheitEintragAusserhalbderMitarbeiterEinsatzzeitTyp.Description(), true) == "ERROR")
            {
                // Same rule for entries outside the employee's working interval: exact "ERROR"
                // means error, anything else means warning.
                sbtnOutsideOfEmploymentDatesFehler.IsChecked = true;
            }
            else
            {
                sbtnOutsideOfEmploymentDatesWarnung.IsChecked = true;
            }

            // Same "ERROR" rule, here for the action taken when overtime exceeds its maximum; this
            // only picks the radio button, and the limit itself is read separately below.
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.MaximaleUeberstundenbuffer.Description(), true) == "ERROR")
            {
                sbtnMaxOvertimeActionFehler.IsChecked = true;
            }
            else
            {
                sbtnMaxOvertimeActionWarnung.IsChecked = true;
            }




            // The stored maximum is parsed as an integer; an empty or non-numeric value leaves the
            // TryParse result false, and the value is then forced to 0.
            int maxOvertimeInHour;
            if (!int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.MaximaleUeberstundenstufe.Description(), true), out maxOvertimeInHour))
            {
                maxOvertimeInHour = 0;
            }

            // The cast to double makes the division fractional, so a stored 90 shows as 1.5, where
            // integer division would give 1; a parse failure shows 0.
            numMaxOvertimeOvercharge.Value = (double)maxOvertimeInHour / 60;




            //Erweiterte Bestaetigungsprozess Absent Fehler zeigen  nicht 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ErweitertemBestaetigungsprozess.Description(), true) != "0")
            {
                // Unlike the "1"-only switches, this one and the next treat every value except "0"
                // as on, so a missing parameter shows them enabled.
                sbtnEntryRequestConfirmations.Value = true;
            }
            else
            {
                sbtnEntryRequestConfirmations.Value = false;
            }
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.InformStellVertreterUeberDieEntscheidung.Description(), true) != "0")
            {
                sbtnSendDeputyMessageAfterApproval.Value = true;
            }
            else
            {
                sbtnSendDeputyMessageAfterApproval.Value = false;
            }



            //Mitarbeiter müssen eine Abwesenheit bestätigen 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.MitarbeitereintragMussImmerVomLeiterBestaetigtWerden.Description(), true) == "1")
            {
                // Back to the "1"-only rule: the leader-approval requirement is off unless the
                // stored value is exactly "1".
                sbtnRequireAbsentApproval.Value = true;
            }
            else
            {
                sbtnRequireAbsentApproval.Value = false;
            }


            //Global Standard für Bilder
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.StandardfuerBilderGlobalKeinBild.Description(), true) != "0")
            {
                // Each of the three picture checkboxes is set from its own parameter; any value
                // other than "0", including a missing one, checks the box.
                rcbGSNoPicture.IsChecked = true;
            }
            else
            {
                rcbGSNoPicture.IsChecked = false;
            }

            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.StandardfuerBilderGlobalBenutzerBild.Description(), true) != "0")

            {
                rcbGSUserPicture.IsChecked = true;
            }
            else
            {
                rcbGSUserPicture.IsChecked = false;
            }

            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.StandardfuerBilderGlobalUnternehmensBild.Description(), true) != "0")

            {
                rcbGSCommonPicture.IsChecked = true;
            }
            else
            {
                rcbGSCommonPicture.IsChecked = false;
            }

            //Leiter darf Abwesenheiten Ansehen (Me)
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LeiterDarfAbwesenheitenAnsehen.Description(), true) == "0")
            {
                // From here to the project-account switches, the rule is inverted: only "0" turns
                // a permission off, so a missing parameter shows it granted.
                sbtnLeaderCanEntryView.Value = false;
            }
            else
            {
                sbtnLeaderCanEntryView.Value = true;
            }


            // Sekreteriatsbenutzer darf Abwesenheiten ansehen 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AssistentDarfAbwesenheitenAnsehen.Description(), true) == "0")
            {
                sbtnAsistentCanEntryView.Value = false;
            }
            else
            {
                sbtnAsistentCanEntryView.Value = true;
            }


            //Leiter darf Abwesenheiten bearbeiten
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LeiterDarfAbwesenheitenBearbeiten.Description(), true) == "0")
            {
                sbtnLeaderCanEntryEdit.Value = false;
            }
            else
            {
                sbtnLeaderCanEntryEdit.Value = true;
            }

            // Sekreteriatsbenutzer darf Abwesenheiten bearbeiten
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AssistentDarfAbwesenheitenBearbeiten.Description(), true) == "0")
            {
                sbtnAsistentCanEntryEdit.Value = false;
            }
            else
            {
                sbtnAsistentCanEntryEdit.Value = true;
            }

            //Leiter darf seine Abwesenheiten BeAndern
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LeiterDarfEigeneAbwesenheitenBearbeiten.Description(), true) == "0")
            {
                sbtnLeaderCanOwnEntryEdit.Value = false;
            }
            else
            {
                sbtnLeaderCanOwnEntryEdit.Value = true;
            }
            
            // Sekreteriatsbenutzer darf seine Abwesenheiten BeAndern
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AssistentDarfEigeneAbwesenheitenBearbeiten.Description(), true) == "0")
            {
                sbtnAsistentCanOwnEntryEdit.Value = false;
            }
            else
            {
                sbtnAsistentCanOwnEntryEdit.Value = true;
            }

            //Leiter darf Projektkonten andern
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LeiterDarfProjektkontenAndern.Description(), true) == "0")
            {
                sbtnLeaderCanProjektEdit.Value = false;
            }
            else
            {
                sbtnLeaderCanProjektEdit.Value = true;
            }

            // Sekreteriatsbenutzer darf Projektkonten andern
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.AssistentDarfProjektkontenAndern.Description(), true) == "0")
            {
                sbtnAsistentCanProjektEdit.Value = false;
            }
            else
            {
                sbtnAsistentCanProjektEdit.Value = true;
            }

            //Malual Typen bei Abwesenheiten 
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.BenutzerEinstellungenManualTypFuerAbwesenheitAktivieren.Description(), true) == "1")
            {
                // The manual-type checkbox uses the "1"-only rule, so it stays unchecked unless
                // the value is exactly "1".
                chcMalualTypsEnable.IsChecked = true;
            }
            else
            {
                chcMalualTypsEnable.IsChecked = false;
            }

            // The start date is loaded only after all parameter switches are set.
            // SetGlobalStartDatum also refreshes the FrueherPeriodAnzeigen switch from
            // GlobalCache.
            SetGlobalStartDatum();
            // The switch shows the inverse of GlobalCache.Instance.ShadowTabelleIsOFF, and the
            // next line keeps that loaded value in isShadowTabelle_Alt.
            sbtnShadowTabelle.Value = !GlobalCache.Instance.ShadowTabelleIsOFF;
            isShadowTabelle_Alt = sbtnShadowTabelle.Value;
            // The cache flag is read through GlobalParameterManager with the key "DATACACHE", not
            // through the Facade. The switch is on only when its value converts to the integer 1
            // with ToIntOrDefault.
            GlobalParameter param = GlobalParameterManager.GetItem("DATACACHE", false);
            sbtnCache.Value = param.value.ToIntOrDefault() == 1;
        }

        /// <summary>
        /// Copies the global start date from GlobalCache into the date picker and keeps the loaded
        /// value in AltGlobalStartDatum. The earlier-period switch can be changed only when a start
        /// date exists.
        /// </summary>
        private void SetGlobalStartDatum()
        {
            if (GlobalCache.Instance.GlobalStartDatum != null)
            {
                // Dieses Datum ist das Datum, das von der DB einsammeln ist
                AltGlobalStartDatum = GlobalCache.Instance.GlobalStartDatum.Clone();

                // Detaching here means the assignment below does not reach
                // dateGlobalStartDatum_SelectedDateChanged; reattaching right after lets the
                // handler respond again to later picker changes.
                dateGlobalStartDatum.SelectedDateChanged -= dateGlobalStartDatum_SelectedDateChanged;
                // Dieses Datum muss immer wird in ein PickerDatcontrol geladen
                dateGlobalStartDatum.SelectedDate = ((DateTime)GlobalCache.Instance.GlobalStartDatum);

                dateGlobalStartDatum.SelectedDateChanged += dateGlobalStartDatum_SelectedDateChanged;

                sbtnFrueherPeriodAnzeigen.Value = GlobalCache.Instance.FrueherPeriodAnzeigen;
                // The earlier-period switch is enabled only in this branch, because it has no
                // meaning without a start date.
                sbtnFrueherPeriodAnzeigen.IsEnabled = true;
            }
            else
            {
                // Without a start date, both the cache value and the kept old value are null. The
                // switch still shows the cached FrueherPeriodAnzeigen value but cannot be changed.
                GlobalCache.Instance.GlobalStartDatum = null;
                AltGlobalStartDatum = null;
                sbtnFrueherPeriodAnzeigen.IsEnabled = false;
                sbtnFrueherPeriodAnzeigen.Value = GlobalCache.Instance.FrueherPeriodAnzeigen;
            }
        }
        #endregion

        #region ShadowTable

        /// <summary>
        /// Shows the configured month count of the shadow table and, when the table is activated,
        /// the months remaining until ShadowTabelleEndDate. The result goes into two localized
        /// texts.
        /// </summary>
        private void SetShadowTablePanel()
        {
            // Hier wird die Restlaufzeit der ShadowTabelle in Monade bewert.

            int AnzeigeAnzahlMonate = 0;
            // The numeric field always shows the configured month count, whether or not the shadow
            // table is activated.
            numShadowAnzahlMonate.Value = GlobalCache.Instance.anzahlMonateInShadowTabelle;

            if (GlobalCache.Instance.IsShadowTabelleAktiviert)
            {
                // Counts the months strictly between now and the end month. For example, now in
                // November with the end in March of the next year gives (1*12)+3-11-1 = 3, that is
                // December, January and February. An end date in the current month gives -1. When
                // the table is not activated, the count stays at 0.
                AnzeigeAnzahlMonate = ((GlobalCache.Instance.ShadowTabelleEndDate.Year - DateTime.Now.Year) * 12) + GlobalCache.Instance.ShadowTabelleEndDate.Month - DateTime.Now.Month - 1;
                if ((GlobalCache.Instance.anzahlMonateInShadowTabelle != AnzeigeAnzahlMonate) && !GlobalCache.Instance.ShadowTabelleIsOFF)
                    btnFillShadowTable.IsEnabled = true;
                else
                    btnFillShadowTable.IsEnabled = true;
            }

            // Both resource strings from SuiteI18N.Res are format templates that receive a month
            // count: the remaining months for the label and the configured months for the button.
            txtAnzahlMonate.Text = string.Format(SuiteI18N.Res("DialogGlobaleEinstellungenTab2BoxSchichtenLblAnzahlMonate"), AnzeigeAnzahlMonate.ToString());
            btnFillShadowTable.Content = string.Format(SuiteI18N.Res("DialogGlobaleEinstellungenTab2BoxSchichtenbtnFillShadowTable"), GlobalCache.Instance.anzahlMonateInShadowTabelle.ToString());

        }
        #endregion


        #region weitere Events und Methoden
        // Event: Hier wird Arbeitszeiten der Organisationseinheit von Sliders berechnnet
        private double BerechnenWochSumme()
        {
            // Adds the slider hours of only those days whose janain toggle is on. A slider on a
            // day that is switched off adds nothing. For example, Monday to Friday on at 8 hours
            // with the weekend off gives 40.
            double p_WorkTime = 0;

            if (janain_Montag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Montag.sliderValue;
            }

            if (janain_Dienstag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Dienstag.sliderValue;
            }

            if (janain_Mittwoch.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Mittwoch.sliderValue;
            }

            if (janain_Donnerstag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Donnerstag.sliderValue;
            }

            if (janain_Freitag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Freitag.sliderValue;
            }

            if (janain_Samstag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Samstag.sliderValue;
            }

            if (janain_Sonntag.Value)
            {
                p_WorkTime += ArbeitszeitSlider_Sonntag.sliderValue;
            }
            return p_WorkTime;
        }



        private void SetUIResources()
        {
            // DateTimeFormat.DayNames follows the DayOfWeek order, with Sunday at 0, so Monday is
            // index 1 and Sunday index 0. The labels use the current UI culture.
            LblMontag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[1];
            LblDienstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[2];
            LblMittwoch.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[3];
            LblDonnerstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[4];
            LblFreitag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[5];
            LblSamstag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[6];
            LblSonntag.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[0];
        }

        /// <summary>
        /// Limits every calendar in wrapPanelCalendar to one month of the current year, taken from
        /// its name. The foreach casts each child to Calendar, so the panel must hold only Calendar
        /// controls.
        /// </summary>
        private void setCalendarControls()
        {
            DateTime DisplayDateStart;
            DateTime DisplayDateEnd;
            int curentyear = DateTime.Today.Year;
            int curentmonth;

            foreach (Calendar DynamicCalendar in wrapPanelCalendar.Children)
            {
                // The handler is detached while the display range changes, because narrowing the
                // range can change the selection, and reattached at the end of each pass.
                DynamicCalendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

                // The month is the part of the control name after its first five characters. With
                // a five-character prefix followed by "3", the calendar shows March. A suffix
                // outside 1 to 12 makes the DateTime constructor throw.
                curentmonth = int.Parse(DynamicCalendar.Name.Substring(5, DynamicCalendar.Name.Length - 5));
                DisplayDateStart = new DateTime(curentyear, curentmonth, 1, 0, 0, 0);
                DisplayDateEnd = DisplayDateStart.AddMonths(1).AddDays(-1);
                // The end is the last second of the month: March 1 00:00 plus one month minus one
                // second gives March 31 23:59:59, so the whole last day stays selectable.
                DisplayDateEnd = DisplayDateStart.AddMonths(1).AddSeconds(-1);
                DynamicCalendar.DisplayDateStart = DisplayDateStart;
                DynamicCalendar.DisplayDateEnd = DisplayDateEnd;

                DynamicCalendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;

            }
        }


        /// <summary>
        /// Applies the weekday selection to every calendar in the panel, one month at a time.
        /// </summary>
        private void AddDaysOfWeek(DayOfWeek dayOfWeek, bool add)
        {
            foreach (Calendar itemCalendar in wrapPanelCalendar.Children)
            {

                AddDaysOfWeekInOneMonth(itemCalendar, dayOfWeek, add);
            }
        }
        /// <summary>
        /// Selects or clears every date of one weekday in the calendar's month. It needs
        /// DisplayDateStart to be set, as setCalendarControls does, because .Value on an unset
        /// DisplayDateStart throws. The year is always today's year, not the year of
        /// DisplayDateStart.
        /// </summary>
        private void AddDaysOfWeekInOneMonth(Calendar calendar, DayOfWeek dayOfWeek, bool add)
        {
            DateTime DisplayDateStart;
            DateTime DateTie;
            int curentyear = DateTime.Today.Year;
            int curentmonth;
            int numDayInMonth;

            // The handler is detached so that adding or removing several dates one by one does not
            // run Calendar_SelectedDatesChanged for each change.
            calendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

            DisplayDateStart = calendar.DisplayDateStart.Value;
            curentmonth = DisplayDateStart.Month;

            // DaysInMonth allows for leap years, so in a leap year February is looped to the 29th.
            numDayInMonth = DateTime.DaysInMonth(curentyear, curentmonth);

            // Walks every day of the month and acts only on those that fall on the requested
            // weekday; a month has four or five of each weekday.
            for (int curentday = 1; curentday <= numDayInMonth; curentday++)
            {
                DateTie = new DateTime(curentyear, curentmonth, curentday);
                if (DateTie.DayOfWeek == dayOfWeek)
                {
                    if (add)
                    {
                        calendar.SelectedDates.Add(DateTie);
                    }
                    else
                    {
                        calendar.SelectedDates.Remove(DateTie);
                    }
                }
            }
            calendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;
        }


        /// <summary>
        /// Copies the value of numWorkTime to all seven day sliders, whether or not a day is
        /// switched on, and then shows the weekly sum. Only switched-on days count, so 8 hours with
        /// five days on shows 40.
        /// </summary>
        private void numWorkTimeChangeValue()
        {
            double WorkTime = numWorkTime.ValueDefault(null);

            ArbeitszeitSlider_Montag.sliderValue = WorkTime;
            ArbeitszeitSlider_Dienstag.sliderValue = WorkTime;
            ArbeitszeitSlider_Mittwoch.sliderValue = WorkTime;
            ArbeitszeitSlider_Donnerstag.sliderValue = WorkTime;
            ArbeitszeitSlider_Freitag.sliderValue = WorkTime;
            ArbeitszeitSlider_Samstag.sliderValue = WorkTime;
            ArbeitszeitSlider_Sonntag.sliderValue = WorkTime;

            // The sum is shown with the default ToString of double in the current culture, so
            // fractional hours may show a culture-specific decimal separator.
            textBlockWochSumme.Text = BerechnenWochSumme().ToString();
        }



        /// <summary>
        /// Converts minutes to hours, rounded to two decimals; the 60d makes the division
        /// fractional. For example, 450 gives 7.5 and 100 gives 1.67. Math.Round without a mode
        /// rounds midpoints to the even digit.
        /// </summary>
        public double FormatToHour(int minute)
        {
            return Math.Round((minute / 60d), 2);
        }
        #endregion

        /// <summary>
        /// Shows the stored report path, or "-" when the parameter is empty or whitespace.
        /// txtReportPath_TextChanged is detached so the loading itself does not count as an edit.
        /// </summary>
        private void SetBerichtesEinstellungen()
        {
            txtReportPath.TextChanged -= txtReportPath_TextChanged;

            string reportpath = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(), true);
            if (string.IsNullOrWhiteSpace(reportpath))
            {
                txtReportPath.Text = "-";
            }
            else
            {
                txtReportPath.Text = reportpath;
            }

            txtReportPath.TextChanged += txtReportPath_TextChanged;
        }

        /// <summary>
        /// Writes the text box content unchanged to the Berchtstandard parameter. If the "-" shown
        /// for an empty path is still in the box, "-" is what gets stored. Afterwards the text is
        /// shown black again and the update button is enabled.
        /// </summary>
        private void SaveBerichtesEinstellungen()
        {
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(),
                txtReportPath.Text);

            txtReportPath.Foreground = System.Windows.Media.Brushes.Black;
            btnReportUpdate.IsEnabled = true;
        }

        /// <summary>
        /// Fills the first tab: the report path, the mail-template switch, the work days of the
        /// organisation unit and the maximum working-time text.
        /// </summary>
        private void SetUIDataTab1()
        {
            SetBerichtesEinstellungen();
            
            // Anordnung aus dem Mailvorlagen
            bool enableMailvorlagen;
            // An empty or whitespace registration value counts as on, only "0" turns mail
            // templates off, and any other text counts as on.
            string regMail = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.MailvorlageRegistrierung.Description(), true);
            if (string.IsNullOrWhiteSpace(regMail))
            {
                enableMailvorlagen = true;
            }
            else
            {
                enableMailvorlagen = (regMail == "0") ? false : true;
            }
            sbtnMailVorlage.Value = enableMailvorlagen;

            // The working-time checkbox starts unchecked and is checked as soon as any work day
            // comes back from the Facade. Each returned day also disables the common numWorkTime
            // field.
            chcArebetszeit.IsChecked = false;

            // Each returned WorkDay sets the toggle and slider of its weekday. Days that are not
            // returned are not reset here and keep their earlier toggle and slider state. A
            // weekday value outside the seven cases is ignored.
            foreach (WorkDay workWeek in Facade.Instance.GetOrgUnitWorkDays())
            {
                switch (workWeek.WeekDay)
                {
                    case WorkWeekDay.Monday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Montag.Value = true;

                        // WorkTime is converted from minutes to hours for the slider, so 480 shows
                        // as 8. A WorkTime of 0 keeps the day switched on but also sets
                        // IsWorkTimeNull on its toggle.
                        ArbeitszeitSlider_Montag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Montag.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Tuesday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Dienstag.Value = true;
                        ArbeitszeitSlider_Dienstag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Dienstag.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Wednesday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Mittwoch.Value = true;
                        ArbeitszeitSlider_Mittwoch.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Mittwoch.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Thursday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Donnerstag.Value = true;
                        ArbeitszeitSlider_Donnerstag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Donnerstag.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Friday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Freitag.Value = true;
                        ArbeitszeitSlider_Freitag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Freitag.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Saturday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Samstag.Value = true;
                        ArbeitszeitSlider_Samstag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Samstag.IsWorkTimeNull = true;
                        }
                        break;
                    case WorkWeekDay.Sunday:
                        chcArebetszeit.IsChecked = true;
                        numWorkTime.IsEnabled = false;
                        janain_Sonntag.Value = true;
                        ArbeitszeitSlider_Sonntag.sliderValue = FormatToHour(workWeek.WorkTime);
                        if (workWeek.WorkTime == 0)
                        {
                            janain_Sonntag.IsWorkTimeNull = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            // The maximum working time goes into the text box as the raw stored string, with no
            // parsing, so an empty parameter shows an empty box.
            txtMaxArbeitsZeitText.Text = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.MaximaleArbeitszeit.Description(), true);
        }
    }
}
