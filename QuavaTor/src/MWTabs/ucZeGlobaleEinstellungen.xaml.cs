using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils.Data.BL;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// The global settings of the time tracking (the global level of the settings that units and
    /// employees can override), in sections that can be opened one at a time. Only a user who
    /// may administrate the global settings can save them.
    /// </summary>
    public partial class ucZeGlobaleEinstellungen : UserControl
    {
        /// <summary>
        /// Set on logout: the next load reads the settings (and the right to save them) again.
        /// </summary>
        public bool isNewUser = true;

        private GlobaleEinstellungen einstellungen;

        public ucZeGlobaleEinstellungen()
        {
            InitializeComponent();
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);
        }

        /// <summary>
        /// Loads the settings once per logged-in user.
        /// </summary>
        public void UcZeGlobaleEinstellungenLoaded()
        {
            if (!isNewUser) return;
            isNewUser = false;

            ShowSettings(Facade.Instance.ErmittleGlobaleEinstellungen(), Facade.Instance.LoggedUserMayAdminGlobalSettings());
        }

        /// <summary>
        /// Loads the settings without blocking the window (again with neuLaden, else only for a
        /// new user) and then opens the section named sectionName.
        /// </summary>
        public async Task LdoCreateTreeView(bool neuLaden, string sectionName)
        {
            if (neuLaden || isNewUser)
            {
                isNewUser = false;
                GlobaleEinstellungen geladen = await Task.Run(() => Facade.Instance.ErmittleGlobaleEinstellungen());
                bool darfSpeichern = await Task.Run(() => Facade.Instance.LoggedUserMayAdminGlobalSettings());
                ShowSettings(geladen, darfSpeichern);
            }
            CollapseOnly(sectionName);
        }

        /// <summary>
        /// Opens the section of that name and closes the others; a name no section has opens all.
        /// </summary>
        public void CollapseOnly(string sectionName)
        {
            Expander[] sections = panelSettings.Children.OfType<Expander>().ToArray();
            bool known = sections.Any(s => s.Name == sectionName);
            foreach (Expander section in sections)
            {
                section.IsExpanded = !known || section.Name == sectionName;
            }
        }

        private void ShowSettings(GlobaleEinstellungen geladen, bool darfSpeichern)
        {
            einstellungen = geladen;
            panelSettings.DataContext = einstellungen;
            panelSettings.IsEnabled = darfSpeichern;
            btnSpeichern.IsEnabled = darfSpeichern;
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (einstellungen == null || !Facade.Instance.LoggedUserMayAdminGlobalSettings())
                {
                    return;
                }
                if (!Facade.Instance.GlobaleEinstellungenSpeichern(einstellungen))
                {
                    AppLogManager.Info("ucZeGlobaleEinstellungen: global settings not saved");
                }
                // The program's caches of the settings are read again.
                Facade.Instance.CacheUpdate_Globale();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
