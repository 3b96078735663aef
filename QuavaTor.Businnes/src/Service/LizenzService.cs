/*
 * Answers licence questions for the rest of the program, mostly by forwarding to LicensManager,
 * its ActiveLicense, and LizenzDB. The product set in SetActiveApplication is kept in
 * LicensManager and read back by GetActiveAplication. Beyond plain forwarding, GetUsedZEUserCount
 * counts users itself, GetModulsFrom can hide InfoBoard, and IsPersonalAktaAktiviert returns a
 * fixed value.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Licence;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    public class LizenzService
    {
        public static bool IsSuitelicensesEmpty()
        {
            return LicensManager.IsSuitelicensesEmpty();
        }

        /// <summary>
        /// Achtung beim Starten und Wechseln von eines Modul muss diese Methode aufgerufen werden und GetActiveAplication() das im Modul hilft.
        /// </summary>
        /// <param name="produkt">Zeiterfassung, Logik, Wissen, Personal, Bewerber, Allgemein, ME, NTZ, ...</param>
        public static void SetActiveApplication(ProduktList produkt)
        {
            // Stored as static state in LicensManager, so it stays in place until the next call
            // replaces it.
            LicensManager.ActiveApplication = produkt;
        }

        public static ProduktList GetActiveAplication()
        {
            return LicensManager.ActiveApplication;
        }

        /// <summary>
        /// Holt die neuste Lizenz aus der Datenbank und prueft diese.
        /// </summary>
        public static void ResetLicense()
        {
            LicensManager.ResetLicense();
        }

        public static bool IsLicenceNull()
        {
            return LicensManager.IsLicenceNull();
        }

        /// <summary>
        /// Holt Limit Date of Demo from DB and compare with DateTime.Now.Date
        /// </summary>
        public static DateTime GetDemoValidityLimit(UM4GlobaleEinstellung DemoDate, bool isReset = false)
        {
            // The setting is handed to LicensManager as its Description() text, not as the enum
            // value.
            return LicensManager.GetDemoValidityLimit(DemoDate.Description(), isReset);
        }

        public static String ReadLicFile(string filename)
        {
            return LizenzDB.ReadLicFile(filename);
        }

        public static bool UploadLic(string filename)
        {
            return LizenzDB.UploadLic(filename);
        }

        public static void DeleteLic()
        {
            LizenzDB.DeleteLic();
        }

        public static int GetUsedActiveUserCount()
        {
            return LizenzDB.GetUsedActiveUserCount();
        }


        public static int GetUsedZEUserCount()
        {
            // Counts time-tracking login users whose entry date is not after now and whose
            // retirement date is today or later. Example: at 10:00, an entry at 08:00 today counts
            // but one at 12:00 today does not yet. A retirement date of today at 00:00 still
            // counts, because it is compared with today's date.
            return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.GetLoginUsersForZE().FindAll(c => c.EntryDate <= DateTime.Now && c.retirementDate >= DateTime.Now.Date).Count;
        }

        public static int GetUsedPassiveUserCount()
        {
            return LizenzDB.GetUsedPassiveUserCount();
        }
        /// <summary>
        /// Das ist die AWStar08-Lizenz im Zeiterfassung AKA PlanPro
        /// </summary>
        public static bool IsZuschlagLizenzAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.AWStar08);
        }

        public static bool IsInfoBoardAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.InfoBoard);
        }

        public static bool IsNettoZeitLizenzAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.NetzZeit);
        }

        public static bool IsQualifikationLizenzAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.Qualifikation);
        }

        /// <summary>
        /// This method and the next two check modules whose ModulList names differ from the method
        /// names: ExportPersonal, ImportExcel and ImportKdData.
        /// </summary>
        public static bool IsPersonalModulAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.ExportPersonal);
        }

        public static bool IsHistorischeArbeitszeitenModulAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.ImportExcel);
        }

        public static bool IsSchichtenModulAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.ImportKdData);
        }

        /// <summary>
        /// The ProduktList and ModulList overloads here and below give the same kind of answer, for
        /// a whole product or for a single module.
        /// </summary>
        public static String GetLicensTyp(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetlicenseType(produkt);
        }

        public static String GetLicensTyp(ModulList modul)
        {
            return LicensManager.ActiveLicense.GetlicenseType(modul);
        }

        public static int GetActiveUserCount(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetActiveUsersCount(produkt);
        }

        public static int GetPassiveUserCount(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetPasiveUsersCount(produkt);
        }

        public static String GetLicensOrgName()
        {
            return LicensManager.ActiveLicense.OrgName;
        }

        public static bool GetValidityAlways(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetValidityAlways(produkt);
        }

        public static bool GetValidityAlways(ModulList modul)
        {
            return LicensManager.ActiveLicense.GetValidityAlways(modul);
        }

        public static DateTime GetValidityLimit(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetValidityLimit(produkt);
        }

        public static DateTime GetValidityLimit(ModulList modul)
        {
            return LicensManager.ActiveLicense.GetValidityLimit(modul);
        }

        public static List<LizenzModul> GetModuleMitAktiveBenutzer(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetModuleMitAktiveBenutzer(produkt);
        }

        public static List<LizenzModul> GetModuleMitPassiveBenutzer(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.GetModuleMitPassiveBenutzer(produkt);
        }


        public static List<ModulList> GetModulsFrom(ProduktList produkt)
        {
            // For Zeiterfassung, InfoBoard is removed from the list unless the global parameter
            // ZEINF_AKTIVIEREN reads exactly "1", and Remove takes out only the first InfoBoard
            // entry. For any other product, the list from ActiveLicense is returned unchanged.
            var prods = LicensManager.ActiveLicense.GetModulsFrom(produkt);

            // Modul Infoboard ausblenden wenn Parameter nicht gesetzt ist und im Produkt vorhanden
            if (produkt == ProduktList.Zeiterfassung)
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZEINF_AKTIVIEREN.Description(), true) != "1")
                    if (prods.Any(r => r == ModulList.InfoBoard))
                        prods.Remove(prods.Find(r => r == ModulList.InfoBoard));

            return prods;
        }

        public static bool IsDemoLicens(ProduktList produkt)
        {
            return LicensManager.ActiveLicense.IsDemoLicens(produkt);
        }

        public static LizenzModulListe GetUM4LicensList()
        {
            return LicensManager.ActiveLicense.UM4_Alt_licList;
        }

        public static int IsLicKorrekt(string licStr)
        {
            // Returns LicensManager's int result unchanged, not a bool.
            return LicensManager.IsLicKorrekt(licStr);
        }

        public static bool IsZeiterfassungAktiviert()
        {
            // Asks the licence, unlike GlobalService.IsZeiterfassungAktiviert, which reads the
            // global setting.
            return LicensManager.ActiveLicense.IsZeiterfassungAktiviert();
        }

        public static DateTime GetCreateDate(ModulList modul)
        {
            return LicensManager.ActiveLicense.GetCreateDate(modul);
        }

        public static bool IsAutomaticReportingAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.AutomaticReporting);
        }

        public static bool IsDomainMigrationAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.DomainMigration);
        }

        public static bool IsReminderAktiviert()
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.Reminder);
        }

        public static bool IsPersonalAktaAktiviert()
        {
            // Returns false whatever the licence holds.
            return false;
        }
    }
}
