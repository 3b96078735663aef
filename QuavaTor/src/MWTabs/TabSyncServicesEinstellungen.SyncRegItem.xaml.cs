/*
 * Holds a setting key with its current value, a second value slot valueNew, and the
 * SyncSettingsEnum entry and SyncSettingsTyp it belongs to. The type stays Undefined until code
 * sets it. The partial tab class contributes no members here.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data.Exceptions;

namespace QuavaTor.MWTabs
{
    /// <summary>Interaktionslogik für TabSyncServicesEinstellungen.xaml</summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
    }

    internal class SyncRegItem
    {
        internal string key;
        internal string value;
        internal string valueNew;
        internal SyncSettingsEnum setting;
        internal SyncSettingsTyp settingTyp = SyncSettingsTyp.Undefined;

        /// <summary>
        /// Sets value to null explicitly; valueNew and setting keep their defaults under both
        /// constructors.
        /// </summary>
        internal SyncRegItem(string k)
        {
            key = k;
            value = null;
        }

        internal SyncRegItem(string k, string v)
        {
            key = k;
            value = v;
        }
    }
}
