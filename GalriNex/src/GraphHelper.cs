/*
 * Talks to Microsoft Graph over REST with an app-only token to mirror absence calendar entries
 * into mailbox calendars, to set or clear automatic replies, and to send mail. SetGraphHelper must
 * run first: it stores the client id, tenant and secret in static fields and builds one shared
 * MSAL confidential client, and GetAccessToken uses that client for a client-credentials token on
 * each request. Calendar sync has two stages. GetEventForPrivateFolder and SetAppointmentZeiten
 * turn a CalendarEntry plus sync settings into an EventModel, and an IsCalendarEventExist lookup
 * on a tagged extended property then decides whether CreateCalendar posts it or UpdateCalendar
 * patches it. The delete methods use the same lookup to find the Graph event id first. Requests
 * block on their tasks, and all configuration is static, so Reset clears it for every caller in
 * the process.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Newtonsoft.Json.Linq;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using EvroLor.AbsenceManagement;
using System.Net.Mail;
using System.Net.Mime;
using System.IO;
using Azure.Identity;
using Azure.Core;
using System.Data;
using System.DirectoryServices;

namespace GalriNex
{
    /// <summary>
    /// Keeps its configuration and token client in static fields, so every caller in the process
    /// shares one tenant, one app registration and one token source.
    /// </summary>
    public class GraphHelper
    {
        // Settings object
        private static string Instance = "https://login.microsoftonline.com/";
        /// <summary>
        /// Culture passed to SuiteI18N.Res for the pending-request text and the hours label; the
        /// deputy subject and category lookups call Res without it.
        /// </summary>
        private static string lang = "de-DE";
        /// <summary>
        /// Windows time zone id attached to every DateTimeTimeZone sent to Graph, for event start
        /// and end and for the automatic-reply schedule, so those DateTime values are read as
        /// wall-clock times in this zone.
        /// </summary>
        private static string timezone = "W. Europe Standard Time";
        /// <summary>
        /// Credentials are filled by SetGraphHelper and set to empty strings by Reset;
        /// CreateGraphClient reads them again each time it rebuilds the client.
        /// </summary>
        private static string client_id;
        private static string tenant_id;
        private static string client_secret;
        /// <summary>
        /// The .default scope requests every application permission granted to the app
        /// registration, which is the form the client-credentials flow expects.
        /// </summary>
        private static List<string> scopes = new List<string>() { "https://graph.microsoft.com/.default" };
        /// <summary>
        /// Shared MSAL client. IsSeted reports only whether this is non-null, so a failed build
        /// leaves the helper unset.
        /// </summary>
        private static IConfidentialClientApplication grpahClient = null;

        public GraphHelper()
        {
        }

        /// <summary>
        /// Configures only once: if a client already exists, the new arguments are ignored, so
        /// Reset must run first to switch credentials. If the build fails, the fields keep the new
        /// values, the client stays null, and a later call will try again.
        /// </summary>
        public static void SetGraphHelper(string clientId, string tenantId, string secretId)
        {
            if (IsSeted)
                return;

            client_id = clientId;
            tenant_id = tenantId;
            client_secret = secretId;
           
            CreateGraphClient();
        }

        /// <summary>
        /// After this, GetAccessToken returns an empty string because client_id is blank, and that
        /// stays so until SetGraphHelper runs again.
        /// </summary>
        public static void Reset()
        {
            client_id = "";
            tenant_id = "";
            client_secret = "";
            grpahClient = null;
        }

        /// <summary>
        /// Builds the client from the static fields and the authority base plus tenant id. If the
        /// builder throws, the assignment does not happen, so grpahClient keeps its earlier value,
        /// which is null on a first call. The true argument asks MSAL to validate the authority.
        /// </summary>
        private static void CreateGraphClient()
        {
            try
            {
                // IConfidentialClientApplication erstellen
                grpahClient = ConfidentialClientApplicationBuilder.Create(client_id)
                                              .WithClientSecret(client_secret)
                                              .WithAuthority(new Uri(Instance + tenant_id), true)
                                              .Build();
            }
            catch { }
        }

        /// <summary>
        /// True once CreateGraphClient has produced a client. It says nothing about whether the
        /// credentials are valid, since no token is fetched here.
        /// </summary>
        public static bool IsSeted
        {
            get
            {
                return grpahClient != null;
            }
        }

        /// <summary>
        /// Blocks on AcquireTokenForClient; MSAL keeps app tokens in the client's cache, so
        /// repeated calls normally reuse one token until close to expiry. Returns null only when
        /// there is no client. Token failures surface from .Result wrapped in an
        /// AggregateException.
        /// </summary>
        private static AuthenticationResult GetAuthenticationResult()
        {
            if (grpahClient == null)
                return null;

            return grpahClient.AcquireTokenForClient(scopes).ExecuteAsync().Result;
        }

        /// <summary>
        /// Makes two attempts. The first uses the current client, and any error is logged and
        /// swallowed. If that gives no result (no client, or the call threw), the client is rebuilt
        /// from the stored credentials and a second attempt runs. The result is an empty string
        /// when no client id is stored or the retry still yields null. An exception in the retry is
        /// logged and passed on to the caller.
        /// </summary>
        public static string GetAccessToken()
        {
            AuthenticationResult authResult = null;
            try
            {
                authResult = GetAuthenticationResult();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

            try
            {
                if (authResult == null)
                {
                    // Never configured or Reset: callers still send their request, with this empty
                    // string as the bearer value.
                    if (string.IsNullOrWhiteSpace(client_id))
                        return "";

                    CreateGraphClient();
                    authResult = GetAuthenticationResult();
                    if (authResult == null)
                        return "";
                }

                return authResult.AccessToken;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Diagnostic text with the token expiry converted to local time, or an empty string when
        /// no client exists. Unlike GetAccessToken it neither catches nor retries, so a token
        /// failure reaches the caller as an exception.
        /// </summary>
        public static string GetBasicTokenInfo()
        {
            AuthenticationResult authResult = GetAuthenticationResult();

            var output = "";
            if (authResult != null)
            {
                output += string.Format("Token Expires: {0}", authResult.ExpiresOn.ToLocalTime()) + Environment.NewLine;
            }
            return output;
        }

        /// <summary>
        /// Gives the GET helpers a new HttpClient with a JSON Accept header and a bearer header
        /// already set. The token is fetched once when the client is built, so the client is meant
        /// for immediate use.
        /// </summary>
        private static HttpClient GetAuthHtttpClient()
        {
            var accessToken = GetAccessToken();
            var httpClient = new HttpClient();
            var defaultHeaders = httpClient.DefaultRequestHeaders;

            if (defaultHeaders.Accept == null || !defaultHeaders.Accept.Any(m => m.MediaType == "application/json"))
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return httpClient;
        }



        private IEnumerable<string> ReadLines(string name)
        {
            // Yields exactly one element, the given name.
            yield return name;
        }



        /// <summary>
        /// Returns an empty list on any non-success status rather than throwing. Only the value
        /// array of this one response is read.
        /// </summary>
        public static List<GraphUser> GetUsers()
        {
            var uri = $"https://graph.microsoft.com/v1.0/users";

            var httpClient = GetAuthHtttpClient();
            var response = httpClient.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
            {
                return new List<GraphUser>();
            }

            // Graph wraps collections as an object with a value array; that array is turned back
            // into text and then mapped onto the model list. If value is missing, the indexer
            // gives null and ToString throws.
            JObject contentAsJObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            string valuesAsString = contentAsJObject["value"].ToString();

            return JsonConvert.DeserializeObject<List<GraphUser>>(valuesAsString);
        }

        public static List<EventModel> GetAllEntrysOfUser(string userLoginData)
        {
            var uri = $"https://graph.microsoft.com/v1.0";

            // userLoginData goes straight into the path as /users/{id or principal name}; a blank
            // value returns an empty list without sending a request.
            if (!string.IsNullOrWhiteSpace(userLoginData))
            {
                uri += "/users/" + userLoginData;
            }
            else
            {
                return new List<EventModel>();
            }
            uri += "/calendar/events";

            var httpClient = GetAuthHtttpClient();
            var response = httpClient.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
            {
                return new List<EventModel>();
            }

            JObject contentAsJObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            string valuesAsString = contentAsJObject["value"].ToString();

            return JsonConvert.DeserializeObject<List<EventModel>>(valuesAsString);
        }



        /// <summary>
        /// Lists the user's calendar events whose end is at or after afterTime and whose
        /// single-value extended property, named by filterProperty, holds the event type name. Both
        /// conditions sit in one OData $filter, so Graph does the filtering. A non-success status
        /// is logged and treated as no events.
        /// </summary>
        private static List<EventModel> GetEventOfUserAfterTime(string userLoginData, DateTime afterTime, EventTyp eventTyp)
        {
            // https://docs.microsoft.com/en-us/graph/api/user-list-events?view=graph-rest-1.0&tabs=http

            string filterProperty = "String {88f5a359-4660-4810-8070-00046ec6ac6e} Name EventTyp";


            var uri = $"https://graph.microsoft.com/v1.0";

            if (!string.IsNullOrWhiteSpace(userLoginData))
            {
                uri += "/users/" + userLoginData;
            }
            else
            {
                return new List<EventModel>();
            }
            uri += "/calendar/events";

            // The enum is formatted by name, so the filter compares the property value against
            // UMEntry or UMDeputy; afterTime uses the yyyy-MM-ddTHH:mm:ss pattern with no zone
            // suffix.
            uri += "?";
            // afterTime goes in as a sortable ISO 8601 string, so the text that Graph
            // receives does not depend on the process culture.
            uri += string.Format("$filter=end/dateTime ge '{0}' and SingleValueExtendedProperties/any(ep: ep/Id eq '{1}' and ep/Value eq '{2}')"
                                              , afterTime.ToString("s"), filterProperty, eventTyp);

            var httpClient = GetAuthHtttpClient();
            var response = httpClient.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
            {
                // Logs the status as a number and a name, for example 403 (Forbidden), then
                // returns an empty list, so callers cannot tell a failure from an empty calendar.
                AppLogManager.Important($"GetEventOfUserAfterTime(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
                return new List<EventModel>();
            }

            JObject contentAsJObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            string valuesAsString = contentAsJObject["value"].ToString();

            return JsonConvert.DeserializeObject<List<EventModel>>(valuesAsString);
        }


        /// <summary>
        /// Own absence entries only, tagged UMEntry.
        /// </summary>
        public static List<EventModel> GetEntrysOfUserAfterTime(string userLoginData, DateTime afterTime)
        {
            return GetEventOfUserAfterTime(userLoginData, afterTime, EventTyp.UMEntry);            
        }

        /// <summary>
        /// Deputy copies only, tagged UMDeputy.
        /// </summary>
        public static List<EventModel> GetDeputysOfUserAfterTime(string userLoginData, DateTime afterTime)
        {
           return GetEventOfUserAfterTime(userLoginData, afterTime, EventTyp.UMDeputy);
        }



        /// <summary>
        /// Returns the Graph id of the first event whose EventIdent property equals
        /// {eventTyp}_{entryId}, or null. Null comes back when nothing matches, when the user is
        /// blank, and when the request fails, and callers treat every null as not found.
        /// </summary>
        private static string IsCalendarEventExist(string userLoginData, ulong entryId, EventTyp eventTyp)
        {
            var uri = $"https://graph.microsoft.com/v1.0";

            if (!string.IsNullOrWhiteSpace(userLoginData))
            {
                uri += "/users/" + userLoginData;
            }
            else
            {
                return null;
            }

            // For example, UMDeputy with entry id 42 gives UMDeputy_42, so the same entry gets
            // separate tags for its own event and for its deputy events.
            var eventIdent = $"{eventTyp.ToString()}_{entryId.ToString()}";
            uri += "/calendar/events";

            uri += "?";
            // The doubled braces in the interpolated string produce literal braces around the
            // property GUID in the filter text.
            uri += $"$filter=SingleValueExtendedProperties/any(ep: ep/Id eq 'String {{66f5a359-4659-4830-9070-00047ec6ac6e}} Name EventIdent' and ep/Value eq '{eventIdent}')";

            var httpClient = GetAuthHtttpClient();
            var response = httpClient.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
            {
                AppLogManager.Important($"IsCalendarEventExist(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
                return null;
            }

            JObject contentAsJObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            string valuesAsString = contentAsJObject["value"].ToString();

            var res = JsonConvert.DeserializeObject<List<EventModel>>(valuesAsString);
            // If several events carry the same tag, the first one Graph returns is used and the
            // rest are left alone.
            if (res.Count > 0)
                return res[0].Id;

            return null;
        }

        public static string IsEntryCalendarEventExist(string userLoginData, ulong entryId)
        {
            return IsCalendarEventExist(userLoginData, entryId, EventTyp.UMEntry);
        }

        public static string IsDeputyCalendarEventExist(string userLoginData, ulong entryId)
        {
            return IsCalendarEventExist(userLoginData, entryId, EventTyp.UMDeputy);
        }


        /// <summary>
        /// Member names are written into event properties and used as filter values, so renaming
        /// one would stop existing calendar events from matching.
        /// </summary>
        public enum EventTyp
        {
            UMEntry,
            UMDeputy,
        }


        // für privaten Kalender des Benutzers
        private static EventModel GetEventForPrivateFolder(EventTyp eventTyp, CalendarEntry calendarEntry, SyncSettingsList syncSettings_EWS, bool isTentativeActualStatus)
        {
            // Builds one Graph event from an entry. Subject, category, sensitivity and free/busy
            // come from the entry type and status. Times come from SetAppointmentZeiten, or from
            // the raw entry times for overtime. The HTML body holds the comment and user-defined
            // fields, and two extended properties serve the later lookups. The settings default to
            // no reminders and no private marking.
            bool createReminders = syncSettings_EWS.ToBool(SyncSettingsEnum.AppointmentCreateReminders, false);
            // Reminder lead time in whole hours; zero or less turns reminders off even when
            // createReminders is true.
            int beforeHoursReminder = syncSettings_EWS.ToInt(SyncSettingsEnum.AppointmentUsedHoursBeforeReminder, 0); // Avisos vor Eventos
            bool visibleALTAentries = syncSettings_EWS.ToBool(SyncSettingsEnum.VisibleALTAentries, false);


            EventModel newEvent = new EventModel();
            newEvent.Categories = new List<string>();
            // Own-entry events are Private only when the VisibleALTAentries setting is on and the
            // type does not set IgnoreVisibleALTA; otherwise they are Normal.
            if (eventTyp == EventTyp.UMEntry)
            {
                if (calendarEntry.Type.IgnoreVisibleALTA || !visibleALTAentries)
                    newEvent.Sensitivity = "Normal";
                else
                    newEvent.Sensitivity = "Private";

                // Pending entries put the localized action-request text in parentheses right after
                // the type name, for example Name(text) - Full Name.
                if (calendarEntry.IsPending)
                    newEvent.Subject = calendarEntry.Type.AbsName + "(" + SuiteI18N.Res("Txt_Result_ActionRequest", lang) + ") - " + calendarEntry.User.UserFullName;
                else
                    newEvent.Subject = calendarEntry.Type.AbsName + " - " + calendarEntry.User.UserFullName;

                // Category is important to highlight this events wihth color in Outlook
                newEvent.Categories.Add(calendarEntry.Type.AbsName);
            }
            else
            {
                // Deputy events are always Normal. The subject is a localized format string with
                // the absent user's name as {0}, and it uses the request wording until the entry
                // is completed.
                newEvent.Sensitivity = "Normal";
                if (calendarEntry.IsCompleted)
                    newEvent.Subject = string.Format(SuiteI18N.Res("DialogTimeLineDeputyToolTip"), calendarEntry.User.UserFullName);
                else
                    newEvent.Subject = string.Format(SuiteI18N.Res("DialogTimeLineDeputyToolTipRequest"), calendarEntry.User.UserFullName);
                // Category is important to highlight this events wihth color in Outlook
                newEvent.Categories.Add(SuiteI18N.Res("DialogTimeLineDeputyLongLabel"));
            }


            // Termin ist gesperrt solameine Freigabe im Outlook besteht
            if (isTentativeActualStatus)
                newEvent.ShowAs = "Free";
            else
                switch (calendarEntry.ActualStatus)
                {
                    // Used only when isTentativeActualStatus is false, that is for the user's own
                    // calendar. Every status still waiting for a decision shows as Tentative.
                    case "APPLICATION":
                    case "PLAN":
                    case "DEPUTYAPPROVAL":
                    case "PARTIALAPPROVAL":
                        newEvent.ShowAs = "Tentative";
                        break;
                    case "APPROVAL":
                        // Approved absences block time as out of office; approved types that are
                        // not absences stay Free.
                        if (calendarEntry.Type.IsAbsence)
                            newEvent.ShowAs = "Oof";
                        else
                            newEvent.ShowAs = "Free"; // für den Deputy, damit bei Überschneidungen nicht blockiert wird. der urspruengliche Vertreter soll ja auch frei sein
                        break;
                    // Other statuses leave ShowAs at whatever the new EventModel holds.
                    default:
                        break;
                }





            // Both switches must agree. For example, 2 hours gives a reminder 120 minutes before
            // start.
            if (createReminders && beforeHoursReminder>0)
            {
                newEvent.IsReminderOn = true;
                newEvent.ReminderMinutesBeforeStart = beforeHoursReminder * 60;
            }
            else
            {
                newEvent.IsReminderOn = false;
            }

            // Content Evento
            ItemtBodyModel newBodyContent = new ItemtBodyModel();
            newBodyContent.ContentType = "HTML";
            newBodyContent.Content = ""; // leer lassen bei absence

            // Informacion del Evento
            if (!calendarEntry.Type.CalClass.Contains("OVERTIME"))
            {
                // Types whose CalClass contains OVERTIME anywhere take the exact entry times
                // below; all others use day-part times derived from the settings.
                AppointmentModel appointment = SetAppointmentZeiten(calendarEntry, syncSettings_EWS);

                newEvent.Start = new DateTimeTimeZone() { DateTime = appointment.Start, TimeZone = timezone };
                newEvent.End = new DateTimeTimeZone() { DateTime = appointment.End, TimeZone = timezone };
                newEvent.IsAllDay = appointment.IsAllDayEvent;

                // Only Environment.NewLine sequences become <br>, because the body is sent as
                // HTML; a lone line feed from another source stays as it is.
                if (!string.IsNullOrWhiteSpace(calendarEntry.Comment))
                    newBodyContent.Content = calendarEntry.Comment.Replace(Environment.NewLine, "<br>") + "<br><br>";
            }
            else  // Überstunden
            {
                newEvent.Start = new DateTimeTimeZone() { DateTime = calendarEntry.EntryStart, TimeZone = timezone };
                newEvent.End = new DateTimeTimeZone() { DateTime = calendarEntry.EntryEnd, TimeZone = timezone };
                newEvent.IsAllDay = false;

                if (!string.IsNullOrWhiteSpace(calendarEntry.Comment))
                    newBodyContent.Content = (calendarEntry.OverTimeMinutes / 60).ToString() + " " + SuiteI18N.Res("TxtHours", lang) + "<br><br>" + calendarEntry.Comment.Replace(Environment.NewLine, "<br>") + "<br><br>";
                else
                    newBodyContent.Content = (calendarEntry.OverTimeMinutes / 60).ToString() + " " + SuiteI18N.Res("TxtHours", lang) + "<br><br>";
            }

            // user defined fields for absence calendar entries
            var udfs = Facade.Instance.GetUserDefinedFields_V2(calendarEntry.Type.ID);
            // Appends each user-defined field of the entry's type as Name: value<br>, with one
            // Facade lookup per field, after the comment or the hours text.
            foreach (EvroLor.AbsenceManagement.CustomField udf in udfs)
            {
                newBodyContent.Content += $"{udf.Name}: {Facade.Instance.GetUserDefinedFieldValue(udf.ID, calendarEntry.ID)}" + "<br>";
            }

            // Deputy events drop everything built above, including the comment and field values,
            // so a deputy's calendar holds no details of the absence.
            if (eventTyp == EventTyp.UMDeputy)
            {
                newBodyContent.Content = "";
            }


            newEvent.Body = newBodyContent;

            // Parameter für das Event
            newEvent.SingleValueExtendedProperties = new List<SingleValueExtended>();
            // Adds two extended properties built from the event type and entry id; the lookups in
            // this class find events again by filtering on extended property id and value.
            newEvent.SingleValueExtendedProperties.Add(new SingleValueExtended(eventTyp, calendarEntry.ID));
            newEvent.SingleValueExtendedProperties.Add(new SingleValueExtended(eventTyp));

            return newEvent;
        }

        /// <summary>
        /// Works out start, end and the all-day flag from the entry's day part (MORNING, AFTERNOON
        /// or ALL_DAY) and the configured standard hours, whose defaults are 8 to 17 for a full
        /// day, 8 to 12 for a morning and 13 to 17 for an afternoon. Any other day-part id returns
        /// the model with none of these set.
        /// </summary>
        internal static AppointmentModel SetAppointmentZeiten(CalendarEntry calEntry, SyncSettingsList syncSettings_EWS)
        {
            AppointmentModel apo = new AppointmentModel();
            
            bool fullDayIsAllDayEvent = syncSettings_EWS.ToBool(SyncSettingsEnum.FullDayIsAllDayEvent, false);
            TimeSpan standardTimeFullDayStart = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardStartTime, 8.0));
            TimeSpan standardTimeFullDayEnd = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardEndTime, 17.0));
            // An end later than 23:58 becomes exactly 24:00, so adding it to a day lands on the
            // next midnight instead of a minute or two before it.
            if (standardTimeFullDayEnd > new TimeSpan(23, 58, 0))
                standardTimeFullDayEnd = new TimeSpan(24, 0, 0);

            TimeSpan standardTimeMorningStart = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardMorningStartTime, 8.0));
            TimeSpan standardTimeMorningEnd = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardMorningEndTime, 12.0));
            TimeSpan standardTimeAfternoonStart = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardAfternoonStartTime, 13.0));
            TimeSpan standardTimeAfternoonEnd = TimeSpanUtil.FromDoubleHours(syncSettings_EWS.ToDouble(SyncSettingsEnum.StandardAfternoonEndTime, 17.0));
            if (standardTimeAfternoonEnd > new TimeSpan(23, 58, 0))
                standardTimeAfternoonEnd = new TimeSpan(24, 0, 0);


            // Midnight of the entry's first and last day; each branch adds a time of day to one of
            // these.
            DateTime startday = new DateTime(calEntry.EntryStart.Year, calEntry.EntryStart.Month, calEntry.EntryStart.Day);
            DateTime endday = new DateTime(calEntry.EntryEnd.Year, calEntry.EntryEnd.Month, calEntry.EntryEnd.Day);

            // Half-day entries use the start day only, even when EntryEnd falls on a later day.
            if (calEntry.EntryDayTime.ID == "MORNING")
            {
                apo.Start = startday + standardTimeMorningStart;
                apo.End = startday + standardTimeMorningEnd;
                apo.IsAllDayEvent = false;
            }
            else if (calEntry.EntryDayTime.ID == "AFTERNOON")
            {
                apo.Start = startday + standardTimeAfternoonStart;
                apo.End = startday + standardTimeAfternoonEnd;
                apo.IsAllDayEvent = false;
            }
            else if (calEntry.EntryDayTime.ID == "ALL_DAY")
            {
                // Termin mit ganztägig
                if (!calEntry.StartNachmittag && !calEntry.EndVormittag)
                {
                    // Real all-day events span whole dates with an exclusive end: an entry from
                    // Monday to Wednesday runs from Monday 00:00 to Thursday 00:00.
                    if (fullDayIsAllDayEvent)
                    {
                        apo.Start = calEntry.EntryStart.Date;
                        apo.End = calEntry.EntryEnd.Date.AddDays(1);
                        apo.IsAllDayEvent = true;
                    }
                    else
                    {
                        // With the defaults this runs from 08:00 on the first day to 17:00 on the
                        // last day, shown as one timed block over the nights in between.
                        apo.Start = startday + standardTimeFullDayStart;
                        apo.End = endday + standardTimeFullDayEnd;
                        apo.IsAllDayEvent = false;
                    }
                }
                // Termin beginnt nachmittags und endet vormittags
                else if (calEntry.StartNachmittag && calEntry.EndVormittag)
                {
                    // Starts in the afternoon of the first day and ends at the end of the morning
                    // on the last day, for example 13:00 to 12:00.
                    apo.Start = startday + standardTimeAfternoonStart;
                    apo.End = endday + standardTimeMorningEnd;
                    apo.IsAllDayEvent = false;
                }
                else if (calEntry.StartNachmittag && !calEntry.EndVormittag)
                {
                    // Starting at the afternoon time always rules out a real all-day event,
                    // although the end still follows the all-day setting.
                    apo.Start = startday + standardTimeAfternoonStart;
                    if (fullDayIsAllDayEvent)
                        apo.End = calEntry.EntryEnd.Date.AddDays(1);
                    else
                        apo.End = endday + standardTimeFullDayEnd;

                    apo.IsAllDayEvent = false;
                }
                else if (!calEntry.StartNachmittag && calEntry.EndVormittag)
                {
                    // The mirror case: a full first day, with the end at the end of the morning on
                    // the last day; never marked all-day either.
                    if (fullDayIsAllDayEvent)
                        apo.Start = calEntry.EntryStart.Date;
                    else
                        apo.Start = startday + standardTimeFullDayStart;

                    apo.End = endday + standardTimeMorningEnd;
                    apo.IsAllDayEvent = false;
                }
            }


            return apo;
        }


        /// <summary>
        /// POSTs the serialized event to /users/{id}/events, which puts it in the user's default
        /// calendar. The response body is read but only the status decides the result.
        /// </summary>
        private static bool CreateCalendar(string userLoginData, EventModel newEvent)
        {
            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/users/" + userLoginData + "/events";
                var content = new StringContent(JsonConvert.SerializeObject(newEvent), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
                request.Content = content;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// PATCHes the event found by its Graph id with the whole serialized model, so each
        /// serialized field replaces the stored value. The id must already be set by the caller's
        /// lookup.
        /// </summary>
        private static bool UpdateCalendar(string userLoginData, EventModel newEvent)
        {
            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/users/" + userLoginData + "/events/" + newEvent.Id.ToString();
                var content = new StringContent(JsonConvert.SerializeObject(newEvent), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUrl);
                request.Content = content;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;

                AppLogManager.Important($"UpdateCalendar(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
            }
            return false;
        }

        /// <summary>
        /// Deletes by Graph event id in the given mailbox; a non-success status is logged and
        /// reported as false.
        /// </summary>
        private static bool DeleteCalendar(string userLoginData, string objectId)
        {
            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/users/" + userLoginData + "/events/" + objectId;
                var request = new HttpRequestMessage(HttpMethod.Delete, requestUrl);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;
                AppLogManager.Important($"DeleteCalendar(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
            }
            return false;
        }

        /// <summary>
        /// Creates or updates the event in the absent user's own calendar: look up by entry tag,
        /// then create or update. The email is trimmed because it becomes the /users/ path segment.
        /// </summary>
        public static bool AddCalendarEntryToPrivateFolder(CalendarEntry calendarEntry, SyncSettingsList syncSettings_EWS)
        {
            EventModel newEvent = GetEventForPrivateFolder(EventTyp.UMEntry, calendarEntry, syncSettings_EWS, false);

            newEvent.Id = IsEntryCalendarEventExist(calendarEntry.User.Email.Trim(), calendarEntry.ID);
            if (newEvent.Id == null)
                return CreateCalendar(calendarEntry.User.Email.Trim(), newEvent);
            else
                return UpdateCalendar(calendarEntry.User.Email.Trim(), newEvent);
        }

        /// <summary>
        /// Builds one event model and reuses it for up to five deputies, overwriting only its Id
        /// for each mailbox, so each deputy gets its own create or update. The result is true only
        /// if every attempted deputy succeeds. Deputies that are null or have no email are skipped
        /// and do not count as failures.
        /// </summary>
        public static bool AddCalendarEntryToPrivateDeputyFolder(CalendarEntry calendarEntry, SyncSettingsList syncSettings_EWS)
        {
            bool ok = true;
            bool res;
            // Passing true forces ShowAs Free, so the deputy's calendar stays bookable during the
            // absence.
            EventModel newEvent = GetEventForPrivateFolder(EventTyp.UMDeputy, calendarEntry, syncSettings_EWS, true);

            if (calendarEntry.Deputy != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy.Email))
            {
                newEvent.Id = IsDeputyCalendarEventExist(calendarEntry.Deputy.Email.Trim(), calendarEntry.ID);
                if (newEvent.Id == null)
                    res = CreateCalendar(calendarEntry.Deputy.Email.Trim(), newEvent);
                else
                    res = UpdateCalendar(calendarEntry.Deputy.Email.Trim(), newEvent);
                ok &= res;
            }

            if (calendarEntry.Deputy2 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy2.Email))
            {
                newEvent.Id = IsDeputyCalendarEventExist(calendarEntry.Deputy2.Email.Trim(), calendarEntry.ID);
                if (newEvent.Id == null)
                    res = CreateCalendar(calendarEntry.Deputy2.Email.Trim(), newEvent);
                else
                    res = UpdateCalendar(calendarEntry.Deputy2.Email.Trim(), newEvent);
                ok &= res;
            }

            if (calendarEntry.Deputy3 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy3.Email))
            {
                newEvent.Id = IsDeputyCalendarEventExist(calendarEntry.Deputy3.Email.Trim(), calendarEntry.ID);
                if (newEvent.Id == null)
                    res = CreateCalendar(calendarEntry.Deputy3.Email.Trim(), newEvent);
                else
                    res = UpdateCalendar(calendarEntry.Deputy3.Email.Trim(), newEvent);
                ok &= res;
            }

            if (calendarEntry.Deputy4 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy4.Email))
            {
                newEvent.Id = IsDeputyCalendarEventExist(calendarEntry.Deputy4.Email.Trim(), calendarEntry.ID);
                if (newEvent.Id == null)
                    res = CreateCalendar(calendarEntry.Deputy4.Email.Trim(), newEvent);
                else
                    res = UpdateCalendar(calendarEntry.Deputy4.Email.Trim(), newEvent);
                ok &= res;
            }

            if (calendarEntry.Deputy5 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy5.Email))
            {
                newEvent.Id = IsDeputyCalendarEventExist(calendarEntry.Deputy5.Email.Trim(), calendarEntry.ID);
                if (newEvent.Id == null)
                    res = CreateCalendar(calendarEntry.Deputy5.Email.Trim(), newEvent);
                else
                    res = UpdateCalendar(calendarEntry.Deputy5.Email.Trim(), newEvent);
                ok &= res;
            }

            return ok;
        }

        /// <summary>
        /// Writes the UMEntry version of the event into the given manager's calendar with free/busy
        /// forced to Free. The lookup runs in the manager's mailbox, so the tag in the user's own
        /// calendar does not interfere.
        /// </summary>
        public static bool AddCalendarEntryToLeiterFolder(CalendarEntry calendarEntry, AbsenceUser leiter, SyncSettingsList syncSettings_EWS)
        {
            EventModel newEvent = GetEventForPrivateFolder(EventTyp.UMEntry, calendarEntry, syncSettings_EWS, true);
            newEvent.Id =  IsEntryCalendarEventExist(leiter.Email.Trim(), calendarEntry.ID);
            if (newEvent.Id == null)
                return CreateCalendar(leiter.Email.Trim(), newEvent);
            else
                return UpdateCalendar(leiter.Email.Trim(), newEvent);
        }

        /// <summary>
        /// When no event is found, which includes a failed lookup since that also yields null,
        /// nothing is deleted and the result is true, so repeated deletes succeed.
        /// </summary>
        public static bool DeleteCalendarEntryToPrivateFolder(CalendarEntry calendarEntry)
        {
            bool ok = true;
            string objectId = IsEntryCalendarEventExist(calendarEntry.User.Email.Trim(), calendarEntry.ID);
            if (objectId != null)
                ok = DeleteCalendar(calendarEntry.User.Email.Trim(), objectId);
            return ok;
        }

        /// <summary>
        /// Checks each deputy mailbox that has an email; only deletes that were attempted can turn
        /// the result false.
        /// </summary>
        public static bool DeleteCalendarEntryToPrivateFolderDeputy(CalendarEntry calendarEntry)
        {
            bool ok = true;
            bool res;
            string objectId;

            if (calendarEntry.Deputy != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy.Email))
            {
                objectId = IsDeputyCalendarEventExist(calendarEntry.Deputy.Email.Trim(), calendarEntry.ID);
                if (objectId != null)
                {
                    res = DeleteCalendar(calendarEntry.Deputy.Email.Trim(), objectId);
                    ok &= res;
                }
            }

            if (calendarEntry.Deputy2 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy2.Email))
            {
                objectId = IsDeputyCalendarEventExist(calendarEntry.Deputy2.Email.Trim(), calendarEntry.ID);
                if (objectId != null)
                {
                    res = DeleteCalendar(calendarEntry.Deputy2.Email.Trim(), objectId);
                    ok &= res;
                }
            }

            if (calendarEntry.Deputy3 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy3.Email))
            {
                objectId = IsDeputyCalendarEventExist(calendarEntry.Deputy3.Email.Trim(), calendarEntry.ID);
                if (objectId != null)
                {
                    res = DeleteCalendar(calendarEntry.Deputy3.Email.Trim(), objectId);
                    ok &= res;
                }
            }

            if (calendarEntry.Deputy4 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy4.Email))
            {
                objectId = IsDeputyCalendarEventExist(calendarEntry.Deputy4.Email.Trim(), calendarEntry.ID);
                if (objectId != null)
                {
                    res = DeleteCalendar(calendarEntry.Deputy4.Email.Trim(), objectId);
                    ok &= res;
                }
            }

            if (calendarEntry.Deputy5 != null && !string.IsNullOrWhiteSpace(calendarEntry.Deputy5.Email))
            {
                objectId = IsDeputyCalendarEventExist(calendarEntry.Deputy5.Email.Trim(), calendarEntry.ID);
                if (objectId != null)
                {
                    res = DeleteCalendar(calendarEntry.Deputy5.Email.Trim(), objectId);
                    ok &= res;
                }
            }

            return ok;
        }

        /// <summary>
        /// Same lookup-then-delete as for the user's own calendar, but in the manager's mailbox.
        /// </summary>
        public static bool DeleteCalendarEntryToLeiterFolder(CalendarEntry calendarEntry, AbsenceUser leiter)
        {
            bool ok = true;
            string objectId = IsEntryCalendarEventExist(leiter.Email.Trim(), calendarEntry.ID);
            if (objectId != null)
                ok = DeleteCalendar(leiter.Email.Trim(), objectId);
            return ok;
        }

        /// <summary>
        /// PATCHes mailboxSettings with automatic replies Disabled and the external audience None,
        /// turning off any scheduled or ongoing replies in one request.
        /// </summary>
        public static bool UnSetOutOfOffice(string userLoginData)
        {
            // https://docs.microsoft.com/en-us/graph/api/user-update?tabs=http#example-4-update-a-user-to-disable-automatic-scheduled-out-of-office-replies

            MailboxSettingsModel settings = new MailboxSettingsModel();

            AutomaticRepliesSettingModel automaticRepliesSetting = new AutomaticRepliesSettingModel();
            automaticRepliesSetting.Status = "Disabled";
            automaticRepliesSetting.ExternalAudience = "None";
            settings.AutomaticRepliesSetting = automaticRepliesSetting;

            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/users/" + userLoginData + "/mailboxSettings";
                var content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUrl);
                request.Content = content;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;

                AppLogManager.Important($"UnSetOutOfOffice(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
            }
            return false;
        }

        /// <summary>
        /// Schedules automatic replies between the two given times in the fixed time zone, with
        /// separate internal and external texts. The integer setting is cast to ExternalMsgOptions,
        /// with 0 as the default value. ExceptExternal and Never both map to None, and a value
        /// matching none of the listed cases leaves ExternalAudience unset.
        /// </summary>
        public static bool SetOutOfOffice(string userLoginData, DateTime ooOStartDate, DateTime ooOEndDate, SyncSettingsList syncSettings_EWS, string iReplyMessage, string eReplyMessage)
        {
            // https://docs.microsoft.com/en-us/graph/api/user-update?view=graph-rest-1.0&tabs=http
            // https://docs.microsoft.com/en-us/graph/api/resources/automaticrepliessetting?view=graph-rest-beta



            ExternalMsgOptions externalMsgOption = (ExternalMsgOptions)syncSettings_EWS.ToInt(SyncSettingsEnum.ExternalMsgOption, 0);


            MailboxSettingsModel settings = new MailboxSettingsModel();

            AutomaticRepliesSettingModel automaticRepliesSetting = new AutomaticRepliesSettingModel();
            automaticRepliesSetting.Status = "Scheduled";

            switch (externalMsgOption)
            {
                case ExternalMsgOptions.ExceptExternal:
                    automaticRepliesSetting.ExternalAudience = "None";
                    break;
                case ExternalMsgOptions.OnlyContacts:
                    automaticRepliesSetting.ExternalAudience = "ContactsOnly";
                    break;
                case ExternalMsgOptions.External:
                    automaticRepliesSetting.ExternalAudience = "All";
                    break;
                case ExternalMsgOptions.Never:
                    automaticRepliesSetting.ExternalAudience = "None";
                    break;
            }


            // Both ends use the same fixed time zone as the calendar events, so callers pass
            // wall-clock times for that zone.
            automaticRepliesSetting.ScheduledStartDateTime = new DateTimeTimeZone() { DateTime = ooOStartDate, TimeZone = timezone };
            automaticRepliesSetting.ScheduledEndDateTime = new DateTimeTimeZone() { DateTime = ooOEndDate, TimeZone = timezone };

            automaticRepliesSetting.InternalReplyMessage = iReplyMessage;
            automaticRepliesSetting.ExternalReplyMessage = eReplyMessage;

            settings.AutomaticRepliesSetting = automaticRepliesSetting;


            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/users/" + userLoginData + "/mailboxSettings";
                var content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUrl);
                request.Content = content;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;

                AppLogManager.Important($"SetOutOfOffice(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
            }
            return false;
        }

        /// <summary>
        /// Maps the report file type to a MIME type for a Graph fileAttachment; a type not listed
        /// here keeps an empty content type.
        /// </summary>
        private static FileAttachmentModel GetFileAttachment(LargeData bericht)
        {
            string contentType = "";

            if (bericht.FileTyp == BerichteFileTyp.pdf)
                contentType = "application/pdf";
            else if (bericht.FileTyp == BerichteFileTyp.excel)
                contentType = "application/vnd.ms-excel";
            else if (bericht.FileTyp == BerichteFileTyp.jpg)
                contentType = "image/jpeg";
            else if (bericht.FileTyp == BerichteFileTyp.png)
                contentType = "image/png";
            else if (bericht.FileTyp == BerichteFileTyp.svg)
                contentType = "image/svg+xml";


            return new FileAttachmentModel() { ODataType = "#microsoft.graph.fileAttachment", ContentBytes = bericht.data, ContentType = contentType, Name = bericht.name };
        }

        /// <summary>
        /// Converts a System.Net.Mail message into Graph's message model: the subject, only the
        /// first To recipient, an HTML body, and one attachment per report in the list. The message
        /// is sent as mail.From. When alternate views exist, the first view's bytes replace
        /// mail.Body as the content.
        /// </summary>
        internal static bool SendMail(MailMessage mail, List<LargeData> berichts = null)
        {
            // Mail message content
            MessageModel Message = new MessageModel();
            Message.Subject = mail.Subject;
            RecipientModel recipient = new RecipientModel();
            // Any recipient after the first, and all Cc and Bcc addresses, are not carried over;
            // an empty To list throws here.
            recipient.EmailAddress = new EmailAddressModel(mail.To[0].Address, mail.To[0].DisplayName);
            Message.ToRecipients.Add(recipient);
            Message.Body.ContentType = "HTML";
            if (mail.AlternateViews.Count > 0)
            {
                AlternateView av = mail.AlternateViews[0];
                Stream stream = av.ContentStream;
                // Rewinds first, since the view's stream may already have been read. A single Read
                // may return fewer bytes than Length, and only the bytes read are decoded.
                stream.Position = 0;
                byte[] buffer = new byte[stream.Length];
                // Encoding.GetEncoding throws when the view declares no charset or an unknown one.
                var enc = Encoding.GetEncoding(av.ContentType.CharSet);
                int read = stream.Read(buffer, 0, buffer.Length);
                Message.Body.Content = enc.GetString(buffer, 0, read);
            }
            else
            {
                Message.Body.Content = mail.Body;
            }



            // A null list means no attachments; an empty list gives the same result.
            if (berichts != null)
            {
                foreach (LargeData bericht in berichts)
                {
                    FileAttachmentModel att = GetFileAttachment(bericht);
                    Message.Attachments.Add(att);
                }
            }


            // send the mail
            return SendMail(mail.From.Address, Message);
        }

        /// <summary>
        /// Wraps the message as { message: ... } and posts it to /users/{sender}/sendMail, sending
        /// as that mailbox under the app's permissions. Graph accepts sendMail without a response
        /// body, so only the status code is checked.
        /// </summary>
        private static bool SendMail(string senderMail, MessageModel message)
        {
            var accessToken = GetAccessToken();

            MailContentModel messageObject = new MailContentModel();
            messageObject.message = message;

            //https://docs.microsoft.com/en-us/graph/api/user-sendmail?view=graph-rest-1.0&tabs=http#example
            string apiUrl = "https://graph.microsoft.com/v1.0/users/" + senderMail + "/sendMail";

            using (var httpClient = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(messageObject), Encoding.UTF8, "application/json");
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.PostAsync(apiUrl, content).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;


                AppLogManager.Important($"SendMail(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
                return false;
            }
        }






        /// <summary>
        /// Requests groups whose groupTypes contain Unified; the plus signs in the filter stand for
        /// spaces in the query string.
        /// </summary>
        private static void GetAllGroups()
        {
            var uri = $"https://graph.microsoft.com/v1.0";
            uri += "/groups?$filter=groupTypes/any(c:c+eq+'Unified')";

            var httpClient = GetAuthHtttpClient();
            var response = httpClient.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            JObject contentAsJObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            string valuesAsString = contentAsJObject["value"].ToString();

            JsonConvert.DeserializeObject<List<EventModel>>(valuesAsString);
        }

        /// <summary>
        /// Builds an Azure.Identity client-secret credential for the public cloud from the stored
        /// tenant, client and secret, and returns only the authentication provider of a
        /// GraphServiceClient built on it. It uses neither the MSAL client nor its token cache.
        /// </summary>
        private static IAuthenticationProvider GetAuth()
        {
            var options = new TokenCredentialOptions
            {
                AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
            };

            return new GraphServiceClient(new ClientSecretCredential(tenant_id, client_id, client_secret, options), scopes).AuthenticationProvider;
        }

        /// <summary>
        /// Same as CreateCalendar but against /groups/{id}/events; here userLoginData is used as
        /// the group id in the path, and failures are logged.
        /// </summary>
        private static bool CreateCalendarInGroup(string userLoginData, EventModel newEvent)
        {
            var accessToken = GetAccessToken();
            using (var httpClient = new HttpClient())
            {
                var requestUrl = $"https://graph.microsoft.com/v1.0/groups/" + userLoginData + "/events";
                var content = new StringContent(JsonConvert.SerializeObject(newEvent), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
                request.Content = content;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = httpClient.SendAsync(request).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                    return true;
                AppLogManager.Important($"CreateCalendarInGroup(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
                return false;
            }
        }

        /// <summary>
        /// Only checks whether the group's events can be read: true on a success status, false on a
        /// failed status or on any exception. The event data is not returned.
        /// </summary>
        public static bool GetGroupCalendarEventrs(string groupId)
        {
            try
            {
                var accessToken = GetAccessToken();
                using (var httpClient = new HttpClient())
                {
                    var requestUrl = $"https://graph.microsoft.com/v1.0/groups/" + groupId + "/events";
                    var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    var response = httpClient.SendAsync(request).Result;
                    var json = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                        return true;
                    AppLogManager.Important($"GetGroupCalendarEventrs(); Response was not successful: {(int)(response.StatusCode)} ({response.StatusCode})");
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Console diagnostic using the Graph SDK: lists groups whose display name starts with a,
        /// sorted by name, and prints each group's member ids. The ConsistencyLevel eventual header
        /// and $count=true mark this as an advanced directory query. Any exception ends the run
        /// with no output or log entry.
        /// </summary>
        public static void GetGroipTest()
        {
            try
            {
                GraphServiceClient client = new GraphServiceClient(GetAuth());

                var queryOptions = new List<QueryOption>()
            {
                new QueryOption("$count", "true")
            };

                var groups = client.Groups.Request(queryOptions).Header("ConsistencyLevel", "eventual").Filter("startswith(displayName, 'a')")
                  .OrderBy("displayName").GetAsync().GetAwaiter().GetResult();


                // Iterate over all groups
                foreach (var group in groups)
                {
                    Console.WriteLine(group.Id + ", " + group.DisplayName);
                    Console.WriteLine("------");

                    var groupMembers = client.Groups[group.Id].Members.Request().GetAsync().GetAwaiter().GetResult();

                    // Walks member pages until no NextPageRequest is left or an empty page
                    // arrives, printing every id on the current page before fetching the next.
                    while (true)
                    {
                        foreach (var user in groupMembers)
                        {
                            Console.WriteLine(user.Id ?? "");

                        }

                        if (groupMembers.NextPageRequest == null)
                            break;

                        var nextPage = groupMembers.NextPageRequest.GetAsync().GetAwaiter().GetResult();
                        groupMembers = nextPage;

                        if (nextPage.Count <= 0)
                            break;
                    }

                    Console.WriteLine("------");
                    Console.WriteLine();
                }
            }
            catch { }
        }
    }
}
