namespace EvroLor.Utils.Property
{
    /// <summary>
    /// The kind of value a property holds.
    /// </summary>
    public enum PropertyDataType
    {
        Text = 0,
        Boolean = 1,
        Number = 2,
        List = 3
    }
}
