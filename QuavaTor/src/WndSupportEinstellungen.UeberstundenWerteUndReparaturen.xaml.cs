/*
 * Runs support actions for the settings window: spreadsheet exports, an import of yearly leave, a
 * bulk reset of leave expiry dates, detection and repair of calendar entries with a wrong
 * day-part, toggling the historical working-time flag per user, and turning off entry
 * synchronisation for all users. Button handlers read the window's controls and hand the work to
 * methods that call Facade.Instance to read and store data. The day-part check keeps its results
 * in entryDayTimeErrors and the historical check keeps its results in historischeList. The
 * matching repair buttons therefore act on whatever the last check loaded. The export and import
 * handlers catch exceptions and log them through AppLogManager instead of passing them on.
 */
using EvroLor.Utils.Data.BL;

using Evrolor.Common.WPF;

using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using WINFORMS = System.Windows.Forms;


namespace QuavaTor
{
	/// <summary>
	/// Interaktionslogik für WndSupportEinstellungen.xaml
	/// </summary>
	public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Builds a time-stamped .xlsx path in the application's folder under the roaming
		/// ApplicationData directory and creates that folder if it is missing. It then closes the
		/// window and runs RestUrlaubPruefung under a wait cursor.
		/// </summary>
		private void btnExportPruefung_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The timestamp runs from year down to second, so exports made in different
				// seconds get distinct file names.
				string filename = "RestUrlaubPruefung_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
				 filename = System.IO.Path.Combine(path, filename);

				string dir = System.IO.Path.GetDirectoryName(filename);
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}

				// The window is closed before the export runs, so only the wait cursor remains
				// visible during the work.
				this.Close();

				using (new WaitCursor())
				{
					filename = RestUrlaubPruefung(filename);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}
		/// <summary>
		/// Lets the user pick an .xlsx file, starting in the application's data folder when that
		/// folder exists. It closes the window and passes the file to ImportJahresUralub;
		/// cancelling the dialog does nothing.
		/// </summary>
		private void btnImportJahresUrlaub_Click(object sender, RoutedEventArgs e)
		{
			try
			{

				System.Windows.Forms.OpenFileDialog odlg = new System.Windows.Forms.OpenFileDialog();
				odlg.Filter = "*.xlsx|*.xlsx;";

				string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
				if (System.IO.Directory.Exists(path))
				{
					odlg.InitialDirectory = path;
				}
				if (odlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					this.Close();
					using (new WaitCursor())
					{
						ImportJahresUralub(odlg.FileName);
					}
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Follows the same flow as the leave check export, but puts the year from
		/// numUeberstundenJahr into the file name and passes the sbtnAusgeblendete switch on. The
		/// year field must hold a value, because its nullable Value is read directly.
		/// </summary>
		private void btnExportUeberstundenWerte_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string filename = "UeberstundenWerte(" + ((int)numUeberstundenJahr.Value.Value).ToString() + ")_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
				filename = System.IO.Path.Combine(path, filename);


				string dir = System.IO.Path.GetDirectoryName(filename);
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
			

				this.Close();
				using (new WaitCursor())
				{
					filename = GeUeberstundenWerte_InExcelFormat(filename, (int)numUeberstundenJahr.Value.Value, sbtnAusgeblendete.Value);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Writes one worksheet with a three-line heading, a bordered table header and one row of
		/// rounded overtime hours per employee-type user for the given year. It saves the workbook
		/// to filename and returns that path. A null filename is replaced by a temporary file name
		/// with .xlsx appended.
		/// </summary>
		public string GeUeberstundenWerte_InExcelFormat(string filename, int year , bool ausgeblendete)
		{

			List<Evrolor.Zeiterfassung.Data.Mitarbeiter> ma_list = Facade.Instance.GetAllMitarbeiters();
			// When the flag is set, only users whose AbsUser.AppVisible is true stay in the list.
			// Users with ID 0 are dropped in every case.
			if (ausgeblendete)
			{
				ma_list = ma_list.FindAll(m => m.AbsUser.AppVisible);
			}

			ma_list = ma_list.FindAll(m => m.ID != 0);
			// A fresh Mitarbeiter instance serves as the comparer, so the row order is whatever
			// that type's comparison defines.
			Evrolor.Zeiterfassung.Data.Mitarbeiter sortBy = new Evrolor.Zeiterfassung.Data.Mitarbeiter();
			ma_list.Sort(sortBy);

			// Row layout: rows 1 to 3 hold the heading, row 4 is a narrow spacer, row 5 (line_h1)
			// holds the column titles and data starts at row 6. start_col, 7, is the last table
			// column.
			int line_h1 = 5;
			int start_col = 7;
			int end_zeile = ma_list.Count;




			if (filename == null)
			{
				filename = System.IO.Path.GetTempFileName() + ".xlsx";
			}

			string blattTitel = "Ueberstundenwerte";
			XLWorkbook wn = new XLWorkbook();
			IXLWorksheet w = wn.Worksheets.Add(blattTitel);






			w.Column(1).Width = 12;
			w.Column(2).Width = 23;
			w.Column(3).Width = 21;
			w.Column(4).Width = 12;
			w.Column(5).Width = 8;
			w.Column(6).Width = 9;
			w.Column(7).Width = 9;


			// Example with 10 users: rows 1 to 3 get height 20, row 4 gets height 8, and rows 5 to
			// 15 get height 18.
			w.Rows(1, line_h1 - 2).Height = 20;
			w.Row(line_h1 - 1).Height = 8;
			w.Rows(line_h1, end_zeile + line_h1).Height = 18;

			w.PageSetup.PageOrientation = XLPageOrientation.Portrait;
			w.PageSetup.PaperSize = XLPaperSize.A4Paper;
			//Margins
			w.PageSetup.Margins.Top = 0.4;
			w.PageSetup.Margins.Bottom = 0.25;
			w.PageSetup.Margins.Left = 0.1;
			w.PageSetup.Margins.Right = 0.1;
			w.PageSetup.Margins.Footer = 0;
			w.PageSetup.Margins.Header = 0;
			w.PageSetup.CenterHorizontally = false;
			w.PageSetup.CenterVertically = false;


			for (int i = 1; i < line_h1 - 1; i++)
			{
				
				w.Range(w.Cell(i, 1).Address, w.Cell(i, 1).Address).Style.Font.FontSize = 11;
				w.Range(w.Cell(i, 1).Address, w.Cell(i, 1).Address).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				w.Range(w.Cell(i, 1).Address, w.Cell(i, 1).Address).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
				w.Range(w.Cell(i, 1).Address, w.Cell(i, 1).Address).Style.Font.Bold = false;
			}


			// The WPF resource must be a Color; its "#AARRGGBB" text form is what XLColor.FromHtml
			// receives.
			XLColor headerBoardColor = XLColor.FromHtml(((System.Windows.Media.Color)FindResource("DataGridCellBorderBrush")).ToString());


			// The bordered block spans the title row plus one row per listed user, across columns
			// 1 to 7, whether or not every user ends up with a written row.
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Font.FontSize = 10;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.LeftBorderColor = headerBoardColor;


			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.RightBorder = XLBorderStyleValues.Thin;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.RightBorderColor = headerBoardColor;

			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.InsideBorderColor = headerBoardColor;

			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.TopBorder = XLBorderStyleValues.Thin;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.TopBorderColor = headerBoardColor;


			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, start_col).Address).Style.Border.BottomBorderColor = headerBoardColor;




			// The titles of columns 2 to 7 are centred. The block after it then sets columns 1 to
			// 3, including their titles, back to left alignment.
			w.Range(w.Cell(line_h1, 2).Address, w.Cell(line_h1, start_col).Address).Style.Font.FontSize = 10;
			w.Range(w.Cell(line_h1, 2).Address, w.Cell(line_h1, start_col).Address).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			w.Range(w.Cell(line_h1, 2).Address, w.Cell(line_h1, start_col).Address).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, 3).Address).Style.Font.FontSize = 10;
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, 3).Address).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			w.Range(w.Cell(line_h1, 1).Address, w.Cell(end_zeile + line_h1, 3).Address).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);



			w.Cell(1, 1).Value = Facade.Instance.GetOrganisationName();
			w.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			w.Cell(3, 1).Value = "Überstundenwerte, " + year.ToString();

			w.Range(w.Cell(line_h1, 1).Address, w.Cell(line_h1, 1).Address).Value = "Personalnum.";
			w.Range(w.Cell(line_h1, 2).Address, w.Cell(line_h1, 2).Address).Value = "Mitarbeiter";
			w.Range(w.Cell(line_h1, 3).Address, w.Cell(line_h1, 3).Address).Value = "Abzeiling";


			w.Range(w.Cell(line_h1, 4).Address, w.Cell(line_h1, 4).Address).Value = "Übertrag " + (year-1).ToString();
			w.Range(w.Cell(line_h1, 5).Address, w.Cell(line_h1, 5).Address).Value = "Geleistet";
			w.Range(w.Cell(line_h1, 6).Address, w.Cell(line_h1, 6).Address).Value = "Genommen";
			w.Range(w.Cell(line_h1, 7).Address, w.Cell(line_h1, 7).Address).Value = "Verfügbar";


			int line_start = line_h1 + 1;
			// Only users whose KtxTyp is Mitarbeiter produce a row, and line_start only advances
			// for them, so the written rows stay contiguous.
			foreach (var ma in ma_list)
			{
				if (ma.KtxTyp == Evrolor.Zeiterfassung.Data.KontextTyp.Mitarbeiter)
				{
					var ueberstundenMA = Facade.Instance.GetOvertimeEntriesOfUser(ma.ID, new DateTime(year, 1, 1), new DateTime(year, 12, 31), false);
					var ueberstundenVortrag = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(ma.ID, year), 2);
				
				
				
					var ueberstundenGeleistet = Math.Round(ueberstundenMA.OvertimeMadeInHours, 2);
					var ueberstundenGenommen = Math.Round(ueberstundenMA.OvertimeTakenInHours,2);
				
					// Available hours are the previous year's carried hours plus the year's total
					// overtime, rounded to two places. For example, a carry of 3.456 and a total
					// of 10.1 give 13.556, which is written as 13.56.
					var ueberstundenVerfuegbar = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(ma.ID, year) + ueberstundenMA.TotalOvertimeInHours,2);

					w.Cell(line_start, 1).Value = ma.PersonnelNumber;
					w.Cell(line_start, 2).Value = ma.FullName +" (" +ma.ID.ToString()  +")";
					w.Cell(line_start, 3).Value = ma.OrgUnit.Name;
					w.Cell(line_start, 4).Value = ueberstundenVortrag;
					w.Cell(line_start, 5).Value = ueberstundenGeleistet;
					w.Cell(line_start, 6).Value = ueberstundenGenommen;
					w.Cell(line_start, 7).Value = ueberstundenVerfuegbar;

					line_start ++;

				}
			}




			// The workbook is saved only after all rows are filled. The returned path is the one
			// actually written, including a generated temporary name.
			wn.SaveAs(filename);


			return filename;
		}




		/// <summary>
		/// Reads the starting year, the optional expiry date, the visibility switch and the
		/// only-empty checkbox, then runs VerfallsdatumReset under a wait cursor. The year field
		/// and the checkbox must both hold values.
		/// </summary>
		private void btnVerfallsdatumReset_Click(object sender, RoutedEventArgs e)
		{
			int abWanYear = (int)numVerfallsdatumAbWann.Value.Value;
			DateTime? verfallsdatum = null;
			if (dtiVacationExpiryDate.SelectedDate.HasValue)
			{
				verfallsdatum = dtiVacationExpiryDate.SelectedDate.Value;
			}
			bool ausgeblendete = sbtnVacationExpiryDateAusgeblendete.Value;
			using (new WaitCursor())
			{
				VerfallsdatumReset(abWanYear, verfallsdatum, ausgeblendete, chcNurNullValue.IsChecked.Value);
			}

		}
		/// <summary>
		/// For each selected user, sets the leave expiry date for each year from abWanYear onward
		/// and recalculates yearly leave for each year it writes. It then updates carried leave
		/// from the user's earliest relevant year. Without verfallsdatum, every expiry becomes the
		/// fixed far-future date set in the code. With nurNullValue, years that already have an
		/// expiry date are left alone.
		/// </summary>
		public void VerfallsdatumReset(int abWanYear, DateTime? verfallsdatum, bool ausgeblendete, bool nurNullValue)
		{
			List<Evrolor.Zeiterfassung.Data.Mitarbeiter> ma_list = Facade.Instance.GetAllMitarbeiters();
			if (ausgeblendete)
			{
				ma_list = ma_list.FindAll(m => m.AbsUser.AppVisible);
			}
			ma_list = ma_list.FindAll(m => m.ID != 0);

			Dictionary<Evrolor.Zeiterfassung.Data.Mitarbeiter ,Decimal> caculatedAnnualLeave = new Dictionary<Evrolor.Zeiterfassung.Data.Mitarbeiter, decimal>();
			foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter ma in ma_list)
			{
				DateTime? expiryDate;
				if (verfallsdatum.HasValue)
				{
					// Month and day come from the chosen date and are stored under year 1900. The
					// day is clamped to the month's length, so a picked 29 February becomes 28
					// February because 1900 is not a leap year.
					expiryDate = new DateTime(1900, verfallsdatum.Value.Month, Math.Min(verfallsdatum.Value.Day, DateTime.DaysInMonth(1900, verfallsdatum.Value.Month)));
				}
				else
				{
					expiryDate = new DateTime(2200, 12, 31);
				}
				Facade.Instance.SetAnnualLeaveExpiration(ma.ID, 1900, expiryDate);





				// Users whose year list contains abWanYear get each later listed year updated,
				// plus the year after the last one. All other users only get abWanYear + 1.
				List<int> usersYearsList = Facade.Instance.GetUsersYearsList(ma.ID);
				if (usersYearsList.Contains(abWanYear))
				{
					// In list order, the first year that passes the start-date filter and is at
					// least abWanYear is left untouched. Only the years after it are written, and
					// each one only if its preceding year is not locked.
					bool isFirst = true;
					foreach (int year in usersYearsList)
					{
						if (GlobalCache.Instance.GlobalStartDatum.HasValue)
						{
							if (year < GlobalCache.Instance.GlobalStartDatum.Value.Year)
							{
								continue;
							}
						}

						// Example: with years Y, Y+1 and Y+2, abWanYear Y+1 and no global start
						// date, Y is skipped and Y+1 is the untouched first year. Y+2 is written
						// if Y+1 is unlocked, and Y+3 gets its expiry after the loop.
						if (year >= abWanYear)
						{
							if (isFirst)
							{
								isFirst = false;
							}
							else
							{
								if (!Facade.Instance.IsLockedYear(year - 1))
								{
									if (verfallsdatum.HasValue)
									{
										expiryDate = new DateTime(year, verfallsdatum.Value.Month, Math.Min(verfallsdatum.Value.Day, DateTime.DaysInMonth(year, verfallsdatum.Value.Month)));
									}
									else
									{
										expiryDate = new DateTime(2200, 12, 31);
									}

									// With nurNullValue, an existing expiry date skips the whole
									// year, including the leave recalculation below.
									if (nurNullValue)
									{
										DateTime? expiryDateCurrent = Facade.Instance.GetLeaveExpiration(ma.ID, year);
										if (expiryDateCurrent.HasValue)
										{
											continue;
										}
									}
									Facade.Instance.SetAnnualLeaveExpiration(ma.ID, year, expiryDate);

									// The recalculated yearly leave is stored for the same year
									// that just received its new expiry date.
									decimal calculatedAnnualLeave = caculatedAnnualLeave.ContainsKey(ma) ? caculatedAnnualLeave[ma]
										: Facade.Instance.GetCalculatedAnnualLeave(ma.ID, year);
									Facade.Instance.SetAnnualLeave(ma.ID, year, calculatedAnnualLeave, false);

								}
							}
						}
					}
					// The year after the last listed one only gets an expiry date and no leave
					// recalculation. With nurNullValue it only gets one when it has none yet.
					if (usersYearsList.Count > 0)
					{
						int year = usersYearsList.Max() + 1;
						if (verfallsdatum.HasValue)
						{
							expiryDate = new DateTime(year, verfallsdatum.Value.Month, Math.Min(verfallsdatum.Value.Day, DateTime.DaysInMonth(year, verfallsdatum.Value.Month)));
						}
						else
						{
							expiryDate = new DateTime(2200, 12, 31);
						}
						if (nurNullValue)
						{
							DateTime? expiryDateCurrent = Facade.Instance.GetLeaveExpiration(ma.ID, year);
							if (!expiryDateCurrent.HasValue)
							{
								Facade.Instance.SetAnnualLeaveExpiration(ma.ID, year, expiryDate);
							}
						}
						else
						{
							Facade.Instance.SetAnnualLeaveExpiration(ma.ID, year, expiryDate);
						}


					}

				}
				else
				{
					// For users without abWanYear in their list, only abWanYear + 1 is written.
					// When abWanYear is locked, the user is skipped entirely, including the
					// carried-leave update below.
					var year = abWanYear+1;
					if (Facade.Instance.IsLockedYear(year - 1))
					{
						continue;
					}
					if (verfallsdatum.HasValue)
					{
						expiryDate = new DateTime(year, verfallsdatum.Value.Month, Math.Min(verfallsdatum.Value.Day, DateTime.DaysInMonth(year, verfallsdatum.Value.Month)));
					}
					else
					{
						expiryDate = new DateTime(2200, 12, 31);
					}

					Facade.Instance.SetAnnualLeaveExpiration(ma.ID, year, expiryDate);

					decimal calculatedAnnualLeave = caculatedAnnualLeave.ContainsKey(ma) ? caculatedAnnualLeave[ma]
						: Facade.Instance.GetCalculatedAnnualLeave(ma.ID, year);
					Facade.Instance.SetAnnualLeave(ma.ID, year, calculatedAnnualLeave, false);

				}

				// The earliest year in usersYearsList is used. With an empty list the year
				// written above, abWanYear + 1, is used instead.
				int minYear = usersYearsList.DefaultIfEmpty(abWanYear + 1).Min();
				// The starting year is raised to the global start date's year when it lies
				// earlier, matching the skip rule in the loop above.
				if (GlobalCache.Instance.GlobalStartDatum.HasValue)
				{
					if (minYear < GlobalCache.Instance.GlobalStartDatum.Value.Year)
					{
						minYear = GlobalCache.Instance.GlobalStartDatum.Value.Year;

					}
				}
				Facade.Instance.UpdateCarriedLeaveForUser(ma.ID, minYear);
			}
			// Both caches are rebuilt once after all users are processed, so the rest of the
			// application sees the new expiry dates and leave values.
			AbsenceUserManagerStatic.Refresh();
			GlobalCache.Instance.FillGlobalCache();

		}

		/// <summary>
		/// Loads the flagged entries if they are not loaded yet, then shows the error panel.
		/// </summary>
		private void btnEntryDayTimeCheck_Click(object sender, RoutedEventArgs e)
		{
			GetEntryDayTimeErrors();
			borderFehlerList.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Loads the list if needed and sets each flagged entry's day-part to "ALL_DAY". It then
		/// clears the cached list and the view, so the next check queries again.
		/// </summary>
		private void btnEntryDayTimeRepair_Click(object sender, RoutedEventArgs e)
		{
			GetEntryDayTimeErrors();
			foreach (Evrolor.Common.CalendarEntryLight entry in entryDayTimeErrors)
			{
				Facade.Instance.EntryDayTimeErrorCorectur(entry.Id, "ALL_DAY");
			}
			entryDayTimeErrors = null;
			errorsList.ItemsSource = null;
			txtFehlerListTitle.Text = "Fehler List (Fertig)";
		}

		/// <summary>
		/// Queries all users' calendar entries across a wide date window. It keeps those that end
		/// after they start but are marked "AFTERNOON" or "MORNING". The result stays in
		/// entryDayTimeErrors until a repair clears it, so repeated checks reuse it without
		/// querying again.
		/// </summary>
		private void GetEntryDayTimeErrors()
		{
			using (new WaitCursor())
			{
				if (entryDayTimeErrors == null)
				{
					DateTime start = new DateTime(1900, 1, 2);
					DateTime end = new DateTime(2200, 12, 30);
					var list = Facade.Instance.GetCalendarEntrieLightAllUsers(start, end, true, true);
					entryDayTimeErrors = new List<Evrolor.Common.CalendarEntryLight>();
					foreach (Evrolor.Common.CalendarEntryLight entry in list)
					{
						if (entry.EntryEnd > entry.EntryStart)
						{
							if (entry.EntryDayTime.ID == "AFTERNOON" || entry.EntryDayTime.ID == "MORNING")
							{
								// The owner's full name is fetched for each flagged entry so the
								// list can display it.
								entry.UserFullName = Facade.Instance.GetMitarbeiter(entry.UserId, false, false).FullName;
								entryDayTimeErrors.Add(entry);
							}
						}
					}
					txtFehlerListTitle.Text = "Fehler List (" + entryDayTimeErrors.Count.ToString() + " Fehler)";



					errorsList.ItemsSource = entryDayTimeErrors;
				}
			}
		}

		private void btnFehlerList_Click(object sender, RoutedEventArgs e)
		{
			borderFehlerList.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Builds one HistorischeItem per user who has working-time definitions, with the
		/// definitions ordered by weekday. ActivOld keeps the loaded state so the repair can tell
		/// which checkboxes the user changed.
		/// </summary>
		private void btnHistorischCheck_Click(object sender, RoutedEventArgs e)
		{
			borderHistorischList.Visibility = Visibility.Visible;

			historischeList = new List<HistorischeItem>();
			foreach (var ma in Facade.Instance.GetAllMitarbeiters())
			{
				List<Evrolor.Common.ArbeitszeitDefinition> eintraege = Facade.Instance.GetArbeitszeitDefinitions(ma.ID);
				eintraege = eintraege.OrderBy(d => (int)d.WeekDay).ToList();
				if (eintraege.Count > 0)
				{
					HistorischeItem item = new HistorischeItem();
					item.UserFullName = ma.FullName;
					item.UserId = ma.ID;
					item.Activ = ma.IstHistorischeArbeitszeitAktiv;
					item.ActivOld = ma.IstHistorischeArbeitszeitAktiv;
					item.DefinitionCount = eintraege.Count;
					foreach (var entry in eintraege)
					{
						// Each definition adds a line with weekday, valid-from date and computed
						// minutes, ending in a line break. ValidFrom must hold a value.
						item.DefinitionDetails += string.Format("{0}, von {1}, {2} min {3}", entry.WeekDay.ToString(), entry.ValidFrom.Value.ToShortDateString(), entry.BerechnetTimeInMinuten(), Environment.NewLine);
					}
					historischeList.Add(item);
				}
			}
			listViewHistorischList.ItemsSource = historischeList;

		}

	

		private void btnHistorischClose_Click(object sender, RoutedEventArgs e)
		{
			borderHistorischList.Visibility = Visibility.Collapsed;
			historischeList = null;
			listViewHistorischList.ItemsSource = null;
		}

		/// <summary>
		/// For each item whose Activ differs from ActivOld, stores the new setting as "1" or "0"
		/// and rebuilds that user's derived data. It then reloads the main grid and clears the
		/// list. A null list, such as after closing the panel, writes nothing but still reloads the
		/// grid.
		/// </summary>
		private void btnHistorischRepair_Click(object sender, RoutedEventArgs e)
		{
			using (new WaitCursor())
			{
				foreach (HistorischeItem item in historischeList ?? new List<HistorischeItem>())
				{
					if (item.Activ != item.ActivOld)
					{
						string val = item.Activ ? "1" : "0";
						Facade.Instance.SetUserSettings(item.UserId, Evrolor.Common.UserSettingsEnum.IST_HISTORISCHE_ARBEITSZEIT_AKTIV.ToString(), val);
						Facade.Instance.GetMitarbeiter(item.UserId, true, false);
						Facade.Instance.UpdateWorkDaysShadowTable(item.UserId);

						// The recalculation starts in year 1900 unless there are unlocked calendar
						// years and 1900 is not among them. In that case it starts on 1 January of
						// the earliest unlocked year; for example, unlocked years Y+1 and Y give
						// Y.
						DateTime start = new DateTime(1900, 1, 1);
						List<int> yearlis = new List<int>();
						foreach (var year in Facade.Instance.GetCalendarEntriesYearsList())
						{
							if (!Facade.Instance.IsLockedYear(year))
							{
								yearlis.Add(year);
							}
						}
						if (yearlis.Count > 0)
						{
							if (!yearlis.Contains(start.Year))
							{
								yearlis.Sort();
								start = new DateTime(yearlis[0], 1, 1);
							}
						}



						// The order matters here. The entry cache is reset before entries are
						// reloaded from start, and carried leave (from next year) and monthly
						// interim states are recalculated after that.
						Facade.Instance.ResetAMEntryCache(item.UserId);
						Facade.Instance.GetCalendarEntriesOfUser(item.UserId, start, new DateTime(2200, 1, 1), true, true,false);
						Facade.Instance.UpdateCarriedLeaveForUser(item.UserId, DateTime.Now.Year + 1);
						Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)item.UserId);

					}
				}
				var externaUpdateList = new List<ExterneChangedVariant>();
				externaUpdateList.Add(ExterneChangedVariant.All);

				GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, externaUpdateList);
			}
			historischeList = null;
			listViewHistorischList.ItemsSource = null;




		}

		/// <summary>
		/// Writes "False", the text of false.ToString(), as the synchronisation setting of each
		/// user returned by GetAllMitarbeiters, then once more for ID 0.
		/// </summary>
		private void btnSynchronizeEntriesAllOff_Click(object sender, RoutedEventArgs e)
		{

			var userList = Facade.Instance.GetAllMitarbeiters();
			foreach (var user in userList)
			{

				Facade.Instance.SetUserSettings(user.ID, Evrolor.Common.UserSettingsEnum.SynchronizeOutlookEntries.ToString(), false.ToString());
			}
			Facade.Instance.SetUserSettings(0, Evrolor.Common.UserSettingsEnum.SynchronizeOutlookEntries.ToString(), false.ToString());
		}
	}
}
