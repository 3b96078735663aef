/*
 * Holds the per-user settings file path and moves settings between that XML file and the static
 * UserSettings class. IsFirstStart sets the paths under the user's ApplicationData folder and then
 * loads the file, so it must run before LoadUserSettings or SaveUserSettings can use settingsPath.
 * Loading reads each group of settings in its own try block, so a bad or missing element only
 * skips the rest of its group. Saving writes the file again only when
 * UserSettings.SomethingChanged is set. Both end with UserSettings.SavedSettings.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Security.Principal;
using System.Text.Json.Nodes;
using System.Xml;
using Evrolor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.Core;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;

namespace QuavaTor {
    public static class ZeiterfassungHelper {
        public static string settingsPath;
        public static string sqlPath;

        /// <summary>
        /// Returns true in every case once the paths are set and the settings are loaded.
        /// </summary>
        public static bool IsFirstStart() {
            //settings path
            settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "Zeiterfassung", "UserSettings.xml");
            sqlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "Zeiterfassung", "SqlConnection.xml");
            LoadUserSettings();
            return true;
        }

        /// <summary>
        /// If the file is missing or is not valid XML, the method returns at once, and neither
        /// UserSettings nor SavedSettings is touched.
        /// </summary>
        public static void LoadUserSettings() {
            /// unter Windows Vista und aufwärts befindet sich die Datei nicht mehr im Programmordner, aus Sicherheitsgründen
            /// müssen sie benutzerbezogen unter Application Data abgelegt sein, welche für jeden Benutzer individuell ist

            string settingspath = settingsPath;

            XmlElement settings = null;
            try {
                XmlDocument doc = new XmlDocument();
                doc.Load(settingspath);
                settings = doc.DocumentElement;
            }
            catch (Exception ex) {
                return;
            }

            // sprache
            try {
                // GetElementsByTagName(...)[0] is null when the element is absent, so .InnerText
                // throws and the catch skips the rest of the group. A non-numeric value makes
                // Convert.ToInt32 throw and is logged.
                string tmpLanguage = settings.GetElementsByTagName("Language")[0].InnerText;
                if (!String.IsNullOrWhiteSpace(tmpLanguage)) {
                    UserSettings.LCID = Convert.ToInt32(tmpLanguage);
                    // A nonzero LCID switches both thread cultures, but only when it differs from
                    // the current one. For 0, both are set to CultureInfo.CurrentCulture, the
                    // thread's own culture.
                    if (Convert.ToInt32(tmpLanguage) != 0) {
                        if (System.Threading.Thread.CurrentThread.CurrentCulture.LCID != UserSettings.LCID) {
                            var culture = new System.Globalization.CultureInfo(UserSettings.LCID);
                            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                        }
                    }
                    else {
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
                    }
                }
            }
            catch (Exception ex) { AppLogManager.Error(ex, "loading language settings", LogAppModul.CoreBusinessLogic); }

            // Login
            Cryptor crypt = new Cryptor();
            try {
                // The flags count as true only for the exact text "1"; any other text gives false.
                // An absent element ends this group early, and the settings after it stay
                // unchanged.
                string tempLogin = settings.GetElementsByTagName("AutoLogin")[0].InnerText;
                if (tempLogin != null && tempLogin == "1") {
                    UserSettings.AutoLogin = true;
                }
                else {
                    UserSettings.AutoLogin = false;
                }

                // wird als Benutzer angemeldet?
                tempLogin = settings.GetElementsByTagName("LoginAsWindowsUser")[0].InnerText;
                if (tempLogin != null && tempLogin == "1") {
                    UserSettings.LoginAsWindowsUser = true;
                }
                else {
                    UserSettings.LoginAsWindowsUser = false;
                }

                // Anmeldung per Benutzer-ID oder Name? 
                tempLogin = settings.GetElementsByTagName("LoginWithUserID")[0].InnerText;
                if (tempLogin != null && tempLogin == "1") {
                    UserSettings.LoginWithUserID = true;
                }
                else {
                    UserSettings.LoginWithUserID = false;  // vorgabe Username und PW, für Windows User gelöst
                }
                //Username
                tempLogin = settings.GetElementsByTagName("LoginUserName")[0].InnerText;
                // LoginWithUserID is read first because it decides whether the stored name is
                // parsed as a numeric ID (Int64) or kept as a user name.
                if (!String.IsNullOrWhiteSpace(tempLogin)) {
                    if (UserSettings.LoginWithUserID) {
                        UserSettings.LoginUserID = Convert.ToInt64(tempLogin);
                    }
                    else {
                        UserSettings.LoginUserName = tempLogin;
                    }
                }
                tempLogin = settings.GetElementsByTagName("LoginPassword")[0].InnerText;
                // The stored password is decrypted only when AutoLogin is on; otherwise the
                // in-memory password is cleared.
                if (tempLogin != null && UserSettings.AutoLogin) {
                    UserSettings.LoginPassword = crypt.Decrypt(tempLogin);
                }
                else {
                    UserSettings.LoginPassword = string.Empty;
                }
            }
            catch (Exception ex) { Console.WriteLine("ERROR: loading login settings"); }

            // gui
            try {

                string tmpGui = settings.GetElementsByTagName("SkipStart")[0].InnerText;
                if (tmpGui != null && tmpGui == "1") {
                    UserSettings.SkipStart = true;
                }
                else {
                    UserSettings.SkipStart = false;
                }
            }
            catch (Exception ex) { Console.WriteLine("ERROR: loading gui settings"); };
            try {
                // Unlike the other settings, this one checks the count first, so an absent element
                // leaves SortAscending unchanged without an error.
                var elements = settings.GetElementsByTagName("SortAscending");
                if (elements.Count > 0) {
                    var sortingDirectionElement = elements[0];
                    string tmpGui = sortingDirectionElement.InnerText;
                    if (tmpGui != null && tmpGui == "1") {
                        UserSettings.SortAscending = true;
                    }
                    else {
                        UserSettings.SortAscending = false;
                    }
                }

            }
            catch (Exception ex) {
                Console.WriteLine("ERROR: loading gui settings");
            };

            UserSettings.SavedSettings();

        }

        /// <summary>
        /// The file is first saved with only a declaration and an empty Settings root, and is then
        /// saved again at the end with all elements. Each group is built in its own try block, so a
        /// failure drops only that group's remaining elements from the file.
        /// </summary>
        public static void SaveUserSettings() {
            /// unter Windows Vista und aufwärts befindet sich die Datei nicht mehr im Programmordner, aus Sicherheitsgründen
            /// müssen sie benutzerbezogen unter Application Data abgelegt sein, welche für jeden Benutzer individuell ist

            // Wenn nichts geändert wurde, muss die Datei nicht neu gespeichert werden.
            if (!UserSettings.SomethingChanged) return;

            string settingspath = settingsPath;

            XmlDocument doc = new XmlDocument();
            // CREATE NEW SETTINGS FILE
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmldecl);
            doc.AppendChild(doc.CreateElement("Settings"));
            doc.Save(settingspath);
            XmlElement settings = doc.DocumentElement;

            // sprache

            try {
                XmlElement tmpLanguage = doc.CreateElement("Language");
                tmpLanguage.InnerText = UserSettings.LCID.ToString();
                settings.AppendChild(tmpLanguage);
            }
            catch (Exception ex) { Console.WriteLine("ERROR: saving language settings"); }

            // Login
            Cryptor crypt = new Cryptor();
            try {
                XmlElement tmpLogin = doc.CreateElement("AutoLogin");
                // AutoLogin is written as "1" either for a Windows-user login or when auto-login
                // is on and a password is set. For example, AutoLogin true with an empty password
                // and no Windows login is saved as "0".
                if ((UserSettings.AutoLogin && UserSettings.LoginPassword != string.Empty)
                     || (UserSettings.LoginAsWindowsUser)) {
                    tmpLogin.InnerText = "1";
                }
                else {
                    tmpLogin.InnerText = "0";
                }
                settings.AppendChild(tmpLogin);

                // wird als Benutzer angemeldet?
                tmpLogin = doc.CreateElement("LoginAsWindowsUser");
                if (UserSettings.LoginAsWindowsUser) {
                    tmpLogin.InnerText = "1";
                }
                else {
                    tmpLogin.InnerText = "0";
                }
                settings.AppendChild(tmpLogin);

                // Benutxer-ID oder UserName?
                tmpLogin = doc.CreateElement("LoginWithUserID");
                if (UserSettings.LoginWithUserID) {
                    tmpLogin.InnerText = "1";
                }
                else {
                    tmpLogin.InnerText = "0";
                }
                settings.AppendChild(tmpLogin);
                //Username
                tmpLogin = doc.CreateElement("LoginUserName");
                // For a Windows-user login the name is stored empty. Otherwise the numeric ID or
                // the user name is written, matching how LoadUserSettings reads it back.
                tmpLogin.InnerText = string.Empty;
                if (!UserSettings.LoginAsWindowsUser) {
                    if (UserSettings.LoginWithUserID) {
                        tmpLogin.InnerText = UserSettings.LoginUserID.ToString();
                    }
                    else {
                        tmpLogin.InnerText = UserSettings.LoginUserName.ToString();
                    }
                }
                settings.AppendChild(tmpLogin);

                tmpLogin = doc.CreateElement("LoginPassword");
                //Password encrypt
                if (!UserSettings.LoginAsWindowsUser) {
                    // The password is stored encrypted with Cryptor, and LoadUserSettings decrypts
                    // it with the same class. For a Windows-user login, an empty string is stored
                    // instead.
                    tmpLogin.InnerText = crypt.Encrypt(UserSettings.LoginPassword);
                }
                else {
                    tmpLogin.InnerText = "";
                }
                settings.AppendChild(tmpLogin);
            }
            catch (Exception ex) { Console.WriteLine("ERROR: saving login settings"); }

            // gui

            try {
                XmlElement tmpGui = doc.CreateElement("SkipStart");
                if (UserSettings.SkipStart) {
                    tmpGui.InnerText = "1";
                }
                else {
                    tmpGui.InnerText = "0";
                }
                settings.AppendChild(tmpGui);
            }
            catch (Exception ex) { Console.WriteLine("ERROR: saving gui settings"); }
            try {
                XmlElement tmpGui = doc.CreateElement("SortAscending");
                if (UserSettings.SortAscending) {
                    tmpGui.InnerText = "1";
                }
                else {
                    tmpGui.InnerText = "0";
                }
                settings.AppendChild(tmpGui);
            }
            catch (Exception ex) { Console.WriteLine("ERROR: saving gui settings"); }

            doc.Save(settingspath);

            UserSettings.SavedSettings();

        }

        public static void ExploreFile(string filePath) {
            // Explorer's /select switch opens the containing folder with the file highlighted. The
            // path is quoted so that spaces in it stay part of one argument.
            Process.Start("explorer.exe", string.Format("/select,\"{0}\"", filePath));
        }

    }
}
