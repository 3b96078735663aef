/*
 * Part of the main ribbon window that handles start-up and session work. It builds the UI-language
 * list from XML files in the Resources folder beside the executable and binds the chosen file to
 * the "ResourceLanguage" data provider. It writes the connection string and user settings to XML
 * files, and copies rights and global parameters from Facade.Instance into window fields and
 * GlobalCache. SetAllTabs switches the ribbon between the logged-in view and the login view. A
 * BackgroundWorker's DoWork, ProgressChanged and RunWorkerCompleted handlers share the
 * isBgGetPublicFoldersCancel flag while they gather Exchange calendar folders into
 * ExchangePublicFolders and report progress through PublicFoldersStatusChanged.
 */
using EvroLor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Property;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Services;
using QuavaTor.Themes;
using Microsoft.Exchange.WebServices.Data;
using NFCSharp;
using Stimulsoft.Report;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Common.Core;
using QuavaTor.ZEDialoge;

namespace QuavaTor
{
      /// <summary>
      /// The Mainwindow of the QuavaTor programm
      /// </summary>
      public partial class MainWindow : RibbonWindow
      {
        /// <summary>
        /// Rebuilds clientSprachen: entry 0 is a "use system language" item, followed by one item
        /// per *.xml file in the Resources folder, each tagged with a LanguageTag holding the
        /// file's LCID attribute and full path. A file whose name without extension equals
        /// UserSettings.UILanguage is applied at once, and its position is stored in
        /// selektierteSprache.
        /// </summary>
        private void LoadResources()
        {
            int num = 0;
            this.clientSprachen.Clear();
            ComboBoxItem comboBoxItem1 = new ComboBoxItem();
            comboBoxItem1.Content = SuiteI18N.Res("TxtUseSystemLanguage");
            this.clientSprachen.Add(comboBoxItem1);
            bool flag = false;
            int lcid = CultureInfo.CurrentUICulture.LCID;
            LanguageTag languageTag1 = new LanguageTag();
            LanguageTag languageTag2 = new LanguageTag();
            // If the Resources folder is missing, the method returns early, leaving only the
            // system-language item with no tag and selektierteSprache unchanged.
            string str = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            DirectoryInfo directoryInfo = new DirectoryInfo(str);
            if (!directoryInfo.Exists)
              return;
            int index = 0;
            foreach (FileInfo file in directoryInfo.GetFiles("*.xml"))
            {
              string path = Path.Combine(str, file.Name);
              XmlDocument xmlDocument = new XmlDocument();
              xmlDocument.Load(path);
              XmlElement documentElement = xmlDocument.DocumentElement;
              // Each root element needs a decimal LCID attribute; if it is missing,
              // SelectSingleNode returns null and reading Value throws, and an LCID unknown to
              // CultureInfo also throws, ending the loop.
              int int32 = Convert.ToInt32(documentElement.SelectSingleNode("@LCID").Value, 10);
              string displayName = new CultureInfo(int32).DisplayName;
              ComboBoxItem comboBoxItem2 = new ComboBoxItem();
              string str1 = "";
              // The optional Name attribute is appended after the culture's display name, so a
              // file with Name "Custom" shows as the display name followed by " Custom".
              XmlNode xmlNode = documentElement.SelectSingleNode("@Name");
              if (xmlNode != null)
                str1 = " " + xmlNode.Value;
              comboBoxItem2.Content = displayName + str1;
              LanguageTag languageTag3 = new LanguageTag();
              languageTag3.LCID = int32;
              languageTag3.sPath = path;
              comboBoxItem2.Tag = languageTag3;
              this.clientSprachen.Add(comboBoxItem2);
              if (lcid == int32)
              {
                languageTag1.LCID = int32;
                languageTag1.sPath = path;
                flag = true;
              }
              if (GlobalConstants.DEFAULT_LANGUAGE_LCDI == int32)
              {
                languageTag2.LCID = int32;
                languageTag2.sPath = path;
              }
              // The saved choice is matched by file name, while SelectLanguage stores a culture
              // name such as "de-DE" into UILanguage, so a file is found again only if it is named
              // after its culture.
              if (Path.GetFileNameWithoutExtension(file.Name) == UserSettings.UILanguage)
              {
                num = index;
                // SelectLanguage rewrites UserSettings.UILanguage, so later files in the loop are
                // compared against the newly selected culture name.
                if (File.Exists(languageTag3.sPath))
                  this.SelectLanguage(languageTag3);
              }
              ++index;
            }
            // Entry 0 points to the file for the current UI culture, else to the file with
            // GlobalConstants.DEFAULT_LANGUAGE_LCDI; if neither exists, it keeps an empty
            // LanguageTag.
            if (flag)
              this.clientSprachen[0].Tag = languageTag1;
            else
              this.clientSprachen[0].Tag = languageTag2;
            // The +1 turns a file index into a clientSprachen position by skipping the
            // system-language item; for example, the third file (index 2) gives 3. If no file
            // matched, num stays 0 and the selection becomes 1, the first file.
            this.selektierteSprache = num + 1;
        }

        /// <summary>
        /// Points the "ResourceLanguage" XmlDataProvider at the file, also loads the document into
        /// it, and refreshes it so bindings pick up the new texts; the LCID goes through
        /// CultureInfo so UserSettings gets the matching culture name and LCID.
        /// </summary>
        internal void SelectLanguage(LanguageTag tag)
        {
          string sPath = tag.sPath;
          XmlDataProvider resource = (XmlDataProvider) this.FindResource("ResourceLanguage");
          // The path must be absolute, as LoadResources builds it; UriKind.Absolute makes a
          // relative path throw UriFormatException.
          resource.Source = new Uri(sPath, UriKind.Absolute);
          XmlDocument xmlDocument = new XmlDocument();
          xmlDocument.Load(sPath);
          resource.Document = xmlDocument;
          resource.Refresh();
          CultureInfo cultureInfo = new CultureInfo(tag.LCID);
          UserSettings.UILanguage = cultureInfo.Name;
          UserSettings.LCID = cultureInfo.LCID;
        }

        /// <summary>
        /// Writes the connection string, passed through Cryptor.Encrypt, as
        /// Database/ConnectionString into SqlConnection.xml, replacing any earlier content. A file
        /// of that name beside the executable takes precedence; otherwise the one under the user's
        /// ApplicationData folder is used, and its directory is created if needed.
        /// </summary>
        public void SaveSqlConnection(string newConnection)
        {
          string path2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "SqlConnection.xml");
          string path1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlConnection.xml");
          if (File.Exists(path1))
            path2 = path1;
          string directoryName = Path.GetDirectoryName(path2);
          if (!Directory.Exists(directoryName))
            Directory.CreateDirectory(directoryName);
          XmlDocument xmlDocument = new XmlDocument();
          XmlDeclaration declaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
          xmlDocument.AppendChild(declaration);
          xmlDocument.AppendChild(xmlDocument.CreateElement("Database"));
          // This first Save writes an empty Database root, so if encryption fails the file still
          // ends up overwritten without a ConnectionString element.
          xmlDocument.Save(path2);
          XmlElement documentElement = xmlDocument.DocumentElement;
          Cryptor cryptor = new Cryptor();
          try
          {
            XmlElement element = xmlDocument.CreateElement("ConnectionString");
            element.InnerText = cryptor.Encrypt(newConnection);
            documentElement.AppendChild(element);
          }
          catch (Exception ex)
          {
            // The failure only goes to the console; the second Save below still runs.
            Console.WriteLine("ERROR: saving ConnectionString");
          }
          xmlDocument.Save(path2);
        }

        /// <summary>
        /// Applies the theme held in actualTheme through ThemeManager; any exception is logged
        /// instead of being raised to the caller.
        /// </summary>
        public void LoadTheme()
        {
            AppLogManager.Info("LoadTheme IN");
            try
            {
                ThemeManager.GetTheme(this.actualTheme);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            AppLogManager.Info("LoadTheme OUT");
        }

        /// <summary>
        /// Rebuilds UserSettings.xml under ApplicationData from scratch, one element per setting,
        /// with flags written as "1" or "0". The login name depends on the mode: it is empty for
        /// Windows login, and in ID mode it is the selected user's ID or the stored LoginUserID
        /// when nothing is selected. In other cases it is the combo box text. The password goes
        /// through Cryptor.Encrypt except in Windows-login mode, where it is left empty.
        /// </summary>
        public void SaveSettings()
        {
          string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "UserSettings.xml");
          XmlDocument xmlDocument = new XmlDocument();
          XmlDeclaration declaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
          xmlDocument.AppendChild(declaration);
          xmlDocument.AppendChild(xmlDocument.CreateElement("Settings"));
          if (!File.Exists(path))
          {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
          }
          // This first Save leaves an empty Settings root on disk; the filled document is saved
          // again at the end.
          xmlDocument.Save(path);
          XmlElement documentElement = xmlDocument.DocumentElement;
          try
          {
            XmlElement element = xmlDocument.CreateElement("Language");
            element.InnerText = this.LCID.ToString();
            documentElement.AppendChild(element);
          }
          catch (Exception ex)
          {
            Console.WriteLine("ERROR: saving language settings");
          }
          Cryptor cryptor = new Cryptor();
          try
          {
            XmlElement element = xmlDocument.CreateElement("AutoLogin");
            // AutoLogin is stored as "1" only when there is a way to log in: a non-empty password
            // or Windows login. For example, AutoLogin on with an empty password and no Windows
            // login gives "0".
            if (UserSettings.AutoLogin && (UserSettings.LoginPassword != string.Empty || UserSettings.LoginAsWindowsUser))
              element.InnerText = "1";
            else
              element.InnerText = "0";
            documentElement.AppendChild(element);
            XmlElement xmlElement1 = xmlDocument.CreateElement("LoginAsWindowsUser");
            if (UserSettings.LoginAsWindowsUser)
              xmlElement1.InnerText = "1";
            else
              xmlElement1.InnerText = "0";
            documentElement.AppendChild(xmlElement1);
            XmlElement xmlElement2 = xmlDocument.CreateElement("LoginWithUserID");
            if (UserSettings.LoginWithUserID)
              xmlElement2.InnerText = "1";
            else
              xmlElement2.InnerText = "0";
            documentElement.AppendChild(xmlElement2);
            XmlElement xmlElement3 = xmlDocument.CreateElement("LoginUserName");
            xmlElement3.InnerText = string.Empty;
            if (!UserSettings.LoginAsWindowsUser)
            {
              if (UserSettings.LoginWithUserID)
              {
                if (this.tabAnmeldung.comboUser.SelectedItem != null)
                  xmlElement3.InnerText = ((User) this.tabAnmeldung.comboUser.SelectedItem).ID.ToString();
                else
                  xmlElement3.InnerText = UserSettings.LoginUserID.ToString();
              }
              else
                xmlElement3.InnerText = this.tabAnmeldung.comboUser.Text;
            }
            documentElement.AppendChild(xmlElement3);
            XmlElement xmlElement4 = xmlDocument.CreateElement("LoginPassword");
            if (!UserSettings.LoginAsWindowsUser)
              xmlElement4.InnerText = cryptor.Encrypt(UserSettings.LoginPassword);
            else
              xmlElement4.InnerText = "";
            documentElement.AppendChild(xmlElement4);
            XmlElement xmlElement5 = xmlDocument.CreateElement("UILanguage");
            xmlElement5.InnerText = UserSettings.UILanguage.ToStringOrDefault();
            documentElement.AppendChild(xmlElement5);
            XmlElement xmlElement6 = xmlDocument.CreateElement("bearbeitenSprache");
            xmlElement6.InnerText = UserSettings.bearbeitenSprache.ToStringOrDefault();
            documentElement.AppendChild(xmlElement6);
            XmlElement xmlElement7 = xmlDocument.CreateElement("onloneEditLanguagWnd");
            xmlElement7.InnerText = UserSettings.onloneEditLanguagWnd.ToStringOrDefault();
            documentElement.AppendChild(xmlElement7);
            XmlElement xmlElement8 = xmlDocument.CreateElement("optionSwitchValue");
            xmlElement8.InnerText = UserSettings.optionSwitchValue.ToStringOrDefault();
            documentElement.AppendChild(xmlElement8);
            XmlElement xmlElement9 = xmlDocument.CreateElement("ClientSettingsProvider");
            xmlElement9.InnerText = UserSettings.ClientSettingsProvider.ToStringOrDefault();
            documentElement.AppendChild(xmlElement9);
          }
          catch (Exception ex)
          {
          }
          // An exception while building the elements is swallowed, so the file is saved with
          // whichever elements were appended before it.
          xmlDocument.Save(path);
          // LoadUserSettings runs only when UILanguage is still null after saving.
          if (UserSettings.UILanguage != null)
            return;
          this.LoadUserSettings();
        }

      /// <summary>
      /// Edit-mode controls stay collapsed unless li is set and its LoggedUser has ID 0.
      /// </summary>
      public void InitialeSichtbarkeit()
        {
          this.editiermodusVisibility = Visibility.Collapsed;
          if (this.li == null || this.li.LoggedUser.ID != 0L)
            return;
          this.editiermodusVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Only the exact string "1" in the GlobalSchichtenAktiv global parameter switches the
        /// shift module on in GlobalCache; any other value, including null or empty, switches it
        /// off.
        /// </summary>
        public void SetGlobalParameters()
        {
          Facade instance = Facade.Instance;
          if (instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobalSchichtenAktiv.Description(), true) == "1")
          {
            GlobalCache.Instance.IsSchichtenModulAktiv = true;
          }
          else
          {
            GlobalCache.Instance.IsSchichtenModulAktiv = false;
          }
        }

        /// <summary>
        /// The user counts as logged in only when li, its LoggedUser and the connected flag are all
        /// set.
        /// </summary>
        public bool IsLoggedIn()
        {
            return this.li != null
                    && this.li.LoggedUser != null
                    && this.connected;
        }

        /// <summary>
        /// Raises PropertyChanged for bindings on this window; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if ((object) this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Caches the logged user's rights from Facade.Instance in the may* fields, so later checks
        /// and bindings read fields instead of calling the facade again.
        /// </summary>
        public void CheckLoggedUserUIRights()
        {
            AppLogManager.Info("CheckLoggedUserUIRights OUT ");
            this.mayAdmUsers = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_USERS);
            this.mayAdmEntryTypes = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_ENTRYTYPES);
            this.mayAdmProjects = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_PROJECTS);
            // Month closing also requires time recording to be active in GlobalCache, not only the
            // right itself.
            this.mayMonatAbschlissen = Facade.Instance.Hat_ZE_Recht("ZE_MONATABSCHLUSS_CANN") && GlobalCache.Instance.zeAktiv;
            this.mayAdmDateLists = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_DATE_LISTS);
            this.mayAdmGS = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_GLOBALLOGICALUNIT);
            this.mayAdmZEGS = Facade.Instance.HatRecht(UM4Right.ZE_VIEW_ALLSTAFF_ADMINISTRATE_ORGUNIT);
            this.mayPrintReports = Facade.Instance.HatRecht(UM4Right.PRINT_REPORTS);
            this.mayReportPlanung = Facade.Instance.HatRecht(UM4Right.PLANUNG_REPORTS);
            this.mayAdmLicenses = Facade.Instance.HatRecht(UM4Right.ADMINISTRATE_LICENCES);
            this.mayFilterUsing = Facade.Instance.HatRecht(UM4Right.FILTER_USING);
            this.mayCardIdAdd = Facade.Instance.HatRecht(UM4Right.CARDID_ADD);
            // True for user administrators or for anyone listed as leader or assistant of a unit
            // with a non-zero ID; zero entries in those lists are ignored.
            this.isAdminOrLeaderOrAssistant = this.mayAdmUsers || GlobalCache.Instance.LoggedUserIsLeaderInUnitIds.Any(element => element != 0) || GlobalCache.Instance.LoggedUserIsAssistentInUnitIds.Any(element => element != 0);
            this.CanAdministrate = this.mayAdmUsers;
            this.tabAbteilungenRessourcen.CanEditGS = this.mayAdmGS;
            AppLogManager.Info("CheckLoggedUserUIRights OUT ");
        }

        /// <summary>
        /// Switches the window by state code. Code 1 shows the ribbon and logo for a logged-in user
        /// and opens the tab chosen in ersteDialog. Code 2 hides them and shows the login tab, and
        /// code 7 only disables logout and clears the status text. Any other value does nothing.
        /// </summary>
        public void SetAllTabs(int optionForSetTabs)
        {
            switch (optionForSetTabs)
            {
                case 1:
                    AppLogManager.Info("SetAllTabs 1");
                    // Rights are refreshed first because CanAdministrate, set there, decides below
                    // whether old logs are deleted.
                    this.CheckLoggedUserUIRights();
                    TransitionToKundenLogo();
                    if (this.ersteDialog.SelectedErsteDialog.Equals(ErsteDialog.UM))
                    {
                        this.RibbonMenu.SelectedItem = this.RTabUrlaubsManager;
                        // TabSelect is skipped when the tab is already visible.
                        if (this.TabUM != null && !this.TabUM.IsVisible)
                            this.TabSelect(this.TabUM);
                    }
                    else if (this.ersteDialog.SelectedErsteDialog.Equals(ErsteDialog.AbteilungRessources))
                    {
                        this.RibbonMenu.SelectedItem = this.RTabPersonalPlanung;
                        // The departments tab is loaded before it is selected, and only when it is
                        // not already visible.
                        if (this.TabAbteilungenRessourcen != null && !this.TabAbteilungenRessourcen.IsVisible)
                        {
                            this.tabAbteilungenRessourcen.TabAbteilungenRessourcenLoaded();
                            this.TabSelect(this.TabAbteilungenRessourcen);
                        }
                    }
                    this.RibbonMenu.Visibility = Visibility.Visible;
                    this.PanelForLogo.Visibility = Visibility.Visible;
                    this.SetKundenLogo();
                    // Only users with user-administration rights trigger
                    // AppLogManager.DeleteLogsWithSuite.
                    if (this.CanAdministrate)
                    {
                        AppLogManager.DeleteLogsWithSuite();
                        break;
                    }
                    break;
                case 2:
                    AppLogManager.Info("SetAllTabs 2");
                    this.RibbonMenu.Visibility = Visibility.Hidden;
                    this.PanelForLogo.Visibility = Visibility.Hidden;
                    this.MenuLogout.IsEnabled = false;
                    this.TabSelect(this.TabQuavaTorLogin);
                    this.txtStatusMessage.Text = string.Empty;
                    break;
                case 7:
                    AppLogManager.Info("SetAllTabs 7");
                    this.MenuLogout.IsEnabled = false;
                    this.txtStatusMessage.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Saves the customer logo file named by the Kundenlogo_Pfad parameter to the facade as
        /// image bytes. This happens only while APPLICATION_CUSTOMERLOGO_CONVERTET_VERSION does not
        /// parse as an unsigned number and the Kundenlogo parameter is not "0". A missing file ends
        /// the method silently.
        /// </summary>
        private static void TransitionToKundenLogo()
        {
            ulong result;
            bool flag = ulong.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.APPLICATION_CUSTOMERLOGO_CONVERTET_VERSION.Description(), true), out result);
            if (!flag && Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Kundenlogo.Description(), true) != "0")
            {
                var logoPath = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Kundenlogo_Pfad.Description(), true);
                if (!File.Exists(logoPath))
                    return;

                // Files whose extension contains "png" are used as they are, and others go through
                // FileUtil.ResizePhotoToTemp; an empty or whitespace result skips saving.
                var convertedPath = Path.GetExtension(logoPath).Contains("png") ? logoPath : FileUtil.ResizePhotoToTemp(logoPath);
                if (!string.IsNullOrWhiteSpace(convertedPath))
                {
                    var logoData = new LargeData();
                    logoData.data = FileUtil.ImageToBytes(convertedPath);
                    Facade.Instance.KundenLogoSpeichern(logoData);
                }
            }
        }

        /// <summary>
        /// Enables the time-recording tab and the shift group from the current settings on every
        /// call, then runs a one-time step guarded by the ZEAktivierung_ausgeführt parameter. Once
        /// that parameter reads "1", everything after the enabling is skipped.
        /// </summary>
        public void ZEAktivierungInit()
        {
            this.RTabZeiterfassung.IsEnabled = Facade.Instance.IsZeiterfassungAktiviert();
            this.RGroupSchichten.IsEnabled = GlobalCache.Instance.zeAktiv;
            string globalParameter = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ZEAktivierung_ausgeführt.Description(), true);
            if (!(globalParameter == null || globalParameter.Equals(string.Empty)) && globalParameter.Equals("1"))
                return;
            AppLogManager.Info("ZEAktivierungInit IN");
            bool zeAktiv = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktiv;
            DateTimeOffset? nullable;
            // Per-user settings are changed only when time recording is globally active and has a
            // start date.
            if (zeAktiv)
            {
                nullable = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktivSeit;
                if (nullable.HasValue)
                    this.ZEAktivierungAlleMitarbeiterAendern(zeAktiv, nullable);
            }
            // The marker is written even when no user was changed, so later calls skip this step.
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.ZEAktivierung_ausgeführt.Description(), "1");
            AppLogManager.Info("ZEAktivierungInit OUT");
        }

        /// <summary>
        /// For each login user, loads their employee settings. If they are not active or have no
        /// activation date, both values are overwritten with the global ones; users already active
        /// with a date keep theirs. Settings are saved for every user, whether changed or not.
        /// </summary>
        private void ZEAktivierungAlleMitarbeiterAendern(
          bool ZEAktiv,
          DateTimeOffset? ZEAktivSeit)
        {
            AppLogManager.Info("Einstellung für die Aktivierung für alle Mitarbeiter wird initialisiert ...");
            List<User> loginUsers = Facade.Instance.GetLoginUsers();
            foreach (User x in loginUsers)
            {
                Mitarbeiter ma = new Mitarbeiter(x);
                MitarbeiterEinstellungen einstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungen(ma.ID);
                if (!einstellungen.ZeiterfassungAktiv || !einstellungen.ZeiterfassungAktivSeit.HasValue)
                {
                    einstellungen.ZeiterfassungAktiv = ZEAktiv;
                    einstellungen.ZeiterfassungAktivSeit = ZEAktivSeit;
                }
                Facade.Instance.MitarbeiterEinstellungenSpeichern(einstellungen, ma);
            }
            AppLogManager.Info("... Einstellung für die Aktivierung für " + loginUsers.Count<User>() + " Mitarbeiter wurde initialisiert");
        }

        /// <summary>
        /// load the settings from QuavaTor/SQLSCS/backend databae to the GlobalCache 
        /// </summary>
        public void fillGlobalCache()
        {
            AppLogManager.Info("Instance.FillGlobalCache START");
            Facade.Instance.GetGlobalCache();
            Facade.Instance.FillGlobalCache();
        }

        /// <summary>
        /// Runs when the worker ends: drops the worker reference and reports 0 if the cancel flag
        /// is set or 100 otherwise.
        /// </summary>
        public void bgGetPublicFolders_RunWorkerCompleted(
  object sender,
  RunWorkerCompletedEventArgs e)
        {
            this.bgGetPublicFolders = null;
            if (this.isBgGetPublicFoldersCancel)
            {
                this.RaiseEventPublicFoldersStatusChanged(0);
            }
            else
            {
                this.RaiseEventPublicFoldersStatusChanged(100);
            }
        }

        public void bgGetPublicFolders_ProgressChanged(
          object sender,
          ProgressChangedEventArgs e)
        {
            // A progress value of -1 is not forwarded to PublicFoldersStatusChanged.
            if (e.ProgressPercentage == -1)
                return;
            this.RaiseEventPublicFoldersStatusChanged(e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the worker thread. It walks every folder under the Exchange public folders root
        /// recursively, keeps those with folder class "IPF.Appointment", and assigns them to
        /// ExchangePublicFolders at the end. Any exception while talking to Exchange empties the
        /// result. The cancel flag is checked once per item in both loops and ends the loop it is
        /// in.
        /// </summary>
        public void bgGetPublicFolders_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ExchangePublicFolders.Clear();
            // Without an EWS service built from the global parameters, the method returns with
            // ExchangePublicFolders already cleared.
            this._exService = VariousServices.InitEWSServiceWithGlobalParameter();
            if (this._exService == null)
                return;
            ExchangeFolderList exchangeFolderList1 = new ExchangeFolderList();
            try
            {
                ExchangeFolderList exchangeFolderList2 = new ExchangeFolderList();
                // A page size of int.MaxValue asks for all child folders in a single request.
                FolderView view = new FolderView(int.MaxValue);
                FindFoldersResults folders = this._exService.FindFolders(WellKnownFolderName.PublicFoldersRoot, view);
                int num1 = 0;
                if (folders.TotalCount > 0)
                    (sender as BackgroundWorker).ReportProgress(0);
                int num2;
                foreach (Microsoft.Exchange.WebServices.Data.Folder folder in folders)
                {
                    if (this.isBgGetPublicFoldersCancel)
                    {
                        this.ExchangePublicFolders.Clear();
                        break;
                    }
                    exchangeFolderList2.AddRange(MainWindow.GetPublicSubFolders(this._exService, folder));
                    // The percentage is taken before the counter is incremented, so it counts
                    // folders finished before this one. With 4 top-level folders the reports are
                    // 0, 25, 50 and 75, and the completion handler sends 100. Decimal rounding is
                    // to even, so 12.5 becomes 12.
                    num2 = (int)Math.Round(Decimal.Multiply(Decimal.Divide(new Decimal(num1), new Decimal(folders.TotalCount)), new Decimal(100)), 0);
                    (sender as BackgroundWorker).ReportProgress(num2);
                    ++num1;
                }
                foreach (Microsoft.Exchange.WebServices.Data.Folder folder in exchangeFolderList2)
                {
                    if (this.isBgGetPublicFoldersCancel)
                    {
                        this.ExchangePublicFolders.Clear();
                        break;
                    }
                    // "IPF.Appointment" is the Exchange folder class for calendar folders; folders
                    // of other classes are dropped.
                    if (folder.FolderClass == "IPF.Appointment")
                        exchangeFolderList1.Add(folder);
                }
            }
            catch
            {
                exchangeFolderList1.Clear();
            }
            this.ExchangePublicFolders = exchangeFolderList1;
        }

        /// <summary>
        /// Returns the folder followed by all its descendants in depth-first order, calling
        /// FindFolders on each folder and recursing into each child. With a null service only the
        /// folder itself is returned. If FindFolders fails, the list holds just that folder, so one
        /// failed lookup drops a subtree without stopping the whole walk.
        /// </summary>
        public static List<Microsoft.Exchange.WebServices.Data.Folder> GetPublicSubFolders(
          ExchangeService service,
          Microsoft.Exchange.WebServices.Data.Folder folder)
        {
            List<Microsoft.Exchange.WebServices.Data.Folder> folderList = new List<Microsoft.Exchange.WebServices.Data.Folder>();
            try
            {
                folderList.Add(folder);
                if (service != null)
                {
                    FindFoldersResults folders = service.FindFolders(folder.Id, new FolderView(int.MaxValue));
                    folderList.AddRange(folders.SelectMany<Microsoft.Exchange.WebServices.Data.Folder, Microsoft.Exchange.WebServices.Data.Folder>(x => MainWindow.GetPublicSubFolders(service, x)));
                }
            }
            catch
            {
            }
            return folderList;
        }

        /// <summary>
        /// Passes the percentage, boxed, as the sender argument with null event args, so handlers
        /// read the value from sender.
        /// </summary>
        public void RaiseEventPublicFoldersStatusChanged(int percentage)
        {
            RoutedEventHandler publicFoldersStatusChanged = this.PublicFoldersStatusChanged;
            if (publicFoldersStatusChanged == null)
                return;
            int num = percentage;
            RoutedEventArgs e = null;
            publicFoldersStatusChanged(num, e);
        }
        /// <summary>
        /// Flips the panel between Visible and Hidden; a Collapsed panel becomes Visible.
        /// </summary>
        private void ToggleMenu(StackPanel stackToToggle)
        {
            if (stackToToggle.Visibility == Visibility.Visible)
            {
                stackToToggle.Visibility = Visibility.Hidden;
            }
            else
            {
                stackToToggle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The sender carries the text to show; a non-string sender makes the cast throw, which is
        /// logged and leaves the text unchanged.
        /// </summary>
        public void globalWorkers_InfoEnsureVacationYearChanged(
          object sender,
          RoutedEventArgs e)
        {
            try
            {
                this.txtSpiningControl.Text = (string)sender;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Initialises NFC support. When at least one reader exists, it keeps the first one in
        /// nfcReader, subscribes to its TagFound event and starts polling. Progress is shown by
        /// appending to the status text, which is put back to its original value on every path.
        /// </summary>
        private void InitNFC() 
        {
            string text = this.txtStatusMessage.Text;
            this.txtStatusMessage.Text = $"{text}  ... nfc test ...";
            NFCHandler.Init();
            if (!NFCHandler.IsInitialized) 
            {
                this.txtStatusMessage.Text = text;
                return;
            }
            this.txtStatusMessage.Text = $"{text}  ... nfc initialized ...";
            if (NFCHandler.Readers.Count > 0)
            {
                this.nfcReader = NFCHandler.Readers[0];
                NFCHandler.Readers[0].TagFound += nfcReader_TagFound;
                NFCHandler.Readers[0].StartPolling();
                this.txtStatusMessage.Text = $"{text}  ... nfc reader found ... {NFCHandler.Readers[0].Name}";
                // Pauses the calling thread for two seconds before the status text is restored.
                Thread.Sleep(new TimeSpan(0,0,2));
            } 
            else 
            {
                this.txtStatusMessage.Text = $"{text}  ... nfc reader not found";
                // With no reader found, NFC support is released again through CloseNFC.
                this.CloseNFC();
            }
            this.txtStatusMessage.Text = text;
        }

        /// <summary>
        /// Stops polling on the first reader, if there is one, before releasing NFC support; does
        /// nothing when NFC was never initialised.
        /// </summary>
        private void CloseNFC()
        {
            if (!NFCHandler.IsInitialized)
                return;
            if (NFCHandler.Readers.Count > 0)
            {
                NFCHandler.Readers[0].StopPolling();
            }
            NFCHandler.Release();
        }

        private void nfcReader_TagFound(NFCTag Tag)
        {
            if (Tag != null)
            {
                try
                {
                    string s = Encoding.UTF8.GetString(Tag.ReadAll());
                    string s1 = s.Remove(0, s.IndexOf("AZE-ID") + 6);
                    s1.Remove(s1.IndexOf("AZE-PW"));
                    string s2 = s.Remove(0, s.IndexOf("AZE-PW") + 6);
                    s2.Remove(s2.IndexOf("AZE-END"));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Puts the window into the login state when no connection string exists. It shows the
        /// not-configured label and "-" for server and database, disables adding licences, and sets
        /// language-edit visibility from bearbeitenSprache (1 shows it). It then asks whether to
        /// configure the database and, on Yes, opens the configuration through the login tab.
        /// </summary>
        private void ConnStringIsNull()
        {
          AppLogManager.Info("Window_Loaded 3");
          this.SetAllTabs(2);
          AppLogManager.Info("Window_Loaded 4");
          this.tabAnmeldung.lblKonfiguriert.Visibility = System.Windows.Visibility.Hidden;
          this.tabAnmeldung.lblNichtKonfiguriert.Visibility = System.Windows.Visibility.Visible;
          this.tabAnmeldung.lblServer.Text = "-";
          this.tabAnmeldung.lblDatenbank.Text = "-";
          this.lblServer.Text = "-";
          this.lblDatenbank.Text = "-";
          this.tabAnmeldung.btnLizenzenHinzufugen.IsEnabled = false;
          this.IsLanguageEditMode = UserSettings.bearbeitenSprache == 1 ? Visibility.Visible : Visibility.Collapsed;
          if (System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("MsgKeineDbVerbindungNeukonfigurieren"), Environment.NewLine, Environment.NewLine), SuiteI18N.Res("MsgInfo"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            tabAnmeldung.DBKonfigurieren_Executed(null, null);
          AppLogManager.Info("Window_Loaded 5");
        }

        public void LoadPropertyFilterForMainWnd()
        {
          PropertyFilterList = Facade.Instance.GetPropertys(PropertyAppType.QuavaTorMainWnd);
          // Counts the visible list-type properties to pick a layout: none hides both filter
          // areas, and exactly one fills the single-filter panel with the arguments 240, 22, 0, 0.
          // Two or more fill the expander's panel with 280, 30, 5, 3.
          int num = PropertyFilterList.FindAll(f => f.DataType == PropertyDataType.List && f.IsVisible).Count;
          if (num == 0)
          {
            this.expandePropertyView.Visibility = System.Windows.Visibility.Hidden;
            this.stackPropertyFilterOnlyOne.Visibility = System.Windows.Visibility.Hidden;
          }
          else if (num == 1)
          {
            this.expandePropertyView.Visibility = System.Windows.Visibility.Hidden;
            this.stackPropertyFilterOnlyOne.Visibility = System.Windows.Visibility.Visible;
            LoadPropertyFilter(ref this.stackPropertyFilterOnlyOne, ref this.PropertyFilterList, 240.0, 22.0, 0.0, 0.0);
          }
          else
          {
            this.expandePropertyView.Visibility = System.Windows.Visibility.Visible;
            this.stackPropertyFilterOnlyOne.Visibility = System.Windows.Visibility.Hidden;
            LoadPropertyFilter(ref this.stackPropertyFilter, ref this.PropertyFilterList, 280.0, 30.0, 5.0, 3.0);
          }
        }
    }
}
