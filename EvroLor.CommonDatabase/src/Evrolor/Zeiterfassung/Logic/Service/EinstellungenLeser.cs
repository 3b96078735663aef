/*
 * Turns the time-tracking settings stored as text for one context (global, department or employee)
 * into typed settings objects, and fills in the groups a level inherits from the levels above.
 * Every loader reads the values valid today through Lade, and reads the fields all levels share
 * through LeseGemeinsame. The small parsers below turn a missing or unreadable value into null or
 * into a given default. The two Wirksam methods first apply the global values for the switched
 * groups, then climb through Uebergeordnet to the department above only when a switch is left
 * null.
 */
using System;
using System.Globalization;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// Reads the time-tracking settings of a context from TimeSetting (as EinstellungenDB writes
    /// them: values as text, dates in format "u") and resolves what applies to an employee: each
    /// group of settings whose switch is null comes from the department above (up the tree to the
    /// global settings), true takes the global values, false the employee's own.
    /// </summary>
    internal static class EinstellungenLeser
    {
        public static GlobaleEinstellungen LadeGlobal()
        {
            StringHashMap werte = Lade(0, KontextTyp.Global);
            GlobaleEinstellungen e = new GlobaleEinstellungen();
            LeseGemeinsame(werte, e, false);
            // The global level has nothing above it, so both switches are fixed to false (own
            // values); LeseGemeinsame was told not to read them.
            e.SwitchAlgemeinEinstellungen = false;
            e.SwitchUberstundenEinstellungen = false;
            e.AktTagImSaldoBeruecksichtigen = Bool(werte, "AktTagImSaldoBeruecksichtigen", true);
            e.GleichTageImSaldoBeruecksichtigen = Bool(werte, "GleichTageImSaldoBeruecksichtigen", true);
            e.MaximallohnGeringfBeschaeftigung = Zahl(werte, "MaximallohnGeringfBesch");
            e.Mindestlohn = Zahl(werte, "Mindestlohn");
            // NullBool keeps "not set" apart from false, unlike the Bool calls with a default.
            e.IstNettoZeitGlobalAktiviert = NullBool(werte, "NettozeitAktiviert");
            e.MaxArtbeitZeit = Zahl(werte, "MaxArbeitsZeit");
            e.ZuschlagIsAktiv = Bool(werte, "ZuschlagAktiv", false);
            e.ZuschlagAutoUmwandlung = Bool(werte, "ZuschlagAutoUmwandlung", false);
            e.ZuschlagMitRuestzeit = Bool(werte, "ZuschlagMitRuestzeit", false);
            e.ZuschlagMitVormonatssaldo = Bool(werte, "ZuschlagMitVormonatssaldo", false);
            e.DoubleHolidaySurchargeOnWeekend = Bool(werte, "DoubleHolidaySurchargeOnWeekend", false);
            return e;
        }

        /// <summary>
        /// The department's own settings, as stored (not merged with the levels above).
        /// </summary>
        public static AbteilungEinstellungen LadeAbteilung(int abteilungId)
        {
            StringHashMap werte = Lade((ulong)abteilungId, KontextTyp.Abteilung);
            AbteilungEinstellungen e = new AbteilungEinstellungen();
            LeseGemeinsame(werte, e, true);
            e.PauseSettingsParent = NullBool(werte, "PauseSettingsParent");
            e.NettoZeitVon_MO = Zahl(werte, "NettozeitVon_MO");
            e.NettoZeitBis_MO = Zahl(werte, "NettozeitBis_MO");
            e.NettoZeitVon_DI = Zahl(werte, "NettozeitVon_DI");
            e.NettoZeitBis_DI = Zahl(werte, "NettozeitBis_DI");
            e.NettoZeitVon_MI = Zahl(werte, "NettozeitVon_MI");
            e.NettoZeitBis_MI = Zahl(werte, "NettozeitBis_MI");
            e.NettoZeitVon_DO = Zahl(werte, "NettozeitVon_DO");
            e.NettoZeitBis_DO = Zahl(werte, "NettozeitBis_DO");
            e.NettoZeitVon_FR = Zahl(werte, "NettozeitVon_FR");
            e.NettoZeitBis_FR = Zahl(werte, "NettozeitBis_FR");
            e.NettoZeitVon_SA = Zahl(werte, "NettozeitVon_SA");
            e.NettoZeitBis_SA = Zahl(werte, "NettozeitBis_SA");
            e.NettoZeitVon_SO = Zahl(werte, "NettozeitVon_SO");
            e.NettoZeitBis_SO = Zahl(werte, "NettozeitBis_SO");
            e.AnfangsZeitText = Text(werte, "AnfangsZeitText");
            e.EndeZeitText = Text(werte, "EndeZeitText");
            return e;
        }

        /// <summary>
        /// The department's settings as they apply: the groups it inherits are taken from the
        /// department above or from the global settings.
        /// </summary>
        public static AbteilungEinstellungen LadeAbteilungWirksam(int abteilungId, GlobaleEinstellungen global)
        {
            AbteilungEinstellungen e = LadeAbteilung(abteilungId);
            // The stored switches decide which groups take the global values here; a null switch
            // leaves its group for the step below.
            e.UeberschreibeGemeinsEinstellungenForGlobal(global, e.SwitchAlgemeinEinstellungen, e.SwitchUberstundenEinstellungen);
            // The department above is only loaded when at least one group inherits; since
            // Uebergeordnet calls back into this method, each inheriting level costs one more read
            // on the way up the tree.
            if (!e.SwitchAlgemeinEinstellungen.HasValue || !e.SwitchUberstundenEinstellungen.HasValue)
            {
                e.UeberschreibeGemeinsEinstellungen(Uebergeordnet(abteilungId, global), e.SwitchAlgemeinEinstellungen, e.SwitchUberstundenEinstellungen);
            }
            // The pause-deduction method is outside the switched groups: if the department stores
            // none, it takes the global value directly, not the parent department's.
            if (!e.BerechnungsverfAutomPausenabzug.HasValue)
            {
                e.BerechnungsverfAutomPausenabzug = global.BerechnungsverfAutomPausenabzug;
            }
            return e;
        }

        /// <summary>
        /// The employee's settings as they apply (merged with the department and global levels).
        /// </summary>
        public static MitarbeiterEinstellungen LadeMitarbeiterWirksam(ulong mitarbeiterId, int abteilungId, GlobaleEinstellungen global)
        {
            StringHashMap werte = Lade(mitarbeiterId, KontextTyp.Mitarbeiter);
            MitarbeiterEinstellungen e = new MitarbeiterEinstellungen();
            LeseGemeinsame(werte, e, true);
            e.PauseSettingsParent = NullBool(werte, "PauseSettingsParent");
            e.Jugendlicher = Bool(werte, "Jugendlicher", false);
            e.Mutter = Bool(werte, "Mutter", false);
            e.Sozialversicherungspflicht = Bool(werte, "Sozialversicherungspflicht", false);
            e.Mindestlohnpflicht = Bool(werte, "Mindestlohnpflicht", false);
            e.Kleinstarbeitnehmer = Bool(werte, "Kleinstarbeitnehmer", false);
            e.KeineZeitBuchungen = Bool(werte, "KeineZeitBuchungen", false);
            e.KernArbeitszeit_MailSenden = Bool(werte, "KernArbeitsZeitMailSenden", false);
            e.NettoZeitAktiv = Bool(werte, "NettozeitAktiv", false);
            e.ZuschlagAktivMA = NullBool(werte, "ZuschlagAktivMA");

            // The employee's switches work the same way as a department's; a null group is then
            // taken from the department as it applies.
            e.UeberschreibeGemeinsEinstellungenForGlobal(global, e.SwitchAlgemeinEinstellungen, e.SwitchUberstundenEinstellungen);
            if (!e.SwitchAlgemeinEinstellungen.HasValue || !e.SwitchUberstundenEinstellungen.HasValue)
            {
                // An abteilungId of 0 or less means no department, so the global settings are the
                // level above. The cast gives both branches of the conditional the common base
                // type.
                GemeinsamenEinstellungen abteilung = abteilungId > 0 ? (GemeinsamenEinstellungen)LadeAbteilungWirksam(abteilungId, global) : global;
                e.UeberschreibeGemeinsEinstellungen(abteilung, e.SwitchAlgemeinEinstellungen, e.SwitchUberstundenEinstellungen);
            }
            if (!e.BerechnungsverfAutomPausenabzug.HasValue)
            {
                // This fallback is the department's applying value, which itself falls back to the
                // global one. LadeAbteilungWirksam is called again here, so the department is read
                // a second time.
                e.BerechnungsverfAutomPausenabzug = abteilungId > 0 ? LadeAbteilungWirksam(abteilungId, global).BerechnungsverfAutomPausenabzug : global.BerechnungsverfAutomPausenabzug;
            }
            return e;
        }

        /// <summary>
        /// The applying settings of the department above the given one (the global ones at the
        /// top of the tree).
        /// </summary>
        private static GemeinsamenEinstellungen Uebergeordnet(int abteilungId, GlobaleEinstellungen global)
        {
            // The climb ends at the global settings when there is no parent (0 or less) or a
            // department names itself as its parent, which would otherwise recurse forever.
            int parentId = abteilungId > 0 ? AbteilungDB.GetParentOrganisationalUnitID(abteilungId) : 0;
            if (parentId <= 0 || parentId == abteilungId)
            {
                return global;
            }
            return LadeAbteilungWirksam(parentId, global);
        }

        /// <summary>
        /// The settings stored for the context that apply today.
        /// </summary>
        private static StringHashMap Lade(ulong kontextId, KontextTyp kontextTyp)
        {
            DateTimeOffset jetzt = DateTimeOffset.Now;
            // Subtracting the time of day gives midnight today at the same offset, so the values
            // valid for today's date are read. Example: 14:30 +01:00 becomes 00:00 +01:00 on the
            // same day.
            return EinstellungenDB.GetEinstellungenFuerKontext(kontextId, kontextTyp, jetzt.Add(jetzt.TimeOfDay.Negate()));
        }

        private static void LeseGemeinsame(StringHashMap werte, AbstractEinstellungen e, bool mitSchaltern)
        {
            if (mitSchaltern)
            {
                // Each group's switch is read on its own, with the older shared key as the
                // fallback in Schalter.
                e.SwitchAlgemeinEinstellungen = Schalter(werte, "UebergeordnetAlgemein");
                e.SwitchUberstundenEinstellungen = Schalter(werte, "UebergeordnetUberstunden");
            }
            e.ZeiterfassungAktiv = Bool(werte, "ZeiterfassungAktiv", false);
            e.ZeiterfassungAktivSeit = Datum(werte, "ZeiterfassungAktivSeit");
            // A missing value counts as 0, and the cast drops any fraction, so 7.9 becomes 7.
            e.Ruestzeit = (int)(Zahl(werte, "Ruestzeit") ?? 0);
            e.Kernarbeitszeit1Von = Zahl(werte, "Kernarbeitszeit1Start");
            e.Kernarbeitszeit1Bis = Zahl(werte, "Kernarbeitszeit1Ende");
            e.Kernarbeitszeit2Von = Zahl(werte, "Kernarbeitszeit2Start");
            e.Kernarbeitszeit2Bis = Zahl(werte, "Kernarbeitszeit2Ende");
            e.ShowBtnNewTimeTableEntry = Bool(werte, "ShowBtnNewTimeTableEntry", false);
            e.PredefinedAbsence = Bool(werte, "PredefinedAbsence", false);
            e.UeberstundenkontoMax = Zahl(werte, "UeberstundenKontoMax");
            e.UeberstundenMonatMax = Zahl(werte, "UeberstundenMax");
            e.UeberstundenVerfall = Zahl(werte, "UeberstundenVerfall") ?? 0;
            e.MinusstundenVerrechnen = Bool(werte, "MinusstundenVerrechnen", true);
            e.UeberstundenAuszahlen = Bool(werte, "UeberstundenAuszahlen", false);
            double? verfahren = Zahl(werte, "BerechnungsverfAutomPausenabzug");
            // A missing value stays null so that the Wirksam methods can fill it from above; "2"
            // gives 2 and "2.7" gives 2.
            e.BerechnungsverfAutomPausenabzug = verfahren.HasValue ? (int?)(int)verfahren.Value : null;
        }

        /// <summary>
        /// A switch from its own key; without it, from the older key that covers both groups
        /// (true inherits, false keeps the own values).
        /// </summary>
        private static bool? Schalter(StringHashMap werte, string key)
        {
            if (werte.ContainsKey(key))
            {
                return NullBool(werte, key);
            }
            // Only an explicit false on the older key keeps the own values. True, a blank value or
            // a missing key all give null, which inherits from above.
            return NullBool(werte, "UebergeordnetVerwenden") == false ? false : (bool?)null;
        }

        private static string Text(StringHashMap werte, string key)
        {
            object wert = werte.Value(key);
            // A missing key and a database null both come out as null, so every parser below
            // treats them the same.
            return wert == null || wert == DBNull.Value ? null : wert.ToString();
        }

        private static bool Bool(StringHashMap werte, string key, bool standard)
        {
            return NullBool(werte, key) ?? standard;
        }

        private static bool? NullBool(StringHashMap werte, string key)
        {
            bool b;
            // bool.TryParse accepts "True" or "false" in any case; anything else, including null,
            // gives null, and Bool then uses its default.
            return bool.TryParse(Text(werte, key), out b) ? b : (bool?)null;
        }

        /// <summary>
        /// A number as EinstellungenDB writes it (ToString in the current culture); blank is none.
        /// </summary>
        private static double? Zahl(StringHashMap werte, string key)
        {
            double d;
            string text = Text(werte, key);
            // A blank text is treated as not set rather than as an error.
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // The current culture is tried first, because that is how the values are written; the
            // invariant culture catches values written elsewhere. In a German culture "7,5" parses
            // as 7.5. "7.5" fails there because NumberStyles.Float allows no group separators, and
            // the invariant attempt then reads it as 7.5.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out d)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            // Text that neither culture can read counts as not set.
            return null;
        }

        private static DateTimeOffset? Datum(StringHashMap werte, string key)
        {
            DateTimeOffset d;
            string text = Text(werte, key);
            // Format "u" expects a value such as "yyyy-MM-dd HH:mm:ssZ". Any other text, or a
            // blank one, gives null.
            if (!string.IsNullOrWhiteSpace(text)
                && DateTimeOffset.TryParseExact(text, "u", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d))
            {
                // "u" writes the value in UTC; back in local time it is the moment as entered.
                return d.ToLocalTime();
            }
            return null;
        }
    }
}
