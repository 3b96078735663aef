/*
 * Builds a printable properties report for one absence calendar entry, using a Stimulsoft report
 * template. The entry is read from the parameter map, and the template is loaded from the report
 * folder. Six DataTables are then filled from the entry and from lookups through Facade.Instance:
 * one metadata row of labels and values, plus tables for deputies, user-defined fields, holidays,
 * data basis and messages. The tables are bundled into a DataSet registered under the name "Data".
 * The report object is returned in a map under the key "report", or null when no entry was passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;


namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// The callback receives a deputy's ID, that deputy's own status and the entry's actual
        /// status. It returns the display text as Key and, as Value, a flag that decides whether
        /// the next deputy in the chain is listed at all.
        /// </summary>
        private static StringHashMap EigenschaftenVonUrlaubBericht(StringHashMap berichtParameter, StringHashMap I18N, Func<ulong?, DeputyStatus, string, KeyValuePair<string, bool>> GetDeputyStatusString)
        {
            // The result map only ever holds the single key "report".
            StringHashMap returnErrechnet = new StringHashMap();
            Evrolor.Zeiterfassung.Data.Bericht rep = new Evrolor.Zeiterfassung.Data.Bericht();
            // The template is resolved and loaded before the entry is checked, so a missing or
            // broken template file fails even when no entry was supplied.
            string BerichtPfad = GetBerichtePfad("EigenschaftenVonUrlaub.mrt");
            rep.Report.Load(BerichtPfad);
            // A value stored under "CalendarEntry" that is not a CalendarEntry throws
            // InvalidCastException here rather than taking the null path below.
            CalendarEntry entry = (CalendarEntry)berichtParameter.Value("CalendarEntry");
           
            if (entry == null)
            {
                // Callers get null, not an empty map, when there is no entry, and must check for
                // it.
                return null;
            }
            // The report template binds to these DataSet, table and column names. Renaming any of
            // them here without changing the template breaks the bindings silently.
            DataSet DicHmStgDs = new DataSet("Gesamt"); // ich brauch DataSet für Stimulsoft Report
            DataTable MetaData = new DataTable("Metadaten");
            DataTable Deputy = new DataTable("Deputys");
            DataTable Felder = new DataTable("Felders");
            DataTable Feiertage = new DataTable("Holidays");
            DataTable Datenbasis = new DataTable("DateBasis");
            DataTable Mitteilung = new DataTable("Messages");
            //# Deputy
            Deputy.Columns.Add("DeputyLabel", typeof(string));
            Deputy.Columns.Add("DeputyValue", typeof(string));
            //# Felder    
            Felder.Columns.Add("FelderLabel", typeof(string));
            Felder.Columns.Add("FelderValue", typeof(string));
            //# Feiertage
            Feiertage.Columns.Add("HolidayValue", typeof(string));
            //# Datenbasis
            Datenbasis.Columns.Add("DateBasisLabel", typeof(string));
            Datenbasis.Columns.Add("DateBasisValue", typeof(string));
            // Mitteuilung
            Mitteilung.Columns.Add("GesendetAm", typeof(string));
            Mitteilung.Columns.Add("Absender", typeof(string));
            Mitteilung.Columns.Add("Ampfanger", typeof(string));
            Mitteilung.Columns.Add("Nachricht", typeof(string));
            Mitteilung.Columns.Add("GelesenAm", typeof(string));
            //// Da nehme ich nur Spaltenname aus I18N 
            foreach (string key in I18N.GetKeys())
            {

                MetaData.Columns.Add(key, typeof(string));
            }
            // Labels hinzufügen
            MetaData.Columns.Add("DocumentTitle", typeof(string));
            // Druckdatum is the only DateTime column; every other metadata column holds
            // preformatted text.
            MetaData.Columns.Add("Druckdatum", typeof(DateTime));
            MetaData.Columns.Add("Firma", typeof(string));
            MetaData.Columns.Add("Version", typeof(string));
            MetaData.Columns.Add("Produkt", typeof(string));
            MetaData.Columns.Add("MitarbeiterName", typeof(string));
            MetaData.Columns.Add("InformationenTitle", typeof(string));
            MetaData.Columns.Add("NachrichrenverlaugTitle", typeof(string));
            MetaData.Columns.Add("EintragTitle", typeof(string));
            MetaData.Columns.Add("NameKlaseeLabel", typeof(string));
            MetaData.Columns.Add("UserNameLabel", typeof(string));
            MetaData.Columns.Add("ErstellungsdatumLabel", typeof(string));
            MetaData.Columns.Add("LetzteAnderungLabel", typeof(string));
            MetaData.Columns.Add("StatusLabel", typeof(string));
            MetaData.Columns.Add("PeriodLabel", typeof(string));
            MetaData.Columns.Add("StartEndeLabel", typeof(string));
            MetaData.Columns.Add("KommentarLabel", typeof(string));
            MetaData.Columns.Add("FelderTitle", typeof(string));
            MetaData.Columns.Add("MitarbeiterTitle", typeof(string));
            MetaData.Columns.Add("NameAbteilungLabel", typeof(string));
            MetaData.Columns.Add("PersonalnummerLabel", typeof(string));
            MetaData.Columns.Add("LandRegionLabel", typeof(string));
            MetaData.Columns.Add("VerfallsdatumLabel", typeof(string));
            MetaData.Columns.Add("FeiertageTitle", typeof(string));
            MetaData.Columns.Add("DatenbasisTitle", typeof(string));
            MetaData.Columns.Add("GesendetAmlabel", typeof(string));
            MetaData.Columns.Add("AbsenderLabel", typeof(string));
            MetaData.Columns.Add("EmpfangerLabel", typeof(string));
            MetaData.Columns.Add("NachrichtLabel", typeof(string));
            MetaData.Columns.Add("GelesenAmLabel", typeof(string));
            // Value
            MetaData.Columns.Add("NameKlaseeValue", typeof(string));
            MetaData.Columns.Add("ErstellungsdatumValue", typeof(string));
            MetaData.Columns.Add("LetzteAnderungValue", typeof(string));
            MetaData.Columns.Add("StatusValue", typeof(string));
            MetaData.Columns.Add("PeriodValue", typeof(string));
            MetaData.Columns.Add("StartEndeValue", typeof(string));
            MetaData.Columns.Add("KommentarValue", typeof(string));
            MetaData.Columns.Add("NameAbteilungValue", typeof(string));
            MetaData.Columns.Add("PersonalnummerValue", typeof(string));
            MetaData.Columns.Add("LandRegionValue", typeof(string));
            MetaData.Columns.Add("VerfallsdatumValue", typeof(string));
            MetaData.Columns.Add("Vorgesetzer", typeof(string));
            // This single row carries every label and scalar value. It is only attached to
            // MetaData near the end, after all sections have written into it.
            DataRow Metarow = MetaData.NewRow();


            foreach (string key in I18N.GetKeys())
            {
                // The explicit cast means an I18N value that is not a string throws
                // InvalidCastException.
                Metarow[key] = (string)I18N.Value(key);
            }
            // The resource string receives four arguments in this order: absence type name, the
            // user's full name, then start and end in short-date ("d") form.
            string DocumentTitle = string.Format(SuiteI18N.Res("BerichtEigenschatenVoEintragTitle"),
                entry.Type.AbsName, entry.User.UserFullName, entry.EntryStart.ToString("d"), entry.EntryEnd.ToString("d"));
            Metarow["DocumentTitle"] = DocumentTitle;
            Metarow["Druckdatum"] = DateTime.Now;
            Metarow["Firma"] = AbteilungService.GetOrganisationName(0);
            // The version comes from the assembly that contains this method, not from the calling
            // application.
            string Version = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Metarow["Version"] = Version;
            Metarow["Produkt"] = "Evrolor Suite";
            Metarow["MitarbeiterName"] = entry.User.UserFullName;
            Metarow["InformationenTitle"] = SuiteI18N.Res("TxtTabInformationen");
            Metarow["NachrichrenverlaugTitle"] = SuiteI18N.Res("TxtNachrichtenverlauf");
            Metarow["EintragTitle"] = SuiteI18N.Res("DialogEntryPropertiesLabelEntry");
            Metarow["NameKlaseeLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelName");
            Metarow["UserNameLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelUserName");
            Metarow["ErstellungsdatumLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabeCreationDate");
            Metarow["LetzteAnderungLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelLastChanged");
            Metarow["StatusLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelStatus");
            Metarow["PeriodLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelPeriod");
            Metarow["StartEndeLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelBeginEnd");
            Metarow["KommentarLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelComment");
            Metarow["FelderTitle"] = SuiteI18N.Res("DialogEntryPropertiesLabelUserDefinedFields");
            Metarow["MitarbeiterTitle"] = SuiteI18N.Res("DialogEntryPropertiesLabelEmployee");
            Metarow["NameAbteilungLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelOrgUnit");
            Metarow["PersonalnummerLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelPersonelNumber");
            Metarow["LandRegionLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelRegion");
            Metarow["VerfallsdatumLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelExpirationDate");
            Metarow["FeiertageTitle"] = SuiteI18N.Res("DialogEntryPropertiesLabelConcernedHolidays");
            Metarow["DatenbasisTitle"] = SuiteI18N.Res("DialogEntryPropertiesLabelBaseData");
            Metarow["GesendetAmlabel"] = SuiteI18N.Res("DialogEntryPropertiesListItemSent");
            Metarow["AbsenderLabel"] = SuiteI18N.Res("DialogEntryPropertiesListItemSender");
            Metarow["EmpfangerLabel"] = SuiteI18N.Res("DialogEntryPropertiesListItemRecipient");
            Metarow["NachrichtLabel"] = SuiteI18N.Res("DialogEntryPropertiesListItemMessage");
            Metarow["GelesenAmLabel"] = SuiteI18N.Res("DialogEntryPropertiesListItemRead");
            Metarow["Vorgesetzer"] = SuiteI18N.Res("DialogEntryPropertiesLblVorgesetzer");
            string myMsgStr = string.Empty;
            //# Value
            Metarow["NameKlaseeValue"] = entry.Type.AbsName + "(" + entry.Type.ClassLabel + ")";

            // The first change entry is treated as the creator. With no change entries, only the
            // timestamp in "g" form (short date plus short time) is shown.
            if (entry.ChangeEntries.Count == 0)
            {
                myMsgStr = entry.EntryTimeStamp.ToString("g");
            }
            else
            {
                myMsgStr = entry.EntryTimeStamp.ToString("g")
                    + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + entry.ChangeEntries[0].ChangerUser.UserFullName;
            }
            Metarow["ErstellungsdatumValue"] = myMsgStr;

            // The last element of ChangeEntries is the latest change. Its name is built from
            // FirstName and SurName instead of UserFullName, so the two can differ in format.
            if (entry.ChangeEntries.Count == 0)
            {
                myMsgStr = "-";
            }
            else
            {
                myMsgStr =
                    entry.ChangeEntries[entry.ChangeEntries.Count - 1].ChangeDate.ToString("g")
                    + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + entry.ChangeEntries[entry.ChangeEntries.Count - 1].ChangerUser.FirstName + " "
                    + entry.ChangeEntries[entry.ChangeEntries.Count - 1].ChangerUser.SurName;
            }
            Metarow["LetzteAnderungValue"] = myMsgStr;

            // The resource key is the fixed prefix plus the string form of ActualStatus, so every
            // status value needs a matching "CalendarEntryChangeType…" resource.
            string EntryState = "CalendarEntryChangeType" + entry.ActualStatus; // eintag status(restcrict->real)
            Metarow["StatusValue"] = SuiteI18N.Res(EntryState);

            Metarow["PeriodValue"] = entry.EntryDayTime.Name;
            // Dates only are shown when both start and end fall at 00:00; seconds are ignored. An
            // entry from 00:00 to 12:30 takes the else branch and shows both times.
            if (entry.EntryStart.Hour == 0 && entry.EntryStart.Minute == 0
               && entry.EntryEnd.Hour == 0 && entry.EntryEnd.Minute == 0)
            {
                myMsgStr = entry.EntryStart.ToShortDateString() + " " +
                          SuiteI18N.Res("DialogEntryPropertiesLabelTo") + " " +
                          entry.EntryEnd.ToShortDateString();
            }
            else
            {
                myMsgStr = entry.EntryStart.ToString("g") + " " +
                           SuiteI18N.Res("DialogEntryPropertiesLabelTo") + " " +
                           entry.EntryEnd.ToString("g");
            }
            Metarow["StartEndeValue"] = myMsgStr;
            Metarow["KommentarValue"] = entry.Comment;
            //## Felder

            ObservableCollection<FeldBenutzerdefiniert> userFields = Facade.Instance.GetUserDefinedFields(entry.Type.ID, entry.ID);
            if (userFields.Count > 0)
            {

                foreach (FeldBenutzerdefiniert customField in userFields)
                {
                    DataRow FelderNew = Felder.NewRow();
                    FelderNew["FelderLabel"] = customField.Name;
                    FelderNew["FelderValue"] = customField.Value;
                    Felder.Rows.Add(FelderNew);
                }
            }
            else
            {
                // A "-" placeholder row keeps the fields table from being empty when the entry has
                // no user-defined fields.
                DataRow FelderNew = Felder.NewRow();
                FelderNew["FelderLabel"] = "-";
                FelderNew["FelderValue"] = "";
                Felder.Rows.Add(FelderNew);
            }




            //#Mitarbeiter
            Metarow["NameAbteilungValue"] = entry.User.OrgUnit.Name;
            Metarow["PersonalnummerValue"] = entry.User.PersonalNumber;
            Datelist planBasis = Facade.Instance.GetRegionOfUser(entry.User.ID);
            // An empty name means no region. A whitespace-only name passes this check and is
            // printed, while the parent test below uses IsNullOrWhiteSpace. With a named parent
            // the text reads "Parent (Child)".
            if (!string.IsNullOrEmpty(planBasis.DateListName))
            {
                if (planBasis.Parent != null && !string.IsNullOrWhiteSpace(planBasis.Parent.DateListName))
                {
                    myMsgStr =
                        planBasis.Parent.DateListName + " (" + planBasis.DateListName
                                                            + ")";
                }
                else
                {
                    myMsgStr = planBasis.DateListName;
                }
            }
            else
            {
                myMsgStr = SuiteI18N.Res("DialogEntryPropertiesLabelNoRegionAssigned");
            }
            Metarow["LandRegionValue"] = myMsgStr;

            // The expiration is looked up for the year the entry starts in, even when the entry
            // runs into the following year.
            DateTime? expirDate = Facade.Instance.GetLeaveExpiration(entry.User.ID, entry.EntryStart.Year);
            if (!expirDate.HasValue)
            {
                myMsgStr = SuiteI18N.Res("DialogEntryPropertiesLabelNoExpirationDate");
            }
            else
            {
                myMsgStr = expirDate.Value.ToShortDateString();
            }
            Metarow["VerfallsdatumValue"] = myMsgStr;

            // Deputy
            if (entry.Deputy != null && entry.Deputy.ID != 0)
            {
                // The entry's ActualStatus is passed with each deputy's own status, so the
                // callback can word each deputy's state relative to the entry.
                KeyValuePair<string, bool> statusKVP = GetDeputyStatusString(entry.Deputy.ID, entry.deputyStatus1,
                            entry.ActualStatus);
                DataRow DeputyNew = Deputy.NewRow();
                DeputyNew["DeputyLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelDeputizedBy");
                DeputyNew["DeputyValue"] = statusKVP.Key;
                bool existDeputy = statusKVP.Value;
                Deputy.Rows.Add(DeputyNew);

                // Deputy
                if (existDeputy && entry.Deputy2 != null && entry.Deputy2.ID != 0)
                {
                    statusKVP = GetDeputyStatusString(entry.Deputy2.ID, entry.deputyStatus2,
                           entry.ActualStatus);
                    DeputyNew = Deputy.NewRow();
                    DeputyNew["DeputyLabel"] = "";
                    DeputyNew["DeputyValue"] = statusKVP.Key;
                    existDeputy = statusKVP.Value;
                    Deputy.Rows.Add(DeputyNew);
                    if (existDeputy && entry.Deputy3 != null && entry.Deputy3.ID != 0)
                    {
                        statusKVP = GetDeputyStatusString(entry.Deputy3.ID, entry.deputyStatus3,
                              entry.ActualStatus);
                        DeputyNew = Deputy.NewRow();
                        DeputyNew["DeputyLabel"] = "";
                        DeputyNew["DeputyValue"] = statusKVP.Key;
                        existDeputy = statusKVP.Value;
                        Deputy.Rows.Add(DeputyNew);
                        if (existDeputy && entry.Deputy4 != null && entry.Deputy4.ID != 0)
                        {
                            statusKVP = GetDeputyStatusString(entry.Deputy4.ID, entry.deputyStatus4,
                                  entry.ActualStatus);
                            DeputyNew = Deputy.NewRow();
                            DeputyNew["DeputyLabel"] = "";
                            DeputyNew["DeputyValue"] = statusKVP.Key;
                            existDeputy = statusKVP.Value;
                            Deputy.Rows.Add(DeputyNew);
                            if (existDeputy && entry.Deputy5 != null && entry.Deputy5.ID != 0)
                            {
                                statusKVP = GetDeputyStatusString(entry.Deputy5.ID, entry.deputyStatus5,
                                      entry.ActualStatus);
                                DeputyNew = Deputy.NewRow();
                                DeputyNew["DeputyLabel"] = "";
                                DeputyNew["DeputyValue"] = statusKVP.Key;
                                // The fifth deputy's returned flag is not read, because no sixth
                                // slot follows.
                                Deputy.Rows.Add(DeputyNew);
                            }
                        }
                    }
                }
            }

            else
            {
                // Without a first deputy, nothing from slots two to five is shown, even if those
                // slots are set.
                DataRow DeputyNew = Deputy.NewRow();
                DeputyNew["DeputyLabel"] = SuiteI18N.Res("DialogEntryPropertiesLabelDeputizedBy");
                DeputyNew["DeputyValue"] = SuiteI18N.Res("DialogEntryPropertiesLabelNoSubstituteAssigned");
                Deputy.Rows.Add(DeputyNew);
            }
            //Feiertage
            bool hasAnyHollyday = false;
            // A Mitarbeiter context is built from the user ID, used both as ID and as KtxId, only
            // to ask the shift check below about this employee.
            var employee = new Mitarbeiter
            {
                ID = entry.User.ID,
                KtxId = entry.User.ID,
                KtxTyp = KontextTyp.Mitarbeiter
            };
            // The shift check uses the holiday's stored DateValue, while the range test uses
            // GetHolidayValue per year, so the skip decision is made once per holiday, not per
            // year.
            foreach (CalendarDate CalD in Facade.Instance.GetHolidayListOfUser(entry.User.ID))
            {
                // Schichtbetrieb
                if (MitarbeiterService.IstSchichtbetriebAmTag(CalD.DateValue, employee))
                {
                    continue;
                }

                // Each calendar year touched by the entry is tested, so an entry crossing the year
                // boundary can list the same holiday once for each year it falls into. Bounds are
                // inclusive on both ends.
                for (int year = entry.EntryStart.Year; year <= entry.EntryEnd.Year; year++)
                {
                    if (CalD.GetHolidayValue(year) >= entry.EntryStart
                        && CalD.GetHolidayValue(year) <= entry.EntryEnd)
                    {
                        DataRow HolidayNew = Feiertage.NewRow();
                        HolidayNew["HolidayValue"] = CalD.Name;
                        Feiertage.Rows.Add(HolidayNew);
                        hasAnyHollyday = true;
                    }
                }
            }
            // A placeholder row keeps the holidays table from being empty.
            if (!hasAnyHollyday)
            {
                DataRow HolidayNew = Feiertage.NewRow();
                HolidayNew["HolidayValue"] = SuiteI18N.Res("DialogEntryPropertiesLabelNoHolidays");
                Feiertage.Rows.Add(HolidayNew);
            }
            //## Datenbasis
            string StrArt = "";
            // The days unit label is the default. The overtime and payout branches overwrite it
            // with an hours text built from DisplayLength, which is treated as a number of hours.
            string StrWert = SuiteI18N.Res("DialogEntryPropertiesLabelDayDays");
            if (entry.Type.IsOvertime)
            {
                // An overtime class other than these two leaves StrArt empty, so the row is
                // printed with a blank label.
                if (entry.Type.CalClass == "OVERTIME_MADE")
                {
                    StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelOvertimeMade");
                }
                else if (entry.Type.CalClass == "OVERTIME_TAKEN")
                {
                    StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelOvertimeTaken");
                }
                StrWert = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours(entry.DisplayLength), false) + " " + SuiteI18N.Res("DialogEntryOverviewLabelHours");
                DataRow DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = StrWert;
                Datenbasis.Rows.Add(DateBasisNew);
            }

            else if (entry.Type.IstAusZahlung)
            {
                // The resource key is built with nameof, so renaming the Auszahlen member changes
                // the key and needs a matching resource.
                StrArt = SuiteI18N.Res("UberstundenEintragArt." + nameof(UberstundenEintragArt.Auszahlen));
                StrWert = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours(entry.DisplayLength), false) + " " + SuiteI18N.Res("DialogEntryOverviewLabelHours");
                DataRow DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = StrWert;
                Datenbasis.Rows.Add(DateBasisNew);
            }
            else
            {
                // Plain absences get four rows: calendar days, work days, the deduction (or leave
                // modification for LEAVEMOD_PRESENCE), and remaining leave. Each number is
                // followed by a space and the days unit.
                StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelWochentage");
                myMsgStr = entry.TotalLengthInDays.ToString() + " "
                   + StrWert;
                DataRow DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = myMsgStr;
                Datenbasis.Rows.Add(DateBasisNew);

                StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelWorkDays");
                myMsgStr = entry.TotalLengthInWorkDays.ToString() + " "
                   + StrWert;
                DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = myMsgStr;
                Datenbasis.Rows.Add(DateBasisNew);

                if (entry.Type.CalClass == "LEAVEMOD_PRESENCE")
                {
                    StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelLeaveModificarions");
                }
                else
                {
                    StrArt = SuiteI18N.Res("DialogEntryPropertiesLabelAbzug");
                }

                myMsgStr = entry.UrlaubsAbZug.ToString() + " "
                   + StrWert;
                DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = myMsgStr;
                Datenbasis.Rows.Add(DateBasisNew);

                // Remaining leave is taken for the year the entry ends in, while the expiration
                // date above uses the start year.
                VacationYearStatisticsVM myVacationStat = Facade.Instance.GetVacationYearStatisticsForUserWithID(entry.User.ID, entry.EntryEnd.Year);
                StrArt = SuiteI18N.Res("DialogBerichteResturlaub") + " (" + entry.EntryEnd.Year.ToString() + ")";
                myMsgStr = myVacationStat.LeaveRemaining.ToString() + " "
                   + StrWert;
                DateBasisNew = Datenbasis.NewRow();
                DateBasisNew["DateBasisLabel"] = StrArt;
                DateBasisNew["DateBasisValue"] = myMsgStr;
                Datenbasis.Rows.Add(DateBasisNew);
            }
            //##Messages
            foreach (UserMessageVer2 uMV2 in Facade.Instance.GetUserMessagesByCalEntry(entry.ID))
            {
                if (uMV2.IsUnread)
                {
                    uMV2.StringMsgRead = SuiteI18N.Res("DialogEntryPropertiesLabelUnread");
                }
                else
                {
                    // Read messages show their read time in "g" form; unread ones show a localized
                    // marker instead.
                    uMV2.StringMsgRead = uMV2.MsgRead.ToString("g");
                }
                DataRow MessageNew = Mitteilung.NewRow();
                MessageNew["GesendetAm"] = uMV2.MsgDate.ToString("g");
                MessageNew["Absender"] = uMV2.FromUser.UserFullName;
                MessageNew["Ampfanger"] = uMV2.ToUser.UserFullName;
                MessageNew["Nachricht"] = uMV2.Subject;
                MessageNew["GelesenAm"] = uMV2.StringMsgRead;
                // Unlike the other sections, no placeholder is added, so the messages table stays
                // empty when the entry has no messages.
                Mitteilung.Rows.Add(MessageNew);
            }
            // The metadata row is attached only now, after every section has filled its columns.
            MetaData.Rows.Add(Metarow);
            DicHmStgDs.Tables.Add(Deputy);
            DicHmStgDs.Tables.Add(Felder);
            DicHmStgDs.Tables.Add(Feiertage);
            DicHmStgDs.Tables.Add(Datenbasis);
            DicHmStgDs.Tables.Add(Mitteilung);
            DicHmStgDs.Tables.Add(MetaData);

            // The data is registered under "Data", the source name the template must use. The
            // report is returned with its data registered; this method does not render it.
            rep.Report.RegData("Data", DicHmStgDs);
            returnErrechnet.Add("report", rep.Report);
            return returnErrechnet;
        }
    }
}
