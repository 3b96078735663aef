/*
 * Handles part of the sync service settings tab: checkbox and button handlers that store a setting
 * and then enable or disable the controls that depend on it, plus an Excel export of the sync
 * service's registry values. The export runs in three steps. GetSyncRegData builds an ordered list
 * of section entries and registry value names. CreateRegdataReport picks a timestamped file path
 * in the user's application data folder. RegDataReport writes the list into a one-sheet ClosedXML
 * workbook. SaveSqlConnection is separate: it writes an encrypted connection string to a
 * machine-wide XML file.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using ClosedXML.Excel;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;





namespace QuavaTor.MWTabs
{
	/// <summary>
	/// Interaktionslogik für TabSyncServicesEinstellungen.xaml
	/// Zeigt die aktuellen Einstellungen der installierten Sync Services an der UM4 Oberfläche an.
	/// Erlaubt auch die Anpassung der Einstellungen an der UM4 Oberfläche
	/// Hintergrund Hintergrund: Notwendig um via Remotezugriff die Einstellungen des Sync Service anzeigen/beeinflussen zu können
	/// </summary>
	public partial class TabSyncServicesEinstellungen : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{

		/// <summary>
		/// Saves the checkbox under the SMTPServer settings type before updating the UI. Any
		/// exception is only logged, so the click never ends the application.
		/// </summary>
		private void chkShowAsSender_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				//Einstellung speichern
				SaveSyncServiceSetting(sender, SyncSettingsTyp.SMTPServer);

				// IsChecked is a bool?, so comparing with true makes an indeterminate (null) state
				// count as unchecked, which disables the CC option.
				if (chkShowAsSender.IsChecked == true)
				{
					chkAddSenderAsCC.IsEnabled = true;
				}
				else
				{
					chkAddSenderAsCC.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		//Webzugriff anzeigen
		private void chkLinkToWebAccess_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				//Einstellung speichern
				SaveSyncServiceSetting(sender, SyncSettingsTyp.SMTPServer);

				// The web access text box can be edited only while the checkbox is checked; as
				// above, a null IsChecked disables it.
				if (chkLinkToWebAccess.IsChecked == true)
				{
					txtLinkToWebAccess.IsEnabled = true;
				}
				else
				{
					txtLinkToWebAccess.IsEnabled = false;
				}

			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Deletes the stored large data of type SyncService through the Facade, then calls
		/// SetMailLogo so the shown logo reflects the deletion; the order matters, because
		/// refreshing first would still show the old logo.
		/// </summary>
		private void btnEraseLogo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Facade.Instance.DeleteLargeDataOfTyp(BericteContextTyp.SyncService);
				SetMailLogo();
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Builds a file name stamped to the second (format yyyy_MM_dd_HH_mm_ss), so exports made
		/// in different seconds never share a name. It sits under the per-user ApplicationData
		/// folder, which is created if missing because SaveAs needs an existing directory.
		/// </summary>
		private void CreateRegdataReport(List<SyncRegItem> regData)
		{
			try
			{
				string filename = "UM4_SyncService_RegistryData_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
				filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", filename);

				string path = Path.GetDirectoryName(filename);
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}

				// The wait cursor is disposed by the using block, so it is reset even when the
				// report throws; that exception is then logged by the catch below.
				using (new Evrolor.Common.WPF.WaitCursor())
				{
					filename = RegDataReport(filename, regData);
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Sheet layout with intRItems = 6: rows 1 to 4 hold header text (height 20), row 5 is an
		/// 8-high spacer, row 6 holds the Key/Value titles, and data starts at row 7, one item per
		/// row in list order.
		/// </summary>
		private string RegDataReport(string filename, List<SyncRegItem> regData)
		{
			// Parameters
			int intRItems = 6;

			// With no file name given, a temp file name plus ".xlsx" is used; the returned path
			// tells the caller where the workbook went.
			if (filename == null)
			{
				filename = Path.GetTempFileName() + ".xlsx";
			}

			int intCols = 2;
			int intRows = regData.Count;
			int intMultiples = 1;
			const string worksheetName = "Bericht";
			var workbook = new XLWorkbook();
			var ws = workbook.Worksheets.Add(worksheetName);
			ws.Column(1).Width = 30;
			// With intCols = 2 and intMultiples = 1, this sets columns 2 to 3 to width 30,
			// matching column 1.
			ws.Columns(2, (intCols * intMultiples) + 1).Width = 30;
			ws.Rows(1, intRItems - 2).Height = 20;
			ws.Row(intRItems - 1).Height = 8;
			ws.Rows(intRItems, intRows + intRItems - 1).Height = 18;
			ws.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			ws.PageSetup.PaperSize = XLPaperSize.A4Paper;
			ws.PageSetup.Margins.Top = 0.6;
			ws.PageSetup.Margins.Bottom = 0.25;
			ws.PageSetup.Margins.Left = 0.1;
			ws.PageSetup.Margins.Right = 0.1;
			ws.PageSetup.Margins.Footer = 0;
			ws.PageSetup.Margins.Header = 0;
			ws.PageSetup.CenterHorizontally = false;
			ws.PageSetup.CenterVertically = false;

			// row < intRItems - 1 limits the loop to rows 1 to 4, the four header text cells in
			// column 1.
			for (int row = 1; row < intRItems - 1; row++)
			{
				var range = ws.Range(ws.Cell(row, 1).Address, ws.Cell(row, 1).Address);
				range.Style.Font.FontSize = 11;
				range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
				range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
				range.Style.Font.Bold = false;
			}

			// Add the Border to DataGrid Cells from AppStyle.xaml Resource
			var gridLineBrush = (Color)FindResource("DataGridCellBorderBrush");

			// Converts the WPF color through its hex string so sheet borders match the DataGrid
			// border brush; FindResource throws if the key is missing, which ends the report in
			// the caller's catch.
			var gridXlColor = XLColor.FromHtml(gridLineBrush.ToString());

			// Tabelleneinträge formatieren
			var dgRange = ws.Range(ws.Cell(intRItems, 1).Address, ws.Cell(intRows + intRItems, (intMultiples * intCols) + 1).Address);
			// dgRange covers row 6 through row regData.Count + 6 and columns 1 to 3, e.g. 3 items
			// give rows 6 to 9. That is the title row plus every data row, all with thin borders
			// in the grid color.
			dgRange.Style.Font.FontSize = 10;
			dgRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
			dgRange.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			dgRange.Style.Border.LeftBorderColor = gridXlColor;
			dgRange.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			dgRange.Style.Border.RightBorderColor = gridXlColor;
			dgRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			dgRange.Style.Border.InsideBorderColor = gridXlColor;
			dgRange.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			dgRange.Style.Border.TopBorderColor = gridXlColor;
			dgRange.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			dgRange.Style.Border.BottomBorderColor = gridXlColor;

			// Tabellen ohne Überschriften formatieren
			var t1Range = ws.Range(ws.Cell(intRItems, intMultiples + 1).Address, ws.Cell(intRItems, (intMultiples * intCols) + 2).Address);
			// t1Range is row 6, columns 2 to 4 ((1*2)+2), so the "Value" title is centered while
			// "Key" in column 1 stays left-aligned via t0Range.
			t1Range.Style.Font.FontSize = 10;
			t1Range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
			t1Range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

			// t0Range is column 1 from the title row to the last data row, keeping keys and labels
			// left-aligned.
			var t0Range = ws.Range(ws.Cell(intRItems, 1).Address, ws.Cell(intRows + intRItems, 1).Address);
			t0Range.Style.Font.FontSize = 10;
			t0Range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			t0Range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

			// Header block: organization name from the Facade, the print time formatted dd.MM.yyyy
			// HH:mm, and two fixed title lines.
			ws.Cell(1, 1).Value = Facade.Instance.GetOrganisationName();
			ws.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			ws.Cell(3, 1).Value = "Bericht";
			ws.Cell(4, 1).Value = "SyncService settings from local registry";

			ws.Cell(intRItems, 1).Value = "Key";
			ws.Cell(intRItems, 2).Value = "Value";

			// Data rows begin one below the Key/Value title row, at row 7.
			int i = intRItems + 1;

			foreach (SyncRegItem item in regData)
			{
				// Items with a null value are written as a label in column 1, indented by five
				// spaces and ending in a colon, with column 2 left empty. Other items put the key
				// in column 1 and the value in column 2.
				if (item.value == null)
				{
					ws.Cell(i, 1).Value = "     " + item.key + ":";
				}
				else
				{
					ws.Cell(i, 1).Value = item.key;
					ws.Cell(i, 2).Value = item.value;
				}

				i = i + 1;
			}

			// Writes the workbook to the chosen path; the path is returned so a caller that passed
			// null learns the temp name.
			workbook.SaveAs(filename);

			return (filename);
		}

		/// <summary>
		/// Builds the report rows in four groups. Each group starts with a one-argument
		/// SyncRegItem, followed by AddRegValue calls with registry value names. The order of the
		/// Add and AddRegValue calls is the order RegDataReport writes rows in.
		/// </summary>
		private List<SyncRegItem> GetSyncRegData()
		{
			List<SyncRegItem> mData = new List<SyncRegItem>();


			mData.Add(new SyncRegItem("Algemain"));

			AddRegValue("serviceConnectionstring", ref mData);
			AddRegValue("myServiceIntervall", ref mData);
			AddRegValue("myDeleteLog", ref mData);
			AddRegValue("myNumDeleteLogDays", ref mData);
			AddRegValue("myMonday", ref mData);
			AddRegValue("myTuesday", ref mData);
			AddRegValue("myWednesday", ref mData);
			AddRegValue("myThursday", ref mData);
			AddRegValue("myFriday", ref mData);
			AddRegValue("mySaturday", ref mData);
			AddRegValue("mySunday", ref mData);
			AddRegValue("myTF1From", ref mData);
			AddRegValue("myTF2From", ref mData);
			AddRegValue("myTF1To", ref mData);
			AddRegValue("myTF2To", ref mData);
			AddRegValue("LastCheckEWS", ref mData);
			AddRegValue("LastCheckSMTP", ref mData);
			AddRegValue("serviceSyncState", ref mData);
			AddRegValue("serviceINFLog", ref mData);
			AddRegValue("serviceDEBUGLog", ref mData);
			AddRegValue("logoPath", ref mData);

			// Second group: SMTP and mail sender values, including the send-as, CC and web access
			// link settings handled by the click handlers above.
			mData.Add(new SyncRegItem("SMTP"));
			AddRegValue("m365userID", ref mData);
			AddRegValue("m365Pass", ref mData);
			AddRegValue("myCredentialsUserName", ref mData);
			AddRegValue("myCredentialsPassword", ref mData);
			AddRegValue("isSMTPChecked365", ref mData);
			AddRegValue("mySMTPsrvName", ref mData);
			AddRegValue("mySMTPsrvPortSSL", ref mData);
			AddRegValue("mySMTPsrvPort", ref mData);
			AddRegValue("mySMTPsrvAuth", ref mData);
			AddRegValue("msgDefaultSenderMail", ref mData);
			AddRegValue("msgDefaultSenderName", ref mData);
			AddRegValue("mySMTPTrustedDomain", ref mData);
			AddRegValue("bodyColor", ref mData);
			AddRegValue("mySMTPSynchronizeEmails", ref mData);
			AddRegValue("mySMTPsrvEnableSSL", ref mData);
			AddRegValue("logSmtpInf", ref mData);
			AddRegValue("logSmtpDeb", ref mData);

			AddRegValue("msgSendAs", ref mData);
			AddRegValue("msgSenderAsCC", ref mData);
			AddRegValue("mySMTPLinkToWebAccess", ref mData);
			AddRegValue("mySMTPStringToWebAccess", ref mData);


			// Third group: reminder values for birthdays and anniversaries, with one anniversary
			// flag per five-year step from 5 to 50.
			mData.Add(new SyncRegItem("Reminder"));

			AddRegValue("MonitoringEnabled", ref mData);
			AddRegValue("BirthdayEnabled", ref mData);
			AddRegValue("BirthdayAL", ref mData);
			AddRegValue("BirthdayMail", ref mData);
			AddRegValue("BirthdayMailRecipients", ref mData);
			AddRegValue("BirthdayDaysBefore", ref mData);
			AddRegValue("AnniversaryEnabled", ref mData);
			AddRegValue("Anniversary5Years", ref mData);
			AddRegValue("Anniversary10Years", ref mData);
			AddRegValue("Anniversary15Years", ref mData);
			AddRegValue("Anniversary20Years", ref mData);
			AddRegValue("Anniversary25Years", ref mData);
			AddRegValue("Anniversary30Years", ref mData);
			AddRegValue("Anniversary35Years", ref mData);
			AddRegValue("Anniversary40Years", ref mData);
			AddRegValue("Anniversary45Years", ref mData);
			AddRegValue("Anniversary50Years", ref mData);
			AddRegValue("AnniversaryAL", ref mData);
			AddRegValue("AnniversaryMail", ref mData);
			AddRegValue("AnniversaryMailRecipients", ref mData);
			AddRegValue("AnniversaryDaysBefore", ref mData);

			// Fourth group: EWS values, covering server, credentials, out-of-office, time ranges,
			// sync scope, birthdays, proxy and all-day events.
			mData.Add(new SyncRegItem("EWS"));


			AddRegValue("ewsServer", ref mData);
			AddRegValue("ewsServerVersion", ref mData);
			AddRegValue("exwExtServer", ref mData);
			AddRegValue("ewsSyncPublicFolders", ref mData);
			AddRegValue("ewsUserName", ref mData);
			AddRegValue("ewsPassWord", ref mData);
			AddRegValue("isChecked365", ref mData);

			AddRegValue("ewsDomain", ref mData);
			AddRegValue("ewsPrimaryDC", ref mData);

			AddRegValue("ewsLoggingInformations", ref mData);
			AddRegValue("ewsLoggingDebug", ref mData);

			AddRegValue("oofEnabled", ref mData);
			AddRegValue("oofAutoDeactivation", ref mData);
			AddRegValue("oofInternalMessage", ref mData);
			AddRegValue("oofExternalMessage", ref mData);
			AddRegValue("oofExternalMode", ref mData);

			AddRegValue("morningFrom", ref mData);
			AddRegValue("morningTo", ref mData);
			AddRegValue("afternoonFrom", ref mData);
			AddRegValue("afternoonTo", ref mData);
			AddRegValue("ewsHideSickness", ref mData);
			AddRegValue("ewsHideAllEntries", ref mData);
			AddRegValue("ewsSyncDeputy", ref mData);
			AddRegValue("ewsSyncPersonal", ref mData);
			AddRegValue("ewsSyncTeamLeader", ref mData);
			AddRegValue("ewsSyncAllTeamLeader", ref mData);
			AddRegValue("ewsSyncTeamLeaderOwnUnit", ref mData);
			AddRegValue("ewsSyncFirstTeamLeader", ref mData);
			AddRegValue("ewsReminder", ref mData);
			AddRegValue("ewsReminderMinutes", ref mData);
			AddRegValue("ewsImpersonationPrivateFolder", ref mData);
			AddRegValue("ewsSynchronizePlannedEntries", ref mData);

			AddRegValue("ewsBirthdayTool", ref mData);
			AddRegValue("ewsSynchronizeBirthdays", ref mData);
			AddRegValue("ewsSyncBirthAllLeader", ref mData);
			AddRegValue("ewsSyncBirthFirtLeader", ref mData);
			AddRegValue("ewsSyncBirthOwnOrgUnitLeader", ref mData);

			AddRegValue("ewsSynchronizeBirthdaysPrivate", ref mData);
			AddRegValue("ewsSynchronizeBirthdaysPublic", ref mData);

			AddRegValue("ewsBirthdayReminder", ref mData);
			AddRegValue("ewsBirthdayReminderMinutes", ref mData);

			AddRegValue("ewsProxyServer", ref mData);
			AddRegValue("ewsProxyUser", ref mData);
			AddRegValue("ewsProxyPWD", ref mData);
			AddRegValue("ewsProxy", ref mData);

			AddRegValue("ewsAllDayEvent", ref mData);
			AddRegValue("ewsAllDayEventFrom", ref mData);
			AddRegValue("ewsAllDayEventTo", ref mData);


			return mData;
		}


		/// <summary>
		/// Writes the file in two saves. The first writes an XML declaration and an empty Database
		/// root, replacing any existing file. The second adds a ConnectionString element holding
		/// the encrypted text.
		/// </summary>
		public void SaveSqlConnection(string newConnection)
		{
			// CommonApplicationData is machine-wide, not per user. This path is fixed under the
			// EvroLorSyncService folder.
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvroLor Solutions", "EvroLorSyncService", "SqlConnection.xml");
			// The folder must exist before XmlDocument.Save, which does not create directories.
			string directory = System.IO.Path.GetDirectoryName(path);
			if (!System.IO.Directory.Exists(directory))
				System.IO.Directory.CreateDirectory(directory);

			// create emtpy xml file to make later definition easier
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			var declaration = document.CreateXmlDeclaration("1.0", "utf-8", null);
			document.AppendChild(declaration);
			document.AppendChild(document.CreateElement("Database"));
			document.Save(path);

			System.Xml.XmlElement root = document.DocumentElement;
			Cryptor cryptor = new Cryptor();

			// If encryption or appending fails, only a console line is written, and the save below
			// still runs, leaving the file with an empty Database element.
			try
			{
				System.Xml.XmlElement connectionString = document.CreateElement("ConnectionString");
				connectionString.InnerText = cryptor.Encrypt(newConnection);
				root.AppendChild(connectionString);
			}
			catch (Exception)
			{
				Console.WriteLine("ERROR: saving ConnectionString");
			}

			// Second save, writing the root together with the encrypted ConnectionString child.
			document.Save(path);
		}
	}
}
