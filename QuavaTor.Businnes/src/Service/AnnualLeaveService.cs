/*
 * Saves and restores the annual leave table and writes per-employee annual leave values to a text
 * file and reads them back. CreateAnnualLeaveBackup copies all current rows under a new backup id.
 * AnnualLeaveRestorFromBackup replaces the current rows with a backup's rows, then refreshes
 * vacation years for employees whose calendar entries changed after the backup's timestamp. The
 * text export and import do nothing until the employee settings worker has ended, and both use the
 * same file under the application data folder.
 */
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
	public class AnnualLeaveService
	{
		public static bool CreateAnnualLeaveBackup(string comment)
		{
			var result = false;
			int backupId;

			try
			{
				// The backup header is created first so that every copied row can be stamped with
				// its id.
				backupId = AnnualLeaveDB.CreateAnnualLeaveBackup(MitarbeiterService.GetLoggedUserId(), comment);
				foreach (Evrolor.Common.AnnualLeaveBackup item in AnnualLeaveDB.GetAllAnnualLeave())
				{
					item.backupId = backupId;
					AnnualLeaveDB.InsertOneAnnualLeaveBackup(item);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
				throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("CreateAnnualLeaveBackup", ex);
			}

			// Errors in the try block are rethrown, so backupId is always assigned here; the
			// result only becomes true if the database reports the backup as completed.
			if (backupId > 0) { result = AnnualLeaveDB.AnnualLeaveBackupIsCompleted(backupId); }

			return result;
		}

		public static AnnualLeaveBackupListItem GetAnnualLeaveBackupItem(int backupListItemId)
		{
			return AnnualLeaveDB.GetAnnualLeaveBackupItem(backupListItemId);
		}

		public static List<AnnualLeaveBackupListItem> GetAllAnnualLeaveBackupItems()
		{
			return AnnualLeaveDB.GetAllAnnualLeaveBackupItems();
		}

		public static bool AnnualLeaveRestorFromBackup(int backupId)
		{
			bool result = true;
			try
			{
				// The current rows are deleted before the backup is read; if a later step throws,
				// the error is logged, false is returned and nothing is rolled back.
				AnnualLeaveDB.DeleteAllAnnualLeave();

				foreach (AnnualLeaveBackup item in AnnualLeaveDB.GetAllAnnualLeaveFromBackup(backupId))
				{
					AnnualLeaveDB.InsertOneAnnualLeave(item);
				}

				//Nach dem Wiederherstellen/Zurücksetzen auf ein letzes Backup,
				//zusätzlich alle Änderungen (inserts, updates, deletes) an Terminen auführen.
				List<CalendarEntryChange> calendarEntryChanges = AnnualLeaveDB.GetNewCalendarEntryChange(GetAnnualLeaveBackupItem(backupId).timeStamp);

				var calendarEntries = new List<CalendarEntryLight>();

				foreach (CalendarEntryChange item in calendarEntryChanges)
				{
					var entry = AnnualLeaveDB.GetCalendarEntry(item.calendarEntryID);
					calendarEntries.Add(entry);
				}

				if (calendarEntries.Count > 0)
				{
					foreach (Mitarbeiter mitarbeiter in MitarbeiterService.GetAllMitarbeiters())
					{
						var userEntries = calendarEntries.FindAll(e => e.UserId == mitarbeiter.ID);
						
						if (userEntries.Count > 0)
						{
							// Example: changed entries dated 2022 and 2023 give minYear 2022; 2022
							// is ensured and carried leave is recalculated for 2023.
							int minYear = userEntries.Min(c => c.EntryStart.Year);
							MitarbeiterService.EnsureVacationYearsForUser(mitarbeiter.ID, minYear, minYear);
							// VacationYear für das Folgejahr des ersten erkannten Jahres aktualisieren
							MitarbeiterService.UpdateCarriedLeaveForUser(mitarbeiter.ID, minYear + 1);
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
				result = false;
			}

			return result;
		}

		public static bool AnnualLeaveBackupDelete(int backupId)
		{
			return AnnualLeaveDB.AnnualLeaveBackupDelete(backupId);
		}

		public static void CopyJahresUrlaubDatenToTxt()
		{
			if (!GlobalCache.Instance.globalWorkers.workerMitarbeiterEinstellungen_IsEnded()) 
			{
				return;
			}


			List<Mitarbeiter> Ms = MitarbeiterService.GetAllMitarbeiters();
			VacationYearStatisticsVM vy = null;
			string writeLine;


			string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "UrlaubsDaten.txt");

			if (!System.IO.File.Exists(filePath))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				StreamWriter fs = new StreamWriter(filePath);
				fs.Close();
			}
			else
			{
				// Opening the writer without append truncates the existing file, so the appending
				// writer below starts from an empty file.
				var sw = new StreamWriter(filePath);
				sw.Flush();
				sw.Close();
			}

			using (var writer = new StreamWriter(filePath, true))
			{
				foreach (var m in Ms)
				{
					writeLine = m.ID.ToString() + ";";

					foreach (int i in MitarbeiterService.GetUsersYearsList(m.ID))
					{
						vy = MitarbeiterService.GetVacationYearStatisticsForUserWithID(m.ID, i);

						writeLine += i.ToString() + ";" + vy.AnnualLeave.ToString() + ";";
					}
					// Removes the trailing semicolon; a user with id 7 and years 2023 and 2024
					// gives "7;2023;25;2024;30".
					writeLine = writeLine.Substring(0, writeLine.Length - 1);

					writer.WriteLine(writeLine);
				}

				// Write marker line to indicate completion as 'OK' at the end.
				writer.WriteLine("OK");
			}
		}

		public static void RestoreyJahresUrlaubDatenFromTxt()
		{
			if (!GlobalCache.Instance.globalWorkers.workerMitarbeiterEinstellungen_IsEnded()) 
			{
				return;
			}

			string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "UrlaubsDaten.txt");

			if (!System.IO.File.Exists(filePath))
				return;

			string line;
			string[] values = null;
			ulong userid;
			int fromyear;
			decimal annualleave;

			using (var reader = new StreamReader(File.OpenRead(filePath)))
			{
				while ((line = reader.ReadLine()) != null)
				{
					// Empty line means end of usable data
					if (line.Length > 0)
					{
						// The marker line written by the export carries no data and is skipped.
						if (line == "OK")
							continue;

						values = line.Split(';');
						userid = ulong.Parse(values[0]);
					}
					else
					{
						// An empty line stops the import and returns before the file is deleted,
						// so the file stays in place.
						return;
					}

					// Fields after the id come in year and leave pairs: "7;2023;25;2024;30" sets
					// 25 for 2023 and 30 for 2024.
					for (int i = 1;i < values.Length;i = i + 2)
					{
						fromyear = int.Parse(values[i]);
						annualleave = decimal.Parse(values[i + 1]);

						MitarbeiterService.SetAnnualLeave(userid, fromyear, annualleave);
					}
				}
			}

			// The file is deleted only after the whole file has been read without hitting an empty
			// line.
			File.Delete(filePath);
		}
	}
}
