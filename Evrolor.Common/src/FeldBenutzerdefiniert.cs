using EvroLor.AbsenceManagement;

namespace Evrolor.Common
{
    /// <summary>
    /// A user-defined field of a calendar entry type together with its value in one entry.
    /// </summary>
    public class FeldBenutzerdefiniert : CustomField
    {
        public string Value { get; set; }

        public FeldBenutzerdefiniert(CustomField feld, string value)
        {
            ID = feld.ID;
            Name = feld.Name;
            Position = feld.Position;
            CalendarEntryTypeID = feld.CalendarEntryTypeID;
            Description = feld.Description;
            IsMandatory = feld.IsMandatory;
            ListOfValues = feld.ListOfValues;
            UDFClass = feld.UDFClass;
            Value = value;
        }
    }
}
