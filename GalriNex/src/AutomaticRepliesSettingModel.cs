/*
 * Plain container for automatic-reply settings; the scheduled window uses Graph DateTimeTimeZone
 * values, while audience and status are free strings.
 */
using Microsoft.Graph;
using System;

namespace GalriNex
{
    public class AutomaticRepliesSettingModel
    {
        public string ExternalAudience { get; set; }
        public DateTimeTimeZone ScheduledEndDateTime { get; set; }
        public DateTimeTimeZone ScheduledStartDateTime { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Both reply messages start empty rather than null.
        /// </summary>
        public String ExternalReplyMessage { get; set; } = "";
        public string InternalReplyMessage { get; set; } = "";
    }
}
