using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// The objects linked to a job, with their IDs by kind.
    /// </summary>
    public class SyncJobHasObjectList : List<SyncJobHasObject>
    {
        public List<SyncJobHasObject> GetAllList()
        {
            return new List<SyncJobHasObject>(this);
        }

        private IEnumerable<SyncJobHasObject> OfTyp(SyncJobHasObjectTyp objectTyp)
        {
            return this.Where(o => o.ObjectTyp == objectTyp);
        }

        /// <summary>
        /// The users the report is about.
        /// </summary>
        public List<ulong> GetMitarbeiterIdList()
        {
            return OfTyp(SyncJobHasObjectTyp.UserOfReport).Select(o => o.ObjectId).ToList();
        }

        public List<int> GetUnitsIdList()
        {
            return OfTyp(SyncJobHasObjectTyp.OrgUnitOfReport).Select(o => (int)o.ObjectId).ToList();
        }

        public List<int> GetSkillIdList()
        {
            return OfTyp(SyncJobHasObjectTyp.SkillOfReport).Select(o => (int)o.ObjectId).ToList();
        }

        public List<int> GetCalendarEntryTypeIdList()
        {
            return OfTyp(SyncJobHasObjectTyp.CalendarEntryTypesOfReport).Select(o => (int)o.ObjectId).ToList();
        }

        /// <summary>
        /// The entry changes (ChangeID texts) the report shows.
        /// </summary>
        public List<string> GetCalendarEntryStatusList()
        {
            return OfTyp(SyncJobHasObjectTyp.CalendarEntryChangesOfReport).Select(o => o.ObjectStringId).ToList();
        }

        /// <summary>
        /// The names of the attendance/absence columns the report shows.
        /// </summary>
        public List<string> GetAnAbwesenheitList()
        {
            return OfTyp(SyncJobHasObjectTyp.AnAbwesenheit).Select(o => o.ObjectStringId).ToList();
        }

        /// <summary>
        /// The users the report is sent to.
        /// </summary>
        public List<ulong> GetToSentIdList()
        {
            return OfTyp(SyncJobHasObjectTyp.BerichtSentList).Select(o => o.ObjectId).ToList();
        }
    }
}
