using System;

namespace EvroLor.Utils.ChangeLog
{
    /// <summary>
    /// One entry of the change log (table LogChange): what was changed (type, sub type, property,
    /// the object's ID in ContextId and further details in Parameters), from which value to which,
    /// by whom, when and from which machine.
    /// </summary>
    public class ChangeLog
    {
        public int logId { get; set; }

        public ChangeLogApp App { get; set; }

        public ChangeLogTyp Typ { get; set; }

        public ChangeLogSubTyp SubTyp { get; set; }

        public ChangeLogProperty Property { get; set; }

        public ulong? ContextId { get; set; }

        public string Parameters { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }

        public ulong ChangedUserId { get; set; }

        public DateTimeOffset ChangedTime { get; set; }

        public string ChangedAdress { get; set; }

        public string Comment { get; set; }

        public ChangeLog()
        {
        }

        /// <summary>
        /// A change made now by changedUserId on the machine changedAdress.
        /// </summary>
        public ChangeLog(ChangeLogTyp typ, ChangeLogProperty property, object newValue, ulong changedUserId, string changedAdress, string parameters,
            ChangeLogSubTyp subTyp = ChangeLogSubTyp.Undefiniert, ulong? contextId = null, ChangeLogApp app = ChangeLogApp.ZE, string comment = null)
        {
            Typ = typ;
            Property = property;
            NewValue = newValue;
            ChangedUserId = changedUserId;
            ChangedAdress = changedAdress;
            Parameters = parameters;
            SubTyp = subTyp;
            ContextId = contextId;
            App = app;
            Comment = comment;
            ChangedTime = DateTimeOffset.Now;
        }
    }
}
