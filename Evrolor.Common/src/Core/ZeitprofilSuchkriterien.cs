namespace Evrolor.Common.Core
{
    /// <summary>
    /// Search criteria for time profiles. Duration bounds of 0 or less are not used.
    /// </summary>
    public class ZeitprofilSuchkriterien
    {
        public string Text { get; set; }
        public bool NurInBezeichnung { get; set; }
        public int VonDauer { get; set; }
        public int BisDauer { get; set; }
        public ZeitprofilStatus Status { get; set; }
    }
}
