/*
 * Synchronises absence entries into Exchange calendars and sets out-of-office replies. It uses EWS
 * when exchangeService is set and otherwise GraphHelper when that reports IsSeted. Add methods
 * stamp a new Appointment through AppointmentFirstStep, including a tag pair of flag and entry ID,
 * and then let FindAndUpdateAppointment update a tagged match before a new item is saved. Delete
 * methods search the same tag pairs and hard-delete a match. The static syncSettings_EWS must be
 * assigned before any call, and every EWS branch sets or clears the impersonation on the shared
 * exchangeService. Reply texts come from templates filled by ParseMessageReplyText, which resolves
 * IF blocks first and then <KEY> tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Stimulsoft.Report;
using EvroLor.UserManagement;
using System.Configuration;
using EvroLor.AbsenceManagement;
using System.IO.Compression;
using Microsoft.Exchange.WebServices;
using Microsoft.Exchange.WebServices.Data;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.SyncService;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;


namespace GalriNex
{
    /// <summary>
    /// Holds one EWS connection and turns one CalendarEntry or OOFEntry at a time into Exchange
    /// writes. Methods report through a nullable bool in which null means that neither EWS nor
    /// GraphHelper did the work, and some delete methods also leave null after a logged error.
    /// </summary>
    class CustomExchangeService
    {
        /// <summary>
        /// Static, so one settings list is shared by all instances. The methods read their switches
        /// from it on each call (impersonation, visibility, reminders, out-of-office texts and
        /// template IDs), so a change to the list takes effect on the next call.
        /// </summary>
        internal static SyncSettingsList syncSettings_EWS;
        /// <summary>
        /// When null, the methods fall back to GraphHelper. When it is set, EWS is used even if
        /// GraphHelper is also configured. The ImpersonatedUserId stored on this object survives
        /// from one call to the next, so calls on one instance are written to run one after
        /// another.
        /// </summary>
        internal ExchangeService exchangeService;
        internal bool isStopped = true;

        /// <summary>
        /// Leaves both fields unset. exchangeService and the static syncSettings_EWS are assigned
        /// from outside before any method is used.
        /// </summary>
        public CustomExchangeService()
        {
        }

        

       
        /// <summary>
        /// Creates or updates the absence in the employee's own calendar. Returns true on success,
        /// false on error, and null when neither EWS nor the cloud helper is configured. The
        /// success message is logged even in the null case.
        /// </summary>
        internal bool? AddCalendarEntryToPrivateFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            // Stays "empty" in the error text when the failure happens before the EWS URL is read,
            // or when no EWS service is present and GraphHelper fails.
            string ewsUrl = "empty";
            // Stays null only when neither of the two branches below runs.
            bool? result = null;

            string message;

            // Read on every call, so each call decides afresh whether to act as the employee's
            // mailbox or as the service account.
            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

            // Together with the type's IgnoreVisibleALTA flag, this decides between Private and
            // Normal sensitivity below.
            bool setVisibleForeign = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeABSENTPublic, false);

            //EWS certificate validation by the platform default
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;


            // Set an Specific value to an appointment: https://msdn.microsoft.com/en-us/library/office/dn562441(v=exchg.150).aspx


            try
            {
                // EWS takes precedence. GraphHelper is consulted only when no EWS service exists.
                if (exchangeService != null)
                {
                    // Captured before any server call, so the error message can name the endpoint
                    // even when the bind or save fails.
                    ewsUrl = exchangeService.Url.AbsoluteUri;
                    // The appointment is only built in memory here. Nothing reaches the server
                    // until FindAndUpdateAppointment updates an existing item or Save runs.
                    Appointment CalendarItem = new Appointment(exchangeService);

                    // Passed by ref and filled with the tags, the free/busy from the entry status,
                    // the reminder, the times and the body. Both optional flags stay false, so the
                    // employee tag pair and the status-based free/busy are used.
                    AppointmentFirstStep(ref CalendarItem, calendarEntry, lang);

                    // Example: a pending entry of type "Holiday" gets "Holiday(<action request
                    // text>) - <full name>", with the marker translated into lang. A non-pending
                    // entry drops the marker.
                    if (calendarEntry.IsPending)
                    {
                        CalendarItem.Subject = $"{calendarEntry.Type.AbsName}({SuiteI18N.Res("Txt_Result_ActionRequest", lang)}) - {calendarEntry.User.UserFullName}";
                    }
                    else
                    {
                        CalendarItem.Subject = $"{calendarEntry.Type.AbsName} - {calendarEntry.User.UserFullName}";
                    }


                    // Private is used only when foreign visibility is on and the type does not
                    // override it.
                    if (calendarEntry.Type.IgnoreVisibleALTA || !setVisibleForeign)
                    {
                        CalendarItem.Sensitivity = Sensitivity.Normal;
                    }
                    else
                    {
                        CalendarItem.Sensitivity = Sensitivity.Private;
                    }


                    // The absence type name is added as a category, matching the prefix of the
                    // subject.
                    CalendarItem.Categories.Add(calendarEntry.Type.AbsName);

                    // The shared service object carries the impersonation state from the last
                    // call, so every method sets or clears it before touching a mailbox.
                    if (isImpersonation)
                    {
                        // The address is trimmed before it is used as the SMTP identity for
                        // impersonation.
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, calendarEntry.User.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }
                    // The mailbox address in the FolderId targets that user's calendar also when
                    // impersonation is off. In that case the service account itself must be able
                    // to open the calendar.
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, calendarEntry.User.Email);
                    // The second bind by the resolved Id targets the concrete folder instead of
                    // the well-known alias.
                    CalendarFolder calenderfolder = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());
                    calenderfolder = CalendarFolder.Bind(exchangeService, calenderfolder.Id, new PropertySet());

                    // The new item only supplies values. An existing appointment tagged with this
                    // entry ID is updated, and a new one is saved only when no match is updated.
                    if (CalendarItem.IsDirty)
                    {
                        // A false result covers two cases: no tagged item was found, or an update
                        // of a found item threw and was logged inside FindAndUpdateAppointment. In
                        // both cases a new item is saved here.
                        if (!FindAndUpdateAppointment(service, exchangeService, CalendarItem, calenderfolder, calendarEntry, job, skipCheck))
                        {
                            // SendToNone stores the item without sending any meeting request.
                            CalendarItem.Save(calenderfolder.Id, SendInvitationsMode.SendToNone);
                        }
                    }
                    // True also when IsDirty was false and nothing was written.
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    // Lets the error message show this host instead of "empty" when the
                    // GraphHelper call throws.
                    ewsUrl = "microsoftonline.com";
                    // The GraphHelper result is passed straight through, including false.
                    result = GraphHelper.AddCalendarEntryToPrivateFolder(calendarEntry, syncSettings_EWS);
                }


                // Built after either branch, so the same text is logged for EWS and for
                // GraphHelper.
                message = string.Format("EWS info. Personal calendar synchronisation for: {0}; CalendarEntryId({1}); {2}; {3} - {4}, {5}, successfull"
               , calendarEntry.User.UserFullName, calendarEntry.ID, calendarEntry.Type.AbsName, calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), ewsNo);

                // skipCheck and the job log ID are used only for logging.
                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);

            }
            catch (Exception exc)
            {
                // Only exc.Message goes into the text. The stack trace is passed separately to the
                // log.
                message = " EWS error (add calendar entry to private folder), EWS URL " + ewsUrl + ", for " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", Windows message: " + exc.Message;

                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

                // False marks a failure, which the caller can tell apart from null (no backend
                // ran).
                result = false;

            }
            return result;
        }
        /// <summary>
        /// Same as the personal calendar, but written to the deputy's calendar. It uses the deputy
        /// tag pair, so it never matches the employee's own item for the same entry.
        /// </summary>
        internal bool? AddCalendarEntryToPrivateDeputyFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {

            bool? result = null;

            string ewsUrl = "empty";
            string message;

            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

          

            //EWS certificate validation by the platform default
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;


            // Set an Specific value to an appointment: https://msdn.microsoft.com/en-us/library/office/dn562441(v=exchg.150).aspx


            try
            {
                if (exchangeService != null)
                {
                    ewsUrl = exchangeService.Url.AbsoluteUri;
                    Appointment CalendarItem = new Appointment(exchangeService);

                    // The first true writes the UM4_Deputy pair and an empty body. The second true
                    // forces Free, so the deputy's calendar does not show them as busy for someone
                    // else's absence.
                    AppointmentFirstStep(ref CalendarItem, calendarEntry, lang, true, true);

                    string txtSub;
                    // Completed entries use one resource text and all other entries use the
                    // request text. Both receive the employee's name as {0}. Unlike the subject in
                    // the private method, these resources are looked up without lang.
                    if (calendarEntry.IsCompleted)
                    {
                        txtSub = string.Format(SuiteI18N.Res("DialogTimeLineDeputyToolTip"), calendarEntry.User.UserFullName);
                    }
                    else
                    {
                        txtSub = string.Format(SuiteI18N.Res("DialogTimeLineDeputyToolTipRequest"), calendarEntry.User.UserFullName);
                    }
                    CalendarItem.Subject = txtSub;
                    // Always Normal, because the foreign-visibility setting is not consulted for
                    // deputy copies.
                    CalendarItem.Sensitivity = Sensitivity.Normal;
    

                    // The category is the deputy label resource, not the absence type name.
                    CalendarItem.Categories.Add(SuiteI18N.Res("DialogTimeLineDeputyLongLabel"));

                  

                    if (isImpersonation)
                    {
                        // Impersonates the deputy rather than the employee, because the item goes
                        // into the deputy's mailbox.
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, calendarEntry.Deputy.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }
                    // The deputy's address selects the target calendar.
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, calendarEntry.Deputy.Email);
                    CalendarFolder calenderfolder = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());
                    calenderfolder = CalendarFolder.Bind(exchangeService, calenderfolder.Id, new PropertySet());

                    if (CalendarItem.IsDirty)
                    {
                        // The trailing true makes the search use the deputy tag pair, which
                        // AppointmentFirstStep wrote above.
                        if (!FindAndUpdateAppointment(service, exchangeService, CalendarItem, calenderfolder, calendarEntry, job, skipCheck, true))
                        {
                            CalendarItem.Save(calenderfolder.Id, SendInvitationsMode.SendToNone);
                        }
                    }
                    result = true;
                }
                else if (GraphHelper.IsSeted)
                {
                    ewsUrl = "microsoftonline.com";
                    // GraphHelper has its own deputy method, and its result is returned unchanged.
                    result = GraphHelper.AddCalendarEntryToPrivateDeputyFolder(calendarEntry, syncSettings_EWS);
                }

                // The log names the deputy and the deputy label rather than the employee and the
                // absence type.
                message = string.Format("EWS info. Personal calendar synchronisation for: {0}; CalendarEntryId({1}); {2}; {3} - {4}, {5}, successfull"
                     , calendarEntry.Deputy.UserFullName, calendarEntry.ID, SuiteI18N.Res("DialogTimeLineDeputyLongLabel"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), ewsNo);

                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
            }
            catch (Exception exc)
            {
                message = " EWS error (add deputy for calendar entry to private folder), EWS URL " + ewsUrl + ", for deputy " + calendarEntry.Deputy.UserFullName + " (" + calendarEntry.Deputy.Email + "), " + ewsNo + ", Windows message: " + exc.Message;

                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

                result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes to the employee's org-unit public calendar, found from its hex entry ID. When
        /// only the cloud helper is configured it returns null, as public folders are not handled
        /// there.
        /// </summary>
        internal bool? AddCalendarEntryToPublicFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {

            bool? result = null;

            string message;

            // The org unit stores its public calendar as a hex entry ID, which HexIDToEwsID
            // converts before the bind.
            string publicFolder = calendarEntry.User.OrgUnit.ExchangeCalendar;

            // Reads the exchangeABSENTPusbli key. This is a separate setting from the
            // exchangeABSENTPublic key that the private and leader methods read.
            bool setVisibleForeign = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeABSENTPusbli, false);
            // Consulted only when foreign visibility is off.
            bool onlySickness = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeOnlySickness, false);
            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

            //EWS certificate validation by the platform default
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;



            try
            {

                if (exchangeService != null)
                {

                    Appointment CalendarItem = new Appointment(exchangeService);

                    // Same defaults as the private copy: the employee tag pair and the
                    // status-based free/busy.
                    AppointmentFirstStep(ref CalendarItem, calendarEntry, lang);

                    // Inserted right after the type or status word. Example: "Absent(<action
                    // request text>) - First Last".
                    String pendingMarker = "";
                    if (calendarEntry.IsPending)
                    {
                        pendingMarker = "(" + SuiteI18N.Res("Txt_Result_ActionRequest", lang) + ")";
                    }

                    // With foreign visibility on, the public subject shows only "absent" or
                    // "present" and is private unless the type overrides this. Otherwise, sickness
                    // alone is masked when the only-sickness setting is on.
                    if (setVisibleForeign)
                    {
                        if (calendarEntry.Type.IgnoreVisibleALTA)
                        {
                            // Public subjects use FirstName and SurName rather than UserFullName.
                            CalendarItem.Subject = calendarEntry.Type.AbsName + pendingMarker + " - " + calendarEntry.User.FirstName + " " + calendarEntry.User.SurName;
                            CalendarItem.Sensitivity = Sensitivity.Normal;
                            CalendarItem.Categories.Add(calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            string statusText;
                            // IsAbsence picks the "absent" or "present" text, so the type name
                            // itself stays out of the public subject.
                            if (calendarEntry.Type.IsAbsence)
                            {
                                statusText = SuiteI18N.Res("TxtAbsent", lang);
                            }
                            else
                            {
                                statusText = SuiteI18N.Res("TxtPresent", lang);
                            }

                            CalendarItem.Subject = statusText + pendingMarker + " - " + calendarEntry.User.FirstName + " " + calendarEntry.User.SurName;
                            CalendarItem.Sensitivity = Sensitivity.Private;
                        }


                    }
                    else
                    {
                        // Example: with only-sickness on, a sickness entry shows "absent" and is
                        // Private, while a holiday keeps its type name, its category and Normal
                        // sensitivity.
                        if (onlySickness && calendarEntry.Type.IsSickness)
                        {
                            CalendarItem.Subject = SuiteI18N.Res("TxtAbsent", lang) + pendingMarker + " - " + calendarEntry.User.FirstName + " " + calendarEntry.User.SurName;
                            CalendarItem.Sensitivity = Sensitivity.Private;
                        }
                        else
                        {
                            CalendarItem.Subject = calendarEntry.Type.AbsName + pendingMarker + " - " + calendarEntry.User.FirstName + " " + calendarEntry.User.SurName;
                            CalendarItem.Sensitivity = Sensitivity.Normal;
                            CalendarItem.Categories.Add(calendarEntry.Type.AbsName);
                        }
                    }
                    // A placeholder that is replaced below by the converted public-folder ID.
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, "");


                    // Impersonation uses the employee even though the target is a public folder,
                    // so the binds and the search below run as that employee.
                    if (isImpersonation)
                    {
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, calendarEntry.User.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }


                    // Each call converts the hex ID again, which costs a server round trip.
                    folderId = new FolderId(HexIDToEwsID(exchangeService, publicFolder));



                    CalendarFolder calenderfolder = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());



                    calenderfolder = CalendarFolder.Bind(exchangeService, calenderfolder.Id, new PropertySet());

                    // Unlike the private method, there is no IsDirty check, so the search and then
                    // the update or save always run.
                    if (!FindAndUpdateAppointment(service, exchangeService, CalendarItem, calenderfolder, calendarEntry, job, skipCheck))
                    {
                        CalendarItem.Save(calenderfolder.Id, SendInvitationsMode.SendToNone);
                    }
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    result = null;
                }

                // Logged after either branch, including the GraphHelper branch that wrote nothing.
                message = string.Format("EWS Info. Add appointment to public folder for {0}; CalendarEntryId({1}); {2}; {3} - {4}, {5}, successfull "
                      , calendarEntry.User.UserFullName, calendarEntry.ID, calendarEntry.Type.AbsName, calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), ewsNo);

                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);

            }
            catch (Exception exc)
            {
                message = " EWS error, Add calendar entry to public folder for " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", Windows message: " + exc.Message;

                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

                result = false;
            }
            return result;
        }
        /// <summary>
        /// Runs the deputies in order 1 to 5 and stops at the first missing deputy (null, reported
        /// as true) or the first failure. A deputy that is absent ends the chain, so later deputies
        /// are not processed.
        /// </summary>
        internal bool AddCalendarEntryDeputyToPublicFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {



            // Example: Deputy and Deputy2 are set and Deputy3 is empty. The first two are written,
            // the third returns null, and the method returns true without looking at Deputy4 or
            // Deputy5.
            bool? result = AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy, lang, ewsNo, job, skipCheck);
            if(!result.HasValue)
            {
                return true;
            }
            if(result == false)
            {
                return false;
            }
            // Deputy2 is reached only when the first deputy was written or had opted out of public
            // sync (true).
            result = AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy2, lang, ewsNo, job, skipCheck);
            if (!result.HasValue)
            {
                return true;
            }
            if (result == false)
            {
                return false;
            }
            //Stellvertreter 3
            result = AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy3, lang, ewsNo, job, skipCheck);
            if (!result.HasValue)
            {
                return true;
            }
            if (result == false)
            {
                return false;
            }
            //Stellvertreter 4
            result = AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy4, lang, ewsNo, job, skipCheck);
            if (!result.HasValue)
            {
                return true;
            }
            if (result == false)
            {
                return false;
            }
            //Stellvertreter 5
            result = AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy5, lang, ewsNo, job, skipCheck);
            if (!result.HasValue)
            {
                return true;
            }
            if (result == false)
            {
                return false;
            }





            // Reached only when all five deputies returned true.
            return true;
        }
        /// <summary>
        /// Returns null for no deputy, true when the deputy has opted out of public sync, and false
        /// when the deputy's org unit has no public calendar.
        /// </summary>
        private bool? AddCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(SyncService service, CalendarEntry calendarEntry, AbsenceUser deputy, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {

            bool? result = null;

            // An ID of 0 is treated like no deputy at all.
            if (deputy == null || deputy.ID == 0)//Ispituam ar postoji stellvertreter
            {
                return null;
            }

            // When ExchangeSyncOwnInPublic gives false for this deputy, nothing is written. True
            // is returned, so the chain in the caller continues with the next deputy.
            if (Facade.Instance.ExchangeSyncOwnInPublic(deputy.ID) == false)//Ispituam da li stellvertreter zelj sync svog kalendara od strane servisa
            {
                return true;
            }

            string message;

            // Logged as missing data. The false returned here stops the chain in the caller before
            // any later deputy.
            if (string.IsNullOrWhiteSpace(deputy.OrgUnit.ExchangeCalendar))
            {
                message = " Public folder for deputy " + deputy.UserFullName + " is empty.";

                AppLogManager.AddLog(LogErrorTyp.DataMissingOrIncomplete, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);

                return false;
            }


           

            string publicFolder = deputy.OrgUnit.ExchangeCalendar;

            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

            //EWS certificate validation by the platform default
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;



            try
            {

                if (exchangeService != null)
                {

                    Appointment CalendarItem = new Appointment(exchangeService);

                    // Deputy tag pair, Free status and empty body, the same as for the deputy's
                    // private copy.
                    AppointmentFirstStep(ref CalendarItem, calendarEntry, lang, true, true);


                    string txtSub;
                    if (calendarEntry.IsCompleted)
                    {
                        // Completed subject: "<deputy label> - <deputy name>". The resource is
                        // looked up without lang.
                        txtSub = SuiteI18N.Res("DialogBerichteStellvertreter") + " - " + deputy.UserFullName;
                    }
                    else
                    {
                        // The request resource receives the deputy name as {0} and the employee
                        // name as {1}.
                        txtSub = string.Format(SuiteI18N.Res("SyncServiceStellvertreterBeantragtSubject"), deputy.UserFullName, calendarEntry.User.UserFullName);


                    }
                    CalendarItem.Subject = txtSub;
                    // Always Normal. Neither visibility setting is read for deputy entries.
                    CalendarItem.Sensitivity = Sensitivity.Normal;
                   

                    CalendarItem.Categories.Add(SuiteI18N.Res("DialogTimeLineDeputyLongLabel"));

                   

                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, "");


                    if (isImpersonation)
                    {
                        // Impersonates the deputy, so the bind to the deputy's org-unit calendar
                        // runs as the deputy.
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, deputy.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }


                    // The deputy's own org-unit calendar, which is not necessarily the employee's.
                    folderId = new FolderId(HexIDToEwsID(exchangeService, publicFolder));



                    CalendarFolder calenderfolder = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());



                    calenderfolder = CalendarFolder.Bind(exchangeService, calenderfolder.Id, new PropertySet());

                    // The deputy tag pair keeps this copy apart from an employee item tagged with
                    // the same entry ID in the same public calendar.
                    if (!FindAndUpdateAppointment(service, exchangeService, CalendarItem, calenderfolder, calendarEntry, job, skipCheck, true))
                    {
                        CalendarItem.Save(calenderfolder.Id, SendInvitationsMode.SendToNone);
                    }
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    //Not implemented;
                    result = null;
                }

                // Also logged after the GraphHelper branch, which wrote nothing.
                message = string.Format("EWS Info. Add appointment to public folder for deputy {0}; CalendarEntryId({1}); {2}; {3} - {4}, {5}, successfull "
                      , deputy.UserFullName, calendarEntry.ID, calendarEntry.Type.AbsName, calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), ewsNo);

                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);

            }
            catch (Exception exc)
            {
                message = " EWS error, Add calendar entry to public folder for deputy " + deputy.UserFullName + " (" + deputy.Email + "), " + ewsNo + ", Windows message: " + exc.Message;

                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

                result = false;
            }
            return result;
        }
        /// <summary>
        /// Copies the employee's entry into a team leader's calendar. The leader's free/busy is
        /// always Free, so the leader does not appear busy.
        /// </summary>
        internal bool? AddCalendarEntryToLeiterFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, AbsenceUser leiter, string lang, string ewsNo, SyncServiceJob job, bool skipCheck)
        {

            bool? result = null;

            string message;

            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);


            // Reads the same exchangeABSENTPublic key as the private copy, so the leader copy is
            // Private in the same cases.
            bool setVisibleForeign = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeABSENTPublic, false);



            try
            {
                if (exchangeService != null)
                {

                    Appointment CalendarItem = new Appointment(exchangeService);

                    // Uses the employee tag pair with forced Free and the full body.
                    // DeleteCalendarEntryToLeiterFolder_ExchangeService later searches the
                    // leader's calendar for this same UM4_Entry pair.
                    AppointmentFirstStep(ref CalendarItem, calendarEntry, lang, false, true);

                    if (calendarEntry.IsPending)
                    {
                        // Same subject format as the private copy, built by concatenation.
                        CalendarItem.Subject = calendarEntry.Type.AbsName + "(" + SuiteI18N.Res("Txt_Result_ActionRequest", lang) + ") - " + calendarEntry.User.UserFullName;
                    }
                    else
                    {
                        CalendarItem.Subject = calendarEntry.Type.AbsName + " - " + calendarEntry.User.UserFullName;
                    }



                    if (calendarEntry.Type.IgnoreVisibleALTA || !setVisibleForeign)
                    {
                        CalendarItem.Sensitivity = Sensitivity.Normal;
                    }
                    else
                    {
                        CalendarItem.Sensitivity = Sensitivity.Private;
                    }

                    CalendarItem.Categories.Add(calendarEntry.Type.AbsName);

                    // A placeholder that is replaced below by the leader's calendar.
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, "");

                    if (isImpersonation)
                    {
                        // Impersonates the leader, whose mailbox receives the copy.
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, leiter.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }


                    // The address is trimmed here, while the leader delete method uses it as
                    // stored.
                    folderId = new FolderId(WellKnownFolderName.Calendar, leiter.Email.Trim());



                    //            Da bi citao sve podtke potrebne za  find and update apt.
                    CalendarFolder calenderfolder = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());

                    //            New code Designate to the target folder
                    calenderfolder = CalendarFolder.Bind(exchangeService, calenderfolder.Id, new PropertySet());

                    // No IsDirty check, so the search runs on every call.
                    if (!FindAndUpdateAppointment(service, exchangeService, CalendarItem, calenderfolder, calendarEntry, job, skipCheck))
                    {
                        CalendarItem.Save(calenderfolder.Id, SendInvitationsMode.SendToNone);
                    }
                    result = true;

                }
                else if(GraphHelper.IsSeted)
                {
                    // GraphHelper receives the leader as a separate argument.
                    result = GraphHelper.AddCalendarEntryToLeiterFolder(calendarEntry, leiter, syncSettings_EWS);

                }

                message = "EWS Info. Add appointmentto to team leader folder " + leiter.UserFullName + " (" + leiter.Email + ") for employee " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", successfull ";

                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);

            }
            catch (Exception exc)
            {
                // Names the leader, not the employee, as the mailbox where the failure happened.
                message = " EWS error (add calendar entry to abteilungleiter folder) for " + leiter.UserFullName + " (" + leiter.Email + "), " + ewsNo + ", Windows message: " + exc.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);
                result = false;

            }
            return result;
        }
        /// <summary>
        /// Deletes items tagged with this entry ID whose start is on or after 1 January of the
        /// entry's year. At most 3000 matches are read, and the loop stops after the first
        /// deletion.
        /// </summary>
        internal bool? DeleteCalendarEntryToPrivateFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            bool? result = null;
            string message;
            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);
            try
            {
                if (exchangeService != null)
                {
                    //                Setovati Impersonaciju
                    if (isImpersonation)
                    {
                        // Impersonates the employee, so the search and the delete run in that
                        // mailbox.
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, calendarEntry.User.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }

                    // Example: an entry starting in May is searched from 1 January of that year.
                    // Items with the same ID that start before that day are not seen.
                    DateTime fromDate = new DateTime(calendarEntry.EntryStart.Year, 1, 1);
                    //Tag
                    ExtendedPropertyDefinition UM4_Entry = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Entry", MapiPropertyType.Boolean);
                    //EntryID
                    ExtendedPropertyDefinition UM4_EntryID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_EntryID", MapiPropertyType.Long);


                    //eigenes FOlder filter  setzen
                    SearchFilter.SearchFilterCollection searchFilterCollection1 = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    //filter Tag  == ture
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_Entry, true));
                    //filter EntryID gleich
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_EntryID, calendarEntry.ID));
                    //Beginn > 1. 1.
                    searchFilterCollection1.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


                    //eigene Itemview für responce resetzen
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, calendarEntry.User.Email);
                    // An empty PropertySet asks only for the Id, which is all the second bind
                    // needs.
                    CalendarFolder calenderfolderPriv = CalendarFolder.Bind(exchangeService, folderId, new PropertySet());
                    calenderfolderPriv = CalendarFolder.Bind(exchangeService, calenderfolderPriv.Id, new PropertySet());

                    // At most 3000 items come back in one page, and further matches are not paged.
                    ItemView view1 = new ItemView(3000);
                    // Only the two tags are loaded, which is enough for the ID check below.
                    view1.PropertySet = new PropertySet(UM4_Entry, UM4_EntryID);

                    FindItemsResults<Item> appointments1 = calenderfolderPriv.FindItems(searchFilterCollection1, view1);

                    ulong id;
                    // The server filter already matched the ID. The loop checks it again on the
                    // returned property before deleting.
                    foreach (Appointment item in appointments1)
                    {
                        // Reset for each item, so an item without the ID property keeps 0 and is
                        // skipped by the check below.
                        id = 0;
                        foreach (ExtendedProperty property in item.ExtendedProperties)
                        {
                            if (property.PropertyDefinition == UM4_EntryID)
                            {
                                // The ID is stored as a signed long and read back as unsigned for
                                // comparison.
                                id = (ulong)(long)property.Value;
                                break;
                            }
                        }
                        if (id > 0)
                        {
                            if (id == calendarEntry.ID)
                            {
                                // The item is rebound by its Id before the delete. HardDelete
                                // removes it permanently, and SendToNone sends no cancellations.
                                Appointment appointment = Appointment.Bind(exchangeService, item.Id, new PropertySet());
                                appointment.Delete(DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                                message = "EWS Info. Appointment delete from folder: " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", successfull ";
                                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
                                break;
                            }

                        }
                    }
                    // True also when nothing matched, so a missing item is not an error.
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    // The GraphHelper result is returned unchanged.
                    result = GraphHelper.DeleteCalendarEntryToPrivateFolder(calendarEntry);
                }
            }
            catch (Exception exc)
            {
                message = " EWS error (delete calendar entry from private folder) for " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", Windows message: " + exc.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);
                result = false;

            }
            return result;
        }
        /// <summary>
        /// Uses the deputy tags and always clears impersonation, so the service account needs
        /// direct rights on the deputy's calendar. Errors are logged, but the result stays null
        /// rather than false.
        /// </summary>
        internal bool? DeleteCalendarEntryToPrivateFolderDeputy_ExchangeService(SyncService service, CalendarEntry calendarEntry, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            bool? result = null;
            string message;
          
            try
            {
                if (exchangeService != null)
                {
                    //                Setovati Impersonaciju
                   
                        exchangeService.ImpersonatedUserId = null;
                    

                    // The search is bounded by 1 January of the entry's start year, as in the
                    // other delete methods.
                    DateTime fromDate = new DateTime(calendarEntry.EntryStart.Year, 1, 1);
                    //Tag
                    ExtendedPropertyDefinition UM4_Entry = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Deputy", MapiPropertyType.Boolean);
                    //EntryID
                    ExtendedPropertyDefinition UM4_EntryID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_DeputyID", MapiPropertyType.Long);


                    //eigenes FOlder filter  setzen
                    SearchFilter.SearchFilterCollection searchFilterCollection1 = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    //filter Tag  == ture
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_Entry, true));
                    //filter EntryID gleich
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_EntryID, calendarEntry.ID));
                    //Beginn > 1. 1.
                    searchFilterCollection1.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


                    //eigene Itemview für responce resetzen
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, calendarEntry.Deputy.Email);
                    // Bind without a PropertySet loads the folder's default properties.
                    CalendarFolder calenderfolderPriv = CalendarFolder.Bind(exchangeService, folderId);
                    calenderfolderPriv = CalendarFolder.Bind(exchangeService, calenderfolderPriv.Id);

                    ItemView view1 = new ItemView(3000);
                    view1.PropertySet = new PropertySet(UM4_Entry, UM4_EntryID);

                    // The filter matches the UM4_Deputy pair, so only deputy copies can be deleted
                    // here and an employee item is never touched.
                    FindItemsResults<Item> appointments1 = calenderfolderPriv.FindItems(searchFilterCollection1, view1);

                    ulong id;
                    foreach (Appointment item in appointments1)
                    {
                        id = 0;
                        foreach (ExtendedProperty property in item.ExtendedProperties)
                        {
                            if (property.PropertyDefinition == UM4_EntryID)
                            {
                                id = (ulong)(long)property.Value;
                                break;
                            }
                        }
                        if (id > 0)
                        {
                            if (id == calendarEntry.ID)
                            {
                                // The deputy's copy is removed permanently, and no cancellation is
                                // sent.
                                Appointment appointment = Appointment.Bind(exchangeService, item.Id, new PropertySet());
                                appointment.Delete(DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                                message = "EWS Info. Appointment delete from folder(deputy): " + calendarEntry.Deputy.UserFullName + " (" + calendarEntry.Deputy.Email + "), " + ewsNo + ", successfull ";
                                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
                                break;
                            }

                        }
                    }
                    result = true;
                }
                else if (GraphHelper.IsSeted)
                {
                    // The GraphHelper result is returned unchanged.
                    result = GraphHelper.DeleteCalendarEntryToPrivateFolderDeputy(calendarEntry);
                }
            }
            catch (Exception exc)
            {
                message = " EWS error (delete calendar entry from private deputy folder) for " + calendarEntry.Deputy.UserFullName + " (" + calendarEntry.Deputy.Email + "), " + ewsNo + ", Windows message: " + exc.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

            }
            return result;
        }
        /// <summary>
        /// On error the result stays null, not false, so callers cannot tell a failure from "not
        /// configured".
        /// </summary>
        internal bool? DeleteCalendarEntryToPublicFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            bool? result = null;
            string message;
            string publicFolder = calendarEntry.User.OrgUnit.ExchangeCalendar;


            try
            {
                if (exchangeService != null)
                {
                    // ConvertId runs before the next line clears impersonation, so the conversion
                    // is made under whichever mailbox the previous call impersonated.
                    FolderId folderId = new FolderId(HexIDToEwsID(exchangeService, publicFolder));
                    // Cleared, so the public folder is searched and changed as the service
                    // account.
                    exchangeService.ImpersonatedUserId = null;
                   

                    CalendarFolder calenderFolder = CalendarFolder.Bind(exchangeService, folderId);
                    calenderFolder = CalendarFolder.Bind(exchangeService, calenderFolder.Id);

                    DateTime fromDate = new DateTime(calendarEntry.EntryStart.Year, 1, 1);
                    ExtendedPropertyDefinition UM4_Entry = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Entry", MapiPropertyType.Boolean);
                    ExtendedPropertyDefinition UM4_EntryID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_EntryID", MapiPropertyType.Long);


                    //eigenes FOlder filter  setzen
                    SearchFilter.SearchFilterCollection searchFilterCollection1 = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    //filter Tag  == ture
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_Entry, true));
                    //filter EntryID gleich
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_EntryID, calendarEntry.ID));
                    //Beginn > 1. 1.
                    searchFilterCollection1.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


                    // Search our calendar for any Appointments identified with our custom flag
                    ItemView view1 = new ItemView(3000);
                    view1.PropertySet = new PropertySet(UM4_Entry, UM4_EntryID);


                    // Same three conditions as the private delete: the UM4_Entry flag is true, the
                    // ID matches, and the start is on or after 1 January.
                    FindItemsResults<Item> appointments1 = calenderFolder.FindItems(searchFilterCollection1, view1);

                    ulong id;
                    foreach (Appointment item in appointments1)
                    {
                        id = 0;
                        foreach (ExtendedProperty property in item.ExtendedProperties)
                        {
                            if (property.PropertyDefinition == UM4_EntryID)
                            {
                                id = (ulong)(long)property.Value;
                                break;
                            }
                        }
                        if (id > 0)
                        {
                            if (id == calendarEntry.ID)
                            {
                                // Deleted straight from the search result, without the extra bind
                                // used for mailbox calendars.
                                item.Delete(DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                                message = "EWS Info. Appointment delete from public folder for " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", successfull ";

                                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
                                break;
                            }

                        }
                    }
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    // GraphHelper has no public-folder delete, so null reaches the caller.
                    result = null;
                }
            }
            catch (Exception exc)
            {
                message = " EWS error (delete calendar entry from public folder) for " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", Windows message: " + exc.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

            }
            return result;
        }
        /// <summary>
        /// Any deputy that returns null aborts the chain with null. Otherwise the results are
        /// combined with AND. A missing deputy or public calendar counts as true.
        /// </summary>
        internal bool? DeleteCalendarEntryDeputyToPublicFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            //Stellvertreter 1
            bool result = true;
            // Example: the first deputy returns true, Deputy2 returns false and the rest return
            // true. All five run, and the method returns false.
            bool? _result = DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy, ewsNo, job, skipCheck);
            // The single-deputy method returns null only when there is no EWS service, so the
            // first null ends the chain before any further call.
            if (!_result.HasValue)
            {
                return null;
            }
            // The call above has already run, so the && here never skips a deputy.
            result = result && _result.Value;

            //Stellvertreter 2
            _result = DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy2, ewsNo, job, skipCheck);
            if (!_result.HasValue)
            {
                return null;
            }
            result = result && _result.Value;


            //Stellvertreter 3
            _result = DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy3, ewsNo, job, skipCheck);
            if (!_result.HasValue)
            {
                return null;
            }
            result = result && _result.Value;

            //Stellvertreter 4
            _result = DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy4, ewsNo, job, skipCheck);
            if (!_result.HasValue)
            {
                return null;
            }
            result = result && _result.Value;

            //Stellvertreter 5
            _result = DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(service, calendarEntry, calendarEntry.Deputy5, ewsNo, job, skipCheck);
            if (!_result.HasValue)
            {
                return null;
            }
            result = result && _result.Value;

            return result;
        }
        /// <summary>
        /// Deletes one deputy's copy from that deputy's org-unit public calendar. Returns true when
        /// there is no deputy or no public calendar (nothing to delete) and after the search, null
        /// when there is no EWS service, and false after a logged exception.
        /// </summary>
        private bool? DeleteCalendarEntryDeputyToPublicFolder_ExchangeService_OneDeputy(SyncService service, CalendarEntry calendarEntry, AbsenceUser deputy, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            bool? result = null;
            string message;

            try
            {
                // This check runs inside the try, so an exception here is logged and gives false.
                if (deputy == null || deputy.ID == 0) //Postje li stellvertrter
                {
                    return true;
                }

                if (string.IsNullOrWhiteSpace(deputy.OrgUnit.ExchangeCalendar))//Postoji li exchange calendar ID
                {
                    return true;
                }


                string publicFolder = deputy.OrgUnit.ExchangeCalendar;


                if (exchangeService != null)
                {
                    // As in the employee delete, the ID is converted before impersonation is
                    // cleared.
                    FolderId folderId = new FolderId(HexIDToEwsID(exchangeService, publicFolder));
                    exchangeService.ImpersonatedUserId = null;


                    CalendarFolder calenderFolder = CalendarFolder.Bind(exchangeService, folderId);
                    calenderFolder = CalendarFolder.Bind(exchangeService, calenderFolder.Id);

                    DateTime fromDate = new DateTime(calendarEntry.EntryStart.Year, 1, 1);
                    // The deputy pair, so only deputy copies in the org-unit calendar match.
                    ExtendedPropertyDefinition UM4_Entry = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Deputy", MapiPropertyType.Boolean);
                    ExtendedPropertyDefinition UM4_EntryID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_DeputyID", MapiPropertyType.Long);


                    //eigenes FOlder filter  setzen
                    SearchFilter.SearchFilterCollection searchFilterCollection1 = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    //filter Tag  == ture
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_Entry, true));
                    //filter EntryID gleich
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_EntryID, calendarEntry.ID));
                    //Beginn > 1. 1.
                    searchFilterCollection1.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


                    // Search our calendar for any Appointments identified with our custom flag
                    ItemView view1 = new ItemView(3000);
                    view1.PropertySet = new PropertySet(UM4_Entry, UM4_EntryID);


                    FindItemsResults<Item> appointments1 = calenderFolder.FindItems(searchFilterCollection1, view1);

                    ulong id;
                    foreach (Appointment item in appointments1)
                    {
                        id = 0;
                        foreach (ExtendedProperty property in item.ExtendedProperties)
                        {
                            if (property.PropertyDefinition == UM4_EntryID)
                            {
                                id = (ulong)(long)property.Value;
                                break;
                            }
                        }
                        if (id > 0)
                        {
                            if (id == calendarEntry.ID)
                            {
                                item.Delete(DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                                message = "EWS Info. Appointment delete from public folder for deputy " + deputy.UserFullName + " (" + deputy.Email + "), " + ewsNo + ", successfull ";

                                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
                                break;
                            }

                        }
                    }
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    result = null;
                }
            }
            catch (Exception exc)
            {
                message = " EWS error (delete calendar entry from public folder) for deputy " + deputy.UserFullName + " (" + deputy.Email + "), " + ewsNo + ", Windows message: " + exc.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);
                // Unlike the employee public delete, a failure here gives false, which makes the
                // chain result false.
                result = false;

            }
            return result;
        }
        /// <summary>
        /// Removes the employee's entry copy from a team leader's calendar by searching the
        /// UM4_Entry pair that AddCalendarEntryToLeiterFolder_ExchangeService writes. Impersonation
        /// is always cleared, so the service account opens the leader's calendar itself. Returns
        /// true after the search, the GraphHelper result when only GraphHelper is set, and false
        /// after a logged error.
        /// </summary>
        internal bool? DeleteCalendarEntryToLeiterFolder_ExchangeService(SyncService service, CalendarEntry calendarEntry, AbsenceUser leiter, string ewsNo, SyncServiceJob job, bool skipCheck)
        {
            bool? result = null;
            string message;

            try
            {
                if (exchangeService != null)
                {
                    //                Setovati Impersonaciju

                        exchangeService.ImpersonatedUserId = null;
                    

                    // The search starts on 1 January of the entry's start year.
                    DateTime fromDate = new DateTime(calendarEntry.EntryStart.Year, 1, 1);
                    //Tag
                    ExtendedPropertyDefinition UM4_Entry = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Entry", MapiPropertyType.Boolean);
                    //EntryID
                    ExtendedPropertyDefinition UM4_EntryID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_EntryID", MapiPropertyType.Long);


                    //eigenes FOlder filter  setzen
                    SearchFilter.SearchFilterCollection searchFilterCollection1 = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    //filter Tag  == ture
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_Entry, true));
                    //filter EntryID gleich
                    searchFilterCollection1.Add(new SearchFilter.IsEqualTo(UM4_EntryID, calendarEntry.ID));
                    //Beginn > 1. 1.
                    searchFilterCollection1.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


                    //eigene Itemview für responce resetzen
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar, leiter.Email);
                    // The leader's address is used as stored, without Trim.
                    CalendarFolder calenderfolderPriv = CalendarFolder.Bind(exchangeService, folderId);
                    calenderfolderPriv = CalendarFolder.Bind(exchangeService, calenderfolderPriv.Id);

                    ItemView view1 = new ItemView(3000);
                    view1.PropertySet = new PropertySet(UM4_Entry, UM4_EntryID);

                    // Same filter as the employee delete, run against the leader's calendar.
                    FindItemsResults<Item> appointments1 = calenderfolderPriv.FindItems(searchFilterCollection1, view1);

                    ulong id;
                    foreach (Appointment item in appointments1)
                    {
                        id = 0;
                        foreach (ExtendedProperty property in item.ExtendedProperties)
                        {
                            if (property.PropertyDefinition == UM4_EntryID)
                            {
                                id = (ulong)(long)property.Value;
                                break;
                            }
                        }
                        if (id > 0)
                        {
                            if (id == calendarEntry.ID)
                            {
                                Appointment appointment = Appointment.Bind(exchangeService, item.Id, new PropertySet());
                                appointment.Delete(DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                                message = "EWS Info. Appointment delete from AbteilungsLeiter folder " + leiter.UserFullName + " (" + leiter.Email + ") for employee " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", successfull ";
                                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, "", job.JobIdForLog, skipCheck);
                                break;
                            }

                        }
                    }
                    // True also when no copy was found.
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    result = GraphHelper.DeleteCalendarEntryToLeiterFolder(calendarEntry, leiter);
                }
            }
            catch (Exception exc)
            {
                message = " EWS error (delete calendar entry from abteilungleiter folder " + leiter.UserFullName + " " + leiter.Email + ") for for employee " + calendarEntry.User.UserFullName + " (" + calendarEntry.User.Email + "), " + ewsNo + ", Windows message: " + exc.Message;

                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, exc.StackTrace, job.JobIdForLog, skipCheck);

                // False here, unlike the deputy and public deletes, which keep null after an
                // error.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sets the fields shared by every target: the tag pair that later searches match on,
        /// free/busy, reminder, times and body. Deputy entries get an empty body.
        /// </summary>
        private void AppointmentFirstStep(ref Appointment appointment, CalendarEntry calendarEntry, string lang, bool isDeputyEmtry = false, bool isTentativeActualStatus = false)
        {

            // A reminder is set only when this switch is on and the minute value is above 0.
            bool syncReminder = syncSettings_EWS.ToBool(SyncSettingsEnum.SyncReminder, false);
            int minuteBevorStart = syncSettings_EWS.ToInt(SyncSettingsEnum.MinuteBevorStart, 0);



            // The property set, names and MAPI types must stay identical to those in
            // FindAndUpdateAppointment and the delete methods. Any change would leave existing
            // items unmatched, so they would be neither updated nor deleted.
            ExtendedPropertyDefinition identifier;
            ExtendedPropertyDefinition entryIdentifier;
            if (isDeputyEmtry)
            {
                identifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Deputy", MapiPropertyType.Boolean);
                entryIdentifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_DeputyID", MapiPropertyType.Long);
            }
            else
            {
                identifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Entry", MapiPropertyType.Boolean);
                entryIdentifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_EntryID", MapiPropertyType.Long);
            }
            // Every search in this class filters on this flag as well as on the ID.
            appointment.SetExtendedProperty(identifier, true);
            // The ID is written as a string into a Long property, and the searches compare it
            // numerically.
            appointment.SetExtendedProperty(entryIdentifier, calendarEntry.ID.ToString());

            // Deputy and leader copies are always Free. Pending states are Tentative, and an
            // approved absence is OOF. An unknown status leaves the default.
            if (isTentativeActualStatus)
            {
                // The status switch below is skipped entirely in this case.
                appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Free;
            }
            else
            {
                // Status names are matched exactly and case-sensitively.
                switch (calendarEntry.ActualStatus)
                {
                    // Application, plan, deputy approval and partial approval all show as
                    // Tentative.
                    case "APPLICATION":
                        appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Tentative;
                        break;
                    case "PLAN":
                        appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Tentative;
                        break;
                    case "DEPUTYAPPROVAL":
                        appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Tentative;
                        break;
                    case "PARTIALAPPROVAL":
                        appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Tentative;
                        break;
                    // Example: an approved absence type shows OOF, and an approved type that is
                    // not an absence shows Free.
                    case "APPROVAL":
                        if (calendarEntry.Type.IsAbsence)
                        {
                            appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.OOF;
                        }
                        else
                        {
                            appointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Free;
                        }
                        break;
                    default: break;
                }
            }
            //sett die Erinnerungszeit in appointment
            if (syncReminder && minuteBevorStart > 0)
            {
                // Example: a MinuteBevorStart of 15 gives a reminder 15 minutes before the start.
                appointment.IsReminderSet = true;
                appointment.ReminderMinutesBeforeStart = minuteBevorStart;
            }
            else
            {
                // Set explicitly, so an update through FindAndUpdateAppointment also clears a
                // reminder that an earlier sync set on the existing item.
                appointment.IsReminderSet = false;
            }


            // Stays empty unless a comment or the overtime text is added. Strings assigned below
            // convert implicitly to a MessageBody.
            MessageBody messagebody = new MessageBody();

            // Normal types take their times from the shared helper, so EWS and the cloud path get
            // identical start, end and all-day values. Overtime uses the raw times and adds whole
            // hours to the body (150 minutes gives "2").
            if (!calendarEntry.Type.CalClass.Contains("OVERTIME"))
            {
                AppointmentModel appointmentModel;

                // GraphHelper computes the start, end and all-day flag from the entry and the
                // settings.
                appointmentModel = GraphHelper.SetAppointmentZeiten(calendarEntry, syncSettings_EWS);


                appointment.Start = appointmentModel.Start;
                appointment.End = appointmentModel.End;
                appointment.IsAllDayEvent = appointmentModel.IsAllDayEvent;

                if (!String.IsNullOrWhiteSpace(calendarEntry.Comment))
                {
                    // Line breaks in the comment become <br>, and two more <br> separate it from
                    // the custom fields that follow.
                    messagebody = calendarEntry.Comment.Replace(Environment.NewLine, "<br>") + "<br><br>";
                }
            }
            else
            {
                // Overtime keeps the entry's exact start and end and is never an all-day event.
                appointment.Start = calendarEntry.EntryStart;
                appointment.End = calendarEntry.EntryEnd;
                appointment.IsAllDayEvent = false;

                if (!String.IsNullOrWhiteSpace(calendarEntry.Comment))
                {
                    messagebody = (calendarEntry.OverTimeMinutes / 60) + " " + SuiteI18N.Res("TxtHours", lang) + "<br><br>" + calendarEntry.Comment.Replace(Environment.NewLine, "<br>") + "<br><br>";
                }
                else
                {
                    // Without a comment, the body holds only the hours line.
                    messagebody = (calendarEntry.OverTimeMinutes / 60) + " " + SuiteI18N.Res("TxtHours", lang) + "<br><br>";
                }
            }



            // Each custom field is appended to the body as "Name: value<br>".
            List<CustomField> Customfields = Facade.Instance.GetUserDefinedFields_V2(calendarEntry.Type.ID);
            // Makes one GetUserDefinedFieldValue call for each field defined for the absence type.
            foreach (var item in Customfields)
            {
                // Text may be null on the empty MessageBody, and string concatenation treats it as
                // empty.
                messagebody.Text += item.Name + ": " + Facade.Instance.GetUserDefinedFieldValue(item.ID, calendarEntry.ID) + "<br>";
            }

            if (isDeputyEmtry)
            {
                // For deputy copies, the body built above, including the custom fields, is
                // discarded.
                appointment.Body = new MessageBody();
            }
            else
            {
                appointment.Body = messagebody;
            }
        }

        /// <summary>
        /// Searches the folder for an item with the same tag and entry ID and copies the new values
        /// onto it. It returns true only when an update is actually sent. Each copy is wrapped on
        /// its own because reading a property that was never set on the new item throws.
        /// </summary>
        private bool FindAndUpdateAppointment(SyncService service, ExchangeService exchangeService, Appointment CalendarItem, CalendarFolder calenderfolder, CalendarEntry calEntry, SyncServiceJob job, bool skipCheck, bool isDeputyEmtry = false)
        {
            // Without a service, nothing is searched and false is returned.
            if (exchangeService == null)
            {
                return false;
            }

            string message;


            FindItemsResults<Item> appointments;

            // The same tag definitions as in AppointmentFirstStep, chosen by isDeputyEmtry.
            ExtendedPropertyDefinition identifier;
            ExtendedPropertyDefinition entryIdentifier;
            if (isDeputyEmtry)
            {
                identifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Deputy", MapiPropertyType.Boolean);
                entryIdentifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_DeputyID", MapiPropertyType.Long);
            }
            else
            {
                identifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_Entry", MapiPropertyType.Boolean);
                entryIdentifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "UM4_EntryID", MapiPropertyType.Long);
            }
            // The search starts at the later of 1 January and six months ago. Example: on 10 March
            // the start is 10 September of the previous year, and on 10 October it is 1 January.
            DateTime fromDate;//Dodajemo da pretrazuje unazad 6 meseci ili do 1. 1 u zavisisti koji req veci
            // DateTime.Now is the local time of the machine running the service.
            DateTime yearStart = new DateTime(DateTime.Now.Year,1,1);
            // Example: 1 July counts as the second half of the year, because the start of the year
            // plus six months equals that date, so the search starts on 1 January.
            if(yearStart.AddMonths(6) > DateTime.Now.Date)
            {
                fromDate = DateTime.Now.Date.AddMonths(-6);
            }
            else
            {
                fromDate = new DateTime(DateTime.Now.Year, 1, 1);
            }

            // Items starting before fromDate fall outside the search, and the method then returns
            // false.
            SearchFilter.SearchFilterCollection searchFilterCollection = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
            //filter Tag  == ture
            searchFilterCollection.Add(new SearchFilter.IsEqualTo(identifier, true));
            //filter EntryID gleich
            searchFilterCollection.Add(new SearchFilter.IsEqualTo(entryIdentifier, calEntry.ID));

            searchFilterCollection.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, fromDate));


            // Up to 3000 matches are returned in one page.
            ItemView view = new ItemView(3000);
            // Only the tags are loaded here. The full item is bound below once the ID matches.
            view.PropertySet = new PropertySet(identifier, entryIdentifier);

            appointments = calenderfolder.FindItems(searchFilterCollection, view);

            // An empty result skips the loop and returns false, so the caller saves a new item.
            if (appointments.Items.Count > 0)
            {

                // Returns on the first successful update, and later matches for the same ID stay
                // as they are.
                foreach (Appointment item in appointments)
                {
                    // Only the entry ID property among the loaded extended properties is compared.
                    foreach (var extItem in item.ExtendedProperties)
                    {
                        if (extItem.PropertyDefinition == entryIdentifier)
                        {
                            if ((long)extItem.Value == (long)calEntry.ID)
                            {
                                // Bound with the default property set, so current values are
                                // loaded before they are overwritten.
                                Appointment aptmnt = Appointment.Bind(exchangeService, item.Id);

                                // Cleared first so that the assignment below always marks the flag
                                // as changed.
                                aptmnt.IsAllDayEvent = false;



                                try
                                {
                                    aptmnt.LegacyFreeBusyStatus = CalendarItem.LegacyFreeBusyStatus;
                                }
                                catch { };

                                try
                                {
                                    aptmnt.IsReminderSet = CalendarItem.IsReminderSet;
                                }
                                catch { };
                                try
                                {
                                    aptmnt.ReminderMinutesBeforeStart = CalendarItem.ReminderMinutesBeforeStart;
                                }
                                catch { };
                                try
                                {
                                    // Start and End come from AppointmentFirstStep, so they follow
                                    // the same all-day and overtime rules as a new item.
                                    aptmnt.Start = CalendarItem.Start;

                                }
                                catch { };
                                try
                                {
                                    aptmnt.End = CalendarItem.End;
                                }
                                catch { };
                                try
                                {
                                    aptmnt.Body = CalendarItem.Body;
                                }
                                catch { };
                                try
                                {
                                    aptmnt.Subject = CalendarItem.Subject;
                                }
                                catch { };
                                try
                                {
                                    aptmnt.Sensitivity = CalendarItem.Sensitivity;
                                }
                                catch { };
                                try
                                {
                                    // Assigned after Start and End and after the earlier reset to
                                    // false.
                                    aptmnt.IsAllDayEvent = CalendarItem.IsAllDayEvent;
                                }
                                catch { };
                                try
                                {
                                    // Categories are replaced as a whole, which drops any category
                                    // added to the item by hand.
                                    aptmnt.Categories = CalendarItem.Categories;
                                }
                                catch { };


                                // When nothing changed, no update is sent and the loop goes on. If
                                // no match is updated, the method returns false and the caller
                                // saves a new item.
                                if (aptmnt.IsDirty)
                                {
                                    try
                                    {
                                        // AlwaysOverwrite replaces server values even if the item
                                        // changed after it was bound. SendToNone sends no updates
                                        // to attendees.
                                        aptmnt.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                                        return true;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failed update is logged, and the loop continues with
                                        // the next match.
                                        message = " EWS error (FindAndUpdateAppointment) for " + calEntry.User.UserFullName + " (" + calEntry.User.Email + "), Windows message: " + ex.Message;
                                        AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, service.syncServiceId, (int)SyncServiceErrorID._103_EWSGeneralInformation, service.HostName + ": " + message, ex.StackTrace, job.JobIdForLog, skipCheck);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Converts a hex public-folder entry ID into an EWS ID by calling the server. An empty
        /// string is returned when there is no service.
        /// </summary>
        private string HexIDToEwsID(ExchangeService exchangeService, string id)
        {
            if (exchangeService == null)
            {
                return String.Empty;
            }
            // Tells ConvertId that the input is a public-folder hex entry ID.
            AlternatePublicFolderId altId = new AlternatePublicFolderId();
            altId.Format = IdFormat.HexEntryId;
            altId.FolderId = id;
            // The server converts the ID. The answer is cast back to AlternatePublicFolderId,
            // whose FolderId then holds the EWS form.
            altId = (AlternatePublicFolderId)exchangeService.ConvertId(altId, IdFormat.EwsId);
            return altId.FolderId;
        }

        /// <summary>
        /// Turns off out-of-office only when it is enabled or scheduled, so repeated calls cause no
        /// extra write. Mailboxes without "@" are skipped and count as success.
        /// </summary>
        internal bool? UnSetOutOfOffice(SyncService service, EvroLor.UserManagement.User user, SyncServiceJob job, string ewsNo, bool skipCheck = false)
        {
            bool? result = null;

            if (string.IsNullOrWhiteSpace(user.Email) || !user.Email.Contains("@"))
            {
                return true;
            }

            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

            try
            {
                if (exchangeService != null)
                {

                    if (isImpersonation)
                    {
                        exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, user.Email.Trim());
                    }
                    else
                    {
                        exchangeService.ImpersonatedUserId = null;
                    }
                    // The current settings are read first and only State is changed, so the stored
                    // reply texts and window stay on the server.
                    OofSettings settings = exchangeService.GetUserOofSettings(user.Email.Trim());

                    // When the state is already Disabled, nothing is written and nothing is
                    // logged.
                    if (settings.State == OofState.Enabled || settings.State == OofState.Scheduled)
                    {
                        settings.State = OofState.Disabled;
                        exchangeService.SetUserOofSettings(user.Email.Trim(), settings);

                        // Logged with service ID 0 rather than service.syncServiceId.
                        AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, service.HostName + ": Out of Office (" + ewsNo + ") deactivated for: " + user.UserFullName + ". Successful ", "", job.JobIdForLog, skipCheck);

                    }

                    // True also when out-of-office was already off.
                    result = true;
                }
                else if(GraphHelper.IsSeted)
                {
                    result = GraphHelper.UnSetOutOfOffice(user.Email.Trim());
                }
            }
            catch
            {
                // Any exception, whatever its cause, is logged as missing access for this user and
                // gives false.
                AppLogManager.AddLog(LogErrorTyp.DataMissingOrIncomplete, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, service.HostName + ": Unset Out of Office (" + ewsNo + "). Mitarbeiter " + user.UserFullName + " (email:" + user.Email + ") has no access", "", job.JobIdForLog, skipCheck);
                result = false;
            }


            return result;
        }


        /// <summary>
        /// Schedules the out-of-office reply for the given window. An empty or invalid mailbox, or
        /// an absence type without OOF mail, counts as done (true). Exceptions are not caught here.
        /// </summary>
        internal bool? SetOutOfOffice(SyncService service, OOFEntry oofEntry, DateTime ooOStartDate, DateTime ooOEndDate, SyncServiceJob job, string ewsNo, bool skipCheck = false)
        {
            bool? result = null;

            if (string.IsNullOrWhiteSpace(oofEntry.calendarEntry.User.Email) || !oofEntry.calendarEntry.User.Email.Contains("@"))
            {
                AppLogManager.AddLog(LogErrorTyp.DataMissingOrIncomplete, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, service.HostName + ": Mail von " + oofEntry.GetUser().UserFullName + " ist leer.", "", job.JobIdForLog, skipCheck);
                return true;
            }

            if(!oofEntry.calendarEntry.Type.OutOfOfficeMail)
            {
                return true;
            }

            bool isImpersonation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeImpersonation, false);

            // The integer setting is cast to ExternalMsgOptions. Values outside the enum reach the
            // default case below.
            ExternalMsgOptions externalMsgOptions = (ExternalMsgOptions)syncSettings_EWS.ToInt(SyncSettingsEnum.OOOmsgForExternals, 0);


            if (exchangeService != null)
            {
                if (isImpersonation)
                {
                    exchangeService.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, oofEntry.calendarEntry.User.Email.Trim());
                }
                else
                {
                    exchangeService.ImpersonatedUserId = null;
                }
                // Read first, so fields not set below, such as the audience in the default case,
                // keep their current values.
                OofSettings SettingOOF = exchangeService.GetUserOofSettings(oofEntry.calendarEntry.User.Email.Trim());

                // The window is used exactly as the caller passed it.
                TimeWindow Window = new TimeWindow(ooOStartDate, ooOEndDate);

                // Scheduled rather than Enabled, so Exchange switches the reply on and off by
                // itself at the window edges.
                SettingOOF.State = OofState.Scheduled;
                SettingOOF.Duration = Window;

                // Separate reply objects are used for internal and external senders.
                OofReply insideoofReply = new OofReply();
                OofReply outsideoofReply = new OofReply();

                //inside
                insideoofReply.Message = ParseMessageReplyText(GetOoOEmailTemplate(true), oofEntry, job, null);
                // No dictionary is passed, so dictionary-only keys resolve to empty. A parsing
                // error gives an empty reply rather than an exception.
                outsideoofReply.Message = ParseMessageReplyText(GetOoOEmailTemplate(false), oofEntry, job, null);

                SettingOOF.InternalReply = insideoofReply;
                SettingOOF.ExternalReply = outsideoofReply;


                // Maps the external-message setting onto the audience that receives the external
                // reply.
                switch (externalMsgOptions)
                {
                    // Each case writes the audience only when it differs. Nichts and NullArschloch
                    // both give None, NurAlarm gives Known, and NachrichtsText gives All.
                    case ExternalMsgOptions.Nichts:
                        if (SettingOOF.ExternalAudience != OofExternalAudience.None)
                        {
                            SettingOOF.ExternalAudience = OofExternalAudience.None;
                        }
                        break;
                    case ExternalMsgOptions.NurAlarm:
                        if (SettingOOF.ExternalAudience != OofExternalAudience.Known)
                        {
                            SettingOOF.ExternalAudience = OofExternalAudience.Known;
                        }
                        break;
                    case ExternalMsgOptions.NachrichtsText:
                        if (SettingOOF.ExternalAudience != OofExternalAudience.All)
                        {
                            SettingOOF.ExternalAudience = OofExternalAudience.All;
                        }
                        break;
                    case ExternalMsgOptions.NullArschloch:
                        if (SettingOOF.ExternalAudience != OofExternalAudience.None)
                        {
                            SettingOOF.ExternalAudience = OofExternalAudience.None;
                        }
                        break;
                    // Any other value keeps the audience read from the server.
                    default:
                        break;
                }

                // All changes reach the server in this single call.
                exchangeService.SetUserOofSettings(oofEntry.calendarEntry.User.Email.Trim(), SettingOOF);

                string message = service.HostName + ": Setting Out of Office (EWS No1) for: " + oofEntry.GetUser().UserFullName
                   + ". Von " + Window.StartTime.ToString("G") + " bis "
                   + Window.EndTime.ToString("G") + ". Next day of presence: " + oofEntry.NextPresenceTime.ToShortDateString();

                AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, message, "", job.JobIdForLog, skipCheck);

                result = true;
            }
            else if(GraphHelper.IsSeted)
            {
                // Both templates are filled the same way as for EWS and handed to GraphHelper
                // together with the window and the settings.
                string insideMessageTemplate = ParseMessageReplyText(GetOoOEmailTemplate(true), oofEntry, job, null);
                string outsideMessageTemplate = ParseMessageReplyText(GetOoOEmailTemplate(false), oofEntry, job, null);
                result = GraphHelper.SetOutOfOffice(oofEntry.calendarEntry.User.Email.Trim(), ooOStartDate, ooOEndDate, syncSettings_EWS, insideMessageTemplate, outsideMessageTemplate);
            }
            return result;
        }

        /// <summary>
        /// Fills an out-of-office template in two passes: first IF/END IF blocks are resolved, then
        /// every &lt;KEY&gt; token is replaced by its value. Any exception is logged and yields an
        /// empty string rather than a half-filled reply.
        /// </summary>
        internal static string ParseMessageReplyText(string message, OOFEntry oofEntry, SyncServiceJob job, Dictionary<string, string> dict = null)
        {
            // Declared outside the try, so the catch can log the state at the point of failure.
            string value = "";
            string keyString = "";

            int startIndex = 0;
            int endIndex = 0;
            int count = 0;


            try
            {
                #region IF Condition
                //Staviti IF obradu
                message = IfConditionWork(message, oofEntry, job);
                #endregion

                #region while petlja za obradu standarne logike
                // The scan runs only while both a "<" and a ">" remain.
                startIndex = message.IndexOf("<");
                endIndex = message.IndexOf(">");
                // Start and close are searched separately, so a stray ">" before the next "<" can
                // pair the two wrongly. The count is only used in the error log.
                while (startIndex > -1 && endIndex > -1)
                {
                    // The token runs from the "<" at startIndex to the next ">" at or after it.
                    keyString = GetKeyInString(message, startIndex);


                    if (!string.IsNullOrWhiteSpace(keyString))
                    {
                        // Only this lookup receives dict. IF conditions are evaluated without it.
                        value = GetValueOfString(keyString, oofEntry, job, dict);
                    }
                    else
                    {
                        value = "";
                    }
                    // A lookup answers "err" when a key matches nothing, such as <br> or an
                    // unknown attribute, and the token is then left in place. Example: in "Hi
                    // <br><USERNAME>", the <br> survives and <USERNAME> is replaced.
                    if (value != "err")//Vraca err ako value ne bude popunjena bilo sta jer potencijalno može da se skine neka custum polja
                    {
                        if (keyString.Length > 0)
                        {
                            // Example: in "Hi <USERNAME>!" the token spans 3 to 12. With a
                            // 5-letter name the text becomes "Hi " + name + "!", and endIndex
                            // becomes 12 - 10 + 5 = 7, the last letter of the name.
                            message = message.Substring(0, startIndex) + value + message.Substring(endIndex + 1, message.Length - endIndex - 1);
                            // The close index is shifted by the change in length so the next
                            // search starts just after the inserted value. Example: "<EMAIL>" (7
                            // chars) replaced by a 12-char address moves endIndex forward by 5.
                            endIndex = endIndex - keyString.Length + value.Length;
                        }
                    }
                    // Stops once the last replacement ends at or past the final character, so the
                    // next IndexOf never starts beyond the end of the string.
                    if (endIndex >= message.Length - 1)
                    {
                        startIndex = -1;
                        endIndex = -1;
                    }
                    else
                    {
                        startIndex = message.IndexOf("<", endIndex + 1);
                        endIndex = message.IndexOf(">", endIndex + 1);
                    }
                    count++;
                }
                #endregion

            }
            catch (Exception exc)
            {
                // The logged message is the partly replaced text as it stood when the error
                // occurred.
                string msg = string.Format("Email template error at {0}; key:{1} value:{2} startIndex:{3} endIndex{4} count{5}; value:{6};  Windows Message: {7}", oofEntry.GetUser().UserFullName, keyString, value, startIndex, endIndex, count, message, exc.Message);
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, msg, exc.StackTrace, job.JobIdForLog, false);
                return "";
            }
            return message;
        }
        /// <summary>
        /// Replaces each block of the form IF &lt;KEY&gt; ... {yes} ... {no} END IF with the text
        /// of one branch. The block length adds 6 for "END IF". Only the first IF and the first END
        /// IF in the text are paired on each pass.
        /// </summary>
        private static string IfConditionWork(string message, OOFEntry oofEntry, SyncServiceJob job)
        {
            #region IF Condition
            int start, stop;
            // The loop ends only when no "IF" or no "END IF" remains. Plain text containing "IF",
            // such as a word in capitals, is treated as the start of a block.
            start = message.IndexOf("IF");
            stop = message.IndexOf("END IF");
            // Example: "IF <DEPUTY.USERNAME> NOT NULL {Ask <DEPUTY.USERNAME>.}{Reply later.} END
            // IF" becomes "Ask <DEPUTY.USERNAME>." when a deputy exists and "Reply later." when
            // none does. The remaining token is filled in by the second pass.
            while (start > -1 && stop > -1)
            {
                //jetzt alles was zwische if und endif ist in else splitten
                string blockString = message.Substring(start, stop - start + 6);
                //in if abfrayen ob in blockString gibt ifquery else query
                bool? result = IfQueryResult(blockString, oofEntry, job);
                // True keeps the first {...}, null drops the whole block, and false keeps the
                // second {...}. A false block with no second pair of braces throws, which the
                // caller turns into an empty reply.
                if (result == true)//taki block drzati gde treba blok i odbacuje else
                {
                    // For true, the result is the text between the first "{" and the first "}" of
                    // the block.
                    int startIndex = blockString.IndexOf("{");
                    int endIndex = blockString.IndexOf("}");
                    blockString = blockString.Substring(startIndex + 1, endIndex - startIndex - 1);
                }
                else if (result == null)
                {
                    blockString = "";
                }
                else
                {
                    // For false, everything up to the first "}" is dropped, and the next "{...}"
                    // is taken.
                    int endIndex = blockString.IndexOf("}");
                    blockString = blockString.Substring(endIndex + 1, blockString.Length - endIndex - 1);
                    int startIndex = blockString.IndexOf("{");
                    endIndex = blockString.IndexOf("}");
                    blockString = blockString.Substring(startIndex + 1, endIndex - startIndex - 1);
                }
                //Ostavi samo taj deo {} i zameni kompletan IF blok sa tim skraceni IF
                message = message.Substring(0, start) + blockString + message.Substring(stop + 6, message.Length - stop - 6);

                // The search restarts at the beginning, so an IF inside the chosen branch text is
                // processed on the next pass.
                start = message.IndexOf("IF");
                stop = message.IndexOf("END IF");

            }
            #endregion
            return message;

        }

        /// <summary>
        /// Evaluates the first &lt;KEY&gt; in the block. With NOT NULL it is true when the value is
        /// non-empty. With = 'x' it compares the trimmed value to x, ignoring case. It returns null
        /// when the key is unknown or the condition has no recognised form.
        /// </summary>
        private static bool? IfQueryResult(string ifBlock, OOFEntry oofEntry, SyncServiceJob job)
        {
            // The first token in the block is the condition key. The branch texts may hold further
            // tokens.
            string keyString = GetKeyInString(ifBlock, 0);
            // The key must be longer than "<>" plus one character to count.
            if (keyString.Length > 2)
            {
                // No dictionary is passed, so dictionary-only keys are empty here and NOT NULL on
                // them is false.
                string value = GetValueOfString(keyString, oofEntry, job);
                if (value == "err")
                {
                    return null;
                }

                // The whole block is searched, branch texts included.
                if (ifBlock.Contains("NOT NULL"))
                {
                    if (value.Length > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (ifBlock.Contains("= '") || ifBlock.Contains("='"))
                {
                    // Example: "IF <ORGUNIT> = 'Sales' {...}{...} END IF" compares the trimmed org
                    // unit name with "Sales", ignoring case.
                    string comparedValue = ifBlock.Substring(ifBlock.IndexOf("'") + 1);
                    comparedValue = comparedValue.Substring(0, comparedValue.IndexOf("'"));
                    comparedValue = comparedValue.Trim();
                    if (value.Trim().ToUpper() == comparedValue.ToUpper())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //neuporedivi parametri
                    return null;
                }

            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Resolves one "&lt;KEY&gt;" token. A "&lt;DEPUTY." prefix is stripped (8 chars:
        /// "&lt;DEPUTY.") and the key is answered for the deputy instead. Deputy keys give an empty
        /// string when there is no deputy. Keys that are not listed fall through to a lookup of the
        /// user's attributes and properties by name.
        /// </summary>
        private static string GetValueOfString(string key, OOFEntry oofEntry, SyncServiceJob job, Dictionary<string, string> dict = null)
        {

            // Starts as the key, so paths that set nothing return the token text itself.
            string val = key;

            bool isDeputy = false;
            AbsenceUser user = oofEntry.GetUser();
            if (user == null)
            {
                // With no user the raw key is returned unchanged, so the token stays visible in
                // the reply.
                return val;
            }
            // May be null. Every branch that reads the deputy checks it first.
            AbsenceUser deputy = oofEntry.GetDeputy();

            try
            {
                #region Ovde se dobiva value za sve keyString-e sem IF bloka, tu su uslovi za promenljive i sverceke CUSTOMFILEDS i >SecondaryAttribut<

                key = key.Trim();
                // Keys of three characters or fewer, such as "<a>", are returned unchanged, so the
                // caller replaces the token with itself.
                if (key.Length > 3)
                {
                    #region keys
                    if (key.Length > 6)
                    {
                        // Example: "<DEPUTY.EMAIL>" becomes "<EMAIL>" with isDeputy set.
                        if (key.Substring(1, 6) == "DEPUTY")
                        {
                            isDeputy = true;
                            key = "<" + key.Substring(8, key.Length - 8);
                        }
                    }
                    // Matching is exact. A lower-case "<username>" reaches the default branch.
                    switch (key)
                    {
                        case "<USERNAME>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    val = deputy.UserFullName;
                                }
                            }
                            else
                            {
                                val = user.UserFullName;
                            }
                            break;
                        case "<USERPOSITION>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    // Position is read from the attribute list of the person.
                                    val = deputy.Attributes.GetAttributeValue("Position");
                                }
                            }
                            else
                            {
                                val = user.Attributes.GetAttributeValue("Position");
                            }
                            break;
                        case "<EMAIL>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    val = deputy.Email;
                                }
                            }
                            else
                            {
                                val = user.Email;
                            }

                            break;
                        case "<ORGUNIT>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    val = deputy.OrgUnit.Name;
                                }
                            }
                            else
                            {
                                val = user.OrgUnit.Name;
                            }
                            break;
                        case "<ENTRYDATE>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    // Dates in year 1900 or earlier are treated as unset and give
                                    // an empty value. Format "M" gives month and day only.
                                    if (deputy.EntryDate.Year > 1900)
                                    {
                                        val = (deputy.EntryDate).ToString("M");
                                    }
                                    else
                                    {
                                        val = "";
                                    }
                                }
                            }
                            else
                            {
                                if (user.EntryDate.Year > 1900)
                                {
                                    val = (user.EntryDate).ToString("M");
                                }
                                else
                                {
                                    val = "";
                                }
                            }
                            break;
                        case "<BIRTHDAY>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    if (deputy.Birthday.Year > 1900)
                                    {
                                        val = (deputy.Birthday).ToString("M");
                                    }
                                    else
                                    {
                                        val = "";
                                    }
                                }
                            }
                            else
                            {
                                if (user.Birthday.Year > 1900)
                                {
                                    val = (user.Birthday).ToString("M");
                                }
                                else
                                {
                                    val = "";
                                }
                            }
                            break;
                        case "<WILLBEOLD>":
                            if (isDeputy)
                            {
                                if (deputy == null || deputy.ID == 0)
                                {
                                    val = "";
                                }
                                else
                                {
                                    // Age plus one, as shown in the reply text.
                                    int age = deputy.Age + 1;
                                    val = age.ToString();
                                }
                            }
                            else
                            {
                                int age = user.Age + 1;
                                val = age.ToString();
                            }
                            break;
                        // These three keys are read only from the optional dictionary. Without it
                        // they resolve to an empty string.
                        case "<WITHCOMOANY>":
                            if (dict == null)
                            {
                                val = "";
                            }
                            else
                            {
                                string key1;
                                if (isDeputy)
                                {
                                    // Dictionary keys have no angle brackets and carry a "DEPUTY."
                                    // prefix for deputy tokens.
                                    key1 = "DEPUTY.WITHCOMOANY";
                                }
                                else
                                {
                                    key1 = "WITHCOMOANY";
                                }
                                if (!dict.TryGetValue(key1, out string retuntString))
                                {
                                    retuntString = "";
                                }
                                val = retuntString;
                            }
                            break;
                        case "<TOBIRTHDAY>":
                            if (dict == null)
                            {
                                val = "";
                            }
                            else
                            {
                                string key1;
                                if (isDeputy)
                                {
                                    key1 = "DEPUTY.TOBIRTHDAY";
                                }
                                else
                                {
                                    key1 = "TOBIRTHDAY";
                                }
                                if (!dict.TryGetValue(key1, out string retuntString))
                                {
                                    retuntString = "";
                                }
                                val = retuntString;
                            }
                            break;
                        case "<TOANNIVERSARY>":
                            if (dict == null)
                            {
                                val = "";
                            }
                            else
                            {
                                string key1;
                                if (isDeputy)
                                {
                                    key1 = "DEPUTY.TOANNIVERSARY";
                                }
                                else
                                {
                                    key1 = "TOANNIVERSARY";
                                }
                                if (!dict.TryGetValue(key1, out string retuntString))
                                {
                                    retuntString = "";
                                }
                                val = retuntString;
                            }
                            break;
                        case "<ABSENCESTART>":
                            // The DateTime minimum and maximum years act as "open start" and "open
                            // end" markers and are shown as "-".
                            if (oofEntry.TimeStart.Year == DateTime.MinValue.Year)
                            {
                                val = "-";
                            }
                            else
                            {
                                // ToShortDateString formats with the current culture.
                                val = oofEntry.TimeStart.ToShortDateString();
                            }
                            break;
                        case "<ABSENCEEND>":
                            if (oofEntry.TimeEnd.Year == DateTime.MaxValue.Year)
                            {
                                val = "-";
                            }
                            else
                            {
                                val = oofEntry.TimeEnd.ToShortDateString();
                            }
                            break;
                        case "<NEXTINOFFICE>":
                            if (oofEntry.NextPresenceTime.Year == DateTime.MinValue.Year)
                            {
                                val = "-";
                            }
                            else
                            {
                                val = oofEntry.NextPresenceTime.ToShortDateString();
                            }
                            break;
                        case "<ANNUALLEAVE>":
                            // A numeric per-user annual-leave setting takes precedence over the
                            // default allowance.
                            if (Double.TryParse(Facade.Instance.GetUserSettings(user.ID, Evrolor.Common.UserSettingsEnum.UrlaubProJahr), out double settingValue))//If is settet Annualleave settings
                            {
                                // isDeputy is ignored here and in the two leave keys below, so a
                                // "<DEPUTY." prefix still gives the employee's values.
                                val = settingValue.ToString();
                            }
                            else
                            {
                                // The default allowance is converted to double for display.
                                double vac = (double)Facade.Instance.GetDefaultAnnualLeave(user.ID);
                                val = vac.ToString();
                            }
                            break;
                        case "<REMAININGLEAVE>":
                            // Remaining leave is taken from the previous year's statistics,
                            // rounded to one decimal.
                            decimal remain = Math.Round(Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, DateTime.Now.Year - 1, AbsenceManagementUtil.EndOfYear(DateTime.Now.Year - 1)).LeaveRemaining, 1);
                            val = remain.ToString();
                            break;
                        case "<RESTURLAUB>":
                            // Remaining leave is taken from the current year's statistics, rounded
                            // to one decimal.
                            decimal restUrlaub = Math.Round(Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, DateTime.Now.Year, AbsenceManagementUtil.EndOfYear(DateTime.Now.Year)).LeaveRemaining, 1);
                            val = restUrlaub.ToString();
                            break;
                        // Without a valid deputy, val is still the key itself, so the token text
                        // is what gets returned.
                        case "<PROXYNAME>":
                            if (deputy != null)
                            {
                                if (deputy.ID > 0)
                                {
                                    val = deputy.UserFullName;
                                }
                            }

                            break;
                        case "<PROXYWITHCONTACT>":
                            if (deputy != null)
                            {
                                if (deputy.ID > 0)
                                {
                                    // Example: a valid deputy gives "<full name>
                                    // mailto:<address>".
                                    val = deputy.UserFullName + " mailto:" + deputy.Email;
                                }
                            }

                            break;
                        default:
                            #region Secundary attributs
                            // The angle brackets are removed. The comparison below upper-cases
                            // only the attribute name, so the key must already be written in
                            // capitals in the template.
                            key = key.Substring(1, key.Length - 2);
                            if (key.ToUpper() == "BR")
                            {
                                return "err";//is it y key <br> 
                            }
                            // Tracks whether an attribute matched, since the value found may
                            // itself be empty.
                            bool valSet = false;
                            UserAttributeList attrToFind = new UserAttributeList();
                            // A deputy token with no deputy leaves the list empty, so the result
                            // is "err".
                            if (isDeputy)
                            {
                                if (deputy != null)
                                {
                                    if (deputy.ID != 0)
                                    {
                                        attrToFind.AddRange(Facade.Instance.GetUserAttributes(deputy.ID, true));
                                        attrToFind.AddRange(Facade.Instance.GetUserAttributes(deputy.ID, false));
                                        attrToFind.AddRange(Facade.Instance.GetUserProperties(deputy.ID));
                                    }
                                }


                            }
                            else
                            {
                                // The attributes from both GetUserAttributes calls, then the
                                // properties, are searched in that order, and the first name match
                                // wins.
                                attrToFind.AddRange(Facade.Instance.GetUserAttributes(user.ID, true));
                                attrToFind.AddRange(Facade.Instance.GetUserAttributes(user.ID, false));
                                attrToFind.AddRange(Facade.Instance.GetUserProperties(user.ID));
                            }
                            foreach (UserAttribute item in attrToFind)
                            {
                                if (item.Name.ToUpper() == key)
                                {
                                    val = item.Value;
                                    valSet = true;
                                    break;
                                }
                            }
                            if (!valSet)
                            {
                                // "err" leaves the token in the reply, or drops the whole IF block
                                // when the key is used in a condition.
                                val = "err";
                            }
                            #endregion
                            break;
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception exc)
            {
                // After logging, val still holds the key or whatever was assigned before the
                // exception.
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceErrorID._104_EWSOOOMsgInfromation, "GetValueOfString(), key:" + key + ", Windows Message: " + exc.Message, exc.StackTrace, job.JobIdForLog, false);

            }

            // An exception is logged and the key text is returned trimmed.
            return val.Trim();
        }
        /// <summary>
        /// Returns the text from the first "&lt;" to the first "&gt;" at or after start, brackets
        /// included, or an empty string if either is missing.
        /// </summary>
        private static string GetKeyInString(string message, int start)
        {
            // A negative start is treated as the beginning of the text.
            if (start < 0)
            {
                start = 0;
            }
            int startIndex = message.IndexOf("<", start);
            // Both characters are searched from start on their own. If a ">" comes before the next
            // "<", the length is negative and Substring throws, and the try in
            // ParseMessageReplyText turns this into an empty reply.
            int endIndex = message.IndexOf(">", start);
            string val = "";
            if (startIndex > -1 && endIndex > -1)
            {
                val = message.Substring(startIndex, endIndex - startIndex + 1);
            }
            return val;
        }

        /// <summary>
        /// A configured template ID whose template exists takes precedence. Otherwise the plain
        /// text setting for internal or external recipients is used, with an empty string as the
        /// last fallback.
        /// </summary>
        private string GetOoOEmailTemplate(bool isInternal)
        {
            string message;

            if (isInternal)
            {
                // A positive ID selects a stored EmailTemplate for internal recipients.
                int SyncServiceMessageID = syncSettings_EWS.ToInt(SyncSettingsEnum.OOOSyncServiceMessageIDInt, 0);
                if (SyncServiceMessageID > 0)
                {
                    // The template list is read through Facade for the EWS settings on each call,
                    // not from the static syncSettings_EWS.
                    EmailTemplate _emailTemplateSyncSet = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EWS).GetEmailTemplat(SyncServiceMessageID);

                    if (_emailTemplateSyncSet != null)
                    {
                        message = _emailTemplateSyncSet.Template;
                    }
                    else
                    {
                        // When no template exists for that ID, the plain internal text is used.
                        message = syncSettings_EWS.ToMyString(SyncSettingsEnum.OOOmsgForInternals, "");
                    }
                }
                else
                {
                    message = syncSettings_EWS.ToMyString(SyncSettingsEnum.OOOmsgForInternals, "");
                }

            }
            else
            {
                // External recipients have their own template ID setting.
                int SyncServiceMessageID = syncSettings_EWS.ToInt(SyncSettingsEnum.OOOSyncServiceMessageIDExt, 0);
                if (SyncServiceMessageID > 0)
                {
                    EmailTemplate _emailTemplateSyncSet = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EWS).GetEmailTemplat(SyncServiceMessageID);

                    if (_emailTemplateSyncSet != null)
                    {
                        message = _emailTemplateSyncSet.Template;
                    }
                    else
                    {
                        // Falls back to OOOmsgForExternalsText, which is not the
                        // OOOmsgForExternals option that SetOutOfOffice reads for the audience.
                        message = syncSettings_EWS.ToMyString(SyncSettingsEnum.OOOmsgForExternalsText, "");
                    }
                }
                else
                {
                    message = syncSettings_EWS.ToMyString(SyncSettingsEnum.OOOmsgForExternalsText, "");
                }
            }


            return message;
        }

    }
}
