using System;
using System.Linq;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using QuavaTor.Tests.UserManagement;
using Xunit;
using ZeCache = Evrolor.Zeiterfassung.Logic.Service.GlobalCache;

namespace QuavaTor.Tests.Zeiterfassung
{
    /// <summary>
    /// Time tracking switched on for a company on a new database: the calls of the global
    /// time-tracking settings (ucZeGlobaleEinstellungen) and of the login step that passes the
    /// switch to the employees (MainWindow.ZEAktivierungInit).
    /// </summary>
    [Collection("Database")]
    public class ZeiterfassungEinschaltenTests
    {
        private readonly DatabaseFixture db;

        public ZeiterfassungEinschaltenTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private static Facade F
        {
            get { return Facade.Instance; }
        }

        [Fact]
        public void TheSettingsWindowSwitchesTimeTrackingOnForEveryEmployeeThroughTheUnitAndGlobalSettings()
        {
            db.OnFreshDatabase("QuavaTorZeEin", conn =>
            {
                F.FillGlobalCache();
                // Three employees: one in the top unit, two in a department of their own.
                Staff versand = Staff.NewDepartment("Versand");
                ulong[] ids = { Employees.Create("Lager", "pw"), versand.LeaderId, versand.EmployeeId };

                // ucZeGlobaleEinstellungen: loaded, time tracking ticked with its date, saved.
                GlobaleEinstellungen einstellungen = F.ErmittleGlobaleEinstellungen();
                Assert.True(F.LoggedUserMayAdminGlobalSettings());
                DateTimeOffset seit = new DateTimeOffset(new DateTime(2024, 1, 1));
                einstellungen.ZeiterfassungAktiv = true;
                einstellungen.ZeiterfassungAktivSeit = seit;
                Assert.True(F.GlobaleEinstellungenSpeichern(einstellungen));
                F.CacheUpdate_Globale();

                // ZEAktivierungInit at the next login.
                Assert.True(F.IsZeiterfassungAktiviert());
                string erledigt = UM4GlobaleEinstellung.ZEAktivierung_ausgeführt.Description();
                Assert.NotEqual("1", F.GetGlobalParameter(erledigt, true));
                Assert.True(GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktivSeit.HasValue);
                foreach (User x in F.GetLoginUsers())
                {
                    Mitarbeiter ma = new Mitarbeiter(x);
                    MitarbeiterEinstellungen me = F.ErmittleMitarbeiterEinstellungen(ma.ID);
                    if (!me.ZeiterfassungAktiv || !me.ZeiterfassungAktivSeit.HasValue)
                    {
                        me.ZeiterfassungAktiv = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktiv;
                        me.ZeiterfassungAktivSeit = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktivSeit;
                    }
                    F.MitarbeiterEinstellungenSpeichern(me, ma);
                }
                F.SetGlobalParameter(erledigt, "1");

                // Each employee takes both from the settings above it.
                foreach (ulong id in ids)
                {
                    AbsenceUser user = F.GetUser(id, false, false, false, false, true);
                    MitarbeiterEinstellungen wirksam = ZeCache.Instance.GetMitarbeiterEinstellungen(id, user.OrgUnit.ID);
                    Assert.True(wirksam.ZeiterfassungAktiv);
                    Assert.Equal(seit, wirksam.ZeiterfassungAktivSeit);
                }
                Assert.Subset(SingletonBusinessFacade.Instance.GetLoginUsersForZE().Select(u => u.UserId).ToHashSet(), ids.ToHashSet());
            });
        }
    }
}
