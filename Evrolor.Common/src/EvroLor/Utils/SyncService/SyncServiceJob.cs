using System;

namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// A job of the sync service (a row of SyncJobs) with its schedule (IntervalDaten), its linked
    /// objects and, for the lists of the program, the names of creator and last editor.
    /// </summary>
    public class SyncServiceJob
    {
        public int SyncJobId { get; set; }

        public string Name { get; set; }

        public ulong UserId { get; set; }

        /// <summary>
        /// The owner of the job (UserId), when loaded.
        /// </summary>
        public AbsenceUser User { get; set; }

        public JobStatus Status { get; set; }

        public SyncServiceJobs JobTyp { get; set; }

        /// <summary>
        /// What the job works on; its meaning depends on JobTyp (the report type of a report, the
        /// kind of a fingerprint job, 1 for a run requested at once, ...).
        /// </summary>
        public int ContextTyp { get; set; }

        public IntervalObject IntervalDaten { get; set; }

        public DateTimeOffset? NextTermin { get; set; }

        public DateTimeOffset? LastTermin { get; set; }

        public bool LastTerminIsOK { get; set; }

        public BerichteFileTyp FileTyp { get; set; }

        public string Lang { get; set; }

        public int EmailTemplateId { get; set; }

        public string EmailTemplateName { get; set; }

        /// <summary>
        /// A one-off job; LinkToJobId is the job it was started from, if any.
        /// </summary>
        public bool IstNurEinaml { get; set; }

        public int? LinkToJobId { get; set; }

        public bool IsEnable { get; set; }

        public SyncJobHasObjectList HasObjectsList { get; set; } = new SyncJobHasObjectList();

        public string DetailsTemplete { get; set; }

        public ulong? ErstellerId { get; set; }

        public string Ersteller { get; set; }

        public DateTimeOffset ErstelltAm { get; set; }

        public ulong? GeanderterId { get; set; }

        public string Geanderter { get; set; }

        public DateTime? GeandertAm { get; set; }

        /// <summary>
        /// The change time as read from the database; the same value as GeandertAm.
        /// </summary>
        public DateTime geandertAm
        {
            get { return GeandertAm ?? default(DateTime); }
            set { GeandertAm = value; }
        }

        /// <summary>
        /// The job whose log the entries of this run belong to: a one-off job started from
        /// another job logs into that job, every other job into itself.
        /// </summary>
        public int JobIdForLog
        {
            get { return IstNurEinaml && LinkToJobId.HasValue ? LinkToJobId.Value : SyncJobId; }
        }

        /// <summary>
        /// Whether the job's result goes out by e-mail; a job of file type DOWNLOAD_TEMPLATE is
        /// only kept for download.
        /// </summary>
        public bool SendEMail
        {
            get { return FileTyp != BerichteFileTyp.DOWNLOAD_TEMPLATE; }
        }

        public SyncServiceJob()
        {
            IntervalDaten = new IntervalObject();
            LinkToJobId = null;
        }

        public SyncServiceJob(int syncJobId, string name, ulong userId, JobStatus status, SyncServiceJobs jobTyp, int contextTyp, Interval interval, DateTimeOffset? nextTermin) : this()
        {
            SyncJobId = syncJobId;
            Name = name;
            UserId = userId;
            Status = status;
            JobTyp = jobTyp;
            ContextTyp = contextTyp;
            IntervalDaten.Interval = interval;
            NextTermin = nextTermin;
        }
    }
}
