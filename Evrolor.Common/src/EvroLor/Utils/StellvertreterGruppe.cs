namespace EvroLor.Utils
{
    /// <summary>
    /// The group (context KtxId) whose members stand in for a user.
    /// </summary>
    public class StellvertreterGruppe
    {
        public ulong KtxId { get; set; }

        public ulong UserID { get; set; }

        public StellvertreterGruppe(ulong ktxId)
        {
            KtxId = ktxId;
        }
    }
}
