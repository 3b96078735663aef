namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// The kind of value a personnel-file property holds.
    /// </summary>
    public enum PropertyDataTyp
    {
        Text = 0,
        Numerical,
        Boolean,
        Date,
        List
    }
}
