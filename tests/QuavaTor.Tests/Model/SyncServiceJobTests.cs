using EvroLor.Utils.SyncService;
using Xunit;

namespace QuavaTor.Tests
{
    public class SyncServiceJobTests
    {
        [Fact]
        public void OneOffJobStartedFromAnotherLogsIntoThatJob()
        {
            var job = new SyncServiceJob { SyncJobId = 9, IstNurEinaml = true, LinkToJobId = 4 };
            // A one-off job logs under LinkToJobId; any other job logs under its own SyncJobId.
            Assert.Equal(4, job.JobIdForLog);

            job.IstNurEinaml = false;
            Assert.Equal(9, job.JobIdForLog);
        }
    }
}
