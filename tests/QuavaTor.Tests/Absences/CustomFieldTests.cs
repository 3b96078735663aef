/*
 * Creates a mandatory list-valued custom field for the SICKNESS entry type through the facade and
 * reads it back by name. The test checks each stored property and the id the save assigned, then
 * deletes the field and checks it no longer appears for that type.
 */
using System.Linq;
using Evrolor.Common;
using EvroLor.AbsenceManagement;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class CustomFieldTests
    {
        private readonly DatabaseFixture db;

        public CustomFieldTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void AFieldMadeInTheFieldDialogIsCreatedReadBackAndDeleted()
        {
            int typeId = Staff.TypeOfClass("SICKNESS").ID;

            // As WndBenutzerdefinierteFeld hands the field over, WndBenutzerdefinierteFelder
            // appends it and saves the list.
            CustomField field = new CustomField
            {
                CalendarEntryTypeID = typeId,
                Name = "Arztbesuch",
                Description = "Welcher Arzt?",
                IsMandatory = true,
                ListOfValues = "Hausarzt\r\nFacharzt",
                UDFClass = "LISTVALUE"
            };
            // SetCustomField is expected to store the field and set neu.ID, which the read-back
            // must match.
            FeldBenutzerdefiniert neu = new FeldBenutzerdefiniert(field, "") { Position = 1 };
            Assert.True(Facade.Instance.SetCustomField(neu));

            FeldBenutzerdefiniert read = Facade.Instance.GetUserDefinedFields(typeId).Single(f => f.Name == "Arztbesuch");
            Assert.Equal(neu.ID, read.ID);
            Assert.Equal("Welcher Arzt?", read.Description);
            Assert.True(read.IsMandatory);
            // The list values are stored one per line, with the CRLF separator kept.
            Assert.Equal("Hausarzt\r\nFacharzt", read.ListOfValues);
            Assert.Equal("LISTVALUE", read.UDFClass);

            Assert.True(Facade.Instance.DeleteCustomFields(read));
            // After deletion the type's fields must hold no field with that id.
            Assert.DoesNotContain(Facade.Instance.GetUserDefinedFields(typeId), f => f.ID == neu.ID);
        }
    }
}
