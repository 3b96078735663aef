/*
 * Exercises SyncManager's job queue and change log on the shared test database. A due job is
 * claimed once and handed out again only after it is put back with a new due date. Saving an
 * existing job updates it in place and records the editor. Change records are reported to users
 * other than the one who made them, and only until the next load time is set.
 */
using System;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Xunit;

namespace QuavaTor.Tests.Synchronisation
{
    [Collection("Database")]
    public class SyncManagerTests
    {
        /// <summary>
        /// Builds a Reminder job for user 0, interval Sofort, in the ready state; the tests vary
        /// only its name, due date and sometimes its type.
        /// </summary>
        private static SyncServiceJob NeuerJob(string name, DateTimeOffset? nextTermin)
        {
            SyncServiceJob job = new SyncServiceJob();
            job.UserId = 0;
            job.Name = name;
            job.JobTyp = SyncServiceJobs.Reminder;
            job.IntervalDaten.Interval = Interval.Sofort;
            job.NextTermin = nextTermin;
            job.Status = JobStatus.Stop_ReadyToSend;
            return job;
        }

        [Fact]
        public void DueJobIsClaimedOnceAndRunsAgainAtItsNextDate()
        {
            // Five minutes in the past makes the job due at once; AddUpdateJob returns the new
            // row's id, checked to be positive.
            int id = SyncManager.AddUpdateJob(NeuerJob("Erinnerung", DateTimeOffset.Now.AddMinutes(-5)), 0);
            Assert.True(id > 0);

            SyncServiceJob claimed = SyncServiceSettingsDB.GetNextSyncServiceJob();
            Assert.Equal(id, claimed.SyncJobId);
            Assert.Equal(JobStatus.Running, claimed.Status);
            // Claiming set the job to Running, and a second claim finds nothing, so a running job
            // is not given out twice; this needs no other due job in the shared database.
            Assert.Null(SyncServiceSettingsDB.GetNextSyncServiceJob());

            // After the run the service plans the next date, as GetNextTerminForSyncJob does.
            claimed.LastTermin = DateTimeOffset.Now;
            claimed.LastTerminIsOK = true;
            // A next date one minute ago plus the ready status makes the job due again, so the
            // next claim returns it at once.
            claimed.NextTermin = DateTimeOffset.Now.AddMinutes(-1);
            claimed.Status = JobStatus.Stop_ReadyToSend;
            SyncManager.UpdateJob(claimed);

            SyncServiceJob again = SyncServiceSettingsDB.GetNextSyncServiceJob();
            Assert.Equal(id, again.SyncJobId);
            Assert.True(again.LastTerminIsOK);
            Assert.NotNull(again.LastTermin);
            // Removed so claims in later tests on this database do not pick it up.
            SyncServiceSettingsDB.DeleteSyncServiceJob(id);
        }

        [Fact]
        public void SavingAnExistingJobChangesItAndRecordsTheEditor()
        {
            SyncServiceJob job = NeuerJob("Bericht", DateTimeOffset.Now.AddDays(1));
            job.JobTyp = SyncServiceJobs.UMWarninExpiryDatumByUserOrOuthDate;
            job.SyncJobId = SyncManager.AddUpdateJob(job, 0);

            job.Name = "Bericht neu";
            // Saving with the stored id updates that row and returns the same id instead of
            // inserting.
            Assert.Equal(job.SyncJobId, SyncManager.AddUpdateJob(job, 0));

            SyncServiceJob gelesen = SyncServiceSettingsDB.GetJobOfTyp_All(SyncServiceJobs.UMWarninExpiryDatumByUserOrOuthDate).Find(j => j.SyncJobId == job.SyncJobId);
            Assert.Equal("Bericht neu", gelesen.Name);
            // The editor recorded is the 0 passed to AddUpdateJob.
            Assert.Equal(0UL, gelesen.GeanderterId);
            Assert.True(gelesen.GeandertAm > DateTime.Now.AddMinutes(-5));
        }

        [Fact]
        public void AJobThatIsNotStoredGivesZero()
        {
            SyncServiceJob job = NeuerJob("weg", null);
            job.SyncJobId = 999999;
            // An id with no stored row gives 0 instead of a new insert.
            Assert.Equal(0, SyncManager.AddUpdateJob(job, 0));
        }

        [Fact]
        public void ChangesOfOtherUsersSinceTheLoadAreReported()
        {
            // Sets the load time; only changes after it are reported.
            SyncManager.SetLastSyncTimeCalendarEntry();
            // The change is recorded as made by user 7.
            SyncManager.UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.UserHasUnit, SubTyp = 8, UserId = 42 }, 7);

            Assert.Contains(SyncManager.GetAllSyncObjects(0), s => s.SyncTyp == SyncTypEnum.UserHasUnit && s.SubTyp == 8 && s.UserId == 42);
            // The user who made the change already has it.
            Assert.DoesNotContain(SyncManager.GetAllSyncObjects(7), s => s.UserId == 42);

            SyncManager.SetLastSyncTimeCalendarEntry();
            // Setting the load time again after the change means it is no longer reported.
            Assert.DoesNotContain(SyncManager.GetAllSyncObjects(0), s => s.UserId == 42);
        }
    }
}
