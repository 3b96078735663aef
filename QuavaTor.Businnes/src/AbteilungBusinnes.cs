/*
 * Declares a static method that takes an absence user and returns an organisational unit list.
 */
using EvroLor.UserManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace QuavaTor.Businnes
{
	public class AbteilungBusinnes
	{
		public static OrganisationalUnitList TestAuthOrgUnits(AbsenceUser _loggedUser)
		{
			return null;
		}
	}
}
