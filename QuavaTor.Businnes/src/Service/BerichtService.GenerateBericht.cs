using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>Height of a table row in the reports built in code (cm); top margin of the Excel sheets.</summary>
        private static readonly double zellenHoehe = 0.5;

        /// <summary>Height of a month row of the year calendar (cm): an upper and a lower half of 0.35 each.</summary>
        private static readonly double zellenHoeheJahres = 0.7;

        /// <summary>Height of the title and page header bands and of the column headers (cm).</summary>
        private static readonly double headerZellenHoehe = 0.8;

        /// <summary>
        /// Builds the report the parameter "BerichtTyp" names, from the other parameters and the
        /// I18N texts. The result holds the report under "report" (a StiReport the caller
        /// synchronises, compiles, renders and exports) or the path of a written Excel file under
        /// "excel"; for a report kind no report method makes, it is empty, which the callers
        /// show as a failed report. Without lang the language follows the parameter "LCID", else
        /// the program's default language.
        /// </summary>
        public static StringHashMap GenerateBericht(StringHashMap berichtParameter, StringHashMap I18N, Func<ulong?, DeputyStatus, string, KeyValuePair<string, bool>> GetDeputyStatusString, string lang)
        {
            if (string.IsNullOrEmpty(lang))
            {
                lang = berichtParameter.ContainsKey(BerichtParameter.LCID)
                    ? new CultureInfo((int)berichtParameter.Value(BerichtParameter.LCID)).Name
                    : "de-DE";
            }

            // The kinds of the report window, of the report lists (GetBerichte_UM/_ZE) and of the
            // sync service's report jobs, each to the method that reads the parameters they send.
            switch ((BerichtTyp)berichtParameter.Value(BerichtParameter.BerichtTyp))
            {
                case BerichtTyp.ZuschlagMitarbeiter:
                case BerichtTyp.Zeitzuschlag:
                case BerichtTyp.AllOverTimeZuegosBeschaeftigung:
                    return ZEZuschlage(berichtParameter, I18N, lang);
                case BerichtTyp.SonderzuschlagMitarbeiter:
                case BerichtTyp.KAPAZITAETSPLANUNG_MONTHLY_EXCEL:
                    return ZEZuschlageOnlyAZ(berichtParameter, I18N, lang);
                case BerichtTyp.MONTSERFASSUNG_ABTEILUNGEN_MONATSWEISE:
                case BerichtTyp.MonatsBerichtAbteilungen:
                case BerichtTyp.MonatsBerichtAbteilungenZE:
                case BerichtTyp.UserAndAllOverTime:
                    return ZEAbteilingMonats(berichtParameter, lang);
                case BerichtTyp.EntryInformation:
                    return EigenschaftenVonUrlaubBericht(berichtParameter, I18N, GetDeputyStatusString);
                case BerichtTyp.JAHRESKALENDER:
                case BerichtTyp.BerichtJahresKalendar:
                case BerichtTyp.PersonenJahresUebersicht:
                    return JahresKalendarBericht(berichtParameter, I18N, lang);
                case BerichtTyp.MONATSERFASSUNG:
                case BerichtTyp.MONATSKALENDER:
                case BerichtTyp.Kalenderbericht:
                case BerichtTyp.KalenderbericthProAbteilungEinmonatig:
                case BerichtTyp.KalenderbericthProAbteilung6Monate:
                    return BerichtMonatsKalendar(berichtParameter, I18N, lang);
                case BerichtTyp.DETAIL_JAHRESKALENDER:
                case BerichtTyp.KalenderVonBis:
                    return DetailBericht(berichtParameter, I18N, lang);
                case BerichtTyp.WOCHENERFASSUNG_VONBIS:
                case BerichtTyp.AbsenceQualification:
                case BerichtTyp.KalenderberichtAlleeMonatebeiEinemMonat:
                    return BerichtQualifikation(berichtParameter, I18N, lang);
                case BerichtTyp.ABWESENHEITVERLAUFPDF:
                case BerichtTyp.AufstellungMonatAnwesenheit:
                case BerichtTyp.SummeAbwesenheit:
                    return BerichtMonatlichAnwesenheitAbwesenheit(berichtParameter, I18N, lang);
                case BerichtTyp.VOLLE_WOCHE:
                case BerichtTyp.WochenberichtKleinstarbeitnehmer:
                    return BerichtWochentlichKleinstarbeitnehmer(berichtParameter, I18N, lang);
                case BerichtTyp.MITARBEITER_STAMMDATEN:
                    return BerichtStammdaten(berichtParameter, I18N, lang);
                // The report window sends the anniversary options (MitGerburtsTag,
                // MitarbeiterAusgeblendete) with GEBURTSTLISTE and only the employees with
                // JUBILAEUMSLISTE.
                case BerichtTyp.GEBURTSTLISTE:
                    return BerichtJubilaeumsliste(berichtParameter, I18N, lang);
                case BerichtTyp.JUBILAEUMSLISTE:
                    return BerichtGeburtstag(berichtParameter, I18N, lang);
                case BerichtTyp.KRANKHEITSTAGE:
                    return BerichtKrankheitstage(berichtParameter, I18N, lang);
                case BerichtTyp.KAPAZITAETSPLANUNG:
                case BerichtTyp.KAPAZITAETSPLANUNG_ANWESENHEITSCHECK:
                    return BerichtKapazitaetsplanung(berichtParameter, I18N, lang);
                case BerichtTyp.BerichtUrlaub:
                    return BerichtBlankoAntragsformular(berichtParameter, I18N, lang);
                case BerichtTyp.MitarbeiterUrlaub:
                    return BerichtResturlaub(berichtParameter, I18N, lang);
                case BerichtTyp.FERIENUEBERSICHT:
                    return BerichtBetriebsurlaub(berichtParameter, I18N, lang);
                case BerichtTyp.URLAUBSUEBERSICHT_VERFALL:
                    return BerichtResturlaubZumVerfallsdatum(berichtParameter, I18N, lang);
                case BerichtTyp.URLAUBSUEBERSICHT_ANZAHL_ABWESENHEIT:
                case BerichtTyp.UrlaubsUebersichtBericht:
                    return BerichtUrlaubsuebersicht(berichtParameter, I18N, lang);
                case BerichtTyp.ABWESENHEITSLISTE_AUSGEBLENDETE_NEHMEN:
                    return BerichtUberstunden(berichtParameter, I18N, lang);
                case BerichtTyp.MitarbeiterBericht:
                    return BerichtMiterbeiterListe(berichtParameter, I18N, lang);
                case BerichtTyp.SelektionEintraege:
                case BerichtTyp.EINTRAEGE_VALIDIEREN:
                    return BerichtSelektionEintraege(berichtParameter, I18N, lang);
                default:
                    return new StringHashMap();
            }
        }

        /// <summary>
        /// Path of a report template (.mrt): in the report folder set in the global settings
        /// (Berchtstandard), else in the folder the reports are installed to.
        /// </summary>
        private static string GetBerichtePfad(string dateiName)
        {
            string ordner = EinstellungenService.GetGlobalParameter(UM4GlobaleEinstellung.Berchtstandard.Description(), true);
            if (string.IsNullOrWhiteSpace(ordner) || ordner == "-")
            {
                ordner = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvroLor Solutions", "Berichte");
            }
            return Path.Combine(ordner, dateiName);
        }

        /// <summary>
        /// Users who have started, have not retired before date, and whose time stamps the
        /// logged-in user may view (the counterpart of UeberstundenService.CanZahlungUserList).
        /// </summary>
        private static List<LoginUser> CanViewUserList(DateTime date)
        {
            List<LoginUser> lst = new List<LoginUser>();
            foreach (LoginUser u in SingletonBusinessFacade.Instance.GetLoginUsersForZE().FindAll(c => c.EntryDate <= DateTime.Now && c.retirementDate >= date))
            {
                if (u.UserId > 0 && SingletonBusinessFacade.Instance.LoggedUserMayViewTimeStampsOfUser(u.UserId))
                {
                    lst.Add(u);
                }
            }
            return lst;
        }
    }
}
