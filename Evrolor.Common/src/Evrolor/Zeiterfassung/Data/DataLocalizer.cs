using System;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// Texts the data layer hands back to a booking terminal, which has no translation of its
    /// own.
    /// </summary>
    public class DataLocalizer
    {
        public static DataLocalizer Instance { get; } = new DataLocalizer();

        private DataLocalizer()
        {
        }

        /// <summary>
        /// The rejection of a booking outside the department's net-time window, given in hours of
        /// the day (7.5 = 07:30): "Abgelehnt! NettoZeit von 07:30 bis 18:00 ist definiert".
        /// </summary>
        public string LocalizeNettoZeitMessage(double von, double bis)
        {
            return "Abgelehnt! NettoZeit von " + Uhrzeit(von) + " bis " + Uhrzeit(bis) + " ist definiert";
        }

        private static string Uhrzeit(double stunden)
        {
            TimeSpan zeit = TimeSpan.FromMinutes(Math.Round(stunden * 60));
            return ((int)zeit.TotalHours).ToString("00") + ":" + zeit.Minutes.ToString("00");
        }
    }
}
