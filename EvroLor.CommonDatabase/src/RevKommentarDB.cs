/*
 * Declares RevKommentarDB as a BaseDB subclass that adds no members of its own.
 */
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
    public class RevKommentarDB : BaseDB
    {
    }
}
