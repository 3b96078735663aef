namespace EvroLor.Utils.Property
{
    /// <summary>
    /// Which program's properties (the properties of the employees, of the portable app, ...).
    /// </summary>
    public enum PropertyAppType
    {
        Mitarbeiter = 0,
        EvroLorPortable = 1,
        // the filter of the program's main window (MainWindow.LoadPropertyFilterForMainWnd)
        QuavaTorMainWnd = 2
    }
}
