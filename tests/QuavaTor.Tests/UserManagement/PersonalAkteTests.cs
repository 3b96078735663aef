using System.Linq;
using Evrolor.Common.PersonalAkte;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class PersonalAkteTests
    {
        private readonly DatabaseFixture db;

        public PersonalAkteTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void ANewDocumentPropertyKeepsItsDataType()
        {
            // As WndGlobaleEinstellungenPP: the properties loaded, one added in WndDocPropertyAdd,
            // saved, and read again.
            Facade.Instance.LoadProperties();
            new Property(0, SystemDocTyp.None, "Ablaufdatum", PropertyDataTyp.Date, "");
            Facade.Instance.SaveGlobalSicherEinstellungen();

            Facade.Instance.LoadProperties();
            Assert.Equal(PropertyDataTyp.Date, Property.AllPropertys.Single(p => p.Name == "Ablaufdatum").DataTyp);
            Assert.Equal(PropertyDataTyp.List, Property.AllPropertys.Single(p => p.SystemTyp == SystemDocTyp.DocumentTyp).DataTyp);
        }
    }
}
