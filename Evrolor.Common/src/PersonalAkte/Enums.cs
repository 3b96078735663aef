namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// The two folder trees of the personnel files: shared by all, and the one of each employee.
    /// </summary>
    public enum FolderTyp
    {
        Gemeinsam = 0,
        Individual = 1
    }

    /// <summary>
    /// A group of permissions: the own group of one user, or a group shared by several.
    /// </summary>
    public enum SicherGruppeTyp
    {
        Eigen = 0,
        Gemeinsam = 1
    }

    /// <summary>
    /// The areas of the personnel files that permissions are given for.
    /// </summary>
    public enum SicherProperty
    {
        PersonnelFiles = 0,
        Property = 1,
        DocTyps = 2,
        SicherPropertys = 3,
        History = 4
    }

    /// <summary>
    /// What a permission allows; Alles stands for all of them.
    /// </summary>
    public enum Berechtigungen
    {
        Alles = 0,
        Lesen = 1,
        Hinzufugen = 2,
        Andern = 3,
        Loschen = 4
    }

    /// <summary>
    /// The system role of a property; the property holding the document types is DocumentTyp.
    /// </summary>
    public enum SystemDocTyp
    {
        None = 0,
        DocumentTyp = 1
    }
}
