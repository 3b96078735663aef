/*
 * Strips authorisations whose ID is UM_OPTIONS_RESTRICTED from the given list, changing it in
 * place and returning that same list.
 */
using System.Collections.Generic;
using EvroLor.Common;
using EvroLor.UserManagement;

namespace QuavaTor.Businnes
{
  public class AuthorisationBusinnes
  {
    public static AuthorisationList RemoveResricted(AuthorisationList list)
    {
      AuthorisationList newList = new AuthorisationList();
      foreach (Authorisation item in list)
      {
        if (item.ID == "UM_OPTIONS_RESTRICTED")
        {
          newList.Add(item);
        }
      }

      // Removal waits until the first loop ends, so the list is not changed while it is being
      // enumerated.
      foreach (Authorisation item in newList)
      {
        list.Remove(item);
      }
      return list;
    }
  }
}
