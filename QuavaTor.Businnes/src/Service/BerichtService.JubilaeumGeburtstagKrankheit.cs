/*
 * Builds three personnel reports for BerichtService: an anniversary list, a birthday list and a
 * sick-day summary. The anniversary method, the birthday method and the Excel sick-day method read
 * an employee collection from the parameter map under "Mitarbeiter" and return an empty map when
 * that key is absent. The anniversary and birthday lists load a .mrt template and fill a DataSet
 * with a "Daten" table of rows and a one-row "Metadaten" table of labels and print data. They
 * register that set under "Data" and return the template under "report". The sick-day summary
 * chooses its output from "BerichteFileTyp"; its Excel path writes a workbook to a temporary file
 * and returns that path under "excel".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using ClosedXML.Excel;

namespace QuavaTor.Businnes.Service
{
	/// <summary>
	/// Bericht-Business-Service.
	/// </summary>
	public partial class BerichtService
	{
		#region Methods

		#region Jubilaeumsliste

		/// <summary>
		/// Ermittelt die Daten für den Bericht Jubilaeumsliste.
		/// </summary>
		/// <param name="berichtParameter">Parameter-Map</param>
		/// <param name="I18N">I18N-Map</param>
		/// <param name="lang">Kultur</param>
		/// <returns>StringHashMap mit dem ausgefülltem Bericht</returns>
		private static StringHashMap BerichtJubilaeumsliste(StringHashMap berichtParameter, StringHashMap I18N, string lang)
		{
			// The map created here is returned untouched when no employee collection was passed,
			// so callers then find no "report" key.
			StringHashMap hashmap = new StringHashMap();
			if (!berichtParameter.ContainsKey("Mitarbeiter"))
			{
				return hashmap;
			}

			// Built from lang for the date strings passed to GetDateTimeString; an unknown culture
			// name makes this constructor throw before any report work is done.
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(lang);

			// Both flags are unboxed directly, so each key must be present and hold a bool for the
			// method to proceed.
			bool mitarbeiterAusgeblendete = (bool)berichtParameter.Value("MitarbeiterAusgeblendete");
			bool mitGerburtsTag = (bool)berichtParameter.Value("MitGerburtsTag");

			var report = new Evrolor.Zeiterfassung.Data.Bericht();
			string reportPath;
			// Only the birthday variant gets birthday rows in its data; the plain template
			// receives entry-anniversary rows alone.
			if (mitGerburtsTag)
			{
				reportPath = GetBerichtePfad("JubilaeumslisteMitGeburtstag.mrt");
			}
			else
			{
				reportPath = GetBerichtePfad("Jubilaeumsliste.mrt");
			}

			report.Report.Load(reportPath);

			#region Daten
			DataSet ds = new DataSet("Gesamt");

			// Daten holds one row per anniversary or birthday; JubilaeumTyp tells them apart, 1
			// for an entry anniversary and 2 for a birthday, and the columns of the other kind
			// carry placeholder values.
			DataTable dataTable = new DataTable("Daten");
			DataTable dataTableMeta = new DataTable("Metadaten");
			dataTable.Columns.Add("Mitarbeiter", typeof(string));
			dataTable.Columns.Add("Eintrittsdatum", typeof(DateTime));
			dataTable.Columns.Add("Jubilaeum", typeof(int));
			dataTable.Columns.Add("Datum", typeof(DateTime));
			dataTable.Columns.Add("DatumString", typeof(string));
			dataTable.Columns.Add("JubilaeumTyp", typeof(int));
			dataTable.Columns.Add("GeburtsDatum", typeof(DateTime));
			dataTable.Columns.Add("JahreAlt", typeof(int));

			// The metadata table gets one string column per I18N key, then four fixed columns, so
			// no key may be named Druckdatum, Firma, Version or Produkt or adding the fixed column
			// throws a DuplicateNameException.
			foreach (var label in I18N.GetKeys())
			{
				dataTableMeta.Columns.Add(label, typeof(string));
			}

			dataTableMeta.Columns.Add("Druckdatum", typeof(DateTime));
			dataTableMeta.Columns.Add("Firma", typeof(string));
			dataTableMeta.Columns.Add("Version", typeof(string));
			dataTableMeta.Columns.Add("Produkt", typeof(string));
			#endregion Daten

			// The value under Mitarbeiter must be an ObservableCollection of Mitarbeiter, or this
			// cast throws.
			ObservableCollection<Mitarbeiter> mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			List<Mitarbeiter> mitarbeiterListe = new List<Mitarbeiter>();
			// When MitarbeiterAusgeblendete is true, only employees whose AbsUser.AppVisible is
			// set are kept; otherwise everyone in the collection is processed.
			if (mitarbeiterAusgeblendete)
			{
				mitarbeiterListe = mitarbeiter.Where(m => m.AbsUser.AppVisible).ToList();
			}
			else
			{
				mitarbeiterListe = mitarbeiter.ToList();
			}
			List<Mitarbeiter> mitarbeiterListeAnzeige = new List<Mitarbeiter>();
			foreach (var item in mitarbeiterListe)
			{
				// In this method the year 1900 marks an unset entry date or birthday; an employee
				// with neither a usable entry date nor a usable birthday is skipped.
				if (!item.EntryDate.HasValue || (item.EntryDate.HasValue && item.EntryDate.Value.Year == 1900))
				{
					if (item.AbsUser.Birthday.Year == 1900)
					{
						continue;
					}
				}

				// Without birthdays, an employee needs a usable entry date to be listed at all.
				if (!mitGerburtsTag)
				{
					if (!item.EntryDate.HasValue)
					{
						continue;
					}
					if (item.EntryDate.Value.Year == 1900)
					{
						continue;
					}
				}

				// IsHidden is set on the employee object taken from the parameter collection and
				// later selects the entry-anniversary row kind; the birthday copies get false.
				item.IsHidden = true;

				// Only employees whose entry year is after 1900 produce rows, and a birthday row
				// is added only together with such an entry row, so an employee with a birthday
				// but no usable entry date yields no row.
				if (item.EntryDate.HasValue)
				{
					if (item.EntryDate.Value.Year > 1900)
					{
						// RetirementDate receives the entry's month and day in the current year,
						// used later as sort key and Datum column, while ZEVersion receives the
						// formatted date for DatumString. A 29 February entry in a non-leap
						// current year becomes 28 February because DateTime cannot hold 29
						// February there, yet day 29 is still passed to GetDateTimeString
						// unchanged.
						if (!DateTime.IsLeapYear(DateTime.Now.Year))
						{
							if (item.EntryDate.Value.Month == 2)
							{
								if (item.EntryDate.Value.Day == 29)
								{
									item.RetirementDate = new DateTime(DateTime.Now.Year, item.EntryDate.Value.Month, 28);
									item.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day, culture);
								}
								else
								{
									item.RetirementDate = new DateTime(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day);
									item.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day, culture);
								}
							}
							else
							{
								item.RetirementDate = new DateTime(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day);
								item.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day, culture);
							}
						}
						else
						{
							item.RetirementDate = new DateTime(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day);
							item.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.EntryDate.Value.Month, item.EntryDate.Value.Day, culture);
						}
						mitarbeiterListeAnzeige.Add(item);
						if (mitGerburtsTag)
						{
							// A second Mitarbeiter built from the same AbsUser carries the
							// birthday row, so one employee can appear twice in the list.
							Mitarbeiter item2 = new Mitarbeiter(item.AbsUser);
							item2.IsHidden = false;
							// The birthday is shifted by the same rule as the entry date: month
							// and day moved into the current year, with 29 February becoming 28
							// February in a non-leap current year.
							if (item.AbsUser.Birthday.Year > 1900)
							{
								if (!DateTime.IsLeapYear(DateTime.Now.Year))
								{
									if (item.AbsUser.Birthday.Month == 2)
									{
										if (item.AbsUser.Birthday.Day == 29)
										{
											item2.RetirementDate = new DateTime(DateTime.Now.Year, item.AbsUser.Birthday.Month, 28);
											item2.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day, culture);
										}
										else
										{
											item2.RetirementDate = new DateTime(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day);
											item2.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day, culture);
										}
									}
									else
									{
										item2.RetirementDate = new DateTime(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day);
										item2.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day, culture);
									}
								}
								else
								{
									item2.RetirementDate = new DateTime(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day);
									item2.ZEVersion = GetDateTimeString(DateTime.Now.Year, item.AbsUser.Birthday.Month, item.AbsUser.Birthday.Day, culture);
								}
								mitarbeiterListeAnzeige.Add(item2);
							}
						}
					}
				}
			}

			// Sorting by the current-year date interleaves entry and birthday rows by month and
			// day; OrderBy is stable, so rows on the same day keep their insertion order.
			mitarbeiterListeAnzeige = mitarbeiterListeAnzeige.OrderBy(m => m.RetirementDate).ToList();
			foreach (var item in mitarbeiterListeAnzeige)
			{
				if (item.IsHidden)
				{
					DataRow rowD = dataTable.NewRow();
					rowD["JubilaeumTyp"] = 1;
					rowD["Datum"] = item.RetirementDate;
					rowD["DatumString"] = item.ZEVersion;
					rowD["Mitarbeiter"] = item.FullName;

					int tempInt = 0;
					if (item.EntryDate.HasValue)
					{
						rowD["Eintrittsdatum"] = item.EntryDate.Value;
						// Jubilaeum is a difference of calendar years only, so an entry fifteen
						// years before the current year gives 15 whether or not its day has passed
						// yet.
						tempInt = DateTime.Now.Year - item.EntryDate.Value.Year;
					}
					else
					{
						rowD["Eintrittsdatum"] = EvroLor.Common.Core.GlobalConstants.DEFAULT_USER_ENTRY_DATE;
					}

					rowD["Jubilaeum"] = tempInt;
					// Entry rows carry 1 January 1900 and 0 in the birthday columns, matching the
					// unset marker used above.
					rowD["GeburtsDatum"] = new DateTime(1900, 1, 1);
					rowD["JahreAlt"] = 0;

					dataTable.Rows.Add(rowD);
				}
				else
				{
					DataRow rowD = dataTable.NewRow();
					rowD["JubilaeumTyp"] = 2;
					rowD["Datum"] = item.RetirementDate;
					rowD["DatumString"] = item.ZEVersion;
					rowD["Mitarbeiter"] = item.FullName;
					rowD["Eintrittsdatum"] = EvroLor.Common.Core.GlobalConstants.DEFAULT_USER_ENTRY_DATE;
					rowD["Jubilaeum"] = 0;
					int tempInt = 0;
					// JahreAlt is likewise a difference of years only; a birthday 40 years before
					// the current year gives 40 all year long.
					if (item.AbsUser.Birthday.Year > 1900)
					{
						rowD["GeburtsDatum"] = item.AbsUser.Birthday;
						tempInt = DateTime.Now.Year - item.AbsUser.Birthday.Year;
					}
					else
					{
						rowD["GeburtsDatum"] = new DateTime(1900, 1, 1);
					}

					rowD["JahreAlt"] = tempInt;

					dataTable.Rows.Add(rowD);
				}
			}
			// The single metadata row copies each I18N value into its column; each value is cast
			// to string, so a non-string value would throw.
			DataRow rowM = dataTableMeta.NewRow();
			foreach (var label in I18N.GetKeys())
			{
				string s = (string)I18N.Value(label);
				rowM[label] = s;
			}
			rowM["Druckdatum"] = DateTime.Now;
			rowM["Firma"] = AbteilungService.GetOrganisationName(0);
			// Version comes from the version of this executing assembly, reduced through
			// VersionUtil.GetVersionMajorMinorBuild.
			var assm = System.Reflection.Assembly.GetExecutingAssembly();
			var version = VersionUtil.GetVersionMajorMinorBuild(assm.GetName().Version);
			rowM["Version"] = version;
			rowM["Produkt"] = "Evrolor Suite";
			dataTableMeta.Rows.Add(rowM);

			ds.Tables.Add(dataTable);
			ds.Tables.Add(dataTableMeta);

			// Both tables are added before the set is registered under "Data", and the loaded
			// template object is what the caller receives under "report".
			report.Report.RegData("Data", ds);
			hashmap.Add("report", report.Report);
			return hashmap;
		}

		#endregion

		#region Geburtstagsliste

		/// <summary>
		/// Ermittelt die Daten für den Bericht Geburtstagsliste.
		/// </summary>
		/// <param name="berichtParameter">Parameter-Map</param>
		/// <param name="I18N">I18N-Map</param>
		/// <param name="lang">Kultur</param>
		/// <returns>StringHashMap mit dem ausgefülltem Bericht</returns>
		private static StringHashMap BerichtGeburtstag(StringHashMap berichtParameter, StringHashMap I18N, string lang)
		{
			// Follows the same shape as the anniversary list but without filtering, date shifting
			// or sorting: every employee in the collection gets one row, in collection order.
			StringHashMap hashmap = new StringHashMap();
			if (!berichtParameter.ContainsKey("Mitarbeiter"))
			{
				return hashmap;
			}

			var report = new Evrolor.Zeiterfassung.Data.Bericht();
			string reportPath = GetBerichtePfad("Geburtstagsliste.mrt");
			report.Report.Load(reportPath);

			#region Daten
			DataSet ds = new DataSet("Gesamt");

			DataTable dataTable = new DataTable("Daten");
			DataTable dataTableMeta = new DataTable("Metadaten");
			dataTable.Columns.Add("Mitarbeiter", typeof(string));
			dataTable.Columns.Add("Abteilung", typeof(string));
			dataTable.Columns.Add("Geburtstag", typeof(DateTime));
			dataTable.Columns.Add("Sternzeichen", typeof(string));
			dataTable.Columns.Add("Wochentag", typeof(string));
			dataTable.Columns.Add("Alter", typeof(int));

			foreach (var label in I18N.GetKeys())
			{
				dataTableMeta.Columns.Add(label, typeof(string));
			}

			dataTableMeta.Columns.Add("Druckdatum", typeof(DateTime));
			dataTableMeta.Columns.Add("Firma", typeof(string));
			dataTableMeta.Columns.Add("Version", typeof(string));
			dataTableMeta.Columns.Add("Produkt", typeof(string));
			#endregion Daten

			ObservableCollection<Mitarbeiter> mitarbeiter = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			foreach (var item in mitarbeiter)
			{
				DataRow rowD = dataTable.NewRow();
				rowD["Mitarbeiter"] = item.FullName;
				// An employee without an organisational unit gets an empty department text; zodiac
				// sign, weekday and age are read from AbsUser properties as they are.
				rowD["Abteilung"] = item.OrgUnit != null ? item.OrgUnit.Name : "";
				rowD["Geburtstag"] = item.AbsUser.Birthday;
				rowD["Sternzeichen"] = item.AbsUser.ZodiacSign;
				rowD["Wochentag"] = item.AbsUser.WeekDay;
				rowD["Alter"] = item.AbsUser.Age;
				dataTable.Rows.Add(rowD);
			}

			DataRow rowM = dataTableMeta.NewRow();

			foreach (var label in I18N.GetKeys())
			{
				string s = (string)I18N.Value(label);
				rowM[label] = s;
			}
			rowM["Druckdatum"] = DateTime.Now;
			rowM["Firma"] = AbteilungService.GetOrganisationName(0);
			var assm = System.Reflection.Assembly.GetExecutingAssembly();
			var version = VersionUtil.GetVersionMajorMinorBuild(assm.GetName().Version);
			rowM["Version"] = version;
			rowM["Produkt"] = "Evrolor Suite";
			dataTableMeta.Rows.Add(rowM);

			ds.Tables.Add(dataTable);
			ds.Tables.Add(dataTableMeta);

			report.Report.RegData("Data", ds);
			hashmap.Add("report", report.Report);
			return hashmap;
		}

		#endregion

		#region Krankheitstage

		/// <summary>
		/// Ermittelt die Daten für den Bericht Krankheitstage.
		/// </summary>
		/// <param name="berichtParameter">Parameter-Map</param>
		/// <param name="i18N">I18N-Map</param>
		/// <param name="lang">Kultur</param>
		/// <returns>StringHashMap mit dem ausgefülltem Bericht</returns>
		private static StringHashMap BerichtKrankheitstage(StringHashMap berichtParameter, StringHashMap i18N, string lang)
		{
			// The culture is built once from lang and handed to either builder; only the xls file
			// type selects the Excel workbook, any other value goes to the template-based builder.
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(lang);

			if ((BerichteFileTyp)berichtParameter.Value("BerichteFileTyp") == BerichteFileTyp.xls)
			{
				return BerichtKrankheitstage_xls(berichtParameter, i18N, culture);
			}

			return BerichtKrankheitstage_mrt(berichtParameter, i18N, culture);
		}

		/// <summary>
		/// Sums sick days per employee between Von and Bis and writes them to a four-column Excel
		/// sheet sorted by working sick days, highest first. Two counts are kept per employee:
		/// working days, and calendar days covered by the entries.
		/// </summary>
		private static StringHashMap BerichtKrankheitstage_xls(StringHashMap berichtParameter, StringHashMap i18N, System.Globalization.CultureInfo culture)
		{
			StringHashMap hashmap = new StringHashMap();
			if (!berichtParameter.ContainsKey("Mitarbeiter"))
			{
				return hashmap;
			}

			// Kept at true, this flag makes the row filter below drop employees whose two sums are
			// both zero.
			bool mitarbeiterMitKrankeitstage = true;
			DateTime zeitVon = (DateTime)berichtParameter.Value("Von");
			DateTime zeitBis = (DateTime)berichtParameter.Value("Bis");

			ObservableCollection<Mitarbeiter> userListe = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");

			string cultureName = culture.Name;

			float fontSizeMetaData = 11;
			float fontSizeData = 9;
			XLColor excelBorderColor = XLColor.FromColor(Color.FromArgb(180, 180, 180));
			XLColor excelDataMetaColor = XLColor.FromColor(Color.FromArgb(70, 130, 180));
			XLColor excelDataFontColor = XLColor.FromColor(Color.White);

			// GetTempFileName returns a new temporary file path; appending .xlsx yields a separate
			// path, which is where the workbook is saved and what is returned.
			var tmpFile = System.IO.Path.GetTempFileName() + ".xlsx";

			var xlsDocument = new XLWorkbook();

			var worksheet = xlsDocument.Worksheets.Add("Bericht");

			worksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;

			worksheet.PageSetup.Margins.Top = zellenHoehe;
			worksheet.PageSetup.Margins.Bottom = 0.25;
			worksheet.PageSetup.Margins.Left = 0.1;
			worksheet.PageSetup.Margins.Right = 0.1;
			worksheet.PageSetup.Margins.Footer = 0;
			worksheet.PageSetup.Margins.Header = 0;

			worksheet.PageSetup.CenterHorizontally = false;
			worksheet.PageSetup.CenterVertically = false;

			worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;

			// Rows 1 and 2 hold organisation name and title, rows 3 to 5 period, creator and print
			// time, row 6 is a thin spacer, the column header goes into row 7, and data starts at
			// row 8.
			worksheet.Row(1).Height = 22;
			worksheet.Row(2).Height = 22;
			worksheet.Row(3).Height = 18;
			worksheet.Row(4).Height = 18;
			worksheet.Row(5).Height = 18;
			worksheet.Row(6).Height = 6;
			worksheet.Column(1).Width = 20;
			worksheet.Column(2).Width = 20;
			worksheet.Column(3).Width = 12;
			worksheet.Column(4).Width = 12;

			IXLRange headerRange = worksheet.Range("A1:A2");
			headerRange.Style.Font.FontSize = fontSizeMetaData;
			headerRange.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			headerRange.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			headerRange.Style.Font.Bold = true;
			headerRange.Style.Font.FontName = "Arial";
			worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
			worksheet.Cell(2, 1).Value = (string)i18N.Value("I18N.Bericht");

			IXLRange headerRange2 = worksheet.Range("A3:A5");
			headerRange2.Style.Font.FontSize = fontSizeData;
			headerRange2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			headerRange2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			headerRange2.Style.Font.FontName = "Arial";
			worksheet.Cell(3, 1).Value = (string)i18N.Value("I18N.Von") + " " + zeitVon.ToShortDateString() + "      " + (string)i18N.Value("I18N.Bis") + " " + zeitBis.ToShortDateString();
			// The creator line reads FullName from the currently logged-in employee, so that
			// lookup must return an employee here.
			worksheet.Cell(4, 1).Value = (string)i18N.Value("I18N.LblBerichtErstellerDP") + " " + MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
			worksheet.Cell(5, 1).Value = (string)i18N.Value("I18N.Druckdatum") + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();

			worksheet.PageSetup.Footer.Center.AddText(string.Format("{0}", SuiteI18N.Res("Programtitle")));

			int iRow = 7;

			#region HeaderRow
			IXLRange headerRow = worksheet.Range(worksheet.Cell(iRow, 1).Address, worksheet.Cell(iRow, 4).Address);

			headerRow.Style.Font.FontSize = 10;
			headerRow.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			headerRow.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			headerRow.Style.Border.LeftBorderColor = excelBorderColor;
			headerRow.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			headerRow.Style.Border.RightBorderColor = excelBorderColor;
			headerRow.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			headerRow.Style.Border.InsideBorderColor = excelBorderColor;
			headerRow.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			headerRow.Style.Border.TopBorderColor = excelBorderColor;
			headerRow.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			headerRow.Style.Border.BottomBorderColor = excelBorderColor;

			headerRow.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			headerRow.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			headerRow.Style.Alignment.SetWrapText(true);
			headerRow.Style.Font.FontSize = fontSizeMetaData;
			headerRow.Style.Fill.BackgroundColor = excelDataMetaColor;
			headerRow.Style.Font.FontColor = excelDataFontColor;


			headerRow.Style.Font.FontName = "Arial";

			// The whole header range is typed as text before the four localized column titles are
			// written into it.
			headerRow.DataType = XLDataType.Text;


			worksheet.Cell(iRow, 1).Value = SuiteI18N.Res("DialogBerichteMitarbeitername", cultureName);
			worksheet.Cell(iRow, 2).Value = SuiteI18N.Res("DialogBerichte.Long.Personalnummer", cultureName);
			worksheet.Cell(iRow, 3).Value = SuiteI18N.Res("DialogBerichteSelektionEintraegeArbeitstage", cultureName);
			worksheet.Cell(iRow, 4).Value = SuiteI18N.Res("DialogBerichteSelektionEintraegeWochentage", cultureName);
			iRow++;
			#endregion headerRow

			// Each employee's sums go into a small map first, so the rows can be sorted before
			// anything is written to the sheet.
			List<StringHashMap> hashmapList = new List<StringHashMap>();
			foreach (var item in userListe)
			{
				// Statistics are fetched per employee for the year of Bis, with the period bounds
				// passed along; a null result leaves krankEntries null, so both sums stay zero.
				VacationYearStatistics vacYearStatistics = Facade.Instance.GetVacationYearStatisticsForUserWithID(item.ID, zeitBis.Year, zeitBis, true, zeitVon, zeitBis);
				// Only completed entries whose type is marked as sickness are counted.
				IEnumerable<CalendarEntry> krankEntries = vacYearStatistics?.UserEntries.Where(ce => ce.Type.IsSickness && ce.IsCompleted);

				decimal krankArbeitsTage = 0;
				decimal krankWochenTage = 0;

				if (krankEntries != null)
					foreach (var krankEntry in krankEntries)
					{
						// Bei Eintraegen, die ausserhalb des Berichtsbeginns anfangen, den Start anpassen
						if (krankEntry.EntryStart < zeitVon || krankEntry.EntryEnd > zeitBis)
						{
							// For an entry reaching outside the period, days are counted one by
							// one and only dates between Von and Bis are kept; the second count
							// includes every such calendar day, weekends too.
							int krankArbeitsTageTemp = 0;

							int krankWochenTageTemp = 0;

							DateTime entryStart = krankEntry.EntryStart;
							// An entry beginning before Von is walked from 1 January of Von's
							// year, one ending after Bis up to 31 December of Bis's year, and the
							// range check in the loop then drops all days outside the period. For
							// a period from the 10th to the 20th of a month, an entry from the 5th
							// to the 12th counts the 10th, 11th and 12th: three calendar days.
							if (krankEntry.EntryStart < zeitVon)
								entryStart = new DateTime(zeitVon.Year, 1, 1);

							DateTime entryEnd = krankEntry.EntryEnd;
							if (krankEntry.EntryEnd > zeitBis)
								entryEnd = new DateTime(zeitBis.Year, 12, 31);

							for (var date = entryStart; date <= entryEnd; date = date.AddDays(1))
							{
								// A day counts as a working sick day only when its EntryDays
								// record has a multiplier of exactly one, so half days count as
								// zero here. A date with no matching EntryDays record is not
								// counted as a working sick day. The
								// comparison also needs DayDate to match the loop date exactly,
								// including its time part, because the loop steps from EntryStart
								// in whole days.
								if (date >= zeitVon && date <= zeitBis && krankEntry.EntryDays.FirstOrDefault(c => c.DayDate == date)?.DayMultiplier == decimal.One)
									krankArbeitsTageTemp++;

								if (date >= zeitVon && date <= zeitBis)
									krankWochenTageTemp++;
							}

							krankArbeitsTage += krankArbeitsTageTemp;
							krankWochenTage += krankWochenTageTemp;

						}
						else
						{
							// Entries lying fully inside the period use their stored totals
							// rounded half away from zero, so 2.5 work days adds 3 and 0.5 adds 1,
							// unlike the day-by-day path above.
							krankArbeitsTage += decimal.Round(krankEntry.TotalLengthInWorkDays, 0, MidpointRounding.AwayFromZero);
							krankWochenTage += decimal.Round(krankEntry.TotalLengthInDays, 0, MidpointRounding.AwayFromZero);
						}


					}

				// With the flag set, an employee gets a row only if either sum is nonzero.
				if (!mitarbeiterMitKrankeitstage || krankArbeitsTage != 0 || krankWochenTage != 0)
				{
					StringHashMap row = new StringHashMap();
					row.Add("UserName", item.FullName);
					row.Add("PersonnelNumber", item.PersonnelNumber);
					row.Add("KrankTage", krankArbeitsTage);
					row.Add("KrankWochenTage", krankWochenTage);
					hashmapList.Add(row);
				}
			}

			// The sort compares the boxed decimal values of KrankTage, highest first; equal totals
			// keep collection order because the sort is stable.
			hashmapList = hashmapList.OrderByDescending(r => r.Value("KrankTage")).ToList();
			// Details
			foreach (var item in hashmapList)
			{
				// Each data row spans columns A to D with the same thin grey borders as the
				// header, names aligned left and counts aligned right.
				IXLRange dataRow = worksheet.Range(worksheet.Cell(iRow, 1).Address, worksheet.Cell(iRow, 4).Address);
				dataRow.Style.Font.FontSize = 10;
				dataRow.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				dataRow.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
				dataRow.Style.Border.LeftBorderColor = excelBorderColor;
				dataRow.Style.Border.RightBorder = XLBorderStyleValues.Thin;
				dataRow.Style.Border.RightBorderColor = excelBorderColor;
				dataRow.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
				dataRow.Style.Border.InsideBorderColor = excelBorderColor;
				dataRow.Style.Border.TopBorder = XLBorderStyleValues.Thin;
				dataRow.Style.Border.TopBorderColor = excelBorderColor;
				dataRow.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
				dataRow.Style.Border.BottomBorderColor = excelBorderColor;
				dataRow.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				dataRow.Style.Alignment.SetWrapText(true);
				dataRow.Style.Font.FontSize = fontSizeData;
				dataRow.Style.Font.FontName = "Arial";

				dataRow.DataType = XLDataType.Text;

				worksheet.Cell(iRow, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
				worksheet.Cell(iRow, 2).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
				worksheet.Cell(iRow, 3).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
				worksheet.Cell(iRow, 4).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);

				worksheet.Cell(iRow, 1).Value = item.Value("UserName");
				worksheet.Cell(iRow, 2).Value = item.Value("PersonnelNumber");

				// Columns 3 and 4 are switched from the row's text type to numbers and filled with
				// the decimal sums, so the counts are stored as numeric cells.
				worksheet.Cell(iRow, 3).DataType = XLDataType.Number;
				worksheet.Cell(iRow, 4).DataType = XLDataType.Number;

				worksheet.Cell(iRow, 3).SetValue((decimal)item.Value("KrankTage"));
				worksheet.Cell(iRow, 4).SetValue((decimal)item.Value("KrankWochenTage"));

				iRow++;
			}
			// The workbook is written to the temporary path and only that path is returned; this
			// method leaves the file on disk for the caller.
			xlsDocument.SaveAs(tmpFile);
			hashmap.Add("excel", tmpFile);
			return hashmap;
		}
		#endregion

		#endregion Methods
	}
}
