/*
 * Tests personnel-file settings through the Facade, whose calls fill and read static lists on
 * Property and SicherGruppe. One test adds a document property to the loaded list and saves it.
 * The other creates a shared security group in the global settings and then has an employee join
 * it. The order of load, edit and save calls matters, because each step works on the static state
 * the previous one left.
 */
using System.Collections.Generic;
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
            // The new Property is not kept in a variable, yet the save and reload find it, so
            // constructing it adds it to the loaded list.
            new Property(0, SystemDocTyp.None, "Ablaufdatum", PropertyDataTyp.Date, "");
            Facade.Instance.SaveGlobalSicherEinstellungen();

            Facade.Instance.LoadProperties();
            Assert.Equal(PropertyDataTyp.Date, Property.AllPropertys.Single(p => p.Name == "Ablaufdatum").DataTyp);
            // The built-in document-type property is expected to have the List data type.
            Assert.Equal(PropertyDataTyp.List, Property.AllPropertys.Single(p => p.SystemTyp == SystemDocTyp.DocumentTyp).DataTyp);
        }

        [Fact]
        public void ASharedSecurityGroupMadeInTheGlobalSettingsIsJoinedByAnEmployee()
        {
            // MainWindow.LoadPersolanAkta at the login, then TabPersonalAkteSicherheit in the
            // global settings (group context: LoadSicherGruppenAll, btnAdd_Click, saved by
            // SavePersonalAkte) and in UserPersonalAkteSicherheit of an employee (user context:
            // LoadSicherGruppen, btnAdd_Click with ConnectGruppeWithUser, btnOK_Click).
            ulong id = Employees.Create("Aktenleser");
            Facade.Instance.LoadSicherheit();
            Facade.Instance.LoadProperties();
            Facade.Instance.LoadSicherGruppenAll();

            // A null UserSicherGruppen makes the group a global one. Set to an empty list below,
            // it switches to the user context for the join.
            SicherGruppe.UserSicherGruppen = null;
            SicherGruppe neu = new SicherGruppe(SicherGruppeTyp.Gemeinsam, "Lohnbuero", null, false);
            Facade.Instance.FillKontextItem(neu, false);
            Facade.Instance.SaveGlobalSicherEinstellungen();
            // The save gives the group a positive database id, which is used next to connect the
            // user.
            Assert.True(neu.SicherGruppeId > 0);

            SicherGruppe.UserSicherGruppen = new List<SicherGruppe>();
            Facade.Instance.LoadSicherGruppenAll();
            Facade.Instance.LoadSicherGruppen(id);
            Facade.Instance.ConnectGruppeWithUser(neu.SicherGruppeId);
            Facade.Instance.SaveSicherGruppeForUser();

            Facade.Instance.LoadSicherGruppen(id);
            Assert.Contains(SicherGruppe.UserSicherGruppen, g => g.Typ == SicherGruppeTyp.Gemeinsam && g.Name == "Lohnbuero");
            // Besides the shared group, the employee also has an own group (Eigen) that carries
            // its user id.
            Assert.Contains(SicherGruppe.UserSicherGruppen, g => g.Typ == SicherGruppeTyp.Eigen && g.UserId == id);
        }
    }
}
