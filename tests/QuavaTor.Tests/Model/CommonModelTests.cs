using System;
using Evrolor.Common;
using Xunit;

namespace QuavaTor.Tests
{
    public class CommonModelTests
    {
        [Fact]
        public void WeeksRunMondayToSundayAndAreNumberedByIso()
        {
            // On a Sunday the week starts six days earlier, on Monday, and ends that Sunday.
            var sonntag = new DateTime(2024, 12, 29);
            Assert.Equal(new DateTime(2024, 12, 23), DateTimeUtil.GetFirstDayOfWeek(sonntag));
            Assert.Equal(sonntag, DateTimeUtil.GetLastDayOfWeek(sonntag));
            // ISO numbering: the Monday after a year's last Sunday can already be week 1, because
            // that week holds the next year's Thursday. A year's first Sunday can still be week 53
            // of the year before.
            Assert.Equal(1, DateTimeUtil.GetCalendarWeek(new DateTime(2024, 12, 30)));
            Assert.Equal(53, DateTimeUtil.GetCalendarWeek(new DateTime(2021, 1, 3)));
        }

        [Fact]
        public void MonthAndDayEnds()
        {
            Assert.Equal(new DateTime(2024, 2, 29), DateTimeUtil.GetLastDayOfMonth(new DateTime(2024, 2, 10)));
            // The month ends one millisecond before the next month starts, not at midnight of its
            // last day.
            Assert.Equal(new DateTime(2024, 3, 1).AddMilliseconds(-1), DateTimeUtil.GetEndOfMonth(new DateTime(2024, 2, 10)));
            var t = new DateTimeOffset(2024, 5, 6, 14, 30, 0, TimeSpan.FromHours(2));
            // The end of the day keeps the input's offset.
            Assert.Equal(new DateTimeOffset(2024, 5, 6, 23, 59, 59, 999, TimeSpan.FromHours(2)), DateTimeUtil.GetEndOfDay(t));
        }

        [Fact]
        public void StoredUniversalTimeGivesBackTheLocalClock()
        {
            var lokal = new DateTimeOffset(new DateTime(2019, 3, 1, 0, 0, 0, DateTimeKind.Local));
            // The "u" round trip yields a universal time. OffsetKCorrection turns it back into
            // local midnight.
            var gespeichert = DateTimeOffset.ParseExact(lokal.ToString("u"), "u", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(new DateTime(2019, 3, 1), DateTimeUtil.OffsetKCorrection(gespeichert));
        }

        [Fact]
        public void DurationsAreShownAsHoursAndMinutes()
        {
            // A negative duration gets a leading minus, and hours run past 24 instead of rolling
            // into days. With true, the result is decimal hours in the current culture.
            Assert.Equal("-1:05", TimeSpanUtil.getTimespanFormatted(TimeSpan.FromMinutes(-65), false));
            Assert.Equal("30:00", TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(30), false));
            Assert.Equal(7.5.ToString("0.00"), TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(7.5), true));
            // 90 seconds round up to 2 minutes.
            Assert.Equal(TimeSpan.FromMinutes(2), TimeSpanUtil.RoundMinutes(TimeSpan.FromSeconds(90)));
        }

        [Fact]
        public void WorkTimeCountsWithItsPercentage()
        {
            var az = new ArbeitszeitDefinition { WorkTime = 8, Prozentual = 50 };
            // 8 hours are 480 minutes, and at 50 percent that is 240.
            Assert.Equal(480, az.WorkTimeInMinuten());
            Assert.Equal(240, az.BerechnetTimeInMinuten());
        }
    }
}
