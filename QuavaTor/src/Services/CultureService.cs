/*
 * Sets the current thread's culture from a language name, then merges a resource dictionary into
 * the window's resources. The dictionary is the one whose key equals the culture's string form, or
 * the default URI when no key matches. Both paths call RegistryService.writeCulture before
 * merging.
 */
using Evrolor.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace QuavaTor.Services {
    public class CultureService {
        public static void SetLang(String lang, Window main, Dictionary<string, Uri> resources, Uri standardUri) {  
            var culture = new System.Globalization.CultureInfo(lang);
            Thread.CurrentThread.CurrentCulture = culture;
            SetLanguageDictionary(main, resources, standardUri);
        }
        private static void SetLanguageDictionary(Window main, Dictionary<string, Uri> resources, Uri standardUri) {
            ResourceDictionary dict = new ResourceDictionary();
            bool found = false;
            foreach (string key in resources.Keys) {
                // Keys must match the culture name exactly as CultureInfo prints it, for example
                // "de-DE", not "de".
                if (Thread.CurrentThread.CurrentCulture.ToString().Equals(key)) {
                    Uri selectedLanguage = null;
                    if (resources.TryGetValue(key, out selectedLanguage)) {
                        dict.Source = selectedLanguage;
                        found = true;
                        RegistryService.writeCulture();
                        break;
                    }
                }
            } if (!found) {
                dict.Source = standardUri;
                RegistryService.writeCulture();
            }
            // The dictionary is appended, so dictionaries merged by earlier calls stay in the
            // collection.
            main.Resources.MergedDictionaries.Add(dict);
        }
    }
}
