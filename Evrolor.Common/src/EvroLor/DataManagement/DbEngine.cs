namespace EvroLor.DataManagement
{
    /// <summary>
    /// The database system a data manager talks to.
    /// </summary>
    public enum DbEngine
    {
        MSSQLServer
    }
}
