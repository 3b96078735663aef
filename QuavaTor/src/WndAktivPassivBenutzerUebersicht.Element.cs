namespace QuavaTor
{
    /// <summary>
    /// One row of WndAktivPassivBenutzerUebersicht: the user's name and unit path.
    /// </summary>
    public class AktivePassiveBenutzerElement
    {
        public string FullName { get; set; }

        public string OrgUnit { get; set; }
    }
}
