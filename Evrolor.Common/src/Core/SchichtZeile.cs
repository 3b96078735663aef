/*
 * Holds one row of cells in an ObservableCollection that starts empty, so adding or removing cells
 * raises change notifications.
 */
using System.Collections.ObjectModel;

namespace Evrolor.Common.Core
{
    public class SchichtZeile : PropertyChangedBase
    {
        public ObservableCollection<SchichtZelle> Zellen { get; set; } = new ObservableCollection<SchichtZelle>();
    }
}
