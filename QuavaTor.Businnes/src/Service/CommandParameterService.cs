using System;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data;
using Evrolor.Suite.Core.Services;


namespace QuavaTor.Businnes.Service
{
    public static class CommandParameterService
    {
        /// <summary>
        /// The caller must set this before CheckCalendarEntry or SetCalendarEntry; both read or
        /// write entries through it and neither assigns it.
        /// </summary>
        public static AbsenceManager absenceManager = null;
        public static bool ResetAmeldung = false;
        public static bool DbUpdate = false;
        public static ulong CalendarEntryIdToOpen = 0;
        public static ulong CalendarEntryId = 0;
        /// <summary>
        /// The FIRSTENTRYID value; above 0 it changes the approval question and makes
        /// SetCalendarEntry merge the cached entry with that earlier one first.
        /// </summary>
        public static ulong FirstEntryId = 0;
        /// <summary>
        /// Stays NULL unless the parsed link names a known action or kind of link.
        /// </summary>
        public static AktionTypeEnum ActionType = AktionTypeEnum.NULL;
        /// <summary>
        /// Loaded by CheckCalendarEntry and reused by SetCalendarEntry.
        /// </summary>
        public static CalendarEntry calendarEntry = null;
        /// <summary>
        /// One shared instance refilled by each CheckCalendarEntry call, so callers holding it see
        /// later changes; the empty early returns hand back fresh objects instead.
        /// </summary>
        public static CommandMessageType message = new CommandMessageType();

        public static void Init(string[] parameterList)
        {
            ProcessList(parameterList);
        }

        /// <summary>
        /// Applies the requested action to the entry cached by CheckCalendarEntry; does nothing
        /// when none was cached, and returns true in every case, discarding the message from the
        /// absence manager.
        /// </summary>
        public static bool SetCalendarEntry()
        {
            string retMessage = string.Empty;
            if (calendarEntry != null)
            {
                // A deputy refusal is written as a plain DISAPPROVAL status, with the action name
                // passed along separately.
                if (message.AktionType == AktionTypeEnum.DEPUTYDISAPPROVAL)
                {
                    CommandParameterService.absenceManager.SetCalendarEntry(calendarEntry, "DISAPPROVAL", true, ref retMessage, false, ActionType.ToString(), null, false, false, null, true);
                }
                else
                {
                    // When the link named an earlier entry that still exists and is not deleted,
                    // the cached entry is merged with it before the new status is written.
                    if (CommandParameterService.FirstEntryId > 0)
                    {
                        CalendarEntry calendarEntryBeforeChanges = absenceManager.GetCalendarEntryByID(FirstEntryId, true);
                        if (calendarEntryBeforeChanges != null && !calendarEntryBeforeChanges.IsDeleted)
                        {
                            CalendarEntryService.ChangeCalendarEntry(CommandParameterService.calendarEntry, calendarEntryBeforeChanges);
                        }
                    }
                    // Every other action uses its enum name as the status text, e.g. APPROVAL.
                    CommandParameterService.absenceManager.SetCalendarEntry(calendarEntry, message.AktionType.ToString(), true, ref retMessage, false, "", null, false, false, null, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty message when no entry ID was parsed or the lookup gives an entry whose
        /// ID is 0.
        /// </summary>
        public static CommandMessageType CheckCalendarEntry()
        {
            if (CommandParameterService.CalendarEntryId == 0)
            {
                return new CommandMessageType();
            }

            calendarEntry = CommandParameterService.absenceManager.GetCalendarEntryByID(CalendarEntryId, true);
            if (calendarEntry.ID == 0)
            {
                return new CommandMessageType();
            }

            // Statuses that end the workflow give an OK-only notice, whatever action was
            // requested.
            message.ButtonType = ButtonTypeEnum.OK;
            message.AktionType = CommandParameterService.ActionType;

            switch (calendarEntry.ActualStatus)
            {
                case "APPROVAL":
                    message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyApproved");
                    return message;
                case "DISAPPROVAL":
                    message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyDisapproved");
                    return message;
                case "CANCELATION":
                    message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyCancelled");
                    return message;
            }

            //beginn questions
            message.ButtonType = ButtonTypeEnum.YESNO;
            // From here the default is a yes/no question; a status the chosen action does not
            // handle leaves Message as the previous call set it, or null on first use.
            switch (CommandParameterService.ActionType)
            {
                case AktionTypeEnum.APPROVAL:
                    if (CommandParameterService.calendarEntry.ActualStatus == "APPLICATION" || CommandParameterService.calendarEntry.ActualStatus == "DEPUTYAPPROVAL" || CommandParameterService.calendarEntry.ActualStatus == "PARTIALAPPROVAL")
                    {
                        // A first entry ID means approving this entry also cancels that one, so a
                        // different question is asked.
                        if (FirstEntryId > 0)
                        {
                            message.Message = SuiteI18N.Res("CommandLineQuestionQuestionApproveAndCancel");
                        }
                        else
                        {
                            message.Message = SuiteI18N.Res("CommandLineQuestionQuestionApprove");
                        }
                    }
                    else if (calendarEntry.ActualStatus == "CANCELAPPLICATION")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionCancelCancel");
                    }
                    break;
                case AktionTypeEnum.DISAPPROVAL:
                    if (calendarEntry.ActualStatus == "APPLICATION" || calendarEntry.ActualStatus == "DEPUTYAPPROVAL" || calendarEntry.ActualStatus == "PARTIALAPPROVAL")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionDisapprove");
                    }
                    break;
                case AktionTypeEnum.CANCELATION:
                    if (calendarEntry.ActualStatus == "CANCELAPPLICATION")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionCancel");
                    }
                    break;
                case AktionTypeEnum.DEPUTYAPPROVAL:
                    // For both deputy actions, an entry that is already deputy-approved or
                    // deputy-disapproved gets an OK notice instead of a question.
                    if (CommandParameterService.calendarEntry.ActualStatus == "DEPUTYAPPROVAL")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyDeputyApproved");
                        message.ButtonType = ButtonTypeEnum.OK;
                    }
                    else if (CommandParameterService.calendarEntry.ActualStatus == "DEPUTYDISAPPROVAL")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyDeputyDisapprove");
                        message.ButtonType = ButtonTypeEnum.OK;
                    }
                    else
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionDeputyApprove");
                    }
                    break;
                case AktionTypeEnum.DEPUTYDISAPPROVAL:
                    if (CommandParameterService.calendarEntry.ActualStatus == "DEPUTYAPPROVAL")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyDeputyApproved");
                        message.ButtonType = ButtonTypeEnum.OK;
                    }
                    else if (CommandParameterService.calendarEntry.ActualStatus == "DEPUTYDISAPPROVAL")
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionAlreadyDeputyDisapprove");
                        message.ButtonType = ButtonTypeEnum.OK;
                    }
                    else
                    {
                        message.Message = SuiteI18N.Res("CommandLineQuestionDeputyDisapprove");
                    }
                    break;
            }
            return message;
        }

        private static void ProcessList(string[] parameterList)
        {
            foreach (string urlCommand in parameterList)
            {
                AppLogManager.Info("######################## Komandozeilen-Parameter: " + urlCommand + " #################################################");
                string commandString = urlCommand.ToUpper().Trim();
                if (commandString.Contains("RESETANMELDUNG"))
                {
                    ResetAmeldung = true;
                    return;
                }
                if (commandString.Contains("DBUPDATE"))
                {
                    DbUpdate = true;
                    return;
                }
                if (commandString.Length < 5 || commandString.Substring(0, 5).ToUpper() != "UM://")
                {
                    break;
                }
                HandleUrlString(commandString);
                return;
            }
        }

        private static void HandleUrlString(string command)
        {
            if (command.Length <= 5)
            {
                return;
            }
            if (command.Substring(command.Length - 1, 1) == "/")
            {
                command = command.Substring(0, command.Length - 1);
            }

            // Tokens are split before spaces are removed, so parameter values keep any inner
            // spaces, while the Contains checks below run on the space-free text.
            string[] tokenArray = command.Split('&');
            command = command.Replace(" ", "");
            // REQUESTNEWENTRY anywhere in the link takes precedence over every other form.
            if (command.Contains("REQUESTNEWENTRY"))
            {
                CommandParameterService.ActionType = AktionTypeEnum.REQUESTNEWENTRY;
                return;
            }
            if (command.Contains("UM://OPEN=1") && command.Contains("ENTRYID"))
            {
                CalendarEntryIdToOpen = ReadParameterValue(tokenArray, "ENTRYID").ToULongOrDefault();
                CommandParameterService.ActionType = AktionTypeEnum.ENTRYID;
            }
            else if (command.Contains("UM://ENTRYID"))
            {
                CalendarEntryId = ReadParameterValue(tokenArray, "ENTRYID").ToULongOrDefault();
                FirstEntryId = ReadParameterValue(tokenArray, "FIRSTENTRYID").ToULongOrDefault();

                if (command.Contains("UM://ENTRYID"))
                {
                    int actionIndex = command.IndexOf("ACTION", 12);
                    if (actionIndex > -1)
                    {
                        string currentAction = command.Substring(actionIndex + 7);
                        switch (currentAction)
                        {
                            case "APPROVAL":
                                CommandParameterService.ActionType = AktionTypeEnum.APPROVAL;
                                break;
                            case "CANCELATION":
                                CommandParameterService.ActionType = AktionTypeEnum.CANCELATION;
                                break;
                            case "DISAPPROVAL":
                                CommandParameterService.ActionType = AktionTypeEnum.DISAPPROVAL;
                                break;
                            case "DEPUTYAPPROVAL":
                                CommandParameterService.ActionType = AktionTypeEnum.DEPUTYAPPROVAL;
                                break;
                            case "DEPUTYDISAPPROVAL":
                                CommandParameterService.ActionType = AktionTypeEnum.DEPUTYDISAPPROVAL;
                                break;
                        }
                    }
                }
            }
            else if (command.Contains("UM://QUAVATOR") && command.Contains("START"))
            {
                // A suite start clears any entry ID, so CheckCalendarEntry returns an empty
                // message.
                CalendarEntryId = 0;
                CommandParameterService.ActionType = AktionTypeEnum.SUITESTART;
            }
        }

        /// <summary>
        /// Returns the text after the first '=' of the first token that has an '=' and contains the
        /// name anywhere, or an empty string if none does; a token like A=B=C yields B, and token
        /// order decides which match wins.
        /// </summary>
        private static string ReadParameterValue(string[] tokenList, string parameter)
        {
            string retString = string.Empty;
            foreach (string currentToken in tokenList)
            {
                string[] parameterPair = currentToken.Split('=');
                if (parameterPair.Length >= 2 && currentToken.Contains(parameter))
                {
                    retString = parameterPair[1];
                    break;
                }
            }
            return retString;
        }
    }
}
