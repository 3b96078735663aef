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
    [retirementDate] datetime NOT NULL DEFAULT ('19000101'),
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
    [sapNumber] nvarchar(50) NULL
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
    [isDeleted] bit NOT NULL DEFAULT (0)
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
    [overTimeMinutes] int NOT NULL DEFAULT (0)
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
    [dateListName] nvarchar(200) NOT NULL
)
GO

CREATE TABLE [dbo].[CalendarDate] (
    [calendarDateID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [dateListID] int NOT NULL,
    [calendarDate] datetime NOT NULL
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
GO

INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CREATE', 1)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('APPLICATION', 2)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('APPROVAL', 3)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELAPPLICATION', 4)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELAPPROVAL', 5)
INSERT INTO [dbo].[CalendarEntryChangeType] ([calendarEntryChangeTypeID], [displayPriority]) VALUES ('CANCELATION', 6)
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
GO

-- Version of this schema; the absence manager's update raises it.
INSERT INTO [dbo].[GlobalParameter] ([name], [value]) VALUES (N'DB_VERSION', N'1')
GO
