/*
 * Lets the user enter new texts for one resource key in up to three languages and passes only the
 * changed texts to the facade. On load, SetResources reads the XML files in the application's
 * Resources folder and fills the label pairs for slots 1 to 3 in the order the files are listed.
 * Each new-text label's Tag keeps the culture display name that the save button passes along with
 * the key. The shared flag UserSettings.onloneEditLanguagWnd is 1 while the window is open and 0
 * after it closes, and other windows check it before opening another editor.
 */
using System;
using System.Windows;
using QuavaTor.Businnes;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für BearbeitenSprache.xaml
    /// </summary>
    public partial class BearbeitenSprache : Window
    {
        private string key;
        private const int NumberLanguages = 3;

        /// <summary>
        /// The key names the text being edited; SetResources puts it into both first-language text
        /// boxes.
        /// </summary>
        public BearbeitenSprache(string key)
        {
            InitializeComponent();
            this.key = key;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetResources();

            // Window_Closed resets this flag to 0, so other windows see an editor as open only
            // between loading and closing.
            UserSettings.onloneEditLanguagWnd = 1;
            QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);
        }

        private void bntSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // Only a language whose new box differs from its old box is sent, one call per changed
            // language, with the Tag set in SetResources as the language; the window stays open
            // after saving.
            if (txtOldLanguage1.Text != txtNewLanguage1.Text)
            {
                Facade.Instance.setChangesLabel(key, (string)lblNewLanguage1.Tag, txtNewLanguage1.Text);
            }

            if (txtOldLanguage2.Text != txtNewLanguage2.Text)
            {
                Facade.Instance.setChangesLabel(key, (string)lblNewLanguage2.Tag, txtNewLanguage2.Text);
            }

            if (txtOldLanguage3.Text != txtNewLanguage3.Text)
            {
                Facade.Instance.setChangesLabel(key, (string)lblNewLanguage3.Tag, txtNewLanguage3.Text);
            }
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SetResources()
        {
            var paths = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

            var di = new System.IO.DirectoryInfo(paths);

            // Without a Resources folder the labels keep their XAML content and no Tag is set.
            if (!di.Exists)
            {
                return;
            }

            var i = 1;

            // Each file's root element needs an LCID attribute that parses as an integer locale
            // ID; an optional Name attribute is appended after a space, so Name "Custom" gives a
            // label of the display name followed by " Custom".
            foreach (var fi in di.GetFiles("*.xml"))
            {
                var filePath = System.IO.Path.Combine(paths, fi.Name);
                var langDefXmlDoc = new System.Xml.XmlDocument();
                langDefXmlDoc.Load(filePath);
                var langDefxEl = langDefXmlDoc.DocumentElement;
                var LanguageName = new System.Globalization.CultureInfo(Convert.ToInt32(langDefxEl.SelectSingleNode("@LCID").Value)).DisplayName;
                var msglangName = "";
                var msgxEl = langDefxEl.SelectSingleNode("@Name");

                if (msgxEl != null)
                {
                    msglangName = " " + msgxEl.Value;
                }

                // i counts files: the first three fill slots 1 to 3, and only slot 1 also gets the
                // key in its text boxes; each file from the fourth on shows one information
                // message instead.
                switch (i)
                {
                    case 1:
                        lblOldLanguage1.Text = LanguageName + msglangName;
                        lblNewLanguage1.Text = LanguageName + msglangName;
                        lblNewLanguage1.Tag = LanguageName;
                        txtOldLanguage1.Text = key;
                        txtNewLanguage1.Text = key;
                        break;
                    case 2:
                        lblOldLanguage2.Text = LanguageName + msglangName;
                        lblNewLanguage2.Text = LanguageName + msglangName;
                        lblNewLanguage2.Tag = LanguageName;
                        break;
                    case 3:
                        lblOldLanguage3.Text = LanguageName + msglangName;
                        lblNewLanguage3.Text = LanguageName + msglangName;
                        lblNewLanguage3.Tag = LanguageName;
                        break;
                    default:
                        MessageBox.Show(SuiteI18N.Res("DialogBearbeitenSpracheMsgWichtigeNeueSprache"),
                            SuiteI18N.Res("DialogBearbeitenSpracheMsgWichtigeNeueSpracheTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        break;
                }

                i++;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            UserSettings.onloneEditLanguagWnd = 0;
        }
    }
}
