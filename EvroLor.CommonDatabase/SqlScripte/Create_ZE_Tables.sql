-- Tables of the time tracking: settings, groups and shifts, time profiles, working days, time
-- stamps, types, projects, customers, fingerprint readers, the time-tracking log, and the rows the
-- program expects there. Runs after UM4_CREATE_DB.sql; GO ends each batch.

CREATE TABLE [dbo].[Time_User_Type] (
    [userId] bigint NOT NULL,
    [typeId] int NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[TimeSetting] (
    [kontextTypID] int NOT NULL,
    [kontextID] bigint NOT NULL,
    [setting] nvarchar(200) NOT NULL,
    [value] nvarchar(max) NULL,
    [gueltigVon] datetimeoffset NOT NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

-- azVon, azBis and pausendauer hold TimeSpan ticks.
CREATE TABLE [dbo].[TimeSettingAutoPausen] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [kontextTypID] int NOT NULL,
    [kontextID] bigint NOT NULL,
    [gruppe] int NOT NULL,
    [azVon] bigint NULL,
    [azBis] bigint NULL,
    [pausendauer] bigint NOT NULL,
    [gueltigVon] datetime NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[TimeSettingAutoWorktime] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [kontextTypID] int NOT NULL,
    [kontextID] bigint NOT NULL,
    [von] time NULL,
    [gueltigVon] datetime NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Gruppe] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [typId] int NOT NULL,
    [bezeichnung] nvarchar(200) NOT NULL,
    [kommentar] nvarchar(max) NOT NULL DEFAULT (N''),
    [vFarbe] int NOT NULL DEFAULT (0),
    [hFarbe] int NOT NULL DEFAULT (0),
    [aktiv] bit NOT NULL DEFAULT (1),
    [geloescht] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Gruppe_Kontext] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [gruppeId] bigint NOT NULL,
    [kontextTypId] int NOT NULL,
    [kontextId] bigint NOT NULL,
    [gueltigVon] datetimeoffset NOT NULL,
    [gueltigBis] datetimeoffset NULL,
    [aktiv] bit NOT NULL DEFAULT (1),
    [vFarbe] int NULL,
    [hFarbe] int NULL,
    [versatzEnde] int NOT NULL DEFAULT (0),
    [prioritaet] int NOT NULL DEFAULT (0),
    [geloescht] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Zeitprofil] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [bezeichnung] nvarchar(200) NOT NULL,
    [kurzbezeichnung] nvarchar(20) NOT NULL,
    [kommentar] nvarchar(max) NOT NULL DEFAULT (N''),
    [aktiv] bit NOT NULL DEFAULT (1),
    [arbeitszeit] bit NOT NULL DEFAULT (1),
    [vorrangFeiertage] bit NOT NULL DEFAULT (0),
    [vorrangSonntag] bit NOT NULL DEFAULT (0),
    [vFarbe] int NOT NULL DEFAULT (0),
    [hFarbe] int NOT NULL DEFAULT (0),
    [vonArbeitZeitMo] datetime NULL,
    [bisArbeitZeitMo] datetime NULL,
    [vonArbeitZeitDi] datetime NULL,
    [bisArbeitZeitDi] datetime NULL,
    [vonArbeitZeitMi] datetime NULL,
    [bisArbeitZeitMi] datetime NULL,
    [vonArbeitZeitDo] datetime NULL,
    [bisArbeitZeitDo] datetime NULL,
    [vonArbeitZeitFr] datetime NULL,
    [bisArbeitZeitFr] datetime NULL,
    [vonArbeitZeitSa] datetime NULL,
    [bisArbeitZeitSa] datetime NULL,
    [vonArbeitZeitSo] datetime NULL,
    [bisArbeitZeitSo] datetime NULL,
    [vonPauseZeit] datetime NULL,
    [bisPauseZeit] datetime NULL,
    [vonPause2Zeit] datetime NULL,
    [bisPause2Zeit] datetime NULL,
    [dauer] int NULL,
    [prioritaet] int NOT NULL DEFAULT (0),
    [geloescht] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

-- contextTyp 0: working time definition, 9: maximum working time.
CREATE TABLE [dbo].[UserWorkDay] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [weekDayID] tinyint NOT NULL,
    [workTime] int NOT NULL DEFAULT (0),
    [gueltigVon] datetimeoffset NULL,
    [prozentual] float NOT NULL DEFAULT (0),
    [abzugProzent] int NOT NULL DEFAULT (0),
    [HistArbeitszeitDef] bit NOT NULL DEFAULT (0),
    [contextTyp] int NOT NULL DEFAULT (0),
    [geloescht] bit NOT NULL DEFAULT (0),
    [aktiv] bit NOT NULL DEFAULT (1),
    [isWorkingDay] bit NOT NULL DEFAULT (1),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[WorkDaysShadowNew] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [datum] datetime NOT NULL,
    [isWorkDay] bit NOT NULL DEFAULT (0),
    [workTime] int NOT NULL DEFAULT (0),
    [schichtId] bigint NULL,
    [schichtName] varchar(200) NULL,
    [schichtColor] int NULL
)
GO

-- saldo: the working-time balance in hours as last computed (berechnetAm); needRecalculation
-- marks it out of date.
CREATE TABLE [dbo].[TimeShadowUeberstunden] (
    [userID] bigint NOT NULL PRIMARY KEY,
    [needRecalculation] bit NOT NULL DEFAULT (0),
    [saldo] float NULL,
    [berechnetAm] datetimeoffset NULL
)
GO

-- Balance of an overtime account (kontoTyp 0: standard account) of an employee for a month
-- (monat: its first day), in hours, with the date the month was closed.
CREATE TABLE [dbo].[TimeUeberstunden] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [monat] datetime NOT NULL,
    [kontoTyp] int NOT NULL DEFAULT (0),
    [kontostand] float NOT NULL,
    [kommentar] nvarchar(max) NULL,
    [abschlussdatum] datetime NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

-- status 5 marks a part-time day.
CREATE TABLE [dbo].[TimeTableCore] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userId] bigint NOT NULL,
    [timeStamp] datetimeoffset NOT NULL,
    [status] int NOT NULL
)
GO

-- Type 0 is the working time, 1 the break.
CREATE TABLE [dbo].[TimeTableType] (
    [timeTableTypeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [timeTableType] nvarchar(100) NOT NULL,
    [timeTableType_DE] nvarchar(100) NULL,
    [isAbsence] bit NOT NULL DEFAULT (0),
    [isOutOfOffice] bit NOT NULL DEFAULT (0),
    [isEnabled] bit NOT NULL DEFAULT (1),
    [isVisible] bit NOT NULL DEFAULT (1),
    [isCustom] bit NOT NULL DEFAULT (0),
    [syncExchange] bit NOT NULL DEFAULT (0),
    [sendMail] bit NOT NULL DEFAULT (0),
    [BackColor] int NULL,
    [ForeColor] int NULL,
    [isWawiImported] bit NOT NULL DEFAULT (0),
    [artikelnummer] nvarchar(100) NULL,
    [wawiID] bigint NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[TimeTableProject] (
    [timeTableProjectID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [timeTableProject] nvarchar(200) NOT NULL,
    [timeTableProject_DE] nvarchar(200) NULL,
    [isAbsence] bit NULL DEFAULT (0),
    [isOutOfOffice] bit NULL DEFAULT (0),
    [isEnabled] bit NOT NULL DEFAULT (1),
    [isVisible] bit NOT NULL DEFAULT (1),
    [isCustom] bit NULL DEFAULT (0),
    [syncExchange] bit NOT NULL DEFAULT (0),
    [sendMail] bit NOT NULL DEFAULT (0),
    [BackColor] int NULL,
    [ForeColor] int NULL
)
GO

CREATE TABLE [dbo].[TimeKunde] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [wawiID] bigint NOT NULL DEFAULT (0),
    [bezeichnung] nvarchar(200) NOT NULL,
    [aktiv] bit NOT NULL DEFAULT (1)
)
GO

CREATE TABLE [dbo].[TimeTable] (
    [timestampID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userID] bigint NOT NULL,
    [timeTableTypeID] int NOT NULL DEFAULT (0),
    [timeStamp] datetimeoffset NOT NULL,
    [isStart] bit NOT NULL,
    [isValid] bit NOT NULL DEFAULT (1),
    [isDeleted] bit NOT NULL DEFAULT (0),
    [isPending] bit NOT NULL DEFAULT (0),
    [comment] nvarchar(max) NULL,
    [kundeId] bigint NOT NULL DEFAULT (0),
    [autoWorktime] bit NOT NULL DEFAULT (0),
    [projectID] int NOT NULL DEFAULT (0)
)
GO

-- actionType: 0 leave request, 1 leave cancellation, 2 the booking itself (timestampNewValue: its
-- time), 3 correction request; actionState: 0 requested, 1 approved, 2 rejected, 3 deduction made.
CREATE TABLE [dbo].[TimeTableActions] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [timestampID] bigint NOT NULL,
    [actionType] int NOT NULL,
    [actionState] int NOT NULL DEFAULT (0),
    [timestampNewValue] datetimeoffset NULL,
    [comment] nvarchar(max) NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[TimeTableUserState] (
    [userID] bigint NOT NULL PRIMARY KEY,
    [isPaused] bit NOT NULL DEFAULT (0),
    [currentKundeID] bigint NOT NULL DEFAULT (0),
    [runningProject] int NOT NULL DEFAULT (0),
    [pausedType] int NULL
)
GO

CREATE TABLE [dbo].[Time_Kunde_Projekt] (
    [kundeId] bigint NOT NULL,
    [projektId] int NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Time_Projekt_User] (
    [projektId] int NOT NULL,
    [userId] bigint NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

-- Assignments of employees and activity types to customers and of types to projects; removed
-- ones keep their row with deleted = 1.
CREATE TABLE [dbo].[Time_Kunde_User] (
    [kundeId] bigint NOT NULL,
    [userId] bigint NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Time_Kunde_Type] (
    [kundeId] bigint NOT NULL,
    [typeId] int NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[Time_Projekt_Type] (
    [projektId] int NOT NULL,
    [typeId] int NOT NULL,
    [deleted] bit NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

-- Release of an employee's month (monat: its first day) before it is closed.
CREATE TABLE [dbo].[TimeMonatsfreigabe] (
    [userID] bigint NOT NULL,
    [monat] datetime NOT NULL,
    [kommentar] nvarchar(max) NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL
)
GO

-- Surcharges saved with a month closing: per day, combination (ZuschlagComb), period (0 time
-- worked under it, 1 the surcharge as time), tax-free flag and the time in ticks.
CREATE TABLE [dbo].[TimeZuschlagMonat] (
    [userID] bigint NOT NULL,
    [monat] datetime NOT NULL,
    [tag] datetime NOT NULL,
    [comb] int NOT NULL,
    [period] int NOT NULL,
    [isTaxFree] bit NOT NULL DEFAULT (0),
    [wert] bigint NOT NULL
)
GO

-- Surcharge rates: percentage of a combination (ZuschlagComb) from a date on.
CREATE TABLE [dbo].[TimeZuschlag] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [comb] int NOT NULL,
    [prozent] int NOT NULL,
    [isTaxFree] bit NOT NULL DEFAULT (0),
    [gueltigVon] datetime NOT NULL,
    [erstelltUserID] bigint NULL,
    [erstelltAm] datetimeoffset NULL,
    [geaendertUserID] bigint NULL,
    [geaendertAm] datetimeoffset NULL
)
GO

CREATE TABLE [dbo].[TimeLog] (
    [id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [content] nvarchar(max) NOT NULL,
    [kategorieID] int NOT NULL,
    [kontextTypID] bigint NOT NULL DEFAULT (0),
    [kontextID] bigint NOT NULL DEFAULT (0),
    [erstelltUserID] bigint NOT NULL DEFAULT (0),
    [erstelltAm] datetime NOT NULL DEFAULT (GETDATE())
)
GO

CREATE TABLE [dbo].[FingerClient] (
    [Clientid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IPaddress] varchar(50) NOT NULL,
    [ClientNumber] int NOT NULL,
    [ClientName] varchar(200) NULL,
    [isOnline] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[FingerClient_Has_User] (
    [machineId] int NOT NULL,
    [userId] bigint NOT NULL,
    [password] int NULL,
    [cardId] bigint NULL,
    [mode] int NOT NULL DEFAULT (0),
    [isDeleted] bit NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[User_Has_FingerData] (
    [userId] bigint NOT NULL,
    [FPposition] int NOT NULL,
    [FPvalue] varbinary(max) NULL,
    [isDeleted] bit NOT NULL DEFAULT (0)
)
GO

-- Pending recalculations (CalculationManager): of which kind (CalculationTyp), for which user,
-- from which day on (NULL: all of it); status 0 = open.
CREATE TABLE [dbo].[CacheUpdate] (
    [workId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userId] bigint NOT NULL,
    [typ] int NOT NULL,
    [start] datetime NULL,
    [status] int NOT NULL DEFAULT (0)
)
GO

-- The rows with id 0 stand for "none" (no project, no customer, no group, no time profile).
SET IDENTITY_INSERT [dbo].[TimeTableType] ON
INSERT INTO [dbo].[TimeTableType] ([timeTableTypeID], [timeTableType], [timeTableType_DE], [isCustom]) VALUES (0, N'Working time', N'Arbeitszeit', 0)
INSERT INTO [dbo].[TimeTableType] ([timeTableTypeID], [timeTableType], [timeTableType_DE], [isCustom]) VALUES (1, N'Break', N'Pause', 0)
SET IDENTITY_INSERT [dbo].[TimeTableType] OFF
GO

SET IDENTITY_INSERT [dbo].[TimeTableProject] ON
INSERT INTO [dbo].[TimeTableProject] ([timeTableProjectID], [timeTableProject]) VALUES (0, N'')
SET IDENTITY_INSERT [dbo].[TimeTableProject] OFF
GO

SET IDENTITY_INSERT [dbo].[TimeKunde] ON
INSERT INTO [dbo].[TimeKunde] ([id], [bezeichnung]) VALUES (0, N'')
SET IDENTITY_INSERT [dbo].[TimeKunde] OFF
GO

SET IDENTITY_INSERT [dbo].[Gruppe] ON
INSERT INTO [dbo].[Gruppe] ([id], [typId], [bezeichnung]) VALUES (0, 0, N'')
SET IDENTITY_INSERT [dbo].[Gruppe] OFF
GO

SET IDENTITY_INSERT [dbo].[Zeitprofil] ON
INSERT INTO [dbo].[Zeitprofil] ([id], [bezeichnung], [kurzbezeichnung]) VALUES (0, N'', N'')
SET IDENTITY_INSERT [dbo].[Zeitprofil] OFF
GO
