/*
 * Tests the EmailIstLeer flag, which marks an employee as having no email address on purpose. The
 * flag is saved through the Facade as the employee window does, cleared again, and set by the
 * support window's pass over every user without an address.
 */
using System.Collections.Generic;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class NoEmailFlagTests
    {
        private readonly DatabaseFixture db;

        public NoEmailFlagTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Loads the user with all five load flags set, so every part of the user is present before
        /// an edit is saved.
        /// </summary>
        private static AbsenceUser Open(ulong id)
        {
            // WndMitarbeiter.LoadUser.
            return Facade.Instance.GetUser(id, true, true, true, true, true);
        }

        [Fact]
        public void AnEmployeeSavedWithTheNoEmailBoxTickedIsReadBackFlagged()
        {
            ulong id = Employees.Create("Ohnepost");
            AbsenceUser user = Open(id);
            user.Email = "ohnepost@firma.test";
            Assert.Equal(id, Facade.Instance.SetUser(user, null));

            // WndMitarbeiter.Speichern: the ticked box (its click emptied txtEmail) into the user.
            user = Open(id);
            // The flag is stored together with an empty address, and the read-back expects both.
            user.Email = "";
            user.EmailIstLeer = true;
            Assert.Equal(id, Facade.Instance.SetUser(user, null));
            AbsenceUser read = Open(id);
            Assert.True(read.EmailIstLeer);
            Assert.Equal("", read.Email);

            // Unticked, with an address again.
            read.Email = "ohnepost@firma.test";
            // Clearing the flag and giving an address again is read back unflagged with that
            // address.
            read.EmailIstLeer = false;
            Facade.Instance.SetUser(read, null);
            read = Open(id);
            Assert.False(read.EmailIstLeer);
            Assert.Equal("ohnepost@firma.test", read.Email);
        }

        [Fact]
        public void TheSupportWindowFlagsTheUsersWithoutAddress()
        {
            ulong blank = Employees.Create("Leeradresse");
            ulong withMail = Employees.Create("Mitadresse");
            AbsenceUser user = Open(withMail);
            user.Email = "mitadresse@firma.test";
            Facade.Instance.SetUser(user, null);

            // WndSupportEinstellungen.btnIsLeerEmail_Click.
            List<AbsenceUser> lstUsers = Facade.Instance.GetUserList(2);
            // Deleted users are added so they are flagged as well, while user 0 is skipped by the
            // filter below.
            lstUsers.AddRange(Facade.Instance.GetDeletedUserList());
            foreach (AbsenceUser item in lstUsers.FindAll(m => m.ID != 0))
            {
                // Only users with a blank address that are not yet flagged are touched. Writing
                // the text null into the mail attribute is what raises the flag, as the assertions
                // on the blank user show.
                if (string.IsNullOrWhiteSpace(item.Email) && !item.EmailIstLeer)
                {
                    Assert.True(Facade.Instance.SetUserAttributeByName(item.ID, EnumUtil.Description(PredefinedUserAttribute.mail), "null"));
                }
            }

            Assert.True(Open(blank).EmailIstLeer);
            Assert.Equal("", Open(blank).Email);
            Assert.False(Open(withMail).EmailIstLeer);
            Assert.Equal("mitadresse@firma.test", Open(withMail).Email);
        }
    }
}
