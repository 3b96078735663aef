namespace EvroLor.Common
{
    /// <summary>
    /// Click state of a node of the unit tree.
    /// </summary>
    public enum ClickStatusEnum
    {
        None_Clicked = 0,
        Default,
        Before,
        After
    }
}
