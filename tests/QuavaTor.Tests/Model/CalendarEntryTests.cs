using System;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests
{
    public class CalendarEntryTests
    {
        /// <summary>
        /// Builds an entry with an APPLICATION change followed by the given status. The later
        /// change decides the status.
        /// </summary>
        private static CalendarEntry Entry(string calClass, DateTime start, DateTime end, string status, int minutes = 0)
        {
            var entry = new CalendarEntry { Type = new CalendarEntryType { CalClass = calClass }, EntryStart = start, EntryEnd = end, OverTime = minutes };
            entry.ChangeEntries.Add(new CalendarEntryChange("APPLICATION", "", start, null));
            entry.ChangeEntries.Add(new CalendarEntryChange(status, "", start, null));
            return entry;
        }

        [Fact]
        public void StatusIsTheLatestChange()
        {
            var day = new DateTime(2024, 3, 4);
            Assert.True(Entry("LEAVESUB_ABSENCE", day, day, "APPROVAL").IsCompleted);
            // A cancel request counts as pending and no longer as an application.
            var pending = Entry("LEAVESUB_ABSENCE", day, day, "CANCELAPPLICATION");
            Assert.True(pending.IsPending);
            Assert.False(pending.IsApplication);
            Assert.True(Entry("LEAVESUB_ABSENCE", day, day, "DISAPPROVAL").IsDeleted);
        }

        [Fact]
        public void OvertimeBalanceIsMadeMinusTaken()
        {
            var day = new DateTime(2024, 3, 4);
            var list = new CalendarEntryList
            {
                Entry("OVERTIME_MADE", day, day, "APPROVAL", 150),
                Entry("OVERTIME_TAKEN", day, day, "APPROVAL", 60),
                Entry("LEAVESUB_ABSENCE", day, day, "APPROVAL", 480)
            };
            // Made minus taken: 150 - 60 = 90 minutes, or 1.5 hours. The 480 absence minutes are
            // not counted.
            Assert.Equal(90, list.TotalOvertimeMinutes);
            Assert.Equal(1.5m, list.TotalOvertimeInHours);
            Assert.Equal(2.5m, list.OvertimeMadeInHours);
            Assert.Equal(1.0m, list.OvertimeTakenInHours);
        }

        [Fact]
        public void HalfDaysOnTheSameDayDoNotCollide()
        {
            // A sickness that ends in the morning of the day a leave starts in the afternoon.
            var morningEnd = Entry("SICKNESS", new DateTime(2024, 3, 4), new DateTime(2024, 3, 6), "APPROVAL");
            morningEnd.EndVormittag = true;
            var afternoon = Entry("LEAVESUB_ABSENCE", new DateTime(2024, 3, 6), new DateTime(2024, 3, 6), "APPROVAL");
            afternoon.EntryDayTime = new CalendarEntryDayTime(CalendarEntry.DayTimeAfternoon, "");

            // With true, half days count, and the morning end does not meet the afternoon start.
            // With false, the shared day alone is a collision.
            Assert.False(morningEnd.collidesWith(afternoon, true));
            Assert.True(morningEnd.collidesWith(afternoon, false));
            // Only the last day is a morning. The days before it are whole days.
            Assert.Equal(CalendarEntry.DayTimeMorning, morningEnd.GetEntryDayTime(new DateTime(2024, 3, 6)));
            Assert.Equal(CalendarEntry.DayTimeAllDay, morningEnd.GetEntryDayTime(new DateTime(2024, 3, 5)));
        }
    }
}
