/*
 * Builds scheduled reports for sync-service jobs, stores each rendered file through the facade and
 * mails it to the recipients chosen in the job settings. UMBerichtJob and ZEBerichtJob are the
 * entry points: each reads the job's recipient settings, resolves the recipients with
 * GetListUserForSenden, creates the content per recipient and folds every mail result into one
 * flag saved as the job's last run. Both create methods start from GetBerichtsparameter, which
 * turns the job's stored selections and recipient settings into a key/value map, and from
 * GetI18N4Bericht for the company-level settings. The facade's GenerateBericht returns either a
 * Stimulsoft report, which is synchronised, compiled, rendered and exported in memory, or a path
 * to an Excel file that is read and then deleted. GetJobFileName names each stored file from the
 * job type, the time and the file type.
 */
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using System.Collections.Generic;
using EvroLor.Utils;
using System;
using System.Linq;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data;
using Evrolor.Zeiterfassung.Data;
using EvroLor.UserManagement;
using Evrolor.Suite.Core.Services;
using Evrolor.Common.Core;
using EvroLor.Common.Core;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using Evrolor.Common;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.IO;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System.Text;


namespace GalriNex
{
  
  /// <summary>
  /// Erstellt Berichte mit Hilfe der Stimulsoft Berichtenlast
  /// </summary>
  public class BerichteCreator
  {
    /// <summary>
    /// Sammlet die Parameter für die Berichten auf
    /// 
    /// </summary>
    /// <param name="job">Job</param>
    /// <returns></returns>
    static StringHashMap GetI18N4Bericht(SyncServiceJob job)
    {
      // Reads the company-level settings of this job, not the recipient-level ones that
      // GetBerichtsparameter uses, and maps each setting name to its stored value. The map is
      // passed to GenerateBericht as its i18n argument next to the parameter map.
      StringHashMap result = new StringHashMap();
      // Settings are added with Add in the order the facade returns them, so a setting name stored
      // twice depends on how StringHashMap.Add treats a duplicate key.
      foreach (var item in Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Company, job.SyncJobId))
      {
        result.Add(item.Setting, item.Value);
      }
      return result;
    }

    /// <summary>
    /// Builds the full catalogue of selectable columns: five fixed staff columns, one per calendar
    /// entry type, every visible user attribute, then the leave notes column. The job's stored
    /// column names are looked up against this list by Name, so names must stay unique.
    /// </summary>
    static ObservableCollection<EvrolorAnAbwesenheitPresentationElement> GetAnAbwesenheitenList()
    {

      // The catalogue is rebuilt from the facade on every call, so each report run sees the
      // calendar entry types and user attributes as they are at that moment.
      ObservableCollection<EvrolorAnAbwesenheitPresentationElement> result = new ObservableCollection<EvrolorAnAbwesenheitPresentationElement>();
      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement1 = new EvrolorAnAbwesenheitPresentationElement();
      // For the fixed columns InnerObject holds the column name as a string, while type columns
      // hold the CalendarEntryType and attribute columns the UserAttribute; the flags
      // IsStandardAttribute, IsAnwAbwType and IsCustomAttribute tell these kinds apart.
      aanAbwesenheitPresentationElement1.InnerObject = "Mitarbeitername";
      aanAbwesenheitPresentationElement1.Name = "Mitarbeitername";
      aanAbwesenheitPresentationElement1.Caption = SuiteI18N.Res("LblMitarbeitername");
      // Type is a .NET type name written as a string, such as "System.String" here or
      // "System.Decimal" for the numeric columns.
      aanAbwesenheitPresentationElement1.Type = "System.String";
      aanAbwesenheitPresentationElement1.IsStandardAttribute = true;
      // Of the five fixed columns only the staff name starts as selected.
      aanAbwesenheitPresentationElement1.IsSelected = true;
      // That points back to the element itself; every element built in this method sets it the
      // same way.
      aanAbwesenheitPresentationElement1.That = aanAbwesenheitPresentationElement1;
      result.Add(aanAbwesenheitPresentationElement1);

      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement2 = new EvrolorAnAbwesenheitPresentationElement();
      aanAbwesenheitPresentationElement2.InnerObject = "Personalnummer";
      aanAbwesenheitPresentationElement2.Name = "Personalnummer";
      aanAbwesenheitPresentationElement2.Caption = SuiteI18N.Res("LblPersonalnummer");
      aanAbwesenheitPresentationElement2.Type = "System.String";
      aanAbwesenheitPresentationElement2.IsStandardAttribute = true;
      aanAbwesenheitPresentationElement2.IsSelected = false;
      aanAbwesenheitPresentationElement2.That = aanAbwesenheitPresentationElement2;
      result.Add(aanAbwesenheitPresentationElement2);

      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement3 = new EvrolorAnAbwesenheitPresentationElement();
      aanAbwesenheitPresentationElement3.InnerObject = "Abteilung";
      aanAbwesenheitPresentationElement3.Name = "Abteilung";
      aanAbwesenheitPresentationElement3.Caption = SuiteI18N.Res("LblAbteilung");
      aanAbwesenheitPresentationElement3.Type = "System.String";
      aanAbwesenheitPresentationElement3.IsStandardAttribute = true;
      aanAbwesenheitPresentationElement3.IsSelected = false;
      aanAbwesenheitPresentationElement3.That = aanAbwesenheitPresentationElement3;
      result.Add(aanAbwesenheitPresentationElement3);

      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement4 = new EvrolorAnAbwesenheitPresentationElement();
      aanAbwesenheitPresentationElement4.InnerObject = "Urlaubsabzuege";
      aanAbwesenheitPresentationElement4.Name = "Urlaubsabzuege";
      aanAbwesenheitPresentationElement4.Caption = SuiteI18N.Res("LblUrlaubsabzuege");
      // Leave deductions and remaining leave entitlement are numeric columns, unlike the three
      // text columns above.
      aanAbwesenheitPresentationElement4.Type = "System.Decimal";
      aanAbwesenheitPresentationElement4.IsStandardAttribute = true;
      aanAbwesenheitPresentationElement4.IsSelected = false;
      aanAbwesenheitPresentationElement4.That = aanAbwesenheitPresentationElement4;
      result.Add(aanAbwesenheitPresentationElement4);

      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement5 = new EvrolorAnAbwesenheitPresentationElement();
      aanAbwesenheitPresentationElement5.InnerObject = "Resturlaubsanspruch";
      aanAbwesenheitPresentationElement5.Name = "Resturlaubsanspruch";
      aanAbwesenheitPresentationElement5.Caption = SuiteI18N.Res("LblResturlaubsanspruch");
      aanAbwesenheitPresentationElement5.Type = "System.Decimal";
      aanAbwesenheitPresentationElement5.IsStandardAttribute = true;
      aanAbwesenheitPresentationElement5.IsSelected = false;
      aanAbwesenheitPresentationElement5.That = aanAbwesenheitPresentationElement5;
      result.Add(aanAbwesenheitPresentationElement5);

      // One numeric column per calendar entry type, all preselected. Name and Caption both come
      // straight from AbsName, with no resource lookup.
      foreach (CalendarEntryType type in Facade.Instance.GetCalendarEntryTypes())
      {
        EvrolorAnAbwesenheitPresentationElement element = new EvrolorAnAbwesenheitPresentationElement();
        element.InnerObject = type;
        element.Name = type.AbsName;
        element.Caption = type.AbsName;
        element.Type = "System.Decimal";
        element.IsAnwAbwType = true;
        element.IsSelected = true;
        element.That = element;
        result.Add(element);
      }

      // The attribute list is filled from two facade calls, first with true and then with false,
      // and both results are appended in that order.
      List<UserAttribute> list = new UserAttributeList();
      list.AddRange(Facade.Instance.GetAttributeListUM(true));
      list.AddRange(Facade.Instance.GetAttributeListUM(false));

      foreach (UserAttribute item in list)
      {
        // Hidden attributes never become columns, so a job that stored the name of a hidden
        // attribute fails in the Single lookup of GetBerichtsparameter.
        if (item.Visible)
        {
          EvrolorAnAbwesenheitPresentationElement element = new EvrolorAnAbwesenheitPresentationElement();
          element.InnerObject = item;
          element.Name = item.Name;
          element.Caption = item.Label;
          // The attribute's own DataType string becomes the column type instead of a fixed type
          // name.
          element.Type = item.DataType;
          element.IsCustomAttribute = true;
          element.IsSelected = false;
          element.That = element;
          result.Add(element);
        }
      }

      // This last column sets none of the three kind flags, so it counts neither as a standard,
      // type or attribute column.
      EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement6 = new EvrolorAnAbwesenheitPresentationElement();
      aanAbwesenheitPresentationElement6.InnerObject = "Urlaubsnotizen";
      aanAbwesenheitPresentationElement6.Name = "Urlaubsnotizen";
      aanAbwesenheitPresentationElement6.Caption = SuiteI18N.Res("DialogMitarbeiterInformationenLblUrlaubsnotizen");
      aanAbwesenheitPresentationElement6.Type = "System.String";
      aanAbwesenheitPresentationElement6.IsSelected = false;
      aanAbwesenheitPresentationElement6.That = aanAbwesenheitPresentationElement6;
      result.Add(aanAbwesenheitPresentationElement6);



      return result;
    }

    static ObservableCollection<OrganisationalUnit> GetUnitList(SyncServiceJob newJob)
    {
      // Returns one unit per stored unit ID, in stored order, through the cached lookup. IDs are
      // not checked for duplicates. Only the UserAndAllOverTime branch of GetBerichtsparameter
      // uses this list, both as a parameter and for the unit count in the subject.
      ObservableCollection<OrganisationalUnit> units = new ObservableCollection<OrganisationalUnit>();
      foreach (int iD in newJob.HasObjectsList.GetUnitsIdList())
      {
        OrganisationalUnit organisationalUnit = Facade.Instance.GetUnitsWithCache(iD);
        units.Add(organisationalUnit);
      }
      return units;
    }

    /// <summary>
    /// Collects the staff for the job. When units are stored, members of each unit are read without
    /// subunits and each ID is taken once. Only when no unit is stored are the individually stored
    /// staff IDs used instead, without a duplicate check.
    /// </summary>
    static ObservableCollection<Mitarbeiter> GetMitarbeiterList(SyncServiceJob newJob, bool nurOhneUeUser)
    {
      // The duplicate check scans the growing collection for every candidate, so its cost grows
      // with the square of the staff count.
      ObservableCollection<Mitarbeiter> mitarbeiter = new ObservableCollection<Mitarbeiter>();
      List<int> unitIds = newJob.HasObjectsList.GetUnitsIdList();

      if (unitIds.Count > 0)
      {
        bool recursive = false;
        foreach (int UnitID in unitIds)
        {
          // Members are fetched once per stored unit, and units are visited in stored order, which
          // sets the order of staff in the report.
          var unitUsers = Facade.Instance.GetMitarbeitersOnyInUnit(UnitID, recursive);
          foreach (Mitarbeiter user in unitUsers)
          {
            // A person may belong to several units, so an ID already in the list is skipped to
            // keep each person in the report once.
            if (!mitarbeiter.Any(m => m.ID == user.ID)) // Check for duplicate
            {
              // When nurOhneUeUser is true, only staff for which IsOverTime returns true are kept.
              // When it is false, everyone is kept.
              if (!nurOhneUeUser || Facade.Instance.IsOverTime(user.ID))
              {
                mitarbeiter.Add(user);
              }
            }
          }
        }
      }
      else
      {
        // This path is used only when no unit IDs are stored; each stored staff ID is fetched on
        // its own and the same overtime filter is applied as in the unit path.
        foreach (ulong toSendUserId in newJob.HasObjectsList.GetMitarbeiterIdList())
        {
          Mitarbeiter user = Facade.Instance.GetMitarbeiter(toSendUserId);
          if (!nurOhneUeUser || Facade.Instance.IsOverTime(user.ID))
          {
            mitarbeiter.Add(user);
          }
        }
      }

      return mitarbeiter;
    }

    /// <summary>
    /// Decides who receives a report. AllUsers uses the job's staff or unit selection.
    /// MitarbeiterAus uses the separately stored recipient IDs. Any other value yields an empty
    /// list, so nothing is sent.
    /// </summary>
    static List<Mitarbeiter> GetListUserForSenden(SyncServiceJob newJob, SyncSettingsList list)
    {
      // The list keeps the order of the underlying selection, and the callers create and send one
      // report per entry.
      List<Mitarbeiter> result = new List<Mitarbeiter>();
      switch ((ToSentTyp)list.ToInt(SyncSettingsEnum.ToSentTyp))
      {
        case ToSentTyp.AllUsers:
          {
            // The overtime filter is off here, so AllUsers returns everyone selected; UMBerichtJob
            // applies its own overtime check per recipient afterwards.
            bool nurOhneUeUser = false;
            result.AddRange(GetMitarbeiterList(newJob, nurOhneUeUser));
          }
          break;
        case ToSentTyp.MitarbeiterAus:
          // Recipient IDs are kept apart from the staff selection and are not checked for
          // duplicates, so an ID stored twice gets two reports.
          foreach (ulong toSentUserId in newJob.HasObjectsList.GetToSentIdList())
          {
            Mitarbeiter user = Facade.Instance.GetMitarbeiter(toSentUserId);

            result.Add(user);
          }
          break;
        default:
          break;
      }
      return result;
    }

    /// <summary>
    /// Gathers every parameter the report generator reads from the job and its recipient settings,
    /// and sets the mail subject through the ref argument. Keys are added with Add, so each key
    /// must be added only once per map.
    /// </summary>
    static StringHashMap GetBerichtsparameter(SyncServiceJob newJob, SyncSettingsList list, Mitarbeiter berichtOwner, bool nurOhneUeUser, ref string subject)
    {
      StringHashMap berichtsParameter = new StringHashMap();
      // ContextTyp is an int on the job; it is cast to BerichtTyp here, while GetJobFileName
      // compares the same int against plain numbers.
      BerichtTyp typ = (BerichtTyp)newJob.ContextTyp;
      // The interval supplies the start and end dates that the date switch below reads through
      // GetVon and GetBis.
      var dp = newJob.IntervalDaten;
      // Every map returned by this method carries BerichtTyp, so callers that add more keys must
      // avoid this one.
      berichtsParameter.Add("BerichtTyp", (BerichtTyp)newJob.ContextTyp);
      // A UserAndAllOverTime report covers units rather than people, so berichtOwner and
      // nurOhneUeUser play no part in this branch. For example, job "Monat" with two stored units
      // gives the subject "Monat Bericht mit 2 Abteilungen".
      if (typ == BerichtTyp.UserAndAllOverTime)
      {
        var Units = GetUnitList(newJob);
        berichtsParameter.Add("Abteilungen", Units);
        subject = $"{newJob.Name} Bericht mit {Units.Count} Abteilungen";
      }
      else
      {
        ObservableCollection<Mitarbeiter> Mitarbeiter;
        // With MitarbeiterAus the report covers the job's staff selection. Otherwise it covers
        // only the recipient, so each recipient gets a report about themselves.
        if (list.ToInt(SyncSettingsEnum.ToSentTyp) == (int)ToSentTyp.MitarbeiterAus)
        {
          Mitarbeiter = GetMitarbeiterList(newJob, nurOhneUeUser);
        }
        else
        {
          Mitarbeiter = new ObservableCollection<Mitarbeiter>();
          Mitarbeiter.Add(berichtOwner);
        }
        berichtsParameter.Add("Mitarbeiter", Mitarbeiter);
        // The subject names the person when there is exactly one. For example, job "Monat" with
        // three staff gives "Monat Bericht mit 3 Mitarbeiter".
        if (Mitarbeiter.Count == 1)
        {
          subject = newJob.Name + " Bericht von " + Mitarbeiter[0].FullName;
        }
        else
        {
          subject = $"{newJob.Name} Bericht mit {Mitarbeiter.Count} Mitarbeiter";
        }
      }
      // The optional selections below are added only when non-empty, so a report template sees no
      // key at all rather than an empty list when nothing was stored.
      var CalendarEntryTypes = new ObservableCollection<CalendarEntryType>();
      foreach (int typId in newJob.HasObjectsList.GetCalendarEntryTypeIdList())
      {
        CalendarEntryType typDB = Facade.Instance.GetCalendarEntryTypeByID(typId);
        CalendarEntryTypes.Add(typDB);
      }
      if (CalendarEntryTypes.Count > 0)
      {
        berichtsParameter.Add("CalendarEntryTypes", CalendarEntryTypes);
      }

      ObservableCollection<CalendarEntryChange> status = new ObservableCollection<CalendarEntryChange>();
      foreach (string ceType in newJob.HasObjectsList.GetCalendarEntryStatusList())
      {
        // Each stored status string is wrapped in its own CalendarEntryChange built from that
        // string.
        CalendarEntryChange st = new CalendarEntryChange(ceType);
        status.Add(st);
      }
      if (status.Count > 0)
      {
        berichtsParameter.Add("Status", status);
      }
      // Selected columns keep the order of the stored names, not the order of the catalogue.
      List<EvrolorAnAbwesenheitPresentationElement> AnAbwesenheiten = new List<EvrolorAnAbwesenheitPresentationElement>();
      // The catalogue is built once here and reused for every name lookup in the loop.
      var alleAnAbwesenheiten = GetAnAbwesenheitenList();
      foreach (string nameId in newJob.HasObjectsList.GetAnAbwesenheitList())
      {
        // A column name from the job settings that no longer exists in the list throws here and
        // aborts the whole report.
        EvrolorAnAbwesenheitPresentationElement aanAbwesenheitPresentationElement = alleAnAbwesenheiten.Single(e => e.Name == nameId);
        AnAbwesenheiten.Add(aanAbwesenheitPresentationElement);
      }

      if (AnAbwesenheiten.Count > 0)
      {
        berichtsParameter.Add("AnAbwesenheiten", AnAbwesenheiten);
      }

      // The full skill list is loaded each time; only stored IDs change isChecked, and other
      // skills keep the value the facade gave them.
      var personalSkills = Facade.Instance.GetListOfSkillVM();

      // The file type is always passed, whatever the report type.
      berichtsParameter.Add("BerichteFileTyp", newJob.FileTyp);

      bool isAnyChecked = false;
      // Any stored skill ID switches on the SelectedSkills parameter. The whole skill list is
      // passed with the matching entries marked.
      foreach (var id in newJob.HasObjectsList.GetSkillIdList())
      {
        // Single after Any assumes at most one skill per ID; two skills with the same ID would
        // make Single throw and abort the report.
        if (personalSkills.Any(t => t.ID == id))
        {
          personalSkills.Single(t => t.ID == id).isChecked = true;
        }
        else
        {
          personalSkills.Where(t => t.ID == id).ToList().ForEach(t => t.isChecked = false);
        }
        isAnyChecked = true;
      }
      if (isAnyChecked)
      {
        berichtsParameter.Add("SelectedSkills", personalSkills);
      }

      // The date keys differ per report type and must match the names each report template
      // expects. Types not listed get no date parameter.
      switch (typ)
      {
        case BerichtTyp.EinzelneDatenOhneUrlaub:
          // Single-day report types receive only the start date.
          berichtsParameter.Add("Von", dp.GetVon());
          break;
        case BerichtTyp.UserAndAllOverTime:
          berichtsParameter.Add("Von", dp.GetVon());
          break;
        case BerichtTyp.MehrereDatenOhneUrlaub:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.SkillsForAllMapedElements:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.UserSkillsMap:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.FakturaReport:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.KwUebersicht:
          // The week overview reads its start date under its own key name instead of Von.
          berichtsParameter.Add("dpKW", dp.GetVon());
          break;
        case BerichtTyp.FreieTageFavo:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.ExportLeaveData:
          berichtsParameter.Add("Von", dp.GetVon());
          berichtsParameter.Add("Bis", dp.GetBis());
          break;
        case BerichtTyp.FgUserHourlyReport:
          // Only the year and month of the start date are passed. For example, a start of 15 March
          // 2024 gives SelectYear 2024 and SelectMonth 3.
          berichtsParameter.Add("SelectYear", dp.GetVon().Year);
          berichtsParameter.Add("SelectMonth", dp.GetVon().Month);
          break;
        case BerichtTyp.MonthlyOvertimeReportSepTable:
          // This report takes a whole year, so only the start date's year is passed.
          berichtsParameter.Add("Year", dp.GetVon().Year);
          break;
        case BerichtTyp.KwUebersichtPlusUrlaub:
          // The week overview with leave takes a range under its own two key names.
          berichtsParameter.Add("dpKWVon", dp.GetVon());
          berichtsParameter.Add("dpKWBis", dp.GetBis());
          break;
        default:
          break;
      }

      // Key names differ from the enum names in casing and sometimes in wording, such as
      // IsHideNegativeValues becoming HideNegativeValues and BerichtTitle becoming CustomTitle, so
      // a template must use the key, not the setting name.
      foreach (SyncSetting item in list)
      {
        SyncSettingsEnum setting;
        // A setting name that does not parse leaves setting at the enum's default value, and
        // unmatched names fall through the switch without adding anything.
        System.Enum.TryParse(item.Setting, out setting);
        switch (setting)
        {
          case SyncSettingsEnum.ToSentTyp:
            // ToSentTyp is read from the same list earlier in this method and in
            // GetListUserForSenden; here it is also handed to the template as an int.
            berichtsParameter.Add("ToSentTyp", item.ToInt(0));
            break;
          case SyncSettingsEnum.IsAllStatusChecked:
            berichtsParameter.Add("IsAllStatusChecked", item.ToBool(false));
            break;
          case SyncSettingsEnum.IstHochformat:
            berichtsParameter.Add("istHochformat", item.ToBool(false));
            break;
          case SyncSettingsEnum.StringVon:
            berichtsParameter.Add("stringVon", item.ToString());
            break;
          case SyncSettingsEnum.StringSkillQualification:
            berichtsParameter.Add("serichtTyp.Short.Qualifikation", item.ToString());
            break;
          case SyncSettingsEnum.StringKW:
            berichtsParameter.Add("stringKW", item.ToString());
            break;
          case SyncSettingsEnum.BerichtTitle:
            berichtsParameter.Add("CustomTitle", item.ToString());
            break;
          case SyncSettingsEnum.MonatAnzahl:
            // The month count is passed as a double, not as an int.
            berichtsParameter.Add("MonatAnzahl", item.ToDouble(0));
            break;
          // An empty or unparseable colour name falls back to white instead of failing the report.
          case SyncSettingsEnum.ArbeitsTageColor:
            string colorName = item.ToString();
            Color arbeitTagFarbe = Colors.White;
            if (!string.IsNullOrWhiteSpace(colorName))
            {
              try
              {
                // ColorConverter accepts WPF colour names and hex strings. For example,
                // "LightGray" or "#FFD3D3D3" give that colour, while "abc" throws, is caught, and
                // white stays.
                arbeitTagFarbe = (Color)ColorConverter.ConvertFromString(colorName);
              }
              catch (Exception)
              {
              }
            }
            berichtsParameter.Add("ArbeitsTageColor", arbeitTagFarbe);
            break;
          case SyncSettingsEnum.FreieTageColor:
            string colorName2 = item.ToString();
            // The free-days colour follows the same rule as the working-days colour: empty or
            // unparseable text gives white.
            Color freieTage = Colors.White;
            if (!string.IsNullOrWhiteSpace(colorName2))
            {
              try
              {
                freieTage = (Color)ColorConverter.ConvertFromString(colorName2);
              }
              catch (Exception)
              {
              }
            }
            berichtsParameter.Add("FreieTageColor", freieTage);
            break;
          case SyncSettingsEnum.ChkPrintLegend:
            berichtsParameter.Add("chkPrintLegend", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkIgnoreApplicationEntries:
            berichtsParameter.Add("chkIgnoreApplicationEntries", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkDisplayOrgUnits:
            berichtsParameter.Add("chkDisplayOrgUnits", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkShowHolidays:
            berichtsParameter.Add("chkShowHolidays", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintProjects:
            berichtsParameter.Add("chkPrintProjects", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkLeaveColumn:
            berichtsParameter.Add("chkLeaveColumn", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkRemLeaveColumn:
            berichtsParameter.Add("chkRemLeaveColumn", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkSkipUserWithoutData:
            berichtsParameter.Add("chkSkipUserWithoutData", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintSubstitutes:
            berichtsParameter.Add("chkPrintSubstitutes", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPlain:
            berichtsParameter.Add("chkPlain", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkDisplayPersonalNumber:
            berichtsParameter.Add("chkDisplayPersonalNumber", item.ToBool(false));
            break;
          case SyncSettingsEnum.LCID:
            // CreateUZEericht reads this value back with an (int) unboxing cast, so the stored
            // value has to stay an int.
            berichtsParameter.Add("LCID", item.ToInt());
            break;
          case SyncSettingsEnum.PrioritaatVon:
            berichtsParameter.Add("PrioritaatVon", item.ToInt());
            break;
          case SyncSettingsEnum.ChkIgnoreApplicationEntries2:
            berichtsParameter.Add("chkIgnoreApplicationEntries2", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintSickLeave:
            berichtsParameter.Add("chkPrintSickLeave", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintHolidays:
            berichtsParameter.Add("chkPrintHolidays", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintLegend2:
            berichtsParameter.Add("chkPrintLegend2", item.ToBool(false));
            break;
          case SyncSettingsEnum.ChkPrintLeaveTable:
            berichtsParameter.Add("chkPrintLeaveTable", item.ToBool(false));
            break;
          case SyncSettingsEnum.PrintStellvetretung:
            berichtsParameter.Add("printStellvetretung", item.ToBool(false));
            break;
          case SyncSettingsEnum.PersonalNummerAnzeigen:
            berichtsParameter.Add("PersonalNummerAnzeigen", item.ToBool(false));
            break;
          case SyncSettingsEnum.EintrageInfoAnzeigen:
            berichtsParameter.Add("EintrageInfoAnzeigen", item.ToBool(false));
            break;
          case SyncSettingsEnum.UrlaubsuebersichtDreiSpaltenAnzeigen:
            berichtsParameter.Add("UrlaubsuebersichtDreiSpaltenAnzeigen", item.ToBool(false));
            break;
          case SyncSettingsEnum.MitarbeiterAusgeblendete:
            berichtsParameter.Add("MitarbeiterAusgeblendete", item.ToBool(false));
            break;
          case SyncSettingsEnum.MitGerburtsTag:
            berichtsParameter.Add("MitGerburtsTag", item.ToBool(false));
            break;
          case SyncSettingsEnum.KomplteteBericht:
            berichtsParameter.Add("KomplteteBericht", item.ToBool(false));
            break;
          case SyncSettingsEnum.IstVerfallsDatum:
            berichtsParameter.Add("IstVerfallsDatum", item.ToBool(false));
            break;
          case SyncSettingsEnum.VerfallsYear:
            berichtsParameter.Add("VerfallsYear", item.ToInt());
            break;
          case SyncSettingsEnum.VerfallsFixDatum:
            // The fixed expiry date is passed as a DateTime, unlike the expiry year above, which
            // is an int.
            berichtsParameter.Add("VerfallsFixDatum", item.ToDateTime());
            break;
          case SyncSettingsEnum.IsHideNegativeValues:
            berichtsParameter.Add("HideNegativeValues", item.ToBool(false));
            break;
          case SyncSettingsEnum.IsIndustriestunden:
            // CreateUZEericht reads this value back with a (bool) unboxing cast, so it has to stay
            // a bool.
            berichtsParameter.Add("IsIndustriestunden", item.ToBool(false));
            break;
        }
      }

      return berichtsParameter;
    }

    /// <summary>
    /// Copies the rest of a stream into a byte array in 16 KB chunks. The input stream is left open
    /// and is not rewound first.
    /// </summary>
    public static byte[] ReadFully(Stream input)
    {
      // Read returns the number of bytes it actually read, and zero at the end of the stream; each
      // chunk is written with that count, so a short read still copies exactly the bytes received.
      byte[] buffer = new byte[16 * 1024];
      using (MemoryStream ms = new MemoryStream())
      {
        int read;
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
          ms.Write(buffer, 0, read);
        }
        // ToArray copies only the bytes written, not the 16 KB buffer size, so an empty input
        // gives an empty array.
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Builds the attachment file name. Only ASCII digits, the range 'A' to 'z', dots and
    /// underscores are kept; spaces and umlauts are dropped. The extension follows the job's file
    /// type, and a file type without a case gets no extension.
    /// </summary>
    static string GetJobFileName(SyncServiceJob job, DateTime monat, AbsenceUser mitarbeiter = null)
    {
      string returnString;
      string fileName;
      string Date;
      if (job.JobTyp == SyncServiceJobs.UMBericht)
      {
        // User-management file names use the current time, not the monat argument, and no part is
        // zero-padded. For example, 5 March 2024 at 09:07:03 gives "_2024_3_5_9_7_3".
        Date = $"_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTime.Now.Day}_{DateTime.Now.Hour}_{DateTime.Now.Minute}_{DateTime.Now.Second}";
        fileName = job.Name + Date;
      }
      else if (job.JobTyp == SyncServiceJobs.ZEBericht)
      {
        // The time part is not zero-padded. For example, 5 March at 9:07 gives "_Maerz_35_97", so
        // different moments can give the same name.
        Date = $"_{monat.ToString("MMMM")}_{DateTime.Now.Month}{DateTime.Now.Day}_{DateTime.Now.Hour}{DateTime.Now.Minute}";
        // The context type is compared as a raw int here, unlike the BerichtTyp comparisons
        // elsewhere in this class.
        switch (job.ContextTyp)
        {
          case 201:
            // Context 201 puts the staff name in the file name, so this case needs a non-null
            // mitarbeiter.
            fileName = job.Name + "_" + mitarbeiter.UserFullName + Date;
            break;
          case 203:
            fileName = job.Name + Date;
            break;
          case 204:
            fileName = job.Name + Date;
            break;
          case 205:
            fileName = job.Name + Date;
            break;
          case 206:
            fileName = job.Name + Date;
            break;
          default:
            // Context types without a case fall back to a fixed base name, so only the time part
            // tells such files apart.
            fileName = "evrolorfilename" + Date;
            break;
        }
      }
      else
      {
        // Other job types get the same timestamp format as user-management reports but always the
        // fixed base name.
        Date = $"_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTime.Now.Day}_{DateTime.Now.Hour}_{DateTime.Now.Minute}_{DateTime.Now.Second}";
        fileName = "evrolorfilename" + Date;
      }

      // The filter runs after the date is appended, so it also cleans the staff name. For example,
      // a user-management job "Team A" at 5 March 2024 09:07:03 as PDF gives
      // "TeamA_2024_3_5_9_7_3.pdf".
      StringBuilder CleanFileName = new StringBuilder();

      for (int i = 0; i < fileName.Length; i++)
      {
        // The range 'A' to 'z' also lets through the characters between 'Z' and 'a', including
        // '[', '\\', ']', '^' and the backtick.
        if ((fileName[i] >= '0' && fileName[i] <= '9') ||
            (fileName[i] >= 'A' && fileName[i] <= 'z' || (fileName[i] == '.' || fileName[i] == '_')))
        {
          CleanFileName.Append(fileName[i]);
        }
      }

      returnString = CleanFileName.ToString();
      switch (job.FileTyp)
      {
        case BerichteFileTyp.PDF:
          returnString += ".pdf";
          break;
        case BerichteFileTyp.EXCEL:
        case BerichteFileTyp.EXCELXML:
          // Both Excel file types get the same ".xls" extension.
          returnString += ".xls";
          break;
      }

      return returnString; 
    }

    /// <summary>
    /// Creates and mails one user-management report per recipient. A failure for one recipient is
    /// logged and does not stop the others. The combined send result is stored as the job's last
    /// run, while the method itself always returns true.
    /// </summary>
    public static bool UMBerichtJob(SyncService service, SyncServiceJob job, SMTPClient smtpClient, bool skipCheck)
    {
      // The recipient settings are loaded once and shared by the recipient list and by every
      // report created in the loop.
      SyncSettingsList list = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Empfanger, job.SyncJobId);

      // Starts as true and is combined with every send result, so one failed send makes the
      // recorded result false.
      bool result = true;

      // Declared outside the loop, so the value set for one recipient carries over to the next.
      bool nurOhneUeUser = false;


      // When no recipients are found, the loop does nothing, result stays true and the job's last
      // run is still recorded as successful.
      foreach (var user in GetListUserForSenden(job, list))
      {
        try
        {
         // For this report type with AllUsers, recipients without overtime are skipped. With
         // MitarbeiterAus, the staff filter is switched on instead.
         if (job.ContextTyp == (int)BerichtTyp.UmlnNichtSeqRegeln)
          {
            switch ((ToSentTyp)list.ToInt(SyncSettingsEnum.ToSentTyp))
            {
              case ToSentTyp.AllUsers:
              if (!Facade.Instance.IsOverTime(user.ID))
              {
                // A skipped recipient gets neither a report nor a mail, and result is left
                // unchanged.
                continue;
              }
              break;
              case ToSentTyp.MitarbeiterAus:
                // The flag is never reset inside the loop, so once it is set it stays true for
                // every later recipient.
                nurOhneUeUser = true;
                break;
              default:
                break;
            }
          }
          
          // CreateUMBericht catches its own exceptions, logs them and returns null, so its
          // failures are logged there and do not reach the catch below.
          var content = CreateUMBericht(service, job, list, user, skipCheck, nurOhneUeUser);
          bool sendResult = smtpClient.SendUMBerichtToMail(service, job, content, user.AbsUser, skipCheck);
          // For example, with three recipients where the second send returns false, result ends as
          // false even though the other two mails went out.
          result &= sendResult;
        }
        catch (Exception ex)
        {
          string message;
          // The message depends on whether the recipient is null, because recipients come from
          // facade lookups by ID.
          if (user == null)
          {
            message = service.HostName + ": " + job.Name + " UMBericht - Fehler (Mitarbeiter ist null). Windows Message: " + ex.Message;
          }
          else
          {
            message = service.HostName + ": UMBericht '" + job.Name + "' für " + user.FullName + "(" + user.Email + ") wurde nicht verschickt, Windows Message: " + ex.Message;
          }
          AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.UMBerichtUnMit, message, ex.StackTrace, job.JobIdForLog, skipCheck);
        }

      }

      // A one-time job that is linked to another job records its result on the linked job. Every
      // other job records the result on itself.
      int syncJobId;
      if (job.IstNurEinaml)
      {
        if (job.LinkToJobId.HasValue)
        {
          syncJobId = (int)job.LinkToJobId.Value;
        }
        else
        {
          syncJobId = job.SyncJobId;
        }
      }
      else
      {
        syncJobId = job.SyncJobId;
      }

      // The combined result is written to the job chosen above, so a linked one-time job updates
      // the job it points to.
      Facade.Instance.UpdateLastTermin(syncJobId, result);
      return true;
    }
    /// <summary>
    /// Erstellt einen UserManagement Bericht und speichert ihn in der Datenbank
    /// </summary>
    /// <param name="job">SyncServiceJob objekt</param>
    /// <returns></returns>
    public static LargeData CreateUMBericht(SyncService service, SyncServiceJob job, SyncSettingsList list, Mitarbeiter berichtOwner, bool skipCheck, bool nurOhneUeUser)
    {
      try
      {
        AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.UMBerichtUnMit, service.HostName + ": " + job.Name + " UMBericht von " + berichtOwner.FullName + " wird gestartet", "", job.JobIdForLog, skipCheck);

        // Filled through the ref argument by GetBerichtsparameter and used as the mail subject of
        // the stored content.
        string subject = "";
        StringHashMap berichtsParameter = GetBerichtsparameter(job, list, berichtOwner, nurOhneUeUser, ref subject);
        var i18n = GetI18N4Bericht(job);
        // The returned map holds either "report" with a Stimulsoft report or "excel" with a file
        // path; "report" is checked first and wins if both are present.
        StringHashMap report = Facade.Instance.GenerateBericht(berichtsParameter, i18n, null, job.Lang);
        // Used only to name the file; for user-management jobs GetJobFileName takes its own
        // current time and ignores this value.
        DateTime Date = DateTime.Now;
        if (report.ContainsKey("report"))
        {
          StiReport sReport = (StiReport)report.Value("report");
          // Synchronize, Compile and Render must run in this order before the report is exported.
          // Exporting an unrendered report gives no pages.
          sReport.Dictionary.Synchronize();
          sReport.Compile();

          //add render
          sReport.Render();

          // Content is built and stored before the mail is sent, so a stored report can exist even
          // if its send later fails.
          LargeData content = new LargeData();
          content.BerichtTyp = job.ContextTyp;
          content.name = GetJobFileName(job, Date, null);
          content.subject = subject;
          // A file type with no case below leaves this stream empty, so the stored data is a
          // zero-length array.
          MemoryStream MemoryStream = new MemoryStream();

          switch (job.FileTyp)
          {
            case BerichteFileTyp.PDF:
              StiPdfExportSettings exp1 = new StiPdfExportSettings();
              // PDF output is written as PDF/A-3.
              exp1.PdfComplianceMode = StiPdfComplianceMode.PdfA3;
              sReport.ExportDocument(StiExportFormat.Pdf, MemoryStream, exp1);
              break;
            case BerichteFileTyp.EXCEL:
            case BerichteFileTyp.EXCELXML:
              StiExcelExportSettings exp = new StiExcelExportSettings();
              // Excel output uses one page header and footer for the whole sheet instead of one
              // per page.
              exp.UseOnePageHeaderAndFooter = true;
              sReport.ExportDocument(StiExportFormat.Excel, MemoryStream, exp);
              break;
          }

          content.data = MemoryStream.ToArray();
          // The report is owned by the recipient it was made for.
          content.OwnerId = berichtOwner.ID;
          content.ContextTyp = BericteContextTyp.UmB;
          content.FileTyp = job.FileTyp;

          // The facade returns the ID under which the content was stored, and it is kept on the
          // content for the later send.
          content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

          AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.UMBerichtUnMit, service.HostName + ": " + job.Name + " UMBericht von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);

          return content;
        }


        // Reached only when the generator returned no "report" key.
        if (report.ContainsKey("excel"))
        {
          string reportPath = (string)report.Value("excel");

          LargeData content = new LargeData();
          content.BerichtTyp = job.ContextTyp;
          content.name = GetJobFileName(job, Date, null);
          content.subject = subject;
          // The generator leaves the Excel file on disk. It is read and stored first, then
          // deleted, so it is not deleted when storing throws.
          content.data = System.IO.File.ReadAllBytes(reportPath);
          content.OwnerId = berichtOwner.ID;
          content.ContextTyp = BericteContextTyp.UmB;
          content.FileTyp = job.FileTyp;

          content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

          System.IO.File.Delete(reportPath);
          AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.UMBerichtUnMit, service.HostName + ": " + job.Name + " UMBericht(excel) von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);
          return content;
        }

        // Neither key was returned, so a warning is logged and the method falls through to return
        // null.
        AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.UMBerichtUnMit, service.HostName + ": " + job.Name + " UMBericht von " + berichtOwner.FullName + " - Fehler", "", job.JobIdForLog, skipCheck);
      }
      catch (Exception ex)
      {

        AppLogManager.AddLog(
          LogErrorTyp.Error
          , LogAppModul.SERVICE
          , 0
          , (int)SyncServiceUserAktionen.ZEBerichtUnMit
          , service.HostName + ": " + job.Name + " UMBericht von " + berichtOwner.FullName + " - Fehler. Windows Message: " + ex.Message
          , ex.StackTrace
          , job.JobIdForLog
          , skipCheck);

      }

      return null;
    }
    /// <summary>
    /// Holt sich Zeiterfassung Berichten als Liste aus die Datenbank und verschickt sie per Mail
    /// </summary>
    /// <param name="job">SyncServiceJob objekt</param>
    /// <returns></returns>
    public static bool ZEBerichtJob(SyncService service, SyncServiceJob job, SMTPClient smtpClient, bool skipCheck)
    {
      // Uses the same recipient settings and recipient list as UMBerichtJob, but without any
      // overtime filter.
      SyncSettingsList list = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Empfanger, job.SyncJobId);

      bool result = true;

      foreach (var user in GetListUserForSenden(job, list))
      {
        try
        {
          // Each recipient receives a list of contents, which can be empty if every report failed,
          // or null when the parameters hold no staff list.
          var content = CreateUZEericht(service, job, list, user, skipCheck);
          bool sendResult = smtpClient.SendZEBerichtToMail(service, job, content, user.AbsUser, skipCheck);
          // As in UMBerichtJob, one false send makes the recorded result false for the whole run.
          result &= sendResult;
        }
        catch (Exception ex)
        {
          string message;
          if (user == null)
          {
            message = service.HostName + ": " + job.Name + " ZEBericht - Fehler (Mitarbeiter ist null). Windows Message: " + ex.Message;
          }
          else
          {
            message = service.HostName + ": ZEBericht '" + job.Name + "' für " + user.FullName + "(" + user.Email + ") wurde nicht verschickt, Windows Message: " + ex.Message;
          }
          AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, message, ex.StackTrace, job.JobIdForLog, skipCheck);
        }
      }
      // Same rule as in UMBerichtJob: a one-time job with a link records its result on the linked
      // job.
      int syncJobId;
      if(job.IstNurEinaml)
      {
        if (job.LinkToJobId.HasValue)
        {
          syncJobId = (int)job.LinkToJobId.Value;
        }
        else
        {
          syncJobId = job.SyncJobId;
        }
      }
      else
      {
        syncJobId = job.SyncJobId;
      }

      Facade.Instance.UpdateLastTermin(syncJobId, result);
      return true;
    }
    /// <summary>
    /// Holt sich Zeiterfassung Berichten als Liste aus die Datenbank und von binäre Darstellung und erzeugt eine Liste von LargeData
    /// </summary>
    /// <param name="job">SyncServiceJob objekt</param>
    /// <returns></returns>
    public static List<LargeData> CreateUZEericht(SyncService service, SyncServiceJob job, SyncSettingsList list, Mitarbeiter berichtOwner, bool skipCheck = false)
    {
      // Contents are appended as they are stored, so after an exception the list holds only those
      // finished before it. For example, if the third of five staff reports throws, the first two
      // are returned.
      List<LargeData> result = new List<LargeData>();
      try
      {
        AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " wird gestartet", "", job.JobIdForLog, skipCheck);

        string subject = "";
        // Time recording reports never switch on the overtime filter when building parameters.
        bool nurOhneUeUser = false;
        StringHashMap berichtsParameter = GetBerichtsparameter(job, list, berichtOwner, nurOhneUeUser, ref subject);
        var i18n = GetI18N4Bericht(job);

        DateTime Date;
        if (job.IntervalDaten.IsCurrentMonth)
        {
          // The current month is the report month; other intervals in the last branch also fall
          // back to it.
          Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        }
        else if (job.IntervalDaten.IsLastMonth)
        {
          // For example, a run on 15 January 2024 gives 1 December 2023, because the year is also
          // taken from the shifted date.
          Date = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
        }
        else
        {
          Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        }


        // The report type picks one of four branches: a single report for UserAndAllOverTime,
        // Excel-only reports for two types, and one report per person for the rest.
        BerichtTyp typ = (BerichtTyp)job.ContextTyp;

        if (typ == BerichtTyp.UserAndAllOverTime)
        {
          // These keys must not already be in the map from GetBerichtsparameter, because Add is
          // used. BerichtTyp already is, so the outcome rests on how StringHashMap.Add handles a
          // duplicate key.
          berichtsParameter.Add("BerichtMonat", Date);
          berichtsParameter.Add("BerichtTyp", typ);
          berichtsParameter.Add("isSyncService", true);
          berichtsParameter.Add("BerichtOwner", berichtOwner);
          // A single report is generated for the recipient, with the month and the owner added to
          // the shared parameters.
          StringHashMap report = Facade.Instance.GenerateBericht(berichtsParameter, i18n, null, job.Lang);


          if (report.ContainsKey("report"))
          {
            StiReport sReport = (StiReport)report.Value("report");
            sReport.Dictionary.Synchronize();
            sReport.Compile();
            sReport.Render();

            LargeData content = new LargeData();
            content.BerichtTyp = job.ContextTyp;
            // The owner's user record is passed so that context 201 can put the owner's name in
            // the file name.
            content.name = GetJobFileName(job, Date, berichtOwner.AbsUser);
            // Here the subject is the owner's name rather than the subject built by
            // GetBerichtsparameter.
            content.subject = berichtOwner?.FullName ?? "";
            MemoryStream MemoryStream = new MemoryStream();
            switch (job.FileTyp)
            {
              case BerichteFileTyp.PDF:
                StiPdfExportSettings exp1 = new StiPdfExportSettings();
                exp1.PdfComplianceMode = StiPdfComplianceMode.PdfA3;
                sReport.ExportDocument(StiExportFormat.Pdf, MemoryStream, exp1);
                break;
              case BerichteFileTyp.EXCEL:
              case BerichteFileTyp.EXCELXML:
                StiExcelExportSettings exp = new StiExcelExportSettings();
                exp.UseOnePageHeaderAndFooter = true;
                sReport.ExportDocument(StiExportFormat.Excel, MemoryStream, exp);
                break;
            }
            content.data = MemoryStream.ToArray();
            content.OwnerId = berichtOwner.ID;
            content.ContextTyp = BericteContextTyp.UmB;
            content.FileTyp = job.FileTyp;

            content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

            AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);

            result.Add(content);
          }
          else
          {
            AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " - Fehler", "", job.JobIdForLog, skipCheck);
          }
        }
        else if (typ == BerichtTyp.AllOverTimeZuegosBeschaeftigung)
        {
          // The from and to month are the same, so the report spans one month. For example, a
          // last-month run on 15 January 2024 sends 2023/12 to 2023/12.
          berichtsParameter.Add("SelectYear", Date.Year);
          berichtsParameter.Add("SelectMonth", Date.Month);
          berichtsParameter.Add("SelectYearBis", Date.Year);
          berichtsParameter.Add("SelectMonthBis", Date.Month);
          StringHashMap report = Facade.Instance.GenerateBericht(berichtsParameter, i18n, null, job.Lang);

          // These types are only accepted as an Excel file path; a "report" result is logged as a
          // warning and nothing is stored.
          if (report.ContainsKey("excel"))
          {
            string reportPath = (string)report.Value("excel");

            LargeData content = new LargeData();
            content.BerichtTyp = job.ContextTyp;
            content.name = GetJobFileName(job, Date, berichtOwner.AbsUser);
            // Unlike the single-report branch, this content keeps the subject built by
            // GetBerichtsparameter.
            content.subject = subject;
            content.data = System.IO.File.ReadAllBytes(reportPath);
            content.OwnerId = berichtOwner.ID;
            content.ContextTyp = BericteContextTyp.UmB;
            content.FileTyp = job.FileTyp;

            content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

            System.IO.File.Delete(reportPath);
            AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);

            result.Add(content);
          }
          else
          {
            AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " - Fehler", "", job.JobIdForLog, skipCheck);
          }
        }
        else if (typ == BerichtTyp.SkillMapOneMonth)
        {
          // Same one-month range as the branch above, for the skill map of one month.
          berichtsParameter.Add("SelectYear", Date.Year);
          berichtsParameter.Add("SelectMonth", Date.Month);
          berichtsParameter.Add("SelectYearBis", Date.Year);
          berichtsParameter.Add("SelectMonthBis", Date.Month);
          StringHashMap report = Facade.Instance.GenerateBericht(berichtsParameter, i18n, null, job.Lang);

          if (report.ContainsKey("excel"))
          {
            string reportPath = (string)report.Value("excel");

            LargeData content = new LargeData();
            content.BerichtTyp = job.ContextTyp;
            content.name = GetJobFileName(job, Date, berichtOwner.AbsUser);
            content.subject = subject;
            content.data = System.IO.File.ReadAllBytes(reportPath);
            content.OwnerId = berichtOwner.ID;
            content.ContextTyp = BericteContextTyp.UmB;
            content.FileTyp = job.FileTyp;

            content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

            System.IO.File.Delete(reportPath);
            AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);

            result.Add(content);
          }
          else
          {
            AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " - Fehler", "", job.JobIdForLog, skipCheck);
          }
        }
        else
        {
          // For the remaining types, one report is made per staff member in the Mitarbeiter
          // parameter. Returns null when that parameter is absent.
          ObservableCollection<Mitarbeiter> Mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtsParameter.Value("Mitarbeiter");

          if (Mitarbeiter == null)
          {
            return null;
          }

          // Defaults used when the recipient settings carry no such entry, since
          // GetBerichtsparameter adds these keys only for settings that exist.
          bool isIndustriestunden = false;
          // Used when the job settings carry no LCID.
          int lcId = GlobalConstants.DEFAULT_LANGUAGE_LCDI;
          if (berichtsParameter.ContainsKey("IsIndustriestunden"))
          {
            // The unboxing casts require the stored values to be a bool and an int, as
            // GetBerichtsparameter adds them.
            isIndustriestunden = (bool)berichtsParameter.Value("IsIndustriestunden");
          }

          if (berichtsParameter.ContainsKey("LCID"))
          {
            lcId = (int)berichtsParameter.Value("LCID");
          }

          // One report per person in the list, each generated, stored and added to the result on
          // its own.
          foreach (var berichtMitarbeiter in Mitarbeiter)
          {

            // A fresh map is used per person, so only these six keys reach the generator. The
            // other job settings do not apply here.
            StringHashMap reportParameter = new StringHashMap();
            reportParameter.Add("OneMitarbeiter", berichtMitarbeiter);
            reportParameter.Add("BerichtMonat", Date);
            reportParameter.Add("BerichtTyp", (BerichtTyp)job.ContextTyp);
            reportParameter.Add("isSyncService", true);
            reportParameter.Add("IsIndustriestunden", isIndustriestunden);
            reportParameter.Add("LCID", lcId);
            // Each person's report is generated separately, so a missing "report" key affects only
            // that person and is logged as a warning.
            StringHashMap report = Facade.Instance.GenerateBericht(reportParameter, i18n, null, job.Lang);


            if (report.ContainsKey("report"))
            {
              StiReport sReport = (StiReport)report.Value("report");
              sReport.Dictionary.Synchronize();
              sReport.Compile();
              sReport.Render();

              LargeData content = new LargeData();
              content.BerichtTyp = job.ContextTyp;
              // The person's user record is passed, so for context 201 each attachment carries the
              // name of the person it is about.
              content.name = GetJobFileName(job, Date, berichtMitarbeiter?.AbsUser);
              // The subject is the name of the person the report is about, or empty when that
              // person is null.
              content.subject = berichtMitarbeiter?.FullName ?? "";
              MemoryStream MemoryStream = new MemoryStream();
              switch (job.FileTyp)
              {
                case BerichteFileTyp.PDF:
                  StiPdfExportSettings exp1 = new StiPdfExportSettings();
                  exp1.PdfComplianceMode = StiPdfComplianceMode.PdfA3;
                  sReport.ExportDocument(StiExportFormat.Pdf, MemoryStream, exp1);
                  break;
                case BerichteFileTyp.EXCEL:
                case BerichteFileTyp.EXCELXML:
                  StiExcelExportSettings exp = new StiExcelExportSettings();
                  exp.UseOnePageHeaderAndFooter = true;
                  sReport.ExportDocument(StiExportFormat.Excel, MemoryStream, exp);
                  break;
              }
              content.data = MemoryStream.ToArray();
              // The owner is the recipient and not the person the report is about, so all reports
              // in this loop belong to the recipient.
              content.OwnerId = berichtOwner.ID;
              content.ContextTyp = BericteContextTyp.UmB;
              content.FileTyp = job.FileTyp;

              content.dataId = Facade.Instance.LargeDataHinzufiagen(content);

              // The log names the recipient, not the person the report covers.
              AppLogManager.AddLog(LogErrorTyp.BasicInformation, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " wird erledigt", "", job.JobIdForLog, skipCheck);

              result.Add(content);
            }
            else
            {
              AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.SERVICE, 0, (int)SyncServiceUserAktionen.ZEBerichtUnMit, service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " - Fehler", "", job.JobIdForLog, skipCheck);
            }
          }
        }
      }
      catch (Exception ex)
      {

        AppLogManager.AddLog(
          LogErrorTyp.Error
          , LogAppModul.SERVICE
          , 0
          , (int)SyncServiceUserAktionen.ZEBerichtUnMit
          , service.HostName + ": " + job.Name + " ZEBericht von " + berichtOwner.FullName + " - Fehler. Windows Message: " + ex.Message
          , ex.StackTrace
          , job.JobIdForLog
          , skipCheck);
      }

      // Returns the list of stored contents; it is empty when nothing was generated or an early
      // exception was caught.
      return result;
    }
  }
  
}
