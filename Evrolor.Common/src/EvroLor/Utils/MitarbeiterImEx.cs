namespace EvroLor.Utils
{
    /// <summary>
    /// An employee as imported from a file, with the Windows account (domain and user) to
    /// link.
    /// </summary>
    public class MitarbeiterImEx
    {
        public ulong ID { get; set; }

        public string FirstName { get; set; }

        public string SurName { get; set; }

        public string PersonalNumber { get; set; }

        public string Email { get; set; }

        public string ADDomain { get; set; }

        public string ADUser { get; set; }
    }
}
