namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// The group a setting of the sync service belongs to (column settingTyp of SyncServiceSettings).
    /// None stands for all groups when settings are loaded.
    /// </summary>
    public enum SyncSettingsTyp
    {
        None = 0,
        Agentur,
        Aggregation,
        Berichte,
        BerichtZeitausgabe,
        Company,
        EMailService,
        EmailService,
        EmailTemplate,
        EmailTemplates,
        Empfanger,
        EWS,
        FileImportExportService,
        Finger,
        FingerEnableSettings,
        FingerJob,
        FingerManagerGlobal,
        FingerPeriod,
        JobIntervalHasValue,
        JobStringHasValue,
        KernZeitSync,
        MAINTENANCE,
        Maintenance,
        MaintenanceUserImport,
        MaintenanceZEReport,
        Monitoring,
        Reminder,
        SMSErinnern,
        SMTP,
        SyncService,
        SyncServiceGlobal,
        SyncServiceMaintenance,
        TEMPLATECONFIG,
        Transport,
        UMBericht,
        UmBerichte,
        UMBerichtMonatAbschluss,
        UMWarninExpiryDate,
        Undefined,
        ZEBerichtBearbeitung,
        ZeBerichte,
        ZeitErfassung,
        ZEXMLAll,
        // groups the sync settings tab (003) uses
        EMail,
        IP,
        LogSetting,
        NA,
        Options,
        UserManagementReport,
        ZeiterfasstungReport,
        // The same groups under the names that other parts of the sync settings tab (003) and
        // the service (005) save and load them by: one value each, so one group is stored.
        // The tab's e-mail sub-tab saves some fields under MORNING_AFTERNOON, SMTPServer and
        // (the logo switch) FingerSetting, and loads them from SMTP.
        MORNING_AFTERNOON = SMTP,
        SMTPServer = SMTP,
        FingerSetting = SMTP,
        EXCHANGE = EWS,
        UM4_OFFICE = EWS,
        EmployeeSyncNotificationSettings = EWS,
        exchangeSettings = EWS,
        BIRTHDAY = Reminder,
        EMAILREMINDER = Reminder,
        OtherSetting = Reminder,
        FingerTypes = Finger,
        // The e-mail templates: the tab saves them in EmailTemplate and loads them from
        // EmailVorlage and Einstellungen; the service reads its core-time switch
        // (KernArbeitszeitSyncAus) there, which the tab saves in CORE.
        EmailVorlage = EmailTemplate,
        Einstellungen = EmailTemplate,
        CORE = EmailTemplate
    }
}
