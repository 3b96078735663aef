namespace QuavaTor
{
    /// <summary>
    /// Which existing entries WndEintrageNeuberechnen asks to recalculate; RewriteNone (the
    /// default) when the dialog is closed without Continue.
    /// </summary>
    public enum RewriteSelection
    {
        RewriteNone,
        RewriteAll
    }
}
