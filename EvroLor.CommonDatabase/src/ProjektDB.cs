/*
 * Delegates project lookup to the shared SingletoneUM instance, passing forceReload through
 * unchanged and running no SQL itself.
 */
using System.Data.SqlClient;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;


namespace EvroLor.CommonDatabase
{
	public class ProjektDB : BaseDB
	{
		
		public static DateListCollection GetAllProjects(bool forceReload = false)
		{
				return SingletoneUM.Instance.am.GetProjects(forceReload);
		}
	}
}
