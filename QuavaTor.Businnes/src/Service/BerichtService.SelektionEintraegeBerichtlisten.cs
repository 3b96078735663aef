/*
 * Builds the data behind the selected-entries report and the two lists of report choices.
 * BerichtSelektionEintraege picks one of four report templates from two flags. It loads the
 * calendar entries of each chosen employee for the period and keeps those whose type, and
 * optionally status, is selected. It then writes one row per kept entry with group sums, adds one
 * metadata row, and registers both tables on the report under "Data". GetBerichte_ZE and
 * GetBerichte_UM build BerichtRow items with localized names. License and settings checks drive
 * their enabled flags and messages, and both return the items sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Returns a map holding the loaded report under "report", or an empty map when no
        /// "Mitarbeiter" key is given. The casts below need "PersonalNummerAnzeigen",
        /// "EintrageInfoAnzeigen", "CalendarEntryTypes", "Status", "IsAllStatusChecked", "Von" and
        /// "Bis" to be present with exactly the types cast to, or the call throws.
        /// </summary>
        private static StringHashMap BerichtSelektionEintraege(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            var berichtParameters = new StringHashMap();

            // Abbruch bei zu wenig Parameter
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                // The caller gets no "report" key in this case, so it has to check for it instead
                // of reading it blindly.
                return berichtParameters;
            }

            // neuer Berichtgenerator
            var bericht = new Bericht();
            // The two flags choose among four templates; for example, PersonalNummerAnzeigen true
            // and EintrageInfoAnzeigen false gives SelektionEintraegePersonalNummer.mrt.
            var printPersonalNo = (bool)berichtParameter.Value("PersonalNummerAnzeigen");
            var printInfo = (bool)berichtParameter.Value("EintrageInfoAnzeigen");
            string reportPath;

            if (printPersonalNo)
            {
                if (printInfo)
                {
                    reportPath = GetBerichtePfad("SelektionEintraegeMitPernummUndInfo.mrt");
                }
                else
                {
                    reportPath = GetBerichtePfad("SelektionEintraegePersonalNummer.mrt");
                }
            }
            else
            {
                if (printInfo)
                {
                    reportPath = GetBerichtePfad("SelektionEintraegeMitInfo.mrt");
                }
                else
                {
                    reportPath = GetBerichtePfad("SelektionEintraege.mrt");
                }
            }

            // The template is loaded before any data is built, and the data set is registered on
            // this same Report object at the end.
            bericht.Report.Load(reportPath);

            // The table names and the column names below are the names the row-writing code uses
            // further down; renaming a column here means renaming every write to it.
            var ds = new DataSet("Gesamt");
            var dt = new DataTable("Daten");
            var dtMeta = new DataTable("Metadaten");

            dt.Columns.Add("Nr", typeof(int));
            dt.Columns.Add("Mitarbeiter", typeof(string));
            dt.Columns.Add("Personalnummer", typeof(string));
            dt.Columns.Add("Info", typeof(string));
            dt.Columns.Add("Abteilung", typeof(string));
            dt.Columns.Add("Zeitraum Start", typeof(DateTime));
            dt.Columns.Add("Zeitraum End", typeof(DateTime));
            dt.Columns.Add("An_abwesenheit", typeof(string));
            dt.Columns.Add("Status", typeof(string));
            dt.Columns.Add("Arbeitstage", typeof(decimal));
            dt.Columns.Add("Abzug", typeof(decimal));
            dt.Columns.Add("Wochentage", typeof(decimal));
            dt.Columns.Add("ArbeitstageSumme", typeof(decimal));
            dt.Columns.Add("WochentageSumme", typeof(decimal));
            dt.Columns.Add("Stellvertreter", typeof(string));

            // I18N Einträge
            foreach (var key in I18N.GetKeys())
            {
                // One string column is added per I18N key and filled in the metadata row later; a
                // key equal to one of the fixed column names added next would make that Add throw
                // a DuplicateNameException.
                dtMeta.Columns.Add(key, typeof(string));
            }

            dtMeta.Columns.Add("Druckdatum", typeof(DateTime));
            dtMeta.Columns.Add("Firma", typeof(string));
            dtMeta.Columns.Add("Version", typeof(string));
            dtMeta.Columns.Add("Produkt", typeof(string));
            dtMeta.Columns.Add("BerichtVon", typeof(DateTime));
            dtMeta.Columns.Add("BerichtBis", typeof(DateTime));

            // Mitarbeiterliste sortiert nach Abteilung, nach Nachname, Vorname
            var mi = new ObservableCollection<Mitarbeiter>((from m in (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter")
                                                            orderby m.OrgUnit != null ? m.OrgUnit.Name : ""
                                                            select m)
                                                            .ThenBy(m => m.FullName2));

            // Types are matched against entries by AbsName only. The "Status" parameter holds the
            // allowed CalendarEntryChange items, whose ChangeID is compared with each entry's
            // ActualStatus.
            ObservableCollection<CalendarEntryType> calendarEntryTypes = (ObservableCollection<CalendarEntryType>)berichtParameter.Value("CalendarEntryTypes");
            ObservableCollection<CalendarEntryChange> calendarEntryChanges = (ObservableCollection<CalendarEntryChange>)berichtParameter.Value("Status");
            bool isAllStatusChecked = (bool)berichtParameter.Value("IsAllStatusChecked");

            // Von and Bis bound the entry query and are read again further down for the BerichtVon
            // and BerichtBis metadata.
            DateTime von = (DateTime)berichtParameter.Value("Von");
            DateTime bis;

            bis = (DateTime)berichtParameter.Value("Bis");

            // selectedEntries collects the filtered result; the first userCalendarEntries instance
            // is replaced on every pass of the employee loop.
            var selectedEntries = new CalendarEntryList();
            var userCalendarEntries = new CalendarEntryList();
            var selectedCalendarEntries = new CalendarEntryList();

            // Employees are visited in department-then-name order, so all entries of one employee
            // stay together in selectedCalendarEntries.
            foreach (var user in mi)
            {
                // Fetches the calendar entries of one employee for the period from Von to Bis.
                userCalendarEntries = Facade.Instance.GetCalendarEntriesOfUser(user.ID, von, bis, true, true, false);

                foreach (var entry in userCalendarEntries)
                {
                    // Each entry gets the employee's AbsUser, because the rows later read the
                    // name, personal number, org unit and ID from entry.User, and the grouping
                    // compares User.ID.
                    entry.User = user.AbsUser;
                }

                // Within one employee, entries are sorted by type name and then by start. Entries
                // of the same employee and type therefore sit next to each other, which the group
                // sums below rely on.
                selectedCalendarEntries.AddRange((from c in userCalendarEntries
                                                  orderby c.Type.AbsName
                                                  select c).ThenBy(c => c.EntryStart));
            }

            // nr numbers only the kept entries, starting at 1. summeA and summeW carry the running
            // work-day and calendar-day totals of the current group.
            int nr = 0;
            decimal summeA = 0;
            decimal summeW = 0;

            // Keeps an entry only if its type name is among the selected types; an empty
            // CalendarEntryTypes list keeps nothing.
            for (int i = 0; i < selectedCalendarEntries.Count; i++)
            {
                var _selEint = selectedCalendarEntries[i];

                bool isValid = false;

                foreach (CalendarEntryType cet in calendarEntryTypes)
                {
                    if (cet.AbsName == _selEint.Type.AbsName)
                    {
                        isValid = true;
                        break;
                    }
                }

                // Kalendereintrag Status prüfen
                if (!isAllStatusChecked)
                {
                    // The status test runs only for entries that passed the type test. An empty
                    // Status list with IsAllStatusChecked false therefore drops every entry.
                    if (isValid)
                    {
                        isValid = false;

                        foreach (CalendarEntryChange cec in calendarEntryChanges)
                        {
                            if (cec.ChangeID == _selEint.ActualStatus)
                            {
                                isValid = true;
                                break;
                            }
                        }
                    }
                }

                // hinzufügen
                if (isValid)
                {
                    // Kept entries keep their sorted order, so the later group detection still
                    // sees each employee's entries of one type together.
                    selectedEntries.Add(_selEint);
                }
            }

            // Einträge in Tabelle schreiben
            for (int i = 0; i < selectedEntries.Count; i++)
            {
                // Rows are written in the same order as selectedEntries, so the next entry checked
                // for the group end is also the next row.
                var _selEint = selectedEntries[i];
                nr++;

                DataRow dr = dt.NewRow();

                dr["Nr"] = nr;
                dr["Mitarbeiter"] = _selEint.User.UserFullName2;
                dr["Personalnummer"] = _selEint.User.PersonalNumber;
                dr["Info"] = _selEint.Comment;
                dr["Abteilung"] = (_selEint.User.OrgUnit != null) ? _selEint.User.OrgUnit.Name : string.Empty;
                dr["Zeitraum Start"] = _selEint.EntryStart;
                dr["Zeitraum End"] = _selEint.EntryEnd;
                dr["An_abwesenheit"] = _selEint.Type.AbsName;

                // Status
                var key = "CalendarEntryChangeType" + _selEint.ChangeEntries.Last().ChangeID;
                // The status text is looked up by a key built from the ChangeID of the last change
                // entry; for example, ChangeID 3 gives "CalendarEntryChangeType3". This is not the
                // ActualStatus used by the filter, and Last() throws if ChangeEntries is empty.
                dr["Status"] = key.Res();

                // AnzTage
                if (_selEint.Type.IsOvertime)
                {
                    // Overtime entries show DisplayLength instead of a work-day count.
                    dr["Arbeitstage"] = _selEint.DisplayLength;
                }
                else if (_selEint.Type.IstAusZahlung)
                {
                    // Payout entries also show DisplayLength.
                    dr["Arbeitstage"] = _selEint.DisplayLength;
                }
                else
                {
                    // All other types show their length in work days.
                    dr["Arbeitstage"] = _selEint.TotalLengthInWorkDays;
                }

                // Abzug
                dr["Abzug"] = _selEint.UrlaubsAbZug;

                // ANZ Wochentage
                dr["Wochentage"] = _selEint.TotalLengthInDays;

                // Stellvertreter
                if (_selEint.Deputy != null && _selEint.Deputy.ID != 0)
                {
                    // A deputy with ID 0 is treated like no deputy.
                    dr["Stellvertreter"] = _selEint.Deputy.UserFullName;
                }
                else
                {
                    dr["Stellvertreter"] = null;
                }

                // Summe

                if (i < selectedEntries.Count - 1 && (_selEint.User.ID != selectedEntries[i + 1].User.ID || _selEint.Type.ID != selectedEntries[i + 1].Type.ID))
                {
                    // The group total adds the shown Arbeitstage value, which for overtime and
                    // payout entries comes from DisplayLength, so the totals match the sum of
                    // the shown column.
                    summeA = summeA + (decimal)dr["Arbeitstage"];
                    // A group ends when the next entry has another user ID or type ID. For
                    // example, with entries A (user 1, type X, 2 days), B (user 1, X, 3) and C
                    // (user 1, Y, 1), A gets -1 and the running total is 2, B closes the group
                    // with 5 and resets it, and C, as the last row, gets 1.
                    summeW = summeW + _selEint.TotalLengthInDays;

                    // Only the row that closes a group carries real totals.
                    dr["ArbeitstageSumme"] = summeA;
                    dr["WochentageSumme"] = summeW;

                    // The totals are reset so the next group starts from zero.
                    summeA = 0;
                    summeW = 0;
                }
                else if (i == selectedEntries.Count - 1)
                {
                    // The last row always closes the final group; no reset is needed because the
                    // loop ends.
                    summeA = summeA + (decimal)dr["Arbeitstage"];
                    summeW = summeW + _selEint.TotalLengthInDays;

                    dr["ArbeitstageSumme"] = summeA;
                    dr["WochentageSumme"] = summeW;
                }
                else
                {
                    summeA = summeA + (decimal)dr["Arbeitstage"];
                    summeW = summeW + _selEint.TotalLengthInDays;

                    // -1 marks rows inside a group that carry no total of their own.
                    dr["ArbeitstageSumme"] = -1;
                    dr["WochentageSumme"] = -1;
                }

                // add row
                dt.Rows.Add(dr);
            }

            // Datenzeile Meta
            DataRow drMeta = dtMeta.NewRow();

            // I18N Einträge
            foreach (var key in I18N.GetKeys())
            {
                // Fills each I18N column with its text, giving exactly one metadata row for the
                // report.
                drMeta[key] = I18N.Value(key);
            }

            // anderer Daten
            drMeta["Druckdatum"] = DateTime.Now;
            // Company name for the report header.
            drMeta["Firma"] = AbteilungService.GetOrganisationName(0);
            // The version comes from the assembly that runs this code, formatted to major, minor
            // and build.
            var ver = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
            drMeta["Version"] = ver;
            drMeta["Produkt"] = "Evrolor Suite";
            // The period printed on the report is the same Von and Bis that bounded the entry
            // query.
            drMeta["BerichtVon"] = (DateTime)berichtParameter.Value("Von");
            drMeta["BerichtBis"] = (DateTime)berichtParameter.Value("Bis");
            // Both tables go into one data set, which is registered as a whole.
            dtMeta.Rows.Add(drMeta);

            ds.Tables.Add(dt);
            ds.Tables.Add(dtMeta);

            // The data set is registered under "Data", with "Daten" holding the entry rows and
            // "Metadaten" the single header row.
            bericht.Report.RegData("Data", ds);
            // Callers fetch the loaded report through the "report" key.
            berichtParameters.Add("report", bericht.Report);

            return berichtParameters;
        }

        /// <summary>
        /// Method <c>GetBerichte_ZE</c> returns zeiterfassung reports
        /// </summary>
        /// <returns>Bericht Zeiterfassung</returns>
        public static ObservableCollection<BerichtRow> GetBerichte_ZE(bool isEnabled)
        {
            // isEnabled sets the enabled state of three of the reports. The two surcharge reports
            // ignore it and are enabled only when the surcharge license is active and surcharges
            // are switched on in the global settings.
            var list = new ObservableCollection<BerichtRow>();

            // Mitarbeiterstundenkonto
            var alleStundenkonto = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.MitarbeiterstundenkontoAlle).Res(),
                Id = (int)BerichtTyp.MitarbeiterstundenkontoAlle,
                IsEnabled = isEnabled
            };

            // Mitarbeiterstundenkonto PerstNr
            var wizardStundenkonto = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.MitarbeiterstundenkontoWizard).Res(),
                Id = (int)BerichtTyp.MitarbeiterstundenkontoWizard,
                IsEnabled = isEnabled
            };

            // Stundensummen Zuschlag
            var stundensummenZuschlag = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.ZuschlagMitarbeiter).Res(),
                Id = (int)BerichtTyp.ZuschlagMitarbeiter,
                IsEnabled = Facade.Instance.IsZuschlagLizenzAktiviert() && GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv

            };

            // Stundensummen Sonderzuschlag
            var stundensummenSonderzuschlag = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.SonderzuschlagMitarbeiter).Res(),
                Id = (int)BerichtTyp.SonderzuschlagMitarbeiter,
                IsEnabled = Facade.Instance.IsZuschlagLizenzAktiviert() && GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv

            };

            // Monatsüberstunden Bericht
            var monatsUeberstundenAlleMitarbeiter = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.MonatsUeberstunden).Res(),
                Id = (int)BerichtTyp.MonatsUeberstunden,
                IsEnabled = isEnabled
            };

            // Alle Berichte hinzufügen
            list.Add(alleStundenkonto);
            // Items are added in a fixed order, but that order is replaced by the sort on return.
            list.Add(wizardStundenkonto);
            list.Add(stundensummenZuschlag);
            list.Add(stundensummenSonderzuschlag);
            // All five rows go into the list whether enabled or not, so the caller can show them
            // disabled.
            list.Add(monatsUeberstundenAlleMitarbeiter);

            // Alphabetisch nach Name sortieren
            return new ObservableCollection<BerichtRow>(from x in list
                                                        orderby x.Name
                                                        select x);
        }

        /// <summary>
        /// Builds the report choices of the absence area; only the deputies row and the all-months
        /// calendar row can come back disabled with a message.
        /// </summary>
        public static ObservableCollection<BerichtRow> GetBerichte_UM()
        {
            // hasZE comes from the global cache, and zeAktivert from the license check; both must
            // be true for the deputies report.
            var hasZE = GlobalCache.Instance.zeAktiv;
            var zeAktivert = Facade.Instance.IsZeiterfassungAktiviert();

            var list = new ObservableCollection<BerichtRow>();
            // Rows without an explicit IsEnabled keep the BerichtRow default.
            var alleAbwesenheit = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.SummeAbwesenheit).Res(),
                Id = (int)BerichtTyp.SummeAbwesenheit
            };

            var selEintraege = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.SelektionEintraege).Res(),
                Id = (int)BerichtTyp.SelektionEintraege
            };

            var mitarbeiterUrlaub = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.MitarbeiterUrlaub).Res(),
                Id = (int)BerichtTyp.MitarbeiterUrlaub
            };

            var personenSummen = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenSummen).Res(),
                Id = (int)BerichtTyp.PersonenSummen
            };

            var personenEintraege = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenEintraege).Res(),
                Id = (int)BerichtTyp.PersonenEintraege
            };

            var personenEintraegeVorgaben = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenEintraegeVorgaben).Res(),
                Id = (int)BerichtTyp.PersonenEintraegeVorgaben
            };

            var personenDurchschnitt = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenDurchschnitt).Res(),
                Id = (int)BerichtTyp.PersonenDurchschnitt
            };

            var jahresUebersicht = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenJahresUebersicht).Res(),
                Id = (int)BerichtTyp.PersonenJahresUebersicht
            };

            var personenAnzahl = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.PersonenAnzahl).Res(),
                Id = (int)BerichtTyp.PersonenAnzahl
            };

            var kalenderVonBis = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.KalenderVonBis).Res(),
                Id = (int)BerichtTyp.KalenderVonBis
            };

            var fehlendeTage = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.FehlendeTageZE).Res(),
                Id = (int)BerichtTyp.FehlendeTageZE,
            };

            var abwesenheitenListe = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.AbwesenheitenListe).Res(),
                Id = (int)BerichtTyp.AbwesenheitenListe
            };

            var deputies = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.Stellvertreter).Res(),
                Id = (int)BerichtTyp.Stellvertreter                
            };

            var kalenderbericht = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.Kalenderbericht).Res(),
                Id = (int)BerichtTyp.Kalenderbericht
            };

            var kalenderberichtMitarbeiter = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.KalenderberichtMitarbeiter).Res(),
                Id = (int)BerichtTyp.KalenderberichtMitarbeiter
            };
            // When time tracking is off or unlicensed, only the deputies report is disabled, and
            // its message explains why.
            if (!hasZE || !zeAktivert)
            {
                deputies.IsEnabled = false;
                var zusatz = string.Empty;
                // A missing license puts its message first.
                if (!zeAktivert)
                {
                    zusatz = "DialogBerichteMsgZELizenzNichtAktiv".Res();
                }
                if (!hasZE)
                {
                    // When only the time tracking is off, the message is a single text. When both
                    // conditions apply, the two texts are joined by a line break.
                    if (string.IsNullOrWhiteSpace(zusatz))
                    {
                        zusatz = "DialogBerichteMsgZENichtAktiv".Res();
                    }
                    else
                    {
                        zusatz += Environment.NewLine + "DialogBerichteMsgZENichtAktiv".Res();
                    }
                }

                deputies.Message = zusatz;
            }

            // The per-department calendar names carry the localized calendar label and ": " as a
            // prefix, so the name sort places them together under that prefix.
            var kalenderbericht_pro_Abteilung_Einmonatig = new BerichtRow
            {
                // Name Parameterberbarbeitung in :"Res(x)"
                Name = "BerichtTyp.LblKalendar".Res() + ": " + EnumUtil.Description(BerichtTyp.KalenderbericthProAbteilungEinmonatig).Res(),
                Id = (int)BerichtTyp.KalenderbericthProAbteilungEinmonatig
            };
            var kalenderbericht_pro_Abteilung_6Monate = new BerichtRow
            {
                // Name Parameterberbarbeitung in :"Res(x)"
                Name = "BerichtTyp.LblKalendar".Res() + ": " + EnumUtil.Description(BerichtTyp.KalenderbericthProAbteilung6Monate).Res(),
                Id = (int)BerichtTyp.KalenderbericthProAbteilung6Monate
            };
            // This row is disabled with a message when the qualification license is off.
            var kalenderbericht_alle_Monate = new BerichtRow
            {
                Name = EnumUtil.Description(BerichtTyp.KalenderberichtAlleeMonatebeiEinemMonat).Res(),
                Id = (int)BerichtTyp.KalenderberichtAlleeMonatebeiEinemMonat
            };

            // if no qualification license disable qualification report
            if (!LizenzService.IsQualifikationLizenzAktiviert())
            {
                // The row stays in the list, shown as disabled with a license message.
                kalenderbericht_alle_Monate.IsEnabled = false;
                kalenderbericht_alle_Monate.Message = "LizenzenMsgOhneQualification".Res();
            }
            // Alle Berichte
            list.Add(alleAbwesenheit);
            list.Add(personenEintraegeVorgaben);
            list.Add(personenDurchschnitt);
            list.Add(personenSummen);
            list.Add(mitarbeiterUrlaub);
            list.Add(selEintraege);
            list.Add(personenEintraege);
            list.Add(jahresUebersicht);
            list.Add(personenAnzahl);
            list.Add(kalenderVonBis);
            list.Add(fehlendeTage);
            list.Add(abwesenheitenListe);
            list.Add(deputies);
            list.Add(kalenderbericht);
            list.Add(kalenderberichtMitarbeiter);

            // Alle Berichte Kalender
            kalenderbericht_pro_Abteilung_Einmonatig.IsEnabled = true;

            list.Add(kalenderbericht_pro_Abteilung_Einmonatig);
            list.Add(kalenderbericht_pro_Abteilung_6Monate);
            // The list is returned sorted by localized name, so the shown order depends on the
            // language in use.
            list.Add(kalenderbericht_alle_Monate);

            // Alphabetisch nach Name sortieren
            return new ObservableCollection<BerichtRow>(from x in list
                                                        orderby x.Name
                                                        select x);
        }
    }
}
