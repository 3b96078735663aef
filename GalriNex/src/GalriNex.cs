/*
 * Defines a JSON token model, an OAuth helper that caches a client-credentials access token and
 * fetches a new one once it expires, an absence entry that resolves its user and deputy, and a
 * timer loop for the sync service. Each ServiceCycler tick loads this host's sync service record,
 * or creates and saves one. It logs changes of the record's activity and starts jobs when the
 * activity is Start. It then restarts the timer unless StopTimer has run. SetServicePath registers
 * the mail, calendar and monitoring jobs through static client methods.
 */
using EvroLor.Utils.SyncService;
using Evrolor.Common;
using QuavaTor.Businnes;
using System;

namespace GalriNex
{
    /// <summary>
    /// Maps the token response fields by their JSON names; ExpiresIn is a lifetime in seconds, from
    /// which GetToken computes tokenExpiration.
    /// </summary>
    public class Token
    {
        [Newtonsoft.Json.JsonProperty("token_type")]
        public string TokenType { get; set; }
        [Newtonsoft.Json.JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [Newtonsoft.Json.JsonProperty("ext_expires_in")]
        public int ExtExpiresIn { get; set; }
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }



    /// <summary>
    /// Keeps the credentials, the cached token and its expiry together, so one instance serves
    /// repeated token requests.
    /// </summary>
    public class OAuth
    {
        public Token token;
        static public string baseAddress = "https://outlook.office365.com/";
        static public string grant_type = "client_credentials";
        /// <summary>
        /// Starts at MinValue, so IsTokenValid reports false until a token has been fetched.
        /// </summary>
        public DateTime tokenExpiration = DateTime.MinValue;
        public string client_id = "<client-id>";
        public string client_secret = "<client-secret>";
        public string tenant_id = "<tenant-id>";


        public DateTime getTokenExpiration()
        {
            return tokenExpiration;
        }


        /// <summary>
        /// Compares against local time with a strict greater-than, so a token whose expiry equals
        /// now counts as invalid, matching the &gt;= refresh test in GetToken.
        /// </summary>
        public bool IsTokenValid()
        {
            if (tokenExpiration > DateTime.Now)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the cached token only when the id or the secret actually changes, so repeated
        /// calls with the same values keep the current token; the next GetToken then fetches a new
        /// one because token is null.
        /// </summary>
        public void SetLoginData(string clientId, string pass)
        {
            if (clientId != client_id || pass != client_secret)
            {
                client_id = clientId;
                client_secret = pass;
                token = null;
            }
        }

        /// <summary>
        /// Fetches a token when none is cached, then fetches again if the expiry has passed. For
        /// example, a token with ExpiresIn 3600 received at 10:00:00 is reused until 11:00:00. A
        /// failed fetch returns null and leaves token null, so the next call tries again.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetToken(EvroLor.Utils.SyncService.SyncServiceJob job)
        {
            if (token == null)
            {
                token = await GetElibilityToken(job);
                if (token == null)
                {
                    return null;
                }
                // Expiry is counted from when the response arrived, not from when the request was
                // sent.
                tokenExpiration = DateTime.Now.AddSeconds(token.ExpiresIn);
            }
            if (DateTime.Now >= tokenExpiration)
            {
                token = await GetElibilityToken(job);
                if (token == null)
                {
                    return null;
                }
                tokenExpiration = DateTime.Now.AddSeconds(token.ExpiresIn);
            }

            return token.AccessToken;
        }



        /// <summary>
        /// Logs with the job type and returns null without any request when either credential is
        /// blank or whitespace. Otherwise it posts grant_type, client_id and client_secret as
        /// form-encoded content to baseAddress and deserializes the response body into a Token.
        /// </summary>
        private async System.Threading.Tasks.Task<Token> GetElibilityToken(EvroLor.Utils.SyncService.SyncServiceJob job)
        {
            if (string.IsNullOrWhiteSpace(client_id) || string.IsNullOrWhiteSpace(client_secret))
            {
                EvroLor.Utils.Data.BL.AppLogManager.AddLog(EvroLor.Utils.LogErrorTyp.Err, EvroLor.Utils.LogAppModul.SyncServiceCmd, 0, (int)job.JobTyp, "'client_id' or 'client_secret' is empry");
                return null;
            }
            // A new handler and client are created per call and disposed when the method returns.
            using (var httpClientHandler = new System.Net.Http.HttpClientHandler())
            {
                using (var client = new System.Net.Http.HttpClient(httpClientHandler))   
                { 
                    var requestContent = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "grant_type", grant_type},
                        { "client_id", client_id },
                        { "client_secret", client_secret }
                    };
                    var response = await client.PostAsync(baseAddress, new System.Net.Http.FormUrlEncodedContent(requestContent));
                    var json = await response.Content.ReadAsStringAsync();
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(json);
                }
            }
        }


        /// <summary>
        /// Acquires an app-only token through MSAL for the configured tenant and returns the raw
        /// access token string. The result is not stored in token or tokenExpiration. MSAL and
        /// other exceptions are written to the console and yield null.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetElibilityToken_Test(EvroLor.Utils.SyncService.SyncServiceJob job)
        {
            if (string.IsNullOrWhiteSpace(client_id) || string.IsNullOrWhiteSpace(client_secret))
            {
                EvroLor.Utils.Data.BL.AppLogManager.AddLog(EvroLor.Utils.LogErrorTyp.Err, EvroLor.Utils.LogAppModul.SyncServiceCmd, 0, (int)job.JobTyp, "'client_id' or 'client_secret' is empry");
                return null;
            }

            var app = Microsoft.Identity.Client.ConfidentialClientApplicationBuilder.Create(client_id)
                .WithClientSecret(client_secret)
                .WithTenantId(tenant_id)
                .Build();
            // The .default scope asks for the application permissions already granted to this
            // client for the Exchange Online resource.
            string[] Scopes = new string[] { "https://outlook.office365.com/.default" };

            try
            {
                var authResult = await app.AcquireTokenForClient(Scopes).ExecuteAsync(); 
                return authResult.AccessToken;
                                
            }
            catch (Microsoft.Identity.Client.MsalException challenge)
            {
                // MSAL failures are handled here; any other exception falls through to the general
                // handler below.
                Console.WriteLine(string.Format("Error acquiring access token: {0}", challenge));
                return null;
            }
            catch (Exception exc)
            {
                Console.WriteLine(string.Format("Error: {0}", exc));
                return null;
            }

        }




        /// <summary>
        /// Gets an app-only token without a tenant id, then uses it against EWS, impersonating a
        /// fixed mailbox, and prints the names of folders under the message root. It returns the
        /// token, or null if acquisition failed.
        /// </summary>
        public async System.Threading.Tasks.Task<string> test()
        {
            var app = Microsoft.Identity.Client.ConfidentialClientApplicationBuilder.Create(client_id)
              .WithClientSecret(client_secret)
              .Build();
            string[] Scopes = new string[] { "https://outlook.office365.com/.default" };

            // Declared outside the try so that a token already acquired is still returned when the
            // EWS call throws.
            Microsoft.Identity.Client.AuthenticationResult authResult = null;
            try
            {
                authResult = await app.AcquireTokenForClient(Scopes).ExecuteAsync();

                var ewsClient = new Microsoft.Exchange.WebServices.Data.ExchangeService
                {
                    Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx"),
                    Credentials = new Microsoft.Exchange.WebServices.Data.OAuthCredentials(authResult.AccessToken),
                    ImpersonatedUserId = new Microsoft.Exchange.WebServices.Data.ImpersonatedUserId(Microsoft.Exchange.WebServices.Data.ConnectingIdType.SmtpAddress,
                                                                                                    "mailbox.user@tenant.example"),
                    HttpHeaders = { { "X-AnchorMailbox", "mailbox.user@tenant.example" } }
                };

                // FolderView(10) limits the result to at most ten folders.
                var folder = ewsClient.FindFolders(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.MsgFolderRoot, new Microsoft.Exchange.WebServices.Data.FolderView(10));

                foreach (var item in folder)
                {
                    Console.WriteLine("Folder: " + item.DisplayName);
                }


            }
            catch (Microsoft.Identity.Client.MsalException challenge)
            {

                Console.WriteLine(string.Format("Error acquiring access token: {0}", challenge));
            }
            catch (Exception exc)
            {
                Console.WriteLine(string.Format("Error: {0}", exc));
            }



            return authResult?.AccessToken;
        }


    }


    /// <summary>
    /// Describes an absence window; the person comes either from a linked calendar entry or from a
    /// directly set user.
    /// </summary>
    public class OOFEntry
    {
        public DateTime TimeStart { get; set; }
        public DateTime TimeEnd { get; set; }
        public DateTime NextPresenceTime { get; set; }

        public EvroLor.Utils.CalendarEntry calendarEntry { get; set; }

        public EvroLor.Utils.AbsenceUser user { get; set; }

        /// <summary>
        /// The calendar entry wins over the user property; with neither set, null is returned.
        /// </summary>
        public EvroLor.Utils.AbsenceUser GetUser()
        {
            if (calendarEntry != null)
                return calendarEntry.User;

            if (user != null)
                return user;

            return null;
        }

        /// <summary>
        /// A deputy is known only through a calendar entry, so entries built from a user alone
        /// return null.
        /// </summary>
        public EvroLor.Utils.AbsenceUser GetDeputy()
        {
            if (calendarEntry != null)
                return calendarEntry.Deputy;

            return null;
        }

    }

    public class RecipientModel
    {
        public EmailAddressModel EmailAddress { get; set; }
    }

    public class ServiceCycler
    {

        public static Evrolor.Zeiterfassung.Data.LoginInfo loginInfo;

        private System.Timers.Timer cycleTimer;
        private string servicePath;
        /// <summary>
        /// True until the first pass finishes without an exception, so the activity is logged once
        /// at startup.
        /// </summary>
        private bool isStart = true;
        /// <summary>
        /// Last logged activity, compared on each tick to detect a change.
        /// </summary>
        private SyncServiceActivity actueleActivity;
        /// <summary>
        /// Volatile because StopTimer and the timer thread read and write it from different
        /// threads.
        /// </summary>
        private volatile bool isStopped;
        private readonly object timerLock = new object();


        public ServiceCycler()
        {
            // The interval is read from JobManager.CycleTime; the timer runs only after
            // StartTimer's first pass restarts it.
            cycleTimer = new System.Timers.Timer(JobManager.CycleTime.TotalMilliseconds);
            cycleTimer.Elapsed += CycleTimer_Elapsed;
        }

        public ServiceCycler(TimeSpan cycleTime)
        {
            // Writes the given span into JobManager.CycleTime before the timer reads its interval
            // from there.
            JobManager.CycleTime = cycleTime;
            cycleTimer = new System.Timers.Timer(JobManager.CycleTime.TotalMilliseconds);
            cycleTimer.Elapsed += CycleTimer_Elapsed;
        }

        private void CycleTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping here keeps ticks from overlapping while a pass runs; the timer is restarted
            // at the end.
            if (cycleTimer.Enabled)
                cycleTimer.Stop();

            // Holds a letter for the last step reached, so the exception log shows where a pass
            // failed.
            string tracer = "";

            try
            {
                tracer = "a";
                var syncService = Facade.Instance.GetMySyncService();
                // With no record for this host, one is created with host name, IP, version and
                // status OK, and saved.
                if (syncService == null)
                {
                    syncService = new SyncService();
                    tracer = "b";
                    syncService.HostName = LocalSystemUtil.GetLocalHostName();
                    tracer = "c";
                    syncService.IP = LocalSystemUtil.GetLocalIPAddress();
                    tracer = "d";
                    syncService.Version = VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
                    tracer = "e";
                    syncService.Status = SyncSerciceStatus.OK;

                    Facade.Instance.UpdateSyncService(syncService);
                }

                //Log schreiben
                if (isStart)
                {
                    actueleActivity = syncService.Activity;
                    EvroLor.Utils.Data.BL.AppLogManager.AddLog(EvroLor.Utils.LogErrorTyp.Err, EvroLor.Utils.LogAppModul.SyncServiceCmd, 0, 100, syncService.HostName + ": SyncServis ist " + syncService.Activity.ToString());
                }
                else if (syncService.Activity != actueleActivity)
                {
                    actueleActivity = syncService.Activity;
                    EvroLor.Utils.Data.BL.AppLogManager.AddLog(EvroLor.Utils.LogErrorTyp.Err, EvroLor.Utils.LogAppModul.SyncServiceCmd, 0, 100, syncService.HostName + ": SyncServis ist "  + syncService.Activity.ToString());
                }
                


                // Only the Start activity hands the service to JobManager; other activities just
                // pass the tick.
                if (syncService.Activity == SyncServiceActivity.Start)
                {
                    tracer = "f";
                    JobManager.StartJob(syncService);
                }
                // Reached only without an exception, so after a failed first pass the next tick
                // logs again as a start.
                isStart = false;
            }
            catch (Exception exc)
            {
                // The exception is logged and swallowed, so the cycle continues on the next tick.
                EvroLor.Utils.Data.BL.AppLogManager.AddLog(EvroLor.Utils.LogErrorTyp.Exception, EvroLor.Utils.LogAppModul.SyncServiceCmd, 0, 100, "Error, trace " + tracer + ", Windows message: " + exc.Message, exc.StackTrace);
            }

            System.GC.Collect();
            // Checking isStopped under the same lock as StopTimer means a stop between the pass
            // and the restart is never lost.
            lock (timerLock)
            {
                if (!isStopped)
                    cycleTimer.Start();
            }
        }

        /// <summary>
        /// Runs the first pass synchronously on the caller's thread; the timer starts only when
        /// that pass ends.
        /// </summary>
        public void StartTimer()
        {
            isStopped = false;
            CycleTimer_Elapsed(null, null);
        }

        /// <summary>
        /// A pass already running finishes but does not restart the timer.
        /// </summary>
        public void StopTimer()
        {
            lock (timerLock)
            {
                isStopped = true;
                cycleTimer.Stop();
            }
        }

        /// <summary>
        /// Stores the path, then registers jobs in order: mailer, calendar synchronizer,
        /// monitoring, birthday tool.
        /// </summary>
        public void SetServicePath(string value)
        {
            servicePath = value;

            LoadSMTPMailer();
            LoadCalendarEntrySynchronizer();

            LoadMonitoring();
            LoadBirthdayTool();
        }



        private void LoadBirthdayTool()
        {
        }

        /// <summary>
        /// Adds the reminder job and the finger delete-records and reboot jobs through static
        /// client methods.
        /// </summary>
        private void LoadMonitoring()
        {
            SMTPClient.AddReminderJob();
            FingerClient.AddFingerDeleteRecordsJob();
            FingerClient.AddFingerRebootJob();
        }

        /// <summary>
        /// Adds the out-of-office day job through the static EWS client.
        /// </summary>
        private void LoadCalendarEntrySynchronizer()
        {
            EWSClient.AddOutOfOfficeDayJob();
        }

        private void LoadSMTPMailer()
        {
        }
    }
}
