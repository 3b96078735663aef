using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Evrolor.Common;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Service für Zuschlage
    /// </summary>
    public class ZuschlagService
    {
        /// <summary>
		/// Erstellt oder ändert Zuschlag Einstellungen
		/// </summary>
		public static void SaveZuschlagEinstellungen(Zuschlag  zuschlag)
        {
            SingletonBusinessFacade.Instance.SaveZuschlagEinstellungen(zuschlag);
        }

        /// <summary>
        /// Get Zuschlag Einstellungen
        /// </summary>
        public static ZuschlagEinstellungen GetZuschlagEinstellungen( )
        {
            return SingletonBusinessFacade.Instance.GetZuschlagEinstellungen();
        }

		/// <summary>
		/// Zuschlag Einstellungen löschen
		/// </summary>
		public static void DeleteZuschlagEinstellungen(Zuschlag  zuschlag)
        {
            // This deletes by calling SaveZuschlagEinstellungen on the facade with the given
            // Zuschlag.
            SingletonBusinessFacade.Instance.SaveZuschlagEinstellungen(zuschlag);
        }
	}
}
