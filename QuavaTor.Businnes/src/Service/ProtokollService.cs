/*
 * A thin static facade over the log store. Protocol entries are read through ProtokollDB with a
 * LogFilter, change logs are written through ChangeLogManager and read back through ProtokollDB by
 * type, subtype and property, and no state is kept between calls.
 */
using System.Collections.Generic;

using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.ChangeLog;
using System.Collections.ObjectModel;

namespace QuavaTor.Businnes.Service
{
   public class ProtokollService
    {

        public static ObservableCollection<Protokoll> GetProtokolle(LogFilter filter)
        {
            return ProtokollDB.GetProtokolle(filter);
        }

        public static void SaveChangeLog(ChangeLog log)
        {
            ChangeLogManager.SaveChangeLog(log);
        }

        public static List<ChangeLog> GetChangeLogs(ChangeLogTyp logTyp, ChangeLogSubTyp logSubTyp, ChangeLogProperty logProperty)
        {
            return ProtokollDB.GetChangeLogs(logTyp, logSubTyp, logProperty);
        }
    }
}
