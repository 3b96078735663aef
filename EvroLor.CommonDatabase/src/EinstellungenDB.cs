/*
 * Saves and reads time-tracking settings at three levels (global, department and employee) as
 * string key/value rows in TimeSetting. It also handles two list-shaped kinds of definition:
 * automatic break deductions in TimeSettingAutoPausen and automatic work-start times in
 * TimeSettingAutoWorktime. The typed save methods turn each property into a string and pass it to
 * EinstellungSpeichern. That method reads the values valid at the start of today through
 * GetEinstellungenFuerKontext and writes a change-log entry plus an update or insert only when the
 * value is missing or differs. List definitions are saved by loading the stored rows, splitting
 * the caller's list by id into inserts, updates and soft deletes, and writing all three in one
 * transaction. Each database access opens its own SqlConnection from the shared connection string;
 * database errors are logged and rethrown as the project's exception types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils.ChangeLog;
using System.Collections.ObjectModel;
using Evrolor.Common;
using Evrolor.Common.Core.Zeiterfassung;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace Evrolor.CommonDatabase
{
    /// <summary>
    /// Holds only static members, so it keeps no state between calls; every value lives in the
    /// database. From BaseDB it uses the command timeout SQL_COMMAND_TIME_OUT and the
    /// AddTrackingDataInsert/AddTrackingDataUpdate helpers that fill the creator and changer
    /// columns.
    /// </summary>
    public class EinstellungenDB : BaseDB  
    		
    {
        #region Konstanten

        public const string SQL_SELECT_EINSTELLUNGEN_FUER_KONTEXT = "SELECT kontextTypID, kontextID, setting, value, gueltigVon FROM TimeSetting WHERE kontextID = @KONTEXT_ID AND kontextTypID = @KONTEXT_TYP_ID AND gueltigVon <= @GUELTIG_AM ORDER BY gueltigVon DESC ";
        public const string SQL_SELECT_INSERT_EINSTELLUNG_FUER_KONTEXT = "INSERT INTO TimeSetting (kontextTypID, kontextID, setting, value, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm, gueltigVon) VALUES (@KONTEXT_TYP_ID, @KONTEXT_ID, @SETTING, @VALUE, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM, @GUELTIG_VON)";
        /// <summary>
        /// Matches on context type, context id and setting name only, with no gueltigVon condition,
        /// so one call rewrites the value of every stored row of that setting in that context.
        /// </summary>
        public const string SQL_SELECT_UPDATE_EINSTELLUNG_FUER_KONTEXT = "UPDATE TimeSetting SET value = @VALUE, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE kontextTypID = @KONTEXT_TYP_ID AND kontextID = @KONTEXT_ID AND setting = @SETTING";

        /// <summary>
        /// Loads the break-deduction steps of one group and context, skipping soft-deleted rows,
        /// oldest gueltigVon first. azVon, azBis and pausendauer are stored as TimeSpan tick counts
        /// in bigint columns.
        /// </summary>
        public const string SQL_SELECT_ALL_PAUSENABZUEGE                = "SELECT * FROM TimeSettingAutoPausen WHERE deleted = 0 AND gruppe = @GRUPPE_ID AND kontextTypID = @KONTEXTTYP_ID AND kontextID = @KONTEXT_ID ORDER BY gueltigVon ASC";
        /// <summary>
        /// Deletion is soft: the row stays and only deleted = 1 plus the change tracking is
        /// written, so the select statements must keep filtering on deleted = 0.
        /// </summary>
        public const string SQL_PAUSENABZUG_DEF_LOESCHEN                = "UPDATE TimeSettingAutoPausen SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";
        public const string SQL_PAUSENABZUG_DEF_AENDERN                 = "UPDATE TimeSettingAutoPausen SET azVon = @VON, azBis = @BIS, pausendauer = @PAUSENDAUER, gueltigVon = @GUELTIG_VON, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";
        /// <summary>
        /// The trailing SELECT SCOPE_IDENTITY() makes the statement return the id of the new row,
        /// which the save method reads with ExecuteScalar.
        /// </summary>
        public const string SQL_PAUSENABZUG_DEF_INSERT                  = "INSERT INTO TimeSettingAutoPausen (kontextTypID, kontextID, gruppe, azVon, azBis, pausendauer, gueltigVon, deleted, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@KONTEXT_TYP_ID, @KONTEXT_ID, @GRUPPE, @VON, @BIS, @PAUSENDAUER, @GUELTIG_VON, 0, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM);SELECT SCOPE_IDENTITY()";
        /// <summary>
        /// Same filter as the list query plus gueltigVon on or before the given day, newest first,
        /// so a scan of the result meets the most recent valid step first.
        /// </summary>
        public const string SQL_SELECT_PAUSENABZUG = "SELECT * FROM TimeSettingAutoPausen WHERE deleted = 0 AND gruppe = @GRUPPE_ID AND kontextTypID = @KONTEXTTYP_ID AND kontextID = @KONTEXT_ID AND gueltigVon <= @GUELTIG_AM ORDER BY gueltigVon DESC";

        /// <summary>
        /// Loads the automatic work-start definitions of one context, oldest gueltigVon first; von
        /// is a SQL time column read back as a TimeSpan.
        /// </summary>
        public const string SQL_SELECT_ALL_EINSTELLUNG_AUTOWORK         = "SELECT * FROM TimeSettingAutoWorktime WHERE deleted = 0 AND kontextTypID = @KONTEXTTYP_ID AND kontextID = @KONTEXT_ID ORDER BY gueltigVon ASC";
        public const string SQL_AUTOWORK_DEF_LOESCHEN                   = "UPDATE TimeSettingAutoWorktime SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";
        /// <summary>
        /// Changes only the start time and validity date of an existing definition, identified by
        /// its id.
        /// </summary>
        public const string SQL_AUTOWORK_DEF_AENDERN                    = "UPDATE TimeSettingAutoWorktime SET von = @VON, gueltigVon = @GUELTIG_VON, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";
        /// <summary>
        /// Unlike the break-deduction insert, this returns no new id, so inserted definitions keep
        /// whatever id the caller gave them.
        /// </summary>
        public const string SQL_AUTOWORK_DEF_INSERT                     = "INSERT INTO TimeSettingAutoWorktime (kontextTypID, kontextID, von, gueltigVon, deleted, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@KONTEXT_TYP_ID, @KONTEXT_ID, @VON, @GUELTIG_VON, 0, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        #endregion


        #region language
        /// <summary>
        /// AM language setzen.
        /// </summary>
        /// <param name="lcid">LCID des Client Betriebssystems</param>
        public static void SetAMLanguage(int lcid)
        {
            // Builds the culture for the client's LCID; an LCID unknown to .NET throws here before
            // any state is changed.
            CultureInfo ci = new CultureInfo(lcid);
            // Takes the two-letter prefix of the culture name, e.g. LCID 1031 gives "de-DE" and so
            // "de".
            string lang = ci.Name.Substring(0, 2).ToLower();
            // Stores the code on the shared singleton, so the language is changed process-wide,
            // not per caller.
            SingletoneUM.Instance.am.Language = lang;
        }
        #endregion
        #region globale Einstellungen

        /// <summary>
        /// Einstellungen für globale Ebene speichern.
        /// </summary>
        /// <param name="einstellungen">Einstellungen, die geändert wurden, alle anderen sind auf null</param>
        /// <returns>Speicherung erfoglt oder nicht</returns>

        public static bool GlobaleEinstellungenSpeichern(GlobaleEinstellungen einstellungen)
        {
            // Global settings are always stored under context id 0 with KontextTyp.Global.
            ulong kontextId = 0;
            KontextTyp kontextTyp = KontextTyp.Global;
            // Both switch flags are forced to false on the caller's object, so the shared helper
            // writes every general and overtime key for the global level. The caller's object is
            // left with both flags false.
            einstellungen.SwitchAlgemeinEinstellungen = false;
            einstellungen.SwitchUberstundenEinstellungen = false;
            // The shared helper writes the common keys first. Keys written again below, such as
            // ZeiterfassungAktiv, are compared with the stored value and cause no second database
            // write when nothing differs.
            GemeinsamenEinstellungenSpeichern(kontextId, kontextTyp, einstellungen);

            // Each call below reads the context's stored settings again, so saving the global
            // block costs one select per key plus one write per changed key.
            EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktiv", einstellungen.ZeiterfassungAktiv.ToString());
            if (einstellungen.ZeiterfassungAktivSeit != null)
            {
                // The "u" format writes the universal sortable form, e.g. "yyyy-MM-dd HH:mm:ssZ",
                // which DateTimeOffset.Parse reads back on load.
                EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", einstellungen.ZeiterfassungAktivSeit.Value.ToString("u"));
            }
            else
            {
                // A missing value is stored as an empty string rather than deleted, so an existing
                // row is overwritten with "" and the key stays present.
                EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", "");
            }
            if (einstellungen.MaximallohnGeringfBeschaeftigung != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "MaximallohnGeringfBesch", einstellungen.MaximallohnGeringfBeschaeftigung.Value.ToString());
            }
            else
            {
                EinstellungSpeichern(kontextId, kontextTyp, "MaximallohnGeringfBesch", "");
            }
            if (einstellungen.Mindestlohn != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "Mindestlohn", einstellungen.Mindestlohn.Value.ToString());
            }
            else
            {
                EinstellungSpeichern(kontextId, kontextTyp, "Mindestlohn", "");
            }
            if (einstellungen.BerechnungsverfAutomPausenabzug != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "BerechnungsverfAutomPausenabzug", einstellungen.BerechnungsverfAutomPausenabzug.Value.ToString());
            }
            else
            {
                EinstellungSpeichern(kontextId, kontextTyp, "BerechnungsverfAutomPausenabzug", "");
            }
            // Boolean properties are stored through ToString, giving "True" or "False", and the
            // change check compares these strings exactly.
            EinstellungSpeichern(kontextId, kontextTyp, "AktTagImSaldoBeruecksichtigen", einstellungen.AktTagImSaldoBeruecksichtigen.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "GleichTageImSaldoBeruecksichtigen", einstellungen.GleichTageImSaldoBeruecksichtigen.ToString());

            EinstellungSpeichern(kontextId, kontextTyp, "ZuschlagAktiv", einstellungen.ZuschlagIsAktiv.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "ZuschlagAutoUmwandlung", einstellungen.ZuschlagAutoUmwandlung.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "ZuschlagMitRuestzeit", einstellungen.ZuschlagMitRuestzeit.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "ZuschlagMitVormonatssaldo", einstellungen.ZuschlagMitVormonatssaldo.ToString());

            EinstellungSpeichern(kontextId, kontextTyp, "DoubleHolidaySurchargeOnWeekend", einstellungen.DoubleHolidaySurchargeOnWeekend.ToString());
            // Unlike the other nullable values, a null here writes nothing, so the previously
            // stored NettozeitAktiviert value stays in force.
            if (einstellungen.IstNettoZeitGlobalAktiviert != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "NettozeitAktiviert", einstellungen.IstNettoZeitGlobalAktiviert.Value.ToString());
            }
            // A null maximum working time is stored as "0", not as an empty string.
            if (einstellungen.MaxArtbeitZeit != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "MaxArbeitsZeit", einstellungen.MaxArtbeitZeit.Value.ToString());
            }
            else
            {
                // 0.ToString() yields "0" in every culture, so this stored value does not depend
                // on the thread culture.
                EinstellungSpeichern(kontextId, kontextTyp, "MaxArbeitsZeit", 0.ToString());
            }
            // ShowBtnNewTimeTableEntry and PredefinedAbsence were already written by the shared
            // helper; these calls find equal values and write nothing more.
            EinstellungSpeichern(kontextId, kontextTyp, "ShowBtnNewTimeTableEntry", einstellungen.ShowBtnNewTimeTableEntry.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "PredefinedAbsence", einstellungen.PredefinedAbsence.ToString());
            // Always returns true; a database failure surfaces as an exception from the inner
            // calls, not as false.
            return true;
        }

        #endregion

        #region Abteilung Einstellungen

        /// <summary>
        /// Einstellungen für Abteilung Ebene speichern.
        /// </summary>
        /// <param name="einstellungen">Einstellungen, die geändert wurden, alle anderen sind auf null</param>
        /// <param name="abteilung">Abteilung, die Einstellungen eingestellt bekommt</param>
        /// <returns>Speicherung erfoglt oder nicht</returns>
        public static bool AbteilungEinstellungenSpeichern(AbteilungEinstellungen einstellungen, Abteilung abteilung)
        {
            // The department id is cast to ulong to serve as the context id; the common keys
            // honour the department's switch flags.
            GemeinsamenEinstellungenSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, einstellungen);

            // Net time windows are stored as one From/To pair per weekday, keyed with the German
            // day abbreviations MO to SO.
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_MO", einstellungen.NettoZeitVon_MO.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_MO", einstellungen.NettoZeitBis_MO.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_DI", einstellungen.NettoZeitVon_DI.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_DI", einstellungen.NettoZeitBis_DI.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_MI", einstellungen.NettoZeitVon_MI.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_MI", einstellungen.NettoZeitBis_MI.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_DO", einstellungen.NettoZeitVon_DO.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_DO", einstellungen.NettoZeitBis_DO.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_FR", einstellungen.NettoZeitVon_FR.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_FR", einstellungen.NettoZeitBis_FR.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_SA", einstellungen.NettoZeitVon_SA.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_SA", einstellungen.NettoZeitBis_SA.ToString());

            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitVon_SO", einstellungen.NettoZeitVon_SO.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "NettozeitBis_SO", einstellungen.NettoZeitBis_SO.ToString());

            // These values are converted with ToString without a null check, so a null property
            // throws here after the earlier keys have already been saved.
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "AnfangsZeitText", einstellungen.AnfangsZeitText.ToString());
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "EndeZeitText", einstellungen.EndeZeitText.ToString());
            // PauseSettingsParent is stored at department level as well as at employee level, each
            // under its own context.
            EinstellungSpeichern((ulong)abteilung.ID, KontextTyp.Abteilung, "PauseSettingsParent", einstellungen.PauseSettingsParent.ToString());

            // Always returns true; each key was saved or skipped on its own, with no transaction
            // around the set.
            return true;
        }

        #endregion

        #region Mitarbeiter Einstellungen

        /// <summary>
        /// Einstellungen für Mitarbeiter Ebene speichern.
        /// </summary>
        /// <param name="einstellungen">Einstellungen, die geändert wurden, alle anderen sind auf null</param>
        /// <param name="mitarbeiter">Mitarbeiter, die Einstellungen eingestellt bekommt</param>
        /// <returns>Speicherung erfoglt oder nicht</returns>
        public static bool MitarbeiterEinstellungenSpeichern(MitarbeiterEinstellungen einstellungen, Mitarbeiter mitarbeiter)
        {
            // Employee settings use the employee's id directly as context id with
            // KontextTyp.Mitarbeiter.
            GemeinsamenEinstellungenSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, einstellungen);
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "Jugendlicher", einstellungen.Jugendlicher.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "Mutter", einstellungen.Mutter.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "Sozialversicherungspflicht", einstellungen.Sozialversicherungspflicht.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "Mindestlohnpflicht", einstellungen.Mindestlohnpflicht.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "Kleinstarbeitnehmer", einstellungen.Kleinstarbeitnehmer.ToString());

            // NettozeitAktiv here is the per-employee flag; the global level uses the separate key
            // NettozeitAktiviert.
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "NettozeitAktiv", einstellungen.NettoZeitAktiv.ToString());

            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "KeineZeitBuchungen", einstellungen.KeineZeitBuchungen.ToString());
            // Its name contains "kern", so a change to this key also triggers the employee sync
            // call in EinstellungSpeichern.
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "KernArbeitsZeitMailSenden", einstellungen.KernArbeitszeit_MailSenden.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "PauseSettingsParent", einstellungen.PauseSettingsParent.ToString());
            EinstellungSpeichern(mitarbeiter.ID, KontextTyp.Mitarbeiter, "ZuschlagAktivMA", einstellungen.ZuschlagAktivMA.ToString());

            // Always returns true; see the global save method for how failures surface.
            return true;
        }

        /// <summary>
        /// Nachtprüfung wurde für einen Mitarbeiter zu einem bestimmten Zeitpunkt ausgeführt
        /// </summary>
        /// <param name="MitarbeiterId">Mitarbeiter-ID</param>
        /// <param name="Zeitpunkt">Zeitpunkt</param>
        /// <returns></returns>
        public static bool MitarbeiterEinstellungLetzteNachtpruefungSpeichern(ulong MitarbeiterId, DateTimeOffset Zeitpunkt)
        {
            // The "u" format converts the offset value to UTC before formatting, so the stored
            // text carries no local offset.
            return EinstellungSpeichern(MitarbeiterId, KontextTyp.Mitarbeiter, "LetzteNachtpruefung", Zeitpunkt.ToString("u"));
        }

        /// <summary>
        /// Zeitpunkt der Datenbank-Speicherung zurückgeben, wann die Nachtprüfung für einen Mitarbeiter ausgeführt wurde.
        /// </summary>
        /// <param name="MitarbeiterId">Mitarbeiter-ID</param>
        /// <returns>Zeitstempel oder, wenn noch nicht ausgeführt, Zeitstempel für den 0. Tag, 0. Monat, 0. Jahr. Der Zeitstempel liegt als lokale Zeit vor, nicht in UTC</returns>
        public static DateTimeOffset GetMitarbeiterEinstellungLetzteNachtpruefung(ulong MitarbeiterId)
        {
            // MinValue is the result when the key has never been saved for this employee.
            DateTimeOffset LetzteNachtpruefung = DateTimeOffset.MinValue;
            // The current moment is used as the validity date, so every stored row up to now is
            // visible.
            StringHashMap Einstellungen = GetEinstellungenFuerKontext(MitarbeiterId, KontextTyp.Mitarbeiter, DateTimeOffset.Now);
            if (Einstellungen.ContainsKey("LetzteNachtpruefung"))
            {
                // The stored value is cast to string; the parsed instant is UTC because of the "u"
                // format used when saving.
                LetzteNachtpruefung = DateTimeOffset.Parse((string)Einstellungen.Value("LetzteNachtpruefung"));
                // Converts the parsed UTC instant to the server's local time, so the result is
                // local time, as the summary promises. Result is MinValue when the key was never saved.
                LetzteNachtpruefung = LetzteNachtpruefung.ToLocalTime();
            }
            return LetzteNachtpruefung;
        }

        #endregion

        #region gemeinsame Einstellungen

        /// <summary>
        /// Writes only the time-tracking activity, its start date and the two switch flags,
        /// whatever the flags say, unlike the fuller helper below.
        /// </summary>
        public static void GemeinsamenEinstellungenSpeichernGrundeinstellungen(ulong kontextId, KontextTyp kontextTyp, AbstractEinstellungen einstellungen)
        {
            // Each key goes through EinstellungSpeichern, so unchanged values cause only a read.
            EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktiv", einstellungen.ZeiterfassungAktiv.ToString());
            if (einstellungen.ZeiterfassungAktivSeit != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", einstellungen.ZeiterfassungAktivSeit.Value.ToString("u"));
            }
            else
            {
                EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", "");
            }

            // The switch flags are saved as "True"/"False" under UebergeordnetAlgemein and
            // UebergeordnetUberstunden.
            EinstellungSpeichern(kontextId, kontextTyp, "UebergeordnetAlgemein", einstellungen.SwitchAlgemeinEinstellungen.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "UebergeordnetUberstunden", einstellungen.SwitchUberstundenEinstellungen.ToString());
        }

        /// <summary>
        /// Writes the keys shared by all three levels. A section is written only when its switch
        /// flag is false; with the flag true its stored keys are left as they are.
        /// </summary>
        private static void GemeinsamenEinstellungenSpeichern(ulong kontextId, KontextTyp kontextTyp, AbstractEinstellungen einstellungen)
        {
            // When SwitchAlgemeinEinstellungen is true, none of the general keys (activity, set-up
            // time, core hours, button and absence options) are touched.
            if (einstellungen.SwitchAlgemeinEinstellungen == false)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktiv", einstellungen.ZeiterfassungAktiv.ToString());
                if (einstellungen.ZeiterfassungAktivSeit != null)
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", einstellungen.ZeiterfassungAktivSeit.Value.ToString("u"));
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "ZeiterfassungAktivSeit", "");
                }
                // Ruestzeit is written with ToString without a null check.
                EinstellungSpeichern(kontextId, kontextTyp, "Ruestzeit", einstellungen.Ruestzeit.ToString());
                // Each core-hour bound is stored as its ToString text, or as "" when unset, so the
                // key always exists after a save of this section.
                if (einstellungen.Kernarbeitszeit1Von != null)
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit1Start", einstellungen.Kernarbeitszeit1Von.Value.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit1Start", "");
                }
                if (einstellungen.Kernarbeitszeit1Bis != null)
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit1Ende", einstellungen.Kernarbeitszeit1Bis.Value.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit1Ende", "");
                }
                if (einstellungen.Kernarbeitszeit2Von != null)
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit2Start", einstellungen.Kernarbeitszeit2Von.Value.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit2Start", "");
                }
                if (einstellungen.Kernarbeitszeit2Bis != null)
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit2Ende", einstellungen.Kernarbeitszeit2Bis.Value.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "Kernarbeitszeit2Ende", "");
                }

                // These two keys are also written by the global save; at department and employee
                // level they are only saved through this section.
                EinstellungSpeichern(kontextId, kontextTyp, "ShowBtnNewTimeTableEntry", einstellungen.ShowBtnNewTimeTableEntry.ToString());
                EinstellungSpeichern(kontextId, kontextTyp, "PredefinedAbsence", einstellungen.PredefinedAbsence.ToString());
            }

            // When SwitchUberstundenEinstellungen is true, none of the overtime keys are written.
            if (einstellungen.SwitchUberstundenEinstellungen == false)
            {
                // A null limit is stored as "", keeping the key present but empty.
                if (einstellungen.UeberstundenkontoMax != null)
                {
                    // Rounded to two decimals before saving, e.g. 10.126 becomes 10.13. The number
                    // is formatted with the current thread culture, so the decimal separator
                    // follows that culture.
                    var val = Math.Round((double)einstellungen.UeberstundenkontoMax, 2);
                    EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenKontoMax", val.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenKontoMax", "");
                }
                if (einstellungen.UeberstundenMonatMax != null)
                {
                    var val = Math.Round((double)einstellungen.UeberstundenMonatMax, 2);
                    EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenMax", val.ToString());
                }
                else
                {
                    EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenMax", "");
                }
                // Unlike the two limits above, a null expiry value writes nothing, so the
                // previously stored value is kept.
                if (einstellungen.UeberstundenVerfall != null)
                {
                    var valVerfall = Math.Round((double)einstellungen.UeberstundenVerfall, 2);
                    EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenVerfall", valVerfall.ToString());
                }

                EinstellungSpeichern(kontextId, kontextTyp, "MinusstundenVerrechnen", einstellungen.MinusstundenVerrechnen.ToString());
                EinstellungSpeichern(kontextId, kontextTyp, "UeberstundenAuszahlen", einstellungen.UeberstundenAuszahlen.ToString());
            }

            // This key is written at every level regardless of both switch flags.
            if (einstellungen.BerechnungsverfAutomPausenabzug != null)
            {
                EinstellungSpeichern(kontextId, kontextTyp, "BerechnungsverfAutomPausenabzug", einstellungen.BerechnungsverfAutomPausenabzug.Value.ToString());
            }
            else
            {
                EinstellungSpeichern(kontextId, kontextTyp, "BerechnungsverfAutomPausenabzug", "");
            }

            // The flags are saved last, after the sections they control, so the stored flags match
            // what this call wrote.
            EinstellungSpeichern(kontextId, kontextTyp, "UebergeordnetAlgemein", einstellungen.SwitchAlgemeinEinstellungen.ToString());
            EinstellungSpeichern(kontextId, kontextTyp, "UebergeordnetUberstunden", einstellungen.SwitchUberstundenEinstellungen.ToString());
        }

        #endregion

        #region Einstellung hinzufügen

        /// <summary>
        /// Einstellung speichern
        /// </summary>
        /// <param name="kontextId">für welche Kontext die Einstellung gespeichert werden soll</param>
        /// <param name="kontextTyp">welcher Kontexttyp es ist</param>
        /// <param name="einstellung">welche Einstellung zu setzen ist</param>
        /// <param name="value">Wert der Einstellung</param>
        /// <returns>Speicherung erfolgt oder nicht</returns>
        public static bool EinstellungSpeichern(ulong kontextId, KontextTyp kontextTyp, string einstellung, string value)
        {
            // Settings are read and new rows are stamped as valid from the start of the current
            // day, not from the current moment.
            DateTimeOffset gueltigAm = DateTimeOffset.Now;
            // Subtracting the time of day keeps the date and offset, e.g. 14:30 becomes 00:00 of
            // the same day.
            DateTimeOffset gueltigAmSec = gueltigAm.Add(gueltigAm.TimeOfDay.Negate());

            // Loads the values valid at today's start; this map decides both whether anything
            // changed and whether to update or insert.
            var einstellungen = GetEinstellungenFuerKontext(kontextId, kontextTyp, gueltigAmSec);
            // Nothing is written or logged when the key exists with an equal string value.
            // Comparison is exact, so "True" and "true" count as different.
            if (!einstellungen.ContainsKey(einstellung) || (string)einstellungen.Value(einstellung) != value)
            {
                ChangeLogTyp actTyp = ChangeLogTyp.UserConfig;

                // The logged-in employee is needed both as author of the change-log entry and as
                // user for the sync call.
                Mitarbeiter loggedUser = LoginDB.ErmittleEingeloggtenMitarbeiter();
                // The change-log type follows the context level: Settings for global,
                // DepartmentConfig for department and UserConfig for employee and any other type.
                if (kontextTyp == KontextTyp.Global)
                {
                    actTyp = ChangeLogTyp.Settings;
                }
                else if (kontextTyp == KontextTyp.Abteilung)
                {
                    actTyp = ChangeLogTyp.DepartmentConfig;
                }
                else if (kontextTyp == KontextTyp.Mitarbeiter)
                {
                    actTyp = ChangeLogTyp.UserConfig;

                    // Any employee setting whose name contains "kern" in any case, such as
                    // Kernarbeitszeit1Start or KernArbeitsZeitMailSenden, also calls the sync
                    // manager for that employee.
                    if (einstellung.ToLower().Contains("kern"))
                    {
                        // The employee's context id is passed as UserId, and the logged-in user's
                        // id as the second argument.
                        SyncManager.UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.Program, SubTyp = 10, UserId = kontextId }, loggedUser.ID);
                    }
                }

                // The old value comes from the map read above and the new value is the string
                // about to be stored; the setting name and context id are attached to the entry.
                var chg = new ChangeLog(actTyp, ChangeLogProperty.Configuration_Value, value, loggedUser.ID, Environment.MachineName, einstellung) { OldValue = (string)einstellungen.Value(einstellung), ContextId = kontextId };
                // The entry is saved before the row is written, so if the following update or
                // insert throws, the log entry already exists.
                ChangeLogManager.SaveChangeLog(chg);

                // An existing key updates every stored row of that setting in the context; a new
                // key inserts one row valid from today's start.
                if (einstellungen.ContainsKey(einstellung))
                {
                    UpdateEinstellung(kontextId, kontextTyp, einstellung, value);
                }
                else
                {
                    InsertEinstellung(kontextId, kontextTyp, einstellung, value, gueltigAmSec);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one new setting row on its own connection; the validity date passed in is the
        /// start of the current day from EinstellungSpeichern.
        /// </summary>
        private static void InsertEinstellung(ulong kontextId, KontextTyp kontextTyp, string einstellung, string value, DateTimeOffset gueltigAm)
        {
            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = EinstellungenDB.SQL_SELECT_INSERT_EINSTELLUNG_FUER_KONTEXT;
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                cmd.Parameters.Add("@KONTEXT_TYP_ID", SqlDbType.BigInt).Value = kontextTyp.id;
                cmd.Parameters.Add("@SETTING", SqlDbType.NVarChar).Value = einstellung;
                cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value;
                // gueltigVon decides from which day the row is seen by
                // GetEinstellungenFuerKontext.
                cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTimeOffset).Value = gueltigAm;
                // Adds the creator and changer parameters the insert statement expects; without
                // them the command cannot run.
                BaseDB.AddTrackingDataInsert(cmd);

                // The connection is opened only after all parameters are set and is closed in
                // finally even when the insert fails.
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The database error is logged, then wrapped with the message key
                // FehlerDbEinstellungenSet so callers see the project's exception type.
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbEinstellungenSet", e);
            }
            finally
            {
                // Closing runs on success and on failure, so the connection is always returned.
                conn.Close();
            }
        }

        /// <summary>
        /// Updates the value of an existing setting on its own connection; the validity date is not
        /// changed.
        /// </summary>
        private static void UpdateEinstellung(ulong kontextId, KontextTyp kontextTyp, string einstellung, string value)
        {
            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                // The update statement matches every row of the setting in this context, whatever
                // its gueltigVon.
                cmd.CommandText = EinstellungenDB.SQL_SELECT_UPDATE_EINSTELLUNG_FUER_KONTEXT;
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                cmd.Parameters.Add("@KONTEXT_TYP_ID", SqlDbType.BigInt).Value = kontextTyp.id;
                cmd.Parameters.Add("@SETTING", SqlDbType.NVarChar).Value = einstellung;
                cmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value;
                // Adds the changer parameters required by the statement's SET clause.
                BaseDB.AddTrackingDataUpdate(cmd);

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbEinstellungenUpdate", e);
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion

        #region Einstellungen abholen nach Kontext

        /// <summary>
        /// Einstellungen für eine Kontext abholen nach Datum.
        /// </summary>
        /// <param name="kontextId">Kontext Id</param>
        /// <param name="kontextTyp">Kontexttyp</param>
        /// <param name="gueltigAm">An welchem Datum</param>
        /// <returns></returns>
        public static StringHashMap GetEinstellungenFuerKontext(ulong kontextId, KontextTyp kontextTyp, DateTimeOffset gueltigAm)
        {
            // The map stays empty when the context has no rows valid at the given moment.
            var result = new StringHashMap();
            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                // Rows arrive newest first; how several rows of the same setting end up in the map
                // depends on StringHashMap.Add.
                cmd.CommandText = EinstellungenDB.SQL_SELECT_EINSTELLUNGEN_FUER_KONTEXT;
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                cmd.Parameters.Add("@KONTEXT_TYP_ID", SqlDbType.BigInt).Value = kontextTyp.id;
                // Passed as DateTimeOffset, so the comparison with gueltigVon takes the offset
                // into account.
                cmd.Parameters.Add("@GUELTIG_AM", SqlDbType.DateTimeOffset).Value = gueltigAm;

                conn.Open();
                SqlDataReader dR = cmd.ExecuteReader();
                // With no rows the loop is skipped and the empty map is returned.
                if (dR.HasRows)
                {
                    while (dR.Read())
                    {
                        // The setting name is cast directly to string, while the value is kept as
                        // the raw object, which may be DBNull.
                        string setting = (string)dR["setting"];
                        object tmp = dR["value"];
                        if (IsRelevant(setting))
                        {
                            result.Add(setting, tmp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                // Read failures are logged and rethrown as the project's ApplicationException with
                // the key FehlerDbEinstellungenGet.
                throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException(" FehlerDbEinstellungenGet", e);
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        #endregion

        #region Pausenabzug Gruppen


        /// <summary>
        /// Looks up the break deduction for the youth group; the work time of the day picks the
        /// step.
        /// </summary>
        public static PausenabzugDefinition ErmittleDauerAutoPausenabzugJugendlicher(ulong mitarbeiterId, DateTime tagesdatum, TimeSpan tagesarbeitszeit)
        {
            return ErmittleDauerAutoPausenabzug(mitarbeiterId, tagesdatum, tagesarbeitszeit, PausenabzugArt.Jugendliche);
        }

        /// <summary>
        /// Looks up the break deduction for the standard group.
        /// </summary>
        public static PausenabzugDefinition ErmittleDauerAutoPausenabzugStandard(ulong mitarbeiterId, DateTime tagesdatum, TimeSpan tagesarbeitszeit)
        {
            return ErmittleDauerAutoPausenabzug(mitarbeiterId, tagesdatum, tagesarbeitszeit, PausenabzugArt.Standard);
        }

        /// <summary>
        /// Reads the global steps of one group valid on the given day and returns the first whose
        /// work-time range contains the day's work time, or null when none matches.
        /// </summary>
        private static PausenabzugDefinition ErmittleDauerAutoPausenabzug(ulong mitarbeiterId, DateTime tagesdatum, TimeSpan tagesarbeitszeit, PausenabzugArt art)
        {
            PausenabzugDefinition result = null;
            List<PausenabzugDefinition> alleStufen = new List<PausenabzugDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = EinstellungenDB.SQL_SELECT_PAUSENABZUG;
                // The query always reads the global level with context id 0; the employee id does
                // not enter the query.
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = 0; // auf globale Einstellungen
                cmd.Parameters.Add("@KONTEXTTYP_ID", SqlDbType.Int).Value = KontextTyp.Global.id; // auf globale Einstellungen
                // The group is sent as the integer value of the PausenabzugArt enum.
                cmd.Parameters.Add("@GRUPPE_ID", SqlDbType.Int).Value = (int)art;
                // Steps whose gueltigVon is after the given day are excluded; the rest arrive
                // newest first.
                cmd.Parameters.Add("@GUELTIG_AM", SqlDbType.DateTime).Value = tagesdatum;

                conn.Open();
                SqlDataReader DataReader = cmd.ExecuteReader();
                if (DataReader.HasRows)
                {
                    // vorherige holds the row read just before the current one, so each step can
                    // carry the deduction of its neighbour.
                    PausenabzugDefinition vorherige = null;
                    PausenabzugDefinition actuell = null;
                    while (DataReader.Read())
                    {
                        actuell = new Evrolor.Zeiterfassung.Data.PausenabzugDefinition();
                        actuell.id = (long)DataReader["id"];

                        // A NULL azVon means the range has no lower bound.
                        object vTmp = DataReader["azVon"];
                        if (vTmp != System.DBNull.Value)
                        {
                            long ticks = (long)vTmp;
                            TimeSpan tsTmp = new TimeSpan(ticks);
                            // Stored ticks become hours, e.g. 18,000,000,000 ticks (30 minutes)
                            // become 0.5.
                            actuell.azVon = tsTmp.TotalHours;
                        }
                        else
                            actuell.azVon = null;

                        vTmp = DataReader["azBis"];
                        if (vTmp != System.DBNull.Value)
                        {
                            long ticks = (long)vTmp;
                            TimeSpan tsTmp = new TimeSpan(ticks);
                            actuell.azBis = tsTmp.TotalHours;
                        }
                        else
                            actuell.azBis = null;

                        // The deduction itself is never NULL in this code path; it is cast
                        // straight to long ticks and turned into hours.
                        long daTicks = (long)DataReader["pausendauer"];
                        TimeSpan daTmp = new TimeSpan(daTicks);
                        actuell.pausenabzug = daTmp.TotalHours;
                        // The first row read gets 0 as the previous step's deduction; later rows
                        // get the deduction of the row read before them.
                        if (vorherige != null)
                        {
                            actuell.pausenabzugStufeVorher = vorherige.pausenabzug;
                        }
                        else
                        {
                            actuell.pausenabzugStufeVorher = 0;
                        }

                        // gueltigVon is read as DateTime and kept on the definition.
                        DateTime gueltigVon = (DateTime)DataReader["gueltigVon"];
                        actuell.gueltigVon = gueltigVon;
                        alleStufen.Add(actuell);
                        vorherige = actuell;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbEinstellungenPausenabzugGet", e);
            }
            finally
            {
                conn.Close();
            }

            // The comparison works in ticks: one hour is 3,600,000 ms times 10,000 ticks per ms,
            // i.e. 36,000,000,000 ticks.
            long tpAzTicks = tagesarbeitszeit.Ticks;
            foreach (PausenabzugDefinition pad in alleStufen)
            {
                // Steps are checked in the newest-first order of the query, and the first match
                // wins.
                if (pad.azBis != null)
                {
                    // Converts the upper bound in hours back to ticks, e.g. 9.0 hours gives
                    // 324,000,000,000 ticks.
                    long azBisTicks = Convert.ToInt64(3600000d * 10000d * pad.azBis);
                    if (pad.azVon != null)
                    {
                        long azVonTicks = Convert.ToInt64(3600000d * 10000d * pad.azVon);
                        // The lower bound is exclusive and the upper inclusive: with azVon 6 and
                        // azBis 9, a day of 7.5 hours matches, exactly 6 hours does not, exactly 9
                        // hours does.
                        if (tpAzTicks > azVonTicks && tpAzTicks <= azBisTicks)
                        {
                            result = pad;
                            break;
                        }
                    }
                    else if (tpAzTicks <= azBisTicks)
                    {
                        // Without a lower bound, any work time up to and including azBis matches.
                        result = pad;
                        break;
                    }
                }
                else if (pad.azVon != null)
                {
                    // Without an upper bound, any work time strictly above azVon matches, e.g.
                    // azVon 9 matches 9.5 hours but not 9 hours.
                    long azVonTicks = Convert.ToInt64(3600000d * 10000d * pad.azVon);
                    if (tpAzTicks > azVonTicks)
                    {
                        result = pad;
                        break;
                    }
                }
                else
                {
                    // A step without either bound matches any work time.
                    result = pad;
                    break;
                }
            }

            // Null when there are no steps or no range contains the day's work time.
            return result;
        }
        /// <summary>
        /// Returns the automatic work start of the employee valid on the given day, or null when no
        /// definition applies.
        /// </summary>
        public static TimeSpan? GetVonAutomatArbeitszeit(DateTime tag, ulong mitarbeiterId)
        {
            TimeSpan? result = null;
            // Only the employee's own definitions are read, in ascending gueltigVon order.
            var defs = ErmittleEinstellungAutoArbeitszeiten(mitarbeiterId, KontextTyp.Mitarbeiter);
            // Each pass moves the last element to position i, which reverses the collection: A,B,C
            // becomes C,A,B, then C,B,A, so the newest definition comes first.
            for (int i = 0; i < defs.Count; i++)
                defs.Move(defs.Count - 1, i);


            // Scanning newest first, the first definition already valid on the day is the one in
            // force.
            foreach (var def in defs)
            {
                // Compared in ticks including the time part, e.g. a definition valid from a day's
                // 00:00 applies to that day at any time.
                if (tag.Ticks >= def.gueltigVon.Ticks)
                {
                    result = def.von;
                    break;
                }

            }
            // Null when every definition starts after the given day or none exists.
            return result;
        }
        #endregion

        #region Einstellung entscheiden ob relevant

        /// <summary>
        /// Überprüft ob die Einstellung für den Applikationsablauf relevant ist.
        /// </summary>
        /// <param name="settingName">Name der Einstellung</param>
        /// <returns></returns>
        private static bool IsRelevant(string settingName)
        {
            return true;
        }

        #endregion

        #region Einstellung Pausenabzüge

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für unterschiedliche Mitarbeitergruppen, abhängig von der Tages- bzw. Gesamt-Arbeitszeit.
        /// </summary>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <param name="gruppe"></param>
        /// <returns></returns>
        private static List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuege(ulong kontextId, KontextTyp kontextTyp, PausenabzugArt gruppe)
        {
            // An empty list is returned when the group has no stored steps in this context.
            List<PausenabzugDefinition> pausenabzuege = new List<PausenabzugDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = EinstellungenDB.SQL_SELECT_ALL_PAUSENABZUEGE;
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                // Unlike the lookup above, this reads the context passed in, not the global level.
                cmd.Parameters.Add("@KONTEXTTYP_ID", SqlDbType.Int).Value = kontextTyp.id;
                cmd.Parameters.Add("@GRUPPE_ID", SqlDbType.Int).Value = (int)gruppe;

                conn.Open();

                SqlDataReader DataReader = cmd.ExecuteReader();
                if (DataReader.HasRows)
                {
                    // Each row becomes a fresh definition; NULL bounds become null hours, ticks
                    // become hours as in the lookup method.
                    PausenabzugDefinition defTmp = null;
                    while (DataReader.Read())
                    {
                        defTmp = new PausenabzugDefinition();
                        defTmp.id = (long)DataReader["id"];
                        object vTmp = DataReader["azVon"];
                        if (vTmp != System.DBNull.Value)
                        {
                            long ticks = (long)vTmp;
                            TimeSpan tsTmp = new TimeSpan(ticks);
                            defTmp.azVon = tsTmp.TotalHours;
                        }
                        else
                            defTmp.azVon = null;

                        vTmp = DataReader["azBis"];
                        if (vTmp != System.DBNull.Value)
                        {
                            long ticks = (long)vTmp;
                            TimeSpan tsTmp = new TimeSpan(ticks);
                            defTmp.azBis = tsTmp.TotalHours;
                        }
                        else
                            defTmp.azBis = null;

                        long daTicks = (long)DataReader["pausendauer"];
                        TimeSpan daTmp = new TimeSpan(daTicks);
                        defTmp.pausenabzug = daTmp.TotalHours;

                        DateTime gueltigVon = (DateTime)DataReader["gueltigVon"];
                        defTmp.gueltigVon = gueltigVon;

                        // The change flags are cleared so freshly loaded definitions count as
                        // unchanged; the save method relies on this baseline.
                        defTmp.isChanged_azVon = false;
                        defTmp.isChanged_azBis = false;
                        defTmp.isChanged_pausenabzug = false;
                        defTmp.isChanged_gueltigVon = false;

                        pausenabzuege.Add(defTmp);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbEinstellungenPausenabzugGet", e);
            }
            finally
            {
                conn.Close();
            }

            // Rows are in ascending gueltigVon order as returned by the query.
            return pausenabzuege;
        }

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für nicht-jugendliche Mitarbeiter.
        /// </summary>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <returns></returns>
        public static List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuegeStandard(ulong kontextId, KontextTyp kontextTyp)
        {
            // Standard group for the given context.
            return ErmittleEinstellungAutoPausenabzuege(kontextId, kontextTyp, PausenabzugArt.Standard);
        }

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für jugendliche Mitarbeiter.
        /// </summary>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <returns></returns>
        public static List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuegeJugendlichen(ulong kontextId, KontextTyp kontextTyp)
        {
            // Youth group for the given context.
            return ErmittleEinstellungAutoPausenabzuege(kontextId, kontextTyp, PausenabzugArt.Jugendliche);
        }
        /// <summary>
        /// Short breaks live under context id 0 with their own context type and the standard group.
        /// </summary>
        public static List<PausenabzugDefinition> ErmittleEinstellungKurzPausen()
        {
            // The same loader serves short breaks, only the context type differs.
            return ErmittleEinstellungAutoPausenabzuege(0, KontextTyp.KurzPausen, PausenabzugArt.Standard);
        }
        #region Speichern

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für unterschiedliche Mitarbeitergruppen, abhängig von der Tages- bzw. Gesamt-Arbeitszeit.
        /// </summary>
        /// <param name="paDefinitionen"></param>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <param name="gruppe"></param>
        /// <param name="loggedId"></param>
        /// <returns></returns>
        private static bool EinstellungAutoPausenabzuegeSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId, KontextTyp kontextTyp, PausenabzugArt gruppe, ulong loggedId)
        {
            // Saves the caller's full list of steps for one group and context: steps not yet
            // stored are inserted, changed ones updated, and stored ones missing from the list
            // soft-deleted.
            bool result = false;
            // The change-log sub-type tells the groups apart: TimeConfigMG1 for standard,
            // ArcPauseConfigs for standard short breaks, TimeConfigMG2 for youth.
            ChangeLogSubTyp subTyp = ChangeLogSubTyp.TimeConfigMG1;
            if (gruppe == PausenabzugArt.Standard)
            {
                if (kontextTyp.IsKurzPausen())
                {
                    subTyp = ChangeLogSubTyp.ArcPauseConfigs;
                }
            }
            else if (gruppe == PausenabzugArt.Jugendliche)
            {
                subTyp = ChangeLogSubTyp.TimeConfigMG2;
            }

            // The stored steps are read first; they serve as the baseline for the split into
            // insert, update and delete.
            List<PausenabzugDefinition> paDefVorher = ErmittleEinstellungAutoPausenabzuege(kontextId, kontextTyp, gruppe);

            // Wenn ein dabei ist, dass sich nicht findet, dann neuinsert
            List<PausenabzugDefinition> paDefInsert = new List<PausenabzugDefinition>();

            List<PausenabzugDefinition> paDefDelete = new List<PausenabzugDefinition>();

            List<PausenabzugDefinition> paDefUpdate = new List<PausenabzugDefinition>();

            // Matching is by id only: a list entry whose id matches no stored row is treated as
            // new and inserted.
            foreach (PausenabzugDefinition aktuell in paDefinitionen)
            {
                bool found = false;
                foreach (PausenabzugDefinition vorherig in paDefVorher)
                {
                    // For a matched step, the stored row supplies the old values for the change
                    // log.
                    if (aktuell.id == vorherig.id)
                    {
                        found = true;
                        // A matched step is updated only when its IsChanged reports a change;
                        // unchanged steps cause no write.
                        if (aktuell.IsChanged)
                        {
                            paDefUpdate.Add(aktuell);

                            // Each changed field gets its own change-log entry, and its flag is
                            // cleared once logged.
                            if (aktuell.isChanged_azVon)
                            {
                                string aktWert = "";
                                string vorWert = "";
                                if (aktuell.azVon != null)
                                {
                                    // Hours are logged as whole minutes, truncated, e.g. 0.5 gives
                                    // 30 and 0.4999 gives 29; a null bound is logged as "".
                                    int minuten = (int)(aktuell.azVon.Value * 60d);
                                    aktWert = minuten.ToString();
                                }
                                if (vorherig.azVon != null)
                                {
                                    int minuten = (int)(vorherig.azVon.Value * 60d);
                                    vorWert = minuten.ToString();
                                }
                                ChangeLog chg = new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_AzVon, aktWert, loggedId, Environment.MachineName, "", subTyp, (ulong)aktuell.id) { OldValue = vorWert };
                                ChangeLogManager.SaveChangeLog(chg);
                                aktuell.isChanged_azVon = false;
                            }
                            if (aktuell.isChanged_azBis)
                            {
                                string aktWert = "";
                                string vorWert = "";
                                if (aktuell.azBis != null)
                                {
                                    int minuten = (int)(aktuell.azBis.Value * 60d);
                                    aktWert = minuten.ToString();
                                }
                                if (vorherig.azBis != null)
                                {
                                    int minuten = (int)(vorherig.azBis.Value * 60d);
                                    vorWert = minuten.ToString();
                                }
                                ChangeLog chg = new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_AzBis, aktWert, loggedId, Environment.MachineName, "", subTyp, (ulong)aktuell.id) { OldValue = vorWert };
                                ChangeLogManager.SaveChangeLog(chg);
                                aktuell.isChanged_azBis = false;
                            }
                            // The deduction is never null, so both old and new values are always
                            // logged as minutes.
                            if (aktuell.isChanged_pausenabzug)
                            {
                                int minuten = (int)(aktuell.pausenabzug * 60d);
                                string aktWert = minuten.ToString();
                                minuten = (int)(vorherig.pausenabzug * 60d);
                                string vorWert = minuten.ToString();
                                ChangeLog chg = new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_Moment, aktWert, loggedId, Environment.MachineName, "", subTyp, (ulong)aktuell.id) { OldValue = vorWert };
                                ChangeLogManager.SaveChangeLog(chg);
                                aktuell.isChanged_pausenabzug = false;
                            }
                            // Validity dates are logged in the sortable "s" format.
                            if (aktuell.isChanged_gueltigVon)
                            {
                                string aktWert = aktuell.gueltigVon.ToString("s");
                                string vorWert = vorherig.gueltigVon.ToString("s");
                                ChangeLog chg = new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_ValidFrom, aktWert, loggedId, Environment.MachineName, "", subTyp, (ulong)aktuell.id) { OldValue = vorWert };
                                ChangeLogManager.SaveChangeLog(chg);
                                aktuell.isChanged_gueltigVon = false;
                            }
                        }
                        break;
                    }
                }
                // A list entry with no matching stored id goes to the insert list.
                if (found == false)
                {
                    paDefInsert.Add(aktuell);
                }
            }

            // Second pass: every stored step missing from the caller's list is deleted.
            foreach (PausenabzugDefinition vorherig in paDefVorher)
            {
                bool found = false;
                foreach (PausenabzugDefinition aktuell in paDefinitionen)
                {
                    if (aktuell.id == vorherig.id)
                    {
                        found = true;
                        break;
                    }
                }
                // The deletion is logged right away, before the transaction starts, so a later
                // rollback does not remove these log entries or the update entries above.
                if (found == false)
                {
                    paDefDelete.Add(vorherig);
                    // The deletion entry carries true as its value and the stored step's id.
                    ChangeLogManager.SaveChangeLog(new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_Deletion, true, loggedId, Environment.MachineName, "", subTyp, (ulong)vorherig.id));
                }
            }

            // All writes share one connection and one transaction, so either all deletes, updates
            // and inserts are kept or none.
            using (var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                conn.Open();
                // The transaction is named "X"; the same command object is reused for every
                // statement in it.
                var transaction = conn.BeginTransaction("X");
                try
                {
                    var cmd = new SqlCommand();
                    cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    cmd.Connection = conn;
                    cmd.Transaction = transaction;

                    // Deletes run first, then updates, then inserts; parameters are cleared before
                    // each statement because the command is reused.
                    foreach (PausenabzugDefinition del in paDefDelete)
                    {
                        cmd.CommandText = EinstellungenDB.SQL_PAUSENABZUG_DEF_LOESCHEN;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = del.id;
                        BaseDB.AddTrackingDataUpdate(cmd);
                        cmd.ExecuteNonQuery();
                    }
                    // Updates rewrite bounds, deduction and validity date of the step with the
                    // given id.
                    foreach (PausenabzugDefinition upd in paDefUpdate)
                    {
                        cmd.CommandText = EinstellungenDB.SQL_PAUSENABZUG_DEF_AENDERN;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = upd.id;
                        if (upd.azVon != null)
                        {
                            // Hours are turned back into a TimeSpan and stored as its tick count,
                            // the same unit the loaders read.
                            TimeSpan tsTmp = Evrolor.Common.TimeSpanUtil.FromDoubleHours(upd.azVon.Value);
                            cmd.Parameters.Add("@VON", SqlDbType.BigInt).Value = tsTmp.Ticks;
                        }
                        else
                            cmd.Parameters.Add("@VON", SqlDbType.BigInt).Value = Convert.DBNull;

                        if (upd.azBis != null)
                        {
                            TimeSpan tsTmp = Evrolor.Common.TimeSpanUtil.FromDoubleHours(upd.azBis.Value);
                            cmd.Parameters.Add("@BIS", SqlDbType.BigInt).Value = tsTmp.Ticks;
                        }
                        else
                            cmd.Parameters.Add("@BIS", SqlDbType.BigInt).Value = Convert.DBNull;

                        TimeSpan tsDauer = Evrolor.Common.TimeSpanUtil.FromDoubleHours(upd.pausenabzug);
                        cmd.Parameters.Add("@PAUSENDAUER", SqlDbType.BigInt).Value = tsDauer.Ticks;
                        // The update keeps the time part of gueltigVon, unlike the insert below,
                        // which cuts it to midnight.
                        cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = upd.gueltigVon;
                        BaseDB.AddTrackingDataUpdate(cmd);
                        cmd.ExecuteNonQuery();
                    }

                    int counter = 0;
                    // Each new step is inserted under the context and group passed to this method,
                    // not under anything stored on the step.
                    foreach (PausenabzugDefinition ins in paDefInsert)
                    {
                        cmd.CommandText = EinstellungenDB.SQL_PAUSENABZUG_DEF_INSERT;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@KONTEXT_TYP_ID", SqlDbType.BigInt).Value = kontextTyp.id;
                        cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                        // The group is sent as the enum's integer value, matching what the loaders
                        // filter on.
                        cmd.Parameters.Add("@GRUPPE", SqlDbType.BigInt).Value = (int)gruppe;
                        if (ins.azVon != null)
                        {
                            TimeSpan tsTmp = Evrolor.Common.TimeSpanUtil.FromDoubleHours(ins.azVon.Value);
                            cmd.Parameters.Add("@VON", SqlDbType.BigInt).Value = tsTmp.Ticks;
                        }
                        else
                            cmd.Parameters.Add("@VON", SqlDbType.BigInt).Value = Convert.DBNull;

                        if (ins.azBis != null)
                        {
                            TimeSpan tsTmp = Evrolor.Common.TimeSpanUtil.FromDoubleHours(ins.azBis.Value);
                            cmd.Parameters.Add("@BIS", SqlDbType.BigInt).Value = tsTmp.Ticks;
                        }
                        else
                            cmd.Parameters.Add("@BIS", SqlDbType.BigInt).Value = Convert.DBNull;

                        TimeSpan tsDauer = Evrolor.Common.TimeSpanUtil.FromDoubleHours(ins.pausenabzug);
                        cmd.Parameters.Add("@PAUSENDAUER", SqlDbType.BigInt).Value = tsDauer.Ticks;
                        // The validity date is cut to the start of its day, e.g. 14:30 becomes
                        // 00:00 of the same day.
                        DateTime tmp = ins.gueltigVon;
                        // Only the database value is truncated; the caller's object keeps its time
                        // part.
                        DateTime tmpDate = tmp.Add(tmp.TimeOfDay.Negate());
                        cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = tmpDate;
                        BaseDB.AddTrackingDataInsert(cmd);

                        // ExecuteScalar returns the SCOPE_IDENTITY of the inserted row.
                        var val = cmd.ExecuteScalar();
                        // SCOPE_IDENTITY is numeric, so Convert.ToInt64 is used; the new id is
                        // written into the caller's object so later saves match it as an existing
                        // step.
                        if (val != Convert.DBNull)
                        {
                            long newId = Convert.ToInt64(val);
                            ins.id = newId;
                        }

                        counter++;
                    }

                    // Commit ends the transaction before the insert change logs, so those entries
                    // are written only for committed inserts.
                    transaction.Commit();

                    // Inserted steps are logged field by field with their new ids.
                    foreach (var ins in paDefInsert)
                    {
                        string insertedValue = "";
                        if (ins.azVon != null)
                        {
                            int minuten = (int)(ins.azVon.Value * 60d);
                            insertedValue = minuten.ToString();
                        }
                        // For short-break steps the two bounds are not logged on insert and their
                        // change flags stay as they were.
                        if (subTyp != ChangeLogSubTyp.ArcPauseConfigs)
                        {
                            ChangeLogManager.SaveChangeLog(new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_AzVon, insertedValue, loggedId, Environment.MachineName, "", subTyp, (ulong)ins.id));
                            ins.isChanged_azVon = false;
                        }
                        insertedValue = "";
                        if (ins.azBis != null)
                        {
                            int minuten = (int)(ins.azBis.Value * 60d);
                            insertedValue = minuten.ToString();
                        }
                        if (subTyp != ChangeLogSubTyp.ArcPauseConfigs)
                        {
                            ChangeLogManager.SaveChangeLog(new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_AzBis, insertedValue, loggedId, Environment.MachineName, "", subTyp, (ulong)ins.id));
                            ins.isChanged_azBis = false;
                        }
                        // The deduction and the validity date are logged for every inserted step,
                        // including short breaks.
                        int min = (int)(ins.pausenabzug * 60d);
                        insertedValue = min.ToString();
                        ChangeLogManager.SaveChangeLog(new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_Moment, insertedValue, loggedId, Environment.MachineName, "", subTyp, (ulong)ins.id));
                        ins.isChanged_pausenabzug = false;

                        insertedValue = ins.gueltigVon.ToString("s");
                        ChangeLogManager.SaveChangeLog(new ChangeLog(ChangeLogTyp.Settings, ChangeLogProperty.CompensationPause_ValidFrom, insertedValue, loggedId, Environment.MachineName, "", subTyp, (ulong)ins.id));
                        ins.isChanged_gueltigVon = false;
                    }

                    // True is only reached after commit and logging; any failure throws instead of
                    // returning false.
                    result = true;
                }
                catch (Exception e)
                {
                    // The rollback is wrapped in its own try so that a failing rollback is logged
                    // but the original error is still the one rethrown.
                    try
                    {
                        AppLogManager.Error(e, "Rollback aller Änderungen der Pausenabzug-Definitionen ...");
                        // Rolls back all deletes, updates and inserts of this call; change-log
                        // entries already saved stay.
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        AppLogManager.Error(ex);
                    }
                    // The error is wrapped with the key
                    // FehlerDbSpeichernAutoPausenabzugDefinitionen and passed to the caller.
                    throw new SystemException("FehlerDbSpeichernAutoPausenabzugDefinitionen", e);
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für nicht-jugendliche Mitarbeiter.
        /// </summary>
        /// <param name="paDefinitionen"></param>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <param name="loggedId"></param>
        /// <returns></returns>
        public static bool EinstellungAutoPausenabzuegeStandardSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId, KontextTyp kontextTyp, ulong loggedId)
        {
            // Standard group for the given context.
            return EinstellungAutoPausenabzuegeSpeichern(paDefinitionen, kontextId, kontextTyp, PausenabzugArt.Standard, loggedId);
        }

        /// <summary>
        /// Definiert wann automatische Pausenabzüge vorgenommen werden, unter der Bedingung, dass sonst keine Pausenzeiten gebucht wurden.
        /// Für jugendliche Mitarbeiter.
        /// </summary>
        /// <param name="paDefinitionen"></param>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <param name="loggedId"></param>
        /// <returns></returns>
        public static bool EinstellungAutoPausenabzuegeJugendlicheSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId, KontextTyp kontextTyp, ulong loggedId)
        {
            // Youth group for the given context.
            return EinstellungAutoPausenabzuegeSpeichern(paDefinitionen, kontextId, kontextTyp, PausenabzugArt.Jugendliche, loggedId);
        }
        /// <summary>
        /// Short breaks are saved under context id 0 and the short-break context type with the
        /// standard group, which selects the ArcPauseConfigs change-log sub-type.
        /// </summary>
        public static bool EinstellungKurzPausenSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong loggedId)
        {
            return EinstellungAutoPausenabzuegeSpeichern(paDefinitionen, 0, KontextTyp.KurzPausen, PausenabzugArt.Standard, loggedId);
        }
        #endregion

        #endregion

        #region Einstellung Automatischer Arbeitszeitbeginn

        /// <summary>
        /// Definiert wann automatische absolute Arbeitszeiten vorgenommen werden, unter der Bedingung, dass sonst keine Arbeitszeiten gebucht wurden.
        /// </summary>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <returns></returns>
        public static ObservableCollection<AutoWorktimeDefinition> ErmittleEinstellungAutoArbeitszeiten(ulong kontextId, KontextTyp kontextTyp)
        {
            // Definitions are collected in an ObservableCollection, so callers can reorder them in
            // place as GetVonAutomatArbeitszeit does.
            ObservableCollection<AutoWorktimeDefinition> awDefinitionen = new ObservableCollection<AutoWorktimeDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = EinstellungenDB.SQL_SELECT_ALL_EINSTELLUNG_AUTOWORK;
                cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                cmd.Parameters.Add("@KONTEXTTYP_ID", SqlDbType.Int).Value = kontextTyp.id;

                conn.Open();

                SqlDataReader DataReader = cmd.ExecuteReader();
                // With no rows the empty collection is returned.
                if (DataReader.HasRows)
                {
                    AutoWorktimeDefinition awDef = null;
                    while (DataReader.Read())
                    {
                        // Rows with a NULL start time are skipped entirely, so they never appear
                        // in the result and are soft-deleted on the next save of this context.
                        object vTmp = DataReader["von"];
                        if (vTmp != System.DBNull.Value)
                        {
                            awDef = new AutoWorktimeDefinition();
                            awDef.id = (long)DataReader["id"];
                            // A SQL time column maps to TimeSpan, so the value is cast directly.
                            awDef.von = (TimeSpan)vTmp;

                            // The validity date is read as DateTime and kept with its time part.
                            DateTime gueltigVon = (DateTime)DataReader["gueltigVon"];
                            awDef.gueltigVon = gueltigVon;

                            awDefinitionen.Add(awDef);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbEinstellungenAutoArbeitszeitGet", e);
            }
            finally
            {
                conn.Close();
            }

            return awDefinitionen;
        }

        /// <summary>
        /// Definiert wann automatische absolute Arbeitszeiten vorgenommen werden, unter der Bedingung, dass sonst keine Arbeitszeiten gebucht wurden.
        /// </summary>
        /// <param name="awDefinitionen"></param>
        /// <param name="kontextId"></param>
        /// <param name="kontextTyp"></param>
        /// <returns></returns>
        public static bool EinstellungAutoArbeitszeitenSpeichern(List<AutoWorktimeDefinition> awDefinitionen, ulong kontextId, KontextTyp kontextTyp)
        {
            // Saves the caller's full list of work-start definitions for one context in one
            // transaction, with no change-log entries.
            bool result = false;

            // The stored definitions are the baseline for the split into insert, update and
            // delete.
            ObservableCollection<AutoWorktimeDefinition> awDefVorher = ErmittleEinstellungAutoArbeitszeiten(kontextId, kontextTyp);

            // Wenn ein dabei ist, dass sich nicht findet, dann neuinsert
            List<AutoWorktimeDefinition> awDefInsert = new List<AutoWorktimeDefinition>();

            List<AutoWorktimeDefinition> awDefDelete = new List<AutoWorktimeDefinition>();

            List<AutoWorktimeDefinition> awDefUpdate = new List<AutoWorktimeDefinition>();

            // Matching is by id only; an id not found among stored definitions means insert.
            foreach (AutoWorktimeDefinition awDefNeu in awDefinitionen)
            {
                bool found = false;
                foreach (AutoWorktimeDefinition awDefAlt in awDefVorher)
                {
                    // Every matched definition is updated, whether or not its values changed.
                    if (awDefNeu.id == awDefAlt.id)
                    {
                        awDefUpdate.Add(awDefNeu);
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    awDefInsert.Add(awDefNeu);
                }
            }

            // Stored definitions missing from the caller's list are soft-deleted.
            foreach (AutoWorktimeDefinition awDefAlt in awDefVorher)
            {
                bool found = false;
                foreach (AutoWorktimeDefinition awDefNeu in awDefinitionen)
                {
                    if (awDefNeu.id == awDefAlt.id)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    awDefDelete.Add(awDefAlt);
                }
            }

            // One connection and one transaction cover all writes, so a failure leaves the stored
            // definitions unchanged.
            using (var conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                conn.Open();
                var transaction = conn.BeginTransaction("X");
                try
                {
                    var cmd = new SqlCommand();
                    cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    cmd.Connection = conn;
                    cmd.Transaction = transaction;

                    // Deletes run first, then updates, then inserts, each with cleared parameters
                    // on the reused command.
                    foreach (AutoWorktimeDefinition awDef in awDefDelete)
                    {
                        cmd.CommandText = SQL_AUTOWORK_DEF_LOESCHEN;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = awDef.id;
                        BaseDB.AddTrackingDataUpdate(cmd);
                        cmd.ExecuteNonQuery();
                    }
                    foreach (AutoWorktimeDefinition awDef in awDefUpdate)
                    {
                        cmd.CommandText = SQL_AUTOWORK_DEF_AENDERN;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = awDef.id;
                        // The start time is sent as a SQL time value, matching how the loader
                        // reads von.
                        cmd.Parameters.Add("@VON", SqlDbType.Time).Value = awDef.von;
                        cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = awDef.gueltigVon;
                        BaseDB.AddTrackingDataUpdate(cmd);
                        cmd.ExecuteNonQuery();
                    }

                    int counter = 0;
                    // Inserted definitions get no id back, since the insert statement returns
                    // none.
                    foreach (AutoWorktimeDefinition awDef in awDefInsert)
                    {
                        cmd.CommandText = SQL_AUTOWORK_DEF_INSERT;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@KONTEXT_TYP_ID", SqlDbType.BigInt).Value = kontextTyp.id;
                        cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.BigInt).Value = kontextId;
                        cmd.Parameters.Add("@VON", SqlDbType.Time).Value = awDef.von;
                        // The validity date is cut to the start of its day before insertion;
                        // updates keep the time part.
                        DateTime tmp = awDef.gueltigVon;
                        DateTime tmpDate = tmp.Add(tmp.TimeOfDay.Negate());
                        cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = tmpDate;
                        BaseDB.AddTrackingDataInsert(cmd);
                        cmd.ExecuteNonQuery();

                        counter++;
                    }

                    // Commits deletes, updates and inserts together.
                    transaction.Commit();

                    result = true;
                }
                catch (Exception e)
                {
                    // A failing rollback is logged, and the original error is still the one
                    // wrapped and thrown.
                    try
                    {
                        AppLogManager.Error(e, "Rollback aller Änderungen der Auto-Arbeitszeit-Definitionen ...");
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        AppLogManager.Error(ex);
                    }
                    // Rethrown with the key FehlerDbSpeichernAutoArbeitszeitDefinitionen.
                    throw new SystemException("FehlerDbSpeichernAutoArbeitszeitDefinitionen", e);
                }
                finally
                {
                    conn.Close();
                }
            }

            // True only after a successful commit; failures throw instead of returning false.
            return result;
        }
        #endregion
    }
}
