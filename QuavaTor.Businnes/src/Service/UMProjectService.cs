/*
 * Returns all projects from ProjektDB as a DateListCollection and passes forceReload straight
 * through.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace QuavaTor.Businnes.Service
{
  public  class UMProjectService
    {
       
        public static DateListCollection GetAllProjects(bool forceReload=false)
        {
            return ProjektDB.GetAllProjects(forceReload);
        }

    }
}
