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
        /// Returns null without touching anything when either property box has no selection.
        /// Otherwise it writes the changes, then saves a report and returns its path.
        /// </summary>
        public string ActiveDirectoryImportAndBericht(string filename, bool ausgeblendete)
		{
			if (cboADProperty.SelectedItem == null || cboDBProperty.SelectedItem == null)
			{
				return null;
			}
			string text = null;
			DirectoryEntry directoryEntry = new DirectoryEntry("LDAP://RootDSE");
			// Binds to the domain's default naming context from RootDSE, so the search covers the
			// whole domain rather than a single container.
			directoryEntry = new DirectoryEntry("LDAP://" + directoryEntry.Properties["defaultNamingContext"][0]);
			DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry);
			directorySearcher.Filter = "(&(objectClass=user)(objectCategory=person))";

			SearchResultCollection searchResultCollection  = directorySearcher.FindAll();
			List<ADImportItem> list = new List<ADImportItem>();
			int num = 0;
			string text2 = (string)cboADProperty.SelectedItem;
			string text3 = (string)((ComboBoxItem)cboDBProperty.SelectedItem).Content;
			List<Mitarbeiter> list2 = Facade.Instance.GetAllMitarbeiters();
			// Records with ID 0 are never matched, updated or reported.
			list2 = list2.FindAll((Mitarbeiter m) => m.ID != 0);
			if (ausgeblendete)
			{
				// When the flag is set, only employees with AppVisible are kept.
				list2 = list2.FindAll((Mitarbeiter m) => ((User)m.AbsUser).AppVisible);
			}
			// The sort order sets the order of the "nicht gefunden" rows appended after the
			// matched ones.
			list2.Sort(new Mitarbeiter());
			// Stored SIDs are loaded one call per employee before matching, because the match
			// below compares against NTSID.
			foreach (Mitarbeiter item in list2)
			{
				((User)item.AbsUser).NTSID = Facade.Instance.GetUserNTSID(item.ID);
			}
			foreach (SearchResult item2 in searchResultCollection)
			{
				text = null;
				ResultPropertyValueCollection resultPropertyValueCollection = item2.Properties["objectSid"];
				Mitarbeiter mitarbeiter = null;
				if (resultPropertyValueCollection.Count <= 0)
				{
					continue;
				}
				object obj = resultPropertyValueCollection[0];
				if (obj == null)
				{
					continue;
				}
				// objectSid is binary, so it is converted to the S-1-5-… string form that NTSID
				// holds.
				SecurityIdentifier securityIdentifier = new SecurityIdentifier((byte[])obj, 0);
				string sid = securityIdentifier.ToString();
				if (list2.Any((Mitarbeiter m) => ((User)m.AbsUser).NTSID == sid))
				{
					// If several employees share a SID, only the first in sort order is used.
					mitarbeiter = list2.Find((Mitarbeiter m) => ((User)m.AbsUser).NTSID == sid);
					text = GetProperty(item2, text2);
				}
				if (mitarbeiter == null)
				{
					continue;
				}
				ADImportItem aDImportItem = new ADImportItem();
				aDImportItem.UserId = mitarbeiter.ID;
				aDImportItem.UserFullName = ((DataUser)mitarbeiter).FullName;
				aDImportItem.AltValue = null;
				// These labels must equal the DB combo items' text exactly. Any other text is
				// treated as a custom attribute whose ID is the item's Tag, which must be a boxed
				// int.
				switch (text3)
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
					List<UserAttributeVM> list3 = Facade.Instance.GetUserAttributes(mitarbeiter.ID, true, false, true);
					list3.AddRange(Facade.Instance.GetUserAttributes(mitarbeiter.ID, false, false, true));
					int atributId = (int)((ComboBoxItem)cboDBProperty.SelectedItem).Tag;
					if (list3.Any((UserAttributeVM a) => ((UserAttribute)a).ID == atributId))
					{
						aDImportItem.AltValue = ((UserAttribute)list3.Find((UserAttributeVM a) => ((UserAttribute)a).ID == atributId)).Value;
						aDImportItem.AltValueString = ((UserAttribute)list3.Find((UserAttributeVM a) => ((UserAttribute)a).ID == atributId)).Value;
						aDImportItem.AtributId = atributId;
					}
					break;
				}
				}
				// Rules: no directory value gives an empty new value and no change. An empty old
				// value always gives a change. A differing value changes only when
				// sbtnUpdateIfExists is on, and then leaves NeuValue null. An equal value is
				// recorded unchanged.
				aDImportItem.IsChanged = false;
				if (text != null)
				{
					if (aDImportItem.AltValue != null)
					{
						// Birthday has no AltValueString, so it is compared by date only. An
						// unparsable directory value is reported as empty and unchanged.
						if (text3 == "Birthday")
						{
							if (DateTime.TryParse(text, out var result))
							{
								if (result.Date != ((DateTime)aDImportItem.AltValue).Date)
								{
									if (sbtnUpdateIfExists.Value)
									{
										aDImportItem.NeuValue = text;
										aDImportItem.IsChanged = true;
									}
								}
								else
								{
									aDImportItem.NeuValue = text;
									aDImportItem.IsChanged = false;
								}
							}
							else
							{
								aDImportItem.NeuValue = "";
							}
						}
						else if (text.Trim().ToUpper() != aDImportItem.AltValueString.Trim().ToUpper())
						{
							if (sbtnUpdateIfExists.Value)
							{
								aDImportItem.NeuValue = text;
								aDImportItem.IsChanged = true;
							}
						}
						else
						{
							aDImportItem.NeuValue = text;
							aDImportItem.IsChanged = false;
						}
					}
					else
					{
						aDImportItem.NeuValue = text;
						aDImportItem.IsChanged = true;
					}
				}
				else
				{
					aDImportItem.NeuValue = "";
				}
				list.Add(aDImportItem);
				num++;
			}
			// Employees with no matching directory account get a "nicht gefunden" row and are
			// never written.
			foreach (Mitarbeiter mit in list2)
			{
				if (!list.Any((ADImportItem m) => m.UserId == mit.ID))
				{
					ADImportItem item3 = new ADImportItem
					{
						UserId = mit.ID,
						UserFullName = ((DataUser)mit).FullName,
						AltValue = "nicht gefunden",
						IsChanged = false,
						NeuValue = null
					};
					list.Add(item3);
				}
			}
			// Only rows flagged as changed are written back.
			using (new WaitCursor())
			{
				foreach (ADImportItem item4 in list)
				{
					if (!item4.IsChanged)
					{
						continue;
					}
					switch (text3)
					{
					case "Firstname":
						Facade.Instance.UpdateUserProperty(item4.UserId, DataTyp.String, UserPropertyEnum.PropFirstName, item4.NeuValue);
						break;
					case "Surname":
						Facade.Instance.UpdateUserProperty(item4.UserId, DataTyp.String, UserPropertyEnum.PropSurName, item4.NeuValue);
						break;
					case "Organisational unit":
					{
						Mitarbeiter mitarbeiter2 = Facade.Instance.GetMitarbeiter(item4.UserId, false, false, false);
						// A user with a nonzero OrgUnitLevel is moved from Manager to Absence in
						// the current unit, at the same level and priority, before the new unit is
						// assigned as Manager at level 0.
						int? organisationIDWithName = Facade.Instance.GetOrganisationIDWithName(item4.NeuValue);
						if (((User)mitarbeiter2.AbsUser).OrgUnitLevel != 0 && organisationIDWithName.HasValue)
						{
							Facade.Instance.DeleteUserFromOrganisationalUnit(item4.UserId, ((User)mitarbeiter2.AbsUser).OrgUnit.ID, ((User)mitarbeiter2.AbsUser).OrgUnitLevel, UnitUserType.Manager);
							Facade.Instance.SetUserOrganisationalUnit(item4.UserId, ((User)mitarbeiter2.AbsUser).OrgUnit.ID, UnitUserType.Absence, ((User)mitarbeiter2.AbsUser).OrgUnitLevel, ((User)mitarbeiter2.AbsUser).Priority, true);
						}
						if (organisationIDWithName.HasValue)
						{
							Facade.Instance.SetUserOrganisationalUnit(item4.UserId, organisationIDWithName.Value, UnitUserType.Manager, 0, 0, true);
						}
						else
						{
							// An unknown unit name is marked in the report and the row is reset to
							// unchanged, so the report shows that nothing was written.
							item4.NeuValue += " (Fehler)";
							item4.IsChanged = false;
						}
						break;
					}
					case "Holidays(Region)":
					{
						int? dateListIDWithName = Facade.Instance.GetDateListIDWithName(item4.NeuValue);
						if (dateListIDWithName.HasValue)
						{
							Datelist datelist = new Datelist();
							datelist.DateListID = dateListIDWithName.Value;
							Facade.Instance.SetUserHolidayList(item4.UserId, datelist);
						}
						else
						{
							item4.NeuValue += " (Fehler)";
							item4.IsChanged = false;
						}
						break;
					}
					case "Birthday":
						if (DateTime.TryParse(item4.NeuValue, out var result2))
						{
							Facade.Instance.UpdateUserOneDateTimeProperty(item4.UserId, "birthday", result2);
						}
						else
						{
							item4.NeuValue += " (Fehler)";
							item4.IsChanged = false;
						}
						break;
					case "Login name":
						Facade.Instance.UpdateUserProperty(item4.UserId, DataTyp.String, UserPropertyEnum.PropLoginName, item4.NeuValue);
						break;
					default:
					{
						UserAttribute userAttribute = new UserAttribute();
						userAttribute.ID = item4.AtributId;
						userAttribute.Value = item4.NeuValue;
						Facade.Instance.SetUserAttribute(item4.UserId, userAttribute);
						break;
					}
					}
					Facade.Instance.GetMitarbeiter(item4.UserId, true, false, false);
				}
				List<ExterneChangedVariant> list4 = new List<ExterneChangedVariant>();
				list4.Add(ExterneChangedVariant.All);
				// The grid is refreshed once, after all writes.
				GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, list4, null);
			}
			// Layout: rows 1–4 hold the title lines, row 5 is a spacer, and row 6 (num2) holds the
			// headers. Data starts at row 7. With num3=3 and num5=1 there are value columns 2–4.
			// For example, 10 rows fill rows 7–16.
			int num2 = 6;
			int num3 = 3;
			int num4 = list.Count;
			int num5 = 1;
			if (filename == null)
			{
				// The ".xlsx" extension is appended so the file is saved and opened as a
				// spreadsheet.
				filename = Path.GetTempFileName() + ".xlsx";
			}
			string text4 = "Bericht";
			ClosedXML.Excel.XLWorkbook xLWorkbook = new ClosedXML.Excel.XLWorkbook();
			ClosedXML.Excel.IXLWorksheet iXLWorksheet = xLWorkbook.Worksheets.Add(text4);
			iXLWorksheet.Column(1).Width = 30.0;
			iXLWorksheet.Columns(2, num3 * num5 + 1).Width = 30.0;
			iXLWorksheet.Rows(1, num2 - 2).Height = 20.0;
			iXLWorksheet.Row(num2 - 1).Height = 8.0;
			iXLWorksheet.Rows(num2, num4 + num2 - 1).Height = 18.0;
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
			for (int i = 1; i < num2 - 1; i++)
			{
				ClosedXML.Excel.IXLRange iXLRange2 = iXLWorksheet.Range(iXLWorksheet.Cell(i, 1).Address, iXLWorksheet.Cell(i, 1).Address);
				iXLRange2.Style.Font.FontSize = 11.0;
				iXLRange2.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
				iXLRange2.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Left);
				iXLRange2.Style.Font.Bold = false;
			}
			// The border colour comes from the WPF resource DataGridCellBorderBrush, which must
			// exist and be a Color or this throws.
			ClosedXML.Excel.XLColor color = ClosedXML.Excel.XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			// The range ends at row num4+num2, the last data row (6+10=16 for 10 rows).
			ClosedXML.Excel.IXLRange iXLRange = iXLWorksheet.Range(iXLWorksheet.Cell(num2, 1).Address, iXLWorksheet.Cell(num4 + num2, num5 * num3 + 1).Address);
			iXLRange.Style.Font.FontSize = 10.0;
			iXLRange.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			iXLRange.Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			iXLRange.Style.Border.LeftBorderColor = color;
			iXLRange.Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			iXLRange.Style.Border.RightBorderColor = color;
			iXLRange.Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			iXLRange.Style.Border.InsideBorderColor = color;
			iXLRange.Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			iXLRange.Style.Border.TopBorderColor = color;
			iXLRange.Style.Border.BottomBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
			iXLRange.Style.Border.BottomBorderColor = color;
			ClosedXML.Excel.IXLRange iXLRange3 = iXLWorksheet.Range(iXLWorksheet.Cell(num2, 2).Address, iXLWorksheet.Cell(num2, num5 * num3 + 2).Address);
			iXLRange3.Style.Font.FontSize = 10.0;
			iXLRange3.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
			iXLRange3.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			ClosedXML.Excel.IXLRange iXLRange4 = iXLWorksheet.Range(iXLWorksheet.Cell(num2, 1).Address, iXLWorksheet.Cell(num4 + num2, 1).Address);
			iXLRange4.Style.Font.FontSize = 10.0;
			iXLRange4.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Left);
			iXLRange4.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
			iXLWorksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
			iXLWorksheet.Cell(2, 1).Value = $"Druckdatum, {DateTime.Now:dd.MM.yyyy HH:mm}";
			iXLWorksheet.Cell(3, 1).Value = "Bericht";
			iXLWorksheet.Cell(4, 1).Value = "Import: " + text2 + "(Active Directory) zu " + text3 + "(Suite)";
			iXLWorksheet.Cell(num2, 1).Value = "Mitarbeiter";
			iXLWorksheet.Cell(num2, 2).Value = "Alter Wert";
			iXLWorksheet.Cell(num2, 3).Value = "Neuer Wert";
			iXLWorksheet.Cell(num2, 4).Value = "Ist geändert";
			int num6 = num2 + 1;

			// Both passes start at num2+1 and walk the same list, so each row's name and values
			// stay aligned.
			foreach (ADImportItem item5 in list)
			{
				iXLWorksheet.Cell(num6, 1).Value = item5.UserFullName + " (" + item5.UserId + ")";
				num6++;
			}
			int num7 = num2 + 1;
			foreach (ADImportItem item6 in list)
			{
				iXLWorksheet.Cell(num7, 2).Value = item6.AltValue;
				iXLWorksheet.Cell(num7, 3).Value = item6.NeuValue;
				if (item6.IsChanged)
				{
					// Column 4 holds 1 for changed rows and stays blank otherwise.
					iXLWorksheet.Cell(num7, 4).Value = 1;
				}
				num7++;
			}
			xLWorkbook.SaveAs(filename);
			return filename;
		}
    }
}
