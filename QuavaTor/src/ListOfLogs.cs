/*
 * Observable collection of LogData entries, so bound views see each change.
 */
using EvroLor.Utils;
using System.Collections.ObjectModel;

namespace QuavaTor
{
    public class ListOfLogs : ObservableCollection<LogData>
    {
        public ListOfLogs()
        {
        }
    }
}
