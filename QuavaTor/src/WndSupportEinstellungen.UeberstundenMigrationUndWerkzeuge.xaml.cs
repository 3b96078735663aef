/*
 * Support-window handlers for one-off maintenance jobs: migrating overtime balances with an Excel
 * report, storing vacation carry-over values, starting report tools that write timestamped
 * workbooks, preparing a new year, turning a user checkbox into a dynamic property, managing
 * application logs, setting the database version and recomputing overtime minutes on absence
 * entries. Most jobs read and write through the Facade singleton, and GlobalCache supplies the
 * global time-tracking settings. Each report button builds a path in the application-data folder,
 * closes the window and runs its report method under a wait cursor. The new-year flow is split: a
 * button opens the year picker, and an event handles the chosen year.
 */
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Property;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using ClosedXML.Excel;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuavaTor
{
	/// <summary>
	/// Interaction logic for WndSupportEinstellungen.xaml
	/// </summary>
	public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Builds a one-sheet workbook with one row per time-tracking employee, showing the month
		/// before tracking began and the overtime value proposed for that month. Unless nurBericht
		/// is true, the value is also stored as the employee's overtime balance. Returns the saved
		/// path, or an empty string when time tracking is globally off. When ausgeblendete is true,
		/// only employees whose AbsUser.AppVisible is true are kept.
		/// </summary>
		public string UMUberstundenMigrationUndBericht(string filename, bool ausgeblendete, bool nurBericht)
		{
			if (!GlobalCache.Instance.zeAktiv)
			{
				// Nothing is read or written in this case, and the empty string takes the place of
				// a path.
				MessageBox.Show("ZE ist nicht aktiv", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return "";
			}
			List<Mitarbeiter> mitarbeiterList = Facade.Instance.GetAllMitarbeiters();
			List<Mitarbeiter> zeMitarbeiterList = new List<Mitarbeiter>();
			// ID 0 is dropped before any filtering, so it never gets a report row.
			mitarbeiterList = mitarbeiterList.FindAll((Mitarbeiter m) => m.ID != 0);
			if (ausgeblendete)
			{
				mitarbeiterList = mitarbeiterList.FindAll((Mitarbeiter m) => m.AbsUser.AppVisible);
			}
			int zeCount = 0;
			foreach (Mitarbeiter mitarbeiter in mitarbeiterList)
			{
				// Settings are resolved hierarchically, and an employee counts only when tracking
				// is on and a start date is set. The report loop repeats this lookup and relies on
				// ZeiterfassungAktivSeit having a value.
				MitarbeiterEinstellungen mitarbeiterEinstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungenHierarchisch(mitarbeiter.ID);
				if (mitarbeiterEinstellungen.ZeiterfassungAktiv && mitarbeiterEinstellungen.ZeiterfassungAktivSeit.HasValue)
				{
					zeMitarbeiterList.Add(mitarbeiter);
					zeCount++;
				}
			}
			// A Mitarbeiter instance serves as the comparer, so the row order is whatever its
			// comparison defines.
			IComparer<Mitarbeiter> compare = new Mitarbeiter();
			zeMitarbeiterList.Sort(compare);
			// Rows 1–4 hold the title lines, row 5 is an 8-point spacer and row 6 is the column
			// header; data starts at row 7. Column A holds names, and columns B–C (valueColumns =
			// 2) hold the values.
			int headerRow = 6;
			int valueColumns = 2;
			int rowCount = zeCount;
			if (filename == null)
			{
				// Path.GetTempFileName creates an empty temp file, and the workbook is saved
				// beside it under the same name with .xlsx appended.
				filename = Path.GetTempFileName() + ".xlsx";
			}
			string name = "Bericht";
			XLWorkbook xLWorkbook = new XLWorkbook();
			IXLWorksheet iXLWorksheet = xLWorkbook.Worksheets.Add(name);
			iXLWorksheet.Column(1).Width = 30.0;
			iXLWorksheet.Columns(2, valueColumns + 1).Width = 20.0;
			iXLWorksheet.Rows(1, headerRow - 2).Height = 20.0;
			iXLWorksheet.Row(headerRow - 1).Height = 8.0;
			// With 3 employees this sets rows 6–8 to 18 points, and data row 9 keeps the default
			// height.
			iXLWorksheet.Rows(headerRow, rowCount + headerRow - 1).Height = 18.0;
			iXLWorksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			iXLWorksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
			iXLWorksheet.PageSetup.Margins.Top = 0.6;
			iXLWorksheet.PageSetup.Margins.Bottom = 0.25;
			iXLWorksheet.PageSetup.Margins.Left = 0.1;
			iXLWorksheet.PageSetup.Margins.Right = 0.1;
			iXLWorksheet.PageSetup.Margins.Footer = 0.0;
			iXLWorksheet.PageSetup.Margins.Header = 0.0;
			iXLWorksheet.PageSetup.CenterHorizontally = false;
			iXLWorksheet.PageSetup.CenterVertically = false;
			// Covers rows 1–4, the title cells in column A.
			for (int i = 1; i < headerRow - 1; i++)
			{
				IXLRange titleRange = iXLWorksheet.Range(iXLWorksheet.Cell(i, 1).Address, iXLWorksheet.Cell(i, 1).Address);
				titleRange.Style.Font.FontSize = 11.0;
				titleRange.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				titleRange.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.General);
				titleRange.Style.Font.Bold = false;
			}
			// The border colour comes from the WPF resource for data-grid cell borders.
			// Color.ToString yields #AARRGGBB, which FromHtml parses, and FindResource throws if
			// the key is absent.
			XLColor color = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			// The bordered block runs from the header row through row rowCount + 6. With 3
			// employees that is rows 6–9 in columns A–C.
			IXLRange tableRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 1).Address, iXLWorksheet.Cell(rowCount + headerRow, valueColumns + 1).Address);
			tableRange.Style.Font.FontSize = 10.0;
			tableRange.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			tableRange.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			tableRange.Style.Border.LeftBorder = XLBorderStyleValues.Dotted;
			tableRange.Style.Border.LeftBorderColor = color;
			tableRange.Style.Border.RightBorder = XLBorderStyleValues.Dotted;
			tableRange.Style.Border.RightBorderColor = color;
			tableRange.Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
			tableRange.Style.Border.InsideBorderColor = color;
			tableRange.Style.Border.TopBorder = XLBorderStyleValues.Dotted;
			tableRange.Style.Border.TopBorderColor = color;
			tableRange.Style.Border.BottomBorder = XLBorderStyleValues.Dotted;
			tableRange.Style.Border.BottomBorderColor = color;
			// Column C is typed as text from the header down to the last data row.
			iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, valueColumns + 1).Address, iXLWorksheet.Cell(rowCount + headerRow, valueColumns + 1).Address).SetDataType(XLDataType.Text);
			// Header styling spans columns B to D (valueColumns + 2).
			IXLRange headerRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 2).Address, iXLWorksheet.Cell(headerRow, valueColumns + 2).Address);
			headerRange.Style.Font.FontSize = 10.0;
			headerRange.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			headerRange.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			IXLRange nameColumnRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 1).Address, iXLWorksheet.Cell(rowCount + headerRow, 1).Address);
			nameColumnRange.Style.Font.FontSize = 10.0;
			nameColumnRange.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.General);
			nameColumnRange.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			iXLWorksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
			iXLWorksheet.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			iXLWorksheet.Cell(3, 1).Value = "Bericht";
			if (nurBericht)
			{
				iXLWorksheet.Cell(4, 1).Value = "berstunden aus Urlaubsmanager";
			}
			else
			{
				iXLWorksheet.Cell(4, 1).Value = "Überstunden Migration";
			}
			iXLWorksheet.Cell(headerRow, 1).Value = "Mitarbeiter";
			iXLWorksheet.Cell(headerRow, 2).Value = "Zum Ende des Monats";
			if (nurBericht)
			{
				iXLWorksheet.Cell(headerRow, 3).Value = "Wert";
			}
			else
			{
				iXLWorksheet.Cell(headerRow, 3).Value = "Übertragener Wert";
			}
			int reportRow = headerRow + 1;
			using (new WaitCursor())
			{
				// Starts null and is passed by ref to every proposal call, so whatever the facade
				// stores in it carries over from one employee to the next.
				Dictionary<ulong, int> countUserHasJob = null;
				foreach (Mitarbeiter zeMitarbeiter in zeMitarbeiterList)
				{
					MitarbeiterEinstellungen mitarbeiterEinstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungenHierarchisch(zeMitarbeiter.ID);
					// The target month is the activation date at start of day, minus one month.
					// Active since the 15th of month M gives the 15th of M−1, and the closed-month
					// check below adds the month back, giving the activation date again.
					DateTime dateTime = DateTimeUtil.GetStartOfDay(mitarbeiterEinstellungen.ZeiterfassungAktivSeit.Value.Date).AddMonths(-1);
					iXLWorksheet.Cell(reportRow, 1).Value = zeMitarbeiter.FullName + " (" + zeMitarbeiter.ID + ")";
					// Three outcomes are checked in order: the activation month is already closed,
					// a balance already exists for the target month, or a proposal is computed.
					// Only the last one can write data.
					if (Facade.Instance.IsMonatAbgeschlossen(zeMitarbeiter.ID, dateTime.AddMonths(1)))
					{
						iXLWorksheet.Cell(reportRow, 2).Value = "Abgeschlossen Monat existiert";
					}
					else if (Facade.Instance.HatUeberstundenkontoStandDesMitarbeitersZumMonat((long)zeMitarbeiter.ID, dateTime))
					{
						iXLWorksheet.Cell(reportRow, 2).Value = "Es gibt bereits einen Wert";
						iXLWorksheet.Cell(reportRow, 3).Value = "";
					}
					else
					{
						decimal vorschlagUMFuerUeberstundenkontoWithCache = Facade.Instance.GetVorschlagUMFuerUeberstundenkontoWithCache(zeMitarbeiter.ID, false, ref countUserHasJob);
						// A zero proposal shows the month with an empty value and stores nothing,
						// even in migration mode.
						if (vorschlagUMFuerUeberstundenkontoWithCache == decimal.Zero)
						{
							// MMMM yyyy uses the month names of the current culture.
							iXLWorksheet.Cell(reportRow, 2).Value = dateTime.ToString("MMMM yyyy");
							iXLWorksheet.Cell(reportRow, 3).Value = "";
						}
						else
						{
							// The proposal is read as minutes and truncated to int, so 150 becomes
							// 2.5 hours in both the sheet and the stored balance.
							TimeSpan timeSpan = new TimeSpan(0, (int)vorschlagUMFuerUeberstundenkontoWithCache, 0);
							if (!nurBericht)
							{
								// Hours are formatted with #.00, so 2.5 reads 2.50 and 0.5 reads
								// .50; today's short date follows.
								string description = "*Automatische Migration* " + timeSpan.TotalHours.ToString("#.00") + " *" + DateTime.Now.ToShortDateString() + "*";
								Facade.Instance.SetKontostandUeberstunden(zeMitarbeiter.ID, dateTime, timeSpan.TotalHours, description);
							}
							iXLWorksheet.Cell(reportRow, 2).Value = dateTime.ToString("MMMM yyyy");
							iXLWorksheet.Cell(reportRow, 3).Value = timeSpan.TotalHours;
						}
					}
					reportRow++;
				}
			}
			// The file is saved only after all balances are written. An exception inside the loop
			// therefore leaves the earlier balances stored with no report file.
			xLWorkbook.SaveAs(filename);
			return filename;
		}

		/// <summary>
		/// Stores newValue as carry-over 1 and clears other carry-over slots according to the
		/// global vacation calculation mode. Mode 1 clears slot 3, mode 2 clears slot 2, and any
		/// other value clears both. newValue.ToString follows the current culture, so 2.5 is stored
		/// as 2,5 under a German culture.
		/// </summary>
		public void SaveUrlaubsDaten(ulong userId, double newValue)
		{
			string globalParameter = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Urlaubserechnungsmodi.Description(), true);
			if (globalParameter == "1")
			{
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver1.ToString(), newValue.ToString());
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver3.ToString(), "");
			}
			else if (globalParameter == "2")
			{
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver1.ToString(), newValue.ToString());
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver2.ToString(), "");
			}
			else
			{
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver1.ToString(), newValue.ToString());
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver2.ToString(), "");
				Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.UM4UrlaubAlleCarryOver3.ToString(), "");
			}
		}

		/// <summary>
		/// Builds a timestamped workbook path in a fixed subfolder of the roaming application-data
		/// folder and creates the folder on first use. It then closes this window and runs the
		/// annual vacation change under a wait cursor. Failures are only logged.
		/// </summary>
		private void btnAnnualReduction_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string fileName = "JahresurlaubAndern_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);
				string directoryName = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				Close();
				using (new WaitCursor())
				{
					filePath = AnnualChangeAndBericht(filePath, sbtnAnnualReductionAusgeblendete.Value);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Same path pattern, but the Friday-to-Saturday job runs before Close. An exception
		/// therefore skips Close and leaves the window open.
		/// </summary>
		private void btnSamstagSet_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string fileName = "SamstagAufArbeitstag_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);
				string directoryName = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				using (new WaitCursor())
				{
					filePath = FreitagToSamstagndBericht(filePath, sbtnSetSamstagAusgeblendete.Value);
				}
				Close();
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Same flow as the other report buttons. This button is enabled only after
		/// btnLoadImportTool_Click has loaded the Active Directory import tool.
		/// </summary>
		private void btnADimport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string fileName = "ActiveDirectoryImport_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);
				string directoryName = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				Close();
				using (new WaitCursor())
				{
					filePath = ActiveDirectoryImportAndBericht(filePath, sbtnADImportAusgeblendete.Value);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// btnADimport becomes usable only when loading the import tool does not throw. A failure
		/// is shown to the user instead of logged.
		/// </summary>
		private void btnLoadImportTool_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ImportAusActiveDirectory_Load();
				btnADimport.IsEnabled = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Falls back to the current year when the stored last-year parameter is missing or is not
		/// an integer.
		/// </summary>
		private void NeuJahrStatus()
		{
			int result;
			if (!int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LetztesJahr.Description(), true), out result))
			{
				result = DateTime.Now.Year;
			}
			txtNeuesJahrStatus.Text = $"Das letzte erstellte Jahr: {result}";
		}

		/// <summary>
		/// Raised when the year picker finishes. The panel is hidden first, and a Year of 0 or less
		/// means no year was chosen, so nothing is created.
		/// </summary>
		private void toolsNewYearData_ListUserIsSet(object sender, RoutedEventArgs e)
		{
			try
			{
				toolsNewYearData.Visibility = Visibility.Collapsed;
				if (toolsNewYearData.Year > 0)
				{
					mainWindow.NeueJahrPruefen(toolsNewYearData.Year, needStart: true);
					// The status text is read again from the global parameter, which reflects the
					// year just created.
					NeuJahrStatus();
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Opens the year picker with a range from next calendar year up to the stored last year
		/// plus one. If the parameter can't be parsed, the current year is used, so both bounds
		/// become next year.
		/// </summary>
		private void btnSNeuesJahrErstellen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.LetztesJahr.Description(), true), out var result))
				{
					result = DateTime.Now.Year;
				}
				result++;
				int num = DateTime.Now.Year + 1;
				toolsNewYearData.Visibility = Visibility.Visible;
				toolsNewYearData.numericUpDownYear.Value = num;
				toolsNewYearData.numericUpDownYear.MinValue = num;
				toolsNewYearData.numericUpDownYear.MaxValue = result;
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Turns a per-user checkbox into a dynamic Boolean employee property named after
		/// SUITE_USER_PROPERTY_NAME. The method stops if no name is configured or if
		/// SUITE_CHECK_BOX_MIGRATION_OVER is already 1. That flag is set only after all values are
		/// copied.
		/// </summary>
		private void btnMigrationVonCheckToDinamischeProperty_Click(object sender, RoutedEventArgs e)
		{
			string globalParameter = Facade.Instance.GetGlobalParameter("SUITE_USER_PROPERTY_NAME", true);
			if (string.IsNullOrEmpty(globalParameter))
			{
				MessageBox.Show("Check Box wurde nicht benutzt.", SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			string globalParameter2 = Facade.Instance.GetGlobalParameter("SUITE_CHECK_BOX_MIGRATION_OVER", true);
			if (globalParameter2 == "1")
			{
				MessageBox.Show("Die Migration ist bereits erfolgt.", SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			Property property = new Property();
			property.Name = globalParameter;
			property.appType = PropertyAppType.Mitarbeiter;
			property.DataType = PropertyDataType.Boolean;
			property.IsFilter = true;
			property.IsVisible = true;
			property.Description = "";
			// The property must be saved first, because the values below are stored against the ID
			// it returns.
			property.propertyId = Facade.Instance.SaveNewProperty(property);
			// Every employee from GetAllMitarbeiters, ID 0 included, gets the old flag copied as
			// bool.ToString, which gives True or False.
			foreach (Mitarbeiter allMitarbeiter in Facade.Instance.GetAllMitarbeiters())
			{
				bool userProperty = Facade.Instance.GetUserProperty1(allMitarbeiter.ID);
				Facade.Instance.SavePropertyValue(allMitarbeiter.ID, property.propertyId, userProperty.ToString());
			}
			Facade.Instance.SetGlobalParameter("SUITE_CHECK_BOX_MIGRATION_OVER", "1");
			// Property filters and the master grid are reloaded so the new property appears
			// without a restart.
			mainWindow.LoadPropertyFilterForMainWnd();
			List<ExterneChangedVariant> externalChangedVariants = new List<ExterneChangedVariant>
			{
				ExterneChangedVariant.NewMitarbeiterCache,
				ExterneChangedVariant.All
			};
			GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, externalChangedVariants);
			MessageBox.Show("Migration erfolgreich", SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		private void btnUberstundenMaximal_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string fileName = "UberstundenkontoMaximal_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);
				string directoryName = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				Close();
				using (new WaitCursor())
				{
					filePath = UberstundenkontoMaximal_InExcelFormat(filePath);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		private void btnOrganisationalUnit_has_User_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string fileName = "FehlerIn_OrganisationalUnit_has_User_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", fileName);
				string directoryName = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				Close();
				using (new WaitCursor())
				{
					filePath = FehlerInOrganisationalUnit_has_User_InExcelFormat(filePath);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		private void btnManualLogsDelete_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					// Deletes entries older than the day count in numdeyForLogsdelete, then
					// shrinks the log file. Both counters are reset to - because the earlier
					// counts are now stale.
					AppLogManager.DeleteLogsOlderThan((int)numdeyForLogsdelete.Value);
					AppLogManager.ShringLogFile();
					txtLogsTotal.Text = "-";
					txtLogsForDelete.Text = "-";
				}
			}
			catch
			{
			}
		}

		private void btnShowLogStats_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					// Shows the total log count and how many entries the delete button would
					// remove for the same day count.
					txtLogsTotal.Text = AppLogManager.GetCountAllLogs().ToString();
					txtLogsForDelete.Text = AppLogManager.GetCountOlderThan((int)numdeyForLogsdelete.Value).ToString();
				}
			}
			catch
			{
			}
		}

		private void btnManualFullLogsDelete_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					// Works like the manual delete but removes every log entry.
					AppLogManager.DeleteLogsFull();
					AppLogManager.ShringLogFile();
					txtLogsTotal.Text = "-";
					txtLogsForDelete.Text = "-";
				}
			}
			catch
			{
			}
		}

		private void WawiPriceChange_Click(object sender, RoutedEventArgs e)
		{
			// The price-change dialog is modal and owned by the window that hosts this control.
			WndWaWiPriceChange wndWaWiPriceChange = new WndWaWiPriceChange();
			wndWaWiPriceChange.Owner = Window.GetWindow(this);
			wndWaWiPriceChange.ShowDialog();
		}

		private void btnMehrArbeitsZeitGenehmigen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				GlobaleEinstellungen globaleEinstellungen = GlobalCache.Instance.GlobaleEinstellungen;
				if (!globaleEinstellungen.ZeiterfassungAktiv)
				{
					return;
				}
				DateTime dateTime = new DateTime(1900, 1, 1);
				if (globaleEinstellungen.ZeiterfassungAktivSeit.HasValue && globaleEinstellungen.ZeiterfassungAktivSeit.Value > dateTime)
				{
					dateTime = globaleEinstellungen.ZeiterfassungAktivSeit.Value.Date;
				}
				foreach (Mitarbeiter allMitarbeiter in Facade.Instance.GetAllMitarbeiters())
				{
					MitarbeiterEinstellungen mitarbeiterEinstellungen = Facade.Instance.GetMitarbeiterEinstellungen(allMitarbeiter.ID);
					if (!mitarbeiterEinstellungen.ZeiterfassungAktiv)
					{
						continue;
					}
					DateTime dateTime2 = dateTime;
					if (mitarbeiterEinstellungen.ZeiterfassungAktivSeit.HasValue && mitarbeiterEinstellungen.ZeiterfassungAktivSeit.Value > dateTime2)
					{
						dateTime2 = mitarbeiterEinstellungen.ZeiterfassungAktivSeit.Value.Date;
					}
					if (allMitarbeiter.EntryDate.HasValue && allMitarbeiter.EntryDate.Value > dateTime2)
					{
						dateTime2 = allMitarbeiter.EntryDate.Value.Date;
					}
					dateTime2 = DateTimeUtil.GetFirstDayOfMonth(dateTime2);
				}
			}
			catch
			{
			}
		}

		private void btnDBVersionSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				int result;
				// Only a non-negative integer is saved. The box is then always refilled from the
				// database, so rejected input is replaced by the stored version.
				if (int.TryParse(txtDBVersion.Text, out result) && result >= 0)
				{
					Facade.Instance.SetDBVersion(result);
				}
				txtDBVersion.Text = Facade.Instance.GetDBVersion().ToString();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Recomputes the overtime minutes credited to each absence-day calendar entry that falls
		/// in a month still open for its user.
		/// </summary>
		private void btnUberstundenAusGleichBerechnung_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					foreach (CalendarEntryType calendarEntryType in Facade.Instance.GetCalendarEntryTypes())
					{
						// The double negative keeps only types whose CalClass is exactly
						// ZE_MOD_ABSENCE_DAYS.
						if (!(calendarEntryType.CalClass != "ZE_MOD_ABSENCE_DAYS"))
						{
							// Sorting by user and then by start lets the loop look up each user's
							// first open month once, when the user ID changes.
							List<CalendarEntry> absenceEntries = (from a in Facade.Instance.GetCalendarEntrysOfTyp(calendarEntryType.ID)
							orderby a.UserID, a.EntryStart
							select a).ToList();
							ulong userId = 0uL;
							DateTime dateTime = DateTime.Now;
							foreach (CalendarEntry absenceEntry in absenceEntries)
							{
								if (userId != absenceEntry.UserID)
								{
									userId = absenceEntry.UserID;
									dateTime = DateTimeUtil.GetFirstDayOfMonth(Facade.Instance.FindeErstenNichtAbgeschlossenenMonatStandardkonto(userId).DateTime);
								}
								// Each entry is read again by ID before it is checked and updated.
								CalendarEntry calendarEntryByID = Facade.Instance.GetCalendarEntryByID(absenceEntry.ID);
								// Entries dated before the first day of the user's first open
								// standard-account month are left unchanged, and so are deleted
								// entries.
								if (!(calendarEntryByID.EntryStart < dateTime) && !calendarEntryByID.IsDeleted)
								{
									double totalMinutes = Facade.Instance.GetSollArbeitsZeit(userId, calendarEntryByID.EntryStart, ohneGleichZeit: false, calendarEntryByID.ID).TotalMinutes;
									// Half-day entries get half the planned working time, so a
									// 480-minute day credits 240 minutes. The int cast drops
									// fractions, so 481 / 2 = 240.5 becomes 240.
									if (calendarEntryByID.EntryDayTime.ID != "ALL_DAY")
									{
										totalMinutes /= 2.0;
									}
									// Only a changed value is written back.
									if ((int)totalMinutes != calendarEntryByID.OverTimeMinutes)
									{
										Facade.Instance.SetOverTimeMinutes(calendarEntryByID.ID, (int)totalMinutes);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
