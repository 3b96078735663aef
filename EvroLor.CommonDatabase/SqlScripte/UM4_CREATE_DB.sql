-- Schema of the user and absence management and of the tables the whole suite shares (licence,
-- reports, change log, sync service), the procedure GetGlobalParameter and the rows the program
-- expects in every database. Run on a new, empty database; GO ends each batch.

CREATE TABLE [dbo].[User] (
    [userID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [surname] nvarchar(100) NULL,
    [firstname] nvarchar(100) NULL,
    [loginName] nvarchar(100) NULL,
    [loginPassword] nvarchar(256) NULL,
    [ntsid] varchar(512) NULL,
    [isoCardId] bigint NOT NULL DEFAULT (0),
    [visible] bit NOT NULL DEFAULT (1),
    [appVisible] bit NOT NULL DEFAULT (1),
    [entryDate] datetime NOT NULL DEFAULT ('19000101'),
    [retirementDate] datetime NOT NULL DEFAULT ('22000101'),
    [StellvertreterGruppe] bigint NULL,
    [obligatorySubstitutes] int NULL,
    [userProperty1] bit NULL,
    [defaultDeputyID] bigint NULL,
    [defaultDeputy2ID] bigint NULL,
    [defaultDeputy3ID] bigint NULL,
    [defaultDeputy4ID] bigint NULL,
    [defaultDeputy5ID] bigint NULL,
    [exchangeSyncOwnInPersonal] bit NOT NULL DEFAULT (0),
    [exchangeSyncOwnInPublic] bit NOT NULL DEFAULT (0),
    [exchangeSyncMembersInPersonal] bit NOT NULL DEFAULT (0),
    [sapNumber] nvarchar(50) NULL,
    [email] nvarchar(256) NULL,
    [personalNumber] nvarchar(50) NULL,
    [position] nvarchar(100) NULL,
    [gender] int NOT NULL DEFAULT (0),
    [birthday] datetime NULL,
    [memo] nvarchar(max) NULL,
    [substitutionRequired] bit NOT NULL DEFAULT (0),
    [urlaubsTeilAbzugAktiv] bit NOT NULL DEFAULT (0),
    [entryApprovalCount] int NOT NULL DEFAULT (1),
    [userDefinedApproval] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[OrganisationalUnit] (
    [organisationalUnitID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [organisationalUnitName] nvarchar(200) NOT NULL,
    [foreColor] int NOT NULL DEFAULT (-16777216),
    [backColor] int NOT NULL DEFAULT (-1),
    [exchangeCalendar] nvarchar(256) NULL,
    [minPresentUsers] int NOT NULL DEFAULT (0),
    [maxAbsentUsers] int NOT NULL DEFAULT (0),
    [parentOrganisationalUnitID] int NOT NULL DEFAULT (0),
    [exchangeStoreID] nvarchar(512) NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[OrganisationalUnit_has_User] (
    [organisationalUnitID] int NOT NULL,
    [userID] bigint NOT NULL,
    [unitUserTypeID] varchar(20) NOT NULL,
    [unitUserLevelID] tinyint NOT NULL DEFAULT (0),
    [priority] int NOT NULL DEFAULT (0),
    CONSTRAINT [PK_OrganisationalUnit_has_User] PRIMARY KEY ([organisationalUnitID], [userID], [unitUserTypeID], [unitUserLevelID])
)
GO

-- Rights: the known rights, those granted to (or withheld from) a user, and those of the
-- members (level 0), assistants (1) or leaders (2) of a unit.
CREATE TABLE [dbo].[Authorisation] (
    [authorisationID] varchar(100) NOT NULL PRIMARY KEY,
    [description] nvarchar(400) NULL
)
GO

CREATE TABLE [dbo].[User_Has_Authorisation] (
    [userID] bigint NOT NULL,
    [authorisationID] varchar(100) NOT NULL,
    [allowed] bit NOT NULL DEFAULT (1),
    CONSTRAINT [PK_User_Has_Authorisation] PRIMARY KEY ([userID], [authorisationID])
)
GO

CREATE TABLE [dbo].[OrganisationalUnit_Has_Authorisation] (
    [organisationalUnitID] int NOT NULL,
    [unitUserLevelID] tinyint NOT NULL,
    [authorisationID] varchar(100) NOT NULL,
    [allowed] bit NOT NULL DEFAULT (1),
    CONSTRAINT [PK_OrganisationalUnit_Has_Authorisation] PRIMARY KEY ([organisationalUnitID], [unitUserLevelID], [authorisationID])
)
GO

-- Work days (minutes per week day 1 = Monday .. 7 = Sunday) of a unit; unit 0 holds the
-- company's standard week.
CREATE TABLE [dbo].[OrganisationalUnitWorkDay] (
    [organisationalUnitID] int NOT NULL,
    [weekDayID] tinyint NOT NULL,
    [workTime] int NOT NULL DEFAULT (0),
    CONSTRAINT [PK_OrganisationalUnitWorkDay] PRIMARY KEY ([organisationalUnitID], [weekDayID])
)
GO

-- Users that must not be absent at the same time as the user.
CREATE TABLE [dbo].[User_Has_ExclusionUser] (
    [userID] bigint NOT NULL,
    [exclusionUserID] bigint NOT NULL,
    CONSTRAINT [PK_User_Has_ExclusionUser] PRIMARY KEY ([userID], [exclusionUserID])
)
GO

-- Who else is told about an entry of a type in a unit when it reaches a status.
CREATE TABLE [dbo].[ExtendedNotification] (
    [organisationalUnitID] int NOT NULL,
    [userID] bigint NOT NULL,
    [calendarEntryTypeID] int NOT NULL,
    [status] varchar(50) NOT NULL,
    [sendMail] bit NOT NULL DEFAULT (0),
    CONSTRAINT [PK_ExtendedNotification] PRIMARY KEY ([organisationalUnitID], [userID], [calendarEntryTypeID], [status])
)
GO

-- User attributes: the defined attributes, their predefined values and each user's values.
CREATE TABLE [dbo].[Attribute] (
    [attributeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [label] nvarchar(200) NULL,
    [dataType] varchar(50) NULL,
    [locked] bit NOT NULL DEFAULT (0),
    [visible] bit NOT NULL DEFAULT (1)
)
GO

CREATE TABLE [dbo].[AttributePredefinedValue] (
    [attributeID] int NOT NULL,
    [value] nvarchar(400) NOT NULL,
    [translatedValue] nvarchar(400) NULL,
    CONSTRAINT [PK_AttributePredefinedValue] PRIMARY KEY ([attributeID], [value])
)
GO

CREATE TABLE [dbo].[User_Has_Attribute] (
    [userID] bigint NOT NULL,
    [attributeID] int NOT NULL,
    [value] nvarchar(max) NULL,
    CONSTRAINT [PK_User_Has_Attribute] PRIMARY KEY ([userID], [attributeID])
)
GO

-- Fields of an entry type that the user fills in (values in CalendarEntryUserFieldValue).
CREATE TABLE [dbo].[CalendarEntryUserField] (
    [calendarEntryUserFieldID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [calendarEntryTypeID] int NOT NULL,
    [fieldName] nvarchar(200) NOT NULL,
    [position] int NOT NULL DEFAULT (0),
    [isDeleted] bit NOT NULL DEFAULT (0),
    [description] nvarchar(max) NULL,
    [isMandatory] bit NOT NULL DEFAULT (0),
    [listOfValues] nvarchar(max) NULL,
    [udfClass] varchar(20) NULL
)
GO

CREATE TABLE [dbo].[SkillCategory] (
    [skillCategoryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [isDeleted] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[Skill] (
    [skillID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [skillCategoryID] int NULL,
    [active] bit NOT NULL DEFAULT (1),
    [availability] int NOT NULL DEFAULT (0),
    [isDeleted] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[User_Has_Skill] (
    [userID] bigint NOT NULL,
    [skillID] int NOT NULL,
    CONSTRAINT [PK_User_Has_Skill] PRIMARY KEY ([userID], [skillID])
)
GO

CREATE TABLE [dbo].[UserTreeViewSettings] (
    [treeID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [unitID] int NOT NULL,
    [treeViewEnum] int NOT NULL,
    [IsExpanded] bit NOT NULL DEFAULT (0),
    [IsChecked] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[UserSetting] (
    [userID] bigint NOT NULL,
    [setting] nvarchar(200) NOT NULL,
    [value] nvarchar(max) NULL,
    CONSTRAINT [PK_UserSetting] PRIMARY KEY ([userID], [setting])
)
GO

CREATE TABLE [dbo].[GlobalParameter] (
    [name] nvarchar(200) NOT NULL PRIMARY KEY,
    [value] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[CalendarEntryType] (
    [calendarEntryTypeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [calendarEntryType] nvarchar(100) NULL,
    [calendarEntryType_DE] nvarchar(100) NULL,
    [shortName] nvarchar(10) NULL,
    [foreColor] int NOT NULL DEFAULT (-16777216),
    [backColor] int NOT NULL DEFAULT (-1),
    [calendarEntryClassID] varchar(50) NOT NULL,
    [ignoreVisibleALTA] bit NOT NULL DEFAULT (0),
    [visible] bit NULL DEFAULT (1),
    [isAbsence] bit NOT NULL DEFAULT (1),
    [prioritaet] int NOT NULL DEFAULT (0),
    [deputyActivation] int NOT NULL DEFAULT (0),
    [isCommentVisible] bit NOT NULL DEFAULT (1),
    [workdayRate] decimal(5, 2) NULL,
    [noWorkdayRate] decimal(5, 2) NULL,
    [doExchangeEntry] bit NOT NULL DEFAULT (1),
    [outOfOfficeMail] bit NOT NULL DEFAULT (0),
    [limitPossible] bit NOT NULL DEFAULT (0),
    [limitType] int NOT NULL DEFAULT (0),
    [limitValue] float NULL,
    [notificationTypeWarningLevel] int NOT NULL DEFAULT (1),
    [isDeleted] bit NOT NULL DEFAULT (0),
    [defaultStatus] varchar(50) NOT NULL DEFAULT ('APPLICATION'),
    [planMode] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[CalendarEntry] (
    [calendarEntryID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [calendarEntryTypeID] int NOT NULL,
    [entryStart] datetime NOT NULL,
    [entryEnd] datetime NOT NULL,
    [entryTimeStamp] datetime NOT NULL DEFAULT (GETDATE()),
    [visible] bit NOT NULL DEFAULT (1),
    [deputyID] bigint NULL,
    [deputy2Id] bigint NULL,
    [deputy3Id] bigint NULL,
    [deputy4Id] bigint NULL,
    [deputy5Id] bigint NULL,
    [status1] int NULL,
    [status2] int NULL,
    [status3] int NULL,
    [status4] int NULL,
    [status5] int NULL,
    [serialCalendarEntryID] bigint NOT NULL DEFAULT (0),
    [groupId] int NOT NULL DEFAULT (0),
    [comment] nvarchar(max) NULL,
    [calendarEntryDayTimeID] varchar(20) NULL,
    [StartNachmittag] int NOT NULL DEFAULT (0),
    [EndVormittag] int NOT NULL DEFAULT (0),
    [overTimeMinutes] int NOT NULL DEFAULT (0),
    [isSynced] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[CalendarEntryChangeType] (
    [calendarEntryChangeTypeID] varchar(50) NOT NULL PRIMARY KEY,
    [displayPriority] int NULL
)
GO

CREATE TABLE [dbo].[CalendarEntryChange] (
    [calendarEntryChangeID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [calendarEntryID] bigint NOT NULL,
    [calendarEntryChangeTypeID] varchar(50) NOT NULL,
    [changeDateTime] datetime NOT NULL,
    [changerUserID] bigint NOT NULL,
    [changeGuid] uniqueidentifier NULL
)
GO

CREATE TABLE [dbo].[CalendarEntryUserFieldValue] (
    [calendarEntryID] bigint NOT NULL,
    [calendarEntryUserFieldID] int NOT NULL,
    [fieldValue] nvarchar(max) NULL,
    CONSTRAINT [PK_CalendarEntryUserFieldValue] PRIMARY KEY ([calendarEntryID], [calendarEntryUserFieldID])
)
GO

CREATE TABLE [dbo].[DateListType] (
    [dateListTypeID] int NOT NULL PRIMARY KEY,
    [dateListType] varchar(50) NOT NULL
)
GO

CREATE TABLE [dbo].[DateList] (
    [dateListID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [dateListTypeID] int NOT NULL,
    [parentDateListID] int NOT NULL DEFAULT (0),
    [dateListName] nvarchar(200) NOT NULL,
    [ownerUserID] bigint NOT NULL DEFAULT (0),
    [backColor] int NOT NULL DEFAULT (-1),
    [foreColor] int NOT NULL DEFAULT (-16777216),
    [laenderRegionCode] nvarchar(20) NULL
)
GO

CREATE TABLE [dbo].[CalendarDate] (
    [calendarDateID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [dateListID] int NOT NULL,
    [calendarDate] datetime NOT NULL,
    [name] nvarchar(200) NULL,
    [calendarDateType] int NOT NULL DEFAULT (0),
    [vacationSubtractionValue] decimal(5, 2) NOT NULL DEFAULT (0),
    [relatedCalendarDateID] bigint NOT NULL DEFAULT (0),
    [offsetDays] int NOT NULL DEFAULT (0),
    [calendarWeekOffset] int NOT NULL DEFAULT (0),
    [complexMonth] int NOT NULL DEFAULT (0),
    [switchWeekDay1] int NOT NULL DEFAULT (0),
    [switchWeekDay2] int NOT NULL DEFAULT (0),
    [offsetDaysSWD1] int NOT NULL DEFAULT (0),
    [offsetDaysSWD2] int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[User_Has_DateList] (
    [userID] bigint NOT NULL,
    [dateListID] int NOT NULL,
    CONSTRAINT [PK_User_Has_DateList] PRIMARY KEY ([userID], [dateListID])
)
GO

CREATE TABLE [dbo].[VacationLimit] (
    [userId] bigint NOT NULL,
    [vacationYear] int NOT NULL,
    [vacationLimitInDays] float NOT NULL DEFAULT (0),
    [vacationExpiryDate] datetime NULL,
    [leaveOfPrevYear] float NULL,
    [overTimeLeaveOfPrevYear] float NULL,
    [leavePaid] float NULL,
    [extraLeave] float NULL,
    [zusatzurlaub] float NULL,
    [imported] bit NULL,
    [extraLeaveComment] nvarchar(max) NULL,
    [notes] nvarchar(max) NULL,
    [manuallySet] int NULL,
    [setByUserID] bigint NULL,
    [leavePaidBeforeExpiry] float NULL,
    [carriedLeaveIsModified] bit NOT NULL DEFAULT (0),
    CONSTRAINT [PK_VacationLimit] PRIMARY KEY ([userId], [vacationYear])
)
GO

CREATE TABLE [dbo].[VacationLimit_BackupList] (
    [backupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [createdUserID] bigint NOT NULL,
    [timeStamp] datetime NOT NULL,
    [isBackupCompleted] bit NOT NULL DEFAULT (0),
    [comment] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[VacationLimit_Backup] (
    [backupId] int NOT NULL,
    [userId] bigint NOT NULL,
    [vacationYear] int NOT NULL,
    [vacationLimitInDays] float NOT NULL DEFAULT (0),
    [vacationExpiryDate] datetime NULL,
    [leaveOfPrevYear] float NULL,
    [overTimeLeaveOfPrevYear] float NULL,
    [leavePaid] float NULL,
    [extraLeave] float NULL,
    [zusatzurlaub] float NULL,
    [imported] bit NULL,
    [extraLeaveComment] nvarchar(max) NULL,
    [notes] nvarchar(max) NULL,
    [manuallySet] int NULL,
    [setByUserID] bigint NULL,
    [leavePaidBeforeExpiry] float NULL,
    [carriedLeaveIsModified] bit NOT NULL DEFAULT (0),
    CONSTRAINT [PK_VacationLimit_Backup] PRIMARY KEY ([backupId], [userId], [vacationYear])
)
GO

-- Absences: approval settings of a user per entry type, series and groups of entries, the
-- messages to users about entries, date lists of units and the locked years.
CREATE TABLE [dbo].[CalendarEntryTypeApprovalSetting] (
    [userID] bigint NOT NULL,
    [calendarEntryTypeID] int NOT NULL,
    [multipleApproval] bit NOT NULL DEFAULT (0),
    [deputyNeeded] bit NOT NULL DEFAULT (0),
    [approvalNeeded] bit NOT NULL DEFAULT (1),
    CONSTRAINT [PK_CalendarEntryTypeApprovalSetting] PRIMARY KEY ([userID], [calendarEntryTypeID])
)
GO

CREATE TABLE [dbo].[CalendarEntrySerial] (
    [serialCalendarEntryID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [createdUserID] bigint NOT NULL,
    [createdAt] datetime NOT NULL
)
GO

CREATE TABLE [dbo].[CalendarEntryGroup] (
    [groupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [createdUserID] bigint NOT NULL,
    [createdAt] datetime NOT NULL
)
GO

CREATE TABLE [dbo].[UserMessage] (
    [userMessageID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [fromUserID] bigint NOT NULL,
    [toUserID] bigint NOT NULL,
    [subject] nvarchar(400) NULL,
    [body] nvarchar(max) NULL,
    [calendarEntryID] bigint NOT NULL DEFAULT (0),
    [firstEntryID] bigint NOT NULL DEFAULT (0),
    [showActionLinks] bit NOT NULL DEFAULT (0),
    [creationDate] datetime NOT NULL,
    [isSent] bit NOT NULL DEFAULT (0),
    [sentDate] datetime NULL,
    [deletedByReceiver] bit NOT NULL DEFAULT (0),
    [deletedBySender] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[OrganisationalUnit_Has_DateList] (
    [organisationalUnitID] int NOT NULL,
    [dateListID] int NOT NULL,
    CONSTRAINT [PK_OrganisationalUnit_Has_DateList] PRIMARY KEY ([organisationalUnitID], [dateListID])
)
GO

CREATE TABLE [dbo].[LockedYear] (
    [lockedYear] int NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[SuiteLicense] (
    [licenseID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [licData] varbinary(max) NOT NULL,
    [productID] int NOT NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Reports] (
    [reportId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [typ] int NOT NULL,
    [name] nvarchar(400) NOT NULL,
    [data] varbinary(max) NULL,
    [contextTyp] tinyint NOT NULL,
    [ownerId] bigint NOT NULL,
    [formatFileTyp] tinyint NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[LogChange] (
    [logId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [app] int NOT NULL,
    [typ] int NOT NULL,
    [subTyp] int NULL,
    [property] nvarchar(200) NULL,
    [contextId] bigint NULL,
    [parameters] nvarchar(max) NULL,
    [oldValue] nvarchar(max) NULL,
    [newValue] nvarchar(max) NULL,
    [changedUserId] bigint NULL,
    [changedTime] datetimeoffset NULL,
    [changedAdress] nvarchar(200) NULL,
    [comment] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[Themes] (
    [themeId] int NOT NULL,
    [key] nvarchar(200) NOT NULL,
    [value] nvarchar(max) NULL,
    CONSTRAINT [PK_Themes] PRIMARY KEY ([themeId], [key])
)
GO

CREATE TABLE [dbo].[SyncServices] (
    [syncId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [hostName] nvarchar(200) NOT NULL,
    [ip] nvarchar(100) NOT NULL,
    [status] int NOT NULL DEFAULT (0),
    [activity] int NOT NULL DEFAULT (0),
    [relversion] nvarchar(50) NOT NULL,
    [serverName] nvarchar(200) NOT NULL,
    [dbName] nvarchar(200) NOT NULL,
    [isDeleted] bit NOT NULL DEFAULT (0),
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[SyncServiceSettings] (
    [settingTyp] int NOT NULL,
    [contextId] int NOT NULL,
    [setting] nvarchar(200) NOT NULL,
    [value] nvarchar(max) NOT NULL,
    CONSTRAINT [PK_SyncServiceSettings] PRIMARY KEY ([settingTyp], [contextId], [setting])
)
GO

-- geaendertAm is datetime: the code reads it back as DateTime.
CREATE TABLE [dbo].[SyncJobs] (
    [syncId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [userID] bigint NOT NULL,
    [status] int NOT NULL,
    [jobTyp] int NOT NULL,
    [contextTyp] int NOT NULL DEFAULT (0),
    [interval] int NOT NULL DEFAULT (0),
    [nextTermin] datetimeoffset NULL,
    [lastTermin] datetimeoffset NULL,
    [lastTerminIsOk] bit NOT NULL DEFAULT (0),
    [fileTyp] tinyint NOT NULL DEFAULT (0),
    [lang] nvarchar(10) NOT NULL DEFAULT (N'de'),
    [emailTemplateId] int NOT NULL DEFAULT (0),
    [istNurEinaml] bit NOT NULL DEFAULT (0),
    [linkToJobId] int NULL,
    [erstelltUserID] bigint NOT NULL DEFAULT (0),
    [erstelltAm] datetimeoffset NOT NULL DEFAULT (SYSDATETIMEOFFSET()),
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetime NULL
)
GO

CREATE TABLE [dbo].[SyncJobs_has_Object] (
    [syncId] int NOT NULL,
    [objectTyp] int NOT NULL,
    [objectID] bigint NOT NULL,
    [stringId] varchar(200) NULL
)
GO

CREATE TABLE [dbo].[AppLog] (
    [logId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [logTime] datetimeoffset NOT NULL,
    [errorTyp] int NOT NULL,
    [appModul] int NOT NULL,
    [syncServiceId] bigint NOT NULL,
    [kontextTyp] int NOT NULL,
    [jobId] int NOT NULL,
    [message] nvarchar(max) NULL,
    [details] nvarchar(max) NULL,
    [skipCheck] bit NOT NULL,
    [userId] bigint NOT NULL,
    [userName] nvarchar(255) NULL,
    [hostName] nvarchar(255) NULL
)
GO

-- Changes other running programs take over: one row per kind of change and user (0: all),
-- with the server time of the last change and who made it.
CREATE TABLE [dbo].[SyncObject] (
    [syncTyp] int NOT NULL,
    [subTyp] int NOT NULL,
    [userId] bigint NOT NULL,
    [geaendertUserID] bigint NOT NULL,
    [geaendertAm] datetimeoffset NOT NULL,
    CONSTRAINT [PK_SyncObject] PRIMARY KEY ([syncTyp], [subTyp], [userId])
)
GO

-- User-defined properties of the employees, the choices of a List property and each user's value
-- (text) with its expiry date and the sync job that mails before it.
CREATE TABLE [dbo].[UserProperty] (
    [propertyId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [appType] int NOT NULL,
    [dataType] int NOT NULL,
    [isVisible] bit NOT NULL DEFAULT (1),
    [hasMailingActive] bit NOT NULL DEFAULT (0),
    [mailTemplateId] int NOT NULL DEFAULT (0),
    [recipient] int NOT NULL DEFAULT (0),
    [frequencyType] int NOT NULL DEFAULT (0),
    [numFrequency] int NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[UserPropertyPredefinedValue] (
    [propertyValueId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [propertyId] int NOT NULL,
    [value] nvarchar(400) NOT NULL
)
GO

CREATE TABLE [dbo].[UserPropertyValue] (
    [userId] bigint NOT NULL,
    [propertyId] int NOT NULL,
    [value] nvarchar(max) NULL,
    [expiryDate] datetimeoffset NULL,
    [syncJobId] int NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL,
    CONSTRAINT [PK_UserPropertyValue] PRIMARY KEY ([userId], [propertyId])
)
GO

-- Personnel files: folder trees (typ 0 shared, userId 0; typ 1 of one employee), document
-- properties and their values, permission groups (typ 0 own group of userId, typ 1 shared, with
-- members) and the permissions of a group on an area (property) and context (0: the whole area).
CREATE TABLE [dbo].[PersonalAkteFolder] (
    [folderId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [typ] int NOT NULL,
    [userId] bigint NOT NULL DEFAULT (0),
    [parentId] int NULL,
    [name] nvarchar(200) NOT NULL
)
GO

CREATE TABLE [dbo].[PersonalAkteProperty] (
    [propertyId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name] nvarchar(200) NOT NULL,
    [systemTyp] int NOT NULL DEFAULT (0),
    [dataTyp] int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[PersonalAktePropertyWerte] (
    [propertyWerteId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [propertyId] int NOT NULL,
    [name] nvarchar(200) NOT NULL
)
GO

CREATE TABLE [dbo].[PersonalAkteSicherGruppe] (
    [sicherGruppeId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [typ] int NOT NULL,
    [name] nvarchar(200) NULL,
    [userId] bigint NULL
)
GO

CREATE TABLE [dbo].[PersonalAkteSicherGruppe_User] (
    [sicherGruppeId] int NOT NULL,
    [userId] bigint NOT NULL,
    CONSTRAINT [PK_PersonalAkteSicherGruppe_User] PRIMARY KEY ([sicherGruppeId], [userId])
)
GO

CREATE TABLE [dbo].[PersonalAkteBerechtigung] (
    [sicherGruppeId] int NOT NULL,
    [property] int NOT NULL,
    [kontextId] int NOT NULL,
    [berechtigung] int NOT NULL
)
GO

CREATE PROCEDURE [dbo].[GetGlobalParameter]
    @name nvarchar(200)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [value] FROM [dbo].[GlobalParameter] WHERE [name] = @name
END
GO

-- Rows every database starts with: the administrator (user 0, no password) in the root unit 0.
SET IDENTITY_INSERT [dbo].[User] ON
INSERT INTO [dbo].[User] ([userID], [surname], [firstname], [loginName], [loginPassword])
VALUES (0, N'Administrator', N'', N'admin', N'')
SET IDENTITY_INSERT [dbo].[User] OFF
GO

SET IDENTITY_INSERT [dbo].[OrganisationalUnit] ON
INSERT INTO [dbo].[OrganisationalUnit] ([organisationalUnitID], [organisationalUnitName], [parentOrganisationalUnitID])
VALUES (0, N'Firma', -1)
SET IDENTITY_INSERT [dbo].[OrganisationalUnit] OFF
GO

INSERT INTO [dbo].[OrganisationalUnit_has_User] ([organisationalUnitID], [userID], [unitUserTypeID], [unitUserLevelID], [priority])
VALUES (0, 0, 'NORMAL', 0, 0)
GO

INSERT INTO [dbo].[DateListType] ([dateListTypeID], [dateListType]) VALUES (1, 'HOLIDAY')
INSERT INTO [dbo].[DateListType] ([dateListTypeID], [dateListType]) VALUES (2, 'VACATION')
INSERT INTO [dbo].[DateListType] ([dateListTypeID], [dateListType]) VALUES (3, 'USERDEFINED')
INSERT INTO [dbo].[DateListType] ([dateListTypeID], [dateListType]) VALUES (4, 'PROJECT')
GO

INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CREATE', 1)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('APPLICATION', 2)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('APPROVAL', 3)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELAPPLICATION', 4)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELAPPROVAL', 5)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELATION', 6)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('PLAN', 7)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('PARTIALAPPROVAL', 8)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('DEPUTYAPPROVAL', 9)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('DISAPPROVAL', 10)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('DEPUTYDISAPPROVAL', 11)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CHANGE', NULL)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('DELETE', NULL)
GO

-- One entry type for each calendar entry class the program names.
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Vacation', N'Urlaub', N'U', -7155632, 'LEAVESUB_ABSENCE', 1, 1)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Sickness', N'Krankheit', N'K', -33664, 'SICKNESS', 1, 2)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Presence', N'Anwesenheit', N'A', -2500135, 'LEAVEMOD_PRESENCE', 0, 3)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Absence with working time', N'Abwesenheit mit Sollzeit', N'AS', -7490334, 'ABSENCE_MIT_SOLLZEIT', 1, 4)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime reduction (days)', N'Überstundenabbau (Tage)', N'ÜA', -6503, 'ZE_MOD_ABSENCE_DAYS', 1, 5)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime reduction (hours)', N'Überstundenabbau (Stunden)', N'ÜS', -6503, 'ZE_MOD_ABSENCE_TIME', 1, 6)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime payout', N'Überstundenauszahlung', N'ÜZ', -740989, 'ZE_MOD_AUSZAHLUNG', 0, 7)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime made', N'Überstunden gemacht', N'Ü+', -3358502, 'OVERTIME_MADE', 0, 8)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime taken', N'Überstunden genommen', N'Ü-', -3358502, 'OVERTIME_TAKEN', 1, 9)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime credit', N'Überstundengutschrift', N'ÜG', -740989, 'ZE_GUT_SCHRIFT', 0, 10)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Overtime reduction', N'Überstundenreduzierung', N'ÜR', -740989, 'ZE_REDUZIERUNG', 0, 11)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Surcharge payout (taxed)', N'Zuschlagsauszahlung (steuerpflichtig)', N'ZA', -740989, 'ZUSCHLAGE_TAX_AUS', 0, 12)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Surcharge payout (tax-free)', N'Zuschlagsauszahlung (steuerfrei)', N'ZAF', -740989, 'ZUSCHLAGE_FREE_AUS', 0, 13)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Surcharge to balance (taxed)', N'Zuschlag ins Zeitsaldo (steuerpflichtig)', N'ZS', -740989, 'ZUSCHLAGE_TAX_CONV', 0, 14)
INSERT INTO [dbo].[CalendarEntryType] ([calendarEntryType], [calendarEntryType_DE], [shortName], [backColor], [calendarEntryClassID], [isAbsence], [prioritaet])
VALUES (N'Surcharge to balance (tax-free)', N'Zuschlag ins Zeitsaldo (steuerfrei)', N'ZSF', -740989, 'ZUSCHLAGE_FREE_CONV', 0, 15)
GO

-- The document property (a list) whose values are the document types.
INSERT INTO [dbo].[PersonalAkteProperty] ([name], [systemTyp], [dataTyp]) VALUES (N'Dokumenttyp', 1, 4)
GO

-- The rights the program checks (description = the right's name until a text is set).
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ACT_AdminPass', N'ACT_AdminPass')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMIN', N'ADMIN')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_DATE_LISTS', N'ADMINISTRATE_DATE_LISTS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_ENTRYTYPES', N'ADMINISTRATE_ENTRYTYPES')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_GLOBALLOGICALUNIT', N'ADMINISTRATE_GLOBALLOGICALUNIT')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_LICENCES', N'ADMINISTRATE_LICENCES')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_PROJECTS', N'ADMINISTRATE_PROJECTS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ADMINISTRATE_USERS', N'ADMINISTRATE_USERS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('AusgeblendeteMitarbeiterAnzeigen', N'AusgeblendeteMitarbeiterAnzeigen')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES', N'CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('CAN_CREATE_COLLEAGUE_STATUS_FOR_PARTIAL_DAY', N'CAN_CREATE_COLLEAGUE_STATUS_FOR_PARTIAL_DAY')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('CAN_SEE_AND_WRITE_INVISIBLE_COLLEAGUE_STATUS', N'CAN_SEE_AND_WRITE_INVISIBLE_COLLEAGUE_STATUS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('CARDID_ADD', N'CARDID_ADD')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('CalKannHalbeFeiertageVergeben', N'CalKannHalbeFeiertageVergeben')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ChangeTimeLine', N'ChangeTimeLine')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('EditAbsenceInSubunitOfOwnOrgUnit', N'EditAbsenceInSubunitOfOwnOrgUnit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('EditAbsenceOfOwnOrgUnit', N'EditAbsenceOfOwnOrgUnit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('EditAllAbsenceOfThisOrgUnit', N'EditAllAbsenceOfThisOrgUnit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('FILTER_USING', N'FILTER_USING')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('GSSchreiben', N'GSSchreiben')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('MITARBEITER_ALLE_SEHEN', N'MITARBEITER_ALLE_SEHEN')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('MITARBEITER_ALLE_SEHEN_GLOBAL', N'MITARBEITER_ALLE_SEHEN_GLOBAL')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('MITARBEITER_ALLE_SEHEN_VGSETZTE_GLOBAL', N'MITARBEITER_ALLE_SEHEN_VGSETZTE_GLOBAL')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('PLANUNG_REPORTS', N'PLANUNG_REPORTS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('PRINT_REPORTS', N'PRINT_REPORTS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ReportsRead', N'ReportsRead')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ShadowTabelle_Edit', N'ShadowTabelle_Edit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_SeeAllEntries', N'UM_SeeAllEntries')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_SeeEntriesFromCompany', N'UM_SeeEntriesFromCompany')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_SeeEntriesFromOrganisationalUnit', N'UM_SeeEntriesFromOrganisationalUnit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_SeeEntriesFromSubordinatedOrganisationalUnit', N'UM_SeeEntriesFromSubordinatedOrganisationalUnit')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_SeeEntriesInPast', N'UM_SeeEntriesInPast')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UPDATE', N'UPDATE')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UserView', N'UserView')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ViewAllAbsenceSicknessInfo', N'ViewAllAbsenceSicknessInfo')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ViewInvisibleAbsence', N'ViewInvisibleAbsence')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ZE_Edit_All_Overtime_Entrys', N'ZE_Edit_All_Overtime_Entrys')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ZE_Edit_Overtime_Entrys_From_Organizations', N'ZE_Edit_Overtime_Entrys_From_Organizations')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ZE_Edit_Own_Overtime_Entrys', N'ZE_Edit_Own_Overtime_Entrys')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('ZE_VIEW_ALLSTAFF_ADMINISTRATE_ORGUNIT', N'ZE_VIEW_ALLSTAFF_ADMINISTRATE_ORGUNIT')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_ADM_GLOBALSETTINGS', N'UM_ADM_GLOBALSETTINGS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_ALLOWED_TO_EDIT_YEAR_DATA', N'UM_ALLOWED_TO_EDIT_YEAR_DATA')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_CAN_VIEW_SUB_GROUPS', N'UM_CAN_VIEW_SUB_GROUPS')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_DATEBARS_ADMINISTRATION', N'UM_DATEBARS_ADMINISTRATION')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_ENTRY_HALF_DAYS_ALLOWED', N'UM_ENTRY_HALF_DAYS_ALLOWED')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_OPTIONS_RESTRICTED', N'UM_OPTIONS_RESTRICTED')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_ORG_SHOW_ALL_ORG_ON', N'UM_ORG_SHOW_ALL_ORG_ON')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_ORG_VIEWING_TO_ROOT_FOLDER_ALLOWED', N'UM_ORG_VIEWING_TO_ROOT_FOLDER_ALLOWED')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_OWN_ORGUNIT_VISIBLE', N'UM_OWN_ORGUNIT_VISIBLE')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_USR_ALLOW_PRINT', N'UM_USR_ALLOW_PRINT')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_USR_RESTRICTED_TIMELINE', N'UM_USR_RESTRICTED_TIMELINE')
INSERT INTO [dbo].[Authorisation] ([authorisationID], [description]) VALUES ('UM_WEB_MODUL_AVALIABLE', N'UM_WEB_MODUL_AVALIABLE')
GO

-- The company's standard week: Monday to Friday, 8 hours.
INSERT INTO [dbo].[OrganisationalUnitWorkDay] ([organisationalUnitID], [weekDayID], [workTime]) VALUES (0, 1, 480)
INSERT INTO [dbo].[OrganisationalUnitWorkDay] ([organisationalUnitID], [weekDayID], [workTime]) VALUES (0, 2, 480)
INSERT INTO [dbo].[OrganisationalUnitWorkDay] ([organisationalUnitID], [weekDayID], [workTime]) VALUES (0, 3, 480)
INSERT INTO [dbo].[OrganisationalUnitWorkDay] ([organisationalUnitID], [weekDayID], [workTime]) VALUES (0, 4, 480)
INSERT INTO [dbo].[OrganisationalUnitWorkDay] ([organisationalUnitID], [weekDayID], [workTime]) VALUES (0, 5, 480)
GO

-- Attribute 5 holds the personnel number (written by the employee import).
SET IDENTITY_INSERT [dbo].[Attribute] ON
INSERT INTO [dbo].[Attribute] ([attributeID], [name], [label], [dataType], [locked]) VALUES (5, N'Personalnummer', N'Personalnummer', 'STRING', 1)
SET IDENTITY_INSERT [dbo].[Attribute] OFF
GO

-- Version of this schema; the absence manager's update raises it.
INSERT INTO [dbo].[GlobalParameter] ([name], [value]) VALUES (N'DB_VERSION', N'1')
-- No default holiday list (the global settings window writes 0 for none).
INSERT INTO [dbo].[GlobalParameter] ([name], [value]) VALUES (N'HOLYDAY_LIST', N'0')
GO
