/*
 * Sends the sync service's mail: queued user messages with entry links, birthday and
 * service-anniversary reminders, template mails, report attachments, core-time status mails and a
 * test mail, over one of two configured mail servers. SettingsUpdate fills the shared settings
 * list and the per-server enable flags and default senders, and every send method reads them, so
 * it has to run first. Most jobs build a MailMessage and hand it to SendMail for server 1; when
 * that does not return true and server 2 is enabled, the same message goes to server 2. SendMail
 * either passes the message to GraphHelper or configures the single reused SmtpClient from the
 * settings and sends it. A static reminder cache keeps a recipient from getting the same reminder
 * kind about the same user twice while the process runs.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Property;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Runtime.CompilerServices;
using static EvroLor.Utils.Data.BL.AppLogManager;

namespace GalriNex
{
    /// <summary>
    /// Summary description for SMTPClientclass.
    /// </summary>
    public class SMTPClient
    {
        /// <summary>
        /// Settings list loaded by SettingsUpdate and null until then, so every method that reads
        /// it (SendMessages, SendMail, the formatting helpers, AddLogoToBody) needs SettingsUpdate
        /// to have run first. Host, port, user name, password, link base and colours are read from
        /// this list at send time rather than cached in fields, so they follow the list as it was
        /// at the last SettingsUpdate.
        /// </summary>
        SyncSettingsList smtpSettings;
        /// <summary>
        /// Decrypts the stored SMTP passwords and client secrets inside SendMail; it is created
        /// once in the constructor and reused for every send of this instance.
        /// </summary>
        Cryptor cryptor;
        /// <summary>
        /// A single SmtpClient reused by every SendMail call on this instance. SendMail writes
        /// host, SSL flag and port before each plain SMTP send, but assigns credentials only when
        /// the chosen server's authentication setting is on.
        /// </summary>
        private SmtpClient mySmtpsvr = new SmtpClient();

        /// <summary>
        /// Static, so shared by all instances for the life of the process. Each item records a user
        /// ID, a trimmed recipient address and a kind, written as 1 by the birthday part of
        /// Reminder and 2 by SetAnniversary. A recipient already listed for that user and kind is
        /// left out of later reminder mails, which keeps repeated runs from mailing the same
        /// recipient twice about the same user and kind.
        /// </summary>
        static List<ReminderItem> reminderCache = new List<ReminderItem>();

        // SMTP-1
        private bool isSMTPEnabled_1;
        /// <summary>
        /// Set by SettingsUpdate. When true, SendMail hands server 1 mail to GraphHelper instead of
        /// the SmtpClient. The default sender address and name below form the From address of
        /// almost every server 1 mail in this class.
        /// </summary>
        private bool isSMTPChecked365_1;
        private string msgDefaultSenderMail_1;
        private string msgDefaultSenderName_1;

        // SMTP-2
        private bool isSMTPEnabled_2;
        /// <summary>
        /// Server 2 counterparts of the fields above, read the same way. Server 2 is used as the
        /// fallback when a server 1 send does not return true, or on its own when server 1 is
        /// disabled.
        /// </summary>
        private bool isSMTPChecked365_2;
        private string msgDefaultSenderMail_2;
        private string msgDefaultSenderName_2;


        /// <summary>
        /// Only the cryptor is created here; the settings field and all flags stay at their
        /// defaults until SettingsUpdate runs, so a new instance cannot build or send mail yet.
        /// </summary>
        public SMTPClient()
        {
            cryptor = new Cryptor();

        }

        /// <summary>
        /// Cashing settings by GetSyncServiceSettings. Must be called before each send.
        /// </summary>
        public void SettingsUpdate()
        {
            // The enable flags, GraphHelper flags and default senders are copied into fields here,
            // so settings saved after this call take effect only after the next SettingsUpdate.
            // Missing values default to false or an empty string.
            smtpSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.SMTP, null);

            // SMTP-1
            isSMTPEnabled_1 = smtpSettings.ToBool(SyncSettingsEnum.INPUT_ISSMTPENABLED_1, false);
            isSMTPChecked365_1 = smtpSettings.ToBool(SyncSettingsEnum.INPUT_ISSMTPCHECKED365_1, false);
            msgDefaultSenderMail_1 = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_1, "");
            msgDefaultSenderName_1 = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERNAME_1, "");

            // SMTP-2
            isSMTPEnabled_2 = smtpSettings.ToBool(SyncSettingsEnum.INPUT_ISSMTPENABLED_2, false);
            isSMTPChecked365_2 = smtpSettings.ToBool(SyncSettingsEnum.INPUT_ISSMTPCHECKED365_2, false);
            msgDefaultSenderMail_2 = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_2, "");
            msgDefaultSenderName_2 = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERNAME_2, "");
        }

        private bool CheckEmailAddress(string mailAddress)
        {
            return true;
        }

        /// <summary>
        /// Returns true when the entry date's month and day, moved to this year or to next year if
        /// already past, fall exactly adaysBefore days from today and lie exactly years years after
        /// the entry year. Example: entry on 15 March of year Y, today 12 March of Y+10,
        /// adaysBefore 3: the anniversary is 15 March of Y+10, three days ahead, and Y+10 minus Y
        /// is 10, so only years 10 matches. A 29 February entry date throws in non-leap years and
        /// Reminder's anniversary catch logs it.
        /// </summary>
        private bool ProofAnniversaries(AbsenceUser user, int years, int adaysBefore)
        {
            // Entry dates in year 1900 or earlier are treated as unset, so no anniversary is ever
            // reported for them and no date is built from them.
            if (user.EntryDate.Year <= 1900)  // Standard von SQL DateTime
            {
                return false;
            }

            DateTime anniversary = new System.DateTime(DateTime.Now.Year, user.EntryDate.Month, user.EntryDate.Day);  // Jahr wird auf dieses Jahr gestetllt

            // Only dates strictly before today move to next year; an anniversary falling on today
            // stays in this year, which is what lets an adaysBefore of 0 match on the day itself.
            if (anniversary < DateTime.Now.Date)    // anniversary.AddYears(1) ==> next Year
            {
                anniversary = anniversary.AddYears(1);
            }

            // Because the year difference is checked as well as the date, for a fixed user and day
            // at most one years value can match, so Reminder's chain of milestone checks finds at
            // most one anniversary per user and run.
            if (anniversary == DateTime.Now.Date.AddDays(adaysBefore)
                                    && (anniversary.Year - user.EntryDate.Year) == years)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the birthday's month and day, placed in the current year, are exactly
        /// daysBefore days from today. As in ProofAnniversaries, a birthday already passed this
        /// year moves to next year. Example: birthday 2 January, today 30 December, daysBefore 3.
        /// The birthday becomes 2 January of next year, so it matches. A 29 February
        /// birthday throws in non-leap years, and the caller catches it.
        /// </summary>
        private bool PrufenBirthDay(DateTime birthDay, int daysBefore)
        {
            if (birthDay.Year <= 1900)  // Standard von SQL DateTime
            {
                return false;
            }

            DateTime birthDayNeo = new System.DateTime(DateTime.Now.Year, birthDay.Month, birthDay.Day);
            if (birthDayNeo < DateTime.Now.Date)
            {
                birthDayNeo = birthDayNeo.AddYears(1);
            }
            // With a negative daysBefore setting the target date lies before today while
            // birthDayNeo is never before today after the move above, so no birthday matches at
            // all.
            if (DateTime.Now.Date.AddDays(daysBefore) == birthDayNeo)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds reminder recipients from the users returned as responsible for userId, skipping
        /// those with a blank Email. The string overload of Add parses the address, so a malformed
        /// stored address throws out of this method and is handled by the caller's catch for that
        /// user.
        /// </summary>
        private MailAddressCollection GetResponsibleMailAddressesOfUser(ulong userId)
        {
            MailAddressCollection retVal = new MailAddressCollection();
            foreach (AbsenceUser user in Facade.Instance.GetResponsibleUsersForUser(userId))
            {
                if (!string.IsNullOrWhiteSpace(user.Email))
                {
                    retVal.Add(user.Email);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Formatting notification mails without template
        /// </summary>
        /// <param name="subject"></param> 
        /// <param name="appName"></param> 
        /// <param name="body"></param> 
        /// <returns></returns>
        private string FormatingMail_Notemplate(string subject, string appName, string body)
        {
            // default color of Desgin
            int argb = smtpSettings.ToInt(SyncSettingsEnum.OPTION_REMINDER_BACKCOLOR, -1);
            string msgBody;
            // -1 is the stored default meaning no background colour, so the page is built without
            // a bgcolor attribute. Since -1 is 0xFFFFFFFF, opaque white, an explicit white setting
            // also lands in this branch.
            if (argb == -1)
            {
                // The subject becomes an h2 heading, the body follows in bold, and appName is a
                // bold footer under a horizontal rule. All three are concatenated into the markup
                // as given, so the <br> tags in the reminder texts render as line breaks.
                msgBody = "<html><head>" +
                    "<meta HTTP - EQUIV = \"Content-Type\" CONTENT = \"text/html; charset=utf-8\"> " +
                              "<meta name = \"Generator\" content = \"EvroLor Urlaubsmanager 5 SyncService\">" +
                              "</head><body>" +
                              "<font size =\"2\" face = \"Verdana, Arial, Helvetica, sans-serif\"><h2>" + subject + "</h2></font>" +
                              "<p><font size = \"2\" face = \"Verdana, Arial, Helvetica, sans-serif\"> <strong>" + body + "</strong></font></p>" +
                              "<hr size = \"1\" noshade> <font size = \"2\" face = \"Verdana, Arial, Helvetica, sans-serif\" ><strong>" + appName + "</strong></font ><br/>" +
                              "</body></html>";
            }
            else
            {
                // FromArgb reads the stored int as 0xAARRGGBB and ToHtml writes it as #RRGGBB,
                // dropping alpha. Example: -16776961, which is 0xFF0000FF, gives #0000FF as the
                // page background.
                Color bgColor = Color.FromArgb(argb);
                msgBody = "<html><head>" +
                              "<meta HTTP - EQUIV = \"Content-Type\" CONTENT = \"text/html; charset=utf-8\"> " +
                              "<meta name = \"Generator\" content = \"EvroLor Urlaubsmanager 5 SyncService\">" +
                              "</head><body bgcolor=" + System.Drawing.ColorTranslator.ToHtml(bgColor) + ">" +
                              "<font size =\"2\" face = \"Verdana, Arial, Helvetica, sans-serif\"><h2>" + subject + "</h2></font>" +
                              "<p><font size = \"2\" face = \"Verdana, Arial, Helvetica, sans-serif\"> <strong>" + body + "</strong></font></p>" +
                              "<hr size = \"1\" noshade> <font size = \"2\" face = \"Verdana, Arial, Helvetica, sans-serif\" ><strong>" + appName + "</strong></font ><br/>" +
                              "</body></html>";
            }
            return msgBody;
        }

        /// <summary>
        /// Wraps a template-rendered reminder body. Without a configured background colour the body
        /// is returned unchanged, so the template's own markup is the whole mail; with one, the
        /// body is placed in a page carrying that bgcolor, with appName added as the same footer
        /// FormatingMail_Notemplate writes.
        /// </summary>
        private string FormatingMail_WithTemplate(string appName, string body)
        {
            // default color of Desgin
            int argb = smtpSettings.ToInt(SyncSettingsEnum.OPTION_REMINDER_BACKCOLOR, -1);
            if (argb == -1)
            {
                return body;
            }
            Color bgColor = Color.FromArgb(argb);
            string msgBody = "<html><head>" +
                          "<meta HTTP - EQUIV = \"Content-Type\" CONTENT = \"text/html; charset=utf-8\"> " +
                          "<meta name = \"Generator\" content = \"EvroLor Urlaubsmanager 5 SyncService\">" +
                          "</head>   " +
                          "<body bgcolor=" + System.Drawing.ColorTranslator.ToHtml(bgColor) + ">" +
                          "<p>" + body + "</p>" +
                          "<hr size = \"1\" noshade> <font size = \"2\" face = \"Verdana, Arial, Helvetica, sans-serif\" ><strong>" + appName + "</strong></font ><br/>" +
                          "</body></html>";
            return msgBody;
        }

        /// <summary>
        ///  Add Logo to body
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        private AlternateView AddLogoToBody(string body)
        {
            LinkedResource myLinked = null;
            LargeData logoLdata = null;

            // Any exception while loading the logo leaves myLinked null, and the mail then goes
            // out without a logo instead of failing; a logo record without data is handled the
            // same way.
            try
            {
                logoLdata = Facade.Instance.GetLogoLargeData();

                if (logoLdata != null && logoLdata.data != null)
                {
                    myLinked = new LinkedResource(new System.IO.MemoryStream(logoLdata.data));
                }
            }
            catch
            {
                myLinked = null;
            }

            // Inkase of logo is found
            if (myLinked != null)
            {
                // A fresh GUID per call is the Content-ID that the cid: image reference points at,
                // so the HTML of each mail and its own linked resource match.
                myLinked.ContentId = Guid.NewGuid().ToString();

                // The setting decides whether the image goes above the body or below it; either
                // way it is separated from the text by two line breaks.
                if (smtpSettings.ToBool(SyncSettingsEnum.OPTION_CONFIG_SHOW_SMTP_LOGO_ON_TOP, false))
                {
                    body = "<img src='cid:" + myLinked.ContentId + "'/><br><br>" + body;
                }
                else
                {
                    body = body + "<br><br><img src='cid:" + myLinked.ContentId + "'/>";
                }
            }

            AlternateView av = AlternateView.CreateAlternateViewFromString(body, null, MediaTypeNames.Text.Html);


            if (myLinked != null)
            {
                // Logo Header
                switch (logoLdata.FileTyp)
                {
                    case BerichteFileTyp.PNG:
                        myLinked.ContentType = new System.Net.Mime.ContentType("image/png");
                        break;
                    case BerichteFileTyp.JPG:
                        myLinked.ContentType = new System.Net.Mime.ContentType("image/jpeg");
                        break;
                    case BerichteFileTyp.SVG:
                        myLinked.ContentType = new System.Net.Mime.ContentType("image/svg+xml");
                        break;
                }
                // The logo is attached to this HTML view rather than to the message, so the cid
                // reference resolves inside the view that callers add to AlternateViews.
                av.LinkedResources.Add(myLinked);
            }
            return av;
        }

        /// <summary>
        /// SendReminder
        /// Reminder -300
        /// (Birthday) single job
        /// Send a notification to all admins and responsibles, if an employee has his birthday in terms of reminder.Time frame
        /// (Anniversary) single job
        /// Send a notification to all admins and responsibles, if an employee celebrate in this year his anniversary.
        /// 
        /// </summary>
        /// <param name="service"></param>
        public bool? Reminder(SyncService service, SyncServiceJob job)
        {
            // The last run day is kept as a global parameter. A missing or unparsable value is
            // replaced by yesterday's date, which differs from today, so the run goes ahead.
            string reminderLastSendDate = Facade.Instance.GetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.ReminderLastSendDate.Description(), true);
            DateTime reminderLastSend = DateTime.Now;
            if (string.IsNullOrWhiteSpace(reminderLastSendDate) || !DateTime.TryParse(reminderLastSendDate, out reminderLastSend))
            {
                reminderLastSend = DateTime.Now.AddDays(-1).Date;   // Der Vortag
            }

            // The value written at the end of this method is today's midnight in sortable format,
            // which parses back to exactly DateTime.Now.Date, so a second scheduled call on the
            // same day returns null here without sending. With a ContextTyp other than 0 the check
            // is skipped and the reminders run again, relying on the static cache to suppress
            // repeats.
            if (DateTime.Now.Date == reminderLastSend && job.ContextTyp == 0)
            {
                return null;
            }

            string msgSubject;
            string msgBody;
            string sMsg;

            bool? result = null;

            string smtpLang = job.Lang;

            // skipCheck is passed to every AddLog and SendMail call of this run; it is true only
            // when the job's ContextTyp is 1.
            bool skipCheck = (job.ContextTyp == 1);

            AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Reminder, service.HostName + ": \'" + job.Name + "\' Reminder, Start", "", job.JobIdForLog, skipCheck);

            // Get all reminder settings in once
            SyncSettingsList reminderSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Reminder);

            // REMINDER_BIRTHDAY
            bool reminderBirthday = reminderSettings.ToBool(SyncSettingsEnum.REMINDER_BIRTHDAY, false);
            bool reminderAnniversary = reminderSettings.ToBool(SyncSettingsEnum.REMINDER_ANNIVERSARY, false);
            // Both days-before values default to 1 and are passed unchanged to the date checks and
            // into the mail text, so the number shown in a mail is the configured lead time rather
            // than a count recomputed from the dates.
            int reminderBirthdayDaysBefore = reminderSettings.ToInt(SyncSettingsEnum.INPUT_REMINDER_BIRTHDAY_DAYSBEFORE, 1);

            bool reminderAddAdmin = reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_ADMIN, false);
            bool reminderAddExtraAdr = reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_EXTRAADDRESS, false);
            string reminderExtraAdr = reminderSettings.ToMyString(SyncSettingsEnum.INPUT_REMINDER_EXTRAADDRESS, "");
            int reminderAnniversaryDaysBefore = reminderSettings.ToInt(SyncSettingsEnum.INPUT_REMINDER_ANNIVERSARY_DAYSBEFORE, 1);
            // 0 selects the built-in text from the language resources; any other value is passed
            // to GetEmailSubject and GetEmailBody as the ID of the template to use.
            int msgFormatHTML = reminderSettings.ToInt(SyncSettingsEnum.OPTION_REMINDER_USE_HTMLTEMPLATE, 0);


            List<AbsenceUser> userList = Facade.Instance.GetUserList((int)ShowUsersFilter.AllUsersWOInactiveUsers);

            // These two collections are reused for every user and cleared at the start of each
            // birthday check; emailsAdress may instead be replaced by a new collection from
            // GetResponsibleMailAddressesOfUser.
            MailAddressCollection emailsAdress = new MailAddressCollection();
            MailAddressCollection emailsAdressForNotification = new MailAddressCollection();

            foreach (AbsenceUser user in userList)
            {
                // Collects the To addresses for the log lines; it is filled only while the server
                // 1 mail is built.
                string sEmailWithOwner = "";

                // REMINDER-BIRTHDAY
                // Check if Retirement
                try
                {
                    // continue skips the whole rest of the loop body, so a user whose
                    // RetirementDate has passed or who is not app-visible gets neither a birthday
                    // nor an anniversary reminder.
                    if (user.RetirementDate < DateTime.Now ||    // Wenn es in der Vergangenheit ausgetreten ist
                        !user.AppVisible)                       // Wenn er nur im geschlossenen BuchungsSystem angemeldet werden kann
                    {
                        continue;
                    }

                    if (reminderBirthday)
                    {
                        emailsAdress.Clear();
                        emailsAdressForNotification.Clear();
                        // result is reset per user, so the server 2 block below runs both when
                        // server 1 is disabled, leaving result null, and when the server 1 send
                        // returned false or null.
                        result = null;

                        // Testet ob Geburtstag
                        if (PrufenBirthDay(user.Birthday, reminderBirthdayDaysBefore))
                        {
                            if (reminderAddAdmin)
                            {
                                // Get email adress of responsible persons (emails went to the events)
                                emailsAdress = GetResponsibleMailAddressesOfUser(user.ID);
                            }

                            // Extra addresses are one setting split on semicolons; empty parts are
                            // skipped and each part is trimmed. Example: two addresses with an
                            // empty part between two semicolons add two addresses. A part the
                            // collection cannot parse is logged as wrong and the remaining parts
                            // are still added.
                            if (reminderAddExtraAdr && !string.IsNullOrWhiteSpace(reminderExtraAdr))
                            {
                                foreach (string mailAddress in reminderExtraAdr.Split(';'))
                                {
                                    if(string.IsNullOrWhiteSpace(mailAddress))
                                    {
                                        continue;
                                    }
                                    try
                                    {
                                        emailsAdress.Add(mailAddress.Trim());
                                    }
                                    catch
                                    {
                                        sMsg = "Email (" + mailAddress + ") is wrong";
                                        AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);
                                    }
                                }
                            }

                            // Each candidate is checked against the static cache for this user
                            // with kind 1; new ones go into the notification list and into the
                            // cache at once. Because the cache entry is added before the next
                            // address is checked, the same address appearing twice, for example as
                            // responsible user and as extra address, is mailed only once.
                            foreach (MailAddress adress in emailsAdress)
                            {
                                if(reminderCache.Any(r => r.userId == user.ID && r.recipient == adress.Address && r.typ == 1))
                                {
                                    continue;
                                }

                                emailsAdressForNotification.Add(adress);

                                ReminderItem item = new ReminderItem();
                                item.userId = user.ID;
                                item.typ = 1;
                                item.recipient = adress.Address.Trim();

                                reminderCache.Add(item);
                            }

                            msgSubject = "UrlaubsManager 5";
                            msgBody = "Urlaubsmanager Erinnerungen";
                            // When every candidate was already in the cache, or none was found, no
                            // mail is built and continue ends this user's pass through the loop.
                            if (emailsAdressForNotification.Count == 0)
                            {
                                continue;
                            }

                            // SMTP-1 - Sending mail to responsible
                            if (isSMTPEnabled_1)
                            {
                                MailMessage email = new MailMessage();
                                email.IsBodyHtml = true;
                                // All notification recipients go into one To list of a single
                                // message, so each recipient sees the others; the sender is the
                                // server 1 default sender.
                                email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                                // Get mail adress from adress collection
                                foreach (MailAddress adress in emailsAdressForNotification)
                                {
                                    email.To.Add(adress);
                                    sEmailWithOwner += adress.Address + ";";
                                }

                                msgBody = "Urlaubsmanager Erinnerungen";

                                if (msgFormatHTML == 0)
                                {
                                    // Email body nachricht senden
                                    email.Subject = msgBody;
                                    // default notification mail body
                                    string smtpMailBodyBirthDay = SuiteI18N.Res("SyncServiceTabSMTPCompanyBirthdayLEmailBody", smtpLang);
                                    // The resource text is looked up in the job's language. When
                                    // it is blank, the built-in text uses {0} to {4}; a resource
                                    // text instead gets '<br>' as {0}, so its placeholders are
                                    // shifted by one: name {1}, org unit {2}, birthday as month
                                    // and day {3}, Age + 1 {4}, days before {5}.
                                    if (string.IsNullOrWhiteSpace(smtpMailBodyBirthDay))
                                    {
                                        smtpMailBodyBirthDay = "Geburtstag <br><br> {0} ({1}) hat am {2} Geburtstag und wird {3} Jahre alt (noch {4} Tage)<br>";
                                        smtpMailBodyBirthDay = string.Format(smtpMailBodyBirthDay,
                                                    user.UserFullName,
                                                    user.OrgUnit.Name,
                                                    user.Birthday.ToString("M"),
                                                    user.Age + 1,
                                                    reminderBirthdayDaysBefore);
                                    }
                                    else
                                    {
                                        smtpMailBodyBirthDay = string.Format(smtpMailBodyBirthDay,
                                                                    "<br>",
                                                                    user.UserFullName,
                                                                    user.OrgUnit.Name,
                                                                    user.Birthday.ToString("M"),
                                                                    user.Age + 1,
                                                                    reminderBirthdayDaysBefore);
                                    }
                                    // The fixed reminder title in msgBody becomes the h2 heading
                                    // and the fixed app string in msgSubject becomes the footer,
                                    // because they are passed in that order.
                                    msgBody = FormatingMail_Notemplate(msgBody, msgSubject, smtpMailBodyBirthDay);
                                }
                                else
                                {
                                    // Email Nachricht senden per Template

                                    Dictionary<string, string> sendDict = new Dictionary<string, string>();
                                    // TOBIRTHDAY carries the days-before value to the template
                                    // parser through the dictionary that
                                    // GetEmailStringWithTemplate forwards.
                                    sendDict.Add("TOBIRTHDAY", reminderBirthdayDaysBefore.ToString());

                                    SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                                    // msgFormatHTML serves as the template ID here; a missing
                                    // template or an empty subject template falls back to the
                                    // fixed title in msgBody.
                                    email.Subject = GetEmailSubject(service, job, user, emailTemplate, msgBody, msgFormatHTML, sendDict, skipCheck);

                                    msgBody = (job.Name ?? "");

                                    // GetEmailBody returns 'Bericht: ' plus the job name when the
                                    // template ID is not found, otherwise the rendered template
                                    // text.
                                    msgBody = GetEmailBody(service, job, user, emailTemplate, msgBody, msgFormatHTML, sendDict, skipCheck);
                                    msgBody = FormatingMail_WithTemplate(msgSubject, msgBody);
                                }

                                // The HTML goes out only as an alternate view carrying the
                                // optional logo; SendMail sets IsBodyHtml again on every message.
                                email.AlternateViews.Add(AddLogoToBody(msgBody));

                                int smtpserver = 1;
                                // SendMail returns true on success and false on a configuration or
                                // send error; that value decides whether the server 2 block runs
                                // next.
                                result = SendMail(email, smtpserver, service, SyncServiceJobs.Reminder, job.JobIdForLog, skipCheck);
                                sMsg = "Reminder (birthday) for " + user.UserFullName + " to emails (" + sEmailWithOwner + ") is sended";
                                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);
                            }

                            // SMTP-2 - Sending mail to responsible
                            if (result != true && isSMTPEnabled_2)
                            {
                                // Reached only when server 1 is disabled or its send did not
                                // return true. The same recipients get a newly built message with
                                // the server 2 default sender, so a recipient is mailed once
                                // whenever server 1 failed and server 2 succeeds.
                                MailMessage email = new MailMessage();
                                email.IsBodyHtml = true;
                                email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                                // Get mail adress from adress collection
                                foreach (MailAddress adress in emailsAdressForNotification)
                                {
                                    email.To.Add(adress);
                                }

                                msgBody = "Urlaubsmanager Erinnerungen";

                                // The body is built exactly as in the server 1 block; a change to
                                // the reminder text or the template handling has to be made in
                                // both blocks to keep the two servers' mails the same.
                                if (msgFormatHTML == 0)
                                {
                                    // Email body nachricht senden
                                    email.Subject = msgBody;
                                    // default notification mail body
                                    string smtpMailBodyBirthDay = SuiteI18N.Res("SyncServiceTabSMTPCompanyBirthdayLEmailBody", smtpLang);
                                    if (string.IsNullOrWhiteSpace(smtpMailBodyBirthDay))
                                    {
                                        smtpMailBodyBirthDay = "Geburtstag <br><br> {0} ({1}) hat am {2} Geburtstag und wird {3} Jahre alt (noch {4} Tage)<br>";
                                        smtpMailBodyBirthDay = string.Format(smtpMailBodyBirthDay,
                                                                        user.UserFullName,
                                                                        user.OrgUnit.Name,
                                                                        user.Birthday.ToString("M"),
                                                                        user.Age + 1,
                                                                        reminderBirthdayDaysBefore);
                                    }
                                    else
                                    {
                                        smtpMailBodyBirthDay = string.Format(smtpMailBodyBirthDay,
                                                                        "<br>",
                                                                        user.UserFullName,
                                                                        user.OrgUnit.Name,
                                                                        user.Birthday.ToString("M"),
                                                                        user.Age + 1,
                                                                        reminderBirthdayDaysBefore);
                                    }
                                    msgBody = FormatingMail_Notemplate(msgBody, msgSubject, smtpMailBodyBirthDay);
                                }
                                else
                                {
                                    // Email Nachricht senden per Template

                                    Dictionary<string, string> sendDict = new Dictionary<string, string>();
                                    sendDict.Add("TOBIRTHDAY", reminderBirthdayDaysBefore.ToString());

                                    SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                                    email.Subject = GetEmailSubject(service, job, user, emailTemplate, msgBody, msgFormatHTML, sendDict, skipCheck);

                                    msgBody = (job.Name ?? "");

                                    msgBody = GetEmailBody(service, job, user, emailTemplate, msgBody, msgFormatHTML, sendDict, skipCheck);
                                    msgBody = FormatingMail_WithTemplate(msgSubject, msgBody);
                                }

                                email.AlternateViews.Add(AddLogoToBody(msgBody));

                                int smtpserver = 2;
                                result = SendMail(email, smtpserver, service, SyncServiceJobs.Reminder, job.JobIdForLog, skipCheck);
                                sMsg = "Reminder (birthday) for " + user.UserFullName + " to emails (" + sEmailWithOwner + ") is sended";
                                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    // A failure anywhere in the birthday part, such as a malformed stored address
                    // or a 29 February birthday in a non-leap year, is logged as fatal for this
                    // user only, and the anniversary part below still runs for the same user.
                    AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Reminder,
                                service.HostName + ": \'" + job.Name + "\' Reminder-Birthday Error; User:" + user.UserFullName + "; ToEmailList:" + sEmailWithOwner +
                                "; Windors message: " + ex.Message,
                                ex.StackTrace, job.JobIdForLog, skipCheck);
                }

                // REMINDER-ANNIVERSARY

                try
                {
                    // The milestones are checked from 50 down to 5; each needs its own option
                    // switched on and an exact match in ProofAnniversaries, and isAnnSend stops
                    // the chain after the first call. Example: a user whose 25th anniversary lies
                    // exactly the configured days ahead gets the 25 mail, and only if the
                    // twenty-five option is on; no other milestone can match that day.
                    if (reminderAnniversary)
                    {
                        bool isAnnSend = false;

                        // 50
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_FIFTY, false)
                                        && ProofAnniversaries(user, 50, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 50, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 45
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_FORTYFIVE, false)
                                        && ProofAnniversaries(user, 45, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 45, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 40
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_FORTY, false)
                                        && ProofAnniversaries(user, 40, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 40, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 35
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_THIRTYFYVE, false)
                                        && ProofAnniversaries(user, 35, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 35, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 30
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_THIRTY, false)
                                        && ProofAnniversaries(user, 30, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 30, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 25
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_TWENTYFIVE, false)
                                        && ProofAnniversaries(user, 25, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 25, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 20
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_TWENTY, false)
                                        && ProofAnniversaries(user, 20, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 20, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 15
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_FIFTEEN, false)
                                        && ProofAnniversaries(user, 15, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 15, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 10
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_TEN, false)
                                        && ProofAnniversaries(user, 10, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 10, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }

                        // 5
                        if (!isAnnSend
                                        && reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_FIVE, false)
                                        && ProofAnniversaries(user, 5, reminderAnniversaryDaysBefore))
                        {
                            SetAnniversary(service, job, 5, user, reminderSettings, skipCheck);
                            isAnnSend = true;
                        }
                    }
                }
                catch (Exception exAnnvr)
                {
                    // Errors from the date checks, such as a 29 February entry date in a non-leap
                    // year, are logged at Info level and the loop moves on; errors inside
                    // SetAnniversary are caught and logged there.
                    AddLog(LogErrorTyp.Info, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Reminder,
                                service.HostName + ": \'" + job.Name + "\' Reminder-Anniversary Error; User:" + user.UserFullName +
                                "; Windows message:" + exAnnvr.Message + " ",
                                exAnnvr.StackTrace, job.JobIdForLog, skipCheck);
                }
            }

            // The run day is stored only after the loop has finished; an exception outside the
            // per-user catches leaves the previous value, so the next scheduled call runs the
            // reminders again.
            Facade.Instance.SetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.ReminderLastSendDate.Description(), DateTime.Now.Date.ToString("s"));
            AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Reminder, service.HostName + ": \'" + job.Name + "\' Reminder, End", "", job.JobIdForLog, skipCheck);

            // true is returned whenever the loop ran, whatever the individual sends returned; null
            // is returned only for the same-day skip at the top.
            return true;
        }

        /// <summary>
        /// Sends one anniversary reminder for the given user and milestone to the responsible users
        /// and the anniversary extra addresses, with the same cache, server order and
        /// text-or-template choice as the birthday part of Reminder but with cache kind 2. Errors
        /// are logged and true is returned in every case, so Reminder marks a milestone as handled
        /// as soon as it matches, whether mail went out or not.
        /// </summary>
        private bool SetAnniversary(SyncService service, SyncServiceJob job, int years, AbsenceUser user, SyncSettingsList reminderSettings, bool skipCheck)
        {
            string sEmailWithOwner = "";
            try
            {
                bool? result = null;
                string smtpLang = job.Lang;

                MailAddressCollection emailsAdress = new MailAddressCollection();
                MailAddressCollection emailsAdressForNotification = new MailAddressCollection();
                bool reminderAddAdmin = reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_ADMIN, false);
                bool reminderAddExtraAdr = reminderSettings.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_EXTRAADDRESS, false);
                // The extra addresses come from a setting of their own, while the add-admin and
                // add-extra switches are shared with the birthday reminder.
                string reminderExtraAdr = reminderSettings.ToMyString(SyncSettingsEnum.INPUT_REMINDER_COMPANYANNIVERSARY_EXTRAADDRESS, "");
                // Both values are read from the same setting, so a nonzero value both switches the
                // mail to template mode and names the template to use, while 0 selects the
                // resource text.
                int reminderAnniversaryTemplateId = reminderSettings.ToInt(SyncSettingsEnum.INPUT_REMINDER_COMPANYANNIVERSARY_BODY, 0);
                int msgBBFormatHTML = reminderSettings.ToInt(SyncSettingsEnum.INPUT_REMINDER_COMPANYANNIVERSARY_BODY, 0);
                int reminderAnniversaryDaysBefore = reminderSettings.ToInt(SyncSettingsEnum.INPUT_REMINDER_ANNIVERSARY_DAYSBEFORE, 1);

                string msgSubject;
                string msgBody = "";

                if (reminderAddAdmin)
                {
                    // Get email adress of responsible persons (emails went to the events)
                    emailsAdress = GetResponsibleMailAddressesOfUser(user.ID);
                }

                if (reminderAddExtraAdr && !string.IsNullOrWhiteSpace(reminderExtraAdr))
                {
                    foreach (string mailAddress in reminderExtraAdr.Split(';'))
                    {
                        if (string.IsNullOrWhiteSpace(mailAddress))
                        {
                            continue;
                        }
                        try
                        {
                            emailsAdress.Add(mailAddress.Trim());
                        }
                        catch
                        {
                            string sMsg = "Email (" + mailAddress + ") is wrong";
                            AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);
                        }
                    }
                }

                foreach (MailAddress adress in emailsAdress)
                {
                    if (reminderCache.Any(r => r.userId == user.ID && r.recipient == adress.Address && r.typ == 2))
                    {
                        continue;
                    }

                    emailsAdressForNotification.Add(adress);

                    ReminderItem item = new ReminderItem();
                    item.userId = user.ID;
                    item.typ = 2;
                    item.recipient = adress.Address.Trim();

                    reminderCache.Add(item);
                }

                // No new recipients means there is nothing left to send for this user and
                // milestone, which counts as done.
                if (emailsAdressForNotification.Count == 0)
                {
                    return true;
                }

                // SMTP-1 - Sending mail to responsible
                if (isSMTPEnabled_1)
                {
                    MailMessage email = new MailMessage();
                    email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                    // Get mail adress from adress collection
                    foreach (MailAddress adress in emailsAdressForNotification)
                    {
                        email.To.Add(adress);
                        sEmailWithOwner += adress.Address + ";";
                    }

                    msgSubject = "Urlaubsmanager Erinnerungen";

                    if (msgBBFormatHTML == 0)
                    {
                        email.Subject = msgSubject;
                        // default notification mail body
                        string smtpMailBodyAnv = SuiteI18N.Res("SyncServiceTabSMTPCompanyAnniversaryEmailBody", smtpLang);
                        // As for birthdays, a resource text gets '<br>' as {0} and its other
                        // placeholders shifted by one, while the built-in text starts at {0} with
                        // the name. The years value shown is the milestone passed in, not a count
                        // computed from the entry date.
                        if (string.IsNullOrWhiteSpace(smtpMailBodyAnv))
                        {
                            smtpMailBodyAnv = string.Format("Firmenjubiläum<br><br> {0} ({1}) hat am {2} Firmenjubiläum und ist seit {3} Jahren im Unternehmen (noch {4} Tage)<br>",
                                        user.UserFullName,
                                        user.OrgUnit.Name,
                                        user.EntryDate.ToString("M"),
                                        years,
                                        reminderAnniversaryDaysBefore);
                        }
                        else
                        {
                            smtpMailBodyAnv = string.Format(smtpMailBodyAnv,
                                        "<br>",
                                        user.UserFullName,
                                        user.OrgUnit.Name,
                                        user.EntryDate.ToString("M"),
                                        years, // YEARSAVAILABLE
                                        reminderAnniversaryDaysBefore);
                        }
                        // Here the fixed subject becomes the heading and the app string the
                        // footer, in the order FormatingMail_Notemplate's parameters expect.
                        msgBody = FormatingMail_Notemplate(msgSubject, "UrlaubsManager 5", smtpMailBodyAnv);
                    }
                    else
                    {
                        // Email Nachricht senden per Template

                        Dictionary<string, string> sendDict = new Dictionary<string, string>();
                        // WITHCOMOANY carries the milestone years and TOANNIVERSARY the days
                        // before to the template parser, under exactly these key spellings.
                        sendDict.Add("WITHCOMOANY", years.ToString());
                        sendDict.Add("TOANNIVERSARY", reminderAnniversaryDaysBefore.ToString());

                        SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                        email.Subject = GetEmailSubject(service, job, user, emailTemplate, msgSubject, reminderAnniversaryTemplateId, sendDict);

                        msgSubject = (job.Name ?? "");
                        msgBody = GetEmailBody(service, job, user, emailTemplate, msgSubject, reminderAnniversaryTemplateId, sendDict);
                        msgBody = FormatingMail_WithTemplate("UrlaubsManager 5", msgBody);
                    }

                    email.AlternateViews.Add(AddLogoToBody(msgBody));

                    int smtpserver = 1;
                    // This call passes job.SyncJobId as the log job ID and leaves the skip flag at
                    // its default false, unlike the birthday sends, which pass JobIdForLog and
                    // skipCheck.
                    result = SendMail(email, smtpserver, service, SyncServiceJobs.Reminder, job.SyncJobId);
                    string sMsg = "Reminder (anniversary) for " + user.UserFullName + " to emails (" + sEmailWithOwner + ") is sended";
                    AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);
                }

                // SMTP-2 - Sending mail to responsible
                // Zweite SMTP-2
                if (result != true && isSMTPEnabled_2)
                {
                    // Server 2 mail is built the same way as the server 1 mail above; the two
                    // blocks have to be changed together.
                    MailMessage email = new MailMessage();
                    email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                    // Get mail adress from adress collection
                    foreach (MailAddress adress in emailsAdressForNotification)
                    {
                        email.To.Add(adress);
                    }

                    msgSubject = "Urlaubsmanager Erinnerungen";

                    if (msgBBFormatHTML == 0)
                    {
                        email.Subject = msgSubject;
                        // default notification mail body
                        string smtpMailBodyAnv = SuiteI18N.Res("SyncServiceTabSMTPCompanyAnniversaryEmailBody", smtpLang);
                        if (string.IsNullOrWhiteSpace(smtpMailBodyAnv))
                        {
                            smtpMailBodyAnv = string.Format("Firmenjubiläum<br><br> {0} ({1}) hat am {2} Firmenjubiläum und ist seit {3} Jahren im Unternehmen (noch {4} Tage)<br>",
                                        user.UserFullName,
                                        user.OrgUnit.Name,
                                        user.EntryDate.ToString("M"),
                                        years,
                                        reminderAnniversaryDaysBefore);
                        }
                        else
                        {
                            smtpMailBodyAnv = string.Format(smtpMailBodyAnv,
                                        "<br>",
                                        user.UserFullName,
                                        user.OrgUnit.Name,
                                        user.EntryDate.ToString("M"),
                                        years, // YEARSAVAILABLE
                                        reminderAnniversaryDaysBefore);
                        }
                        msgBody = FormatingMail_Notemplate(msgSubject, "UrlaubsManager 5", smtpMailBodyAnv);
                    }
                    else
                    {
                        // Email Nachricht senden per Template

                        Dictionary<string, string> sendDict = new Dictionary<string, string>();
                        sendDict.Add("WITHCOMOANY", years.ToString());
                        sendDict.Add("TOANNIVERSARY", reminderAnniversaryDaysBefore.ToString());

                        SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                        email.Subject = GetEmailSubject(service, job, user, emailTemplate, msgSubject, reminderAnniversaryTemplateId, sendDict);

                        msgSubject = (job.Name ?? "");
                        msgBody = GetEmailBody(service, job, user, emailTemplate, msgSubject, reminderAnniversaryTemplateId, sendDict);
                        msgBody = FormatingMail_WithTemplate("UrlaubsManager 5", msgBody);
                    }

                    email.AlternateViews.Add(AddLogoToBody(msgBody));

                    int smtpserver = 2;
                    result = SendMail(email, smtpserver, service, SyncServiceJobs.Reminder, job.SyncJobId);
                    string sMsg = "Reminder (anniversary) for " + user.UserFullName + " to emails (" + sEmailWithOwner + ") is sended";
                    AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.Reminder, sMsg, "", job.JobIdForLog, skipCheck);

                }
            }
            catch (Exception exAnnvr)
            {
                // Any error ends this anniversary mail for this user; it is logged with the
                // recipients gathered so far and the method still returns true below.
                AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Reminder,
                            service.HostName + ": \'" + job.Name + "\' Reminder-Anniversary Error; User:" + user.UserFullName +
                            "; ToEmailList:" + sEmailWithOwner +
                            "; Windors message: " + exAnnvr.Message,
                            exAnnvr.StackTrace, job.JobIdForLog, skipCheck);
            }
            return true;
        }

        /// <summary>
        /// SendMessages
        /// Email-1
        /// Sending a message to a person (shift, entry...)
        /// </summary>
        /// <param name="service"></param>
        public bool? SendMessages(SyncService service, SyncServiceJob job, bool? result = null, int smtpServer = 0)
        {
            string sMsg;
            string smtpLang = job.Lang;

            // When on, the From address is the message's own sender, or the server's default
            // sender filled in when that sender has no address; when off, it is the default sender
            // of the server used in this pass.
            bool mailVonUser = smtpSettings.ToBool(SyncSettingsEnum.INPUT_USERMAILFROMSENDER, false);
            string fromUserMail;
            // sendToAdmin plays the part skipCheck plays elsewhere: it is passed as the last
            // argument to AddLog and SendMail.
            bool sendToAdmin = job.ContextTyp == 1;

            // This master switch is checked before the per-server flags, so with it off the method
            // returns null without loading any messages.
            if (!smtpSettings.ToBool(SyncSettingsEnum.INPUT_ISANYSMTPENABLED, false))
            {
                return null;
            }

            // Get all mail messages
            UserMessageList mailList = Facade.Instance.GetUnsentMessages(false);

            if (mailList.Count > 0)
            {
                AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                         string.Format("{0}: New {1} mails to send", service.HostName, mailList.Count), "", job.JobIdForLog, sendToAdmin);
            }
            else
            {
                // With nothing to send, the 'no new mails' line is logged only for ContextTyp 1 or
                // while JobManager.ersteJobsNachStart is set; the method then returns true.
                if (job.ContextTyp == 1 || JobManager.ersteJobsNachStart)
                {
                    AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages, service.HostName + ": No new mails to send", "", job.JobIdForLog, sendToAdmin);
                }
                return true;
            }


            // Pass selection: a first call with result null and smtpServer 0 uses server 1 if
            // enabled, else server 2; the recursive call made with server 1 and a non-true result
            // switches to server 2; anything else returns null. Example: both servers enabled and
            // one server 1 send fails, so the first pass ends with result false and calls again
            // with false and 1, which runs server 2; that pass has smtpServer 2 and does not
            // recurse again.
            if (isSMTPEnabled_1 && result == null && smtpServer == 0)
            {
                smtpServer = 1;
            }
            else if (isSMTPEnabled_2 && result == null && smtpServer == 0)
            {
                smtpServer = 2;
            }
            else if (isSMTPEnabled_2 && result != true && smtpServer == 1)
            {
                smtpServer = 2;
            }
            else
            {
                return null;
            }

            int count = 0;
            bool setDefaultSender = smtpSettings.ToBool(SyncSettingsEnum.INPUT_USEDEFAULTSENDERFORALL, false);
            bool sendCopyToSender = smtpSettings.ToBool(SyncSettingsEnum.INPUT_SENDCOPYTOSENDER, false);
            bool showDeputyColumn = Facade.Instance.GetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.ShowDeputyColumnInOverview.Description(), false) == "1";
            // result starts true for this pass and is set to any non-true send result met in the
            // loop; after the loop it decides whether the server 2 pass starts.
            result = true;

            foreach (UserMessage UserMessage in mailList)
            {
                count += 1;
                // Sender and recipient are replaced by full user objects loaded by ID; the two
                // calls differ only in their last flag.
                UserMessage.FromUser = (EvroLor.UserManagement.User)Facade.Instance.GetUser(UserMessage.FromUser.ID, true, true, true, false, false);
                UserMessage.ToUser = (EvroLor.UserManagement.User)Facade.Instance.GetUser(UserMessage.ToUser.ID, true, true, true, false, true);

                // Format log user name
                if (UserMessage.FromUser.ID > 0)
                {
                    // Used only in the log lines; a sender whose ID is not above 0 is logged as
                    // Administrator.
                    fromUserMail = UserMessage.FromUser.UserFullName + "(" + UserMessage.FromUser.Email + ")";
                }
                else
                {
                    fromUserMail = "Administrator";
                }

                try
                {
                    AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                                String.Format("{0}: Mail No{1}; MsgId {2}; From {3} To {4}({5}), Start",
                                service.HostName, count,
                                UserMessage.ID,
                                fromUserMail,
                                UserMessage.ToUser.UserFullName, UserMessage.ToUser.Email
                                ), "", job.JobIdForLog, sendToAdmin);

                    // A message to user ID 0 has nobody to reach, so it is marked sent and leaves
                    // the queue instead of being picked up again on every run.
                    if (UserMessage.ToUser.ID == 0)
                    {
                        SetUserMailMessageSent(UserMessage, true);
                        AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                        string.Format("{0}: Mail No{1}; MsgId {2}; ToUser Id is '0'... Sending is complete", service.HostName, count, UserMessage.ID), "", job.JobIdForLog, sendToAdmin);
                        continue;
                    }

                    // A recipient without an address is marked sent only when the user's
                    // EmailIstLeer flag is set; otherwise it is logged and left unsent, so the
                    // message is picked up again on the next run.
                    if (string.IsNullOrWhiteSpace(UserMessage.ToUser.Email.Trim()))
                    {
                        if (UserMessage.ToUser.EmailIstLeer)
                        {
                            SetUserMailMessageSent(UserMessage, true);
                        }
                        else
                        {
                            AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                                     service.HostName + ": Mail of " + UserMessage.ToUser.UserFullName + " is empty.", "", job.JobIdForLog, sendToAdmin);
                        }
                        continue;
                    }

                    if (!CheckEmailAddress(UserMessage.ToUser.Email))
                    {
                        AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                                service.HostName + ":  Mail of " + UserMessage.ToUser.UserFullName + " is wrong. Please check user configuration", "", job.JobIdForLog, sendToAdmin);
                        continue;
                    }

                    // Messages to a recipient whose RetirementDate has passed are marked sent and
                    // skipped, so they leave the queue.
                    if (UserMessage.ToUser.RetirementDate < DateTime.Now)
                    {
                        SetUserMailMessageSent(UserMessage, true);
                        AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                                service.HostName + ":  User " + UserMessage.ToUser.UserFullName + " is (" + DateTime.Now.ToString("g") + ") retired. Sending is complete.", "", job.JobIdForLog, sendToAdmin);
                        continue;
                    }

                    // A sender without an address is given the default sender address and name of
                    // the server used in this pass, with the surname cleared; these values then
                    // feed the From address when sender mail is on and the copy to the sender.
                    if (string.IsNullOrWhiteSpace(UserMessage.FromUser.Email.Trim()))
                    {
                        UserMessage.FromUser.SurName = "";
                        AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages,
                                service.HostName + ": Mail from Absender " + UserMessage.FromUser.UserFullName + " is empty. The default mail is set.", "", job.JobIdForLog, sendToAdmin);


                        // default sender definnition 
                        if (smtpServer == 1)
                        {
                            UserMessage.FromUser.Email = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_1, "");
                            UserMessage.FromUser.FirstName = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERNAME_1, "");
                        }
                        else if (smtpServer == 2)
                        {
                            UserMessage.FromUser.Email = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_2, "");
                            UserMessage.FromUser.FirstName = smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERNAME_2, "");
                        }
                    }

                    // The HTML frame is a stored template with the placeholders {SUBJECT},
                    // {TEXTBODY}, {LINKS}, {APPNAME}, {VERSION}, {COLOR} and {LOGO}, each filled
                    // by a Replace below; a placeholder the template does not contain simply has
                    // no effect.
                    string msgBody = Facade.Instance.GetSyncServceHTMPMailTemplate();
                    MailAddress from = null;

                    if (mailVonUser)
                    {
                        from = new MailAddress(UserMessage.FromUser.Email, UserMessage.FromUser.UserFullName);
                    }
                    else if (smtpServer == 1)
                    {
                        from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
                    }
                    else if (smtpServer == 2)
                    {
                        from = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);
                    }

                    MailAddress to = new MailAddress(UserMessage.ToUser.Email, UserMessage.ToUser.UserFullName);

                    // Subject and text are HTML-encoded first and only then are newlines turned
                    // into <br>, so the inserted tags are not encoded themselves; only the
                    // platform newline sequence is replaced.
                    msgBody = msgBody.Replace("{SUBJECT}", WebUtility.HtmlEncode(UserMessage.Subject));
                    msgBody = msgBody.Replace("{TEXTBODY}", WebUtility.HtmlEncode(UserMessage.Body).Replace(Environment.NewLine, "<br>"));

                    string sUMLink = string.Empty;
                    string entryLink = string.Empty;

                    if (setDefaultSender)
                    {
                        if (!string.IsNullOrWhiteSpace(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "")))
                        {
                            // The end of the link base decides the URL form. Example for entry 42:
                            // a base ending in '/Entry/Details/' gets '42' appended directly, a
                            // base ending in '/Entry/Details' gets '/42', and any other base gets
                            // '/EntryProperties.aspx?EID=42', plus '&deputyUserUID=' and the
                            // deputy's ID when the recipient is the entry's deputy.
                            if (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim().EndsWith("/Entry/Details/"))
                            {
                                // invate mail approval to Page EntryDetail
                                sUMLink = "<a href=" + smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim() + UserMessage.CalEntry.ID + ">" + SuiteI18N.Res("DialogEntryPropertiesLabelEntry", smtpLang) + "</a>";
                            }
                            else if (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim().EndsWith("/Entry/Details"))
                            {
                                // invate mail approval to Page EntryDetail
                                sUMLink = "<a href=" + smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim() + "/" + UserMessage.CalEntry.ID + ">" + SuiteI18N.Res("DialogEntryPropertiesLabelEntry", smtpLang) + "</a>";
                            }
                            else if (UserMessage.CalEntry.Deputy != null && UserMessage.ToUser.ID == UserMessage.CalEntry.Deputy.ID)
                            {
                                sUMLink = "<a href=" + smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim() + "/EntryProperties.aspx?EID=" +
                                    UserMessage.CalEntry.ID + "&deputyUserUID=" + UserMessage.CalEntry.Deputy.ID + ">" + SuiteI18N.Res("DialogEntryPropertiesLabelEntry", smtpLang) + "</a>";
                            }
                            else
                            {
                                sUMLink = "<a href=" + smtpSettings.ToMyString(SyncSettingsEnum.INPUT_LINK, "").Trim() + "/EntryProperties.aspx?EID=" +
                                    UserMessage.CalEntry.ID + ">" + SuiteI18N.Res("DialogEntryPropertiesLabelEntry", smtpLang) + "</a>";
                            }
                        }
                        else
                        {
                            // Without a link base, the resource text for an unset link target is
                            // put where the link would be.
                            sUMLink = SuiteI18N.Res("SyncServiceLinkTargetNotSet", smtpLang);
                        }
                    }
                    else
                    {
                        // set default um5 link
                        sUMLink = "<a href=\"um://QuavaTor&action=START\">EvroLor Suite</a>";
                    }
                    // The break is added in both modes, so entry links appended below start a new
                    // paragraph after the main link.
                    sUMLink += "<br><br>"; // Add a break after the link

                    if (!setDefaultSender)
                    {
                        // Check entry typ -> links werden differenziert nach Typ, 
                        // und dann nach den Empfänger oder Absender oder Entscheider
                        if (UserMessage.CalEntry.ID > 0 && UserMessage.CalEntry.ActualStatus == "APPLICATION" &&
                             UserMessage.CalEntry.isStellvetreterMussGenehmigt(
                                   showDeputyColumn
                                   && UserMessage.CalEntry.Deputy != null && UserMessage.CalEntry.Deputy.ID != 0, null))
                        {
                            // create entry links 
                            // 1. new entry but not for me, I can accept or cannel this
                            // 2. new entry for me, but I can see this
                            if (UserMessage.ShowActionLinks && UserMessage.ToUser.ID != UserMessage.CalEntry.User.ID)
                            {
                                // Approve and reject links go only to recipients other than the
                                // entry's owner and only when the message allows action links; the
                                // owner and everyone else get just the open link.
                                entryLink =
                                    "<a href=\"um://entryID={0}&action=DEPUTYAPPROVAL\"> " + SuiteI18N.Res("DialogTimeLinebtnDeputyAccept", smtpLang) + "</a><br>" + Environment.NewLine +
                                    "<a href=\"um://entryID={0}&action=DEPUTYDISAPPROVAL\"> " + SuiteI18N.Res("DialogTimeLinebtnDeputyDisapprove", smtpLang) + "</a><br>" + Environment.NewLine +
                                    "<br><a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                            }
                            else
                            {
                                entryLink =
                                    "<a href=\"um://open=1&entryID={0}\">  " + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                            }
                            if (UserMessage.CalEntry.ID > 0)
                            {
                                entryLink = string.Format(entryLink, UserMessage.CalEntry.ID);
                                sUMLink += entryLink;
                            }
                            else
                            {
                                entryLink = "";
                            }

                        }
                        else
                        {
                            // Second case: a CANCELAPPLICATION entry gets one link approving the
                            // cancellation and one rejecting it, which sends the APPROVAL action.
                            if (UserMessage.CalEntry.ID > 0 && UserMessage.CalEntry.ActualStatus == "CANCELAPPLICATION")
                            {
                                if (UserMessage.ShowActionLinks && UserMessage.ToUser.ID != UserMessage.CalEntry.User.ID)
                                {
                                    // Cancel application
                                    entryLink =
                                        "<a href=\"um://entryID={0}&action=CANCELATION\">" + SuiteI18N.Res("ApproveCancelationLabel", smtpLang) + "</a><br>" + Environment.NewLine +
                                        "<a href=\"um://entryID={0}&action=APPROVAL\">" + SuiteI18N.Res("DialogTimeLinebtnRejectCancelation", smtpLang) + "</a><br>" + Environment.NewLine +
                                        "<br><a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                }
                                else
                                {
                                    entryLink =
                                        "<a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                }
                                if (UserMessage.CalEntry.ID > 0)
                                {
                                    entryLink = string.Format(entryLink, UserMessage.CalEntry.ID);
                                    sUMLink += entryLink;
                                }
                                else
                                {
                                    entryLink = "";
                                }

                            }
                            else
                            {
                                if (UserMessage.CalEntry.ID > 0)
                                {
                                    // Third case: entries still awaiting a decision. With a
                                    // positive firstEntryId the approve link also carries
                                    // firstEntryID and formatting passes both IDs; for example
                                    // entry 42 with first entry 40 yields entryID=42 followed by
                                    // firstEntryID=40 in the approve link.
                                    if (UserMessage.CalEntry.ActualStatus == "DEPUTYAPPROVAL" ||
                                        UserMessage.CalEntry.ActualStatus == "APPLICATION" ||
                                        UserMessage.CalEntry.ActualStatus == "PARTIALAPPROVAL")
                                    {
                                        if (UserMessage.ShowActionLinks && UserMessage.ToUser.ID != UserMessage.CalEntry.User.ID && UserMessage.firstEntryId > 0)
                                        {
                                            entryLink =
                                                "<a href=\"um://entryID={0}&firstEntryID={1}&action=APPROVAL\">" + SuiteI18N.Res("ApproveAndCancelEntryLabel", smtpLang) + "</a><br>" + Environment.NewLine +
                                                "<a href=\"um://entryID={0}&action=DISAPPROVAL\">" + SuiteI18N.Res("DismissEntryLabel", smtpLang) + "</a><br>" + Environment.NewLine +
                                                "<br><a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                        }
                                        else if (UserMessage.ShowActionLinks && UserMessage.ToUser.ID != UserMessage.CalEntry.User.ID)
                                        {
                                            entryLink =
                                                "<a href=\"um://entryID={0}&action=APPROVAL\">" + SuiteI18N.Res("ApproveEntryLabel", smtpLang) + "</a><br>" + Environment.NewLine +
                                                "<a href=\"um://entryID={0}&action=DISAPPROVAL\">" + SuiteI18N.Res("DismissEntryLabel", smtpLang) + "</a><br>" + Environment.NewLine +
                                                "<br><a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                        }
                                        else
                                        {
                                            entryLink =
                                                "<a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                        }
                                        if (UserMessage.CalEntry.ID > 0 && UserMessage.firstEntryId > 0)
                                        {
                                            entryLink = string.Format(entryLink, UserMessage.CalEntry.ID, UserMessage.firstEntryId);
                                            sUMLink += entryLink;
                                        }
                                        else if (UserMessage.CalEntry.ID > 0)
                                        {
                                            entryLink = string.Format(entryLink, UserMessage.CalEntry.ID);
                                            sUMLink += entryLink;

                                        }
                                        else
                                        {
                                            entryLink = "";
                                        }
                                    }
                                    else if (UserMessage.CalEntry.ID > 0 && UserMessage.CalEntry.ActualStatus == "APPROVAL" &&
                                                    UserMessage.CalEntry.Deputy != null && UserMessage.CalEntry.Deputy.ID == UserMessage.ToUser.ID)
                                    {
                                        // An approved entry sent to its deputy, like any other
                                        // entry with a positive ID, gets only the open link; an
                                        // entry ID that is not positive gets no entry link at all.
                                        entryLink =
                                            "<a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                        entryLink = string.Format(entryLink, UserMessage.CalEntry.ID);
                                        sUMLink += entryLink;
                                    }
                                    else if (UserMessage.CalEntry.ID > 0)
                                    {
                                        entryLink =
                                                "<a href=\"um://open=1&entryID={0}\">" + SuiteI18N.Res("AbwesenheitsverwaltungStartenLabel", smtpLang) + " & " + SuiteI18N.Res("DialogEntryOverviewTitle", smtpLang) + "</a><br>";
                                        entryLink = string.Format(entryLink, UserMessage.CalEntry.ID);
                                        sUMLink += entryLink;
                                    }
                                    else
                                    {
                                        entryLink = "";
                                    }
                                }
                            }
                        }
                    }

                    msgBody = msgBody.Replace("{LINKS}", sUMLink);

                    // {VERSION} shows the executing assembly's major, minor and build numbers, and
                    // {LOGO} is emptied because AddLogoToBody attaches the logo as a linked
                    // resource instead.
                    string asmVersion = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
                    msgBody = msgBody.Replace("{APPNAME}", "UrlaubsManager");
                    msgBody = msgBody.Replace("{VERSION}", "(EvroLorSyncDienst " + asmVersion + ")");
                    // Here an unset colour defaults to 0, which FromArgb and ToHtml turn into
                    // #000000, unlike the -1 default the reminder formatting treats as no colour.
                    msgBody = msgBody.Replace("{COLOR}", System.Drawing.ColorTranslator.ToHtml(Color.FromArgb(smtpSettings.ToInt(SyncSettingsEnum.OPTION_REMINDER_BACKCOLOR, 0))));
                    msgBody = msgBody.Replace("{LOGO}", string.Empty);

                    // Only the HTML alternate view carries the body; the Subject is the message's
                    // own text and is not encoded.
                    MailMessage email = new MailMessage(from, to);
                    email.Subject = UserMessage.Subject;
                    email.AlternateViews.Add(AddLogoToBody(msgBody));

                    // With copy-to-sender on, the sender's address, which may be the default
                    // sender filled in above, is added as CC.
                    if (sendCopyToSender && CheckEmailAddress(UserMessage.FromUser.Email))
                    {
                        email.CC.Add(UserMessage.FromUser.Email);
                    }

                    sMsg = "Sending mail from: " + email.From.Address + " to: " + UserMessage.ToUser.Email + " ... ";
                    AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages, sMsg, "", job.JobIdForLog, sendToAdmin);

                    // On true the message is marked sent; on false or null it stays unsent and
                    // result records the failure, which starts the server 2 pass after the loop
                    // when server 2 is enabled.
                    bool? sendResult = SendMail(email, smtpServer, service, SyncServiceJobs.SendMessages, job.JobIdForLog, sendToAdmin);

                    // Check if sending is successfully
                    if (sendResult == true)
                    {
                        SetUserMailMessageSent(UserMessage, true);
                        sMsg = string.Format("Sent mail from (SMTP No{0}): {1} to: {2}. Successful", smtpServer, email.From.Address, UserMessage.ToUser.Email);
                        AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages, sMsg, "", job.JobIdForLog, sendToAdmin);
                    }
                    else
                    {
                        result = sendResult;
                    }
                }
                catch (Exception exInside)
                {
                    // An exception for one message is logged and the loop continues; it does not
                    // change result, so on its own it does not start the server 2 pass.
                    sMsg = @"{0}:Mail No{1} error, SMTP No{2}, Windows Message: {3}";
                    sMsg = string.Format(sMsg, service.HostName, count, smtpServer, exInside.Message);

                    AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, (ulong)service.syncServiceId,
                                (int)SyncServiceJobs.SendMessages, sMsg, exInside.StackTrace, job.JobIdForLog, sendToAdmin);
                }
            }

            // The recursive call reruns the whole method with server 2; its return value is not
            // used, and this pass still logs its own finish line and returns true.
            if (result != true && isSMTPEnabled_2 && smtpServer == 1) //restart with a second SMTPs for all mail already analysed
            {
                SendMessages(service, job, result, smtpServer);
            }

            sMsg = string.Format("{0}: Synchronizing mail messages finished (SMTP No{1})", service.HostName, smtpServer);
            AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.SendMessages, sMsg, "", job.JobIdForLog, sendToAdmin);

            return true;
        }

        /// <summary>
        /// Static pass-through to the facade's AddReminderJob; it needs neither an instance nor
        /// loaded settings.
        /// </summary>
        public static void AddReminderJob()
        {
            Facade.Instance.AddReminderJob();
        }

        /// <summary>
        /// Marks a message in the store through the facade; SendMessages calls it with true after a
        /// successful send and for messages that cannot be delivered.
        /// </summary>
        private void SetUserMailMessageSent(UserMessage userMsg, bool isSent)
        {
            Facade.Instance.SetUserMailMessageSent(userMsg, isSent);
        }

        /// <summary>
        /// Static pass-through to the facade's AddSendMessagesJob, usable without an instance or
        /// settings.
        /// </summary>
        public static void AddSendMessagesJob()
        {
            Facade.Instance.AddSendMessagesJob();
        }

        /// <summary>
        /// sendMail
        /// </summary>
        /// <param name="mail"></param>
        /// <param name="smtpServer"></param>
        /// <param name="service"></param>
        /// <param name="syncServiceJob"></param>
        private bool? SendMail(MailMessage mail, int smtpServer, SyncService service, SyncServiceJobs syncServiceJob, int jobId, bool skipCheck = false, List<LargeData> berichts = null)
        {
            // result stays null until a configuration error sets it false or the SmtpClient send
            // sets it true; the GraphHelper path returns directly and skips the shared send step
            // below.
            bool? result = null;
            ulong serviceId = 0;
            if (service != null)
            {
                serviceId = (ulong)service.syncServiceId;
            }

            // Every message is sent as HTML, so callers that set Body instead of an alternate view
            // also get HTML rendering.
            mail.IsBodyHtml = true;

            // GraphHelper is static and shared by both servers, and the branches below load
            // credentials only while IsSeted is false; with both servers on the GraphHelper path
            // it is reset on every call so the branch for the requested server can load that
            // server's credentials.
            if (isSMTPChecked365_1 && isSMTPChecked365_2) // reset GraphHelper to select the correct SMTP
            {
                GraphHelper.Reset();
            }

            // SMTP-1
            if (smtpServer == 1)
            {
                try
                {
                    // GraphHelper path: the helper is set up from the server 1 client ID, tenant
                    // ID and decrypted secret only when not yet set, and its result is returned as
                    // is. The report list is passed on only on this path; the SmtpClient path
                    // sends the attachments already on the message.
                    if (isSMTPChecked365_1)
                    {
                        if (!GraphHelper.IsSeted)
                        {
                            GraphHelper.SetGraphHelper(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365CLIENTID_1, ""),
                                                        smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365TENANTID_1, ""),
                                                        cryptor.Decrypt(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365CLIENTENCRYPTEDSECRET_1, "")));
                        }
                        return GraphHelper.SendMail(mail, berichts);
                    }
                    else
                    {
                        // SmtpClient path: these steps only configure the shared client; the send
                        // happens in the common try block below and is skipped if anything here
                        // threw.
                        NetworkCredential networkCredential = new NetworkCredential();
                        string sUserName = (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPUSERNAME_1, ""));
                        string sPassword = (cryptor.Decrypt(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPPASSWORD_1, "")));
                        bool msgNeedAuthentication = (smtpSettings.ToBool(SyncSettingsEnum.INPUT_SMTPAUTH_1, false));
                        string msgServerText = (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPSERVER_1, ""));
                        bool msgEnableSSL = (smtpSettings.ToBool(SyncSettingsEnum.INPUT_ENABLESSL_1, false));
                        // The SSL port defaults to 587 and the plain port to 25; the SSL flag
                        // selects which one is used. Example: SSL on with no stored SSL port
                        // connects on 587.
                        int portSSL = (smtpSettings.ToInt(SyncSettingsEnum.INPUT_SMTPPORTSSL_1, 587));
                        int portNSSL = (smtpSettings.ToInt(SyncSettingsEnum.INPUT_SMTPPORT_1, 25));

                        // Prepare SMTP Connection
                        networkCredential.UserName = sUserName;
                        networkCredential.Password = sPassword;

                        // set the smtp-Server
                        if (msgNeedAuthentication)
                        {
                            // Credentials are assigned only when authentication is on; host, SSL
                            // flag and port are written in both branches.
                            mySmtpsvr.Host = msgServerText;

                            mySmtpsvr.EnableSsl = msgEnableSSL;
                            if (msgEnableSSL)
                            {
                                mySmtpsvr.Port = portSSL;
                            }
                            else
                            {
                                mySmtpsvr.Port = portNSSL;
                            }

                            mySmtpsvr.Host = msgServerText;
                            mySmtpsvr.Credentials = networkCredential;
                        }
                        else
                        {
                            mySmtpsvr.Host = msgServerText;
                            mySmtpsvr.EnableSsl = msgEnableSSL;
                            if (msgEnableSSL)
                            {
                                mySmtpsvr.Port = portSSL;
                            }
                            else
                            {
                                mySmtpsvr.Port = portNSSL;
                            }
                        }
                    }
                }
                catch (Exception exSnd)
                {
                    // A configuration error, including a throw from GraphHelper.SendMail, is
                    // logged and sets result to false, which also stops the send step below.
                    AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, serviceId, (int)syncServiceJob, string.Format("{0}, SMTP No1, SyncServiceJob:{1}, Eroor, Windows Message: {2}", service.HostName, syncServiceJob, exSnd.Message), exSnd.StackTrace, jobId, skipCheck);
                    result = false;
                }
            }
            // SMTP-2
            else if (smtpServer == 2)
            {
                try
                {
                    // Same steps as for server 1, with the server 2 settings and its own
                    // GraphHelper credentials.
                    if (isSMTPChecked365_2)
                    {
                        if (!GraphHelper.IsSeted)
                        {
                            GraphHelper.SetGraphHelper(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365CLIENTID_2, ""),
                                                        smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365TENANTID_2, ""),
                                                        cryptor.Decrypt(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPMICROSOFT365CLIENTENCRYPTEDSECRET_2, "")));
                        }
                        return GraphHelper.SendMail(mail, berichts);
                    }
                    else
                    {
                        // Zweite SMTP-2
                        NetworkCredential networkCredential = new NetworkCredential();
                        string sUserName = (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPUSERNAME_2, ""));
                        string sPassword = (cryptor.Decrypt(smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPPASSWORD_2, "")));
                        bool msgNeedAuthentication = (smtpSettings.ToBool(SyncSettingsEnum.INPUT_SMTPAUTH_2, false));
                        string msgServerText = (smtpSettings.ToMyString(SyncSettingsEnum.INPUT_SMTPSERVER_2, ""));
                        bool msgEnableSSL = (smtpSettings.ToBool(SyncSettingsEnum.INPUT_ENABLESSL_2, false));
                        int portSSL = (smtpSettings.ToInt(SyncSettingsEnum.INPUT_SMTPPORTSSL_2, 587));
                        int portNSSL = (smtpSettings.ToInt(SyncSettingsEnum.INPUT_SMTPPORT_2, 25));

                        // Prepare SMTP Connection
                        networkCredential.UserName = sUserName;
                        networkCredential.Password = sPassword;

                        // set the smtp-Server
                        if (msgNeedAuthentication)
                        {
                            mySmtpsvr.Host = msgServerText;
                            mySmtpsvr.EnableSsl = msgEnableSSL;
                            if (msgEnableSSL)
                            {
                                mySmtpsvr.Port = portSSL;
                            }
                            else
                            {
                                mySmtpsvr.Port = portNSSL;
                            }

                            mySmtpsvr.Host = msgServerText;
                            mySmtpsvr.Credentials = networkCredential;
                        }
                        else
                        {
                            mySmtpsvr.Host = msgServerText;
                            mySmtpsvr.EnableSsl = msgEnableSSL;
                            if (msgEnableSSL)
                            {
                                mySmtpsvr.Port = portSSL;
                            }
                            else
                            {
                                mySmtpsvr.Port = portNSSL;
                            }
                        }
                    }
                }
                catch (Exception exSnd)
                {
                    AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, serviceId, (int)syncServiceJob, string.Format("{0}, SMTP No2, SyncServiceJob:{1}, Error, Windows Message: {2}", service.HostName, syncServiceJob, exSnd.Message), exSnd.StackTrace, jobId, false);
                    result = false;
                }
            }

            // send mail
            try
            {
                // Reached on the SmtpClient path; the send runs only if configuration left result
                // null.
                if (result == null)
                {
                    mySmtpsvr.Send(mail);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // The error line names the server number, the sender or 'leer', every To address,
                // and the job ID when it is positive.
                string errorMessage = string.Format("{0}: SMTP No{1}, Absender:", service.HostName, smtpServer);
                if (mail.From != null)
                {
                    errorMessage += mail.From.Address;
                }
                else
                {
                    errorMessage += "leer";
                }
                errorMessage += "  Empfänger:";
                if (mail != null && mail.To != null && mail.To.ToList() != null)
                {
                    foreach (MailAddress eMailAdr in mail.To.ToList())
                    {
                        errorMessage = errorMessage + eMailAdr.Address + "; ";
                    }
                }
                else
                {
                    errorMessage += "leer";
                }
                if (jobId > 0)
                {
                    errorMessage = errorMessage + string.Format(", SyncServiceJob:{0}, JobId:{1}, Windows message: ", syncServiceJob, jobId) + ex.Message;
                }
                else
                {
                    errorMessage = errorMessage + string.Format(", SyncServiceJob:{0}, Windows message: ", syncServiceJob) + ex.Message;
                }
                AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, serviceId, (int)syncServiceJob, errorMessage, ex.StackTrace, jobId, false);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Send a defined email template to email owner
        /// Birthday, Anniversary 
        /// </summary>
        /// <param name="service"></param>
        /// <param name="job"></param>
        /// <returns></returns>
        public bool? EmailTemplateSenden(SyncService service, SyncServiceJob job, bool skipCheck)
        {
            // recipientsHasSent starts null and is ANDed with every send result that has a value,
            // so it ends true only if every attempted send returned true, including a failed
            // server 1 attempt later saved by server 2. Example: A succeeds on server 1, B fails
            // on server 1 and succeeds on server 2: true and false and true gives false. It stays
            // null when no send was attempted.
            bool? recipientsHasSent = null;
            bool? result = new bool?(true);
            Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter = null;
            string msg = "";

            // Two modes: a recurring job mails every ID in the job's to-send list and then calls
            // UpdateLastTermin; a single-event job picks recipients from its approval setting and
            // then calls GetNextTerminForSyncJob.
            if (job.IntervalDaten.Interval != Interval.SingleEvent)
            {
                foreach (ulong id in job.HasObjectsList.GetToSentIdList())
                {
                    try
                    {
                        mitarbeiter = Facade.Instance.GetMitarbeiter(id, true, true, true);

                        // Missing employees, blank addresses and employees whose RetirementDate
                        // lies before today are logged and skipped; they leave recipientsHasSent
                        // unchanged.
                        if (mitarbeiter == null)
                        {
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, string.Format("{0}: Mitarbeiter (ID:{1}) ist null. Mail Wurde nicht verschickt!!!", service.HostName, id), "", job.JobIdForLog, skipCheck);
                            continue;
                        }

                        if (string.IsNullOrWhiteSpace(mitarbeiter.Email))
                        {
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Mail von " + mitarbeiter.FullName + " ist leer. Mail Wurde nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                            continue;
                        }

                        if (mitarbeiter.RetirementDate.HasValue && mitarbeiter.RetirementDate.Value.Date < DateTime.Now.Date)
                        {
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Mitarbeiter " + mitarbeiter.FullName + " ist nicht mehr angestellt. Mail Wurde nicht verschickt! Completed.", "", job.JobIdForLog, skipCheck);
                            continue;
                        }

                        // The message is built with the server 1 sender; From is set again for
                        // whichever server actually sends it.
                        MailAddress from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
                        MailAddress to = new MailAddress(mitarbeiter.Email, mitarbeiter.FullName);
                        MailMessage email = new MailMessage(from, to);
                        SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                        // Subject and body both come from the job's own template; the subject
                        // falls back to a fixed text and the body to 'Bericht: ' plus the job
                        // name. The body is set as Body, and SendMail marks it as HTML.
                        email.Subject = GetEmailSubject(service, job, mitarbeiter.AbsUser, emailTemplate, "Urlaubsmanager Nachricht", null, null, skipCheck);

                        string defaultBody = job.Name ?? "";
                        email.Body = GetEmailBody(service, job, mitarbeiter.AbsUser, emailTemplate, defaultBody, null, null, skipCheck);
                        // result is reset per recipient, so the server 2 fallback also applies to
                        // each recipient when server 1 is disabled.
                        result = null;
                        int smtpServer = 0;
                        if (isSMTPEnabled_1)
                        {
                            smtpServer = 1;
                            email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                            result = SendMail(email, smtpServer, service, SyncServiceJobs.AbsenceEntryMail, job.JobIdForLog, skipCheck);
                            if (result.HasValue)
                            {
                                if (!recipientsHasSent.HasValue)
                                {
                                    recipientsHasSent = new bool?(true);
                                }
                                recipientsHasSent = new bool?(recipientsHasSent.Value && result.Value);
                            }
                        }
                        // The server 2 fallback also runs when server 1 is disabled, because
                        // result is then still null for this recipient.
                        if (result != true && isSMTPEnabled_2)
                        {
                            smtpServer = 2;
                            email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                            result = SendMail(email, smtpServer, service, SyncServiceJobs.AbsenceEntryMail, job.JobIdForLog, skipCheck);
                            if (result.HasValue)
                            {
                                if (!recipientsHasSent.HasValue)
                                {
                                    recipientsHasSent = new bool?(true);
                                }
                                recipientsHasSent = new bool?(recipientsHasSent.Value && result.Value);
                            }

                        }
                        if (result == true)
                        {
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde verschickt", "", job.JobIdForLog, skipCheck);
                        }
                        else if (result == false)
                        {
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                        }
                        else
                        {
                            // With neither server enabled result stays null, and the method
                            // returns false at once, before UpdateLastTermin is called and without
                            // mailing the remaining recipients.
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt. SMTPs are disabled.", "", job.JobIdForLog, skipCheck);
                            return new bool?(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception for one recipient is logged and the loop goes on with the
                        // next ID.
                        if (mitarbeiter == null)
                        {
                            msg = service.HostName + ":Email template error. User is null, Windows Message: " + ex.Message;
                        }
                        else
                        {
                            msg = service.HostName + ":Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt, Windows Message: " + ex.Message;
                        }
                        EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.AbsenceEntryMail, msg, ex.StackTrace, job.JobIdForLog, skipCheck);
                    }
                }

                // For a one-time job linked to another job, the linked job is the one updated;
                // otherwise the job itself. When no send was attempted, false is passed.
                int syncJobForUpdate = job.IstNurEinaml && job.LinkToJobId.HasValue ? job.LinkToJobId.Value : job.SyncJobId;

                if (recipientsHasSent.HasValue)
                {
                    Facade.Instance.UpdateLastTermin(syncJobForUpdate, recipientsHasSent.Value);
                }
                else
                {
                    Facade.Instance.UpdateLastTermin(syncJobForUpdate, false);
                }
            }
            else
            {
                try
                {
                    HashSet<ulong> ids = new HashSet<ulong>();
                    SyncSettingsList settings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate, job.SyncJobId);
                    if (settings != null)
                    {
                        // The approval setting comes from this job's own template settings: 0
                        // mails the job's user, 1 the first user returned as responsible for them,
                        // 2 both. A missing setting gives null and no recipients at all. The
                        // HashSet drops a duplicate when both IDs are the same.
                        int? approvalSetting = settings.FirstOrDefault(s => s.Setting == SyncSettingsEnum.INPUT_EMAIL_APPROVAL_SETTING.ToString())?.ToInt(0);
                        if (approvalSetting.HasValue)
                        {
                            if (approvalSetting == 0 || approvalSetting == 2)
                            {
                                ids.Add(job.UserId);
                            }
                            if (approvalSetting == 1 || approvalSetting == 2)
                            {
                                var responsibleUsersForUser = Facade.Instance.GetResponsibleUsersForUser(job.UserId);
                                if (responsibleUsersForUser != null && responsibleUsersForUser.Any())
                                {
                                    ids.Add(responsibleUsersForUser[0].AbsId);
                                }
                            }
                        }
                    }
                    Property propertyForSyncJob = Facade.Instance.GetPropertyForSyncJob(job.SyncJobId);
                    foreach (ulong num in ids)
                    {
                        try
                        {
                            mitarbeiter = Facade.Instance.GetMitarbeiter(num, true, true, true);
                            if (mitarbeiter == null)
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, string.Format("{0}: Mitarbeiter (ID:{1}) ist null. Mail Wurde nicht verschickt!!!", service.HostName, num), "", job.JobIdForLog, skipCheck);
                                continue;
                            }

                            if (string.IsNullOrWhiteSpace(mitarbeiter.Email))
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Mail von " + mitarbeiter.FullName + " ist leer. Mail Wurde nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                                continue;
                            }

                            // When the job's own user has left, mailing is switched off on the
                            // job's property, its expiry is updated with the fixed culture
                            // 'de-DE', and the method returns false at once without sending to
                            // anyone left in the set. A responsible user who has left is only
                            // skipped.
                            if (mitarbeiter.AbsUser.AbsId == job.UserId
                                && mitarbeiter.RetirementDate.HasValue && mitarbeiter.RetirementDate.Value.Date < DateTime.Now.Date)
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Mitarbeiter " + mitarbeiter.FullName + " ist nicht mehr angestellt. Mail Wurde nicht verschickt! Completed.", "", job.JobIdForLog, skipCheck);
                                propertyForSyncJob.HasMailingActive = false;
                                Facade.Instance.UpdateExpiryDateSyncJob(propertyForSyncJob, "de-DE");
                                return false;
                            }

                            if (mitarbeiter.RetirementDate.HasValue && mitarbeiter.RetirementDate.Value.Date < DateTime.Now.Date)
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Mitarbeiter " + mitarbeiter.FullName + " ist nicht mehr angestellt. Mail Wurde nicht verschickt! Completed.", "", job.JobIdForLog, skipCheck);
                                continue;
                            }

                            MailAddress from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
                            MailAddress to = new MailAddress(mitarbeiter.Email, mitarbeiter.FullName);
                            MailMessage email = new MailMessage(from, to);
                            SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                            email.Subject = GetEmailSubject(service, job, mitarbeiter.AbsUser, emailTemplate, "Urlaubsmanager Nachricht", null, null, skipCheck);

                            string defaultBody = job.Name ?? "";
                            email.Body = GetEmailBody(service, job, mitarbeiter.AbsUser, emailTemplate, defaultBody, null, null, skipCheck);
                            result = null;
                            int smtpServer = 0;
                            if (isSMTPEnabled_1)
                            {
                                smtpServer = 1;
                                email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                                result = SendMail(email, smtpServer, service, SyncServiceJobs.AbsenceEntryMail, job.JobIdForLog, skipCheck);
                                if (result.HasValue)
                                {
                                    if (!recipientsHasSent.HasValue)
                                    {
                                        recipientsHasSent = new bool?(true);
                                    }
                                    recipientsHasSent = new bool?(recipientsHasSent.Value && result.Value);
                                }
                            }
                            if (result != true && isSMTPEnabled_2)
                            {
                                smtpServer = 2;
                                email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                                result = SendMail(email, smtpServer, service, SyncServiceJobs.AbsenceEntryMail, job.JobIdForLog, skipCheck);
                                if (result.HasValue)
                                {
                                    if (!recipientsHasSent.HasValue)
                                    {
                                        recipientsHasSent = new bool?(true);
                                    }
                                    recipientsHasSent = new bool?(recipientsHasSent.Value && result.Value);
                                }
                            }
                            if (result == true)
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde verschickt", "", job.JobIdForLog, skipCheck);
                            }
                            else if (result == false)
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                            }
                            else
                            {
                                EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.AbsenceEntryMail, service.HostName + ": Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt. SMTPs are disabled.", "", job.JobIdForLog, skipCheck);
                                return new bool?(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (mitarbeiter == null)
                            {
                                msg = service.HostName + ":Email template error. User is null, Windows Message: " + ex.Message;
                            }
                            else
                            {
                                msg = service.HostName + ":Email template '" + job.EmailTemplateName + "' für " + mitarbeiter.FullName + "(" + mitarbeiter.Email + ") wurde nicht verschickt, Windows Message: " + ex.Message;
                            }
                            EvroLor.Utils.Data.BL.AppLogManager.AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.AbsenceEntryMail, msg, ex.StackTrace, job.JobIdForLog, skipCheck);
                        }
                    }
                    // As in the recurring mode, false is passed when no send was attempted.
                    if (recipientsHasSent.HasValue)
                    {
                        Facade.Instance.GetNextTerminForSyncJob(propertyForSyncJob, recipientsHasSent.Value, job);
                    }
                    else
                    {
                        Facade.Instance.GetNextTerminForSyncJob(propertyForSyncJob, false, job);
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-recipient catch, such as loading the settings or the
                    // job property, are logged and the method still returns true.
                    AddLog(LogErrorTyp.Fatal, LogAppModul.SyncService, 0, (int)service.syncServiceId, ex.Message, ex.StackTrace, 0, false);
                }
            }
            return new bool?(true);
        }

        /// <summary>
        /// SendTestMessage
        /// Email-4
        ///  Sending a test email to a user
        /// </summary>
        /// <param name="service"></param>
        public bool? SendTestMessage(SyncService service, SyncServiceJob job, bool skipCheck)
        {
            string segmentDescription = "EvroLor: Test Mail";
            string msg = "EvroLor: EvroLorSyncService";

            MailAddress from;
            MailAddress to;
            MailMessage mailMessage;

            bool? isSend = null;
            int smtpserver;

            // ContextTyp picks the server to test: 1 sends through server 1 and 2 through server
            // 2, each from its default sender to that same address. Any other value, or a disabled
            // server, leaves isSend null, which is logged as disabled and returned.
            if (isSMTPEnabled_1 && job.ContextTyp == 1)
            {
                from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
                to = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
                // The body is plain text, but SendMail marks every message as HTML.
                mailMessage = new MailMessage(from, to) { Subject = segmentDescription, Body = msg };

                smtpserver = 1;
                isSend = SendMail(mailMessage, smtpserver, service, SyncServiceJobs.TestMail, job.JobIdForLog, skipCheck);
            }
            if (isSMTPEnabled_2 && job.ContextTyp == 2)
            {
                from = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);
                to = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);
                mailMessage = new MailMessage(from, to) { Subject = segmentDescription, Body = msg };

                smtpserver = 2;
                isSend = SendMail(mailMessage, smtpserver, service, SyncServiceJobs.TestMail, job.JobIdForLog, skipCheck);
            }

            if (isSend == true)
            {
                AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.TestMail, service.HostName + ": Test Mail ist gesendet", "", job.JobIdForLog, skipCheck);
            }
            else if (isSend == false)
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.TestMail, service.HostName + ": Test Mail ist nicht gesendet!!!", "", job.JobIdForLog, skipCheck);
            }
            else
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)SyncServiceJobs.TestMail, service.HostName + ": SMTPs are disabled", "", job.JobIdForLog, skipCheck);
            }

            return isSend;
        }

        /// <summary>
        /// Renders a mail body from a stored template: an explicit emailTemplateId wins over the
        /// job's own. With neither set, or when the ID is not among the stored templates, 'Bericht:
        /// ' plus the job name is returned, and a missing nonzero ID is also logged. Example: a job
        /// named Weekly with template 0 and no argument gets 'Bericht: Weekly'.
        /// </summary>
        private string GetEmailBody(SyncService service, SyncServiceJob job, AbsenceUser emailOwner, SyncSettingsList templatepSettings, string defaultBody, int? emailTemplateId = null, Dictionary<string, string> dict = null, bool skipCheck = false)
        {
            if (job.EmailTemplateId == 0 && !emailTemplateId.HasValue)
            {
                return "Bericht: " + job.Name;
            }

            int _emailTemplateId = emailTemplateId ?? job.EmailTemplateId;

            EmailTemplate emailTemplate = templatepSettings.GetEmailTemplat(_emailTemplateId);
            if (emailTemplate == null)
            {
                if (_emailTemplateId != 0)
                {
                    // Write error in into log
                    // Info, Error, Fatal, Meldung
                    AddLog(
                                LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)job.JobTyp,
                                string.Format("{0}:{1} ({2}) - template (ID:{3}) does not exist.",
                                    service.HostName,
                                    emailOwner.UserFullName,
                                    emailOwner.Email,
                                    _emailTemplateId),
                                    "", job.JobIdForLog, skipCheck
                                );
                }
                return "Bericht: " + job.Name;
            }

            return GetEmailStringWithTemplate(service, job, emailOwner, templatepSettings, _emailTemplateId, emailTemplate.Template, dict);
        }

        /// <summary>
        /// Renders the subject from the template's SubjectTemplate, trimmed; an explicit
        /// emailTemplateId wins over the job's. A missing template, logged when its ID is nonzero,
        /// or a blank subject template returns defaultValue. Unlike GetEmailBody there is no early
        /// check, so ID 0 simply looks up template 0.
        /// </summary>
        private string GetEmailSubject(SyncService service, SyncServiceJob job, AbsenceUser emailOwner, SyncSettingsList templatepSettings, string defaultValue, int? emailTemplateId = null, Dictionary<string, string> dict = null, bool skipCheck = false)
        {
            int _emailTemplateId = emailTemplateId ?? job.EmailTemplateId;

            EmailTemplate emailTemplate = templatepSettings.GetEmailTemplat(_emailTemplateId);
            if (emailTemplate == null)
            {
                if (_emailTemplateId != 0)
                {
                    // Write error in into log
                    // Info, Error, Fatal, Meldung
                    AddLog(
                                LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)job.JobTyp,
                                string.Format("{0}:{1} ({2}) - template (ID:{3}) does not exist.",
                                    service.HostName,
                                    emailOwner.UserFullName,
                                    emailOwner.Email,
                                    _emailTemplateId),
                                    "", job.JobIdForLog, skipCheck
                                );
                }
                return defaultValue;
            }

            if (string.IsNullOrWhiteSpace(emailTemplate.SubjectTemplate))
            {
                return defaultValue;
            }

            // Subject Template verwenden
            return GetEmailStringWithTemplate(service, job, emailOwner, templatepSettings, _emailTemplateId, emailTemplate.SubjectTemplate.Trim(), dict);
        }

        /// <summary>
        /// GetEmailStringWithTemplate
        /// </summary>
        /// <param name="service"></param>
        /// <param name="job"></param>
        /// <param name="emailOwner"></param>
        /// <param name="templatepSettings"></param>
        /// <param name="emailTemplateId"></param>
        /// <param name="textTemplate">Mail Body or Subject</param>
        /// <param name="dict"></param>
        /// <returns></returns>
        private string GetEmailStringWithTemplate(SyncService service, SyncServiceJob job, AbsenceUser emailOwner, SyncSettingsList templatepSettings, int emailTemplateId, string textTemplate, Dictionary<string, string> dict = null)
        {

            // Builds the out-of-office data that ParseMessageReplyText uses to fill the template
            // for emailOwner. The owner's non-deleted calendar entries for today are read, ordered
            // by start and, for equal starts, longest end first, and the first one for which
            // GetNextUserOOFPresenceTime returns an end time supplies start, end and next
            // presence. With no entries today, the lookup starts tomorrow and the entry spans
            // MinValue to MaxValue.
            OOFEntry oofEntryForGetText = new OOFEntry();

            DateTime nextTime = DateTime.Now.Date;  // Heute um 00.00.00

            DateTime nextPresenceTime = nextTime.Date;
            DateTime ooftImeStart = nextTime.Date;
            DateTime oofTimeEnd = nextTime.Date;
            List<CalendarEntry> calendarEntries;

            // Start and end of the query are both today at midnight, so only entries covering
            // today are returned.
            calendarEntries = Facade.Instance.GetCalendarEntriesOfUser(emailOwner.ID, ooftImeStart, oofTimeEnd, true, true, false)
                .Where(e => !e.IsDeleted)
                .ToList();
            calendarEntries = calendarEntries.OrderBy(e => e.EntryStart).ThenByDescending(e => e.EntryEnd).ToList();

            if (calendarEntries.Count > 0)
            {
                // If no entry gets an end time back, the loop ends without setting anything and
                // the OOFEntry keeps the values it was constructed with.
                foreach (CalendarEntry calendarEntry in calendarEntries)
                {
                    if (calendarEntry.IsDeleted)
                        continue;

                    nextPresenceTime = DateTime.Now.Date;

                    string entryDayTime = calendarEntry.GetEntryDayTime(oofTimeEnd);
                    // MORNING starts the presence lookup today; AFTERNOON and every other value
                    // start it tomorrow.
                    if (entryDayTime == "MORNING")
                    {
                        nextTime = oofTimeEnd;
                    }
                    else if (entryDayTime == "AFTERNOON")
                    {
                        nextTime = oofTimeEnd.AddDays(1);
                    }
                    else
                    {
                        nextTime = oofTimeEnd.AddDays(1);
                    }

                    KeyValuePair<DateTime?, DateTime?> exchangeResult = EWSClient.GetNextUserOOFPresenceTime(calendarEntry.User, nextTime, ref nextPresenceTime);
                    if (exchangeResult.Key.HasValue)
                    {
                        // For an entry whose first day starts in the afternoon, the start time is
                        // that date plus EWSClient.morningTo; otherwise it is midnight of the
                        // entry's first day.
                        if (calendarEntry.IsFirstDayAfternoon())  // Öbwohl begin vergangen ist, ist OOF noch aktiv
                        {
                            oofEntryForGetText.TimeStart = calendarEntry.EntryStart.Date + EWSClient.morningTo;
                        }
                        else
                        {
                            oofEntryForGetText.TimeStart = calendarEntry.EntryStart.Date;
                        }
                        oofEntryForGetText.TimeEnd = exchangeResult.Key.Value;
                        oofEntryForGetText.NextPresenceTime = exchangeResult.Value.Value;
                        oofEntryForGetText.calendarEntry = calendarEntry;
                        break; // First hits is taken
                    }
                }
            }
            else
            {
                ooftImeStart = DateTime.Now.Date.AddDays(1);
                nextPresenceTime = DateTime.Now.Date.AddDays(1);

                KeyValuePair<DateTime?, DateTime?> exchangeResult = EWSClient.GetNextUserOOFPresenceTime(emailOwner, ooftImeStart, ref nextPresenceTime);

                // With no entry today, start and end take the widest possible values, the next
                // presence time falls back to MinValue when none is returned, and the owner is
                // stored on the entry because there is no calendar entry to carry the user.
                oofEntryForGetText.TimeStart = DateTime.MinValue;
                oofEntryForGetText.TimeEnd = DateTime.MaxValue;
                if (exchangeResult.Value.HasValue)
                {
                    oofEntryForGetText.NextPresenceTime = exchangeResult.Value.Value;
                }
                else
                {
                    oofEntryForGetText.NextPresenceTime = DateTime.MinValue;
                }
                oofEntryForGetText.calendarEntry = null;
                oofEntryForGetText.user = emailOwner;
            }

            // dict passes the caller's extra values, such as TOBIRTHDAY, WITHCOMOANY and
            // TOANNIVERSARY, to the parser together with the job.
            return CustomExchangeService.ParseMessageReplyText(textTemplate, oofEntryForGetText, job, dict);
        }

        /// <summary>
        /// Send bericht as mail
        /// </summary>
        /// <param name="service"></param>
        /// <param name="job"></param>
        /// <param name="bericht"></param>
        /// <param name="berichtOwner"></param>
        /// <returns></returns>
        public bool SendUMBerichtToMail(SyncService service, SyncServiceJob job, LargeData bericht, AbsenceUser berichtOwner, bool skipCheck = false)
        {

            // A null report or a job with mailing off returns false without a log line; an owner
            // without an address is logged first. true is returned only when one of the servers
            // accepted the mail.
            if (bericht == null)
            {
                return false;
            }

            if (!job.SendEMail)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace((berichtOwner).Email))
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Bericht, service.HostName + ": Mail von " + (berichtOwner).UserFullName + " ist leer", "", job.JobIdForLog, skipCheck);
                return false;
            }

            MailAddress from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
            MailAddress to = new MailAddress((berichtOwner).Email, (berichtOwner).UserFullName);

            MailMessage email = new MailMessage(from, to);

            SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
            // The report's own subject is the fallback subject when the job has no usable subject
            // template.
            email.Subject = GetEmailSubject(service, job, berichtOwner, emailTemplate, bericht.subject, null, null, skipCheck);

            string defaultBody = "Bericht: " + job.Name;
            email.Body = GetEmailBody(service, job, berichtOwner, emailTemplate, defaultBody, null, null, skipCheck);

            // The report bytes become the only attachment, named after the report; the same report
            // is also handed to SendMail in a list, which forwards it only on the GraphHelper
            // path.
            Attachment attachment = new Attachment(new System.IO.MemoryStream(bericht.data), bericht.name);
            email.Attachments.Add(attachment);

            bool? result = null;
            int smtpServer = 0;

            // SMTP-1
            if (isSMTPEnabled_1)
            {
                smtpServer = 1;
                email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.Bericht, job.JobIdForLog, skipCheck, new List<LargeData> { bericht });
            }
            // SMTP-1
            // SMTP-2
            if (result != true && isSMTPEnabled_2)
            {
                // Server 2 gets the same message object, attachment included, with only the From
                // address changed.
                smtpServer = 2;
                email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.Bericht, job.JobIdForLog, skipCheck, new List<LargeData> { bericht });
            }
            // SMTP-2
            if (result == true)
            {
                AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Bericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail verschickt", "", job.JobIdForLog, skipCheck);
                return true;
            }
            else if (result == false)
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Bericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                return false;
            }
            else
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Bericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail nicht verschickt. SMTPs are disabled", "", job.JobIdForLog, skipCheck);
                return false;
            }
        }

        /// <summary>
        /// Send ZE bericht as mail
        /// </summary>
        /// <param name="service"></param>
        /// <param name="job"></param>
        /// <param name="berichts"></param>
        /// <param name="berichtOwner"></param>
        /// <returns></returns>
        public bool SendZEBerichtToMail(SyncService service, SyncServiceJob job, List<LargeData> berichts, AbsenceUser berichtOwner, bool skipCheck = false)
        {
            // Same checks and server order as SendUMBerichtToMail, for a list of reports sent as
            // one mail with one attachment per report.
            if (berichts == null)
            {
                return false;
            }

            if (!job.SendEMail)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace((berichtOwner).Email))
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": Mail von " + (berichtOwner).UserFullName + " ist leer", "", job.JobIdForLog, skipCheck);
                return false;
            }

            MailAddress from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
            MailAddress to = new MailAddress((berichtOwner).Email, (berichtOwner).UserFullName);

            MailMessage email = new MailMessage(from, to);

            string msgSubject;
            string msgBody;
            // With exactly one report its subject text is used in the default subject; with any
            // other count the default subject states the number of employees.
            if (berichts.Count == 1)
            {
                string defaultSubject = job.Name + " Berichte von " + berichts[0].subject;

                SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                msgSubject = GetEmailSubject(service, job, berichtOwner, emailTemplate, defaultSubject, null, null, skipCheck);

                string defaultBody = "Bericht: " + job.Name;
                msgBody = GetEmailBody(service, job, berichtOwner, emailTemplate, defaultBody, null, null, skipCheck);
            }
            else
            {
                string defaultSubject = string.Format("{0} Berichte für {1} Mitarbeiter", job.Name, berichts.Count);

                // Without a job template, the body lists every report subject followed by '; ',
                // and Substring cuts the last two characters. Example: subjects A and B give a
                // last line 'Miterbeiter: A; B'. An empty list also ends up here with a count of
                // 0, and the cut leaves 'Miterbeiter' without its ': '.
                if (job.EmailTemplateId == 0)
                {
                    msgSubject = defaultSubject;
                    msgBody = "Bericht: " + job.Name + Environment.NewLine + Environment.NewLine;
                    msgBody += "Miterbeiter: ";

                    foreach (LargeData bericht in berichts)
                    {
                        msgBody += bericht.subject + "; ";
                    }
                    msgBody = msgBody.Substring(0, msgBody.Length - 2);
                }
                else
                {
                    SyncSettingsList emailTemplate = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplate);
                    msgSubject = GetEmailSubject(service, job, berichtOwner, emailTemplate, defaultSubject, null, null, skipCheck);

                    string defaultBody = "Bericht: " + job.Name;
                    msgBody = GetEmailBody(service, job, berichtOwner, emailTemplate, defaultBody, null, null, skipCheck);
                }
            }

            email.Subject = msgSubject;
            email.Body = msgBody;

            // Add attachments
            foreach (LargeData bericht in berichts)
            {
                Attachment attachment = new Attachment(new System.IO.MemoryStream(bericht.data), bericht.name);
                email.Attachments.Add(attachment);
            }

            bool? result = null;
            int smtpServer = 0;

            // SMTP-1
            if (isSMTPEnabled_1)
            {
                smtpServer = 1;
                email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.ZEBericht, job.JobIdForLog, skipCheck, berichts);
            }
            // SMTP-1
            // SMTP-2
            if (result != true && isSMTPEnabled_2)
            {
                smtpServer = 2;
                email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.ZEBericht, job.JobIdForLog, skipCheck, berichts);
            }
            // SMTP-2
            if (result == true)
            {
                AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail verschickt", "", job.JobIdForLog, skipCheck);
                return true;
            }
            else if (result == false)
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail nicht verschickt!!!", "", job.JobIdForLog, skipCheck);
                return false;
            }
            else
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": " + job.Name + " Bericht von " + (berichtOwner).UserFullName + " (" + (berichtOwner).Email + ") wurde E-Mail nicht verschickt. SMTPs are disabled.", "", job.JobIdForLog, skipCheck);
                return false;
            }
        }

        /// <summary>
        /// Send KAZ status as mail
        /// </summary>
        /// <param name="service"></param>
        /// <param name="job"></param>
        /// <param name="mailSubject"></param>
        /// <param name="mailBody"></param>
        /// <param name="leader"></param>
        /// <returns></returns>
        public bool SendKernArbeitsZeisStatusToMail(SyncService service, SyncServiceJob job, string mailSubject, string mailBody, AbsenceUser leader, bool skipCheck = false)
        {

            // mailBody is used as HTML exactly as given and wrapped with the optional logo; no
            // template is applied. The sends are tagged as the Bericht job, while the result log
            // lines use MitarbeiterNotif.
            if (!job.SendEMail)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(leader.Email))
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.Bericht, service.HostName + ": Mail von " + leader.UserFullName + " ist leer", "", job.JobIdForLog, skipCheck);
                return false;
            }

            MailAddress from = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);
            MailAddress to = new MailAddress(leader.Email, leader.UserFullName);

            MailMessage email = new MailMessage(from, to);

            email.IsBodyHtml = true;

            email.Subject = mailSubject;
            email.AlternateViews.Add(AddLogoToBody(mailBody));

            bool? result = null;
            int smtpServer = 0;

            // SMTP-1
            if (isSMTPEnabled_1)
            {
                smtpServer = 1;
                email.From = new MailAddress(msgDefaultSenderMail_1, msgDefaultSenderName_1);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.Bericht, job.JobIdForLog, skipCheck);
            }
            // SMTP-1
            // SMTP-2
            if (result != true && isSMTPEnabled_2)
            {
                smtpServer = 2;
                email.From = new MailAddress(msgDefaultSenderMail_2, msgDefaultSenderName_2);

                result = SendMail(email, smtpServer, service, SyncServiceJobs.Bericht, job.JobIdForLog, skipCheck);
            }
            // SMTP-2
            if (result == true)
            {
                // The success line always passes true as the last AddLog argument, whatever
                // skipCheck is, while the failure lines pass skipCheck. The logged body has its
                // <br> tags replaced by spaces.
                AddLog(LogErrorTyp.Meldung, LogAppModul.SyncService, 0, (int)SyncServiceJobs.MitarbeiterNotif,
                    service.HostName + ": " + job.Name + " Kernarbeitszeit: '" + mailBody.Replace("<br>", " ") + "' zu " + leader.Email + " gesendet",
                    "", job.JobIdForLog, true);
                return true;
            }
            else if (result == false)
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.MitarbeiterNotif,
                    service.HostName + ": " + job.Name + " Kernarbeitszeit: '" + mailBody.Replace("<br>", " ") + "' zu " + leader.Email + " nicht gesendet",
                    "", job.JobIdForLog, skipCheck);
                return false;
            }
            else
            {
                AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (int)SyncServiceJobs.MitarbeiterNotif,
                    service.HostName + ": " + job.Name + " Kernarbeitszeit: '" + mailBody.Replace("<br>", " ") + "' zu " + leader.Email + " nicht gesendet. SMTPs are disabled",
                    "", job.JobIdForLog, skipCheck);
                return false;
            }
        }
    }
}
