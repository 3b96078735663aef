/*
 * Lets the user pick a UI language, turn the auto-login, skip-start and Windows autostart options
 * on or off, and see where settings are stored. The host calls UcSettingsMyLoaded to fill the
 * controls, and only once per instance. The two option checkboxes write into UserSettings as soon
 * as they are clicked. btnSave_Click then sets the autostart registry entry, copies the chosen
 * language's LCID into UserSettings and persists everything.
 */
using System.Windows.Controls;
using System.Windows;
using Evrolor.WPF.Controls;
using System.Xml;
using System;
using System.Windows.Input;
using Evrolor.Common;
using System.IO;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using EvroLor.Utils.Data.BL;
using System.Reflection;
using System.Globalization;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaction logic for ucSettingsMy.xaml
    /// </summary>
    public partial class ucSettingsMy : UserControl
    {
        /// <summary>
        /// Set to false by the first UcSettingsMyLoaded call, so the controls are not filled again
        /// on later calls.
        /// </summary>
        public bool isNewUser = true;

        public ucSettingsMy()
        {
            InitializeComponent();
            // normale Win-Releases haben kein Terminalmode
            checkTerminalMode.Visibility =  Visibility.Collapsed; 
        }

        public void UcSettingsMyLoaded()
        {
            if (!isNewUser) return;
            isNewUser = false;

            // The controls are filled only when IsFirstStart returns true; otherwise they keep
            // their XAML defaults.
            if (!ZeiterfassungHelper.IsFirstStart()) return;

            LoadResources();

            // AppSettings
            LoadSettings();
            
            // Systeminfos
            string sPath = ZeiterfassungHelper.settingsPath;
            txtSettingsPath.Text = sPath;

            // The autostart checkbox mirrors whether a registry value named "ZEDesktopClient"
            // exists, the same name btnSave_Click adds or deletes.
            bool isInAutorun = RegistryUtil.HasValue("ZEDesktopClient");
            checkAutostart.IsChecked = isInAutorun;
        }
        
        /// <summary>
        /// Alle vorhandenen Sprachressourcen laden
        /// </summary>
        private void LoadResources()
        {
            // Index of the matching language among the file entries only, not counting the
            // system-language item at index 0.
            int pos = 0;
            comboResource.Items.Clear();

            // -------------------------------------Systemsprache
            ComboBoxItem cItem0 = new ComboBoxItem();
            cItem0.Content = SuiteI18N.Res("TxtUseSystemLanguage");

            LanguageTag ltag = new LanguageTag();
            // LCID 0 with an empty path marks the "use system language"; saving it stores 0, so
            // the next load falls back to the current UI culture.
            ltag.LCID = 0;
            ltag.sPath = string.Empty;
            cItem0.Tag = ltag;
            comboResource.Items.Add(cItem0);
            comboResource.SelectedItem = cItem0;
            // -------------------------------------
            int currentLanguageLCID = CultureInfo.CurrentUICulture.LCID;

            // A saved LCID takes precedence over the UI culture when picking which entry to
            // preselect.
            if (UserSettings.LCID != 0) currentLanguageLCID = UserSettings.LCID;

            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

            DirectoryInfo dir = new DirectoryInfo(path);
            // With no Resources folder, only the system-language item exists and it stays
            // selected.
            if (!dir.Exists) return;

            int currentIndex = 0;

            foreach (FileInfo fi in dir.GetFiles("*.xml"))
            {
                string fullPath = System.IO.Path.Combine(path, fi.Name);

                XmlDocument doc = new XmlDocument();
                doc.Load(fullPath);
                System.Xml.XmlElement root = doc.DocumentElement;

                // Each resource file's root element carries its culture as a decimal LCID
                // attribute, which also yields the display name through CultureInfo.
                int li = Convert.ToInt32(root.SelectSingleNode("@LCID").Value, 10);
                string name = new CultureInfo(li).DisplayName;

                ComboBoxItem cItem = new ComboBoxItem();

                string sSpracheName = "";
                System.Xml.XmlNode SpracheName = root.SelectSingleNode("@Name");
                if (SpracheName != null)
                    sSpracheName = " " + SpracheName.Value;

                cItem.Content = name + sSpracheName;

                LanguageTag lt = new LanguageTag();
                lt.LCID = li;
                lt.sPath = fullPath;

                cItem.Tag = lt;
                comboResource.Items.Add(cItem);
                // If several files share an LCID, the last match wins.
                if (li == currentLanguageLCID) pos = currentIndex;
                currentIndex++;
            }

            // The +1 skips the system item: with a saved LCID of 1031 and files ordered 1033 then
            // 1031, pos is 1 and index 2 is selected. With no saved LCID the system item stays
            // selected.
            if (UserSettings.LCID != 0) comboResource.SelectedIndex = pos + 1;
        }

        /// <summary>
        /// Einstellungen aus AppSettings laden
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                checkAutoLogin.IsChecked = UserSettings.AutoLogin;
                checkSkipWindow.IsChecked = UserSettings.SkipStart;
            }
            catch (Exception e)
            {
                // A failure reading the flags is only logged, and the checkboxes keep their
                // previous state.
                AppLogManager.Error(e, LogAppModul.Default);
            }
        }

        /// <summary>
        /// Einstellungen in AppSettings speichern
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (checkAutostart.IsChecked == true)
            {
                try
                {
                    // Registers the running assembly's path under "ZEDesktopClient"; a failure
                    // here or in the delete is written to the console and the rest of the save
                    // still runs.
                    RegistryUtil.AddToAutostart(Assembly.GetExecutingAssembly().Location, "ZEDesktopClient");
                }
                catch (Exception )
                {
                    System.Console.WriteLine("ERROR: add autostart reg-key");
                }
            }
            else
            {
                try
                {
                    RegistryUtil.DeleteAutostartKey("ZEDesktopClient");
                }
                catch (Exception)
                {
                    System.Console.WriteLine("ERROR: delete autostart reg-key");
                }

            }

            if(comboResource.SelectedItem != null)
            {
                // The LCID comes from the LanguageTag stored on each combo item; its sPath is not
                // read here.
                UserSettings.LCID = ((LanguageTag)((ComboBoxItem)comboResource.SelectedItem).Tag).LCID;
            }
            // Persists all UserSettings, including the AutoLogin and SkipStart values the checkbox
            // handlers already changed in memory.
            ZeiterfassungHelper.SaveUserSettings();

            MessageBox.Show(SuiteI18N.Res("DialogEinstellungenMsgGespeichert"));
        }

        private void txtSettingsPath_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ZeiterfassungHelper.ExploreFile(txtSettingsPath.Text);
        }

        private void checkAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Changes only the in-memory setting; it is written to storage by the Save button.
            UserSettings.AutoLogin = checkAutoLogin.IsChecked.Value;
        }

        private void checkSkipWindow_Click(object sender, RoutedEventArgs e)
        {
            UserSettings.SkipStart = checkSkipWindow.IsChecked.Value;
        }
    }

    public class LanguageTag
    {
        public int LCID { get; set; }
        public string sPath { get; set; }
    }
}
