/*
 * Reusable SQL fragments that callers concatenate into queries on TimeTable and
 * TimeTableUserState. The COLUMNS_ and FROM_ fragments belong together, because the column list
 * refers to the ttt and ttp aliases the FROM clause defines. Each COND_ fragment ends in AND, so
 * another condition must follow it in the WHERE clause. Type and project columns get type_ and
 * project_ prefixes so identically named columns of the two joined tables stay apart in a reader.
 */
namespace EvroLor.CommonDatabase.Core
{
    internal static class SQLSnippets
    {
        public const string COLUMNS_TimeTableWithTypeAndProject =
            @" 
[TimeTable].timestampID, [TimeTable].userID, [TimeTable].timeTableTypeID, [TimeTable].timeStamp, [TimeTable].isStart, [TimeTable].isValid, [TimeTable].isDeleted, [TimeTable].isPending, [TimeTable].comment, [TimeTable].[kundeId], [TimeTable].[autoWorktime],
ttt.[timeTableTypeID] AS type_timeTableTypeID, ttt.[isAbsence] AS type_isAbsence, ttt.[isOutOfOffice] AS type_isOutOfOffice, ttt.[isEnabled] AS type_isEnabled, ttt.[isVisible] AS type_isVisible, ttt.[isCustom] AS type_isCustom, ttt.[timeTableType] AS type_timeTableType, ttt.[timeTableType_DE] AS type_timeTableType_DE, ttt.[syncExchange] AS type_syncExchange, ttt.[sendMail] AS type_sendMail, ttt.[foreColor] AS type_foreColor, ttt.[backColor] AS type_backColor,
ttp.[timeTableProjectID] AS project_timeTableProjectID, ttp.[isAbsence] AS project_isAbsence, ttp.[isOutOfOffice] AS project_isOutOfOffice, ttp.[isEnabled] AS project_isEnabled, ttp.[isVisible] AS project_isVisible, ttp.[isCustom] AS project_isCustom, ttp.[timeTableProject] AS project_timeTableProject, ttp.[timeTableProject_DE] AS project_timeTableProject_DE, ttp.[syncExchange] AS project_syncExchange, ttp.[sendMail] AS project_sendMail, ttp.[foreColor] AS project_foreColor, ttp.[backColor] AS project_backColor
";

        /// <summary>
        /// Inner joins drop any time entry whose type or project ID has no matching row.
        /// </summary>
        public const string FROM_TimeTableWithTypeAndProject =
            @" FROM [TimeTable] 
INNER JOIN [TimeTableType] AS ttt ON [TimeTable].[timeTableTypeID] = ttt.[timeTableTypeID] 
INNER JOIN [TimeTableProject] AS ttp ON [TimeTable].[projectID] = ttp.[timeTableProjectID]
";

        public const string COND_EntryNotDeleted = " ([TimeTable].[isDeleted] = 0) AND ";

        public const string COND_FromToWithDayLogic = // Paramter: 1x startTime, 1x endTime
            @"
([TimeTable].[timeStamp] BETWEEN ((
    SELECT TOP (1) [fse].[timeStamp]
    FROM [TimeTable] AS [fse]
    WHERE ([fse].[timeStamp] >= @startTime) AND ([fse].[isStart] = 1) AND ([fse].[timeTableTypeID] = 0) AND ([fse].[isDeleted] = 0) AND ([fse].[userID] = [TimeTable].[userID])
    ORDER BY [fse].[timeStamp]
    )) AND ((
    SELECT TOP (1) [lee].[timeStamp]
    FROM [TimeTable] AS [lee]
    WHERE (((
        SELECT TOP (1) [cse].[timeStamp]
        FROM [TimeTable] AS [cse]
        WHERE ([cse].[timeStamp] <= [lee].[timeStamp]) AND ([cse].[isStart] = 1) AND ([cse].[timeTableTypeID] = 0) AND ([cse].[isDeleted] = 0) AND ([cse].[userID] = [lee].[userID])
        ORDER BY [cse].[timeStamp] DESC
        )) <= @endTime) AND ([lee].[isStart] = 0) AND ([lee].[timeTableTypeID] = 0) AND ([lee].[isDeleted] = 0) AND ([lee].[userID] = [TimeTable].[userID])
    ORDER BY [lee].[timeStamp] DESC
    ))) AND ";

        /// <summary>
        /// The inner join on runningProject drops states without a matching project, while the left
        /// join on pausedType keeps them with NULL type_ columns when no type matches.
        /// </summary>
        public const string SELECTFROM_StatusWithJoins = @"SELECT  [TimeTableUserState].[userID], [TimeTableUserState].[isPaused],
[TimeTableUserState].[currentKundeID],
ttt.[timeTableTypeID] AS type_timeTableTypeID, ttt.[isAbsence] AS type_isAbsence, ttt.[isOutOfOffice] AS type_isOutOfOffice, ttt.[isEnabled] AS type_isEnabled, ttt.[isVisible] AS type_isVisible, ttt.[isCustom] AS type_isCustom, ttt.[timeTableType] AS type_timeTableType, ttt.[timeTableType_DE] AS type_timeTableType_DE, ttt.[syncExchange] AS type_syncExchange, ttt.[sendMail] AS type_sendMail, ttt.[foreColor] AS type_foreColor, ttt.[backColor] AS type_backColor,
ttp.[timeTableProjectID] AS project_timeTableProjectID, ttp.[isAbsence] AS project_isAbsence, ttp.[isOutOfOffice] AS project_isOutOfOffice, ttp.[isEnabled] AS project_isEnabled, ttp.[isVisible] AS project_isVisible, ttp.[isCustom] AS project_isCustom, ttp.[timeTableProject] AS project_timeTableProject, ttp.[timeTableProject_DE] AS project_timeTableProject_DE, ttp.[syncExchange] AS project_syncExchange, ttp.[sendMail] AS project_sendMail, ttp.[foreColor] AS project_foreColor, ttp.[backColor] AS project_backColor
FROM [TimeTableUserState]
	INNER JOIN [TimeTableProject] AS ttp ON [TimeTableUserState].runningProject = ttp.timeTableProjectID
	LEFT OUTER JOIN [TimeTableType] AS ttt ON [TimeTableUserState].pausedType = ttt.timeTableTypeID";
    }
}
