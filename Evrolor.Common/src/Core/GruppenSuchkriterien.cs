namespace Evrolor.Common.Core
{
    /// <summary>
    /// Search criteria for groups. A type of Unbestimmt (0) matches every type.
    /// </summary>
    public class GruppenSuchkriterien
    {
        public string Text { get; set; }
        public bool NurInBezeichnung { get; set; }
        public int AnzahlMitarbeiter { get; set; }
        public GruppenTyp Typ { get; set; }
    }
}
