namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// A stored permission: group, area, the context within the area (0 = the whole area) and
    /// the permission given.
    /// </summary>
    public class BerechtigungenTemp
    {
        public int SicherGruppeId { get; set; }

        public SicherProperty Property { get; set; }

        public int KontextId { get; set; }

        public Berechtigungen Berechtigung { get; set; }
    }
}
