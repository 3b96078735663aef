using System;
using System.Globalization;

namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// One setting of the sync service (a row of SyncServiceSettings): group, context (0 or the id
    /// of the job or template it belongs to), name and value as text. The To... methods read the
    /// value in the forms the settings are written in and give the default when it is missing or
    /// cannot be read.
    /// </summary>
    public class SyncSetting
    {
        public SyncSettingsTyp SettingsTyp { get; set; }

        public int ContextId { get; set; }

        public string Setting { get; set; }

        public string Value { get; set; }

        public SyncSetting(SyncSettingsTyp settingsTyp, int contextId, string setting)
        {
            SettingsTyp = settingsTyp;
            ContextId = contextId;
            Setting = setting;
        }

        public SyncSetting(SyncSettingsTyp settingsTyp, int contextId, string setting, string value) : this(settingsTyp, contextId, setting)
        {
            Value = value;
        }

        /// <summary>
        /// "True"/"False" (any case) or a number, where anything but 0 is true.
        /// </summary>
        public bool ToBool(bool defaultValue = false)
        {
            string text = (Value ?? "").Trim();
            bool result;
            if (bool.TryParse(text, out result))
                return result;
            int number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number != 0;
            return defaultValue;
        }

        public int? ToInt(int? defaultValue = null)
        {
            int result;
            if (int.TryParse((Value ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Numbers are written with the culture of the writing program (double.ToString()), so
        /// the current culture is tried before the invariant one.
        /// </summary>
        public double ToDouble(double defaultValue = 0)
        {
            string text = (Value ?? "").Trim();
            double result;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
                return result;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Dates are written as yyyyMMdd; other date texts are read as well.
        /// </summary>
        public DateTime? ToDateTime(DateTime? defaultValue = null)
        {
            string text = (Value ?? "").Trim();
            DateTime result;
            if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            if (text.Length > 0 && DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// A plain number is hours (as the tab's time pickers write it, e.g. 8.5), else a time
        /// span text such as 08:30.
        /// </summary>
        internal TimeSpan? ToTimeSpan(TimeSpan? defaultValue = null)
        {
            string text = (Value ?? "").Trim();
            double hours;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out hours))
                return TimeSpan.FromHours(hours);
            TimeSpan result;
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }
    }
}
