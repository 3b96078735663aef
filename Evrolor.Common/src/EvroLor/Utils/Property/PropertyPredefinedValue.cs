namespace EvroLor.Utils.Property
{
    /// <summary>
    /// One value a List property offers. PropertyValueId 0 is a value not stored yet;
    /// IsForDelete marks one to be removed on the next save.
    /// </summary>
    public class PropertyPredefinedValue
    {
        public int PropertyValueId { get; set; }

        public string predefindedValue { get; set; }

        public bool IsForDelete { get; set; }
    }
}
