/*
 * Builds the row data for a monthly department report of tracked working time. ZEAbteilingMonats
 * unpacks the report parameters, passes the units to FillAbteilungEntries, and hands the resulting
 * row list to MonatsberichtService.GenerateMonatsberichtAbteilungen. For each unit, in input
 * order, FillAbteilungEntries emits one row per eligible employee, followed by a sum row if the
 * unit produced at least one employee row. It then appends a grand-total row built only from those
 * unit sum rows. Employee rows take the month's hour figures as TimeSpans and carry remaining
 * leave both as a decimal and as formatted text.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using EvroLor.UserManagement;
using EvroLor.Utils;
using ClosedXML.Excel;
using Evrolor.Zeiterfassung.Logic.Service;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Stimulsoft.Report;
using Stimulsoft.Base;
using Stimulsoft.Report.Export;
using System.Windows;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using User = Evrolor.Zeiterfassung.Data.User;

namespace QuavaTor.Businnes.Service {
    public partial class BerichtService {

        /// <summary>
        /// Converts a number of hours to a TimeSpan and rounds it with RoundMinutes before
        /// formatting. The industrieZeit flag is passed through to the formatter unchanged.
        /// </summary>
        private static string GetTimeSpanString(double hours, bool industrieZeit) {
            return TimeSpanUtil.getTimespanFormatted(
                Evrolor.Common.TimeSpanUtil.RoundMinutes(TimeSpan.FromHours(hours)),
                industrieZeit);
        }

        /// <summary>
        /// Reads isSyncService, IsIndustriestunden, BerichtMonat, BerichtOwner and Abteilungen from
        /// the parameter map, builds the rows, and returns whatever the Monatsbericht generator
        /// returns for them.
        /// </summary>
        private static StringHashMap ZEAbteilingMonats(EvroLor.Utils.StringHashMap berichtParameter, string lang) {
            bool isSyncService = false;
            bool dauerInIndustriestunden = false;
            // The lang argument is overwritten before use, so every label lookup and number format
            // below runs with de-DE, whatever the caller passed.
            lang = "de-DE"; //culture all the time de-DE because we need the conversion to ',' instead of '.' for decimals
            // Both flags are optional keys and stay false when absent. The three values read after
            // them are cast without a ContainsKey check.
            if (berichtParameter.ContainsKey("isSyncService")) {
                isSyncService = (bool)berichtParameter.Value("isSyncService");
            }
            if (berichtParameter.ContainsKey("IsIndustriestunden")) {
                dauerInIndustriestunden = (bool)berichtParameter.Value("IsIndustriestunden");
            }
            DateTime monat = (DateTime)berichtParameter.Value("BerichtMonat");
            var owner = (Mitarbeiter)berichtParameter.Value("BerichtOwner");
            var abteilungen = (ObservableCollection<OrganisationalUnit>)berichtParameter.Value("Abteilungen");

            // Deactivated members are always excluded from this report, because this value is
            // fixed rather than read from the parameters.
            var showDeactivated = false;

            ObservableCollection<AbteilungListItemObject> filledAbteilungList = FillAbteilungEntries(
                abteilungen,
                monat,
                isSyncService,
                showDeactivated,
                lang,
                dauerInIndustriestunden);

            // The owner and sync flag go straight to the generator, together with a constant 0 as
            // the last argument.
            return MonatsberichtService.GenerateMonatsberichtAbteilungen(filledAbteilungList, monat, owner, isSyncService, 0);
        }

        /// <summary>
        /// Resulting list order: each unit's employee rows, then that unit's sum row
        /// (IsAbteilungSumme), and one final total row (IsGesamtSumme). The total row is always
        /// appended, so even an empty unit list returns one all-zero total row.
        /// </summary>
        private static ObservableCollection<AbteilungListItemObject> FillAbteilungEntries(
            ObservableCollection<OrganisationalUnit> Abteilungen,
            DateTime monat,
            bool isSyncService,
            bool showDeactivated,
            string lang,
            bool dauerInIndustriestunden) {
            // With the de-DE culture from the caller, ci.LCID makes the leave text use that
            // culture's number format.
            var ci = new CultureInfo(lang);

            var abteilungList = new ObservableCollection<AbteilungListItemObject>();

            // Fetched once for the month and searched linearly with Any for every employee. Only
            // employees whose ID appears here can produce a row.
            var viewableUsers = CanViewUserList(monat);
            // Declared null and not assigned afterwards, so the total row's AbgeschlossenDatum
            // ends up null.
            DateTime? saturday1st = null;
            // Collects the leave totals of units that produced rows. It therefore equals the sum
            // of the Resturlaub values on the unit sum rows.
            decimal sumResturlaub = 0;
            foreach (var abteilung in Abteilungen) {
                decimal sumResturlaubAbteilung = 0;
                // Counts the employee rows added for the current unit. A unit whose members are
                // all filtered out gets no sum row.
                int count = 0;//the sum block is only inserted when there is at least one user in the organizationallist
                foreach (var ma in Facade.Instance.GetMitarbeitersOnyInUnit(abteilung.ID, showDeactivated)) {
                    if (!viewableUsers.Any(a => a.UserId == ma.ID))
                        continue;
                    // In sync-service mode the per-user permission check is bypassed, but the
                    // viewableUsers filter above still applies.
                    if (isSyncService || SingletonBusinessFacade.Instance.LoggedUserMayViewTimeStampsOfUser(ma.ID)) {
                        var maEnstellungen = Facade.Instance.GetMitarbeiterEinstellungen(ma.ID);
                        // Employees with time tracking turned off in their settings are skipped
                        // entirely.
                        if (maEnstellungen.ZeiterfassungAktiv) {
                            // Skips people who join at or after monat plus one month. For example,
                            // with monat = 1 March an entry date of 1 April is skipped, while 31
                            // March is kept.
                            if (ma.EntryDate != null && ((DateTime)ma.EntryDate).CompareTo(monat.AddMonths(1)) >= 0)
                                continue;
                            // Skips people whose retirement date is before monat. With monat = 1
                            // March, someone retired on 28 February is dropped, while someone
                            // retiring on 1 March stays in.
                            if (ma.RetirementDate != null && ((DateTime)ma.RetirementDate).CompareTo(monat) < 0)
                                continue;

                            var maTag = SingletonBusinessFacade.Instance.IsMonatAbgeschlossen(ma.ID, monat);

                            // Surcharges are evaluated only when globally enabled. An employee's
                            // own setting can then switch them off or on, but it cannot enable
                            // them while the global flag is off. A null employee setting keeps the
                            // global value.
                            var checkZuschlag = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv;
                            if (checkZuschlag) {
                                if (maEnstellungen.ZuschlagAktivMA != null) {
                                    checkZuschlag = (bool)maEnstellungen.ZuschlagAktivMA;
                                }
                            }
                            // Supplies every per-month figure of the row. Most of them are hour
                            // values and are converted to TimeSpan through FromDoubleHours below.
                            var maWerte = SingletonBusinessFacade.Instance.GetData4Monatsbericht(ma, monat, checkZuschlag);
                            var MonatIst = maWerte.Arbeitszeit;
                            var MonatSoll = maWerte.SollArbeitszeit;
                            var MonatDiff = maWerte.DiffArbeitszeit;
                            // Remaining leave in days for the month. A null result counts as 0 in
                            // the unit sum and is shown as zero, so a missing value never blocks
                            // the row.
                            var Resturlaub = SingletonBusinessFacade.Instance.GetRemainingLeaveOfUserInDays(new User() { ID = ma.ID }, monat);
                            sumResturlaubAbteilung += Resturlaub ?? 0;
                            if (Resturlaub == null) {
                                Resturlaub = decimal.Zero;
                            }

                            // Each employee row is tagged with the unit's ID and name, so the sum
                            // pass below can pick the unit's rows out of the shared list.
                            abteilungList.Add(new AbteilungListItemObject() {
                                AbteilungName = abteilung.Name,
                                AbteilungID = abteilung.ID,
                                MitarbeiterName = ma.FullName,
                                MitarbeiterID = ma.ID,

                                AbgeschlossenDatum = maWerte.AbgeschlossenAm,
                                MonatIstTS = MonatIst,
                                MonatSollTS = MonatSoll,
                                MonatSaldoTS = MonatDiff,

                                InIndustriestunden = dauerInIndustriestunden,
                                AusbezahltTS = TimeSpanUtil.FromDoubleHours(maWerte.UeberstundenAusbezahlt),
                                GenommenTS = TimeSpanUtil.FromDoubleHours(maWerte.UeberstundenGenommen),
                                GutSchriftTS = TimeSpanUtil.FromDoubleHours(maWerte.UberstundenGutSchrift),
                                ReduzierungTS = TimeSpanUtil.FromDoubleHours(maWerte.UeberstundenReduzierung),

                                ZuschlageTS = maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(monat, false),
                                ZuschlageTSTaxFree = maWerte.ZuschlagWerte.GetSumOfMonatOfProzent(monat, true),

                                UeberstundenVerfallenTS = TimeSpanUtil.FromDoubleHours(maWerte.Verfallen),
                                UeberstundenGekapptUmTS = TimeSpanUtil.FromDoubleHours(maWerte.Gekappt),
                                UeberstundenNachEntnahmeTS = TimeSpanUtil.FromDoubleHours(maWerte.NachEntnahme),
                                Verfall_KontoMaxTS = TimeSpanUtil.FromDoubleHours(maWerte.Verfall_KontoMax),

                                MonatUebertragTS = TimeSpanUtil.FromDoubleHours(maWerte.UeberstundenUebertrag),
                                MonatGesamtTS = TimeSpanUtil.FromDoubleHours(maWerte.NachEntnahme),
                                UeberstundenStandardTS = TimeSpanUtil.FromDoubleHours(maWerte.StandardkontoAktuell),

                                ResturlaubDec = Resturlaub,
                                Resturlaub = DoubleUtil.getDoubleFormatted(Resturlaub.Value, ci.LCID, 1),

                            });
                            // Only rows that were actually added are counted, so skipped employees
                            // do not trigger a sum row.
                            count++;
                        }
                    }
                }
                // Sums are built only for units with at least one row. The unit's leave total is
                // added to the grand leave total here, together with its sum row.
                if (count != 0) {
                    sumResturlaub += sumResturlaubAbteilung;
                    var MonatIst = TimeSpan.FromSeconds(0);
                    var MonatSoll = TimeSpan.FromSeconds(0);
                    var MonatSaldo = TimeSpan.FromSeconds(0);
                    var UeberstundenVerfallen = TimeSpan.FromSeconds(0);
                    var UeberstundenGekapptUm = TimeSpan.FromSeconds(0);
                    var MonatUebertrag = TimeSpan.FromSeconds(0);
                    var MonatGesamt = TimeSpan.FromSeconds(0);
                    var UeberstundenStandard = TimeSpan.FromSeconds(0);
                    var sAusbezahlt = TimeSpan.FromSeconds(0);
                    var sGenommen = TimeSpan.FromSeconds(0);
                    var sGutSchrift = TimeSpan.FromSeconds(0);
                    var sReduzierung = TimeSpan.FromSeconds(0);
                    var sZuschlag = TimeSpan.FromSeconds(0);
                    var sZuschlagTaxFree = TimeSpan.FromSeconds(0);
                    var sZuschlagBezahlenTax = TimeSpan.FromSeconds(0);
                    var sZuschlagBezahlenTaxFree = TimeSpan.FromSeconds(0);
                    var Verfall_KontoMax = TimeSpan.FromSeconds(0);

                    //GetSum
                    foreach (var abteilungListItemObject in abteilungList.ToList()) {
                        if (abteilung.ID == abteilungListItemObject.AbteilungID) {
                            MonatIst += abteilungListItemObject.MonatIstTS;
                            MonatSoll += abteilungListItemObject.MonatSollTS;
                            MonatSaldo += abteilungListItemObject.MonatSaldoTS;
                            UeberstundenVerfallen += abteilungListItemObject.UeberstundenVerfallenTS;
                            UeberstundenGekapptUm += abteilungListItemObject.UeberstundenGekapptUmTS;
                            MonatUebertrag += abteilungListItemObject.MonatUebertragTS;
                            MonatGesamt += abteilungListItemObject.MonatGesamtTS;
                            UeberstundenStandard += abteilungListItemObject.UeberstundenStandardTS;
                            sAusbezahlt += abteilungListItemObject.AusbezahltTS;
                            sGenommen += abteilungListItemObject.GenommenTS;
                            sGutSchrift += abteilungListItemObject.GutSchriftTS;
                            sReduzierung += abteilungListItemObject.ReduzierungTS;
                            sZuschlag += abteilungListItemObject.ZuschlageTS;
                            sZuschlagTaxFree += abteilungListItemObject.ZuschlageTSTaxFree;
                            sZuschlagBezahlenTax += abteilungListItemObject.ZuschlageBezahlenTaxTS;
                            sZuschlagBezahlenTaxFree += abteilungListItemObject.ZuschlageBezahlenTaxFreeTS;
                            Verfall_KontoMax += abteilungListItemObject.Verfall_KontoMaxTS;
                        }
                    }

                    // The unit sum row reuses the unit's ID and name and uses a localized "sum"
                    // label in the employee-name column. IsAbteilungSumme marks it for the total
                    // pass below.
                    var sumObject = new AbteilungListItemObject() {
                        AbteilungName = abteilung.Name,
                        AbteilungID = abteilung.ID,
                        MitarbeiterName = SuiteI18N.Res("TxtSum", lang) + ":",

                        MonatIstTS = MonatIst,
                        MonatSollTS = MonatSoll,
                        MonatSaldoTS = MonatSaldo,
                        UeberstundenVerfallenTS = UeberstundenVerfallen,
                        UeberstundenGekapptUmTS = UeberstundenGekapptUm,
                        MonatUebertragTS = MonatUebertrag,
                        MonatGesamtTS = MonatGesamt,
                        UeberstundenStandardTS = UeberstundenStandard,
                        ResturlaubDec = sumResturlaubAbteilung,
                        Resturlaub = DoubleUtil.getDoubleFormatted(sumResturlaubAbteilung, ci.LCID, 1),
                        InIndustriestunden = dauerInIndustriestunden,
                        AusbezahltTS = sAusbezahlt,
                        GenommenTS = sGenommen,
                        GutSchriftTS = sGutSchrift,
                        ReduzierungTS = sReduzierung,
                        ZuschlageTS = sZuschlag,
                        ZuschlageTSTaxFree = sZuschlagTaxFree,
                        ZuschlageBezahlenTaxTS = sZuschlagBezahlenTax,
                        ZuschlageBezahlenTaxFreeTS = sZuschlagBezahlenTaxFree,
                        Verfall_KontoMaxTS = Verfall_KontoMax,

                        IsAbteilungSumme = true
                    };
                    // The sum row is appended only after the scan, so it is never added into its
                    // own totals.
                    abteilungList.Add(sumObject);
                }
            }

            var MonatIstTS = TimeSpan.FromSeconds(0);
            var MonatSollTS = TimeSpan.FromSeconds(0);
            var MonatSaldoTS = TimeSpan.FromSeconds(0);
            var UeberstundenVerfallenTS = TimeSpan.FromSeconds(0);
            var UeberstundenGekapptUmTS = TimeSpan.FromSeconds(0);
            var MonatUebertragTS = TimeSpan.FromSeconds(0);
            var MonatGesamtTS = TimeSpan.FromSeconds(0);
            var UeberstundenStandardTS = TimeSpan.FromSeconds(0);
            var sAusbezahltTS = TimeSpan.FromSeconds(0);
            var sGenommenTS = TimeSpan.FromSeconds(0);
            var sGutSchriftTS = TimeSpan.FromSeconds(0);
            var sReduzierungTS = TimeSpan.FromSeconds(0);
            var sZuschlagTS = TimeSpan.FromSeconds(0);
            var sZuschlagTSTaxFree = TimeSpan.FromSeconds(0);
            var sVerfall_KontoMaxTS = TimeSpan.FromSeconds(0);

            //GetSum
            foreach (var abteilungListItemObject in abteilungList.ToList()) {
                if (abteilungListItemObject.IsAbteilungSumme) {
                    MonatIstTS += abteilungListItemObject.MonatIstTS;
                    MonatSollTS += abteilungListItemObject.MonatSollTS;
                    MonatSaldoTS += abteilungListItemObject.MonatSaldoTS;
                    UeberstundenVerfallenTS += abteilungListItemObject.UeberstundenVerfallenTS;
                    UeberstundenGekapptUmTS += abteilungListItemObject.UeberstundenGekapptUmTS;
                    MonatUebertragTS += abteilungListItemObject.MonatUebertragTS;
                    MonatGesamtTS += abteilungListItemObject.MonatGesamtTS;
                    UeberstundenStandardTS += abteilungListItemObject.UeberstundenStandardTS;
                    sAusbezahltTS += abteilungListItemObject.AusbezahltTS;
                    sGenommenTS += abteilungListItemObject.GenommenTS;
                    sGutSchriftTS += abteilungListItemObject.GutSchriftTS;
                    sReduzierungTS += abteilungListItemObject.ReduzierungTS;
                    sZuschlagTS += abteilungListItemObject.ZuschlageTS;
                    sZuschlagTSTaxFree += abteilungListItemObject.ZuschlageTSTaxFree;
                    sVerfall_KontoMaxTS += abteilungListItemObject.Verfall_KontoMaxTS;
                }
            }

            // The total row has no AbteilungID. It carries the localized "total" label as its unit
            // name and is marked with IsGesamtSumme instead.
            var sumtotalObject = new AbteilungListItemObject() {
                AbteilungName = SuiteI18N.Res("TxtTotal", lang),
                MitarbeiterName = SuiteI18N.Res("TxtSum", lang) + ":",
                AbgeschlossenDatum = saturday1st,

                MonatIstTS = MonatIstTS,
                MonatSollTS = MonatSollTS,
                MonatSaldoTS = MonatSaldoTS,
                UeberstundenVerfallenTS = UeberstundenVerfallenTS,
                UeberstundenGekapptUmTS = UeberstundenGekapptUmTS,
                MonatUebertragTS = MonatUebertragTS,
                MonatGesamtTS = MonatGesamtTS,
                UeberstundenStandardTS = UeberstundenStandardTS,
                ResturlaubDec = sumResturlaub,
                Resturlaub = DoubleUtil.getDoubleFormatted(sumResturlaub, ci.LCID, 1),
                InIndustriestunden = dauerInIndustriestunden,
                AusbezahltTS = sAusbezahltTS,
                GenommenTS = sGenommenTS,
                GutSchriftTS = sGutSchriftTS,
                ReduzierungTS = sReduzierungTS,
                ZuschlageTS = sZuschlagTS,
                ZuschlageTSTaxFree = sZuschlagTSTaxFree,
                Verfall_KontoMaxTS = sVerfall_KontoMaxTS,

                IsGesamtSumme = true
            };
            // Appended last, after every unit block, so it closes the list even when no unit
            // produced rows.
            abteilungList.Add(sumtotalObject);

            return abteilungList;
        }
    }
}
