/*
 * Manages the working-time definitions per user and weekday, and derives each day's target working
 * time and workday status from them. Most reads and writes are passed on to WorkDaysDB, while
 * employee data and settings come from MitarbeiterService. Historical definitions are handled as
 * lists sorted by ValidFrom, newest first, where the first entry that has started applies to a
 * date. A null ValidFrom is replaced by the employee's entry date. Target time has a fixed order
 * of sources: the shift planner's value when that module is active and gives one, then historical
 * definitions when the employee uses them, then the plain weekday settings. Cached definitions are
 * keyed by user and weekday.
 */
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Common.Core;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using DBCache = EvroLor.CommonDatabase.DBCache;
using QuavaTor.Common;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    public class WorkDaysService
    {
        #region UserService/Db

        public static List<KeyValuePair<WorkWeekDay, double>> GetMaxArbeitsZeit(UInt64 userId)
        {
            return SingletonBusinessFacade.Instance.GetMaxArbeitsZeit(userId);
        }

        public static Boolean SaveMaxArbeitsZeit(UInt64 userId, WorkWeekDay weekDay, double? maxArbeitsZeit)
        {
            return WorkDaysDB.SaveMaxArbeitsZeit(userId, weekDay, maxArbeitsZeit);
        }

        public static Boolean UrlaubsTeilabzugErstellen(UInt64 userId, UrlaubsTeilAbzugList teilList)
        {
            // Starts as success and turns false on the first exception. Parts written before the
            // exception keep their new Id, and nothing here undoes those writes.
            bool result = true;
            try
            {
                foreach (UrlaubsTeilAbzug teil in teilList)
                {
                    // The id returned by the database is stored on the part itself, so the
                    // caller's list holds the new ids afterwards.
                    teil.Id = WorkDaysDB.UrlaubsTeilabzugErstellen(userId, teil);
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public static Boolean SetUserWorkDays(AbsenceUser user)
        {
            return WorkDaysDB.SetUserWorkDays(user);
        }

        public static WorkDayList GetOrgUnitWorkDays()
        {
            return WorkDaysDB.GetOrgUnitWorkDays();
        }

        public static void SetOrgUnitWorkDays(AbsenceOrganisationalUnit orgUnit)
        {
            WorkDaysDB.SetOrgUnitWorkDays(orgUnit);
        }
    
     
        public static void FilteredArbeitszeitDefinitionen(ref ObservableCollection < Evrolor.Common.ArbeitszeitDefinition > listPartTime, QuavaTor.Common.ErwTagesdefinitionFilterElement ErwDefFilterVon, QuavaTor.Common.ErwTagesdefinitionFilterElement ErwDefFilterBis)
        {
            

            // An empty list is left as it is.
            if (listPartTime.Count == 0)
            {
                return;
            }

            // The definition in force now always stays visible, whatever the two filters say.
            Evrolor.Common.ArbeitszeitDefinition currentpartworktime = ErmittleDefinitionMitAktuellenGueltigkeit(listPartTime);

            foreach (var item in listPartTime)
            {
                if (currentpartworktime != null && item.Id == currentpartworktime.Id)
                {
                    if(item.IsVisible == false )
                    {
                        item.IsVisible = true;
                    }
                   
                    continue;
                }


                // Any other definition is shown only if it passes both the from filter and the to
                // filter.
                if ( Facade.Instance.ErwTagesdefinitionFilterCheck(item, ErwDefFilterVon) &&
                     Facade.Instance.ErwTagesdefinitionFilterCheck(item, ErwDefFilterBis) )
                {
                    item.IsVisible = true;
                }
                else
                {
                    item.IsVisible = false;
                }
            }
        }

        public static Boolean ErwTagesdefinitionFilterCheck(Evrolor.Common.ArbeitszeitDefinition part, QuavaTor.Common.ErwTagesdefinitionFilterElement filter)
        {
            bool result = true;

           
                // Only the date parts are compared, so the time of day does not change the
                // outcome. ValidFrom must have a value here, because .Value throws on null.
                DateTime ActTime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day); 

                DateTime PartTime =  new DateTime(part.ValidFrom.Value.Year, part.ValidFrom.Value.Month, part.ValidFrom.Value.Day); 

  
                // IDs 1 to 3 hide definitions that started before today minus the span. IDs 101 to
                // 103 hide definitions that start after today plus the span. For example, with
                // today on 15 May and filter 1, a definition from 10 April is hidden because it is
                // before 15 April. Any other ID lets everything pass.
                switch (filter.ID)
                {
                    case 1: //Vorhanden 1 Monat
                        if (PartTime < ActTime.AddMonths(-1)) result = false;
                        break;

                    case 2: //Vorhanden 3 Monate
                        if (PartTime < ActTime.AddMonths(-3)) result = false;
                        break;

                    case 3: //Vorhanden 1 Jahr
                        if (PartTime < ActTime.AddYears(-1)) result = false;
                        break;

                    case 101: //Zukünftig 1 Monat
                        if (PartTime > ActTime.AddMonths(1)) result = false;
                        break;

                    case 102: //Zukünftig 3 Monate
                        if (PartTime > ActTime.AddMonths(3)) result = false;
                        break;

                    case 103: //Zukünftig 1 Jahr
                        if (PartTime > ActTime.AddYears(1)) result = false;
                        break;

                    default:
                        break;
                }
            
                return result;
        }
     
        public static Evrolor.Common.ArbeitszeitDefinition GetStandardArbeitszeitDefinition(UInt64 userId,DateTime datum) // AZD fuer Standardarbeitszeit
        {
            // Builds a fallback definition for the weekday of datum with Id 0, 100 percent and a
            // WorkTime of 0. Nothing is written to the database.
            Evrolor.Common.ArbeitszeitDefinition arbeitszeitdefinition = new Evrolor.Common.ArbeitszeitDefinition
            {
                //ID 0 aktiv
                Id = 0,
                Aktiv = true,
                Prozentual = 100, //(Standardwert bei Erstellung des AZDs)

                userID = userId

            };

            // ermitteln des weekDay pro datum
            WorkWeekDay weekDay = Evrolor.Common.ArbeitszeitDefinition.TransformToWorkWeekDay(datum.DayOfWeek);
            arbeitszeitdefinition.WeekDay = weekDay;

            arbeitszeitdefinition.WorkTime = 0;




            return arbeitszeitdefinition; // 0 AZD fuer Standardarbeitszeit
        }

        public static Evrolor.Common.ArbeitszeitDefinition ErmittleDefinitionMitAktuellenGueltigkeit(ObservableCollection<Evrolor.Common.ArbeitszeitDefinition> partList)
        {
            Evrolor.Common.ArbeitszeitDefinition result = null;
            // Returns the first entry, in list order, whose ValidFrom is null or not after now.
            // This is the latest one in force only if the list is sorted newest first, as
            // GetArbeitszeitDefinitionenFuerEinenTag returns it. The result is null when the list
            // is empty or every entry lies in the future.
            if (partList.Count > 0)
            {
                for (int i = 0; i < partList.Count; i++)
                {
                    // Comparing with a null ValidFrom gives false, so null entries are caught by
                    // the second condition.
                    if (DateTime.Now >= partList[i].ValidFrom || partList[i].ValidFrom == null)
                    {
                        result = partList[i];
                        break;
                    }
                }
            }
            return result;
        }


        public static ObservableCollection<Evrolor.Common.ArbeitszeitDefinition> GetArbeitszeitDefinitionenFuerEinenTag(ulong userId, WorkWeekDay DayInWeek, bool geloescht = false)
        { // ermittelt 1..n AZDs fuer einen Tag

            ObservableCollection<Evrolor.Common.ArbeitszeitDefinition> listPartTime = new ObservableCollection<Evrolor.Common.ArbeitszeitDefinition>();
          
            // Sorted newest first. OrderByDescending puts null ValidFrom values last, so
            // definitions without a start date are handled after all dated ones.
            ObservableCollection<Evrolor.Common.ArbeitszeitDefinition> tmpList = new ObservableCollection<Evrolor.Common.ArbeitszeitDefinition>(WorkDaysDB.ErmittleArbeitszeitDefinitionen(userId, DayInWeek, geloescht)
                          .OrderByDescending(x => x.ValidFrom).ToList()); 
            AbsenceUser user = null; 

            foreach (Evrolor.Common.ArbeitszeitDefinition defTmp in tmpList)
            {
                // Only historical definitions are kept. The employee is loaded at most once, and
                // only when such a definition exists.
                if (defTmp.HistArbeitszeitDef)
                {
                    if (user == null)
                    {
                        user = MitarbeiterService.GetUser(userId,false,false,false,false,false);
                    }

                    bool isDataOk = true;

                    // A definition without a start, or one starting before the entry date, is
                    // moved to the entry date. If a definition already kept starts on that same
                    // day, the moved one is dropped. So among the definitions starting on the
                    // entry date, only the first one is kept.
                    if (defTmp.ValidFrom == null 
                        || user .EntryDate > defTmp.ValidFrom.Value)
                    {
                        foreach (var defListItem in listPartTime)
                        {
                            if (user.EntryDate.Year == defListItem.ValidFrom.Value.Year &&
                                user.EntryDate.Month == defListItem.ValidFrom.Value.Month &&
                                user.EntryDate.Day == defListItem.ValidFrom.Value.Day)
                            {
                                isDataOk = false;
                                break;
                            }
                        }
                        defTmp.ValidFrom = user.EntryDate; //Eintrittsdatum
                    }

                    if (isDataOk)
                    {
                        //Diese sagt ob die Definition löschbar ist oder nicht
                        //Löschbar nur in nicht versteifen Monaten. (Monatsabschluss)
                        //alles ab dem Tag der Änderung und vorwärts ist änderbar.
                        bool monthClosed = UeberstundenService.IsMonatAbgeschlossen(userId, defTmp.ValidFrom.Value);
                        bool zusatzbedingungAdden = true;
                        defTmp.IsReadyForDelete = !monthClosed & zusatzbedingungAdden;

                        listPartTime.Add(defTmp);
                    }
                }
            }

            // Sorted again newest first for callers such as
            // ErmittleDefinitionMitAktuellenGueltigkeit.
            return new ObservableCollection<Evrolor.Common.ArbeitszeitDefinition>(listPartTime.OrderByDescending(x => x.ValidFrom).ToList());
        }


        public static void SaveUserPartWorkDays(ObservableCollection<Evrolor.Common.ArbeitszeitDefinition> listPartWorkDays, ulong userid, WorkWeekDay weekDay) // Änderung des AZD per User (1..n)
        {
            Mitarbeiter user = MitarbeiterService.GetMitarbeiter(userid,false,false,false);
            // notBefore is the later of the default entry date and the employee's own entry date.
            DateTime notBefore = GlobalConstants.DEFAULT_USER_ENTRY_DATE;
            if (user.EntryDate.HasValue && user.EntryDate.Value > notBefore) 
            { notBefore = user.EntryDate.Value; }

            // Definition aus DB vorhanden?
            bool defDBvorhanden = false;
            foreach (Evrolor.Common.ArbeitszeitDefinition part in listPartWorkDays)
            {
                // A definition that starts on or before notBefore already covers the earliest
                // period, so no extra one is added.
                if (part.ValidFrom <= notBefore) // vorhanden, dann keine neue Anlage
                {
                    defDBvorhanden = true;
                    break;
                }

            }

            //Neuanlage einer Definiton aus DB, wenn vorher deleted
            if (!defDBvorhanden)
            {
                // Without such a definition, an empty one starting at notBefore is added. It has
                // no Id, so the loop below creates it in the database.
                Evrolor.Common.ArbeitszeitDefinition arbeitszeitDefinition = new Evrolor.Common.ArbeitszeitDefinition
                {
                    ValidFrom = notBefore

                };

                listPartWorkDays.Add(arbeitszeitDefinition);
            }



            foreach (Evrolor.Common.ArbeitszeitDefinition part in listPartWorkDays) // einzelne AZDs in der DB speichern
            {
                // New definitions, those without an Id, get the weekday and user set and are
                // inserted, and the returned id is stored. Existing ones are written only when
                // flagged as changed. Both kinds have their flag cleared afterwards.
                if (part.Id == null) //was jetzt auch löschbar ist , erstellen
                {

                    part.WeekDay = weekDay;
                    part.userID = userid;

                    part.Id = WorkDaysDB.PartWorkDaysErstellen(part);
                    part.IsSomethingChanged = false;
                }
                else if (part.IsSomethingChanged)
                {
                        WorkDaysDB.PartWorkDaysAendern(part);
                        part.IsSomethingChanged = false;
                }
            }

         
        }

        public static void DeletePartWorkDays(List<ulong> partForDeleteList, ulong userId, WorkWeekDay weekDay)
        {
            foreach (var item in partForDeleteList)
            {
                // One database call is made per id. An empty list does nothing.
                WorkDaysDB.DeletePartWorkDays(item, userId, weekDay);
            }
        }

        // Ermitteln der Arbeitszeit aus der Evrolorcommondb
        public static int? ErmittleArbeitszeitFuerTagUndMitarbeiter(UInt64 userId, System.DateTime date)
        {
            int? result = null;

            Evrolor.Zeiterfassung.Data.Mitarbeiter user = MitarbeiterService.GetMitarbeiter(userId,false,false,false);


            //zusätzliche Prüfung..
            if (user.EntryDate != null && date < user.EntryDate ||
                user.RetirementDate != null && date > user.RetirementDate)
            {
                return null;
            }

            WorkWeekDay weekDay = Evrolor.Common.ArbeitszeitDefinition.TransformToWorkWeekDay(date.DayOfWeek);
            List<Evrolor.Common.ArbeitszeitDefinition> arbeitszeitListe = WorkDaysDB.ErmittleArbeitszeitFuerTagUndMitarbeiter(userId, weekDay);
            if (arbeitszeitListe.Count > 0)
            {
                for (int i = 0; i < arbeitszeitListe.Count; i++)
                {
                    // A missing start date is taken as the employee's entry date, or as the
                    // default entry date when there is none. This sets the value on the returned
                    // list items.
                    if(arbeitszeitListe[i].ValidFrom == null)
                    {
                        if (user.EntryDate != null)
                        {
                            arbeitszeitListe[i].ValidFrom = user.EntryDate.Value;
                        }
                        else
                        {
                            arbeitszeitListe[i].ValidFrom = EvroLor.Common.Core.GlobalConstants.DEFAULT_USER_ENTRY_DATE;
                        }
                    }
                    // The first definition already valid on the date wins. This is the latest one
                    // only if the list comes newest first. When none matches, the result stays
                    // null.
                    if (date >= arbeitszeitListe[i].ValidFrom)
                    {
                        result = arbeitszeitListe[i].BerechnetTimeInMinuten();
                        break;
                    }
                }
            }

            return result;
        }


        public static bool? GetIsUserWorkDay(UInt64 absenceUserId, System.DateTime tag) 
        {
            bool? result = false;
            decimal sollZeit = 0;

            Evrolor.Zeiterfassung.Data.Mitarbeiter user = MitarbeiterService.GetMitarbeiter(absenceUserId,false,false,false);

            //zusätzliche Prüfung..
            if (user.EntryDate.HasValue && tag < user.EntryDate.Value || 
                user.RetirementDate.HasValue && tag > user.RetirementDate.Value)
            {
                // Outside the employment period the day is never a workday.
                return false;
            }


            // The loaded employee gets its id and context fields filled before it is passed to
            // GetWorktime.
            user.ID = absenceUserId;
            user.KtxId = absenceUserId;
            user.KtxTyp = Evrolor.Zeiterfassung.Data.KontextTyp.Mitarbeiter;


            bool schichtPlanerAktiv = GlobalCache.Instance.IsSchichtenModulAktiv;
            bool erledigt = false;
            if (schichtPlanerAktiv)
            {
                decimal? sollDayTiemNullIsNULL = MitarbeiterService.GetWorktime(tag, user).Worktime;

                // A shift-plan value decides only when it has a value: above 0 means a workday. A
                // null value falls through to the other sources.
                if (sollDayTiemNullIsNULL.HasValue)
                {
                    sollZeit = (decimal)sollDayTiemNullIsNULL;
                    result = sollZeit > 0 ? true : false;
                    erledigt = true;
                }
            }

            if (!erledigt)
            {
                if (user.IstHistorischeArbeitszeitAktiv)
                {
                    // With historical definitions, a missing time counts as 0, so the day is not a
                    // workday.
                    int? sollDayTiemHistArbeitszeitModelZero = ErmittleArbeitszeitFuerTagUndMitarbeiter(absenceUserId, tag);
                    sollZeit = (decimal)(sollDayTiemHistArbeitszeitModelZero.HasValue ? sollDayTiemHistArbeitszeitModelZero.Value : 0);
                    result = sollZeit > 0 ? true : false;
                }
                else
                {
                    result = user.AbsUser.IsWorkDay(tag.DayOfWeek);
                }


            }

            return result;
        }


        public static decimal GetWeekWorkTime(UInt64 userId,System.DateTime tag)
        {
            decimal result = 0;

            // Sums seven days from tag inclusive. For example, a Monday covers Monday to Sunday.
            // Each day loads the employee again through GetWorkTimeFuerAllDaten.
            for (System.DateTime tmp = tag; tmp < tag.AddDays(7); tmp = tmp.AddDays(1.0d))
            {
                result += GetWorkTimeFuerAllDaten(userId, tmp);
            }

            return result;

        }

        public static decimal GetWorkTimeFuerAllDaten(UInt64 absenceUserId, System.DateTime tag)
        {
            decimal sollZeit = 0;

            Evrolor.Zeiterfassung.Data.Mitarbeiter user = MitarbeiterService.GetMitarbeiter(absenceUserId,false,false,false);

            //zusätzliche Prüfung..
            if (user.EntryDate.HasValue && tag < user.EntryDate.Value ||
                user.RetirementDate.HasValue && tag > user.RetirementDate.Value)
            {
                return sollZeit;
            }


            user.ID = absenceUserId;
            user.KtxId = absenceUserId;
            user.KtxTyp = Evrolor.Zeiterfassung.Data.KontextTyp.Mitarbeiter;


            bool schichtPlanerAktiv = GlobalCache.Instance.IsSchichtenModulAktiv;
            bool erledigt = false;
            if (schichtPlanerAktiv)
            {
                decimal? sollDayTiemNullIsNULL = MitarbeiterService.GetWorktime(tag, user).Worktime;

                if (sollDayTiemNullIsNULL.HasValue)
                {
                    // A negative shift value is counted as 0.
                    sollZeit = sollDayTiemNullIsNULL.Value < 0 ? 0: sollDayTiemNullIsNULL.Value;
                    erledigt = true;
                }
            }

            if (!erledigt)
            {
                // Follows the same order of sources as GetIsUserWorkDay, but returns the time
                // itself. A missing historical time counts as 0.
                if (user.IstHistorischeArbeitszeitAktiv)
                {
                    int? sollDayTiemHistArbeitszeitModelZero = ErmittleArbeitszeitFuerTagUndMitarbeiter(absenceUserId, tag);
                    sollZeit = (decimal)(sollDayTiemHistArbeitszeitModelZero.HasValue ? sollDayTiemHistArbeitszeitModelZero.Value : 0);
                }
                else
                {
                    sollZeit = (decimal)user.AbsUser.WorkTimeOnDay(tag.DayOfWeek);                   
                }


            }

            return sollZeit;

        }


        public static Evrolor.Common.ArbeitszeitDefinition ErmittleArbeitszeitdefinitionFuerTagUndMitarbeiter(UInt64 userId, System.DateTime datum)
        { // ermittelt 1 AZD zu einem Tag und User

            Evrolor.Common.ArbeitszeitDefinition arbeitszeitdefinition = null;

            arbeitszeitdefinition= WorkDaysDB.ErmittleArbeitszeitdefinitionFuerTagUndMitarbeiter(userId, datum, true);

            // When no definition is found, the Id 0 fallback with a WorkTime of 0 is returned, so
            // the result is never null.
            if (arbeitszeitdefinition == null)
            { // jetzt steht im Feld Sollarbeit die Evrolor Steuerung, die sagt: "so jetzt ist bedarfsweise diese Definiton anzupassen"
                arbeitszeitdefinition = WorkDaysService.GetStandardArbeitszeitDefinition(userId, datum);
            }

            return arbeitszeitdefinition;
        }

        public static List<Evrolor.Common.ArbeitszeitDefinition> GetArbeitszeitDefinitions(UInt64 userId)
        {
           return WorkDaysDB.GetArbeitszeitDefinitions(userId);
        }

        public static Boolean GebrauchtErweiterteTagesDefinitionenDerArbeitszeit( Boolean geloescht = false, Boolean aktiv = true)
        {
            bool result = false;
            List<Evrolor.Common.ArbeitszeitDefinition> list = WorkDaysDB.ErmittlePartTimes_All(geloescht, aktiv);
            // Compares every pair once and returns true as soon as two definitions share both the
            // user and the weekday. Fewer than two entries give false.
            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = i + 1; j < list.Count; j++)
                {
                    if (list[i].userID == list[j].userID && list[i].WeekDay == list[j].WeekDay)
                    {
                        return true;
                    }
                }
            }

            return result;
        }

        public static Boolean DeaktivierungVoraussetzungenErfuellt(Boolean geloescht = false, Boolean aktiv = true)
        {
            // Neither parameter is read, and the result is always true.
            return true;
        }

        public static Boolean SetzenFilterAnfangswerteZurueck()
        {
            bool result = true;

            // Deletes the stored from and to display filters for all users. The result is true in
            // every case.
            MitarbeiterService.DeleteAllUserSettings(UserSettingsEnum.ANZEIGE_ARBEITSZEITDEFINITION_VON);
            MitarbeiterService.DeleteAllUserSettings(UserSettingsEnum.ANZEIGE_ARBEITSZEITDEFINITION_BIS);

            return result;
        }

        public static void FillWorkdaysCache(List<Evrolor.Common.FlexGrid_LeftHeader> leftHeader_ALL,DateTime startCacheDate, DateTime endCacheDate)
        {
            WorkDaysDB.FillWorkdaysCache(leftHeader_ALL, startCacheDate, endCacheDate);
        }



        #endregion

        #region DB

        public static void RemoveAZDefinitionenForOneUserFromCache(UInt64 userId)
        {
            // Clears the cached definitions of every weekday for the user.
            RemoveAZDefinitionenFromEvroLorCommonDatabase(userId);
            RemoveAZDefinitionenFromZeiterfassungDatabase(userId);
        }

        public static void RemoveAZDefinitionenFromZeiterfassungDatabase(UInt64 userId)
        {
            
        }
        
        public static void RemoveAZDefinitionenFromEvroLorCommonDatabase(UInt64 userId)
        {

           string cachekey;
            foreach (WorkWeekDay day in (WorkWeekDay[])Enum.GetValues(typeof(WorkWeekDay)))
            {
                // The key is the user id, an underscore, and the weekday's numeric value. For
                // example, user 42 and weekday value 3 give "42_3". Every value of WorkWeekDay is
                // removed, including keys that are not cached.
                cachekey = userId.ToString() + "_" + ((int)day).ToString();
                DBCache.Instance.AZDefinitionenDerWochentage.Remove(cachekey);

            }



        }


        /// <summary>
        /// für alle bisherigen Arbeitszeiten neue Definitionen mit dem letzten ValidFrom Datum vom User erstellen.
        /// </summary>
        /// <param name="userId"></param>
        public static void CloneWorkDaysToHistArbeitszeitDef(UInt64 userId)
        {
            // Runs only while historical working time is not yet switched on for the user, so the
            // copies are made once.
            if (!WorkDaysDB.HistArbeitszeitBereitsAktiviert(userId))
            {
                Mitarbeiter user = MitarbeiterService.GetMitarbeiter(userId,false,false,false);
                List<Evrolor.Common.ArbeitszeitDefinition> existierendePartWorkDays = WorkDaysDB.CloneWorkDaysToHistArbeitszeitDef(userId);
                foreach (Evrolor.Common.ArbeitszeitDefinition part in existierendePartWorkDays)
                {
                    // Every copied definition starts at the employee's entry date, which can be
                    // null.
                    part.ValidFrom = user.EntryDate;
                    WorkDaysDB.PartWorkDaysErstellen(part);
                }
            }
        }

        public static bool IstHistorischeArbeitszeitAktiv(UInt64 userId)
        {
            bool result = false;
            // Only the stored value "1" switches this on. Any other value, or none, gives false.
            result = MitarbeiterService.GetUserSettings(userId, UserSettingsEnum.HISTORISCHE_ARBEITSZEITDEFINITIONEN) == "1";
            return result;
        }

        public static bool IstMaxArbeitsZeitAktiv(UInt64 userId)
        {
            bool result = false;
            // Only the stored value "1" switches this on. Any other value, or none, gives false.
            result = MitarbeiterService.GetUserSettings(userId, UserSettingsEnum.MAXARBEITSZEIT) == "1";
            return result;
        }



        #endregion
    }
}
