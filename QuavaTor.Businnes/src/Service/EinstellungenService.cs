/*
 * Reads, defaults and saves time-tracking settings for three context levels: global, department
 * (Abteilung) and employee (Mitarbeiter). ErmittleEinstellungen loads the stored key/value texts
 * for one context as of today's midnight and takes each missing key from the hard-coded texts in
 * GetStandardEinstellung. For the time-tracking path it then overlays values from the parent
 * context, resolved recursively, and from the global settings held in GlobalCache. The save
 * methods hand the settings to EinstellungenDB and drop the affected entries from
 * GlobalCache.Instance.EinstellungenDesMitarbeiters, taking me_lock for employee writes.
 * SetGlobalParameter writes single global key/value pairs, skips unchanged values, can trigger a
 * settings sync and records a change log.
 */
using Evrolor.CommonDatabase;
using Evrolor.Suite.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.ChangeLog;
using EvroLor.Utils.Data.BL;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evrolor.Common;
using System.Globalization;
using DateTimeUtil = Evrolor.Common.DateTimeUtil;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Every member is static and the class holds no fields, so the only state its methods share is
    /// GlobalCache.Instance and whatever EinstellungenDB and SQLResourcesDB keep.
    /// </summary>
    public class EinstellungenService
    {


        #region Global

        /// <summary>
        /// Speichert die globalen Einstellungen
        /// </summary>
        public static bool GlobaleEinstellungenSpeichern(GlobaleEinstellungen einstellungen)
        {
            // Before the global record is written, the global MinusstundenVerrechnen value is
            // pushed down into each department's own stored setting. It is stored as
            // bool.ToString(), so the text is "True" or "False", which Boolean.Parse in
            // ErmittleEinstellungen reads back regardless of case.
            if (einstellungen.MinusstundenVerrechnenAlleAbteilungen)
            {
                // The department ID is cast to ulong because EinstellungSpeichern and the other
                // settings methods address contexts by a ulong id.
                foreach (var item in AbteilungService.ErmittleAlleAbteilungen())
                {
                    EinstellungenDB.EinstellungSpeichern((ulong)item.ID, KontextTyp.Abteilung, "MinusstundenVerrechnen", einstellungen.MinusstundenVerrechnen.ToString());   
                }
            }
            // Only active employees receive the global value. Inactive employees keep whatever
            // MinusstundenVerrechnen value they already had stored.
            if (einstellungen.MinusstundenVerrechnenAlleMitarbeiter)
            {
                foreach (var item in MitarbeiterService.GetAlleAktivenMitarbeiter())
                {
                    EinstellungenDB.EinstellungSpeichern(item.ID, KontextTyp.Mitarbeiter, "MinusstundenVerrechnen", einstellungen.MinusstundenVerrechnen.ToString());
                }
            }

            // The global record is saved after all per-department and per-employee writes, and the
            // bool returned here reflects only this last save.
            return EinstellungenDB.GlobaleEinstellungenSpeichern(einstellungen);
        }
        #endregion
        /// <summary>
        /// Setzt in den Zeiterfassungseinstellungen die Sprache der Anwendung.
        /// </summary>
        /// <param name="lcid">Setzt die LCID der verwendeten Sprache.</param>
		public static void SetAMLanguage(int lcid)
        {
            // Pass-through to EinstellungenDB. The LCID is handed on unchanged, with no check
            // here.
            EinstellungenDB.SetAMLanguage(lcid);
        }

        #region Abteilung

        /// <summary>
        /// Speichert die abteilungsspezifischen Einstellungen
        /// </summary>
        public static bool AbteilungEinstellungenSpeichern(AbteilungEinstellungen einstellungen, Abteilung abteilung)
        {
            // The whole per-employee cache is cleared, not one entry, because employee settings
            // read for time tracking can inherit department values through ErmittleEinstellungen.
            // The clear happens before the save and does not depend on its result.
            GlobalCache.Instance.EinstellungenDesMitarbeiters.Clear();
            return EinstellungenDB.AbteilungEinstellungenSpeichern(einstellungen, abteilung);
        }
        #endregion

        #region Mitarbeiter

        /// <summary>
        /// Speichert die GRUNDeinstellungen der mitarbeiterspezifischen Einstellungen
        /// </summary>
        public static void MitarbeiterEinstellungenSpeichernGrundeinstellungen(MitarbeiterEinstellungen einstellungen, List<Mitarbeiter> mitarbeiter)
        {
            // me_lock is the same lock MitarbeiterEinstellungenSpeichern takes, so the writes and
            // cache evictions for employees do not interleave between these two methods.
            lock (GlobalCache.Instance.me_lock)
            {
                foreach (var item in mitarbeiter)
                {
                    // Every employee in the list receives the same base settings object under
                    // KontextTyp.Mitarbeiter. An empty list writes nothing and evicts nothing.
                    EinstellungenDB.GemeinsamenEinstellungenSpeichernGrundeinstellungen(item.ID, KontextTyp.Mitarbeiter, einstellungen);
                    // Each employee's cache entry is removed right after that employee's own
                    // write, so a later read of that employee does not return the settings cached
                    // before this write.
                    GlobalCache.Instance.EinstellungenDesMitarbeiters.Remove(item.ID);
                }
            }
        }

        /// <summary>
        /// Speichert die mitarbeiterspezifischen Einstellungen
        /// </summary>
        public static bool MitarbeiterEinstellungenSpeichern(MitarbeiterEinstellungen einstellungen, Mitarbeiter mitarbeiter)
        {
            lock (GlobalCache.Instance.me_lock)
            {
                // The DB write runs inside the lock so that the save and the cache eviction below
                // happen as one step relative to the other locked writer.
                bool saved = EinstellungenDB.MitarbeiterEinstellungenSpeichern(einstellungen, mitarbeiter);
                // The cache entry is evicted only on success. If the save fails, the cached
                // settings for this employee stay as they were.
                if (saved)
                {
                    GlobalCache.Instance.EinstellungenDesMitarbeiters.Remove(mitarbeiter.ID);

                }
                return saved;
            }
        }
        #endregion

        #region Initialisierungen

        /// <summary>
        /// Ermittelt Einstellungen für Kontext. Wenn ein Eintrag in der Datenbank nicht vorhanden ist, wird ein Standardwert ermittelt.
        /// </summary>
        /// <param name="kontextId">Id des Kontextes für den die Einstellungen gelten.</param>
        /// <param name="kontextTyp">Typ des Kontextes. Darf nicht <code>KontextTyp.Null</code> sein.</param>
        /// <param name="fuerVerwaltung"> Werden die Einstellungen für die Verwaltung oder Zeiterfassung erzeugt. Bei der Verwaltung werden die Einstellung aller Kontexttypen zu verwendet.
        ///                               Bei der Zeiterfassung werden die Kontexteinstellung mit den spezifischeren Kontexttypeinstellungen überschrieben.
        /// </param>
        /// <param name="isTemp">Wird diese Einstellungen nur temporär benötigt und werden deshalb nichts aus der DB geholt</param>
        /// <param name="SwitchAlgemeinEinstellungen">wenn die Einstellungen nur temporär sind: hier ist der wert von Algemein Einstellugen mit übergeben</param>
        /// <param name="SwitchUberstundenEinstellungen">wenn die Einstellungen nur temporär sind: hier ist der wert von Übertsunden Einstellugen mit übergeben</param>
        /// <returns>Einstellungen fuer den Kontext</returns>
        public static GemeinsamenEinstellungen ErmittleEinstellungen(ulong kontextId, KontextTyp kontextTyp, bool fuerVerwaltung = true, bool isTemp = false, bool? SwitchAlgemeinEinstellungen = null, bool? SwitchUberstundenEinstellungen = null)
        {
            // The plain base type remains only when kontextTyp is none of global, department or
            // employee. The typed casts in the type-specific block near the end can therefore rely
            // on the subtype chosen here, because the same IsGlobal/IsAbteilung/IsMitarbeiter
            // checks decide both.
            GemeinsamenEinstellungen einstellungen = new GemeinsamenEinstellungen();

            if (kontextTyp.IsGlobal())
            {
                einstellungen = new GlobaleEinstellungen();
            }
            else if (kontextTyp.IsAbteilung())
            {
                einstellungen = new AbteilungEinstellungen();
            }
            else if (kontextTyp.IsMitarbeiter())
            {
                einstellungen = new MitarbeiterEinstellungen();
            }


            // The stored texts are loaded even when isTemp is true. Only the two switch values
            // below come from the arguments, and every other key is still read from this map.
            StringHashMap sqlEinstellungen = GetEinstellungenFuerKontext(kontextId, kontextTyp);

            bool zeiterfassungAktiv;
            DateTimeOffset? zeiterfassungAktivSeit;
            double? ukmm, ummm;
            double udv;
            bool mv, ua;
            int rz;
            double? k1s, k1e, k2s, k2e;
            bool showBtnNewTimeTableEntry, predefinedAbsence;

            // In temp mode the two switches are copied as given, including null, with no parsing
            // or fallback to the default texts.
            if (isTemp)
            {
                einstellungen.SwitchAlgemeinEinstellungen = SwitchAlgemeinEinstellungen;
                einstellungen.SwitchUberstundenEinstellungen = SwitchUberstundenEinstellungen;
            }
            else
            {
                // Lookup order for the general switch: the specific key UebergeordnetAlgemein
                // first, then the shared key UebergeordnetVerwenden, then the default text. Any
                // text that fails to parse becomes null.
                if (sqlEinstellungen.ContainsKey("UebergeordnetAlgemein"))
                {
                    bool temp;
                    // A stored "True" or "False" is taken directly, so this key is the only source
                    // that can set the switch to true from the database.
                    if (Boolean.TryParse(((string)sqlEinstellungen.Value("UebergeordnetAlgemein")), out temp))
                    {
                        einstellungen.SwitchAlgemeinEinstellungen = temp;
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchAlgemeinEinstellungen = null;
                    }
                }
                else if (sqlEinstellungen.ContainsKey("UebergeordnetVerwenden"))
                {
                    bool temp;
                    if (Boolean.TryParse(((string)sqlEinstellungen.Value("UebergeordnetVerwenden")), out temp))
                    {
                        // The shared key maps to only two states. A stored "True" becomes null and
                        // a stored "False" becomes false, so it never yields true.
                        if (temp)
                        {
                            einstellungen.SwitchAlgemeinEinstellungen = null;
                        }
                        else
                        {
                            einstellungen.SwitchAlgemeinEinstellungen = false;
                        }
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchAlgemeinEinstellungen = null;
                    }
                }
                else
                {
                    bool temp;
                    // Example: the default text is "false" for Global, which gives false. For
                    // Abteilung and Mitarbeiter it is "null", which TryParse rejects, so the
                    // switch ends up null.
                    if (Boolean.TryParse(GetStandardEinstellung(kontextTyp, "UebergeordnetVerwenden"), out temp))
                    {
                        einstellungen.SwitchAlgemeinEinstellungen = temp;
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchAlgemeinEinstellungen = null;
                    }
                }

                // Same three-step lookup as above, for the overtime switch. The shared key
                // UebergeordnetVerwenden feeds both switches when neither specific key is present.
                if (sqlEinstellungen.ContainsKey("UebergeordnetUberstunden"))
                {
                    bool temp;
                    if (Boolean.TryParse(((string)sqlEinstellungen.Value("UebergeordnetUberstunden")), out temp))
                    {
                        einstellungen.SwitchUberstundenEinstellungen = temp;
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchUberstundenEinstellungen = null;
                    }
                }
                else if (sqlEinstellungen.ContainsKey("UebergeordnetVerwenden"))
                {
                    bool temp;
                    if (Boolean.TryParse(((string)sqlEinstellungen.Value("UebergeordnetVerwenden")), out temp))
                    {
                        if (temp)
                        {
                            einstellungen.SwitchUberstundenEinstellungen = null;
                        }
                        else
                        {
                            einstellungen.SwitchUberstundenEinstellungen = false;
                        }
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchUberstundenEinstellungen = null;
                    }
                }
                else
                {
                    bool temp;
                    if (Boolean.TryParse(GetStandardEinstellung(kontextTyp, "UebergeordnetVerwenden"), out temp))
                    {
                        einstellungen.SwitchUberstundenEinstellungen = temp;
                    }
                    else
                    { // im Notfall die Standardwerte verwenden.
                        einstellungen.SwitchUberstundenEinstellungen = null;
                    }
                }
            }


            // The default is parsed first and then replaced by a stored value if one exists.
            // GetStandardEinstellung has a ZeiterfassungAktiv entry only for Global, Abteilung and
            // Mitarbeiter. For any other type it returns null, and Boolean.Parse throws. A stored
            // text that is not a boolean also throws here.
            zeiterfassungAktiv = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ZeiterfassungAktiv"));
            if (sqlEinstellungen.ContainsKey("ZeiterfassungAktiv"))
            {
                zeiterfassungAktiv = Boolean.Parse(((string)sqlEinstellungen.Value("ZeiterfassungAktiv")));
            }
            einstellungen.ZeiterfassungAktiv = zeiterfassungAktiv;

            zeiterfassungAktivSeit = null;
            // The ZeiterfassungAktivSeit default is empty text for every type, so with the current
            // defaults this branch is skipped and the value stays null unless stored.
            if (!string.IsNullOrWhiteSpace(GetStandardEinstellung(kontextTyp, "ZeiterfassungAktivSeit")))
            {
                zeiterfassungAktivSeit = DateTimeOffset.ParseExact(GetStandardEinstellung(kontextTyp, "ZeiterfassungAktivSeit"), "u", CultureInfo.InvariantCulture);
            }
            // Stored values must match the "u" pattern exactly, for example "yyyy-MM-dd HH:mm:ssZ"
            // with the invariant culture. An empty or whitespace value is treated as absent.
            if (sqlEinstellungen.ContainsKey("ZeiterfassungAktivSeit") && !string.IsNullOrWhiteSpace(((string)sqlEinstellungen.Value("ZeiterfassungAktivSeit"))))
            {
                zeiterfassungAktivSeit = DateTimeOffset.ParseExact(((string)sqlEinstellungen.Value("ZeiterfassungAktivSeit")),"u", CultureInfo.InvariantCulture);
                // Only stored values pass through DateTimeUtil.OffsetKCorrection. Its result is
                // recombined with the originally parsed offset, so the offset itself is left
                // unchanged.
                zeiterfassungAktivSeit = new DateTimeOffset(DateTimeUtil.OffsetKCorrection(zeiterfassungAktivSeit.Value), zeiterfassungAktivSeit.Value.Offset);
            }
            einstellungen.ZeiterfassungAktivSeit = zeiterfassungAktivSeit;

            //Wenn ZeiterfassungAktivSeit kleiner wie 02.01.0001 ist, müssen wir wegen Nachsicht auf andere Zone setzen.
            if (einstellungen.ZeiterfassungAktivSeit.HasValue)
            {
                // The comparison is on the UTC instant. The replacement is built from a DateTime
                // of unspecified kind, which DateTimeOffset treats as local time, so the result
                // carries the machine's local offset.
                if (einstellungen.ZeiterfassungAktivSeit.Value < DateTimeOffset.MinValue.AddDays(2))
                {
                    var minTime = new DateTime(1900, 02, 01, 0, 0, 0);
                    einstellungen.ZeiterfassungAktivSeit = new DateTimeOffset(minTime);
                }
            }

            // A key that is present but holds empty text gives null and does not fall back to the
            // default. double.Parse uses the current culture, so the stored decimal separator must
            // match it or the parse throws.
            ukmm = null;
            if (sqlEinstellungen.ContainsKey("UeberstundenKontoMax"))
            {
                string temp = ((string)sqlEinstellungen.Value("UeberstundenKontoMax"));
                if (temp != null && temp.Length > 0)
                {
                    ukmm = double.Parse(temp);
                }
            }
            else
            {
                string temp = GetStandardEinstellung(kontextTyp, "UeberstundenKontoMax");
                if (temp != null && temp.Length > 0)
                {
                    ukmm = double.Parse(temp);
                }
            }
            einstellungen.UeberstundenkontoMax = ukmm;

            // Same rule as for UeberstundenKontoMax: present-but-empty gives null, absent falls
            // back to the default text, and parsing follows the current culture.
            ummm = null;
            if (sqlEinstellungen.ContainsKey("UeberstundenMax"))
            {
                string temp = ((string)sqlEinstellungen.Value("UeberstundenMax"));
                if (temp != null && temp.Length > 0)
                {
                    ummm = double.Parse(temp);
                }
            }
            else
            {
                string temp = GetStandardEinstellung(kontextTyp, "UeberstundenMax");
                if (temp != null && temp.Length > 0)
                {
                    ummm = double.Parse(temp);
                }
            }
            einstellungen.UeberstundenMonatMax = ummm;

            // The parsed default is not assigned to the settings object. When the key is absent,
            // UeberstundenVerfall keeps the value the settings constructor gave it. The default
            // text must still parse, because double.Parse throws on null.
            udv = double.Parse(GetStandardEinstellung(kontextTyp, "UeberstundenVerfall"));
            if (sqlEinstellungen.ContainsKey("UeberstundenVerfall"))
            {
                udv = double.Parse(((string)sqlEinstellungen.Value("UeberstundenVerfall")));
                einstellungen.UeberstundenVerfall = udv;
            }

            // Same pattern as UeberstundenVerfall: the property is assigned only when a stored key
            // exists, and the default is only parsed.
            mv = Boolean.Parse(GetStandardEinstellung(kontextTyp, "MinusstundenVerrechnen"));
            if (sqlEinstellungen.ContainsKey("MinusstundenVerrechnen"))
            {
                mv = Boolean.Parse(((string)sqlEinstellungen.Value("MinusstundenVerrechnen")));
                einstellungen.MinusstundenVerrechnen = mv;
            }

            // Same pattern: only a stored value reaches UeberstundenAuszahlen. The default "false"
            // must exist for the type, or Boolean.Parse throws.
            ua = Boolean.Parse(GetStandardEinstellung(kontextTyp, "UeberstundenAuszahlen"));
            if (sqlEinstellungen.ContainsKey("UeberstundenAuszahlen"))
            {
                ua = Boolean.Parse(((string)sqlEinstellungen.Value("UeberstundenAuszahlen")));
                einstellungen.UeberstundenAuszahlen = ua;
            }

            // Same pattern for Ruestzeit. int.Parse throws on a stored text that is not an integer
            // in the current culture.
            rz = int.Parse(GetStandardEinstellung(kontextTyp, "Ruestzeit"));
            if (sqlEinstellungen.ContainsKey("Ruestzeit"))
            {
                rz = int.Parse(((string)sqlEinstellungen.Value("Ruestzeit")));
                einstellungen.Ruestzeit = rz;
            }

            // The four core-time bounds use ToNullableDouble rather than double.Parse. Their
            // defaults are empty text for every type, and a stored value always overrides the
            // default, including an empty one.
            k1s = (GetStandardEinstellung(kontextTyp, "Kernarbeitszeit1Start")).ToNullableDouble();
            if (sqlEinstellungen.ContainsKey("Kernarbeitszeit1Start"))
            {
                k1s = ((string)sqlEinstellungen.Value("Kernarbeitszeit1Start")).ToNullableDouble();
            }
            einstellungen.Kernarbeitszeit1Von = k1s;

            k1e = (GetStandardEinstellung(kontextTyp, "Kernarbeitszeit1Ende")).ToNullableDouble();
            if (sqlEinstellungen.ContainsKey("Kernarbeitszeit1Ende"))
            {
                k1e = ((string)sqlEinstellungen.Value("Kernarbeitszeit1Ende")).ToNullableDouble();
            }
            einstellungen.Kernarbeitszeit1Bis = k1e;

            k2s = (GetStandardEinstellung(kontextTyp, "Kernarbeitszeit2Start")).ToNullableDouble();
            if (sqlEinstellungen.ContainsKey("Kernarbeitszeit2Start"))
            {
                k2s = ((string)sqlEinstellungen.Value("Kernarbeitszeit2Start")).ToNullableDouble();
            }
            einstellungen.Kernarbeitszeit2Von = k2s;

            k2e = (GetStandardEinstellung(kontextTyp, "Kernarbeitszeit2Ende")).ToNullableDouble();
            if (sqlEinstellungen.ContainsKey("Kernarbeitszeit2Ende"))
            {
                k2e = ((string)sqlEinstellungen.Value("Kernarbeitszeit2Ende")).ToNullableDouble();
            }
            einstellungen.Kernarbeitszeit2Bis = k2e;

            // The default is "false" for all three context types, so only a stored value can
            // switch the button flag on.
            showBtnNewTimeTableEntry = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ShowBtnNewTimeTableEntry"));
            if (sqlEinstellungen.ContainsKey("ShowBtnNewTimeTableEntry"))
            {
                showBtnNewTimeTableEntry = Boolean.Parse(((string)sqlEinstellungen.Value("ShowBtnNewTimeTableEntry")));
            }
            einstellungen.ShowBtnNewTimeTableEntry = showBtnNewTimeTableEntry;
            // Same rule as ShowBtnNewTimeTableEntry: the default is "false" for global, department
            // and employee.
            predefinedAbsence = Boolean.Parse(GetStandardEinstellung(kontextTyp, "PredefinedAbsence"));
            if (sqlEinstellungen.ContainsKey("PredefinedAbsence"))
            {
                predefinedAbsence = Boolean.Parse(((string)sqlEinstellungen.Value("PredefinedAbsence")));
            }
            einstellungen.PredefinedAbsence = predefinedAbsence;

            // The per-type defaults are: global false, department true, employee null. The initial
            // true applies only to other types.
            bool? pauseSettingsParentStandardValue = true;
            if (kontextTyp.IsGlobal())
            {
                pauseSettingsParentStandardValue = false;
            }
            else if (kontextTyp.IsAbteilung())
            {
                pauseSettingsParentStandardValue = true;
            }
            else if (kontextTyp.IsMitarbeiter())
            {
                pauseSettingsParentStandardValue = null;
            }
            if (sqlEinstellungen.ContainsKey("PauseSettingsParent"))
            {
                // An unparsable stored text gives null, not the per-type default computed above.
                if (bool.TryParse(((string)sqlEinstellungen.Value("PauseSettingsParent")), out bool pauseSettingsParentDbValue))
                {
                    einstellungen.PauseSettingsParent = pauseSettingsParentDbValue;
                }
                else
                { // im Notfall die Standardwerte verwenden.
                    einstellungen.PauseSettingsParent = null;
                }
            }
            else
            {
                einstellungen.PauseSettingsParent = pauseSettingsParentStandardValue;
            }

            // Inheritance runs only for the time-tracking path and only while at least one switch
            // is still null. With the global default of false for both switches, a global context
            // without stored switch keys skips this block.
            if (!fuerVerwaltung)
            {
                if (!(einstellungen.SwitchAlgemeinEinstellungen.HasValue && einstellungen.SwitchUberstundenEinstellungen.HasValue))
                {
                    // The parent comes from AbteilungService.GetUebergeordnetesKontext. Its
                    // settings are built by this same method with fuerVerwaltung false, so the
                    // parent's own null switches are resolved against its own parent before being
                    // copied here.
                    var uebergeordnetesKontext = AbteilungService.GetUebergeordnetesKontext(kontextId, kontextTyp);
                    ulong uebergeordnetesKontextId = uebergeordnetesKontext.Id;
                    KontextTyp uebergeordnetesKontextTyp = uebergeordnetesKontext.Typ;
                    if (uebergeordnetesKontextTyp.IsMitarbeiter())
                    {
                        // The cast holds because a Mitarbeiter context type makes
                        // ErmittleEinstellungen create a MitarbeiterEinstellungen object.
                        MitarbeiterEinstellungen me = (MitarbeiterEinstellungen)ErmittleEinstellungen(uebergeordnetesKontextId, uebergeordnetesKontextTyp, fuerVerwaltung);
                        einstellungen.UeberschreibeGemeinsEinstellungen(me, einstellungen.SwitchAlgemeinEinstellungen, einstellungen.SwitchUberstundenEinstellungen);
                    }
                    else if (uebergeordnetesKontextTyp.IsAbteilung())
                    {
                        AbteilungEinstellungen ae = (AbteilungEinstellungen)ErmittleEinstellungen(uebergeordnetesKontextId, uebergeordnetesKontextTyp, fuerVerwaltung);
                        einstellungen.UeberschreibeGemeinsEinstellungen(ae, einstellungen.SwitchAlgemeinEinstellungen, einstellungen.SwitchUberstundenEinstellungen);
                    }
                    else if (uebergeordnetesKontextTyp.IsGlobal())
                    {
                        // At the global level the cached global settings are used instead of a
                        // fresh read. Inherited global values are therefore only as current as
                        // GlobalCache.
                        GlobaleEinstellungen ugee = GlobalCache.Instance.GlobaleEinstellungen;
                        einstellungen.UeberschreibeGemeinsEinstellungen(ugee, einstellungen.SwitchAlgemeinEinstellungen, einstellungen.SwitchUberstundenEinstellungen);
                    }
                }
            }

            if (!fuerVerwaltung)
            {
                // This step runs after the parent overlay and only when at least one switch is
                // true, that is when the stored specific key said "True". It then applies the
                // cached global settings through the separate ForGlobal overlay.
                if (einstellungen.SwitchAlgemeinEinstellungen == true || einstellungen.SwitchUberstundenEinstellungen == true)
                {
                    GlobaleEinstellungen ugee = GlobalCache.Instance.GlobaleEinstellungen;
                    einstellungen.UeberschreibeGemeinsEinstellungenForGlobal(ugee, einstellungen.SwitchAlgemeinEinstellungen, einstellungen.SwitchUberstundenEinstellungen);
                }
            }

            // Type-specific keys. The as-casts below always match the subtype created at the top
            // of the method, so they never yield null here.
            if (kontextTyp.IsGlobal())
            {
                bool aktTag = Boolean.Parse(GetStandardEinstellung(kontextTyp, "AktTagImSaldoBeruecksichtigen"));
                if (sqlEinstellungen.ContainsKey("AktTagImSaldoBeruecksichtigen"))
                {
                    aktTag = Boolean.Parse(((string)sqlEinstellungen.Value("AktTagImSaldoBeruecksichtigen")));
                }
                (einstellungen as GlobaleEinstellungen).AktTagImSaldoBeruecksichtigen = aktTag;

                bool gleichTage = Boolean.Parse(GetStandardEinstellung(kontextTyp, "GleichTageImSaldoBeruecksichtigen"));
                if (sqlEinstellungen.ContainsKey("GleichTageImSaldoBeruecksichtigen"))
                {
                    gleichTage = Boolean.Parse(((string)sqlEinstellungen.Value("GleichTageImSaldoBeruecksichtigen")));
                }
                (einstellungen as GlobaleEinstellungen).GleichTageImSaldoBeruecksichtigen = gleichTage;

                // The defaults come from numbers formatted with the current culture and are read
                // back through ToNullableDouble.
                double? maxLohnGfB = (GetStandardEinstellung(kontextTyp, "MaximallohnGeringfBesch")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("MaximallohnGeringfBesch"))
                {
                    maxLohnGfB = ((string)sqlEinstellungen.Value("MaximallohnGeringfBesch")).ToNullableDouble();
                }
                (einstellungen as GlobaleEinstellungen).MaximallohnGeringfBeschaeftigung = maxLohnGfB;

                double? mindestlohn = (GetStandardEinstellung(kontextTyp, "Mindestlohn")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("Mindestlohn"))
                {
                    mindestlohn = ((string)sqlEinstellungen.Value("Mindestlohn")).ToNullableDouble();
                }
                (einstellungen as GlobaleEinstellungen).Mindestlohn = mindestlohn;

                // The global default text is "1". Department and employee have no default for this
                // key, so their fallback is null.
                int? automatischerPausenabzug = (GetStandardEinstellung(kontextTyp, "BerechnungsverfAutomPausenabzug")).ToNullableInt();
                if (sqlEinstellungen.ContainsKey("BerechnungsverfAutomPausenabzug"))
                {
                    automatischerPausenabzug = ((string)sqlEinstellungen.Value("BerechnungsverfAutomPausenabzug")).ToNullableInt();
                }
                (einstellungen as GlobaleEinstellungen).BerechnungsverfAutomPausenabzug = automatischerPausenabzug;

                // All four surcharge flags have global defaults, "false", "false", "true" and
                // "true", so Boolean.Parse on the default always succeeds for a global context.
                bool zuschlagAktiv = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ZuschlagAktiv"));
                if (sqlEinstellungen.ContainsKey("ZuschlagAktiv"))
                {
                    zuschlagAktiv = Boolean.Parse(((string)sqlEinstellungen.Value("ZuschlagAktiv")));
                }
                (einstellungen as GlobaleEinstellungen).ZuschlagIsAktiv = zuschlagAktiv;

                bool zuschlagAutoUmwandlung = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ZuschlagAutoUmwandlung"));
                if (sqlEinstellungen.ContainsKey("ZuschlagAutoUmwandlung"))
                {
                    zuschlagAutoUmwandlung = Boolean.Parse(((string)sqlEinstellungen.Value("ZuschlagAutoUmwandlung")));
                }
                (einstellungen as GlobaleEinstellungen).ZuschlagAutoUmwandlung = zuschlagAutoUmwandlung;

                bool zuschlagMitRuestzeitGlobal = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ZuschlagMitRuestzeit"));
                if (sqlEinstellungen.ContainsKey("ZuschlagMitRuestzeit"))
                {
                    zuschlagMitRuestzeitGlobal = Boolean.Parse(((string)sqlEinstellungen.Value("ZuschlagMitRuestzeit")));
                }
                (einstellungen as GlobaleEinstellungen).ZuschlagMitRuestzeit = zuschlagMitRuestzeitGlobal;

                bool zuschlagMitVormonatssaldoGlobal = Boolean.Parse(GetStandardEinstellung(kontextTyp, "ZuschlagMitVormonatssaldo"));
                if (sqlEinstellungen.ContainsKey("ZuschlagMitVormonatssaldo"))
                {
                    zuschlagMitVormonatssaldoGlobal = Boolean.Parse(((string)sqlEinstellungen.Value("ZuschlagMitVormonatssaldo")));
                }
                (einstellungen as GlobaleEinstellungen).ZuschlagMitVormonatssaldo = zuschlagMitVormonatssaldoGlobal;

                bool doubleHolidaySurchargeOnWeekend = Boolean.Parse(GetStandardEinstellung(kontextTyp, "DoubleHolidaySurchargeOnWeekend"));
                if (sqlEinstellungen.ContainsKey("DoubleHolidaySurchargeOnWeekend"))
                {
                    doubleHolidaySurchargeOnWeekend = Boolean.Parse(((string)sqlEinstellungen.Value("DoubleHolidaySurchargeOnWeekend")));
                }
                (einstellungen as GlobaleEinstellungen).DoubleHolidaySurchargeOnWeekend = doubleHolidaySurchargeOnWeekend;

                // The net-time flag is read only under an active licence. Even then the "null"
                // default is not consulted: an absent key gives null, and a stored non-boolean
                // text makes Boolean.Parse throw.
                if (LizenzService.IsNettoZeitLizenzAktiviert())
                {
                    if (sqlEinstellungen.ContainsKey("NettozeitAktiviert"))
                    {
                        (einstellungen as GlobaleEinstellungen).IstNettoZeitGlobalAktiviert = Boolean.Parse(((string)sqlEinstellungen.Value("NettozeitAktiviert")));
                    }
                    else
                    {
                        (einstellungen as GlobaleEinstellungen).IstNettoZeitGlobalAktiviert = null;
                    }
                }
                else
                {
                    (einstellungen as GlobaleEinstellungen).IstNettoZeitGlobalAktiviert = null;
                }

                // MaxArbeitsZeit has no default. Without a stored key, MaxArtbeitZeit keeps the
                // value the constructor gave it.
                if (sqlEinstellungen.ContainsKey("MaxArbeitsZeit"))
                {
                    double? maxarbeitszeit = ((string)sqlEinstellungen.Value("MaxArbeitsZeit")).ToNullableDouble();
                    (einstellungen as GlobaleEinstellungen).MaxArtbeitZeit = maxarbeitszeit;
                }
            }
            else if (kontextTyp.IsAbteilung())
            {
                // A from/to net-time window is read for each weekday. All fourteen defaults are
                // empty text, and a stored value always wins.
                double? nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_MO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_MO"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_MO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_MO = nzVon_mo;

                double? nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_MO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_MO"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_MO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_MO = nzBis_mo;



                // The two locals named for Monday are reused for every following day. Each pair is
                // fully reassigned before it is stored, so no value carries over between days.
                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_DI")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_DI"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_DI")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_DI = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_DI")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_DI"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_DI")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_DI = nzBis_mo;

                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_MI")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_MI"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_MI")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_MI = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_MI")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_MI"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_MI")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_MI = nzBis_mo;

                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_DO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_DO"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_DO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_DO = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_DO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_DO"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_DO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_DO = nzBis_mo;

                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_FR")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_FR"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_FR")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_FR = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_FR")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_FR"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_FR")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_FR = nzBis_mo;

                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_SA")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_SA"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_SA")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_SA = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_SA")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_SA"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_SA")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_SA = nzBis_mo;

                nzVon_mo = (GetStandardEinstellung(kontextTyp, "NettozeitVon_SO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitVon_SO"))
                {
                    nzVon_mo = ((string)sqlEinstellungen.Value("NettozeitVon_SO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitVon_SO = nzVon_mo;
                nzBis_mo = (GetStandardEinstellung(kontextTyp, "NettozeitBis_SO")).ToNullableDouble();
                if (sqlEinstellungen.ContainsKey("NettozeitBis_SO"))
                {
                    nzBis_mo = ((string)sqlEinstellungen.Value("NettozeitBis_SO")).ToNullableDouble();
                }
                (einstellungen as AbteilungEinstellungen).NettoZeitBis_SO = nzBis_mo;

                // The text is read without a ContainsKey check. Only a null result is replaced by
                // the fixed template, so a stored empty text is kept as it is. The %...%
                // placeholders are left untouched here.
                var az = ((string)sqlEinstellungen.Value("AnfangsZeitText"));
                if (az is null)
                {
                    az = "Ankunftszeit %StartZeit% Uhr auf frühest festgelegten Arbeitsbeginn %StartNettoZeit% Uhr korrigiert";
                }
                (einstellungen as AbteilungEinstellungen).AnfangsZeitText = az;
                // Same rule for the end text: null gives the template, and any other stored value,
                // empty text included, is used unchanged.
                var ez = ((string)sqlEinstellungen.Value("EndeZeitText"));
                if (ez is null)
                {
                    ez = "Gehzeit %EndZeit% Uhr auf spätestens festgelegtes Arbeitsende %EndNettoZeit% Uhr korrigiert";
                }
                (einstellungen as AbteilungEinstellungen).EndeZeitText = ez;

                // No department default exists for this key, so GetStandardEinstellung returns
                // null and that null is what reaches ToNullableInt when nothing is stored.
                int? automatischerPausenabzug = (GetStandardEinstellung(kontextTyp, "BerechnungsverfAutomPausenabzug")).ToNullableInt();
                if (sqlEinstellungen.ContainsKey("BerechnungsverfAutomPausenabzug"))
                {
                    automatischerPausenabzug = ((string)sqlEinstellungen.Value("BerechnungsverfAutomPausenabzug")).ToNullableInt();
                }
                (einstellungen as AbteilungEinstellungen).BerechnungsverfAutomPausenabzug = automatischerPausenabzug;
            }
            else if (kontextTyp.IsMitarbeiter())
            {
                // The employee flags all have defaults in GetStandardEinstellung: Jugendlicher,
                // Mutter, Kleinstarbeitnehmer, KeineZeitBuchungen and NettozeitAktiv are "false",
                // while Sozialversicherungspflicht, Mindestlohnpflicht and
                // KernArbeitsZeitMailSenden are "true".
                bool jugendlicher = Boolean.Parse(GetStandardEinstellung(kontextTyp, "Jugendlicher"));
                if (sqlEinstellungen.ContainsKey("Jugendlicher"))
                {
                    jugendlicher = Boolean.Parse(((string)sqlEinstellungen.Value("Jugendlicher")));
                }
                (einstellungen as MitarbeiterEinstellungen).Jugendlicher = jugendlicher;

                bool mutter = Boolean.Parse(GetStandardEinstellung(kontextTyp, "Mutter"));
                if (sqlEinstellungen.ContainsKey("Mutter"))
                {
                    mutter = Boolean.Parse(((string)sqlEinstellungen.Value("Mutter")));
                }
                (einstellungen as MitarbeiterEinstellungen).Mutter = mutter;

                bool svpflicht = Boolean.Parse(GetStandardEinstellung(kontextTyp, "Sozialversicherungspflicht"));
                if (sqlEinstellungen.ContainsKey("Sozialversicherungspflicht"))
                {
                    svpflicht = Boolean.Parse(((string)sqlEinstellungen.Value("Sozialversicherungspflicht")));
                }
                (einstellungen as MitarbeiterEinstellungen).Sozialversicherungspflicht = svpflicht;

                bool mindestlohnpflicht = Boolean.Parse(GetStandardEinstellung(kontextTyp, "Mindestlohnpflicht"));
                if (sqlEinstellungen.ContainsKey("Mindestlohnpflicht"))
                {
                    mindestlohnpflicht = Boolean.Parse(((string)sqlEinstellungen.Value("Mindestlohnpflicht")));
                }
                (einstellungen as MitarbeiterEinstellungen).Mindestlohnpflicht = mindestlohnpflicht;

                // The default is DateTimeOffset.MinValue written in "u" format, which parses back
                // to the earliest instant. Stored values go through DateTimeOffset.Parse with the
                // current culture, not ParseExact. The key LetzteNachtpruefung fills the property
                // LetzteLangfristigePruefung.
                DateTimeOffset letzteNachtpruefung = DateTimeOffset.Parse(GetStandardEinstellung(kontextTyp, "LetzteNachtpruefung"));
                if (sqlEinstellungen.ContainsKey("LetzteNachtpruefung"))
                {
                    letzteNachtpruefung = DateTimeOffset.Parse(((string)sqlEinstellungen.Value("LetzteNachtpruefung")));
                }
                (einstellungen as MitarbeiterEinstellungen).LetzteLangfristigePruefung = letzteNachtpruefung;

                bool kleinstarbeitnehmer = Boolean.Parse(GetStandardEinstellung(kontextTyp, "Kleinstarbeitnehmer"));
                if (sqlEinstellungen.ContainsKey("Kleinstarbeitnehmer"))
                {
                    kleinstarbeitnehmer = Boolean.Parse(((string)sqlEinstellungen.Value("Kleinstarbeitnehmer")));
                }
                (einstellungen as MitarbeiterEinstellungen).Kleinstarbeitnehmer = kleinstarbeitnehmer;

                bool keineZeitBuchungen = Boolean.Parse(GetStandardEinstellung(kontextTyp, "KeineZeitBuchungen"));
                if (sqlEinstellungen.ContainsKey("KeineZeitBuchungen"))
                {
                    keineZeitBuchungen = Boolean.Parse(((string)sqlEinstellungen.Value("KeineZeitBuchungen")));
                }
                (einstellungen as MitarbeiterEinstellungen).KeineZeitBuchungen = keineZeitBuchungen;

                bool kernArbeitszeitMailSenden = Boolean.Parse(GetStandardEinstellung(kontextTyp, "KernArbeitsZeitMailSenden"));
                if (sqlEinstellungen.ContainsKey("KernArbeitsZeitMailSenden"))
                {
                    kernArbeitszeitMailSenden = Boolean.Parse(((string)sqlEinstellungen.Value("KernArbeitsZeitMailSenden")));
                }
                (einstellungen as MitarbeiterEinstellungen).KernArbeitszeit_MailSenden = kernArbeitszeitMailSenden;

                bool nettoZeitAktiv = Boolean.Parse(GetStandardEinstellung(kontextTyp, "NettozeitAktiv"));
                if (sqlEinstellungen.ContainsKey("NettozeitAktiv"))
                {
                    nettoZeitAktiv = Boolean.Parse(((string)sqlEinstellungen.Value("NettozeitAktiv")));
                }
                (einstellungen as MitarbeiterEinstellungen).NettoZeitAktiv = nettoZeitAktiv;

                // No employee default exists for this key, so null reaches ToNullableInt unless a
                // value is stored.
                int? automatischerPausenabzug = (GetStandardEinstellung(kontextTyp, "BerechnungsverfAutomPausenabzug")).ToNullableInt();
                if (sqlEinstellungen.ContainsKey("BerechnungsverfAutomPausenabzug"))
                {
                    automatischerPausenabzug = ((string)sqlEinstellungen.Value("BerechnungsverfAutomPausenabzug")).ToNullableInt();
                }
                (einstellungen as MitarbeiterEinstellungen).BerechnungsverfAutomPausenabzug = automatischerPausenabzug;

                // ZuschlagAktivMA has no default text. It stays null when the key is absent or
                // does not parse, and only a stored boolean sets it.
                bool? zuschlagAktivMA = null;
                if (sqlEinstellungen.ContainsKey("ZuschlagAktivMA") && Boolean.TryParse(((string)sqlEinstellungen.Value("ZuschlagAktivMA")), out bool zuschlagAktivMADbValue))
                {
                    zuschlagAktivMA = zuschlagAktivMADbValue;
                }
                (einstellungen as MitarbeiterEinstellungen).ZuschlagAktivMA = zuschlagAktivMA;
            }

            return einstellungen;
        }

        /// <summary>
        /// Ermittelt die Standardwerte der erweiterten Tagesdefinitionen.
        /// </summary>
        /// <returns>Eine Objekt mit den Standardwerten der erweiterten Tagesdefinitionen.</returns>
        public static StandardErwTagesdefinitionen GetStandardErwTagesdefinitionen()
        {
            // Fixed values only, with no database or cache access. Each call returns a new object.
            StandardErwTagesdefinitionen StdErwTagesdef = new StandardErwTagesdefinitionen();

            StdErwTagesdef.ErwTagesdefinitionenAktiv = false;
            StdErwTagesdef.SelectedStandardfilterErwTagesdefVon = ErwTagesdefinitionFilter.vonAnfang;
            StdErwTagesdef.SelectedStandardfilterErwTagesdefBis = ErwTagesdefinitionFilter.bisEnde;
            return StdErwTagesdef;
        }

        /// <summary>
        /// Ermittelt die Dauer des Automatischen Pausenabzuges für einen Mitarbeiter an einem bestimmten Tagesdatum und der Sollarbeitszeit.
        /// </summary>
        /// <param name="mitarbeiterId">Id des Mitarbeiters, dessen Einstellungen zum Pausenabzug abgerufen werden sollen.</param>
        /// <param name="tagesdatum">Tagesdatum für das die Einstellungen zum Pausenabzug ermittelt werden sollen.</param>
        /// <param name="tagesarbeitszeit">Sollarbeitszeit für das die Einstellungen zum Pausenabzug ermittelt werden sollen.</param>
        /// <returns>PausenabzugDefinition , welche die Einstellungen enthält.</returns>
        public static PausenabzugDefinition ErmittleDauerAutoPausenabzug(ulong mitarbeiterId, System.DateTime tagesdatum, TimeSpan tagesarbeitszeit)
        {
            PausenabzugDefinition pa = null;

            // The employee's Jugendlicher flag, read through MitarbeiterService, selects which of
            // the two break tables EinstellungenDB consults. The result can be null if
            // EinstellungenDB returns null.
            if (MitarbeiterService.GetMitarbeiterEinstellungen(mitarbeiterId, false).Jugendlicher)
            {
                pa = EinstellungenDB.ErmittleDauerAutoPausenabzugJugendlicher(mitarbeiterId, tagesdatum, tagesarbeitszeit);
            }
            else
            {
                pa = EinstellungenDB.ErmittleDauerAutoPausenabzugStandard(mitarbeiterId, tagesdatum, tagesarbeitszeit);
            }
            return pa;
        }

        /// <summary>
        /// Ermittelt von Datum abhängige Soll--Arbeitszeit
        /// </summary>
        /// <param name="tag">von der Datum abhängige Soll--Arbeitszeit</param>
        /// <returns>TimeSpan? Von Automatische Arbeitszeit</returns>
        public static TimeSpan? GetVonAutomArbeitszeit(DateTime tag, ulong mitarbeiterId)
        {
            // Pass-through. The argument order differs from this method's own signature, with the
            // day first and then the employee id.
            return EinstellungenDB.GetVonAutomatArbeitszeit(tag, mitarbeiterId);    
        }

        /// <summary>
        /// Ermittelt die Standardeinstellungen für Kontexttyp, wobei die gemeinsamen Einstellungen im Rückgabeobjekt enthalten ist.
        /// </summary>
        /// <param name="kontextTyp">Kontexttyp fuer den die Standardeinstellungen ermittelt werden soll.</param>
        /// <returns>Eine Objekt mit den Standardeinstellungen. Je nach Kontexttyp unterscheiden die Einstellungen.</returns>
        public static GemeinsamenEinstellungen ErmittleStandardEinstellungenDesKontexttyps(KontextTyp kontextTyp)
        {
            // Builds default objects without touching stored values. The common defaults come
            // first and are then extended per type. For a type outside the three, the result is an
            // empty base object and gei is discarded.
            GemeinsamenEinstellungen EINST = new GemeinsamenEinstellungen();

            GemeinsamenEinstellungen gei = ErmittleGemeinsamenStandardEinstellungen();
            if (kontextTyp.IsGlobal())
            {
                EINST = new GlobaleEinstellungen(gei);
                // The helper builds another GlobaleEinstellungen from EINST and fills the
                // global-only defaults. The later saldo and surcharge flags are not set here; only
                // ErmittleEinstellungen fills them.
                EINST = ErmittleStandardEinstellungenGlobal(EINST);
            }
            else if (kontextTyp.IsAbteilung())
            {
                EINST = new AbteilungEinstellungen(gei);
                EINST = ErmittleStandardEinstellungenAbteilung(EINST);
            }
            else if (kontextTyp.IsMitarbeiter())
            {
                EINST = new MitarbeiterEinstellungen(gei);
                EINST = ErmittleStandardEinstellungenMitarbeiter(EINST);
            }

            return EINST;
        }

        /// <summary>
        /// Ermittel die Einstellungen welche unabhängig vom Kontexttyp für alle Einstellungen gehören.
        /// M.a.W. die gemeinsamen Einstellungen.
        /// </summary>
        /// <returns>Eine Objekt mit den gemeinsamen Einstellungen.</returns>
        private static GemeinsamenEinstellungen ErmittleGemeinsamenStandardEinstellungen()
        {
            GemeinsamenEinstellungen gei = new GemeinsamenEinstellungen();
            // The KontextTyp.Null defaults are: both overtime maxima as empty text,
            // UeberstundenVerfall "0", MinusstundenVerrechnen "true", UeberstundenAuszahlen
            // "false" and Ruestzeit "0".
            gei.UeberstundenkontoMax = GetStandardEinstellung(KontextTyp.Null, "UeberstundenKontoMax").ToNullableDouble();
            gei.UeberstundenAuszahlen = Boolean.Parse(GetStandardEinstellung(KontextTyp.Null, "UeberstundenAuszahlen"));
            gei.UeberstundenMonatMax = GetStandardEinstellung(KontextTyp.Null, "UeberstundenMax").ToNullableDouble();
            gei.UeberstundenVerfall = double.Parse(GetStandardEinstellung(KontextTyp.Null, "UeberstundenVerfall"));
            gei.MinusstundenVerrechnen = Boolean.Parse(GetStandardEinstellung(KontextTyp.Null, "MinusstundenVerrechnen"));

            bool uebergeordnetSerStd;
            // The Null default is the text "null", which TryParse rejects, so with the current
            // defaults both switches come out null.
            if (Boolean.TryParse(GetStandardEinstellung(KontextTyp.Null, "UebergeordnetVerwenden"), out uebergeordnetSerStd))
            {
                gei.SwitchAlgemeinEinstellungen = uebergeordnetSerStd;
                gei.SwitchUberstundenEinstellungen = uebergeordnetSerStd;
            }
            else
            {
                gei.SwitchAlgemeinEinstellungen = null;
                gei.SwitchUberstundenEinstellungen = null;
            }
            gei.Ruestzeit = int.Parse(GetStandardEinstellung(KontextTyp.Null, "Ruestzeit"));

            return gei;
        }

        /// <summary>
        /// Erzeuge die Standardeinstellungen unter der Nutzung der bereits vorhanden gemeinsamen Einstellungen für Globale Einstellungen.
        /// </summary>
        /// <param name="gemeinsameEinstellungen">Gemeinsamen Einstellungen.</param>
        /// <returns>Eine Objekt mit den globarten Standardeinstellungen. Dabei sind auch die gemeinsamen Einstellungen enthalten.</returns>
        private static GlobaleEinstellungen ErmittleStandardEinstellungenGlobal(GemeinsamenEinstellungen gemeinsameEinstellungen)
        {
            GlobaleEinstellungen ge = new GlobaleEinstellungen(gemeinsameEinstellungen);

            // Global defaults: ZeiterfassungAktiv is false, and ZeiterfassungAktivSeit is null
            // because its default text is empty.
            ge.ZeiterfassungAktiv = Boolean.Parse(GetStandardEinstellung(KontextTyp.Global, "ZeiterfassungAktiv"));
            if (!string.IsNullOrWhiteSpace(GetStandardEinstellung(KontextTyp.Global, "ZeiterfassungAktivSeit")))
            {
                ge.ZeiterfassungAktivSeit = DateTimeOffset.ParseExact(GetStandardEinstellung(KontextTyp.Global, "ZeiterfassungAktivSeit"), "u", CultureInfo.InvariantCulture);
            }
            else
            {
                ge.ZeiterfassungAktivSeit = null;
            }
            ge.MaximallohnGeringfBeschaeftigung = (GetStandardEinstellung(KontextTyp.Global, "MaximallohnGeringfBesch")).ToNullableDouble();
            ge.Mindestlohn = (GetStandardEinstellung(KontextTyp.Global, "Mindestlohn")).ToNullableDouble();
            //BerechnungsverfAutomPausenabzug
            ge.BerechnungsverfAutomPausenabzug = (GetStandardEinstellung(KontextTyp.Global, "BerechnungsverfAutomPausenabzug")).ToNullableInt();
            // With the licence active, the default text "null" fails TryParse, so
            // IstNettoZeitGlobalAktiviert is null whether or not the licence is active.
            if (LizenzService.IsNettoZeitLizenzAktiviert())
            {
                Boolean boolNettAktiv;
                if (Boolean.TryParse(GetStandardEinstellung(KontextTyp.Global, "NettozeitAktiviert"), out boolNettAktiv))
                {
                    ge.IstNettoZeitGlobalAktiviert = boolNettAktiv;
                }
                else
                {
                    ge.IstNettoZeitGlobalAktiviert = null;
                }
            }
            else
            {
                ge.IstNettoZeitGlobalAktiviert = null;
            }
            return ge;
        }

        /// <summary>
        /// Erzeuge die Standardeinstellungen unter der Nutzung der bereits vorhanden gemeinsamen Einstellungen für abteilungsspezifische Einstellungen.
        /// </summary>
        /// <param name="gemeinsameEinstellungen">Gemeinsamen Einstellungen.</param>
        /// <returns>Eine Objekt mit den abeilungsspezifischen Standardeinstellungen. Dabei sind auch die gemeinsamen Einstellungen enthalten.</returns>
        private static AbteilungEinstellungen ErmittleStandardEinstellungenAbteilung(GemeinsamenEinstellungen gemeinsameEinstellungen)
        {
            AbteilungEinstellungen ae = new AbteilungEinstellungen(gemeinsameEinstellungen);

            // Department defaults add only the two recording fields. The net-time windows and
            // texts are filled only by ErmittleEinstellungen.
            ae.ZeiterfassungAktiv = Boolean.Parse(GetStandardEinstellung(KontextTyp.Abteilung, "ZeiterfassungAktiv"));
            if (!string.IsNullOrWhiteSpace(GetStandardEinstellung(KontextTyp.Abteilung, "ZeiterfassungAktivSeit")))
            {
                ae.ZeiterfassungAktivSeit = DateTimeOffset.ParseExact(GetStandardEinstellung(KontextTyp.Abteilung, "ZeiterfassungAktivSeit"), "u", CultureInfo.InvariantCulture);
            }
            else
            {
                ae.ZeiterfassungAktivSeit = null;
            }
            return ae;
        }

        /// <summary>
        /// Erzeuge die Standardeinstellungen unter der Nutzung der bereits vorhanden gemeinsamen Einstellungen für mitarbeiterspezifische Einstellungen.
        /// </summary>
        /// <param name="gemeinsameEinstellungen">Gemeinsamen Einstellungen.</param>
        /// <returns>Eine Objekt mit den mitarbeiterspezifischen Standardeinstellungen. Dabei sind auch die gemeinsamen Einstellungen enthalten.</returns>
        private static MitarbeiterEinstellungen ErmittleStandardEinstellungenMitarbeiter(GemeinsamenEinstellungen gemeinsameEinstellungen)
        {
            MitarbeiterEinstellungen me = new MitarbeiterEinstellungen(gemeinsameEinstellungen);

            // Each Boolean.Parse relies on a non-null default existing for KontextTyp.Mitarbeiter.
            // Removing one of those entries from GetStandardEinstellung would make this method
            // throw.
            me.Jugendlicher = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "Jugendlicher"));
            me.Mutter = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "Mutter"));
            me.Sozialversicherungspflicht = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "Sozialversicherungspflicht"));
            me.Mindestlohnpflicht = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "Mindestlohnpflicht"));
            me.ZeiterfassungAktiv = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "ZeiterfassungAktiv"));
            me.KeineZeitBuchungen = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "KeineZeitBuchungen"));
            me.KernArbeitszeit_MailSenden = Boolean.Parse(GetStandardEinstellung(KontextTyp.Mitarbeiter, "KernArbeitsZeitMailSenden"));
            // The employee default for ZeiterfassungAktivSeit is empty text, so the value is null.
            if (!string.IsNullOrWhiteSpace(GetStandardEinstellung(KontextTyp.Mitarbeiter, "ZeiterfassungAktivSeit")))
            {
                me.ZeiterfassungAktivSeit = DateTimeOffset.ParseExact(GetStandardEinstellung(KontextTyp.Mitarbeiter, "ZeiterfassungAktivSeit"), "u", CultureInfo.InvariantCulture);
            }
            else
            {
                me.ZeiterfassungAktivSeit = null;
            }
            return me;
        }
        #region DB-Methoden

        /// <summary>
        /// Stored settings are requested as valid at the start of the current local day, not at the
        /// current instant.
        /// </summary>
        public static StringHashMap GetEinstellungenFuerKontext(ulong kontextId, KontextTyp kontextTyp)
        {
            DateTimeOffset jetzt = DateTimeOffset.Now;
            // Example: 14:30:15.5 at +02:00 minus its time of day gives 00:00:00 at +02:00 on the
            // same date. Add keeps the current offset, so on a day when the offset changes,
            // midnight carries the offset of now rather than the offset that applied at midnight.
            DateTimeOffset heuteMitternacht = jetzt.Add(jetzt.TimeOfDay.Negate());
            return EinstellungenDB.GetEinstellungenFuerKontext(kontextId, kontextTyp, heuteMitternacht);
        }

        #endregion





        /// <summary>
        /// Returns default texts keyed by context type and setting name, using exact case-sensitive
        /// matches. An unknown pair returns null, which the Parse calls elsewhere reject. The text
        /// "null" is distinct from null: TryParse fails on it, and callers map that failure to a
        /// null switch.
        /// </summary>
        public static string GetStandardEinstellung(KontextTyp kontextTyp, string einstellung)
        {
            string ergebnis = null;
            if (kontextTyp == KontextTyp.Null)
            {
                if ("UeberstundenKontoMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenVerfall".Equals(einstellung))
                {
                    // This is formatted with the current culture. For the integer zero it is the
                    // digit 0.
                    ergebnis = (0).ToString();
                }
                else if ("MinusstundenVerrechnen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("UebergeordnetVerwenden".Equals(einstellung))
                {
                    // The text "null" is returned here on purpose: bool.TryParse rejects it, and
                    // callers then fall back to a null switch.
                    ergebnis = "null";
                }
                else if ("Ruestzeit".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("Kernarbeitszeit1Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit1Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenAuszahlen".Equals(einstellung))
                {
                    ergebnis = "false";
                }
            }
            else if (kontextTyp == KontextTyp.Global)
            {
                if ("ZeiterfassungAktiv".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ZeiterfassungAktivSeit".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("MaximallohnGeringfBesch".Equals(einstellung))
                {
                    // The number is formatted with the current culture, so the decimal separator
                    // in the returned text depends on the thread culture.
                    ergebnis = (450.0).ToString();
                }
                else if ("Mindestlohn".Equals(einstellung))
                {
                    // This is also formatted with the current culture. For example, a culture that
                    // uses a comma as decimal separator produces "8,84" rather than "8.84".
                    ergebnis = (8.84).ToString();
                }
                else if ("AktTagImSaldoBeruecksichtigen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("GleichTageImSaldoBeruecksichtigen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("UeberstundenKontoMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenVerfall".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("MinusstundenVerrechnen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("UebergeordnetVerwenden".Equals(einstellung))
                {
                    // This is the only context type whose UebergeordnetVerwenden default parses.
                    // It gives false, so a global context with no stored switches does no parent
                    // lookup.
                    ergebnis = "false";
                }
                else if ("Ruestzeit".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("Kernarbeitszeit1Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit1Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("BerechnungsverfAutomPausenabzug".Equals(einstellung))
                {
                    // This default exists only for Global. Department and employee fall through to
                    // null for this key.
                    ergebnis = (1).ToString();
                }
                else if ("NettozeitAktiviert".Equals(einstellung))
                {
                    // This text is never consulted by ErmittleEinstellungen, and when it is
                    // consulted by ErmittleStandardEinstellungenGlobal it fails TryParse and gives
                    // null.
                    ergebnis = "null";
                }
                else if ("ZuschlagAktiv".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ZuschlagAutoUmwandlung".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ShowBtnNewTimeTableEntry".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ZuschlagMitRuestzeit".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("ZuschlagMitVormonatssaldo".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("PredefinedAbsence".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("DoubleHolidaySurchargeOnWeekend".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("UeberstundenAuszahlen".Equals(einstellung))
                {
                    ergebnis = "false";
                }
            }
            else if (kontextTyp == KontextTyp.Abteilung)
            {
                if ("UeberstundenKontoMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenVerfall".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("MinusstundenVerrechnen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("UebergeordnetVerwenden".Equals(einstellung))
                {
                    // The department switch default fails TryParse, so a department with no stored
                    // switch keys inherits in the time-tracking path.
                    ergebnis = "null";
                }
                else if ("Ruestzeit".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("Kernarbeitszeit1Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit1Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Start".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kernarbeitszeit2Ende".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("ZeiterfassungAktiv".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ZeiterfassungAktivSeit".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_MO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_MO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_DI".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_DI".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_MI".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_MI".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_DO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_DO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_FR".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_FR".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_SA".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_SA".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitVon_SO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("NettozeitBis_SO".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("ShowBtnNewTimeTableEntry".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("PredefinedAbsence".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("UeberstundenAuszahlen".Equals(einstellung))
                {
                    ergebnis = "false";
                }
            }
            else if (kontextTyp == KontextTyp.Mitarbeiter)
            {
                if ("UeberstundenKontoMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenMax".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("UeberstundenVerfall".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("MinusstundenVerrechnen".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("UebergeordnetVerwenden".Equals(einstellung))
                {
                    // The employee switch default fails TryParse, so an employee with no stored
                    // switch keys inherits in the time-tracking path.
                    ergebnis = "null";
                }
                else if ("Jugendlicher".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("Mutter".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("Ruestzeit".Equals(einstellung))
                {
                    ergebnis = (0).ToString();
                }
                else if ("Sozialversicherungspflicht".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("Mindestlohnpflicht".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("LetzteNachtpruefung".Equals(einstellung))
                {
                    DateTimeOffset MinOffset = DateTimeOffset.MinValue;
                    // The "u" format converts to UTC and ends in Z. For MinValue, whose offset is
                    // zero, this gives the earliest representable instant as text.
                    ergebnis = MinOffset.ToString("u");
                }
                else if ("ZeiterfassungAktiv".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ZeiterfassungAktivSeit".Equals(einstellung))
                {
                    ergebnis = "";
                }
                else if ("Kleinstarbeitnehmer".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("KernArbeitsZeitMailSenden".Equals(einstellung))
                {
                    ergebnis = "true";
                }
                else if ("NettozeitAktiv".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("KeineZeitBuchungen".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("ShowBtnNewTimeTableEntry".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("PredefinedAbsence".Equals(einstellung))
                {
                    ergebnis = "false";
                }
                else if ("UeberstundenAuszahlen".Equals(einstellung))
                {
                    ergebnis = "false";
                }
            }

            // The result stays null when no branch matched, including for any key under
            // KontextTyp.Null other than the common ones listed above.
            return ergebnis;
        }

        public static bool LetzteNachtpruefungSpeichern(ulong MitarbeiterId, DateTimeOffset Zeitpunkt)
        {
            // The time is moved to the last millisecond of the same calendar day, keeping the
            // offset. For example, 14:05 on any day becomes 23:59:59.999 on that day.
            DateTimeOffset neuerZeitpunkt = new DateTimeOffset(Zeitpunkt.Year, Zeitpunkt.Month, Zeitpunkt.Day, 23, 59, 59, 999, Zeitpunkt.Offset);
            return EinstellungenDB.MitarbeiterEinstellungLetzteNachtpruefungSpeichern(MitarbeiterId, neuerZeitpunkt);
        }

        public static DateTimeOffset GetLetzteNachtpruefungFuerMitarbeiter(ulong MitarbeiterId)
        {
            // Pass-through. Unlike ErmittleEinstellungen, this reads the single value directly
            // through EinstellungenDB with no default text.
            return EinstellungenDB.GetMitarbeiterEinstellungLetzteNachtpruefung(MitarbeiterId);
        }

        public static List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuegeStandard(ulong kontextId, KontextTyp kontextTyp)
        {
            // Pass-through for the standard break rules of any context. The youth rules are
            // fetched by the method below.
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeStandard(kontextId, kontextTyp);
        }

        public static List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuegeJugendlichen(ulong kontextId, KontextTyp kontextTyp)
        {
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeJugendlichen(kontextId, kontextTyp);
        }

        /// <summary>
        /// This reads short-break definitions with no context argument, so they are one set for the
        /// whole installation.
        /// </summary>
        public static List<PausenabzugDefinition> ErmittleEinstellungKurzPausen()
        {
            return EinstellungenDB.ErmittleEinstellungKurzPausen();
        }


        public static bool EinstellungAutoPausenabzuegeStandardSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId, KontextTyp kontextTyp)
        {
            // The ID of the logged-in user is passed with the definitions, so it is resolved at
            // call time through MitarbeiterService.
            return EinstellungenDB.EinstellungAutoPausenabzuegeStandardSpeichern(paDefinitionen, kontextId, kontextTyp, MitarbeiterService.GetLoggedUser().ID);
        }

        public static bool EinstellungAutoPausenabzuegeJugendlicheSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId, KontextTyp kontextTyp)
        {
            // Same as the standard variant, but for the youth break table.
            return EinstellungenDB.EinstellungAutoPausenabzuegeJugendlicheSpeichern(paDefinitionen, kontextId, kontextTyp, MitarbeiterService.GetLoggedUser().ID);
        }

        public static bool EinstellungKurzPausenSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen)
        {
            // The short-break cache in SingletonBusinessFacade is deleted before the save and
            // regardless of whether the save succeeds.
            SingletonBusinessFacade.Instance.DeleteKurzPausenCache();
            return EinstellungenDB.EinstellungKurzPausenSpeichern(paDefinitionen, MitarbeiterService.GetLoggedUser().ID);
        }

        public static ObservableCollection<AutoWorktimeDefinition> ErmittleEinstellungAutoArbeitszeiten(ulong kontextId, KontextTyp kontextTyp)
        {
            // Pass-through. The result comes back as an ObservableCollection, while the matching
            // save method below takes a List.
            return EinstellungenDB.ErmittleEinstellungAutoArbeitszeiten(kontextId, kontextTyp);
        }

        internal static bool EinstellungAutoArbeitszeitenSpeichern(List<AutoWorktimeDefinition> awDefinitionen, ulong kontextId, KontextTyp kontextTyp)
        {
            // This is internal, unlike the other save methods, so it can only be called from
            // within this assembly.
            return EinstellungenDB.EinstellungAutoArbeitszeitenSpeichern(awDefinitionen, kontextId, kontextTyp);
        }

        #endregion

        #region ERMITTLE_EINSTELLUNGEN

        public static GlobaleEinstellungen ErmittleGlobaleEinstellungen()//genormt
        {
            // This uses the administration path, so no inheritance runs, and it reads the database
            // rather than GlobalCache. The cast holds because KontextTyp.Global creates
            // GlobaleEinstellungen.
            return (GlobaleEinstellungen)ErmittleEinstellungen(0, KontextTyp.Global, true, false);
        }

        public static MitarbeiterEinstellungen ErmittleMitarbeiterEinstellungen(ulong kontextid)
        {
            // This delegates to MitarbeiterService instead of calling ErmittleEinstellungen
            // directly, so any caching there applies.
            return MitarbeiterService.GetMitarbeiterEinstellungen(kontextid, false);
        }

        /// <summary>
        /// ACHTUNG: NUR für temp-Einstellungen, die NICHT aus der DB geholt werden.
        /// </summary>
        public static MitarbeiterEinstellungen ErmittleMitarbeiterEinstellungenForTemp(
            ulong mitarbeiterId, bool? SwitchAlgemeinEinstellungen, bool? SwitchUberstundenEinstellungen)
        {
            // fuerVerwaltung false and isTemp true: the given switches drive the parent and global
            // overlays, while all other keys still come from stored values and defaults.
            return (MitarbeiterEinstellungen)ErmittleEinstellungen(
                mitarbeiterId, KontextTyp.Mitarbeiter, false, true,
                SwitchAlgemeinEinstellungen, SwitchUberstundenEinstellungen);
        }
        #endregion


        #region SetGlobalParameter
        
        public static string GetGlobalParameter(String parametar, bool withCache = true)
        {
            // withCache is forwarded as given. By default, reads may be served from the
            // SQLResourcesDB cache.
            return SQLResourcesDB.GetGlobalParameter(parametar, withCache);
        }

        public static bool SetGlobalParameter(String key, String value)
        {
            // The old value is read with the cache enabled. It is used both for the unchanged
            // check and for the change log.
            var oldValue = GetGlobalParameter(key);

            // Ordinal string equality. An unchanged value, including null to null, returns true
            // without writing, syncing or logging.
            if (oldValue == value)
                return true;

            var returnValue = SQLResourcesDB.SetGlobalParameter(key, value);

            //einstellungen wurden geaendert.
            if (key == UM4GlobaleEinstellung.ChangeTimestampLA.ToString())
            {
                // The sync is triggered only for the key equal to the name of
                // UM4GlobaleEinstellung.ChangeTimestampLA. It runs whatever the write returned,
                // and uses the user from Facade.Instance.
                SyncManager.UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.Einstellungen, SubTyp = (int)SyncSubTyp.SYNC_UPDATE, UserId = 0 }, Facade.Instance.GetLoggedUser().ID);
            }

            // The change log records the key, new value, old value, machine name and logged user.
            // It is saved even when the write returned false.
            var log = new ChangeLog(ChangeLogTyp.Edit, ChangeLogProperty.Null, value, MitarbeiterService.GetLoggedUser().ID, System.Environment.MachineName, key);
            log.OldValue = oldValue;
            Facade.Instance.SaveChangeLog(log);

            // The return value is the SQLResourcesDB write result. The sync and log steps above do
            // not change it.
            return returnValue;
        }
        #endregion
    }
}
