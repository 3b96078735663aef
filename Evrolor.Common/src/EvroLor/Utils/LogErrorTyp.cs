namespace EvroLor.Utils
{
    /// <summary>
    /// The kind of a log entry, from debug output to fatal errors.
    /// </summary>
    public enum LogErrorTyp
    {
        verbose = 0,
        Debug,
        BasicInformation,
        Info,
        Information,
        information,
        ExtenedInfo,
        ImortantInfo,
        Meldung,
        Warning,
        Warring,
        WarningsAndErrors,
        DataMissingOrIncomplete,
        Err,
        Error,
        error,
        Exception,
        ExceptionOccured,
        Fatal
    }
}
