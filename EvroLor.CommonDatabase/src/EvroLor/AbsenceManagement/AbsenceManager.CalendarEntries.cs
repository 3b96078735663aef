/*
 * Loads calendar entries (absences) from the CalendarEntry table and writes them back together
 * with a record of each change. Every read goes through ReadEntries: one query for the rows, then
 * users and deputies resolved through EntryUser with one shared dictionary, then ReadChanges for
 * the history, then the days worked out from each user's day rules. Three caches hold results:
 * entryCache by entry ID, the logged-in user's entries for whole years, and currentViewCache per
 * period and user list. SetCalendarEntry and DeleteCalendarEntry end with CalEntryCache_removeId,
 * so a write is followed by dropping whatever a later read could otherwise serve stale.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// Calendar entries (absences): reading them with their type, users, deputies, history and
    /// days, and saving them with a change of status. The status of an entry is its latest change
    /// whose type has a display priority (CHANGE and DELETE have none).
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Every query starts here, so rows with visible = 0 (hidden by DeleteCalendarEntry) are
        /// never read; ReadEntries appends a condition beginning with " AND" and then the ORDER BY.
        /// </summary>
        private const string SQL_SELECT_ENTRIES = "SELECT calendarEntryID, userID, calendarEntryTypeID, entryStart, entryEnd, entryTimeStamp, deputyID, deputy2Id, deputy3Id, deputy4Id, deputy5Id, status1, status2, status3, status4, status5, serialCalendarEntryID, groupId, comment, calendarEntryDayTimeID, StartNachmittag, EndVormittag, overTimeMinutes FROM CalendarEntry WHERE visible = 1";
        private const string SQL_WHERE_ENTRY_ID = " AND calendarEntryID = @ENTRY_ID";
        /// <summary>
        /// Overlap test with inclusive bounds: an entry from 3 to 5 March and a period from 5 to 10
        /// March match, because 3 March &lt;= 10 March and 5 March &gt;= 5 March.
        /// </summary>
        private const string SQL_WHERE_RANGE = " AND entryStart <= @END AND entryEnd >= @START";
        /// <summary>
        /// {0} becomes a list of parameter names. Only change types with a displayPriority are
        /// returned. Rows are sorted by time and then by change ID, so two changes with the same
        /// timestamp keep a fixed order.
        /// </summary>
        private const string SQL_SELECT_CHANGES = "SELECT CalendarEntryChange.calendarEntryChangeID AS changeID, calendarEntryID, CalendarEntryChange.calendarEntryChangeTypeID AS changeTypeID, changeDateTime, changerUserID FROM CalendarEntryChange, CalendarEntryChangeType WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID AND displayPriority IS NOT NULL AND calendarEntryID IN ({0}) ORDER BY changeDateTime, CalendarEntryChange.calendarEntryChangeID";
        /// <summary>
        /// The new row starts visible and with isSynced = 0. The SELECT SCOPE_IDENTITY() in the
        /// same batch returns the generated ID, which SetCalendarEntry reads through ExecuteScalar.
        /// </summary>
        private const string SQL_INSERT_ENTRY = "INSERT INTO CalendarEntry (userID, calendarEntryTypeID, entryStart, entryEnd, entryTimeStamp, visible, deputyID, deputy2Id, deputy3Id, deputy4Id, deputy5Id, status1, status2, status3, status4, status5, serialCalendarEntryID, groupId, comment, calendarEntryDayTimeID, StartNachmittag, EndVormittag, overTimeMinutes, isSynced) VALUES (@USER_ID, @TYPE_ID, @START, @END, @TIME_STAMP, 1, @DEPUTY1, @DEPUTY2, @DEPUTY3, @DEPUTY4, @DEPUTY5, @STATUS1, @STATUS2, @STATUS3, @STATUS4, @STATUS5, @SERIAL_ID, @GROUP_ID, @COMMENT, @DAY_TIME, @START_AFTERNOON, @END_MORNING, @OVERTIME, 0);SELECT SCOPE_IDENTITY()";
        /// <summary>
        /// entryTimeStamp and visible are left as they are, and isSynced is set back to 0 on every
        /// update.
        /// </summary>
        private const string SQL_UPDATE_ENTRY = "UPDATE CalendarEntry SET userID = @USER_ID, calendarEntryTypeID = @TYPE_ID, entryStart = @START, entryEnd = @END, deputyID = @DEPUTY1, deputy2Id = @DEPUTY2, deputy3Id = @DEPUTY3, deputy4Id = @DEPUTY4, deputy5Id = @DEPUTY5, status1 = @STATUS1, status2 = @STATUS2, status3 = @STATUS3, status4 = @STATUS4, status5 = @STATUS5, serialCalendarEntryID = @SERIAL_ID, groupId = @GROUP_ID, comment = @COMMENT, calendarEntryDayTimeID = @DAY_TIME, StartNachmittag = @START_AFTERNOON, EndVormittag = @END_MORNING, overTimeMinutes = @OVERTIME, isSynced = 0 WHERE calendarEntryID = @ENTRY_ID";
        private const string SQL_INSERT_CHANGE = "INSERT INTO CalendarEntryChange (calendarEntryID, calendarEntryChangeTypeID, changeDateTime, changerUserID) VALUES (@ENTRY_ID, @CHANGE_TYPE, @CHANGE_DATE, @CHANGER_ID)";
        /// <summary>
        /// Sorting descending by time and then by change ID means that, of two changes with the
        /// same timestamp, the one inserted later counts as the status.
        /// </summary>
        private const string SQL_SELECT_LAST_STATUS = "SELECT TOP 1 CalendarEntryChange.calendarEntryChangeTypeID FROM CalendarEntryChange, CalendarEntryChangeType WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID AND displayPriority IS NOT NULL AND calendarEntryID = @ENTRY_ID ORDER BY changeDateTime DESC, CalendarEntryChange.calendarEntryChangeID DESC";
        /// <summary>
        /// Together with the insert below this replaces a field value: the old row is deleted
        /// first, so each entry keeps at most one value per field through this code.
        /// </summary>
        private const string SQL_DELETE_FIELD_VALUE = "DELETE FROM CalendarEntryUserFieldValue WHERE calendarEntryID = @ENTRY_ID AND calendarEntryUserFieldID = @FIELD_ID";
        private const string SQL_INSERT_FIELD_VALUE = "INSERT INTO CalendarEntryUserFieldValue (calendarEntryID, calendarEntryUserFieldID, fieldValue) VALUES (@ENTRY_ID, @FIELD_ID, @VALUE)";
        /// <summary>
        /// The row is only hidden, and isSynced is reset so the hiding counts as an unsynced
        /// change.
        /// </summary>
        private const string SQL_HIDE_ENTRY = "UPDATE CalendarEntry SET visible = 0, isSynced = 0 WHERE calendarEntryID = @ENTRY_ID";
        /// <summary>
        /// {0} occurs five times, so string.Format puts the same name list into all five deputy
        /// columns; one set of parameters serves all five IN lists.
        /// </summary>
        private const string SQL_DEPUTY_CONDITION = " AND (deputyID IN ({0}) OR deputy2Id IN ({0}) OR deputy3Id IN ({0}) OR deputy4Id IN ({0}) OR deputy5Id IN ({0}))";
        private const string SQL_SELECT_YEARS = "SELECT entryStart, entryEnd FROM CalendarEntry WHERE visible = 1";

        /// <summary>
        /// Entries read by ID, kept until they change (CalEntryCache_removeId, ResetAMEntryCache).
        /// </summary>
        private readonly Dictionary<ulong, CalendarEntry> entryCache = new Dictionary<ulong, CalendarEntry>();

        /// <summary>
        /// The entries of the logged-in user for the period startCacheOfLogged to endCacheOfLogged,
        /// as read at CalEntryOfLoggedUserTimeStamp; GetCalendarEntriesOfUser fills it when asked
        /// to pre-fill the cache.
        /// </summary>
        public CalendarEntryList CalEntryOfLoggedUserCache { get; } = new CalendarEntryList();

        /// <summary>
        /// Null means the cache must be read again on the next call with preFillCache;
        /// CalEntryCache_removeId and ResetAMEntryCache set it to null.
        /// </summary>
        public DateTime? CalEntryOfLoggedUserTimeStamp { get; set; }

        /// <summary>
        /// Set to 1 January of the first year read; it is compared with the start of each request
        /// to decide whether the cache still covers it.
        /// </summary>
        public DateTime? startCacheOfLogged { get; set; }

        /// <summary>
        /// Set from AbsenceManagementUtil.EndOfYear for the last year read, one second earlier; a
        /// request ending after it makes the cache refill.
        /// </summary>
        public DateTime? endCacheOfLogged { get; set; }

        /// <summary>
        /// The entry with its history, or an entry with ID 0 when there is none. reload reads it
        /// from the database even when it was read before.
        /// </summary>
        public CalendarEntry GetCalendarEntryByID(ulong entryId, bool reload)
        {
            CalendarEntry cached;
            // The dictionary is not thread-safe, so every access is locked. The lock is held only
            // for the lookup and not during the database read, so two threads may both read the
            // same entry; the later store then replaces the earlier one.
            lock (entryCache)
            {
                if (!reload && entryCache.TryGetValue(entryId, out cached))
                {
                    // The cached object itself is never handed out; the caller gets a DeepClone of
                    // it.
                    return cached.DeepClone();
                }
            }
            // No user dictionary is passed, so ReadEntries creates its own; deputies and the users
            // who made the changes are both loaded.
            CalendarEntryList found = ReadEntries(SQL_WHERE_ENTRY_ID, null, true, true, Param("@ENTRY_ID", SqlDbType.BigInt, (long)entryId));
            if (found.Count == 0)
            {
                // Nothing is cached for an ID without a visible row, so the next call queries
                // again.
                return new CalendarEntry();
            }
            lock (entryCache)
            {
                // A clone is stored and the object that was read is returned, so the caller and
                // the cache do not share one instance.
                entryCache[entryId] = found[0].DeepClone();
            }
            return found[0];
        }

        /// <summary>
        /// The entries of the users that touch the period. adjustDates widens the period to whole
        /// days; loadInvisibles also returns entries of types hidden in the program. Without a
        /// logged-in user nothing is returned unless overrideAuthenticated is set.
        /// </summary>
        public CalendarEntryList GetCalendarEntriesOfUsers(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate, bool overrideAuthenticated, bool adjustDates, bool loadInvisibles, bool preFillCache, bool onlyPending)
        {
            CalendarEntryList result = new CalendarEntryList();
            // Without a logged-in user an empty list comes back unless the caller overrides the
            // check.
            if (!LoggedUser.Authenticated && !overrideAuthenticated)
            {
                return result;
            }
            foreach (AbsenceUser user in users)
            {
                // One call per user; the result lists the users' entries in the order the users
                // are given.
                result.AddRange(GetCalendarEntriesOfUser(user.ID, startDate, endDate, adjustDates, loadInvisibles, preFillCache, onlyPending));
            }
            return result;
        }

        /// <summary>
        /// The entries of one user that touch the period (see GetCalendarEntriesOfUsers). For the
        /// logged-in user with preFillCache the whole years of the period are read once and later
        /// calls within them are answered from CalEntryOfLoggedUserCache.
        /// </summary>
        public CalendarEntryList GetCalendarEntriesOfUser(ulong userId, DateTime startDate, DateTime endDate, bool adjustDates, bool loadInvisibles, bool preFillCache, bool onlyPending)
        {
            // Widens the period to whole days: 10 March 14:00 to 12 March 09:00 becomes 10 March
            // 00:00 to 12 March 23:59:59.
            if (adjustDates)
            {
                startDate = startDate.Date;
                endDate = EndOfDay(endDate);
            }
            CalendarEntryList entries;
            // Only the logged-in user's own entries are cached, and only when the caller asks for
            // it; every other call reads from the database.
            if (userId == LoggedUser.ID && preFillCache)
            {
                // The cache list also serves as the lock for the timestamp and the two bounds,
                // which are always changed together under it.
                lock (CalEntryOfLoggedUserCache)
                {
                    // Refills when nothing is cached yet or the request reaches outside the cached
                    // years. Example: with all of 2024 cached, a request from 15 December 2024 to
                    // 10 January 2025 ends after endCacheOfLogged, so the cache is cleared and
                    // refilled for 2024 and 2025.
                    if (!CalEntryOfLoggedUserTimeStamp.HasValue || startCacheOfLogged > startDate || endCacheOfLogged < endDate)
                    {
                        CalEntryOfLoggedUserCache.Clear();
                        // Whole years are read so that later requests inside them, such as other
                        // months of the same year, need no query.
                        startCacheOfLogged = new DateTime(startDate.Year, 1, 1);
                        endCacheOfLogged = AbsenceManagementUtil.EndOfYear(endDate.Year).AddSeconds(-1);
                        CalEntryOfLoggedUserCache.AddRange(ReadEntriesOfUser(userId, startCacheOfLogged.Value, endCacheOfLogged.Value));
                        CalEntryOfLoggedUserTimeStamp = DateTime.Now;
                    }
                    entries = new CalendarEntryList();
                    // The same overlap test as SQL_WHERE_RANGE, applied in memory; each match is
                    // cloned so callers get copies rather than the cached objects.
                    entries.AddRange(CalEntryOfLoggedUserCache.Where(e => e.EntryStart <= endDate && e.EntryEnd >= startDate).Select(e => e.DeepClone()));
                }
            }
            else
            {
                entries = ReadEntriesOfUser(userId, startDate, endDate);
            }
            CalendarEntryList result = new CalendarEntryList();
            // Type visibility and the pending filter are applied the same way to cached and
            // freshly read entries, so the cache itself holds entries of every type.
            result.AddRange(entries.Where(e => (loadInvisibles || e.Type.VisibleInApp) && (!onlyPending || e.IsPending)));
            return result;
        }

        /// <summary>
        /// The entries in the period in which one of the given users is a deputy.
        /// </summary>
        public CalendarEntryList GetCalendarEntriesOfDeputies(IEnumerable<AbsenceUser> deputies, DateTime startDate, DateTime endDate, bool adjustDates, bool doNotCache, bool preFillCache)
        {
            // The deputies are enumerated only once. With none given, no query is run and an empty
            // list comes back.
            List<AbsenceUser> list = deputies.ToList();
            CalendarEntryList result = new CalendarEntryList();
            if (list.Count == 0)
            {
                return result;
            }
            if (adjustDates)
            {
                startDate = startDate.Date;
                endDate = EndOfDay(endDate);
            }
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(Param("@START", SqlDbType.DateTime, startDate));
            parameters.Add(Param("@END", SqlDbType.DateTime, endDate));
            // Creates @DEP0, @DEP1, … in the shared parameter list; IDs are passed as long because
            // the columns are BigInt.
            string names = ParameterList("@DEP", list.Select(u => (object)(long)u.ID), SqlDbType.BigInt, parameters);
            // Unlike GetCalendarEntriesOfUser, no filter on type visibility or pending status is
            // applied to the result here.
            result.AddRange(ReadEntries(SQL_WHERE_RANGE + string.Format(SQL_DEPUTY_CONDITION, names), null, true, true, parameters.ToArray()));
            return result;
        }

        /// <summary>
        /// The pending entries (applications and cancel applications) of the users in the period
        /// that the logged-in user has to decide or answer: as approver, as deputy or as owner.
        /// </summary>
        public CalendarEntryList GetPendingEntriesCanView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            CalendarEntryList result = new CalendarEntryList();
            foreach (AbsenceUser user in users)
            {
                // Whether the logged-in user may approve is decided once per user, not once per
                // entry.
                bool approver = MayApproveEntriesOf(user);
                foreach (CalendarEntry entry in ReadEntriesOfUser(user.ID, startDate, endDate))
                {
                    // A pending entry is kept if the logged-in user may approve that user's
                    // entries, owns the entry, or is one of its deputies; other pending entries
                    // and all settled ones are left out.
                    if (entry.IsPending && (approver || entry.UserID == LoggedUser.ID || entry.isDeputy(LoggedUser.ID)))
                    {
                        result.Add(entry);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Cached result of GetEntriesForCurrentViewNew per period and users, until an entry is
        /// saved or ResetUMWebFromVisible is called.
        /// </summary>
        private readonly Dictionary<string, CalendarEntryList> currentViewCache = new Dictionary<string, CalendarEntryList>();

        /// <summary>
        /// The entries of the users for the calendar view: cancelled and refused ones left out,
        /// entries the logged-in user may not see in detail shown as plain absence or presence.
        /// </summary>
        public CalendarEntryList GetEntriesForCurrentViewNew(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            List<AbsenceUser> list = users.ToList();
            // The key combines the ticks of both dates with the user IDs in the order given, so
            // users 5 and 7 produce a key ending in "5,7", while the order 7, 5 produces a
            // separate key and a separate query.
            string key = startDate.Ticks + "_" + endDate.Ticks + "_" + string.Join(",", list.Select(u => u.ID));
            CalendarEntryList result;
            lock (currentViewCache)
            {
                // The cached list itself is returned rather than a copy, so every caller with the
                // same key gets the same list object.
                if (currentViewCache.TryGetValue(key, out result))
                {
                    return result;
                }
            }
            // The reads run outside the lock; two threads missing the same key both query, and the
            // later result replaces the earlier one.
            result = new CalendarEntryList();
            foreach (AbsenceUser user in list)
            {
                foreach (CalendarEntry entry in ReadEntriesOfUser(user.ID, startDate, endDate))
                {
                    // Entries whose IsDeleted is true are left out of the view entirely.
                    if (!entry.IsDeleted)
                    {
                        // ReplaceWithAbsencePresence decides what of the entry the logged-in user
                        // gets to see in the view.
                        result.Add(ReplaceWithAbsencePresence(entry));
                    }
                }
            }
            lock (currentViewCache)
            {
                // The indexer is used rather than Add, so a key that another thread stored in the
                // meantime is overwritten instead of causing an exception.
                currentViewCache[key] = result;
            }
            return result;
        }

        /// <summary>
        /// Forgets the entries read for the calendar view, so the next view reads them again.
        /// </summary>
        public void ResetUMWebFromVisible()
        {
            lock (currentViewCache)
            {
                currentViewCache.Clear();
            }
        }

        /// <summary>
        /// Forgets the cached copies of the entry after it changed.
        /// </summary>
        public void CalEntryCache_removeId(ulong entryId)
        {
            // Removes the copy kept by GetCalendarEntryByID, so the next read of this ID goes to
            // the database.
            lock (entryCache)
            {
                entryCache.Remove(entryId);
            }
            lock (CalEntryOfLoggedUserCache)
            {
                // A new entry of the logged-in user is not in the cache yet either: read it again.
                CalEntryOfLoggedUserCache.RemoveAll(e => e.ID == entryId);
                // Clearing the timestamp forces a full reread of the logged-in user's years on the
                // next call with preFillCache, even when the entry belongs to someone else;
                // removing by ID alone would not pick up a newly created entry.
                CalEntryOfLoggedUserTimeStamp = null;
            }
            // The view keys do not show which entries they contain, so the whole view cache is
            // cleared.
            ResetUMWebFromVisible();
        }

        /// <summary>
        /// Forgets the cached entries of the user (0: of all users).
        /// </summary>
        public void ResetAMEntryCache(ulong userId)
        {
            lock (entryCache)
            {
                // The matching keys are copied with ToList first, because removing from the
                // dictionary while enumerating it would throw. A userId of 0 matches every cached
                // entry.
                foreach (ulong id in entryCache.Where(p => userId == 0 || p.Value.UserID == userId).Select(p => p.Key).ToList())
                {
                    entryCache.Remove(id);
                }
            }
            // The logged-in user's cache holds only that user's entries, so it is reset only for
            // that user or for everyone.
            if (userId == 0 || userId == LoggedUser.ID)
            {
                lock (CalEntryOfLoggedUserCache)
                {
                    CalEntryOfLoggedUserCache.Clear();
                    CalEntryOfLoggedUserTimeStamp = null;
                    // The bounds are cleared along with the timestamp, so the next refill sets
                    // them anew from the request.
                    startCacheOfLogged = null;
                    endCacheOfLogged = null;
                }
            }
            ResetUMWebFromVisible();
        }

        /// <summary>
        /// Saves the entry (a new one for ID 0) with the change calEntryChange (CREATE, APPLICATION,
        /// APPROVAL, CANCELATION, CHANGE, ...) and returns its ID, 0 when the change is not allowed
        /// (message tells why). Unless isAlwaysAllowed the change is checked first
        /// (CheckCalendarEntryAction). isCancel turns the change into the cancellation the logged
        /// user may make (CheckIfCancelOrCancelApplication). With sendMails the users concerned get
        /// a message (mailChange names the change for its text instead of calEntryChange; firstEntry
        /// is the earlier entry the change replaces; exceeds: the entry takes more leave than is left).
        /// </summary>
        public ulong SetCalendarEntry(CalendarEntry calEntry, string calEntryChange, bool withMsgBox, ref string message, bool exceeds, string mailChange, Dictionary<CustomField, string> userFieldValues, bool isCancel, bool isAlwaysAllowed, CalendarEntry firstEntry, bool sendMails)
        {
            // Messages from an earlier call are cleared before this call's checks can add new
            // ones.
            ClearActionMessageList();
            if (isCancel)
            {
                // With isCancel the given change is ignored and replaced by whatever cancellation
                // CheckIfCancelOrCancelApplication returns for this entry.
                calEntryChange = CheckIfCancelOrCancelApplication(calEntry);
            }
            if (string.IsNullOrEmpty(calEntryChange))
            {
                // The message follows the manager's language (see Text); 0 tells the caller that
                // nothing was saved.
                message = Text("Keine Änderung angegeben.", "No change given.");
                return 0;
            }
            if (calEntry.User == null)
            {
                // A missing User is loaded by ID; UserID is then taken from User, so the two
                // always agree before the check and the write.
                calEntry.User = EntryUser(calEntry.UserID, null);
            }
            calEntry.UserID = calEntry.User.ID;
            // The check may fill message; when it fails, nothing has been written yet and 0 comes
            // back.
            if (!isAlwaysAllowed && !CheckCalendarEntryAction(calEntry, calEntryChange, withMsgBox, ref message, false))
            {
                return 0;
            }
            // The previous status must be read before the change row below is inserted, since that
            // row would otherwise become the latest. A new entry (ID 0) has no status.
            string previousStatus = calEntry.ID > 0 ? ReadLastStatus(calEntry.ID) : null;
            // With multiple approval, an APPROVAL is saved as PARTIALAPPROVAL unless another
            // approver already gave one; approving a cancel application is never turned partial.
            // Example: the first approver gets PARTIALAPPROVAL; a second, different approver then
            // finds that partial approval and the change stays APPROVAL; the first approver
            // approving again still gets PARTIALAPPROVAL.
            if (calEntryChange == CalendarEntryChangeTypes.APPROVAL && previousStatus != CalendarEntryChangeTypes.CANCELAPPLICATION && NeedsSecondApproval(calEntry))
            {
                calEntryChange = CalendarEntryChangeTypes.PARTIALAPPROVAL;
            }
            // Must run before EntryParameters, which reads the deputy states into the parameters
            // saved with the row.
            UpdateDeputyStatus(calEntry, calEntryChange);

            // One timestamp is used for the new row, the change row and the in-memory history, so
            // all three agree.
            DateTime now = DateTime.Now;
            List<SqlParameter> values = EntryParameters(calEntry);
            if (calEntry.ID == 0)
            {
                values.Add(Param("@TIME_STAMP", SqlDbType.DateTime, now));
                // The ID from SCOPE_IDENTITY is set on the entry here, so the change row, the
                // field values, the cache reset and the return value all use the new ID.
                calEntry.ID = Convert.ToUInt64(ExecuteScalar(SQL_INSERT_ENTRY, values.ToArray()));
                calEntry.EntryTimeStamp = now;
            }
            else
            {
                values.Add(Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID));
                ExecuteNonQuery(SQL_UPDATE_ENTRY, values.ToArray());
            }
            // A change row is written for every change, including CHANGE and DELETE.
            ExecuteNonQuery(SQL_INSERT_CHANGE, Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID), Param("@CHANGE_TYPE", SqlDbType.VarChar, calEntryChange),
                Param("@CHANGE_DATE", SqlDbType.DateTime, now), Param("@CHANGER_ID", SqlDbType.BigInt, (long)LoggedUser.ID));
            // CHANGE and DELETE have no display priority, so SQL_SELECT_CHANGES would not return
            // them; leaving them out of ChangeEntries keeps the in-memory history the same as a
            // fresh read.
            if (calEntryChange != CalendarEntryChangeTypes.CHANGE && calEntryChange != CalendarEntryChangeTypes.DELETE)
            {
                if (calEntry.ChangeEntries == null)
                {
                    calEntry.ChangeEntries = new List<CalendarEntryChange>();
                }
                calEntry.ChangeEntries.Add(new CalendarEntryChange(calEntryChange, string.Empty, now, LoggedUser) { calendarEntryID = calEntry.ID });
            }
            if (userFieldValues != null)
            {
                // Each field is replaced on its own by a delete and then an insert; fields missing
                // from the dictionary keep their stored values.
                foreach (KeyValuePair<CustomField, string> field in userFieldValues)
                {
                    ExecuteNonQuery(SQL_DELETE_FIELD_VALUE, Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID), Param("@FIELD_ID", SqlDbType.Int, field.Key.ID));
                    ExecuteNonQuery(SQL_INSERT_FIELD_VALUE, Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID), Param("@FIELD_ID", SqlDbType.Int, field.Key.ID), Param("@VALUE", SqlDbType.NVarChar, field.Value));
                }
            }
            // The caches are reset only after all writes, so a read that follows sees the saved
            // state.
            CalEntryCache_removeId(calEntry.ID);
            if (sendMails)
            {
                // mailChange, when given, chooses the mail text instead of the change actually
                // saved.
                WriteMessagesForChange(calEntry, string.IsNullOrEmpty(mailChange) ? calEntryChange : mailChange, firstEntry, exceeds);
            }
            return calEntry.ID;
        }

        /// <summary>
        /// Removes the entry from the calendar (it stays in the database, invisible); its history
        /// gets a DELETE.
        /// </summary>
        public bool DeleteCalendarEntry(CalendarEntry entry)
        {
            // An entry never saved (ID 0) cannot be deleted; false comes back and nothing is
            // written.
            if (entry.ID == 0)
            {
                return false;
            }
            // The row is hidden first and a DELETE change is then recorded; DELETE has no display
            // priority, so ReadLastStatus still returns the status the entry had before.
            ExecuteNonQuery(SQL_HIDE_ENTRY, Param("@ENTRY_ID", SqlDbType.BigInt, (long)entry.ID));
            ExecuteNonQuery(SQL_INSERT_CHANGE, Param("@ENTRY_ID", SqlDbType.BigInt, (long)entry.ID), Param("@CHANGE_TYPE", SqlDbType.VarChar, CalendarEntryChangeTypes.DELETE),
                Param("@CHANGE_DATE", SqlDbType.DateTime, DateTime.Now), Param("@CHANGER_ID", SqlDbType.BigInt, (long)LoggedUser.ID));
            CalEntryCache_removeId(entry.ID);
            return true;
        }

        /// <summary>
        /// The years that calendar entries touch.
        /// </summary>
        public SortedSet<int> GetCalendarEntriesYearsList()
        {
            // A SortedSet keeps each year only once and in ascending order.
            SortedSet<int> years = new SortedSet<int>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_YEARS, connection);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    int first = ((DateTime)reader["entryStart"]).Year;
                    int last = ((DateTime)reader["entryEnd"]).Year;
                    // Adds every year the entry spans, not just its first and last: an entry from
                    // December 2023 to January 2025 adds 2023, 2024 and 2025.
                    for (int year = first; year <= last; year++)
                    {
                        years.Add(year);
                    }
                }
            }
            finally
            {
                connection.Close();
            }
            return years;
        }

        /// <summary>
        /// The entries of the user for a calculation: every visible entry touching the period with
        /// its days; cutEntries cuts them to the period (CutEntryForCalculation).
        /// </summary>
        public IEnumerable<CalendarEntry> GetCalculationEntriesOfUser(AbsenceUser user, DateTime startDate, DateTime endDate, bool cutEntries, bool overrideAuthenticated, bool loadInvisibles)
        {
            List<CalendarEntry> result = new List<CalendarEntry>();
            // Without a logged-in user an empty list comes back unless the caller overrides the
            // check.
            if (!LoggedUser.Authenticated && !overrideAuthenticated)
            {
                return result;
            }
            // The period is widened to whole days, as with adjustDates in
            // GetCalendarEntriesOfUser.
            foreach (CalendarEntry entry in ReadEntriesOfUser(user.ID, startDate.Date, EndOfDay(endDate)))
            {
                if (!loadInvisibles && !entry.Type.VisibleInApp)
                {
                    continue;
                }
                if (cutEntries)
                {
                    // The cut bounds are set on the entry that was read, and
                    // CutEntryForCalculation then returns a cut copy of it.
                    entry.CutStart = startDate.Date;
                    entry.CutEnd = endDate.Date;
                    result.Add(CutEntryForCalculation(entry));
                }
                else
                {
                    result.Add(entry);
                }
            }
            return result;
        }

        /// <summary>
        /// A copy of the entry cut to its CutStart and CutEnd: the dates, the half days at a cut
        /// end and the days outside are dropped. An entry without cut bounds comes back as a copy.
        /// </summary>
        public static CalendarEntry CutEntryForCalculation(CalendarEntry calEntry)
        {
            CalendarEntry cut = calEntry.DeepClone();
            // When the entry starts before the cut, it is moved to the cut date and loses its
            // afternoon start, because that half day belonged to a day now outside. Example: 28
            // February (afternoon) to 5 March cut to 1 to 31 March starts on 1 March as a full
            // day.
            if (cut.CutStart.HasValue && cut.EntryStart.Date < cut.CutStart.Value.Date)
            {
                cut.EntryStart = cut.CutStart.Value.Date;
                cut.StartNachmittag = false;
            }
            // Same as for the start: the end is moved back to the cut date and the morning-only
            // end is dropped.
            if (cut.CutEnd.HasValue && cut.EntryEnd.Date > cut.CutEnd.Value.Date)
            {
                cut.EntryEnd = cut.CutEnd.Value.Date;
                cut.EndVormittag = false;
            }
            if (cut.EntryDays != null)
            {
                // Keeps only the days from the new start date to the new end date, both inclusive.
                cut.EntryDays = cut.EntryDays.Where(d => d.DayDate.Date >= cut.EntryStart.Date && d.DayDate.Date <= cut.EntryEnd.Date).ToList();
                if (IsLeaveType(cut.Type))
                {
                    // For leave types the deduction is recomputed from the remaining days'
                    // multipliers; for other types UrlaubsAbZug stays as copied.
                    cut.UrlaubsAbZug = cut.EntryDays.Sum(d => d.DayMultiplier);
                }
            }
            return cut;
        }

        internal static DateTime EndOfDay(DateTime day)
        {
            // The last second of the day: 12 March 09:00 gives 12 March 23:59:59.
            return day.Date.AddDays(1).AddSeconds(-1);
        }

        /// <summary>
        /// The status of the entry as stored (its latest displayed change), null for none.
        /// </summary>
        internal string ReadLastStatus(ulong entryId)
        {
            // "as string" yields null for any result that is not a string, such as an entry with
            // no displayed change.
            return ExecuteScalar(SQL_SELECT_LAST_STATUS, Param("@ENTRY_ID", SqlDbType.BigInt, (long)entryId)) as string;
        }

        internal CalendarEntryList ReadEntriesOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            // Selects the user's visible entries that overlap the period, with deputies and
            // changers loaded.
            return ReadEntries(" AND userID = @USER_ID" + SQL_WHERE_RANGE, null, true, true,
                Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@START", SqlDbType.DateTime, startDate), Param("@END", SqlDbType.DateTime, endDate));
        }

        /// <summary>
        /// Reads the visible entries matching the condition, with type, user, deputies, changes
        /// (changers only with withChangers) and days. users collects the users read.
        /// </summary>
        internal CalendarEntryList ReadEntries(string condition, Dictionary<ulong, AbsenceUser> users, bool withDeputies, bool withChangers, params SqlParameter[] parameters)
        {
            // A dictionary is created when none is given, so each user is still loaded only once
            // per call.
            if (users == null)
            {
                users = new Dictionary<ulong, AbsenceUser>();
            }
            CalendarEntryList entries = new CalendarEntryList();
            // The types are read on every call. A type ID with no known type gets a placeholder
            // whose AbsName is "!", so the entry is still read.
            Dictionary<int, CalendarEntryType> types = ReadCalendarEntryTypes().ToDictionary(t => t.ID);
            // Kept in a list parallel to entries: index i holds the five deputy IDs of entries[i]
            // until they are resolved after the reader is closed.
            List<ulong?[]> deputyIds = new List<ulong?[]>();
            SqlConnection connection = GetConnection();
            try
            {
                // Sorted by start and then by ID, so entries with the same start come back in a
                // fixed order.
                SqlCommand command = NewCommand(SQL_SELECT_ENTRIES + condition + " ORDER BY entryStart, calendarEntryID", connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // ID columns are read as long and converted to ulong; the same conversion is
                    // used for every ID in this file.
                    CalendarEntry entry = new CalendarEntry((ulong)(long)reader["calendarEntryID"]);
                    entry.UserID = (ulong)(long)reader["userID"];
                    int typeId = (int)reader["calendarEntryTypeID"];
                    CalendarEntryType type;
                    entry.Type = types.TryGetValue(typeId, out type) ? type : new CalendarEntryType { ID = typeId, AbsName = "!" };
                    entry.EntryStart = (DateTime)reader["entryStart"];
                    entry.EntryEnd = (DateTime)reader["entryEnd"];
                    entry.EntryTimeStamp = (DateTime)reader["entryTimeStamp"];
                    // Only the IDs are taken here; the users are loaded in the second pass.
                    deputyIds.Add(new[] { NullableId(reader["deputyID"]), NullableId(reader["deputy2Id"]), NullableId(reader["deputy3Id"]), NullableId(reader["deputy4Id"]), NullableId(reader["deputy5Id"]) });
                    entry.deputyStatus1 = DeputyStatusOf(reader["status1"]);
                    entry.deputyStatus2 = DeputyStatusOf(reader["status2"]);
                    entry.deputyStatus3 = DeputyStatusOf(reader["status3"]);
                    entry.deputyStatus4 = DeputyStatusOf(reader["status4"]);
                    entry.deputyStatus5 = DeputyStatusOf(reader["status5"]);
                    entry.SerialID = (ulong)(long)reader["serialCalendarEntryID"];
                    entry.GroupId = (int)reader["groupId"];
                    entry.Comment = reader["comment"] as string;
                    // A missing day time counts as all day; the same string is used as both ID and
                    // name.
                    string dayTime = reader["calendarEntryDayTimeID"] as string ?? CalendarEntry.DayTimeAllDay;
                    entry.EntryDayTime = new CalendarEntryDayTime(dayTime, dayTime);
                    // The flags are stored as int, and only 1 means true.
                    entry.StartNachmittag = (int)reader["StartNachmittag"] == 1;
                    entry.EndVormittag = (int)reader["EndVormittag"] == 1;
                    entry.OverTime = (int)reader["overTimeMinutes"];
                    entries.Add(entry);
                }
            }
            finally
            {
                connection.Close();
            }
            // The second pass starts after the connection is closed, so EntryUser's loading does
            // not run while the reader is open.
            for (int i = 0; i < entries.Count; i++)
            {
                CalendarEntry entry = entries[i];
                entry.User = EntryUser(entry.UserID, users);
                if (withDeputies)
                {
                    ulong?[] ids = deputyIds[i];
                    // A missing first deputy becomes an empty AbsenceUser while missing deputies 2
                    // to 5 stay null; IdOrNull and UpdateDeputyStatus treat a null user and a user
                    // with ID 0 alike.
                    entry.Deputy = ids[0].HasValue ? EntryUser(ids[0].Value, users) : new AbsenceUser();
                    entry.Deputy2 = ids[1].HasValue ? EntryUser(ids[1].Value, users) : null;
                    entry.Deputy3 = ids[2].HasValue ? EntryUser(ids[2].Value, users) : null;
                    entry.Deputy4 = ids[3].HasValue ? EntryUser(ids[3].Value, users) : null;
                    entry.Deputy5 = ids[4].HasValue ? EntryUser(ids[4].Value, users) : null;
                }
            }
            // Attaches the history to every entry with one query per batch of IDs, sharing the
            // same user dictionary.
            ReadChanges(entries, users, withChangers);
            // Day rules are looked up once per user for this call, not once per entry.
            Dictionary<ulong, DayRules> rules = new Dictionary<ulong, DayRules>();
            foreach (CalendarEntry entry in entries)
            {
                DayRules rule;
                if (!rules.TryGetValue(entry.UserID, out rule))
                {
                    rule = DayRulesOf(entry.User);
                    rules[entry.UserID] = rule;
                }
                entry.EntryDays = CalculateEntryDays(entry, rule);
                // Only leave types get a deduction, the sum of the multipliers of their days;
                // every other type gets 0.
                entry.UrlaubsAbZug = IsLeaveType(entry.Type) ? entry.EntryDays.Sum(d => d.DayMultiplier) : 0m;
            }
            return entries;
        }

        private void ReadChanges(CalendarEntryList entries, Dictionary<ulong, AbsenceUser> users, bool withChangers)
        {
            // Maps each ID to its entry, so a change row can be attached to its entry directly.
            Dictionary<ulong, CalendarEntry> byId = entries.ToDictionary(e => e.ID);
            foreach (CalendarEntry entry in entries)
            {
                // Every entry gets an empty history first, so entries without changes have an
                // empty list rather than null.
                entry.ChangeEntries = new List<CalendarEntryChange>();
            }
            List<ulong> ids = byId.Keys.ToList();
            // The IDs go in batches of 500, each with its own IN list; 1200 entries give queries
            // with 500, 500 and 200 parameters.
            for (int first = 0; first < ids.Count; first += 500)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                // The names restart at @E0 in each batch, because each batch builds a new
                // parameter list.
                string names = ParameterList("@E", ids.Skip(first).Take(500).Select(id => (object)(long)id), SqlDbType.BigInt, parameters);
                // Rows are buffered so the reader and connection are closed before EntryUser may
                // load users.
                List<Tuple<ulong, string, DateTime, ulong>> rows = new List<Tuple<ulong, string, DateTime, ulong>>();
                SqlConnection connection = GetConnection();
                try
                {
                    SqlCommand command = NewCommand(string.Format(SQL_SELECT_CHANGES, names), connection);
                    command.Parameters.AddRange(parameters.ToArray());
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        rows.Add(Tuple.Create((ulong)(long)reader["calendarEntryID"], (string)reader["changeTypeID"], (DateTime)reader["changeDateTime"], (ulong)(long)reader["changerUserID"]));
                    }
                }
                finally
                {
                    connection.Close();
                }
                foreach (Tuple<ulong, string, DateTime, ulong> row in rows)
                {
                    // Without changers, a User holding only the ID stands in and nothing is loaded
                    // for it.
                    User changer = withChangers ? EntryUser(row.Item4, users) : new User(row.Item4, "", "");
                    // All changes of one entry come in the same batch, in query order, so each
                    // ChangeEntries list ends up sorted by time.
                    byId[row.Item1].ChangeEntries.Add(new CalendarEntryChange(row.Item2, string.Empty, row.Item3, changer) { calendarEntryID = row.Item1 });
                }
            }
        }

        /// <summary>
        /// The user of an entry with its unit (read once per call), an empty user for an unknown
        /// ID.
        /// </summary>
        internal AbsenceUser EntryUser(ulong userId, Dictionary<ulong, AbsenceUser> users)
        {
            AbsenceUser user;
            // A user already in the dictionary is returned without any query.
            if (users != null && users.TryGetValue(userId, out user))
            {
                return user;
            }
            // An ID that GetUser does not find gets a placeholder with that ID, marked visible, so
            // the entry still has a user.
            user = GetUser(userId, false, false, false, false, false, 1) ?? new AbsenceUser { ID = userId, Visible = true, AppVisible = true };
            if (users != null)
            {
                // Unknown IDs are stored as their placeholder, so they are also looked up only
                // once.
                users[userId] = user;
            }
            return user;
        }

        private static ulong? NullableId(object value)
        {
            // DBNull becomes null; any other value is read as a long and converted to ulong.
            return value == DBNull.Value ? (ulong?)null : (ulong)(long)value;
        }

        private static DeputyStatus DeputyStatusOf(object value)
        {
            // DBNull counts as no status; any other value is an int cast to the enum.
            return value == DBNull.Value ? DeputyStatus.NONE : (DeputyStatus)(int)value;
        }

        private static object IdOrNull(User user)
        {
            // No deputy, whether null or with ID 0, is saved as a null parameter value rather than
            // as 0.
            return user == null || user.ID == 0 ? null : (object)(long)user.ID;
        }

        private List<SqlParameter> EntryParameters(CalendarEntry entry)
        {
            // An entry without a day time is saved as all day, matching the default used when
            // reading.
            string dayTime = entry.EntryDayTime != null ? entry.EntryDayTime.ID : CalendarEntry.DayTimeAllDay;
            // The names fit both SQL_INSERT_ENTRY and SQL_UPDATE_ENTRY; the caller adds
            // @TIME_STAMP or @ENTRY_ID. A null SerialID is stored as 0.
            return new List<SqlParameter>
            {
                Param("@USER_ID", SqlDbType.BigInt, (long)entry.UserID),
                Param("@TYPE_ID", SqlDbType.Int, entry.Type.ID),
                Param("@START", SqlDbType.DateTime, entry.EntryStart),
                Param("@END", SqlDbType.DateTime, entry.EntryEnd),
                Param("@DEPUTY1", SqlDbType.BigInt, IdOrNull(entry.Deputy)),
                Param("@DEPUTY2", SqlDbType.BigInt, IdOrNull(entry.Deputy2)),
                Param("@DEPUTY3", SqlDbType.BigInt, IdOrNull(entry.Deputy3)),
                Param("@DEPUTY4", SqlDbType.BigInt, IdOrNull(entry.Deputy4)),
                Param("@DEPUTY5", SqlDbType.BigInt, IdOrNull(entry.Deputy5)),
                Param("@STATUS1", SqlDbType.Int, (int)entry.deputyStatus1),
                Param("@STATUS2", SqlDbType.Int, (int)entry.deputyStatus2),
                Param("@STATUS3", SqlDbType.Int, (int)entry.deputyStatus3),
                Param("@STATUS4", SqlDbType.Int, (int)entry.deputyStatus4),
                Param("@STATUS5", SqlDbType.Int, (int)entry.deputyStatus5),
                Param("@SERIAL_ID", SqlDbType.BigInt, (long)(entry.SerialID ?? 0)),
                Param("@GROUP_ID", SqlDbType.Int, entry.GroupId),
                Param("@COMMENT", SqlDbType.NVarChar, entry.Comment),
                Param("@DAY_TIME", SqlDbType.VarChar, dayTime),
                Param("@START_AFTERNOON", SqlDbType.Int, entry.StartNachmittag ? 1 : 0),
                Param("@END_MORNING", SqlDbType.Int, entry.EndVormittag ? 1 : 0),
                Param("@OVERTIME", SqlDbType.Int, entry.OverTime)
            };
        }

        /// <summary>
        /// The deputies' answers follow the change: an application asks each deputy, a deputy's
        /// approval or refusal is his answer, a cancel application asks them again.
        /// </summary>
        private void UpdateDeputyStatus(CalendarEntry entry, string change)
        {
            User[] deputies = { entry.Deputy, entry.Deputy2, entry.Deputy3, entry.Deputy4, entry.Deputy5 };
            // The statuses are copied into an array because they are enum values; the results are
            // written back to the entry at the end.
            DeputyStatus[] states = { entry.deputyStatus1, entry.deputyStatus2, entry.deputyStatus3, entry.deputyStatus4, entry.deputyStatus5 };
            for (int i = 0; i < deputies.Length; i++)
            {
                // A slot with no deputy is always reset to NONE, whatever the change.
                if (deputies[i] == null || deputies[i].ID == 0)
                {
                    states[i] = DeputyStatus.NONE;
                }
                else if (change == CalendarEntryChangeTypes.APPLICATION && states[i] == DeputyStatus.NONE)
                {
                    // An application asks only deputies who have not answered; a deputy who
                    // already approved keeps APPROVE.
                    states[i] = DeputyStatus.REQUEST;
                }
                else if (change == CalendarEntryChangeTypes.CANCELAPPLICATION)
                {
                    // A cancel application asks every deputy again, including those who approved.
                    states[i] = DeputyStatus.CANCELREQUEST;
                }
                else if (deputies[i].ID == LoggedUser.ID && change == CalendarEntryChangeTypes.DEPUTYAPPROVAL)
                {
                    // Only the slot of the logged-in user changes on a deputy's answer; the other
                    // deputies keep their states.
                    states[i] = DeputyStatus.APPROVE;
                }
                else if (deputies[i].ID == LoggedUser.ID && change == CalendarEntryChangeTypes.DEPUTYDISAPPROVAL)
                {
                    // A refusal resets the slot to NONE rather than to a separate refused state.
                    // Changes not handled above leave the states unchanged.
                    states[i] = DeputyStatus.NONE;
                }
            }
            // Writes the results back to the entry.
            entry.deputyStatus1 = states[0];
            entry.deputyStatus2 = states[1];
            entry.deputyStatus3 = states[2];
            entry.deputyStatus4 = states[3];
            entry.deputyStatus5 = states[4];
        }

        /// <summary>
        /// With multiple approval for the user and type, the first approval counts as partial; a
        /// second approver's approval completes it.
        /// </summary>
        private bool NeedsSecondApproval(CalendarEntry entry)
        {
            // Without multiple approval for this user and type, an approval is never partial.
            if (!ApprovalSettingFor(entry.UserID, entry.Type).MultipleApproval)
            {
                return false;
            }
            // A new entry has no stored history, so the list stays empty and the first approval is
            // partial.
            CalendarEntryList stored = new CalendarEntryList();
            if (entry.ID > 0)
            {
                stored.Add(new CalendarEntry(entry.ID));
                // Reads only the stored history, without loading the users who made the changes;
                // the check below needs only their IDs.
                ReadChanges(stored, null, false);
            }
            List<CalendarEntryChange> changes = stored.SelectMany(e => e.ChangeEntries).ToList();
            // Partial unless a stored PARTIALAPPROVAL was made by someone other than the logged-in
            // user.
            return !changes.Any(c => c.ChangeID == CalendarEntryChangeTypes.PARTIALAPPROVAL && c.ChangerUser != null && c.ChangerUser.ID != LoggedUser.ID);
        }

        /// <summary>
        /// Adds one parameter per value (@prefix0, @prefix1, ...) and returns their names for an
        /// IN list.
        /// </summary>
        internal static string ParameterList(string prefix, IEnumerable<object> values, SqlDbType type, List<SqlParameter> parameters)
        {
            // Each value gets its own parameter: prefix "@DEP" with values 5 and 7 gives "@DEP0,
            // @DEP1".
            List<string> names = new List<string>();
            foreach (object value in values)
            {
                string name = prefix + names.Count;
                names.Add(name);
                parameters.Add(Param(name, type, value));
            }
            // With no values, "NULL" is returned, so the query reads IN (NULL), which stays valid
            // SQL and matches no row.
            return names.Count == 0 ? "NULL" : string.Join(", ", names);
        }

        /// <summary>
        /// The German or English text, after the manager's language.
        /// </summary>
        internal string Text(string german, string english)
        {
            // Only the exact value "en" selects English; any other language, null included, gets
            // the German text.
            return Language == "en" ? english : german;
        }
    }
}
