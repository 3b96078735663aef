/*
 * Kinds of shift overview, each with a Description holding a label string.
 */
namespace QuavaTor.Schichten
{
    /// <summary>
    /// The values 1, 5, 6 and 7 leave gaps, so 0 and the numbers in between match no member.
    /// </summary>
    public enum SchichtuebersichtArt
    {
        [global::System.ComponentModel.Description("LblGruppen")]
        Gruppen = 1,

        [global::System.ComponentModel.Description("LblAbteilungen")]
        AbteilungenMitarbeiter = 5,

        [global::System.ComponentModel.Description("LblTageSchichten")]
        TageSchichten = 6,

        [global::System.ComponentModel.Description("LblWocheSchichten")]
        WocheSchichten = 7
    }
}
