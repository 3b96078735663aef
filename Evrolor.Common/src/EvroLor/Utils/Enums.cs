namespace EvroLor.Utils
{
    /// <summary>
    /// Result of checking a new calendar entry against the rules of its type.
    /// </summary>
    public enum EntryCreationWarningLevel
    {
        OK = 0,
        BOOKING_CAN_CONTINUE,
        FORBIDDEN,
        // The entry checks of the program (CalendarEntryLocalService) combine levels as bits and
        // test each against NULL: ERROR offers only Cancel, IMPORTANT and SIENNA Continue/Cancel.
        NULL = OK,
        IMPORTANT = BOOKING_CAN_CONTINUE,
        ERROR = FORBIDDEN,
        SIENNA = 4
    }

    /// <summary>
    /// How a message to the user is to be shown.
    /// </summary>
    public enum AType
    {
        INFORMATION = 0,
        QUESTION,
        // the messages of the entry dialog about unset custom fields (WndCalendarEntry)
        Warn,
        Error
    }

    /// <summary>
    /// The kind of question the user may answer with "don't ask again".
    /// </summary>
    public enum ActionMessageTyp
    {
        entryExceedsLimit = 0,
        // the questions of the entry checks in the program (CalendarEntryLocalService, WndCalendarEntry)
        ENTRY_SAME_TYPE,
        SameEntryType,
        LowPriNotPossible,
        ChangeEntryType,
        DeputyEntryCollisionSkipResume,
        CalendarEntryUserInputSkip
    }

    public enum CalendarTyp
    {
        Personal = 0,
        Public,
        FromTeamleaders
    }

    public enum DateListType
    {
        Region = 0,
        Ferien,
        UserDefined
    }

    public enum DateListEntryType
    {
        FIXED_DATE = 0,
        ROTATION,
        RELATED_TO_EASTER,
        RELATED_TO_OTHER_HOLIDAY,
        COMPLEX
    }

    /// <summary>
    /// Status of a deputy on a calendar entry, as stored (status1 .. status5).
    /// </summary>
    public enum DeputyStatus
    {
        NONE = 0,
        REQUEST = 1,
        APPROVE = 2,
        CANCELREQUEST = 3
    }

    /// <summary>
    /// Whether an entry type asks for a deputy, as stored (deputyActivation).
    /// </summary>
    public enum DeputyTypesOfActivation
    {
        UNDEFINED = 0,
        OPTIONALLY = 1,
        MANDATORY = 2
    }

    // Pattern of a series of calendar entries.
    public enum SerienMusterEnum
    {
        DAY = 0,
        WEEK,
        MONTH
    }

    public enum EveryDayEnum
    {
        EVERYDAY = 0,
        EVERYXWORKDAY
    }

    public enum EndDateTypCalculateEnum
    {
        EndDate = 0,
        CountRepeats
    }

    public enum OnMonthlyByEnum
    {
        byDay = 0,
        byWeekDay
    }

    /// <summary>
    /// Time of day of an event in the time-tracking calendar.
    /// </summary>
    public enum EventTimeTypes
    {
        WholeDay = 0,
        MorningHalfDay,
        AfternoonHalfDay,
        Uberstunden
    }

    /// <summary>
    /// Who gets an out-of-office reply from outside the organisation. The Exchange (EWS) code
    /// and the Graph code name the same four settings differently.
    /// </summary>
    public enum ExternalMsgOptions
    {
        ExceptExternal = 0,
        Nichts = ExceptExternal,
        OnlyContacts = 1,
        NurAlarm = OnlyContacts,
        External = 2,
        NachrichtsText = External,
        Never = 3,
        NullArschloch = Never
    }

    /// <summary>
    /// Mode of a person on a fingerprint terminal, as stored (mode).
    /// </summary>
    public enum FingerReaderMode
    {
    }

    /// <summary>
    /// Core-time status of a user, stored as its number in TimeTableCore.status; 5 is the
    /// value the presence check of ArbeitstagDB looks for. The sync service writes a row when
    /// the status changes: no core time now, or present, on a break or not clocked in during it.
    /// </summary>
    public enum KernArbeitsZeitStatus
    {
        KeineKernzeit = 0,
        Abwesend = 1,
        Pause = 2,
        Anwesend = 5
    }

    public enum Gender
    {
        NONE = 0,
        NULL = NONE,
        MALE = 1,
        FEMALE = 2
    }

    /// <summary>
    /// Period a scheduled report covers relative to its run (the current or the last year,
    /// month, week or day); Fixe keeps the stored period. As stored: a job that runs daily,
    /// weekly or monthly defaults to 1, a yearly one to 5.
    /// </summary>
    public enum BerichtRelativeView
    {
        Fixe = 0,
        DiesesJahr = 1,
        DiesenMonat = 2,
        DieseWoche = 3,
        Heute = 4,
        LetztesJahr = 5,
        VorigenMonat = 6,
        LetzteWoche = 7,
        Gestern = 8
    }

    /// <summary>
    /// The context that 004 queues sync service jobs with (SyncJobs.contextTyp): 1, which the job
    /// runners take as a run by hand (reminder, core time: deleted after the run) and, for
    /// OutOfOfficeDay, as the daily pass that AddOutOfOfficeDayJob keeps.
    /// </summary>
    public enum BerichtzeitraumTyp
    {
        Zeitraum_Vom_Bis = 1
    }

    public enum AnforderungContextTyp
    {
        UM_UserOrOuthDate = 0
    }

    public enum BerichtToSentTyp
    {
    }

    /// <summary>
    /// Which users GetUserList(appVisible) gives: 1 the users shown in the program (as the
    /// out-of-office pass asks with GetUserList(1)).
    /// </summary>
    public enum ShowUsersFilter
    {
        AllUsersWOInactiveUsers = 1
    }

    /// <summary>
    /// Kind of a booking of a fingerprint terminal.
    /// </summary>
    public enum BuchungTyp
    {
        Login = 0,
        Logout,
        Ankunft,
        Gehen
    }

    public enum NettoZeitKorrekturTyp
    {
        Login = 0,
        Logout
    }

    public enum PropertyFrequencyType
    {
        Day = 0,
        Week,
        Month,
        Year
    }

    public enum LogKategorie
    {
        Info = 0,
        Error = 1
    }

    /// <summary>
    /// Kind of the object a log entry belongs to, as stored (kontextTypID).
    /// </summary>
    public enum LogKontextTyp : long
    {
    }

    public enum MitarbeiterSortEnum
    {
        Name = 0,
        Nachname,
        Firstname,
        Surname,
        PersonalNumber,
        PRS,
        MitarbeiterLevel,
        Hierarchy,
        BY_NO,
        None,
        Timestamp,
        JobTitle
    }

    public enum ModulList
    {
        Kalender = 0,
        AWStar08,
        InfoBoard,
        NetzZeit,
        Qualifikation,
        ExportPersonal,
        ImportExcel,
        ImportKdData,
        AutomaticReporting,
        DomainMigration,
        Reminder,
        // licensed with the product but not shown to the user (Wndlizenzen)
        Organisatzionseinheit
    }

    public enum ProduktList
    {
        UM4 = 0,
        ZEITERFASSUNG = 1,
        Zeiterfassung = ZEITERFASSUNG,
        ZEITERFASSUNG_SYNCSERVICE = 2,
        // the time-clock product; the licence dialog shows no user counts while it is the active one
        Zeit = 3
    }

    public enum NodeTypeSkill
    {
        Category = 0,
        Skill
    }

    /// <summary>
    /// Style of a report cell, written as its number into the report data.
    /// </summary>
    public enum ReportCellStyle
    {
        OK = 0,
        TEXT,
        ACHTUNG,
        ERSTER_HEADER
    }

    /// <summary>
    /// The level of a membership in OrganisationalUnit_has_User (a leader's is 2, as the
    /// department window writes it and the leader lists read it).
    /// </summary>
    public enum UnitLevelType
    {
        None = 0,
        Leader = 2
    }

    public enum PausenabzugArt
    {
        Standard = 0,
        Jugendliche
    }

    public enum SyncTypEnum
    {
        Program = 0,
        Einstellungen,
        UserHasUnit,
        ZEProjektZuweisung,
        // data of a user changed (the employee editor: card, picture ...)
        UserSyncTyp,
        // a calendar entry was made for the user
        neuerKalendereintrag
    }

    /// <summary>
    /// What changed for the users when a sync object of type UserSyncTyp is written for all users
    /// (user id 0).
    /// </summary>
    public enum MitarbeiterSyncSubTypEnum
    {
        ALAdded = 1
    }

    public enum SyncSubTyp
    {
        SYNC_UPDATE = 0
    }

    public enum TreeViewControlTypEnum
    {
        undefined = 0,
        NONE,
        ALL,
        USERS_ONLY,
        // tree types the 003 tree controls name
        Checke,
        CopyFilters_u_Permissions,
        Hojem
    }

    /// <summary>
    /// What an action on a time stamp (a row of TimeTableActions) records. Buchung (2) is the
    /// booking of the stamp itself with its time; the sync service looks for it to find a
    /// terminal booking that was already taken over.
    /// </summary>
    public enum TimeTableActionTypes
    {
        UrlaubsAntrag = 0,
        UrlaubsStorno = 1,
        Buchung = 2,
        EndpointKorrektur = 3
    }

    /// <summary>
    /// Finding of the check of a time stamp before a month is closed.
    /// </summary>
    public enum TimeTableIssue
    {
        None = 0,
        NoPendantKommt,
        NoPendantGeht,
        ProjectMismatchKommt,
        KundeMismatchKommt,
        MstKommtGehtNichtAkziptiert
    }

    public enum UeberstundenkontoTyp
    {
        Standardkonto = 0
    }

    /// <summary>
    /// How an entry takes from or adds to the overtime account. The values are the ones the
    /// payments tab passes on (-1 payout, -5 time off in lieu).
    /// </summary>
    public enum UberstundenEintragArt
    {
        Auszahlen = -1,
        EinmaligeUeberstundengutschrift = -2,
        Reduzierung = -3,
        AbfeiernVonGleitzeitkonto = -5,
        ZuschlagTaxAusbezahlen = -6,
        ZuschlagFreeAusbezahlen = -7,
        ZuschlageTaxConvertToZeitsaldo = -8,
        ZuschlageTaxFreeConvertToZeitsaldo = -9,
        // The accounts the payments tab of an employee lists (positive values: accounts, not
        // withdrawals).
        RestzeitBuchung = 1,
        Seminar = 2,
        Mehrarbeit = 3,
        Nachtarbeit = 4,
        Gleitzeit = 5,
        Zuschlag25 = 6,
        Zuschlag50 = 7,
        Zuschlag100 = 8,
        ZuschlagSumme = 9
    }

    /// <summary>
    /// How a user logged in: with name and password, or with the Windows account.
    /// </summary>
    public enum LoginMethod
    {
        STANDARD_LOGIN = 0,
        ADVANCED_LOGIN
    }

    /// <summary>
    /// Who gets a scheduled report.
    /// </summary>
    public enum ToSentTyp
    {
        AllUsers = 0,
        MitarbeiterAus = 1
    }

    /// <summary>
    /// Which team leader gets the entries of a user in the Exchange sync.
    /// </summary>
    public enum TeamLeaderOptions
    {
        firstTeamLeader = 0,
        sameUnit = 1,
        // every team leader of the user's units (sync settings tab)
        AllAL = 2
    }
}
