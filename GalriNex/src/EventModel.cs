using Microsoft.Graph;
using System.Collections.Generic;

namespace GalriNex
{
    /// <summary>
    /// A calendar event as the Graph REST calls of GraphHelper send and read it.
    /// </summary>
    public class EventModel
    {
        public string Id { get; set; }
        public string Subject { get; set; }
        public string Sensitivity { get; set; }
        public string ShowAs { get; set; }
        public List<string> Categories { get; set; }
        public bool IsReminderOn { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public bool IsAllDay { get; set; }
        public DateTimeTimeZone Start { get; set; }
        public DateTimeTimeZone End { get; set; }
        public ItemtBodyModel Body { get; set; }
        public List<SingleValueExtended> SingleValueExtendedProperties { get; set; }
    }

    public class ItemtBodyModel
    {
        public string ContentType { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// The two extended properties that tag an event: its ident "&lt;EventTyp&gt;_&lt;entryId&gt;"
    /// and its EventTyp, under the property ids GraphHelper filters on.
    /// </summary>
    public class SingleValueExtended
    {
        public SingleValueExtended()
        {
        }

        public SingleValueExtended(GraphHelper.EventTyp eventTyp, ulong entryId)
        {
            Id = "String {66f5a359-4659-4830-9070-00047ec6ac6e} Name EventIdent";
            Value = $"{eventTyp.ToString()}_{entryId.ToString()}";
        }

        public SingleValueExtended(GraphHelper.EventTyp eventTyp)
        {
            Id = "String {88f5a359-4660-4810-8070-00046ec6ac6e} Name EventTyp";
            Value = eventTyp.ToString();
        }

        public string Id { get; set; }
        public string Value { get; set; }
    }
}
