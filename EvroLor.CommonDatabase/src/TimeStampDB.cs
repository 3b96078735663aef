/*
 * Declares a BaseDB subclass that adds no members of its own.
 */
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
   public class TimeStampDB : BaseDB
    {


    }
}
