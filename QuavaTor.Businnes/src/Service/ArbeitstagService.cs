using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using System;

namespace QuavaTor.Businnes.Service
{
	public class ArbeitstagService
	{
		/// <summary>
		/// Diese Methode liefert die Ergebnisse für einen User über den aktuellen
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public static UserStatus GetCurrentStatus(ulong userId)
		{
			// The facade takes a signed id, so the unsigned id is cast to long.
			return SingletonBusinessFacade.Instance.GetCurrentStatus((long)userId);
		}

		/// <summary>
		/// Dies ist eine Hilfsmethode um den letzten Kern Status zu holen falls eine zeitkritische Situation bei start/pause/stop mal schief geht.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public static KernArbeitsZeitAction GetLastKernStatus(ulong userId)
		{
			// Fallback to read the last stored core status when a start, pause or stop went wrong.
			return ArbeitstagDB.GetLastKernStatus(userId);
		}

		public static void SaveNewKernStatus(KernArbeitsZeitAction newStatus)
		{
			ArbeitstagDB.SaveNewKernStatus(newStatus);
		}

		public static bool IsPartTimeWas(ulong userId, DateTimeOffset start, DateTimeOffset end)
		{
			// Asks the data layer whether the user worked part time between start and end.
			return ArbeitstagDB.IsPartTimeWas(userId, start, end);
		}
	}
}
