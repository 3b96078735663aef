namespace Evrolor.Common
{
    /// <summary>
    /// A mail address with its display name, as a recipient in a Graph message.
    /// </summary>
    public class EmailAddressModel
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public EmailAddressModel(string address, string name)
        {
            Address = address;
            Name = name;
        }
    }
}
