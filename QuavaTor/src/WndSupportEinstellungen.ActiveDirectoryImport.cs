/*
 * Matches Active Directory person accounts to the program's employees by their Windows SID, and
 * compares one chosen AD attribute with one chosen employee field. Where the two differ, or the
 * employee has no value yet, it writes the AD value back through Facade. It then builds an Excel
 * workbook with ClosedXML that lists every compared employee with the old value, the new value and
 * a changed mark. The selections in cboADProperty and cboDBProperty and the sbtnUpdateIfExists
 * switch control what is compared and whether existing values are overwritten.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.UserManagement;

using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;

using DataUser = Evrolor.Zeiterfassung.Data.User;
using User = EvroLor.UserManagement.User;



namespace QuavaTor
{
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns null without touching anything when either combo box has no selection; otherwise
        /// returns the path of the saved report. When ausgeblendete is true, only employees whose
        /// AppVisible flag is set are compared. A null filename produces a temporary .xlsx path.
        /// </summary>
        public string ActiveDirectoryImportAndBericht(string filename, bool ausgeblendete)
		{
			if (cboADProperty.SelectedItem == null || cboDBProperty.SelectedItem == null)
			{
				return null;
			}
			string adValue = null;
			// Reads defaultNamingContext from RootDSE, then rebinds to that naming context so the
			// search covers the whole default domain.
			DirectoryEntry directoryEntry = new DirectoryEntry("LDAP://RootDSE");
			directoryEntry = new DirectoryEntry("LDAP://" + directoryEntry.Properties["defaultNamingContext"][0]);
			DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry);
			// Limits results to person-category user objects, so computer accounts are skipped
			// even though they are also of class user.
			directorySearcher.Filter = "(&(objectClass=user)(objectCategory=person))";

			SearchResultCollection searchResultCollection  = directorySearcher.FindAll();
			List<ADImportItem> importItems = new List<ADImportItem>();
			int matchedCount = 0;
			string adPropertyName = (string)cboADProperty.SelectedItem;
			// The switch statements below compare this item text with literal strings. Any other
			// text falls into the custom-attribute branch, which reads the item's Tag as an int
			// attribute ID.
			string dbPropertyName = (string)((ComboBoxItem)cboDBProperty.SelectedItem).Content;
			List<Mitarbeiter> mitarbeiterList = Facade.Instance.GetAllMitarbeiters();
			// Employees with ID 0 never take part in matching or the report.
			mitarbeiterList = mitarbeiterList.FindAll((Mitarbeiter m) => m.ID != 0);
			if (ausgeblendete)
			{
				mitarbeiterList = mitarbeiterList.FindAll((Mitarbeiter m) => ((User)m.AbsUser).AppVisible);
			}
			// The sort sets the order of the "nicht gefunden" rows appended later, since those
			// rows follow this list.
			mitarbeiterList.Sort(new Mitarbeiter());
			// Each employee's NTSID is loaded with one Facade call before the AD loop, because the
			// SID match below compares against these values.
			foreach (Mitarbeiter item in mitarbeiterList)
			{
				((User)item.AbsUser).NTSID = Facade.Instance.GetUserNTSID(item.ID);
			}
			foreach (SearchResult searchResult in searchResultCollection)
			{
				// Reset per account so a value read for the previous account cannot carry over.
				adValue = null;
				ResultPropertyValueCollection resultPropertyValueCollection = searchResult.Properties["objectSid"];
				Mitarbeiter mitarbeiter = null;
				// Accounts without an objectSid value are skipped and never reach the report.
				if (resultPropertyValueCollection.Count <= 0)
				{
					continue;
				}
				object sidValue = resultPropertyValueCollection[0];
				if (sidValue == null)
				{
					continue;
				}
				// Converts the binary SID to its string form so it can be compared with the stored
				// NTSID strings.
				SecurityIdentifier securityIdentifier = new SecurityIdentifier((byte[])sidValue, 0);
				string sid = securityIdentifier.ToString();
				if (mitarbeiterList.Any((Mitarbeiter m) => ((User)m.AbsUser).NTSID == sid))
				{
					// Find returns the first employee with this SID. If two employees share a SID,
					// the second gets no matched row and ends up as "nicht gefunden".
					mitarbeiter = mitarbeiterList.Find((Mitarbeiter m) => ((User)m.AbsUser).NTSID == sid);
					adValue = GetProperty(searchResult, adPropertyName);
				}
				if (mitarbeiter == null)
				{
					continue;
				}
				ADImportItem aDImportItem = new ADImportItem();
				aDImportItem.UserId = mitarbeiter.ID;
				aDImportItem.UserFullName = ((DataUser)mitarbeiter).FullName;
				aDImportItem.AltValue = null;
				// AltValue keeps the stored value in its own type for the report. AltValueString
				// is the text used for comparison; Birthday leaves it null and compares dates
				// instead.
				switch (dbPropertyName)
				{
				case "Firstname":
					aDImportItem.AltValue = ((DataUser)mitarbeiter).FirstName;
					aDImportItem.AltValueString = ((DataUser)mitarbeiter).FirstName;
					break;
				case "Surname":
					aDImportItem.AltValue = ((DataUser)mitarbeiter).SurName;
					aDImportItem.AltValueString = ((DataUser)mitarbeiter).SurName;
					break;
				case "Organisational unit":
					if (((DataUser)mitarbeiter).OrgUnit != null)
					{
						aDImportItem.AltValue = ((DataUser)mitarbeiter).OrgUnit;
						aDImportItem.AltValueString = ((DataUser)mitarbeiter).OrgUnit.Name;
						aDImportItem.AltOrgUnitId = ((DataUser)mitarbeiter).OrgUnit.ID;
					}
					else
					{
						aDImportItem.AltValue = null;
					}
					break;
				case "Holidays(Region)":
					if (mitarbeiter.AbsUser.DefaultHolidayDateList != null)
					{
						aDImportItem.AltValue = mitarbeiter.AbsUser.DefaultHolidayDateList.DateListID;
						aDImportItem.AltValueString = mitarbeiter.AbsUser.DefaultHolidayDateList.DateListName;
					}
					else
					{
						aDImportItem.AltValue = null;
					}
					break;
				case "Birthday":
					aDImportItem.AltValue = ((User)mitarbeiter.AbsUser).Birthday;
					aDImportItem.AltValueString = null;
					break;
				case "Login name":
					aDImportItem.AltValue = ((User)mitarbeiter.AbsUser).LoginName;
					aDImportItem.AltValueString = ((User)mitarbeiter.AbsUser).LoginName;
					break;
				default:
				{
					// Attributes from both calls, with the second flag true and then false, are
					// merged, and the one whose ID equals the combo item's Tag is used. If the
					// employee lacks it, AltValue stays null, so any AD value is later treated as
					// new and marked changed.
					List<UserAttributeVM> userAttributes = Facade.Instance.GetUserAttributes(mitarbeiter.ID, true, false, true);
					userAttributes.AddRange(Facade.Instance.GetUserAttributes(mitarbeiter.ID, false, false, true));
					int atributId = (int)((ComboBoxItem)cboDBProperty.SelectedItem).Tag;
					if (userAttributes.Any((UserAttributeVM a) => ((UserAttribute)a).ID == atributId))
					{
						aDImportItem.AltValue = ((UserAttribute)userAttributes.Find((UserAttributeVM a) => ((UserAttribute)a).ID == atributId)).Value;
						aDImportItem.AltValueString = ((UserAttribute)userAttributes.Find((UserAttributeVM a) => ((UserAttribute)a).ID == atributId)).Value;
						aDImportItem.AtributId = atributId;
					}
					break;
				}
				}
				// Decision rules: no AD value gives an empty new value. No old value marks the
				// item changed. Equal values, ignoring case and surrounding spaces, are shown but
				// not changed. Differing values are marked changed only when sbtnUpdateIfExists is
				// on; otherwise NeuValue is left unset.
				aDImportItem.IsChanged = false;
				if (adValue != null)
				{
					if (aDImportItem.AltValue != null)
					{
						if (dbPropertyName == "Birthday")
						{
							// The AD text is parsed with the current culture, and only the date
							// parts are compared. For example, a time of 10:30 on the same day
							// counts as equal. Unparsable text yields an empty new value and no
							// change.
							if (DateTime.TryParse(adValue, out var adBirthday))
							{
								if (adBirthday.Date != ((DateTime)aDImportItem.AltValue).Date)
								{
									if (sbtnUpdateIfExists.Value)
									{
										aDImportItem.NeuValue = adValue;
										aDImportItem.IsChanged = true;
									}
								}
								else
								{
									aDImportItem.NeuValue = adValue;
									aDImportItem.IsChanged = false;
								}
							}
							else
							{
								aDImportItem.NeuValue = "";
							}
						}
						else if (adValue.Trim().ToUpper() != aDImportItem.AltValueString.Trim().ToUpper())
						{
							if (sbtnUpdateIfExists.Value)
							{
								aDImportItem.NeuValue = adValue;
								aDImportItem.IsChanged = true;
							}
						}
						else
						{
							aDImportItem.NeuValue = adValue;
							aDImportItem.IsChanged = false;
						}
					}
					else
					{
						aDImportItem.NeuValue = adValue;
						aDImportItem.IsChanged = true;
					}
				}
				else
				{
					aDImportItem.NeuValue = "";
				}
				importItems.Add(aDImportItem);
				matchedCount++;
			}
			// Employees that no AD account matched, including those without an NTSID, get a row
			// whose old value is the text "nicht gefunden" and are never updated.
			foreach (Mitarbeiter mit in mitarbeiterList)
			{
				if (!importItems.Any((ADImportItem m) => m.UserId == mit.ID))
				{
					ADImportItem notFoundItem = new ADImportItem
					{
						UserId = mit.ID,
						UserFullName = ((DataUser)mit).FullName,
						AltValue = "nicht gefunden",
						IsChanged = false,
						NeuValue = null
					};
					importItems.Add(notFoundItem);
				}
			}
			using (new WaitCursor())
			{
				// Only items marked changed are written. Each case below uses NeuValue as the
				// source.
				foreach (ADImportItem importItem in importItems)
				{
					if (!importItem.IsChanged)
					{
						continue;
					}
					switch (dbPropertyName)
					{
					case "Firstname":
						Facade.Instance.UpdateUserProperty(importItem.UserId, DataTyp.String, UserPropertyEnum.PropFirstName, importItem.NeuValue);
						break;
					case "Surname":
						Facade.Instance.UpdateUserProperty(importItem.UserId, DataTyp.String, UserPropertyEnum.PropSurName, importItem.NeuValue);
						break;
					case "Organisational unit":
					{
						// The employee is reloaded to read the current unit, level and priority.
						Mitarbeiter mitarbeiter2 = Facade.Instance.GetMitarbeiter(importItem.UserId, false, false, false);
						// The new unit is looked up by its name.
						int? organisationIDWithName = Facade.Instance.GetOrganisationIDWithName(importItem.NeuValue);
						// When the employee sits at a nonzero level and the target unit exists,
						// the Manager link to the old unit is removed and re-added as Absence at
						// the same level and priority. The employee is then set as Manager of the
						// new unit at level 0, priority 0.
						if (((User)mitarbeiter2.AbsUser).OrgUnitLevel != 0 && organisationIDWithName.HasValue)
						{
							Facade.Instance.DeleteUserFromOrganisationalUnit(importItem.UserId, ((User)mitarbeiter2.AbsUser).OrgUnit.ID, ((User)mitarbeiter2.AbsUser).OrgUnitLevel, UnitUserType.Manager);
							Facade.Instance.SetUserOrganisationalUnit(importItem.UserId, ((User)mitarbeiter2.AbsUser).OrgUnit.ID, UnitUserType.Absence, ((User)mitarbeiter2.AbsUser).OrgUnitLevel, ((User)mitarbeiter2.AbsUser).Priority, true);
						}
						if (organisationIDWithName.HasValue)
						{
							Facade.Instance.SetUserOrganisationalUnit(importItem.UserId, organisationIDWithName.Value, UnitUserType.Manager, 0, 0, true);
						}
						else
						{
							// An unknown unit name leaves the data unchanged. The report then
							// shows the value with " (Fehler)" and no changed mark.
							importItem.NeuValue += " (Fehler)";
							importItem.IsChanged = false;
						}
						break;
					}
					case "Holidays(Region)":
					{
						// The holiday list is resolved by name; only its ID is filled into the
						// Datelist passed to SetUserHolidayList.
						int? dateListIDWithName = Facade.Instance.GetDateListIDWithName(importItem.NeuValue);
						if (dateListIDWithName.HasValue)
						{
							Datelist datelist = new Datelist();
							datelist.DateListID = dateListIDWithName.Value;
							Facade.Instance.SetUserHolidayList(importItem.UserId, datelist);
						}
						else
						{
							importItem.NeuValue += " (Fehler)";
							importItem.IsChanged = false;
						}
						break;
					}
					case "Birthday":
						// NeuValue is a string here, so it is parsed again before being stored
						// under the "birthday" key.
						if (DateTime.TryParse(importItem.NeuValue, out var newBirthday))
						{
							Facade.Instance.UpdateUserOneDateTimeProperty(importItem.UserId, "birthday", newBirthday);
						}
						else
						{
							importItem.NeuValue += " (Fehler)";
							importItem.IsChanged = false;
						}
						break;
					case "Login name":
						Facade.Instance.UpdateUserProperty(importItem.UserId, DataTyp.String, UserPropertyEnum.PropLoginName, importItem.NeuValue);
						break;
					default:
					{
						// Uses the attribute ID recorded when the item was built in the collection
						// loop.
						UserAttribute userAttribute = new UserAttribute();
						userAttribute.ID = importItem.AtributId;
						userAttribute.Value = importItem.NeuValue;
						Facade.Instance.SetUserAttribute(importItem.UserId, userAttribute);
						break;
					}
					}
					// Runs after every written item, including those just marked " (Fehler)".
					Facade.Instance.GetMitarbeiter(importItem.UserId, true, false, false);
				}
				// One refresh of the main window's master grid with the All variant runs after all
				// writes.
				List<ExterneChangedVariant> externeChanges = new List<ExterneChangedVariant>();
				externeChanges.Add(ExterneChangedVariant.All);
				GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, externeChanges, null);
			}
			// Layout: rows 1–4 hold the title lines, row 5 is a spacer, and row 6 (headerRow) holds
			// the headers. Data starts at row 7. With columnsPerGroup=3 and groupCount=1 there are
			// value columns 2–4. For example, 10 rows fill rows 7–16.
			int headerRow = 6;
			int columnsPerGroup = 3;
			int rowCount = importItems.Count;
			int groupCount = 1;
			if (filename == null)
			{
				// GetTempFileName creates an empty temporary file. Appending ".xlsx" gives the
				// workbook a separate name next to it.
				filename = Path.GetTempFileName() + ".xlsx";
			}
			string sheetName = "Bericht";
			ClosedXML.Excel.XLWorkbook xLWorkbook = new ClosedXML.Excel.XLWorkbook();
			ClosedXML.Excel.IXLWorksheet iXLWorksheet = xLWorkbook.Worksheets.Add(sheetName);
			iXLWorksheet.Column(1).Width = 30.0;
			iXLWorksheet.Columns(2, columnsPerGroup * groupCount + 1).Width = 30.0;
			iXLWorksheet.Rows(1, headerRow - 2).Height = 20.0;
			iXLWorksheet.Row(headerRow - 1).Height = 8.0;
			iXLWorksheet.Rows(headerRow, rowCount + headerRow - 1).Height = 18.0;
			iXLWorksheet.PageSetup.PageOrientation = ClosedXML.Excel.XLPageOrientation.Landscape;
			iXLWorksheet.PageSetup.PaperSize = ClosedXML.Excel.XLPaperSize.A4Paper;
			iXLWorksheet.PageSetup.Margins.Top = 0.6;
			iXLWorksheet.PageSetup.Margins.Bottom = 0.25;
			iXLWorksheet.PageSetup.Margins.Left = 0.1;
			iXLWorksheet.PageSetup.Margins.Right = 0.1;
			iXLWorksheet.PageSetup.Margins.Footer = 0.0;
			iXLWorksheet.PageSetup.Margins.Header = 0.0;
			iXLWorksheet.PageSetup.CenterHorizontally = false;
			iXLWorksheet.PageSetup.CenterVertically = false;
			// Runs for rows 1 to headerRow-2, that is rows 1–4, the title lines.
			for (int i = 1; i < headerRow - 1; i++)
			{
				ClosedXML.Excel.IXLRange titleRange = iXLWorksheet.Range(iXLWorksheet.Cell(i, 1).Address, iXLWorksheet.Cell(i, 1).Address);
				titleRange.Style.Font.FontSize = 11.0;
				titleRange.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
				titleRange.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Left);
				titleRange.Style.Font.Bold = false;
			}
			// The resource must be a WPF Color, otherwise the cast throws. Its text form is
			// converted into the border color used for the table.
			ClosedXML.Excel.XLColor color = ClosedXML.Excel.XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			// The range ends at row rowCount+headerRow, the last data row (6+10=16 for 10 rows).
			ClosedXML.Excel.IXLRange tableRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 1).Address, iXLWorksheet.Cell(rowCount + headerRow, groupCount * columnsPerGroup + 1).Address);
			tableRange.Style.Font.FontSize = 10.0;
			tableRange.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			tableRange.Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			tableRange.Style.Border.LeftBorderColor = color;
			tableRange.Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			tableRange.Style.Border.RightBorderColor = color;
			tableRange.Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			tableRange.Style.Border.InsideBorderColor = color;
			tableRange.Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			tableRange.Style.Border.TopBorderColor = color;
			tableRange.Style.Border.BottomBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			tableRange.Style.Border.BottomBorderColor = color;
			ClosedXML.Excel.IXLRange headerRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 2).Address, iXLWorksheet.Cell(headerRow, groupCount * columnsPerGroup + 2).Address);
			headerRange.Style.Font.FontSize = 10.0;
			headerRange.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
			headerRange.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			ClosedXML.Excel.IXLRange nameColumnRange = iXLWorksheet.Range(iXLWorksheet.Cell(headerRow, 1).Address, iXLWorksheet.Cell(rowCount + headerRow, 1).Address);
			nameColumnRange.Style.Font.FontSize = 10.0;
			nameColumnRange.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Left);
			nameColumnRange.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			// Title rows hold the organisation name from GetOrganisationName(0), the print
			// timestamp, the report word and a line naming both compared properties.
			iXLWorksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
			iXLWorksheet.Cell(2, 1).Value = $"Druckdatum, {DateTime.Now:dd.MM.yyyy HH:mm}";
			iXLWorksheet.Cell(3, 1).Value = "Bericht";
			iXLWorksheet.Cell(4, 1).Value = "Import: " + adPropertyName + "(Active Directory) zu " + dbPropertyName + "(Suite)";
			iXLWorksheet.Cell(headerRow, 1).Value = "Mitarbeiter";
			iXLWorksheet.Cell(headerRow, 2).Value = "Alter Wert";
			iXLWorksheet.Cell(headerRow, 3).Value = "Neuer Wert";
			iXLWorksheet.Cell(headerRow, 4).Value = "Ist geändert";
			int nameRow = headerRow + 1;

			// Both passes start at headerRow+1 and walk the same list, so each row's name and
			// values stay aligned.
			foreach (ADImportItem reportItem in importItems)
			{
				// The name cell shows the full name with the employee ID in parentheses, for
				// example "Name (42)".
				iXLWorksheet.Cell(nameRow, 1).Value = reportItem.UserFullName + " (" + reportItem.UserId + ")";
				nameRow++;
			}
			int valueRow = headerRow + 1;
			foreach (ADImportItem reportItem in importItems)
			{
				// For unmatched employees AltValue holds the text "nicht gefunden" and NeuValue is
				// null, so column 3 stays empty.
				iXLWorksheet.Cell(valueRow, 2).Value = reportItem.AltValue;
				iXLWorksheet.Cell(valueRow, 3).Value = reportItem.NeuValue;
				if (reportItem.IsChanged)
				{
					// Column 4 holds 1 for written items and stays empty otherwise. Items reset
					// after a " (Fehler)" lookup therefore show no mark.
					iXLWorksheet.Cell(valueRow, 4).Value = 1;
				}
				valueRow++;
			}
			// The path returned is the one saved to, including the generated temporary name when
			// none was given.
			xLWorkbook.SaveAs(filename);
			return filename;
		}
    }
}
