namespace Evrolor.Common
{
    /// <summary>
    /// Whether a unit is expanded or checked in one of a user's tree views.
    /// </summary>
    public class TreeViewSettings
    {
        public ulong treeId { get; set; }

        public int UnitId { get; set; }

        public bool IsExpanded { get; set; }

        public bool IsChecked { get; set; }
    }
}
