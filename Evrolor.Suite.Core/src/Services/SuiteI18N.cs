using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Evrolor.Suite.Core.Services
{
    /// <summary>
    /// Texts of the user interface. They come from the language files the program loads
    /// (Resources\*.xml beside the program, root element with a decimal LCID attribute and one
    /// Text element per key: &lt;Text Key="..."&gt;text&lt;/Text&gt;).
    /// </summary>
    public static class SuiteI18N
    {
        // The program's default language: UserSettings.UILanguage and the lang parameters of the
        // services default to it, and MainWindow.LoadResources falls back to its file.
        private const string DefaultLanguage = "de-DE";

        private static readonly object sync = new object();
        private static Dictionary<int, string> files;
        private static readonly Dictionary<int, Dictionary<string, string>> texts = new Dictionary<int, Dictionary<string, string>>();

        /// <summary>
        /// The text of key in the language lang (a culture name such as "de-DE"), or in the current
        /// UI language when lang is null. A language without a file uses the default language's
        /// file; with no text for the key the key itself comes back. Also called as "key".Res().
        /// </summary>
        public static string Res(this string key, string lang = null)
        {
            CultureInfo culture = lang == null ? CultureInfo.CurrentUICulture : new CultureInfo(lang);
            Dictionary<string, string> language = Texts(culture.LCID) ?? Texts(new CultureInfo(DefaultLanguage).LCID);

            string text;
            if (language != null && language.TryGetValue(key, out text))
                return text;
            return key;
        }

        private static Dictionary<string, string> Texts(int lcid)
        {
            lock (sync)
            {
                if (files == null)
                    files = FindFiles();

                Dictionary<string, string> language;
                if (texts.TryGetValue(lcid, out language))
                    return language;

                string path;
                if (files.TryGetValue(lcid, out path))
                {
                    language = new Dictionary<string, string>();
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(path);
                    foreach (XmlElement element in xmlDocument.DocumentElement.SelectNodes("Text"))
                        language[element.GetAttribute("Key")] = element.InnerText;
                }
                texts[lcid] = language;
                return language;
            }
        }

        /// <summary>
        /// The language files by the LCID on their root, read as MainWindow.LoadResources reads
        /// them; where several files share an LCID the last one wins.
        /// </summary>
        private static Dictionary<int, string> FindFiles()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"));
            if (!directoryInfo.Exists)
                return result;

            foreach (FileInfo file in directoryInfo.GetFiles("*.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(file.FullName);
                int lcid = Convert.ToInt32(xmlDocument.DocumentElement.SelectSingleNode("@LCID").Value, 10);
                result[lcid] = file.FullName;
            }
            return result;
        }

        // Labels the XAML binds with x:Static (MWTabs/TabBenutzerUrlaubsdaten.xaml).
        public static string DialogMitarbeiterTab2AJahr => Res("DialogMitarbeiterTab2AJahr");
        public static string DialogMitarbeiterTab2AProzentUrlaub => Res("DialogMitarbeiterTab2AProzentUrlaub");
        public static string DialogMitarbeiterTab2ASchuldigerSonderUrlaub => Res("DialogMitarbeiterTab2ASchuldigerSonderUrlaub");
        public static string DialogMitarbeiterTab2ASchuldigerUrlaub => Res("DialogMitarbeiterTab2ASchuldigerUrlaub");
        public static string DialogMitarbeiterTab2ATotalUrlaub => Res("DialogMitarbeiterTab2ATotalUrlaub");
        public static string DialogMitarbeiterTab2ATotalUrlaubRest => Res("DialogMitarbeiterTab2ATotalUrlaubRest");
        public static string DialogMitarbeiterTab2AVerwendung => Res("DialogMitarbeiterTab2AVerwendung");
        public static string DialogMitarbeiterTab2AVortrag => Res("DialogMitarbeiterTab2AVortrag");
        public static string DialogMitarbeiterTab2AktuelleTageLabel => Res("DialogMitarbeiterTab2AktuelleTageLabel");
        public static string DialogMitarbeiterTab2EintrittsdatumLabel => Res("DialogMitarbeiterTab2EintrittsdatumLabel");
        public static string DialogMitarbeiterTab2JahresUrlaubAnzahlStundenLabel => Res("DialogMitarbeiterTab2JahresUrlaubAnzahlStundenLabel");
        public static string DialogMitarbeiterTab2JahresUrlaubAnzahlTagenLabel => Res("DialogMitarbeiterTab2JahresUrlaubAnzahlTagenLabel");
        public static string DialogMitarbeiterTab2JahresUrlaubBeiStundenLabel => Res("DialogMitarbeiterTab2JahresUrlaubBeiStundenLabel");
        public static string DialogMitarbeiterTab2JahresUrlaubBeiTagenLabel => Res("DialogMitarbeiterTab2JahresUrlaubBeiTagenLabel");
        public static string DialogMitarbeiterTab2JahresUrlaubLabel => Res("DialogMitarbeiterTab2JahresUrlaubLabel");
        public static string DialogMitarbeiterTab2ToolBtnApply => Res("DialogMitarbeiterTab2ToolBtnApply");
        public static string DialogMitarbeiterTab2ToolBtnBearbeiten => Res("DialogMitarbeiterTab2ToolBtnBearbeiten");
        public static string DialogMitarbeiterTab2ToolBtnDrucken => Res("DialogMitarbeiterTab2ToolBtnDrucken");
        public static string DialogMitarbeiterTab2ToolBtnEintragsUbersicht => Res("DialogMitarbeiterTab2ToolBtnEintragsUbersicht");
        public static string DialogMitarbeiterTab2ToolBtnLoschen => Res("DialogMitarbeiterTab2ToolBtnLoschen");
        public static string DialogMitarbeiterTab2ToolBtnNeues => Res("DialogMitarbeiterTab2ToolBtnNeues");
        public static string DialogMitarbeiterTab2ToolBtnNewCalculate => Res("DialogMitarbeiterTab2ToolBtnNewCalculate");
        public static string DialogMitarbeiterTab2UberTrageLabel => Res("DialogMitarbeiterTab2UberTrageLabel");
        public static string DialogMitarbeiterTab2VerbrauchtLabel => Res("DialogMitarbeiterTab2VerbrauchtLabel");
        public static string DialogMitarbeiterTab2VerfallsdatumBisLabel => Res("DialogMitarbeiterTab2VerfallsdatumBisLabel");
        public static string DialogMitarbeiterTab2VerfallsdatumLabel => Res("DialogMitarbeiterTab2VerfallsdatumLabel");
        public static string DialogMitarbeiterTab2VerwendbarLabel => Res("DialogMitarbeiterTab2VerwendbarLabel");
    }
}
