namespace QuavaTor.Common.Interface
{
    /// <summary>
    /// The business facade of the suite (QuavaTor.Businnes.AbstractFacade). No caller works
    /// through the interface, so it names no members.
    /// </summary>
    public interface IFacade
    {
    }
}
