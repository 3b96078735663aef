/*
 * Checks the sync jobs that the Facade singleton keeps in the shared test database. The first test
 * adds a maintenance job, reads it back and adds it again, and checks that only one job exists and
 * that it carries change data. The second test stores a monthly report job with a text setting and
 * lists it as the planning list does. It then builds a one-off job linked to that job, copies its
 * parameters across, deletes the monthly job and checks that the list no longer shows it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Business
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never touch the
    /// shared database at the same time as the other database tests.
    /// </summary>
    [Collection("Database")]
    public class SyncJobTests
    {
        [Fact]
        public void AChangedJobIsReadBackWithItsChange()
        {
            Assert.True(Facade.Instance.AddMaintenanceJob());
            // Reading the jobs of a type writes each of them back (with the change time).
            int jobId = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance).Single().SyncJobId;

            // The second read must return the same id as the first, so a read does not create a
            // new job.
            SyncServiceJob gelesen = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance).Single();
            Assert.Equal(jobId, gelesen.SyncJobId);
            // After the first read wrote the job back, the change id is expected to be 0 and the
            // change time to be set.
            Assert.Equal(0UL, gelesen.GeanderterId);
            Assert.NotNull(gelesen.GeandertAm);
            // Asking again finds the job and adds no second one.
            Assert.True(Facade.Instance.AddMaintenanceJob());
            Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance));
        }

        [Fact]
        public void APlannedReportIsRunOnceOnRequestAndDeletedFromThePlanning()
        {
            // WndBerichtePlanung lists the report jobs (UMBerichteRefreshList, after the cache of
            // the main window is filled), runs one now (JobBerichtStart_Executed) and deletes it
            // (JobBerichtDelete_Executed). The send template is stored as BerichtOptionen stores
            // it (AddTemplateOfReportInSql cannot run under Mono: its parameters include
            // System.Windows.Media.Color): the job, then its texts.
            Facade.Instance.FillGlobalCache();
            // Day 1 of each month with SettingMonatlichUm 6 gives the template a real next due
            // time, set by GetNexttermin below.
            IntervalObject monatlich = new IntervalObject { Interval = Interval.Monatlich, SettingTagVonMonat = 1, SettingMonatlichUm = 6 };
            // UpdateSyncJob returns the new job id, and that id becomes the template that the
            // one-off job links to and that is later deleted.
            int vorlage = Facade.Instance.UpdateSyncJob(new SyncServiceJob
            {
                UserId = Facade.Instance.GetLoggedUser().ID,
                Name = "Verlauf zum Monatsersten",
                JobTyp = SyncServiceJobs.UMBericht,
                IntervalDaten = monatlich,
                ContextTyp = (int)BerichtTyp.ABWESENHEITVERLAUFPDF,
                NextTermin = monatlich.GetNexttermin(),
                FileTyp = BerichteFileTyp.PDF,
                Lang = "de-DE",
                Status = JobStatus.Stop_ReadyToSend
            });
            // The text setting is keyed by the template id, and the assert on the one-off job
            // later shows it was copied.
            Facade.Instance.SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobStringHasValue, vorlage, "I18N.Bericht", "Abwesenheitsverlauf"));
            ObservableCollection<SyncServiceJob> liste = new ObservableCollection<SyncServiceJob>();
            Facade.Instance.UMBerichteRefreshList("{0}", ref liste);
            // Single fails if the template is missing from the refreshed list or appears in it
            // twice.
            SyncServiceJob ssjIn = liste.Single(j => j.SyncJobId == vorlage);

            SyncServiceJob ssj = new SyncServiceJob
            {
                UserId = Facade.Instance.GetLoggedUser().ID,
                Name = ssjIn.Name,
                JobTyp = ssjIn.JobTyp,
                IntervalDaten = new IntervalObject(),
                ContextTyp = ssjIn.ContextTyp,
                Status = JobStatus.Ready,
                HasObjectsList = new SyncJobHasObjectList(),
                IstNurEinaml = true,
                LinkToJobId = ssjIn.SyncJobId,
                EmailTemplateId = ssjIn.EmailTemplateId,
                FileTyp = ssjIn.FileTyp
            };
            // The interval is switched to Einmal before NextTermin is computed, so the due time
            // follows the one-off interval and not an empty default.
            ssj.IntervalDaten.Interval = Interval.Einmal;
            ssj.NextTermin = ssj.IntervalDaten.GetNexttermin();
            // The stored id is written back into ssj because the copy, the reads and the cleanup
            // in finally all address the job by it.
            ssj.SyncJobId = Facade.Instance.UpdateSyncJob(ssj);
            try
            {
                // This copy is what moves the template's I18N.Bericht text onto the new job id, as
                // the assert below checks.
                Facade.Instance.CopyParametersToNewJob(ssjIn, ssj);
                Facade.Instance.AddJobHasObject(ssj);

                SyncServiceJob einmal = Facade.Instance.GetSyncServiceJob(ssj.SyncJobId);
                Assert.Equal(vorlage, einmal.LinkToJobId);
                Assert.Equal("Verlauf zum Monatsersten", einmal.Name);
                Assert.Equal("Abwesenheitsverlauf", Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.JobStringHasValue, ssj.SyncJobId).Single(s => s.Setting == "I18N.Bericht").Value);

                // Deleting under Berichte must report success, while the second delete under
                // ZEXMLAll is not checked.
                Assert.True(Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.Berichte, vorlage));
                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.ZEXMLAll, vorlage);
                // The same collection is refilled by ref, so the check sees the list as it is
                // after the delete.
                Facade.Instance.UMBerichteRefreshList("{0}", ref liste);
                Assert.DoesNotContain(liste, j => j.SyncJobId == vorlage);
            }
            finally
            {
                // The one-off job is due at once; no service of another test may run it.
                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.Berichte, ssj.SyncJobId);
            }
        }
    }
}
