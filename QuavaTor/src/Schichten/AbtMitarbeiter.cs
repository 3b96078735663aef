/*
 * Plain property bag deriving from ObservableObject that holds a Bezeichnung string, the
 * IsAbteilung flag, a Hoehe integer and a MitarbeiterId.
 */
using EvroLor.Utils;

namespace QuavaTor.Schichten
{
    public class AbtMitarbeiter : ObservableObject
    {
        public string Bezeichnung { get; set; }
        public bool IsAbteilung { get; set; }
        public int Hoehe { get; set; }
        public ulong MitarbeiterId { get; set; }
    }
}
