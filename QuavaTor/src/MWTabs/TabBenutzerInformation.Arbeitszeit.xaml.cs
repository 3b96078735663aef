/*
 * Drives the per-weekday working-time part of the user information tab. SetWorkTime picks one of
 * two modes from mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv. In historical mode, part-time
 * grids are shown and filled by SetPartOfTime, either from the database through the Facade or, for
 * a user not yet saved (ID 0), from AbteilungworkDays. In the other mode, sliders and day toggles
 * are filled from the workDays field by SetFullWorkTime. Both modes then fill the per-day maximum
 * working time via SetValueOfMaxArbeitsZeit, and the public methods save, delete or summarise the
 * part-time lists or purge the user's cached definitions under DBCache's AZDef_lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;

using QuavaTor.Businnes;

using Evrolor.Zeiterfassung.Database;
using System.Collections.ObjectModel;
using EvroLor.UserManagement;
using Evrolor.Common;
using DBCache = EvroLor.CommonDatabase.DBCache;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Zeigt die Informationen des angemeldeten Mitarbeiters an
    /// </summary>

    public partial class TabBenutzerInformation : UserControl, INotifyPropertyChanged
    {
        #region funktion Arbeitszeit

        /// <summary>
        /// Die Arbeitszeit von Benutzer setzen
        /// </summary>
        private void SetWorkTime()
        {
            // Historical mode: the part-time lists are loaded before the per-day grids are made
            // visible, and the weekly sum text is set last, after all controls are switched.
            if (mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
            {
                // Assigns ListPartTime on all seven part-time controls, so the grids made visible
                // below already hold this user's (or the department's) entries.
                SetPartOfTime();
                gridPartTimeMO.Visibility = Visibility.Visible;
                gridPartTimeDI.Visibility = Visibility.Visible;
                gridPartTimeMI.Visibility = Visibility.Visible;
                gridPartTimeDO.Visibility = Visibility.Visible;
                gridPartTimeFR.Visibility = Visibility.Visible;
                gridPartTimeSA.Visibility = Visibility.Visible;
                gridPartTimeSO.Visibility = Visibility.Visible;
                txtArbeitszeit_Montag.Visibility = Visibility.Visible;
                txtArbeitszeit_Dienstag.Visibility = Visibility.Visible;
                txtArbeitszeit_Mittwoch.Visibility = Visibility.Visible;
                txtArbeitszeit_Donnerstag.Visibility = Visibility.Visible;
                txtArbeitszeit_Freitag.Visibility = Visibility.Visible;
                txtArbeitszeit_Samstag.Visibility = Visibility.Visible;
                txtArbeitszeit_Sonntag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Montag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Dienstag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Mittwoch.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Donnerstag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Freitag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Samstag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Sonntag.Visibility = Visibility.Collapsed;
                // Day toggles become read-only in historical mode, so a day can't be switched on
                // or off from here; the else branch unlocks them again.
                janain_Montag.IsCanChangeValue = false;
                janain_Dienstag.IsCanChangeValue = false;
                janain_Mittwoch.IsCanChangeValue = false;
                janain_Donnerstag.IsCanChangeValue = false;
                janain_Freitag.IsCanChangeValue = false;
                janain_Samstag.IsCanChangeValue = false;
                janain_Sonntag.IsCanChangeValue = false;
                // The daily working-time row is hidden by giving it zero height, and the weekly
                // sum row is given 52 units; the else branch sets both rows back to 26.
                rowTagesArbeitsZeit.Height = new GridLength(0);
                rowWoechSumme.Height = new GridLength(52);
                textBlockWochSumme.Text = BerechnenWochSumme().ToString();
            }
            else
            {
                // Non-historical mode is the exact inverse of the branch above: part-time grids
                // and text fields collapse and the sliders are shown.
                gridPartTimeMO.Visibility = Visibility.Collapsed;
                gridPartTimeDI.Visibility = Visibility.Collapsed;
                gridPartTimeMI.Visibility = Visibility.Collapsed;
                gridPartTimeDO.Visibility = Visibility.Collapsed;
                gridPartTimeFR.Visibility = Visibility.Collapsed;
                gridPartTimeSA.Visibility = Visibility.Collapsed;
                gridPartTimeSO.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Montag.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Dienstag.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Mittwoch.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Donnerstag.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Freitag.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Samstag.Visibility = Visibility.Collapsed;
                txtArbeitszeit_Sonntag.Visibility = Visibility.Collapsed;
                ArbeitszeitSlider_Montag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Dienstag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Mittwoch.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Donnerstag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Freitag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Samstag.Visibility = Visibility.Visible;
                ArbeitszeitSlider_Sonntag.Visibility = Visibility.Visible;
                janain_Montag.IsCanChangeValue = true;
                janain_Dienstag.IsCanChangeValue = true;
                janain_Mittwoch.IsCanChangeValue = true;
                janain_Donnerstag.IsCanChangeValue = true;
                janain_Freitag.IsCanChangeValue = true;
                janain_Samstag.IsCanChangeValue = true;
                janain_Sonntag.IsCanChangeValue = true;
                // IsHistorische is reset to false on every day toggle in this branch only.
                janain_Montag.IsHistorische = false;
                janain_Dienstag.IsHistorische = false;
                janain_Mittwoch.IsHistorische = false;
                janain_Donnerstag.IsHistorische = false;
                janain_Freitag.IsHistorische = false;
                janain_Samstag.IsHistorische = false;
                janain_Sonntag.IsHistorische = false;
                // Row heights are restored before SetFullWorkTime writes the slider values.
                rowTagesArbeitsZeit.Height = new GridLength(26);
                rowWoechSumme.Height = new GridLength(26);
                // Fills sliders, toggles and deduction fields from the workDays field.
                SetFullWorkTime();
            }
            // Runs in both modes, so the maximum working time fields are filled whichever layout
            // is active.
            SetValueOfMaxArbeitsZeit();
        }

        /// <summary>
        /// For a saved user (ID above 0), loads per-day maximum hours from Facade.GetMaxArbeitsZeit
        /// as weekday/hours pairs. An empty result, or an unsaved user with ID 0, puts
        /// defaultMaxArbeitsZeit into all seven day fields.
        /// </summary>
        private void SetValueOfMaxArbeitsZeit()
        {


            // The user ID comes from the edited employee object; 0 is treated as "not yet in the
            // database" throughout this file.
            ulong userId = ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID;
            if (userId > 0)
            { // dieser User ist in der Datenbank gespeichert
                //hole die Max-Arbeitszeit von Datenbak je nach Tag
                List<KeyValuePair<WorkWeekDay, double>> maxArbeitszeitList = QuavaTor.Businnes.Facade.Instance.GetMaxArbeitsZeit(userId);

                // An empty list means no stored maxima, so every day falls back to the default
                // instead of being looked up.
                if (maxArbeitszeitList.Count == 0)
                {
                    timeMaxArbeitsZeitMO.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitDI.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitMI.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitDO.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitFR.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitSA.Value = defaultMaxArbeitsZeit;
                    timeMaxArbeitsZeitSO.Value = defaultMaxArbeitsZeit;
                }
                else
                {
                    // List.Find returns default(KeyValuePair) when no entry matches, so a day
                    // missing from a non-empty list gets Value 0 rather than the default. Example:
                    // a list holding only Monday with 10 gives Monday 10 and Tuesday to Sunday 0.
                    timeMaxArbeitsZeitMO.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Monday; }).Value;
                    timeMaxArbeitsZeitDI.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Tuesday; }).Value;
                    timeMaxArbeitsZeitMI.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Wednesday; }).Value;
                    timeMaxArbeitsZeitDO.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Thursday; }).Value;
                    timeMaxArbeitsZeitFR.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Friday; }).Value;
                    timeMaxArbeitsZeitSA.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Saturday; }).Value;
                    timeMaxArbeitsZeitSO.Value = maxArbeitszeitList.Find(delegate (KeyValuePair<WorkWeekDay, double> m) { return m.Key == WorkWeekDay.Sunday; }).Value;
                }
            }
            else
            {
                //festlegen der Max-Arbeitszeit von Benutzer(von der Form)
                timeMaxArbeitsZeitMO.Value = defaultMaxArbeitsZeit;
                // Same default for all days as in the empty-list case above.
                timeMaxArbeitsZeitDI.Value = defaultMaxArbeitsZeit;
                timeMaxArbeitsZeitMI.Value = defaultMaxArbeitsZeit;
                timeMaxArbeitsZeitDO.Value = defaultMaxArbeitsZeit;
                timeMaxArbeitsZeitFR.Value = defaultMaxArbeitsZeit;
                timeMaxArbeitsZeitSA.Value = defaultMaxArbeitsZeit;
                timeMaxArbeitsZeitSO.Value = defaultMaxArbeitsZeit;
            }

        }

        /// <summary>
        /// Die Vollest Arbeitszeit von Benutzer Anzeigen
        /// </summary>
        private void SetFullWorkTime()
        {
            // Walks every WorkWeekDay enum value and searches workDays linearly for a matching
            // WeekDay. The first match wins because of the break, so a later duplicate entry for
            // the same day is ignored.
            bool isExist;
            int workTime = 0;
            int abzugProzent = 0;
            // Enum.GetValues yields every declared weekday, so each day's controls are set on
            // every call, either from a found entry or to the "not a working day" state.
            foreach (WorkWeekDay item in Enum.GetValues(typeof(WorkWeekDay)))
            {
                // isExist is reset for each day. workTime and abzugProzent keep the previous day's
                // values but are only read when a match set isExist.
                isExist = false;
                foreach (WorkDay workDay in workDays)
                {
                    if (item == workDay.WeekDay)
                    {
                        workTime = workDay.WorkTime;
                        abzugProzent = workDay.AbzugProzent;
                        isExist = true;
                        break;
                    }
                }

                // A found day is shown as a working day even when its WorkTime is 0; that case is
                // only marked through IsWorkTimeNull.
                if (isExist)
                {
                   // Each case repeats the same steps for its own controls: check chkArbeitszeit,
                   // convert the stored time with FormatToHour for the slider, copy AbzugProzent
                   // as a double, and switch the toggle on.
                   switch (item)
                    {
                    case WorkWeekDay.Monday:
                        // chkArbeitszeit is checked as soon as any weekday is found; this method
                        // never unchecks it.
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Montag.sliderValue = FormatToHour(workTime);
                               numericTeilTageMO.Value = (double)abzugProzent;
                        // IsWorkTimeNull is true for WorkTime 0 or below. Example: WorkTime 0
                        // gives toggle on with IsWorkTimeNull true, and WorkTime 480 gives
                        // IsWorkTimeNull false.
                        if (workTime > 0)
                            janain_Montag.IsWorkTimeNull = false;
                        else
                            janain_Montag.IsWorkTimeNull = true; ;
                        janain_Montag.Value = true;
                        break;
                    case WorkWeekDay.Tuesday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Dienstag.sliderValue = FormatToHour(workTime);
                               numericTeilTageDI.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Dienstag.IsWorkTimeNull = false;
                        else
                            janain_Dienstag.IsWorkTimeNull = true; ;
                        janain_Dienstag.Value = true;
                        break;
                    case WorkWeekDay.Wednesday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Mittwoch.sliderValue = FormatToHour(workTime);
                               numericTeilTageMI.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Mittwoch.IsWorkTimeNull = false;
                        else
                            janain_Mittwoch.IsWorkTimeNull = true; ;
                        janain_Mittwoch.Value = true;
                        break;
                    case WorkWeekDay.Thursday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Donnerstag.sliderValue = FormatToHour(workTime);
                               numericTeilTageDO.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Donnerstag.IsWorkTimeNull = false;
                        else
                            janain_Donnerstag.IsWorkTimeNull = true;
                        janain_Donnerstag.Value = true;
                        break;
                    case WorkWeekDay.Friday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Freitag.sliderValue = FormatToHour(workTime);
                               numericTeilTageFR.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Freitag.IsWorkTimeNull = false;
                        else
                            janain_Freitag.IsWorkTimeNull = true; ;
                        janain_Freitag.Value = true;
                        break;
                    case WorkWeekDay.Saturday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Samstag.sliderValue = FormatToHour(workTime);
                               numericTeilTageSA.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Samstag.IsWorkTimeNull = false;
                        else
                            janain_Samstag.IsWorkTimeNull = true; ;
                        janain_Samstag.Value = true;
                        break;
                    case WorkWeekDay.Sunday:
                        chkArbeitszeit.IsChecked = true;
                        ArbeitszeitSlider_Sonntag.sliderValue = FormatToHour(workTime);
                               numericTeilTageSO.Value = (double)abzugProzent;
                        if (workTime > 0)
                            janain_Sonntag.IsWorkTimeNull = false;
                        else
                            janain_Sonntag.IsWorkTimeNull = true; ;
                        janain_Sonntag.Value = true;
                        break;
                }
                
            }
                else
                {
                    // Days missing from workDays get their toggle off and their slider at 0; the
                    // deduction field and IsWorkTimeNull keep whatever they held before.
                    switch (item)
                    {
                    case WorkWeekDay.Monday:
                        janain_Montag.Value = false;
                        ArbeitszeitSlider_Montag.sliderValue = 0;
                        break;
                        case WorkWeekDay.Tuesday:
                        janain_Dienstag.Value = false;
                        ArbeitszeitSlider_Dienstag.sliderValue = 0;
                        break;
                        case WorkWeekDay.Wednesday:
                        janain_Mittwoch.Value = false;
                        ArbeitszeitSlider_Mittwoch.sliderValue = 0;
                        break;
                        case WorkWeekDay.Thursday:
                        janain_Donnerstag.Value = false;
                        ArbeitszeitSlider_Donnerstag.sliderValue = 0;
                        break;
                        case WorkWeekDay.Friday:
                        janain_Freitag.Value = false;
                        ArbeitszeitSlider_Freitag.sliderValue = 0;
                        break;
                        case WorkWeekDay.Saturday:
                        janain_Samstag.Value = false;
                        ArbeitszeitSlider_Samstag.sliderValue = 0;
                        break;
                        case WorkWeekDay.Sunday:
                        janain_Sonntag.Value = false;
                        ArbeitszeitSlider_Sonntag.sliderValue = 0;
                        break;
                    }  
                    
                }
            }
        }


        ///<summary>für neue User noch in DB nichts gespeichert<summary>
        private ObservableCollection<ArbeitszeitDefinition> CreatePartWorkTimeForNewUser(WorkWeekDay workDay)
        {
            // Builds one day's part-time list for a user not yet saved, from the department's work
            // days reached through mitarbeiterWindow.tabBenutzerInformation.
            ObservableCollection<ArbeitszeitDefinition> partWorkList = new ObservableCollection<ArbeitszeitDefinition>();
            // If the department lists the day once, the result has one entry. If the day is
            // absent, the result is empty. If the day is listed twice, two entries are built.
            foreach (EvroLor.Utils.WorkDay element in mitarbeiterWindow.tabBenutzerInformation.AbteilungworkDays)
            {
                if (element.WeekDay == workDay)//wenn für wochentag arbeitszeit gesetzt ist
                {
                    // Each ArbeitszeitDefinition receives the whole department list plus the
                    // weekday, not only the matching element.
                    partWorkList.Add(new ArbeitszeitDefinition(mitarbeiterWindow.tabBenutzerInformation.AbteilungworkDays, workDay));
                }
            }

            // A fresh collection is returned on each call, so every day control gets its own list
            // instance.
            return partWorkList;
        }

        /// <summary>
        /// Partzeit von DB oder von Abteilung holen
        /// </summary>
        private void SetPartOfTime()
        {
            // The ID decides the source: stored part times for a saved user, department defaults
            // for a new one.
            ulong userId = ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID;
            if (userId > 0)
            {
                // dieser User ist in der Datenbank gespeichert
                controlTeilZeitMO.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Monday, false);
                controlTeilZeitDI.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Tuesday, false);
                controlTeilZeitMI.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Wednesday, false);
                controlTeilZeitDO.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Thursday, false);
                controlTeilZeitFR.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Friday, false);
                controlTeilZeitSA.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Saturday, false);
                controlTeilZeitSO.ListPartTime = QuavaTor.Businnes.Facade.Instance.GetPartTimesForOneDay(userId, WorkWeekDay.Sunday, false);
            }
            else
            {
                //Für neue User in der noch nicht im DB gespeichert
                controlTeilZeitMO.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Monday);
                controlTeilZeitDI.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Tuesday);
                controlTeilZeitMI.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Wednesday);
                controlTeilZeitDO.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Thursday);
                controlTeilZeitFR.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Friday);
                controlTeilZeitSA.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Saturday);
                controlTeilZeitSO.ListPartTime = CreatePartWorkTimeForNewUser(WorkWeekDay.Sunday);
            }
        }
        /// <summary>
        /// Die Arbeitszeitdefinitionen von einem User von Cache(Array) löschen 
        /// </summary>
        public void RemoveAZDefinitionenForOneUserFromCache()
        {
            // The whole removal runs inside AZDef_lock, so the Facade cache removal and the
            // per-weekday key removals happen together with respect to other code taking the same
            // lock.
            lock (DBCache.Instance.AZDef_lock)
            {
                ulong userId = ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID;
                //für Histroisce Arbeitszeit
                QuavaTor.Businnes.Facade.Instance.RemoveAZDefinitionenForOneUserFromCache(userId);

                // Skips the key loop when the weekday cache holds nothing.
                if (DBCache.Instance.AZDefinitionenDerWochentage.Count != 0)
                { //Individuelle Wochenasbeitszeit entfernen
                    string key;
                    foreach (WorkWeekDay item in Enum.GetValues(typeof(WorkWeekDay)))
                    {
                        // Keys are the user ID, an underscore, and the weekday's integer enum
                        // value. Example: user 42 and a weekday with enum value 1 give "42_1".
                        key = userId.ToString() + "_" + ((int)item).ToString();
                        DBCache.Instance.AZDefinitionenDerWochentage.Remove(key);
                    }
                }

            }
        }

        /// <summary>
        /// Die Arbeitszeitdefinitionen von einem User in DB speichern
        /// </summary>
        public WorkDayList SaveUserPartWorkDays()
        {
            // Saves each day's part-time list through the Facade under the current user ID.
            // Nothing is added to the returned WorkDayList here.
            WorkDayList workList = new WorkDayList();
            ulong userId = ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID;
            // One Facade call per weekday, Monday through Sunday, each with that day's control
            // list.
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitMO.ListPartTime, userId, WorkWeekDay.Monday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitDI.ListPartTime, userId, WorkWeekDay.Tuesday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitMI.ListPartTime, userId, WorkWeekDay.Wednesday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitDO.ListPartTime, userId, WorkWeekDay.Thursday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitFR.ListPartTime, userId, WorkWeekDay.Friday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitSA.ListPartTime, userId, WorkWeekDay.Saturday);
            QuavaTor.Businnes.Facade.Instance.SaveUserPartWorkDays(controlTeilZeitSO.ListPartTime, userId, WorkWeekDay.Sunday);
            
            return workList;
        }

        ///<summary>
        ///um Auzufüllen, wenn user von jaNein Kontrolle(Historische) ja oder nein setzt
        ///bedeutet es, dass user hat Arbeitszeitmodell benutzt, muss auch in DB gespeichert
        ///< / summary >
        /// die workDays set Historische = 0 ist Versteckt
        ///             set Arbeitzeit = 0 wäre kein Arbeitstag
        public WorkDayList SetForSaveWorkDaysWithHistorische()
        {
            // Builds a WorkDayList with one WorkDay for each day whose part-time list IsWorksDay
            // reports as true. Days are added Sunday first, then Monday to Saturday.
            WorkDayList workList = new WorkDayList();

            // workHourAll is never changed after being set to 0, so Convert.ToInt32 gives 0 for
            // every WorkDay added below.
            decimal workHourAll;
            workHourAll = 0;

            // Comparing a bool? with true is false for null, so days with historical entries
            // (null) are skipped just like non-working days (false).
            if (IsWorksDay(controlTeilZeitSO.ListPartTime) == true)
            {
                        WorkDay workDayArray = new WorkDay(WorkWeekDay.Sunday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }
            if (IsWorksDay(controlTeilZeitMO.ListPartTime) == true)
            {
                WorkDay workDayArray = new WorkDay(WorkWeekDay.Monday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }

            if (IsWorksDay(controlTeilZeitDI.ListPartTime) == true)
            {
                WorkDay workDayArray = new WorkDay(WorkWeekDay.Tuesday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }

            if (IsWorksDay(controlTeilZeitMI.ListPartTime) == true)
            {
                        WorkDay workDayArray = new WorkDay(WorkWeekDay.Wednesday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }

            if (IsWorksDay(controlTeilZeitDO.ListPartTime) == true)
            {
                        WorkDay workDayArray = new WorkDay(WorkWeekDay.Thursday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }

            if (IsWorksDay(controlTeilZeitFR.ListPartTime) == true)
            {
                        WorkDay workDayArray = new WorkDay(WorkWeekDay.Friday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }

            if (IsWorksDay(controlTeilZeitSA.ListPartTime) == true)
            {
                        WorkDay workDayArray = new WorkDay(WorkWeekDay.Saturday, Convert.ToInt32(workHourAll));
                       workList.Add(workDayArray);
            }
            return workList;
        }

        /// <summary>
        /// <para>prüfen ob ein Arbeitstag ist</para>
        /// <para>gibt null wenn historische Einträge vorhanden sind</para>
        /// <para>gibt true wenn ein Arbeitstag ist (Liste mit einer Zeit größer 0)</para>
        /// <para>gibt false wenn kein Arbeitstag ist(Liste 0, und Liste mit einem 0-Zeit)</para>
        /// </summary>

        private bool? IsWorksDay(ObservableCollection<ArbeitszeitDefinition> partList)
        {
            // Starts at null, which stays the result unless one of the two cases below applies.
            bool? isNotWorked = null;

            // An empty list means no working day: false.
            if (partList.Count == 0)
                isNotWorked = false;

            // Only a single entry dated 1900-01-01 is decided here: WorkTime above 0 gives true,
            // otherwise false. Any other date, a missing ValidFrom, or two or more entries leave
            // null. Example: one entry dated 1900-01-01 with WorkTime 0 gives false; two entries
            // give null.
            if (partList.Count == 1)        //falls "wird gearbeitet" nicht angekreuzt
            {
                // Nested checks on year, month and day: any mismatch falls through and leaves the
                // result null.
                if (partList[0].ValidFrom.HasValue)
                    if (partList[0].ValidFrom.Value.Year == 1900)
                        if (partList[0].ValidFrom.Value.Month == 1)
                            if (partList[0].ValidFrom.Value.Day == 1)
                            {
                                if (partList[0].WorkTime > 0)     //es wird gearbeitet
                                    isNotWorked = true;
                                else
                                    isNotWorked = false;
                            }
            }

            return isNotWorked;
        }

        /// <summary>
        /// is der Tag ist historisch oder nicht
        /// </summary>
        private bool IsHistorischeSetting(ObservableCollection<ArbeitszeitDefinition> partList)
        {
            // Starts as historical and is cleared only for the same two cases IsWorksDay decides:
            // an empty list, or a single entry dated 1900-01-01. So this returns false exactly
            // when IsWorksDay returns non-null.
            bool b4Historische = true;

            // && binds tighter than ||, so Count == 0 alone makes the day non-historical, and the
            // date checks apply only to the single-entry case.
            if (partList.Count == 0 || partList.Count == 1 && partList[0].ValidFrom.HasValue && partList[0].ValidFrom.Value.Year == 1900 && partList[0].ValidFrom.Value.Month == 1 && partList[0].ValidFrom.Value.Day == 1)
                b4Historische = false;

            return b4Historische;
        }

        /// <summary>
        /// Die Arbeitszeitdefinitionen von einem User in DB löschen
        /// </summary>
        public void DeletePartWorkDays()
        {
            // Sends each control's PartForDeleteList to the Facade for deletion under the current
            // user ID, then empties all seven lists.
            ulong userId = ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID;
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitMO.PartForDeleteList, userId, WorkWeekDay.Monday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitDI.PartForDeleteList, userId, WorkWeekDay.Tuesday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitMI.PartForDeleteList, userId, WorkWeekDay.Wednesday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitDO.PartForDeleteList, userId, WorkWeekDay.Thursday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitFR.PartForDeleteList, userId, WorkWeekDay.Friday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitSA.PartForDeleteList, userId, WorkWeekDay.Saturday);
            QuavaTor.Businnes.Facade.Instance.DeletePartWorkDays(controlTeilZeitSO.PartForDeleteList, userId, WorkWeekDay.Sunday);
            // Clearing after the deletes keeps a later call from sending the same entries again.
            // If a Facade call throws, the method stops there and none of the lists are cleared.
            controlTeilZeitMO.PartForDeleteList.Clear();
            controlTeilZeitDI.PartForDeleteList.Clear();
            controlTeilZeitMI.PartForDeleteList.Clear();
            controlTeilZeitDO.PartForDeleteList.Clear();
            controlTeilZeitFR.PartForDeleteList.Clear();
            controlTeilZeitSA.PartForDeleteList.Clear();
            controlTeilZeitSO.PartForDeleteList.Clear();
        }
        #endregion
    }
}
