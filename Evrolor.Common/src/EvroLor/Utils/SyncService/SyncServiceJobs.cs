namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// The kind of a job of the sync service (column jobTyp of SyncJobs). The business layer
    /// queues some jobs under other names than the ones the sync service dispatches on; such a
    /// name is an alias with the same value, so the queued job runs as the job it means.
    /// </summary>
    public enum SyncServiceJobs
    {
        UMBericht = 1,
        UMReport = UMBericht,
        UMBerichtUnMit = UMBericht,

        ZEBericht = 2,
        ZEReport = ZEBericht,
        ZEBerichtUnMit = ZEBericht,

        EmailTemplateSenden = 3,
        SendMessagesJob = EmailTemplateSenden,

        SMS = 4,

        Maintenance = 5,
        Maintenans = Maintenance,

        OutOfOffice = 6,
        OutOfOfficeDay = OutOfOffice,

        SMSErinnern = 7,
        Reminder = SMSErinnern,

        KernArbeitszeit = 8,
        JedeMitabeiterArbeitsZeitBerechnung = KernArbeitszeit,

        EWSSyncronization = 9,
        EWS = EWSSyncronization,

        FingerPeriod = 10,
        FingerJob = FingerPeriod,

        OpenSPProcess = 11,

        // kinds of log entries of the mail client
        AbsenceEntryMail = 12,
        Bericht = 13,
        MitarbeiterNotif = 14,
        TestMail = 15,

        // expiry notices of user properties
        UMWarninExpiryDatumByUserOrOuthDate = 16,

        // the service itself being stopped (the log view shows them with the service entries)
        ServiceStop = 200,
        ServiceStopped = 201,

        // the log view hides entries of this number together with the message sending ones
        SendMessages = 202,
        EMailService = SendMessages
    }
}
