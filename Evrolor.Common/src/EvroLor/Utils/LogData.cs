using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// One entry of the application log (table AppLog), as AppLogManager reads it back.
    /// </summary>
    public class LogData
    {
        public long LogdId { get; set; }

        public DateTimeOffset LogTime { get; set; }

        public LogErrorTyp ErrorTyp { get; set; }

        public LogAppModul AppModul { get; set; }

        public ulong SyncServiceId { get; set; }

        /// <summary>
        /// What the entry is about: a SyncServiceJobs value for the jobs of the sync service, 100
        /// for the service as a whole, 0 for entries of the programs.
        /// </summary>
        public int KontextTyp { get; set; }

        public int JobId { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }

        public bool SkipCheck { get; set; }

        public ulong UserId { get; set; }

        public string UserName { get; set; }

        public string HostName { get; set; }

        /// <summary>
        /// Whether the entry passes the filters of the log view.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Whether the log view shows the details (the stack trace) under each message.
        /// </summary>
        public static bool WithTrace { get; set; }

        /// <summary>
        /// The message as the log view shows it: with its details below when WithTrace is set.
        /// </summary>
        public string MessageSyncShow
        {
            get
            {
                if (WithTrace && !string.IsNullOrWhiteSpace(Details))
                {
                    return Message + Environment.NewLine + Details;
                }
                return Message;
            }
        }
    }
}
