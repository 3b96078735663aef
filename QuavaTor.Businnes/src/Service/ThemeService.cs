/*
 * Static pass-throughs to ThemeDB for theme colours stored as key/value pairs per theme ID: set,
 * read, clear all and count records. GetThemeColor returns whatever ThemeDB gives back, and its
 * string.Empty start value is always overwritten.
 */
using System.Windows;

using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;


namespace QuavaTor.Businnes.Service
{
    public class ThemeService
    {
        public static void ClearAll()
        {
            ThemeDB.ClearAll();
        }

        public static bool SetThemeColor(int themeId, string key, string value)
        {
            return ThemeDB.SetThemeColor(themeId, key, value);
        }

        public static string GetThemeColor(int themeId, string key)
        {
            string retVal = string.Empty;
            retVal = ThemeDB.GetThemeColor(themeId, key);
            return retVal;
        }

        public static int NummberOfRecords()
        {
            return ThemeDB.NummberOfRecords();
        }
    }

}
