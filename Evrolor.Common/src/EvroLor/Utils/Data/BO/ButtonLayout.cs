namespace EvroLor.Utils.Data.BO
{
    /// <summary>
    /// The buttons WndActionMessages offers (set by its caller before it is shown).
    /// </summary>
    public enum ButtonLayout
    {
        OKCancel,
        YesNo,
        YesNoCancel,
        YesNoContinue,
        CancelOnly,
        CancelResolve,
        ContinueCancel,
        ContinueCancelOnly,
        OkAbort
    }
}
