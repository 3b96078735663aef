using System.Collections.ObjectModel;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;

namespace Evrolor.Common.Core.Zeiterfassung.Berichte
{
    /// <summary>
    /// What every time-tracking report is made with: its type, its texts in the report language
    /// and the employees it covers.
    /// </summary>
    public class BasisBerichtOptionen
    {
        public BerichtTyp Typ { get; set; }

        public StringHashMap Lang { get; set; }

        public ObservableCollection<Mitarbeiter> Mitarbeiter { get; set; }
    }
}
