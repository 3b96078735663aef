// Stand-in for the EWS Managed API: a mailbox's out-of-office settings, as kept in the mailbox store.
using System;
using Microsoft.Exchange.WebServices.Data.Store;

namespace Microsoft.Exchange.WebServices.Data
{
    public class TimeWindow
    {
        public TimeWindow(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Unlike EWS, this OofReply has no implicit conversion from a string, so set Message.
    /// </summary>
    public class OofReply
    {
        public string Message { get; set; }
    }

    public class OofSettings
    {
        public OofState State { get; set; }
        public TimeWindow Duration { get; set; }
        public OofReply InternalReply { get; set; }
        public OofReply ExternalReply { get; set; }
        public OofExternalAudience ExternalAudience { get; set; }

        internal static OofSettings FromStore(StoreOof oof)
        {
            return new OofSettings
            {
                State = oof.State,
                Duration = oof.Start.HasValue && oof.End.HasValue ? new TimeWindow(oof.Start.Value, oof.End.Value) : null,
                InternalReply = new OofReply { Message = oof.InternalReply },
                ExternalReply = new OofReply { Message = oof.ExternalReply },
                ExternalAudience = oof.ExternalAudience
            };
        }

        internal StoreOof ToStore()
        {
            return new StoreOof
            {
                State = State,
                Start = Duration?.StartTime,
                End = Duration?.EndTime,
                InternalReply = InternalReply?.Message ?? "",
                ExternalReply = ExternalReply?.Message ?? "",
                ExternalAudience = ExternalAudience
            };
        }
    }
}
