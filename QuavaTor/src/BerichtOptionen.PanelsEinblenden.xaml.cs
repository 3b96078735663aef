/*
 * Sets up the report options dialog's panels for the report type held in `bericht`. For sync
 * templates it also uses the chosen sync interval to decide which relative-period buttons and
 * absolute date controls stay usable. Several methods fetch calendar entry types, user attributes
 * and settings from the `Facade` singleton, build bound lists such as `entryTypList`,
 * `AnAbwesenheiten`, `listCalendarEntryTypes` and `listStatuses`, assign them as `ItemsSource` and
 * then call the matching count or status refresh. Other methods load saved user settings into
 * checkboxes and colour pickers, and `SaveColors` writes the colours back as ARGB integers. The
 * date-picker handlers copy the picked date into text boxes, call `SetVonBis`, and for the year
 * calendar keep `cboKalendarYear` matching the start date without running its own handler.
 */
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Microsoft.Win32;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuavaTor
{
    /// <summary>
    /// Dialog für Berichtsoptionen.
    /// </summary>
    public partial class BerichtOptionen : Window
    {
        #region OnlySyncTemplates

        /// <summary>
        /// For sync templates only, switches the period controls per report type. Each active
        /// branch acts only when the interval is one of the six listed values. It sets only the
        /// controls named in that branch, so any control it does not name keeps whatever enabled
        /// state or visibility it already had. The detail-report branch changes nothing, and report
        /// types not listed fall through without any change.
        /// </summary>
        private void SetPanelRelativeView(EvroLor.Utils.SyncService.Interval interval)
        {
            // Normal report dialogs return here, so their date controls are never disabled by this
            // method.
            if (!IsSyncTemplate)
                return;

            if (bericht == BerichtTyp.FEHLZEITEN)
            {
                // Any interval outside Täglich, TwoWeek, Wöchentlich, Monatlich, Quarter and
                // Jährlich skips the block and leaves every control untouched.
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The absence report is the only branch that turns on all eight current/last
                    // buttons for year, month, week and day.
                    spRelativeView.IsEnabled = true;
                    sbtnYearCurrent.IsEnabled = true;
                    sbtnMonthCurrent.IsEnabled = true;
                    sbtnWeekCurrent.IsEnabled = true;
                    sbtnDayCurrent.IsEnabled = true;
                    sbtnYearLast.IsEnabled = true;
                    sbtnMonthLast.IsEnabled = true;
                    sbtnWeekLast.IsEnabled = true;
                    sbtnDayLast.IsEnabled = true;
                }
            }
            else if (bericht == BerichtTyp.STAMMDATEN_EXCEL)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The master-data export allows only "current month" and "last month", and
                    // hides the month chooser because the relative month replaces it.
                    spRelativeView.IsEnabled = true;
                    sbtnYearCurrent.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = true;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnYearLast.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = true;
                    sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                    spMonatAuswahl.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else if (bericht == BerichtTyp.REDUZIERTE_STAMMDATEN_EXCEL)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // Same setup as the full master-data export: only the month buttons stay
                    // enabled and `spMonatAuswahl` is collapsed.
                    spRelativeView.IsEnabled = true;
                    sbtnYearCurrent.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = true;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnYearLast.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = true;
                    sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                    spMonatAuswahl.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
            else if (bericht == BerichtTyp.AUSWERTUNG_EXCEL)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // Same month-only setup, but here the from/to month chooser
                    // `spVonBisMonatAuswahl` is collapsed instead of `spMonatAuswahl`.
                    spRelativeView.IsEnabled = true;
                    sbtnYearCurrent.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = true;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnYearLast.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = true;
                    sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                    spVonBisMonatAuswahl.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else if (bericht == BerichtTyp.ARBEITSZEIT ||
                bericht == BerichtTyp.ARBEITSZEIT_PDF ||
                bericht == BerichtTyp.ARBEITSZEITMINMAX ||
                bericht == BerichtTyp.ARBEITSZEIT_LÄNGERE_FORMULARE ||
                bericht == BerichtTyp.ARBEITSZEIT_PROJEKT_PDF ||
                bericht == BerichtTyp.ARBEITSZEIT_MIT_UHRZEIT_PDF
                )
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // For the work-time reports the fixed from/to panels are disabled so that only
                    // the relative period applies. The eight relative buttons are not changed
                    // here.
                    spRelativeView.IsEnabled = true;
                    spVon.IsEnabled = false;
                    spBis.IsEnabled = false;
                }
            }
            else if (bericht == BerichtTyp.JUBILÄENLISTE)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The anniversary list leaves the two week buttons unchanged while disabling
                    // the year, month and day buttons and the week-date panel.
                    spRelativeView.IsEnabled = true;
                    sbtnYearCurrent.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnYearLast.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                    panelWochendatum.IsEnabled = false;
                }
            }
            else if (bericht == BerichtTyp.JAHRESKALENDER)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The year calendar disables both date panels and its year chooser, so the
                    // period comes only from the relative view.
                    spRelativeView.IsEnabled = true;
                    spVon.IsEnabled = false;
                    spBis.IsEnabled = false;
                    spJahrForJahresKalendar.IsEnabled = false;
                }
            }
            else if (bericht == BerichtTyp.JAHRES_DETAILBERICHT || bericht == BerichtTyp.JAHRES_DETAILBERICHT_PDF
                || bericht == BerichtTyp.JAHRES_DETAILBERICHT_REGIE_PDF || bericht == BerichtTyp.JAHRES_DETAILBERICHT_REGIE
                || bericht == BerichtTyp.JAHRES_DETAILBERICHT_PROJEKT)
            {
            }
            else if (bericht == BerichtTyp.MONATSKALENDER)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The month calendar disables the fixed month, year and month-count inputs
                    // together with the week and day buttons. Only the year and month buttons keep
                    // their previous state.
                    spRelativeView.IsEnabled = true;
                    cboMonth.IsEnabled = false;
                    cboYear.IsEnabled = false;
                    numMonatAnzahl.IsEnabled = false;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                       sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                }

            }
            else if (bericht == BerichtTyp.KRANKHEITSTAGE)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The sick-day report disables the year chooser and every month, week and day
                    // button, so of the relative buttons only the year pair keeps its state.
                    spRelativeView.IsEnabled = true;
                    spJahrForJahresKalendar.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = false;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = false;
                    sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                }

            }
            else if (bericht == BerichtTyp.ANWESENHEITSLISTE)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The attendance list disables the calendar-week pickers and their text fields
                    // and switches off only the day buttons. The year, month and week buttons stay
                    // as they were.
                    spRelativeView.IsEnabled = true;
                    dpKWVon.IsEnabled = false;
                    dpKWVonText.IsEnabled = false;
                    dpKWBis.IsEnabled = false;
                    dpKWBisText.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                }
            }
            else if (bericht == BerichtTyp.TAGESSALDO)
            {
                if (interval == EvroLor.Utils.SyncService.Interval.Täglich || interval == EvroLor.Utils.SyncService.Interval.TwoWeek || interval == EvroLor.Utils.SyncService.Interval.Wöchentlich || interval == EvroLor.Utils.SyncService.Interval.Monatlich ||
                    interval == EvroLor.Utils.SyncService.Interval.Quarter || interval == EvroLor.Utils.SyncService.Interval.Jährlich)
                {
                    // The daily balance report gets the same year-only setup as the sick-day
                    // report.
                    spRelativeView.IsEnabled = true;
                    spJahrForJahresKalendar.IsEnabled = false;
                    sbtnMonthCurrent.IsEnabled = false;
                    sbtnWeekCurrent.IsEnabled = false;
                    sbtnDayCurrent.IsEnabled = false;
                    sbtnMonthLast.IsEnabled = false;
                    sbtnWeekLast.IsEnabled = false;
                    sbtnDayLast.IsEnabled = false;
                }

            }
        }

        /// <summary>
        /// ShowJubileumOpcions
        /// </summary>
        private void JubileumOpcionsEinblenden()
        {
            // Counterpart of `JubileumOpcionsEinblendenAusblenden`, which collapses the same
            // panel.
            spJubileumOpcionsAnzeigen.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// ShowStammDatenKomplett
        /// </summary>
        private void StammDatenKompletEinblenden()
        {
            // Visible here and collapsed by `StammDatenKompletAusblenden`. Both methods touch only
            // this one panel.
            this.spStammDatenKompletBericht.Visibility = System.Windows.Visibility.Visible;
        }

        private void StammDatenKompletAusblenden()
        {
            this.spStammDatenKompletBericht.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void JubileumOpcionsEinblendenAusblenden()
        {
            // Collapses the jubilee options panel that `JubileumOpcionsEinblenden` shows.
            spJubileumOpcionsAnzeigen.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void MitarbeiterAusgeblendeteEinblenden()
        {
            // Shows the panel for hidden employees. `MitarbeiterAusgeblendeteAusblenden` collapses
            // it again.
            spAusgeblendete.Visibility = System.Windows.Visibility.Visible;
        }

        private void MitarbeiterAusgeblendeteAusblenden()
        {
            spAusgeblendete.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// FillEntrytypList
        /// </summary>
        private void EntryTypListEinblenden()
        {
            // Hides the designer button, then adds one element per calendar entry type returned by
            // the facade. Every element is preselected and typed as Decimal. `entryTypList` is not
            // cleared here, so each call appends another full set.
            rcbDesigner.Visibility = System.Windows.Visibility.Collapsed;
            var calendarEntryTypeList = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryTypes();
            foreach (CalendarEntryType type in calendarEntryTypeList)
            {
                var newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();

                newAnwAbwPE.InnerObject = type;
                newAnwAbwPE.Name = type.AbsName;
                newAnwAbwPE.Caption = type.AbsName;
                // The type is stored as the full type name string, so this yields
                // "System.Decimal".
                newAnwAbwPE.Type = typeof(Decimal).ToString();
                newAnwAbwPE.IsAnwAbwType = true;
                newAnwAbwPE.IsSelected = true;
                newAnwAbwPE.That = newAnwAbwPE;
                entryTypList.Add(newAnwAbwPE);
            }
            // The list is bound only after it is filled.
            icEntryTyp.ItemsSource = entryTypList;
        }

        /// <summary>
        /// ShowAnAbwesenheiten
        /// </summary>
        private void AnAbwesenheitenEinblenden()
        {
            // Builds the column list for the attendance/absence report in a fixed order. First
            // come five standard attributes, then visible calendar entry types, then visible user
            // attributes, and last the leave notes. It then collects the preselected entries and
            // refreshes the status display.
            rcbDesigner.Visibility = System.Windows.Visibility.Collapsed;
            panelAnAbwesenheiten.Visibility = System.Windows.Visibility.Visible;

            // Of the five standard attributes, only the employee name starts selected. The other
            // four start cleared.
            EvrolorAnAbwesenheitPresentationElement newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Mitarbeitername";
            newAnwAbwPE.Name = "Mitarbeitername";
            newAnwAbwPE.Caption = SuiteI18N.Res("LblMitarbeitername");
            newAnwAbwPE.Type = typeof(String).ToString();
            newAnwAbwPE.IsStandardAttribute = true;
            newAnwAbwPE.IsSelected = true;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Personalnummer";
            newAnwAbwPE.Name = "Personalnummer";
            newAnwAbwPE.Caption = SuiteI18N.Res("LblPersonalnummer");
            newAnwAbwPE.Type = typeof(String).ToString();
            newAnwAbwPE.IsStandardAttribute = true;
            newAnwAbwPE.IsSelected = false;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Abteilung";
            newAnwAbwPE.Name = "Abteilung";
            newAnwAbwPE.Caption = SuiteI18N.Res("LblAbteilung");
            newAnwAbwPE.Type = typeof(String).ToString();
            newAnwAbwPE.IsStandardAttribute = true;
            newAnwAbwPE.IsSelected = false;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Urlaubsabzuege";
            newAnwAbwPE.Name = "Urlaubsabzuege";
            newAnwAbwPE.Caption = SuiteI18N.Res("LblUrlaubsabzuege");
            // Leave deductions and remaining leave are numeric columns, so their type name is
            // "System.Decimal", while the first three are "System.String".
            newAnwAbwPE.Type = typeof(Decimal).ToString();
            newAnwAbwPE.IsStandardAttribute = true;
            newAnwAbwPE.IsSelected = false;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Resturlaubsanspruch";
            newAnwAbwPE.Name = "Resturlaubsanspruch";
            newAnwAbwPE.Caption = SuiteI18N.Res("LblResturlaubsanspruch");
            newAnwAbwPE.Type = typeof(Decimal).ToString();
            newAnwAbwPE.IsStandardAttribute = true;
            newAnwAbwPE.IsSelected = false;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            var calendarEntryTypeList = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryTypes();
            foreach (CalendarEntryType type in calendarEntryTypeList)
            {
                // The check is only whether `Visible` has a value, so types with `Visible` false
                // are still added, while types with null are skipped. Every type added is
                // preselected.
                if (type.Visible.HasValue)
                {
                    var newAnwAbwPE1 = new EvrolorAnAbwesenheitPresentationElement();

                    newAnwAbwPE1.InnerObject = type;
                    newAnwAbwPE1.Name = type.AbsName;
                    newAnwAbwPE1.Caption = type.AbsName;
                    newAnwAbwPE1.Type = typeof(Decimal).ToString();
                    newAnwAbwPE1.IsAnwAbwType = true;
                    newAnwAbwPE1.IsSelected = true;
                    newAnwAbwPE1.That = newAnwAbwPE1;
                    AnAbwesenheiten.Add(newAnwAbwPE1);
                }
            }

            var userAttributes = new UserAttributeList();
            // Attributes from the call with true are added before those from the call with false,
            // which fixes their order in the list.
            var standardAttributes = QuavaTor.Businnes.Facade.Instance.GetAttributeListUM(true);
            userAttributes.AddRange(standardAttributes);
            var customAttribute = QuavaTor.Businnes.Facade.Instance.GetAttributeListUM(false);
            userAttributes.AddRange(customAttribute);

            foreach (var enumerator in userAttributes)
            {
                // Only attributes marked visible become columns, and none of them starts selected.
                if (enumerator.Visible)
                {
                    EvrolorAnAbwesenheitPresentationElement newAnwAbwPE1 = new EvrolorAnAbwesenheitPresentationElement();
                    newAnwAbwPE1.InnerObject = enumerator;
                    newAnwAbwPE1.Name = enumerator.Name;
                    newAnwAbwPE1.Caption = enumerator.Label;
                    // Unlike the other entries, the type name comes from the attribute's own
                    // `DataType` value.
                    newAnwAbwPE1.Type = enumerator.DataType;
                    newAnwAbwPE1.IsCustomAttribute = true;
                    newAnwAbwPE1.IsSelected = false;
                    newAnwAbwPE1.That = newAnwAbwPE1;
                    AnAbwesenheiten.Add(newAnwAbwPE1);
                }
            }

            // The leave-notes column is added last. None of the IsStandardAttribute, IsAnwAbwType
            // or IsCustomAttribute flags is set on it here.
            newAnwAbwPE = new EvrolorAnAbwesenheitPresentationElement();
            newAnwAbwPE.InnerObject = "Urlaubsnotizen";
            newAnwAbwPE.Name = "Urlaubsnotizen";
            newAnwAbwPE.Caption = SuiteI18N.Res("DialogMitarbeiterInformationenLblUrlaubsnotizen");
            newAnwAbwPE.Type = typeof(String).ToString();
            newAnwAbwPE.IsSelected = false;
            newAnwAbwPE.That = newAnwAbwPE;
            AnAbwesenheiten.Add(newAnwAbwPE);

            icAnwAbw.ItemsSource = AnAbwesenheiten;

            // Copies every preselected entry into `AnAbwesenheitenSelektiert`, that is the
            // employee name plus every calendar entry type added above. That list is not cleared
            // here first.
            foreach (EvrolorAnAbwesenheitPresentationElement enumerator in AnAbwesenheiten)
            {
                if (enumerator.IsSelected)
                    AnAbwesenheitenSelektiert.Add(enumerator);
            }
            // Called only after both lists are filled, so the status reflects the initial
            // selection.
            AnAbwesenheiten_Status();
        }

        /// <summary>
        /// SetlstvAbsences
        /// </summary>
        private void SetlstvAbsences()
        {
            // Rebuilds the absence-type list from `calEntryTypes`. That field must already hold a
            // `List<CalendarEntryType>` because of the cast below, and `EintraegeEinblenden` sets
            // it before the first call. Unbinding first lets the list view pick up the new
            // collection.
            lstvAbsences.ItemsSource = null;
            System.Collections.ObjectModel.ObservableCollection<CalendarEntryType> collectionEncoded = new System.Collections.ObjectModel.ObservableCollection<CalendarEntryType>();
            foreach (CalendarEntryType enumerator in (List<CalendarEntryType>)calEntryTypes)
            {
                if (enumerator.VisibleInApp)
                {
                    // Only types with `VisibleInApp` get this far. If the "show deactivated" box
                    // is checked, every such type is added. If it is unchecked, only types with
                    // `Visible` true are added. If it is indeterminate (null), none are added.
                    if (!(chkDeaktiviertAbwesenheitenAnzeigen.IsChecked.GetValueOrDefault() == true & chkDeaktiviertAbwesenheitenAnzeigen.IsChecked.HasValue))
                    {
                        // This skips the indeterminate case: with `IsChecked` null, `HasValue` is
                        // false and the type is dropped.
                        if (!(chkDeaktiviertAbwesenheitenAnzeigen.IsChecked.GetValueOrDefault() == false & chkDeaktiviertAbwesenheitenAnzeigen.IsChecked.HasValue))
                            continue;
                        // With the box unchecked, types whose `Visible` is false or null are
                        // dropped.
                        if (!(enumerator.Visible.GetValueOrDefault() == true & enumerator.Visible.HasValue))
                            continue;
                    }
                    collectionEncoded.Add(enumerator);
                }
            }
            // wenn Auswahl vorher bereits erfolgte, Informationen übernehmen
            if (listCalendarEntryTypes != null)
            {
                // Carries over earlier choices. Each new entry takes `IstSelected` from the first
                // entry in the previous list with the same ID. Entries with no match keep their
                // own value.
                foreach (CalendarEntryType enumerator in collectionEncoded)
                {
                    foreach (CalendarEntryType enumerator2 in listCalendarEntryTypes)
                    {
                        if (enumerator.ID == enumerator2.ID)
                        {
                            enumerator.IstSelected = enumerator2.IstSelected;
                            break;
                        }
                    }
                }
            }
            // The new collection becomes the reference for the next rebuild, so selections survive
            // repeated toggling of the checkbox.
            listCalendarEntryTypes = collectionEncoded;
            lstvAbsences.ItemsSource = listCalendarEntryTypes;
            // The counter is refreshed after binding so it counts the rebuilt list.
            AnzahlAn_AbwesenheitenAktualisieren();
        }

        /// <summary>
        /// ShowEintraege
        /// </summary>
        private void EintraegeEinblenden()
        {
            // Entry types are fetched fresh on each call, and payout and credit types are removed.
            // This must happen before `SetlstvAbsences`, which reads `calEntryTypes`.
            calEntryTypes = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryTypes();
            calEntryTypes.RemoveAll(c => c.IstAusZahlung || c.IstGutSchrift);
            SetlstvAbsences();

            // The status list is recreated on each call with seven fixed change types in this
            // order. Each caption is looked up under "CalendarEntryChangeType" followed by the
            // enum name.
            listStatuses = new System.Collections.ObjectModel.ObservableCollection<CalendarEntryChange>();

            var statusName = SuiteI18N.Res("CalendarEntryChangeTypeAPPLICATION");
            CalendarEntryChange entry1 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPLICATION, statusName, DateTime.Now, null);
            listStatuses.Add(entry1);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypeAPPROVAL");
            CalendarEntryChange entry2 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.APPROVAL, statusName, DateTime.Now, null);
            listStatuses.Add(entry2);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypeDISAPPROVAL");
            CalendarEntryChange entry3 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DISAPPROVAL, statusName, DateTime.Now, null);
            listStatuses.Add(entry3);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYAPPROVAL");
            CalendarEntryChange entry4 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DEPUTYAPPROVAL, statusName, DateTime.Now, null);
            listStatuses.Add(entry4);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYDISAPPROVAL");
            CalendarEntryChange entry5 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.DEPUTYDISAPPROVAL, statusName, DateTime.Now, null);
            listStatuses.Add(entry5);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypeCANCELATION");
            CalendarEntryChange entry6 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.CANCELATION, statusName, DateTime.Now, null);
            listStatuses.Add(entry6);

            statusName = SuiteI18N.Res("CalendarEntryChangeTypePLAN");
            CalendarEntryChange entry7 = new CalendarEntryChange(EvroLor.AbsenceManagement.CalendarEntryChangeTypes.PLAN, statusName, DateTime.Now, null);
            listStatuses.Add(entry7);

            // Bound before `AnzahlAn_Status` runs so the count uses this list.
            lstvStatus.ItemsSource = listStatuses;
            AnzahlAn_Status();
            // Both panels are shown only after their lists are filled.
            panelAbsences.Visibility = System.Windows.Visibility.Visible;
            panelStatus.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// ShowMonatsKalendar
        /// </summary>
        private void MonatsKalendarEinblenden()
        {
            // Shows the year/month selection and hides the Excel file, print preview and designer
            // buttons for the month calendar.
            spJahrUndMonat.Visibility = System.Windows.Visibility.Visible;
            rcbExcelDatei.Visibility = System.Windows.Visibility.Collapsed;
            rcbDruckvorschau.Visibility = System.Windows.Visibility.Collapsed;
            rcbDesigner.Visibility = System.Windows.Visibility.Collapsed;
            cboYear.Items.Clear();
            // Sync templates hide the trailing part of the year/month panel.
            if (IsSyncTemplate)
                this.spJahrUndMonatTail.Visibility = System.Windows.Visibility.Collapsed;
            // Only years that have calendar entries and are not locked are offered. `cboYear` is
            // cleared first, so repeated calls do not duplicate them.
            foreach (var item in Facade.Instance.GetCalendarEntriesYearsList())
            {
                if (!Facade.Instance.IsLockedYear(item))
                {
                    cboYear.Items.Add(item);
                }
            }
            // Selects the current year. If that year was not added, for example because it is
            // locked, there is no matching item to select.
            cboYear.SelectedItem = DateTime.Now.Year;
            cboMonth.Items.Clear();
            for (int i = 1; i <= 12; i++)
            {
                // Month names come from the current culture. Index 0 is January, so the current
                // month maps to `Month - 1`, e.g. March gives index 2.
                cboMonth.Items.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i));
            }
            cboMonth.SelectedIndex = DateTime.Now.Month - 1;
            // Option 1 fills the month calendar's colour pickers.
            SetColorPickers(1);
            // Each checkbox is checked only when the stored setting is exactly "1". Any other
            // value, including an empty or missing one, leaves it unchecked.
            chkPrintLegend.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.PRINT_MONATS_KALENDAR_LEGEND_CALENDAR_REPORT) == "1";
            chkIgnoreApplicationEntries.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_ONLY_APPROVED_CALENDAR_ENTRIES) == "1";
            chkDisplayOrgUnits.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_DISPLAY_ORG_UNITS) == "1";
            chkShowHolidays.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_SHOW_HOLIDAYS) == "1";
            chkPrintProjects.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_PRINT_PROJECT_TIMES) == "1";
            chkLeaveColumn.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_DISPLAY_LEAVE_COLUMN) == "1";
            chkRemLeaveColumn.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.MONATSBERICHT_COLREMAININGLEAVE) == "1";
            chkSkipUserWithoutData.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.MONATSBERICHT_SKIPUSERWITHOUTDATA) == "1";
            chkPrintSubstitutes.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_DISPLAY_SUBSTITUTES_NAMES) == "1";
            chkPlain.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.MONATSBERICHT_PLAIN) == "1";
            chkDisplayPersonalNumber.IsChecked = Facade.Instance.GetUserSettings(UserSettingsEnum.CALENDAR_REPORT_DISPLAY_PERSONAL_NUMBER) == "1";
        }

        /// <summary>
        /// ShowKrankheitstage
        /// </summary>
        private void KrankheitstageEinblenden()
        {
            // The sick-day report offers the Excel values export instead of the Excel file export.
            rcbExcelWerte.Visibility = System.Windows.Visibility.Visible;
            rcbExcelDatei.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// ShowDetailBerichtJahresList
        /// </summary>
        private void DetailBerichtJahresListEinblenden()
        {
            // Shows the year chooser and fills `cboKalendarYear` with every year above 1900 that
            // has entries. The date pickers are limited to the span from 1 January of the first
            // year to 31 December of the last year.
            this.spJahrForJahresKalendar.Visibility = System.Windows.Visibility.Visible;
            SortedSet<int> entriesYears = Facade.Instance.GetCalendarEntriesYearsList();
            if (entriesYears.Count > 0)
            {
                // Füllen der Dropdown-Liste initial (Jahre am 1.Jan enthalten)
                foreach (var item in entriesYears)
                {
                    if (item > 1900)
                    {
                        cboKalendarYear.Items.Add(item);
                    }
                }
                // `SortedSet` enumerates in ascending order, so the first item is the smallest
                // year and the last item the largest. This step needs at least one year above 1900
                // to have been added.
                var min = (int)cboKalendarYear.Items[0];
                var max = (int)cboKalendarYear.Items[cboKalendarYear.Items.Count - 1];
                // Example: years 2019 to 2024 limit both pickers to 1 Jan 2019 through 31 Dec
                // 2024.
                dpVon.DisplayDateStart = new DateTime(min, 1, 1);
                dpVon.DisplayDateEnd = new DateTime(max, 12, 31);
                dpBis.DisplayDateStart = new DateTime(min, 1, 1);
                dpBis.DisplayDateEnd = new DateTime(max, 12, 31);
            }
            // Stored from/to dates take priority. In that case the year combo is not changed here.
            if (metaVon != null && metaBis != null)
            {
                dpVon.SelectedDate = (DateTime)metaVon;
                dpBis.SelectedDate = (DateTime)metaBis;
            }
            else
            {
                // Without stored dates the range defaults to the whole current calendar year.
                dpVon.SelectedDate = new DateTime(DateTime.Now.Year, 1, 1);
                dpBis.SelectedDate = new DateTime(DateTime.Now.Year, 12, 31);
                var currentYear = DateTime.Now.Year;
                var needToSelectLast = true;
                foreach (var item in cboKalendarYear.Items)
                {
                    if ((int)item == currentYear)
                    {
                        cboKalendarYear.SelectedItem = item;
                        needToSelectLast = false;
                        break;
                    }
                }
                // If the current year is not offered, the newest year is selected instead, e.g.
                // items 2020 and 2021 in 2024 give 2021.
                if (needToSelectLast && cboKalendarYear.Items.Count > 0)
                {
                    cboKalendarYear.SelectedItem = cboKalendarYear.Items[cboKalendarYear.Items.Count - 1];
                }
            }
        }

        /// <summary>
        /// ShowJahresKalendar
        /// </summary>
        private void JahresKalendarEinblenden()
        {
            // Sets up the year calendar: shows the year chooser and its options, and hides the
            // Excel file, print preview and designer buttons.
            this.spJahrForJahresKalendar.Visibility = System.Windows.Visibility.Visible;
            spJahreKalendarOptionen.Visibility = System.Windows.Visibility.Visible;
            rcbExcelDatei.Visibility = System.Windows.Visibility.Collapsed;
            rcbDruckvorschau.Visibility = System.Windows.Visibility.Collapsed;
            rcbDesigner.Visibility = System.Windows.Visibility.Collapsed;
            FillcboKalendarYear(null);

            // The "ignore application entries" box is the inverse of this global parameter: "1"
            // leaves it unchecked, and any other value checks it.
            if (Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.IsZEGLOBALGESTATTET)) == "1")
            {
                chkIgnoreApplicationEntries.IsChecked =  false;
            }
            else
            {
                chkIgnoreApplicationEntries.IsChecked = true;
            }

            // These four print options are always checked when the panel opens. Unlike the month
            // calendar, they are not read from user settings.
            chkPrintSickLeave.IsChecked = true;
            chkPrintHolidays.IsChecked = true;
            chkPrintLegend2.IsChecked = true;
            chkPrintLeaveTable.IsChecked = true;
            // Option 2 fills the year calendar's colour pickers.
            SetColorPickers(2);
        }
        /// <summary>
        /// Loads the work-day and free-day colours from the two `JAHRES_CALENDAR` user settings for
        /// both options. Each stored signed 32-bit ARGB integer is turned into a WPF colour. Option
        /// 1 sets the month-calendar pickers and option 2 the year-calendar pickers. Any other
        /// value reads the settings but assigns nothing. Example: "-16777216" is 0xFF000000, which
        /// gives opaque black.
        /// </summary>
        private void SetColorPickers(Int32 option)
        {
            var colorString = Facade.Instance.GetUserSettings(UserSettingsEnum.JAHRES_CALENDAR_WORK_DAY_COLOR);
            var ARGBColorInt = 0;
            Color colorToDisplay;
            // An empty, missing or non-numeric setting fails to parse and falls back to
            // Transparent.
            if (Int32.TryParse(colorString, out ARGBColorInt))
            {
                // Any exception from the conversion also falls back to Transparent.
                try
                {
                    var tmpColor = System.Drawing.Color.FromArgb(ARGBColorInt);
                    colorToDisplay = Color.FromArgb(tmpColor.A, tmpColor.R, tmpColor.G, tmpColor.B);
                }
                catch
                {
                    colorToDisplay = Colors.Transparent;
                }
            }
            else
            {
                colorToDisplay = Colors.Transparent;
            }
            if (option == 1)
            {
                cpWorkDays.CurrentColor = new SolidColorBrush(colorToDisplay);
            }
            else if (option == 2)
            {
                cpJahreWorkDays.CurrentColor = new SolidColorBrush(colorToDisplay);
            }
            // Same steps for the free-day colour, reusing the parse variable and the colour
            // variable.
            colorString = Facade.Instance.GetUserSettings(UserSettingsEnum.JAHRES_CALENDAR_FREE_DAY_COLOR);
            if (Int32.TryParse(colorString, out ARGBColorInt))
            {
                try
                {
                    var tmpColor = System.Drawing.Color.FromArgb(ARGBColorInt);
                    colorToDisplay = Color.FromArgb(tmpColor.A, tmpColor.R, tmpColor.G, tmpColor.B);
                }
                catch
                {
                    colorToDisplay = Colors.Transparent;
                }
            }
            else
            {
                colorToDisplay = Colors.Transparent;
            }

            if (option == 1)
            {
                cpFreeDays.CurrentColor = new SolidColorBrush(colorToDisplay);
            }
            else if (option == 2)
            {
                cpJahreFreeDays.CurrentColor = new SolidColorBrush(colorToDisplay);
            }
        }
        /// <summary>
        /// Reverse of `SetColorPickers`: packs each colour's A, R, G and B into one signed ARGB
        /// integer and stores it as a decimal string. Example: opaque white (255,255,255,255)
        /// becomes 0xFFFFFFFF, which is stored as "-1".
        /// </summary>
        private void SaveColors(Color workDays, Color FreeDays)
        {
            var tmpColor = System.Drawing.Color.FromArgb(workDays.A, workDays.R, workDays.G, workDays.B);
            var ARGB = tmpColor.ToArgb();
            Facade.Instance.SetUserSettings(UserSettingsEnum.JAHRES_CALENDAR_WORK_DAY_COLOR.ToString(), ARGB.ToString());

            tmpColor = System.Drawing.Color.FromArgb(FreeDays.A, FreeDays.R, FreeDays.G, FreeDays.B);
            ARGB = tmpColor.ToArgb();
            Facade.Instance.SetUserSettings(UserSettingsEnum.JAHRES_CALENDAR_FREE_DAY_COLOR.ToString(), ARGB.ToString());
        }

        /// <summary>
        /// dpBis_SelectedDateChanged
        /// </summary>
        private void dpBis_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The text field shows the date in the current culture's short date format. When the
            // selection is cleared the text keeps its last value, but `SetVonBis` still runs.
            if (dpBis.SelectedDate.HasValue)
            {
                var tmpDate = dpBis.SelectedDate.Value;
                dpBisText.Text = tmpDate.ToShortDateString();
            }
            SetVonBis();
        }

        /// <summary>
        /// dpVon_SelectedDateChanged
        /// </summary>
        private void dpVon_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the start date into its text field and calls `SetVonBis`. For the year
            // calendar it also moves `cboKalendarYear` to the start date's year.
            var selected = dpVon.SelectedDate.HasValue;
            if (selected)
            {
                var tmpDate = dpVon.SelectedDate.Value;
                dpVonText.Text = tmpDate.ToShortDateString();
            }
            SetVonBis();
            // Acts only for the year calendar when a date and a combo item are both selected.
            // Items are unboxed as int, as they are added as years.
            if (bericht == BerichtTyp.JAHRESKALENDER && selected && cboKalendarYear.SelectedItem != null)
            {
                if (dpVon.SelectedDate.Value.Year != (int)cboKalendarYear.SelectedItem)
                {
                    // The handler is detached so that this selection change does not run
                    // `cboKalendarYear_SelectionChanged`, and it is reattached afterwards.
                    cboKalendarYear.SelectionChanged -= cboKalendarYear_SelectionChanged;
                    // If the start date's year is not in the list, the combo keeps its old year.
                    foreach (var item in cboKalendarYear.Items)
                    {
                        if ((int)item == dpVon.SelectedDate.Value.Year)
                        {
                            cboKalendarYear.SelectedItem = item;
                            break;
                        }
                    }
                    cboKalendarYear.SelectionChanged += cboKalendarYear_SelectionChanged;
                }
            }
        }

        #endregion OnlySyncTemplates

    }
}
