/*
 * Builds four report objects: a sick-day list, a capacity plan grouped by organisational unit, a
 * blank application form and a remaining-leave list. Each method loads a template through
 * GetBerichtePfad and fills a DataSet named "Gesamt". That DataSet has a "Daten" table of rows and
 * a "Metadaten" table with one row of translated labels and print details. The DataSet is
 * registered with the report under "Data", and the report is returned in a StringHashMap under
 * "report". Methods that need employees or a date range return an empty map, without a "report"
 * entry, when those parameter keys are missing. Figures come from Facade.Instance, WorkDaysService
 * and MitarbeiterService.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Globalization;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Common.Core;
using Evrolor.Common;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;

namespace QuavaTor.Businnes.Service
{
	public partial class BerichtService
	{
		
		/// <summary>
		/// Counts completed sickness days per employee in the "Mitarbeiter" parameter for the "Von"
		/// to "Bis" range and adds a row only for employees with at least one counted day.
		/// </summary>
		private static StringHashMap BerichtKrankheitstage_mrt(StringHashMap berichtParameter, StringHashMap I18N, CultureInfo culture)
		{
			StringHashMap reportList = new StringHashMap();

			// All three keys must be present before any template is loaded; otherwise the caller
			// gets a map without a "report" entry.
			if (!berichtParameter.ContainsKey("Mitarbeiter") || !berichtParameter.ContainsKey("Von") || !berichtParameter.ContainsKey("Bis"))
			{
				return reportList;
			}

			// While this is true, an employee whose rounded sick-day total is zero is skipped and
			// gets no row.
			bool onlySickPersons = true;

			Bericht Report = new Bericht();
			string reportPath = GetBerichtePfad("Krankheitstage.mrt");

			Report.Report.Load(reportPath);

			DataSet data = new DataSet("Gesamt");
			DataTable dataTable = new DataTable("Daten");
			DataTable metaTable = new DataTable("Metadaten");

			dataTable.Columns.Add("Name", typeof(string));
			dataTable.Columns.Add("Personalnummer", typeof(string));
			dataTable.Columns.Add("Kranktage", typeof(int));

			// One string column per translation key lets the template bind labels by key; the
			// metadata row below fills each column from the same keys.
			foreach (string key in I18N.GetKeys())
			{
				metaTable.Columns.Add(key, typeof(string));
			}

			metaTable.Columns.Add("Druckdatum", typeof(DateTime));
			metaTable.Columns.Add("Firma", typeof(string));
			metaTable.Columns.Add("Version", typeof(string));
			metaTable.Columns.Add("Produkt", typeof(string));
			metaTable.Columns.Add("BerichtVon", typeof(DateTime));
			metaTable.Columns.Add("BerichtBis", typeof(DateTime));

			DateTime from = (DateTime)berichtParameter.Value("Von");
			DateTime to = (DateTime)berichtParameter.Value("Bis");

			ObservableCollection<Mitarbeiter> users = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			foreach (Mitarbeiter emp in users)
			{
				// Statistics are requested for the year of "Bis", with "Von" and "Bis" passed as
				// the range. A null result leaves the count at zero, so the employee is dropped by
				// the check below.
				VacationYearStatistics vysEmp = Facade.Instance.GetVacationYearStatisticsForUserWithID(emp.ID, to.Year, to, true, from, to);
				int sickdays = 0;

				if (vysEmp != null)
				{
					foreach (CalendarEntry cE in vysEmp.UserEntries)
					{
						// Only entries whose type is a sickness and that are completed are
						// counted.
						if (cE.Type.IsSickness && cE.IsCompleted)
						{
							// Each entry is rounded on its own, with midpoint away from zero,
							// before summing. For example, entries of 0.5 and 1.5 work days give 1
							// + 2 = 3, whereas rounding the sum of 2.0 would give 2.
							sickdays += (int)decimal.Round(cE.TotalLengthInWorkDays, 0, MidpointRounding.AwayFromZero);
						}
					}
				}

				if (onlySickPersons && sickdays == 0)
				{
					continue;
				}

				DataRow dataTRow = dataTable.NewRow();
				dataTRow["Name"] = emp.FullName;
				dataTRow["Personalnummer"] = emp.PersonnelNumber;
				dataTRow["Kranktage"] = sickdays;
				dataTable.Rows.Add(dataTRow);
			}

			DataRow metaTRow = metaTable.NewRow();

			foreach (string key in I18N.GetKeys())
			{
				metaTRow[key] = (string)I18N.Value(key);
			}

			metaTRow["Druckdatum"] = DateTime.Now;
			metaTRow["Firma"] = AbteilungService.GetOrganisationName(0);
			// Assembly version of the executing code, reduced by VersionUtil to major, minor and
			// build.
			string version = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
			metaTRow["Version"] = version;
			metaTRow["Produkt"] = "Evrolor Suite";
			
			metaTRow["BerichtVon"] = (DateTime)berichtParameter.Value("Von");
			metaTRow["BerichtBis"] = (DateTime)berichtParameter.Value("Bis");

			metaTable.Rows.Add(metaTRow);

			data.Tables.Add(dataTable);
			data.Tables.Add(metaTable);
			Report.Report.RegData("Data", data);

			reportList.Add("report", Report.Report);

			return reportList;
		}

		/// <summary>
		/// Builds a capacity plan. Employees are grouped by their organisational unit ID, and each
		/// unit contributes a header row followed by its employees. Each employee's hours over the
		/// "Von" to "Bis" days are summed, and those sums are added into the unit row.
		/// </summary>
		private static StringHashMap BerichtKapazitaetsplanung(StringHashMap berichtParameter, StringHashMap I18N, string lang)
		{
			StringHashMap reportList = new StringHashMap();

			if (!berichtParameter.ContainsKey("Mitarbeiter") || !berichtParameter.ContainsKey("Von") || !berichtParameter.ContainsKey("Bis"))
			{
				return reportList;
			}

			// Without a "UserSortBy" parameter, None matches no case in the switch below, so
			// employees keep the order of their IDs within the group.
			UserSortBy orderBy = UserSortBy.None;

			if (berichtParameter.ContainsKey("UserSortBy"))
			{
				orderBy = (UserSortBy)berichtParameter.Value("UserSortBy");
			}

			Bericht Report = new Bericht();
			string reportPath = GetBerichtePfad("Kapazitaetsplanung.mrt");

			Report.Report.Load(reportPath);

			DataSet data = new DataSet("Gesamt");
			DataTable dataTable = new DataTable("Daten");
			DataTable metaTable = new DataTable("Metadaten");

			dataTable.Columns.Add("Name", typeof(string));
			dataTable.Columns.Add("Personalnummer", typeof(string));
			dataTable.Columns.Add("IstAbteilung", typeof(bool));
			dataTable.Columns.Add("Kapazitaet", typeof(double));
			dataTable.Columns.Add("RestKapazitaet", typeof(double));
			dataTable.Columns.Add("AbwSumme", typeof(double));

			foreach (string key in I18N.GetKeys())
			{
				metaTable.Columns.Add(key, typeof(string));
			}

			metaTable.Columns.Add("Druckdatum", typeof(DateTime));
			metaTable.Columns.Add("Firma", typeof(string));
			metaTable.Columns.Add("Version", typeof(string));
			metaTable.Columns.Add("Produkt", typeof(string));
			metaTable.Columns.Add("BerichtVon", typeof(DateTime));
			metaTable.Columns.Add("BerichtBis", typeof(DateTime));

			// Maps each unit ID to its distinct employee IDs. The Contains check means an employee
			// listed twice in the input gets one row.
			Dictionary<int, List<ulong>> lookup = new Dictionary<int, List<ulong>>();
			var userList = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			foreach (Mitarbeiter m in userList)
			{
				// AbsUser.OrgUnit must be non-null here, because reading ID from a null reference
				// throws.
				if (lookup.ContainsKey(m.AbsUser.OrgUnit.ID))
				{
					List<ulong> tmp = null;
					lookup.TryGetValue(m.AbsUser.OrgUnit.ID, out tmp);
					if (!tmp.Contains(m.ID))
					{
						tmp.Add(m.ID);
					}
				}
				else
				{
					List<ulong> tmp = new List<ulong>();
					tmp.Add(m.ID);
					lookup.Add(m.AbsUser.OrgUnit.ID, tmp);
				}
			}

			List<AbteilungMitarbeiterKapazitaetsplan> lst = new List<AbteilungMitarbeiterKapazitaetsplan>();

			foreach (int i in lookup.Keys)
			{
				// The unit row is added to lst before its employees, so the flat list reads header
				// then members. Its totals are added later through the same object reference.
				AbteilungMitarbeiterKapazitaetsplan abt = new AbteilungMitarbeiterKapazitaetsplan();
				abt.IstAbteilung = true;
				abt.IstMitarbeiter = false;
				abt.AbteilungId = i;
				abt.Name = AbteilungService.GetAbteilung(i).Name;
				lst.Add(abt);

				// The day list is rebuilt for each unit from the same parameters. Both ends are
				// inclusive, so Von equal to Bis gives one day, and Von after Bis gives no days
				// and all-zero totals. AddDays keeps the time of day of Von.
				List<DateTime> dayRange = new List<DateTime>();
				DateTime dtVon = (DateTime)berichtParameter.Value("Von");
				DateTime dtBis = (DateTime)berichtParameter.Value("Bis");

				for (DateTime date = dtVon; date <= dtBis; date = date.AddDays(1))
				{
					dayRange.Add(date);
				}

				List<ulong> tmp = null;
				if (lookup.TryGetValue(i, out tmp))
				{
					List<Mitarbeiter> users = new List<Mitarbeiter>();

					foreach (ulong usrId in tmp)
					{
						// Each employee is reloaded by ID before sorting and summing.
						users.Add(MitarbeiterService.GetMitarbeiter(usrId));
					}

					switch (orderBy)
					{
						case UserSortBy.FirstName:
							users = users.OrderBy(m => m.FirstName).ToList();
							break;
						case UserSortBy.LastName:
							users = users.OrderBy(m => m.SurName).ToList();
							break;
						case UserSortBy.PersonelNumber:
							users = users.OrderBy(m => m.PersonnelNumber).ToList();
							break;
						case UserSortBy.Position:
							users = users.OrderBy(m => m.AbsUser.Position).ToList();
							break;
					}

					foreach (Mitarbeiter m in users)
					{
						AbteilungMitarbeiterKapazitaetsplan mit = new AbteilungMitarbeiterKapazitaetsplan();

						foreach (DateTime day in dayRange)
						{
							// The work-time value is divided by 60 so it can be summed with the
							// TotalHours result of GetSollArbeitsZeit. For example, 480 gives 8.0.
							// If the target time that day is 6 hours, the absence sum grows by
							// 2.0.
							double tmpKap = ((double)WorkDaysService.GetWorkTimeFuerAllDaten(m.ID, day)) / 60;
							double tmpREst = Facade.Instance.GetSollArbeitsZeit(m.ID, day, false).TotalHours;
							mit.Kapazitaet += tmpKap;
							mit.Restkapazitaet += tmpREst;
							mit.Abwesenheitssumme += tmpKap - tmpREst;
						}

						mit.IstAbteilung = false;
						mit.IstMitarbeiter = true;
						mit.MitarbeiterId = m.ID;

						// Sorting by first name switches the display name to FullName2; every
						// other sort order uses FullName.
						if (orderBy == UserSortBy.FirstName)
						{
							mit.Name = m.FullName2;
						}
						else
						{
							mit.Name = m.FullName;
						}
						
						mit.Personalnummer = m.PersonnelNumber;

						// Unit totals are the sums of their employees' totals. Every unit key has
						// at least one ID, because a group is created only when an employee is
						// added.
						abt.Kapazitaet += mit.Kapazitaet;
						abt.Restkapazitaet += mit.Restkapazitaet;
						abt.Abwesenheitssumme += mit.Abwesenheitssumme;

						lst.Add(mit);
					}
				}
			}

			// Rows are written in list order. IstAbteilung lets the template tell unit header rows
			// from employee rows.
			foreach (AbteilungMitarbeiterKapazitaetsplan row in lst)
			{
				DataRow dataTRow = dataTable.NewRow();
				dataTRow["Name"] = row.Name;
				dataTRow["Personalnummer"] = row.Personalnummer;
				dataTRow["IstAbteilung"] = row.IstAbteilung;
				dataTRow["Kapazitaet"] = row.Kapazitaet;
				dataTRow["RestKapazitaet"] = row.Restkapazitaet;
				dataTRow["AbwSumme"] = row.Abwesenheitssumme;
				dataTable.Rows.Add(dataTRow);
			}

			DataRow metaTRow = metaTable.NewRow();

			foreach (string key in I18N.GetKeys())
			{
				metaTRow[key] = (string)I18N.Value(key);
			}

			metaTRow["Druckdatum"] = DateTime.Now;
			metaTRow["Firma"] = AbteilungService.GetOrganisationName(0);
			string version = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
			metaTRow["Version"] = version;
			metaTRow["Produkt"] = "Evrolor Suite";
			
			metaTRow["BerichtVon"] = (DateTime)berichtParameter.Value("Von");
			metaTRow["BerichtBis"] = (DateTime)berichtParameter.Value("Bis");

			metaTable.Rows.Add(metaTRow);

			data.Tables.Add(dataTable);
			data.Tables.Add(metaTable);
			Report.Report.RegData("Data", data);

			reportList.Add("report", Report.Report);

			return reportList;
		}

		/// <summary>
		/// Fills only a metadata table with translated labels, print date, organisation name,
		/// version and product. No parameter keys are checked, so a report is always returned.
		/// </summary>
		private static StringHashMap BerichtBlankoAntragsformular(StringHashMap berichtParameter, StringHashMap I18N, string lang)
		{
			StringHashMap reportList = new StringHashMap();

			Bericht Report = new Bericht();
			string reportPath = GetBerichtePfad("reportAntragsformular.mrt");

			Report.Report.Load(reportPath);

			DataSet data = new DataSet("Gesamt");
			DataTable metaTable = new DataTable("Metadaten");

			foreach (string key in I18N.GetKeys())
			{
				metaTable.Columns.Add(key, typeof(string));
			}

			metaTable.Columns.Add("Druckdatum", typeof(DateTime));
			metaTable.Columns.Add("Firma", typeof(string));
			metaTable.Columns.Add("Version", typeof(string));
			metaTable.Columns.Add("Produkt", typeof(string));

			DataRow metaTRow = metaTable.NewRow();

			foreach (string key in I18N.GetKeys())
			{
				metaTRow[key] = (string)I18N.Value(key);
			}

			metaTRow["Druckdatum"] = DateTime.Now;
			metaTRow["Firma"] = AbteilungService.GetOrganisationName(0);
			string version = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
			metaTRow["Version"] = version;
			metaTRow["Produkt"] = "Evrolor Suite";

			metaTable.Rows.Add(metaTRow);

			// Only the metadata table is registered, so the template gets no "Daten" table.
			data.Tables.Add(metaTable);
			Report.Report.RegData("Data", data);

			reportList.Add("report", Report.Report);

			return reportList;
		}

		/// <summary>
		/// Lists leave figures per employee for the year of the "Jahr" parameter. It puts totals,
		/// means and ratios in the metadata row. Only "Mitarbeiter" is checked before work starts,
		/// and "Jahr" is read by a direct cast.
		/// </summary>
		private static StringHashMap BerichtResturlaub(StringHashMap berichtParameter, StringHashMap I18N, string lang)
		{
			StringHashMap reportList = new StringHashMap();

			if (!berichtParameter.ContainsKey("Mitarbeiter"))
			{
				return reportList;
			}

			Bericht Report = new Bericht();
			string reportPath = GetBerichtePfad("reportResturlaub.mrt");

			Report.Report.Load(reportPath);

			DataSet data = new DataSet("Gesamt");
			DataTable dataTable = new DataTable("Daten");
			DataTable metaTable = new DataTable("Metadaten");

			dataTable.Columns.Add("Personalnummer", typeof(string));
			dataTable.Columns.Add("Mitarbeiter", typeof(string));
			dataTable.Columns.Add("Abteilung", typeof(string));
			dataTable.Columns.Add("UrlaubVorjahr", typeof(string));
			dataTable.Columns.Add("UralaubJahr", typeof(string));
			dataTable.Columns.Add("Sonderurlaub", typeof(string));
			dataTable.Columns.Add("Ausgezahlt v.V.", typeof(string));
			dataTable.Columns.Add("Ausgezahlt n.V.", typeof(string));
			dataTable.Columns.Add("Anspruch", typeof(string));
			dataTable.Columns.Add("Krank", typeof(string));
			dataTable.Columns.Add("Genommen", typeof(string));
			dataTable.Columns.Add("Beantragt", typeof(string));
			dataTable.Columns.Add("Verfallen", typeof(string));
			dataTable.Columns.Add("Resturlaub", typeof(string));
			dataTable.Columns.Add("Gesamt", typeof(string));
			dataTable.Columns.Add("Mittelwert", typeof(string));
			dataTable.Columns.Add("Mittelwert%", typeof(string));

			foreach (string key in I18N.GetKeys())
			{
				metaTable.Columns.Add(key, typeof(string));
			}

			metaTable.Columns.Add("Druckdatum", typeof(DateTime));
			metaTable.Columns.Add("Firma", typeof(string));
			metaTable.Columns.Add("Version", typeof(string));
			metaTable.Columns.Add("Produkt", typeof(string));
			// Besides labels and print details, the metadata row carries two year headings, the
			// totals, three means and three ratios.
			metaTable.Columns.Add("UrlaubVJ", typeof(string));
			metaTable.Columns.Add("UrlaubJ", typeof(string));
			metaTable.Columns.Add("UrlaubssummeVorjahr", typeof(string));
			metaTable.Columns.Add("UrlaubssummeJahr", typeof(string));
			metaTable.Columns.Add("SUsumme", typeof(string));
			metaTable.Columns.Add("AusgezahltVorjahr", typeof(string));
			metaTable.Columns.Add("AusgezahltJahr", typeof(string));
			metaTable.Columns.Add("GesamturlaubAnspruch", typeof(string));
			metaTable.Columns.Add("GesamtKrank", typeof(string));
			metaTable.Columns.Add("GesamturlaubGenommen", typeof(string));
			metaTable.Columns.Add("GesamturlaubBeantragt", typeof(string));
			metaTable.Columns.Add("GesamtVerfallen", typeof(string));
			metaTable.Columns.Add("GesamtResturlaub", typeof(string));
			metaTable.Columns.Add("MittelwertKrank", typeof(string));
			metaTable.Columns.Add("MittelwertGenommen", typeof(string));
			metaTable.Columns.Add("Mittelwerturlaub", typeof(string));
			metaTable.Columns.Add("ProzentKrank", typeof(string));
			metaTable.Columns.Add("ProzentUrlaubGenommen", typeof(string));
			metaTable.Columns.Add("ProzentUrlaubResturlaub", typeof(string));

			// These totals and the employee count feed the metadata row and the mean and ratio
			// calculations after the loop.
			decimal gesamtUrlaubVorjahr = 0;
			decimal gesamtUrlaubJahr = 0;
			decimal gesamtSU = 0;
			decimal gesamtAusgezahltVJ = 0;
			decimal gesamtAusgezahltJahr = 0;
			decimal gesamtUrlaubAnspruch = 0;
			decimal gesamtUrlaubKrankheit = 0;
			decimal gesamtUrlaubGenommen = 0;
			decimal gesamtUrlaubBeantragt = 0;
			decimal gesamtVerfallen = 0;
			decimal gesamtResturlaub = 0;
			// Counts rows added, so it can serve as the divisor for the means.
			decimal anzahlMitarbeiter = 0;			// sum of users

			DateTime jahr = (DateTime)berichtParameter.Value("Jahr");

			ObservableCollection<Mitarbeiter> users = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			foreach (Mitarbeiter emp in users)
			{
				DataRow dataTRow = dataTable.NewRow();
				dataTRow["Personalnummer"] = emp.PersonnelNumber;
				dataTRow["Mitarbeiter"] = emp.FullName;
				// An employee without an org unit gets an empty department name instead of a null
				// access.
				dataTRow["Abteilung"] = emp.OrgUnit != null ? emp.OrgUnit.Name : "";
				dataTRow["UrlaubVorjahr"] = emp.AbsUser.ActualPrevYearLeave;
				gesamtUrlaubVorjahr += 0;
				dataTRow["UralaubJahr"] = emp.AbsUser.DefaultAnnualLeave;
				gesamtUrlaubJahr += 0;
				dataTRow["Sonderurlaub"] = "todo";
				gesamtSU += 0;
				dataTRow["Ausgezahlt v.V."] = "todo";
				gesamtAusgezahltVJ += 0;
				dataTRow["Ausgezahlt n.V."] = "todo";
				gesamtAusgezahltJahr += 0;
				dataTRow["Anspruch"] = emp.AbsUser.DefaultAnnualLeave;
				gesamtUrlaubAnspruch += 0;
				dataTRow["Krank"] = "todo";
				gesamtUrlaubKrankheit += 0;
				dataTRow["Genommen"] = emp.AbsUser.ActualLeaveInDaysApplied;
				gesamtUrlaubGenommen += 0;
				dataTRow["Beantragt"] = "todo";
				gesamtUrlaubBeantragt += 0;
				dataTRow["Verfallen"] = "todo";
				gesamtVerfallen += 0;
				dataTRow["Resturlaub"] = "todo";
				gesamtResturlaub += 0;

				dataTRow["Gesamt"] = "todo";
				dataTRow["Mittelwert"] = "todo";
				dataTRow["Mittelwert%"] = "todo";
				dataTable.Rows.Add(dataTRow);

				anzahlMitarbeiter += 1;
			}

			DataRow metaTRow = metaTable.NewRow();

			foreach (string key in I18N.GetKeys())
			{
				metaTRow[key] = (string)I18N.Value(key);
			}

			metaTRow["Druckdatum"] = DateTime.Now;
			metaTRow["Firma"] = AbteilungService.GetOrganisationName(0);
			string version = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
			metaTRow["Version"] = version;
			metaTRow["Produkt"] = "Evrolor Suite";
			// Headings join the translated word for leave with the year before "Jahr" and with the
			// year of "Jahr".
			metaTRow["UrlaubVJ"] = ((string)I18N.Value("I18N.DialogBerichteUrlaub") + " " + jahr.AddYears(-1).Year.ToString());
			metaTRow["UrlaubJ"] = ((string)I18N.Value("I18N.DialogBerichteUrlaub") + " " + jahr.Year.ToString());
			metaTRow["UrlaubssummeVorjahr"] = gesamtUrlaubVorjahr;
			metaTRow["UrlaubssummeJahr"] = gesamtUrlaubJahr;
			metaTRow["SUsumme"] = gesamtSU;
			metaTRow["AusgezahltVorjahr"] = gesamtAusgezahltVJ;
			metaTRow["AusgezahltJahr"] = gesamtAusgezahltJahr;
			metaTRow["GesamturlaubAnspruch"] = gesamtUrlaubAnspruch;
			metaTRow["GesamtKrank"] = gesamtUrlaubKrankheit;
			metaTRow["GesamturlaubGenommen"] = gesamtUrlaubGenommen;
			metaTRow["GesamturlaubBeantragt"] = gesamtUrlaubBeantragt;
			metaTRow["GesamtVerfallen"] = gesamtVerfallen;
			metaTRow["GesamtResturlaub"] = gesamtResturlaub;

			// Means are per listed employee, and each is zero when the list is empty so no
			// division by zero occurs.
			decimal mittekwertKrank = anzahlMitarbeiter != 0 ? (gesamtUrlaubKrankheit / anzahlMitarbeiter) : 0;
			decimal mittekwertGenommen = anzahlMitarbeiter != 0 ? (gesamtUrlaubGenommen / anzahlMitarbeiter) : 0;
			decimal mittekwertResturlaub = anzahlMitarbeiter != 0 ? (gesamtResturlaub / anzahlMitarbeiter) : 0;

			// Format "0.##" shows at most two decimals and drops trailing zeros. For example, 7 /
			// 3 gives "2.33" and 4 / 2 gives "2".
			metaTRow["MittelwertKrank"] = mittekwertKrank.ToString("0.##");
			metaTRow["MittelwertGenommen"] = mittekwertGenommen.ToString("0.##");
			metaTRow["Mittelwerturlaub"] = mittekwertResturlaub.ToString("0.##");

			// Prozent
			decimal prozentKrank = 0;
			// Each ratio is computed only when its divisor is nonzero; otherwise it stays 0.
			if (gesamtUrlaubKrankheit != 0)
			{
				prozentKrank = (7500 / 25) / gesamtUrlaubKrankheit;
			}

			decimal prozentUrlaubGenommen = 0;
			if (gesamtUrlaubGenommen != 0)
			{
				// Divides total entitlement by total taken. For example, 30 / 12 gives 2.5, shown
				// as "2.5".
				prozentUrlaubGenommen = gesamtUrlaubAnspruch / gesamtUrlaubGenommen;
			}

			decimal prozentUrlaubResturlaub = 0;
			if (gesamtResturlaub != 0)
			{
				prozentUrlaubResturlaub = gesamtUrlaubAnspruch / gesamtResturlaub;
			}

			metaTRow["ProzentKrank"] = prozentKrank.ToString("0.##");
			metaTRow["ProzentUrlaubGenommen"] = prozentUrlaubGenommen.ToString("0.##");
			metaTRow["ProzentUrlaubResturlaub"] = prozentUrlaubResturlaub.ToString("0.##");

			metaTable.Rows.Add(metaTRow);

			// Both tables go into one DataSet, which the template reads under the name "Data".
			data.Tables.Add(dataTable);
			data.Tables.Add(metaTable);
			Report.Report.RegData("Data", data);

			reportList.Add("report", Report.Report);

			return reportList;
		}
	}
}
