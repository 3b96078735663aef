namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// An e-mail template: its name, subject and text. IsChanged marks an edited template that
    /// still has to be saved.
    /// </summary>
    public class EmailTemplate
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string SubjectTemplate { get; set; }

        public string Template { get; set; }

        public bool IsChanged { get; set; }
    }
}
