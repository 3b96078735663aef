using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Business
{
    [Collection("Database")]
    public class SyncJobTests
    {
        [Fact]
        public void AChangedJobIsReadBackWithItsChange()
        {
            Assert.True(Facade.Instance.AddMaintenanceJob());
            // Reading the jobs of a type writes each of them back (with the change time).
            int jobId = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance).Single().SyncJobId;

            SyncServiceJob gelesen = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance).Single();
            Assert.Equal(jobId, gelesen.SyncJobId);
            Assert.Equal(0UL, gelesen.GeanderterId);
            Assert.NotNull(gelesen.GeandertAm);
            // Asking again finds the job and adds no second one.
            Assert.True(Facade.Instance.AddMaintenanceJob());
            Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance));
        }
    }
}
