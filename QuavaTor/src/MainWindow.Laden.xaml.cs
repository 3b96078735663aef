/*
 * Partial window code that drives startup, login presets, boolean filter controls, update checks
 * and shutdown of the main ribbon window. Window_Loaded checks the connection and command-line
 * mode, then fills the login tab, reads the update parameters and runs UpdateCheck. If the
 * database check throws, it switches to a not-configured layout instead. LoadUserSettings fills
 * the static UserSettings from an XML file, and SetVisualControls later copies those values into
 * the login tab and may trigger an automatic login. Filter controls built by LoadPropertyFilter
 * write into their Property objects, and FilterChanged reloads the master grid.
 */
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.Utils;
using EvroLor.Utils.Licence;
using EvroLor.Utils.Property;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;
using QuavaTor.MWTabs;

namespace QuavaTor
{
	public partial class MainWindow : RibbonWindow
	{
		/// <summary>
		/// Rebuilds the filter panel from scratch, so calling it again drops earlier controls. Only
		/// properties that are both Boolean and visible get a yes/no control; every other property
		/// is skipped with no placeholder. Each control sits in its own StackPanel of the given
		/// height, with margin1 left/right and margin2 top/bottom.
		/// </summary>
		public void LoadPropertyFilter(ref StackPanel stack, ref List<Property> filterList, double width = 280.0, double height = 30.0, double margin1 = 5.0, double margin2 = 3.0)
		{
			new CheckAndYeNo().ValueChanged += FilterChanged;
			stack.Children.Clear();
			foreach (Property filter in filterList)
			{
				if (filter.DataType == PropertyDataType.Boolean)
				{
					if (filter.IsVisible)
					{
						StackPanel stackPanel = new StackPanel();
						stackPanel.Height = height;
						CheckAndYeNo checkAndYeNo = new CheckAndYeNo();
						checkAndYeNo.Width = width;
						checkAndYeNo.VerticalAlignment = VerticalAlignment.Center;
						checkAndYeNo.Margin = new Thickness(margin1, margin2, margin1, margin2);
						// Each hex string is turned into a four-byte list in ARGB order and passed
						// to Color.FromArgb index by index, so the list order must match that
						// signature.
						List<byte> rGBAfromARGBString = ColorUtil.ConvertStringToARGB("#A5FB93");
						checkAndYeNo.ColorLeftCenter = Color.FromArgb(rGBAfromARGBString[0], rGBAfromARGBString[1], rGBAfromARGBString[2], rGBAfromARGBString[3]);
						rGBAfromARGBString = ColorUtil.ConvertStringToARGB("#20A005");
						checkAndYeNo.ColorLeftTopAndBooton = Color.FromArgb(rGBAfromARGBString[0], rGBAfromARGBString[1], rGBAfromARGBString[2], rGBAfromARGBString[3]);
						rGBAfromARGBString = ColorUtil.ConvertStringToARGB("#FFCC6D");
						checkAndYeNo.ColorRightCenter = Color.FromArgb(rGBAfromARGBString[0], rGBAfromARGBString[1], rGBAfromARGBString[2], rGBAfromARGBString[3]);
						rGBAfromARGBString = ColorUtil.ConvertStringToARGB("#FFA500");
						checkAndYeNo.ColorRightTopAndBooton = Color.FromArgb(rGBAfromARGBString[0], rGBAfromARGBString[1], rGBAfromARGBString[2], rGBAfromARGBString[3]);
						checkAndYeNo.LeftText = SuiteI18N.Res("YesNoControlJa", null);
						checkAndYeNo.RightText = SuiteI18N.Res("YesNoControlNein", null);
						checkAndYeNo.CheckText = filter.Name;
						// Subscribing here means every user toggle reaches FilterChanged and
						// reloads the grid. The two-way binding below writes the new value into
						// FilterBoolValue on the Property before the reload reads it.
						checkAndYeNo.ValueChanged += FilterChanged;
						Binding binding = new Binding();
						binding.Source = filter;
						binding.Path = new PropertyPath("FilterBoolValue");
						binding.Mode = BindingMode.TwoWay;
						checkAndYeNo.SetBinding(CheckAndYeNo.ValueProperty, binding);
						stackPanel.Children.Add(checkAndYeNo);
						stack.Children.Add(stackPanel);
					}
				}
			}
		}

		/// <summary>
		/// Ignores filter changes until the department tree's authorised org-unit view model
		/// exists. Before that there is no unit selection for the grid reload to use.
		/// </summary>
		private void FilterChanged(object sender, SelectionChangedEventArgs e)
		{
			if (masterTabUM.abteilungenTreeControl._authOrgUnitsVM == null)
			{
				return;
			}
			GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.FilterChanged);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				//Zoomen der Suite auf eine Kompaktere Darstellung für die Anzeige auf kleinen Bildschirmen oder der Auflösung 1600x900.
				WpfScreen.SettingToSmallScreen(this);

				// Resources are loaded before any branch runs, so the error branches below can
				// still look up localized texts.
				LoadResources();
				canvasPropertyFilter.Visibility = Visibility.Collapsed;
				AppLogManager.Info("Window_Loaded, connectionString loaded ");
				if (SuiteInstanceManager.IsConnEmpty())
				{
					ConnStringIsNull();
				}
				else
				{
					Facade.Instance.DbUpdate = CommandParameterService.DbUpdate;
					if (SuiteInstanceManager.IsConnEmpty())
					{
						ConnStringIsNull();
					}
					else
					{
						AppLogManager.Info("Window_Loaded, connectionString is OK");
						// In database-update mode the application only runs the update and then
						// exits. The return skips the update check and the resize wiring at the
						// end of the method.
						if (CommandParameterService.DbUpdate)
						{
							AppLogManager.Info("Komandozeilen-Parameter: ApplicationShutdown");
							Application.Current.Shutdown();
							return;
						}
						else if (Facade.Instance.um.am.IsNeedShutdownApplication)
						{
							Application.Current.Shutdown();
							return;
						}
						else
						{
							connected = true;
							tabAnmeldung.lblKonfiguriert.Visibility = Visibility.Visible;
							tabAnmeldung.lblNichtKonfiguriert.Visibility = Visibility.Collapsed;
							tabAnmeldung.lblServer.Text = Facade.Instance.server;
							tabAnmeldung.lblDatenbank.Text = Facade.Instance.datenbank;
							if (Assembly.GetExecutingAssembly().GetName().Version.MinorRevision == 999)
							{
								tabAnmeldung.lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
							}
							else
							{
								tabAnmeldung.lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + Assembly.GetExecutingAssembly().GetName().Version.Build;
							}
							lblServer.Text = Facade.Instance.server;
							lblDatenbank.Text = Facade.Instance.datenbank;
							tabAnmeldung.btnLizenzenHinzufugen.IsEnabled = true;
							// A stored bearbeitenSprache of 1 makes the language-edit UI visible;
							// any other value hides it.
							IsLanguageEditMode = ((UserSettings.bearbeitenSprache == 1) ? Visibility.Visible : Visibility.Collapsed);
							// A positive calendar entry id means the program was started only to
							// act on that entry. It logs in, handles the entry and shuts down in
							// every case, even when the entry was found.
							if (CommandParameterService.CalendarEntryId > 0L)
							{
								SuiteInstanceManager.CommandParameterService_Login();
								if (!CheckRunningCmdParas())
								{
									MessageBox.Show(SuiteI18N.Res("CommandLineQuestionEntryNotFound"), "Evrolor Suite", MessageBoxButton.OK, MessageBoxImage.Asterisk);
								}
								Application.Current.Shutdown();
								return;
							}
							else
							{
								// Otherwise the entry to open, if any, is kept so the tabs can
								// select it once SetAllTabs has built them.
								startSelectedEntryId = CommandParameterService.CalendarEntryIdToOpen;
								SetAllTabs();
							}
						}
					}
				}
				// These global parameters are read after the connection branches, so UpdateCheck
				// sees the values stored in the database. Missing values become an empty string or
				// false.
				sNetworkUpdatePath = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_PATH").ToStringOrDefault();
				sNetworkUpdateParam = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_PARAMETER").ToStringOrDefault();
				sNetworkUpdateVersion = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE_VERSION").ToStringOrDefault();
				bAutoUpdate = Facade.Instance.GetGlobalParameter("SUITE_AUTO_UPDATE").ToBoolOrDefault();
				bNetworkUpdate = Facade.Instance.GetGlobalParameter("SUITE_NETWORK_UPDATE").ToBoolOrDefault();
				UpdateCheck();
				tabAnmeldung.NewDBStart_Loaded();
			}
			catch (Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException ex)
			{
				// The handling depends on the exception message text. Both known messages switch
				// to the not-configured layout and disable the tabs that need a database. Any
				// other message in this exception type falls through with no UI change.
				if (ex.Message == "TestConnectionFehler")
				{
					AppLogManager.Error("Window_Loaded, ConnectionFehler");
					SetAllTabs();
					tabAnmeldung.lblKonfiguriert.Visibility = Visibility.Collapsed;
					tabAnmeldung.lblNichtKonfiguriert.Visibility = Visibility.Visible;
					tabAnmeldung.lblServer.Text = "-";
					tabAnmeldung.lblDatenbank.Text = "-";
					lblServer.Text = "-";
					lblDatenbank.Text = "-";
					tabAnmeldung.btnLizenzenHinzufugen.IsEnabled = false;
					TabAbteilungenRessourcen.IsEnabled = false;
					TabQuavaTorAdministration.IsEnabled = false;
					TabQuavaTorSyncDienste.IsEnabled = false;
					MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindung"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Hand);
					// Raising the click event opens the database configuration dialog right away,
					// just as if the user had pressed the button.
					tabAnmeldung.btnDBKonfigurieren.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
				}
				else if (ex.Message == "DbOwnerFehler")
				{
					AppLogManager.Error("Window_Loaded, DbOwnerFehler");
					SetAllTabs();
					tabAnmeldung.lblKonfiguriert.Visibility = Visibility.Collapsed;
					tabAnmeldung.lblNichtKonfiguriert.Visibility = Visibility.Visible;
					tabAnmeldung.lblServer.Text = "-";
					tabAnmeldung.lblDatenbank.Text = "-";
					lblServer.Text = "-";
					lblDatenbank.Text = "-";
					tabAnmeldung.btnLizenzenHinzufugen.IsEnabled = false;
					TabAbteilungenRessourcen.IsEnabled = false;
					TabQuavaTorAdministration.IsEnabled = false;
					TabQuavaTorSyncDienste.IsEnabled = false;
					AppLogManager.Error(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"));
					MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Hand);
					// After a missing-owner error, the user is offered to register the database
					// owner with the current connection.
					DatenbankbesitzerEintragen();
				}
			}
			catch (SqlException e2)
			{
				AppLogManager.Error(e2, "SQL error:");
			}
			catch (Exception e3)
			{
				AppLogManager.Error(e3);
			}
			// These handlers are attached after any caught exception too. The early returns for
			// shutdown skip them.
			SizeChanged += RibbonWindow_SizeChanged;
			resizeTimer.Tick += ResizeTimer_Tick;
		}

		/// <summary>
		/// Runs only when both network update and auto-update are enabled and a network path is
		/// set. NetworkVersion.UpdateVersion compares the running assembly version. Start closes
		/// this window so the update can run, WebUpdate falls back to the web checker, and any
		/// other result does nothing.
		/// </summary>
		private void UpdateCheck()
		{
			if (bNetworkUpdate && bAutoUpdate)
			{
				if (string.IsNullOrWhiteSpace(sNetworkUpdatePath))
				{
					AppLogManager.Info("UpdateCheck ... Netzwerkpfad für Netzwerkupdate nicht definiert");
					return;
				}
				string text = string.Format(SuiteI18N.Res("TxtRunNetworkUpdateSuite"), Environment.NewLine);
				EnumUpdateVersionErg enumUpdateVersionErg = NetworkVersion.UpdateVersion(EnumProgramme.QuavaTor, Assembly.GetExecutingAssembly().GetName().Version, text);
				switch (enumUpdateVersionErg)
				{
				case EnumUpdateVersionErg.Start:
					Close();
					break;
				case EnumUpdateVersionErg.WebUpdate:
					UpdateFromWeb();
					break;
				}
			}
		}

		/// <summary>
		/// If creating the checker throws, the field is set to null and no web check runs.
		/// Otherwise OnUpdate receives the result asynchronously through the event.
		/// </summary>
		private void UpdateFromWeb()
		{
			try
			{
				updatecheck = new UpdateChecker("https://www.updates.example/Download/Update/Update_Suite.xml");
			}
			catch (Exception)
			{
				updatecheck = null;
			}
			if (bAutoUpdate && updatecheck != null)
			{
				updatecheck.OnUpdate += OnUpdate;
				updatecheck.RunUpdateCheck();
			}
		}

		/// <summary>
		/// Shows the update dialog modally, owned by this window, only when the checker reports an
		/// available update.
		/// </summary>
		private void OnUpdate(bool update)
		{
			if (update)
			{
				new WndUpdate(ProduktList.UM4)
				{
					Owner = this
				}.ShowDialog();
			}
		}

		/// <summary>
		/// Returns true only when a message was shown for the calendar entry. It returns false when
		/// the action type is NULL, or when the button type is neither OK nor YESNO. The entry is
		/// changed only if the user answers Yes in the YESNO case.
		/// </summary>
		private bool CheckRunningCmdParas()
		{
			CommandMessageType commandMessageType = CommandParameterService.CheckCalendarEntry();
			if (commandMessageType.AktionType != AktionTypeEnum.NULL)
			{
				switch (commandMessageType.ButtonType)
				{
				case ButtonTypeEnum.OK:
					MessageBox.Show(commandMessageType.Message, "Evrolor Suite", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					return true;
				case ButtonTypeEnum.YESNO:
					if (MessageBox.Show(commandMessageType.Message, "Evrolor Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						CommandParameterService.SetCalendarEntry();
					}
					return true;
				}
			}
			return false;
		}

		public void LoadUserSettings()
		{
			// The settings live under the roaming AppData folder, in "EvroLor Solutions" and then
			// a folder named after the assembly. The folder is created even when no settings file
			// exists yet.
			string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", Assembly.GetExecutingAssembly().GetName().Name);
			// The folder is created even when no settings file exists yet, so later saves can
			// write into it.
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string text2 = Path.Combine(text, "UserSettings.xml");
			if (!File.Exists(text2))
			{
				return;
			}
			XmlElement documentElement;
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(text2);
				documentElement = xmlDocument.DocumentElement;
			}
			catch
			{
				// A missing file already returned above, so this path is reached when the file
				// exists but is not well-formed XML or cannot be read. In that case all
				// UserSettings keep their current values.
				AppLogManager.Error("ERROR: settings file does not exist");
				return;
			}
			try
			{
				// Language is indexed without a count check. If the element is absent, reading
				// InnerText throws, the catch below logs it and the culture stays unchanged. The
				// remaining settings are still read.
				XmlNodeList elementsByTagName = documentElement.GetElementsByTagName("Language");
				UserSettings.LCID = elementsByTagName[0].InnerText.ToIntOrDefault();
				if (UserSettings.LCID > 0)
				{
					AppLogManager.Info("Akt. Sprache ist " + Thread.CurrentThread.CurrentCulture.Name);
					// The culture is replaced only when it differs from the stored LCID, and both
					// culture and UI culture are set to the same value.
					if (Thread.CurrentThread.CurrentCulture.LCID != UserSettings.LCID)
					{
						System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(UserSettings.LCID);
						Thread.CurrentThread.CurrentCulture = cultureInfo;
						Thread.CurrentThread.CurrentUICulture = cultureInfo;
						AppLogManager.Info("Akt. Sprache geändert auf " + Thread.CurrentThread.CurrentCulture.Name);
					}
				}
			}
			catch (Exception e)
			{
				AppLogManager.Error(e);
			}
			Cryptor cryptor = new Cryptor();
			// flag marks an auto-login by user ID and gates the password read. flag2 marks a
			// Windows login and skips the user-ID check.
			bool flag = false;
			bool flag2 = false;
			try
			{
				XmlNodeList elementsByTagName2 = documentElement.GetElementsByTagName("UILanguage");
				// Optional elements fall back to defaults when absent: "de-DE", 0, 0, 1 and an
				// empty string.
				UserSettings.UILanguage = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToStringOrDefault("de-DE") : "de-DE");
				elementsByTagName2 = documentElement.GetElementsByTagName("bearbeitenSprache");
				UserSettings.bearbeitenSprache = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToIntOrDefault() : 0);
				elementsByTagName2 = documentElement.GetElementsByTagName("onloneEditLanguagWnd");
				UserSettings.onloneEditLanguagWnd = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToIntOrDefault() : 0);
				elementsByTagName2 = documentElement.GetElementsByTagName("optionSwitchValue");
				UserSettings.optionSwitchValue = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToIntOrDefault(1) : 1);
				elementsByTagName2 = documentElement.GetElementsByTagName("ClientSettingsProvider");
				UserSettings.ClientSettingsProvider = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToStringOrDefault() : "");
				// The ResetAmeldung command-line switch turns off auto-login whatever the file
				// says, which also skips the login-mode and password reads below.
				if (CommandParameterService.ResetAmeldung)
				{
					UserSettings.AutoLogin = false;
				}
				else
				{
					elementsByTagName2 = documentElement.GetElementsByTagName("AutoLogin");
					UserSettings.AutoLogin = ((elementsByTagName2.Count > 0) ? elementsByTagName2[0].InnerText.ToBoolOrDefault() : false);
				}
				if (UserSettings.AutoLogin)
				{
					XmlNodeList elementsByTagName3 = documentElement.GetElementsByTagName("LoginAsWindowsUser");
					// Only the text "1" enables the mode; any other text disables it. Unlike the
					// optional elements above, a missing element throws here and ends the rest of
					// the parsing.
					string innerText = elementsByTagName3[0].InnerText;
					if (innerText != null && innerText == "1")
					{
						UserSettings.LoginAsWindowsUser = true;
						flag2 = true;
					}
					else
					{
						UserSettings.LoginAsWindowsUser = false;
					}
				}
				if (UserSettings.AutoLogin && !flag2)
				{
					XmlNodeList elementsByTagName4 = documentElement.GetElementsByTagName("LoginWithUserID");
					string innerText = elementsByTagName4[0].InnerText;
					if (innerText != null && innerText == "1")
					{
						UserSettings.LoginWithUserID = true;
						flag = true;
					}
					else
					{
						UserSettings.LoginWithUserID = false;
					}
				}
				elementsByTagName2 = documentElement.GetElementsByTagName("LoginUserName");
				// LoginUserName holds either a numeric user ID or a name, depending on
				// LoginWithUserID. A non-numeric value in ID mode makes Convert.ToInt64 throw, and
				// the catch skips the password and sort settings.
				string innerText2 = elementsByTagName2[0].InnerText;
				if (!string.IsNullOrWhiteSpace(innerText2))
				{
					if (UserSettings.LoginWithUserID)
					{
						UserSettings.LoginUserID = Convert.ToInt64(innerText2);
					}
					else
					{
						UserSettings.LoginUserName = innerText2;
					}
				}
				else
				{
					// An empty name resets both fields to -1 and an empty string, which
					// SetVisualControls reads as no stored user.
					UserSettings.LoginUserID = -1L;
					UserSettings.LoginUserName = string.Empty;
				}
				if (flag)
				{
					// The stored password is encrypted and decrypted with Cryptor only for user-ID
					// auto-login. In all other modes LoginPassword keeps its previous value.
					elementsByTagName2 = documentElement.GetElementsByTagName("LoginPassword");
					string innerText = elementsByTagName2[0].InnerText;
					if (innerText != null && UserSettings.AutoLogin)
					{
						UserSettings.LoginPassword = cryptor.Decrypt(innerText);
					}
					else
					{
						UserSettings.LoginPassword = string.Empty;
					}
				}
				// If SortAscending is absent the method returns early and the previous sort
				// setting stays. Only the text "1" means ascending.
				elementsByTagName2 = documentElement.GetElementsByTagName("SortAscending");
				if (elementsByTagName2.Count <= 0)
				{
					return;
				}
				innerText2 = elementsByTagName2[0].InnerText;
				if (innerText2 != null && innerText2 == "1")
				{
					UserSettings.SortAscending = true;
				}
				else
				{
					UserSettings.SortAscending = false;
				}
			}
			catch (Exception e2)
			{
				AppLogManager.Error(e2);
			}
		}

		/// <summary>
		/// Copies UserSettings into the login tab and, if allowed, starts the matching login.
		/// </summary>
		public void SetVisualControls()
		{
			// The selection handler is detached so setting the user below does not fire it. It is
			// attached again at the end, so every path must reach the last line.
			tabAnmeldung.comboUser.SelectionChanged -= tabAnmeldung.ComboUser_SelectionChanged;
			bool flag = false;
			tabAnmeldung.checkAutoLogin.IsChecked = UserSettings.AutoLogin;
			// In user-ID mode the stored ID is matched against the combo items only when
			// auto-login is on. flag records that a user was found, and the match is also kept as
			// autoLoginUser.
			if (UserSettings.LoginWithUserID)
			{
				if (UserSettings.AutoLogin)
				{
					foreach (User item in tabAnmeldung.comboUser.Items)
					{
						if ((long)item.ID == UserSettings.LoginUserID)
						{
							tabAnmeldung.comboUser.SelectedItem = item;
							autoLoginUser = item;
							flag = true;
							break;
						}
					}
				}
			}
			else if (UserSettings.LoginUserName != string.Empty)
			{
				tabAnmeldung.comboUser.Text = UserSettings.LoginUserName;
				flag = true;
			}
			else if (!UserSettings.AutoLogin)
			{
				tabAnmeldung.comboUser.Text = SuiteI18N.Res("TxtPleaseSelect");
			}
			tabAnmeldung.pwdPasswordUser.Password = UserSettings.LoginPassword;
			// Without auto-login the combo and password are always reset to the prompt text and
			// empty, overriding any value set above.
			if (!UserSettings.AutoLogin)
			{
				tabAnmeldung.comboUser.Text = SuiteI18N.Res("TxtPleaseSelect");
				tabAnmeldung.pwdPasswordUser.Password = "";
			}
			if (!isInLogoutProcess)
			{
				// A Windows login needs no stored user. A user login needs a matched user and a
				// non-empty password. If neither holds, auto-login is switched off and saved, so
				// the next start does not retry.
				if (UserSettings.AutoLogin && (UserSettings.LoginAsWindowsUser || (flag && !string.IsNullOrWhiteSpace(tabAnmeldung.pwdPasswordUser.Password))))
				{
					if (UserSettings.LoginAsWindowsUser)
					{
						tabAnmeldung.btnWindowsLogin_Click(null, null);
					}
					else
					{
						tabAnmeldung.btnUserLogin_Click(null, null);
					}
				}
				else if (UserSettings.AutoLogin)
				{
					tabAnmeldung.checkAutoLogin.IsChecked = false;
					UserSettings.AutoLogin = false;
					SaveSettings();
				}
			}
			// The logout flag only suppresses auto-login for this one call and is cleared
			// afterwards.
			isInLogoutProcess = false;
			tabAnmeldung.comboUser.SelectionChanged += tabAnmeldung.ComboUser_SelectionChanged;
		}

		/// <summary>
		/// Only Grid elements count as tabs. Any other element type is ignored, and the current tab
		/// stays visible.
		/// </summary>
		private void TabSelect(FrameworkElement fwElement)
		{
			if (fwElement != null && fwElement.GetType() == typeof(Grid))
			{
				TabUnselectAll();
				fwElement.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Collapses every Grid child of the tab container; children of other types are left as
		/// they are.
		/// </summary>
		private void TabUnselectAll()
		{
			foreach (FrameworkElement child in TabsQuavaTor.Children)
			{
				if (child.GetType() == typeof(Grid))
				{
					child.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Without an argument it uses the facade's connection string. It does nothing if no
		/// connection is available or the user does not answer Yes. The wait cursor covers the
		/// owner change.
		/// </summary>
		public void DatenbankbesitzerEintragen(string connection = null)
		{
			if (string.IsNullOrWhiteSpace(connection))
			{
				connection = Facade.Instance.ConnectionString;
			}
			if (string.IsNullOrWhiteSpace(connection) || MessageBox.Show(SuiteI18N.Res("DialogDatenbankverbindungSaAlsDBOwnerEintragen"), SuiteI18N.Res("TxtHint"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				return;
			}
			using (new WaitCursor())
			{
				Facade.Instance.SetDbOwnerSA(connection);
			}
		}

		private void MenuBeenden_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The sync timer stops and settings are saved before shutdown, so no timer tick
				// runs on a closing window.
				calculationWorksSyncTimer.Stop();
				SaveSettingsAfterLogout();
				if (bgGetPublicFolders != null)
				{
					bgWaitForNextPublicFolders = new BackgroundWorker();
					bgWaitForNextPublicFolders.DoWork += new DoWorkEventHandler(bgWaitForNextPublicFolders_DoWork);
					bgWaitForNextPublicFolders.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWaitForNextPublicFolders_RunWorkerCompleted);
					bgWaitForNextPublicFolders.RunWorkerAsync();
				}
				// Polling is stopped on the first reader only before the NFC handler is released.
				if (NFCSharp.NFCHandler.Readers.Count > 0)
				{
					NFCSharp.NFCHandler.Readers[0].StopPolling();
				}
				NFCSharp.NFCHandler.Release();
				Application.Current.Shutdown();
			}
			catch (Exception e2)
			{
				AppLogManager.Error(e2);
			}
		}

		private void toolsControlListUser_IsSelectedUsers(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					// Only when Apply was clicked is each restored user fetched again through the
					// facade, with the result not kept. Then the master grid is reloaded with a
					// full refresh that includes the user list.
					if (toolsControlListUser.isClickApply)
					{
						foreach (AbsenceUser listRestoredDeletedUser in toolsControlListUser.listRestoredDeletedUser)
						{
							Facade.Instance.GetMitarbeiter(listRestoredDeletedUser.ID);
						}
						GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.ExterneEventRefresh, new List<ExterneChangedVariant>
						{
							ExterneChangedVariant.All,
							ExterneChangedVariant.NeedUserListRefresh
						});
					}
					// The selection panel is hidden and the department tree is checked for
					// deletable units, whether or not Apply was clicked.
					toolsControlListUser.Visibility = Visibility.Collapsed;
					tabAbteilungenRessourcen.abteilungenTreeControl.CheckUnitForDelete(tabAbteilungenRessourcen.abteilungenTreeControl);
				}
			}
			catch (Exception e2)
			{
				AppLogManager.Error(e2);
			}
		}
	}
}
