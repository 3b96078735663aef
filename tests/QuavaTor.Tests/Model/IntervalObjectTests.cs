using System;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Xunit;

namespace QuavaTor.Tests
{
    public class IntervalObjectTests
    {
        [Fact]
        public void OneShotJobsHaveNoRunAfterTheirFirst()
        {
            var sofort = new IntervalObject { Interval = Interval.Sofort };
            Assert.NotNull(sofort.GetNexttermin());
            // With true, the run after the first is asked for. One-shot jobs answer null.
            Assert.Null(sofort.GetNexttermin(true));

            var einmal = new IntervalObject { Interval = Interval.Einmal, SettingEinmalTag = new DateTime(2030, 5, 2), SettingEinmalUm = 7.5 };
            // The time is given in decimal hours: 7.5 is half past seven.
            Assert.Equal(new DateTime(2030, 5, 2, 7, 30, 0), einmal.GetNexttermin().Value.DateTime);
            Assert.Null(einmal.GetNexttermin(true));
        }

        [Fact]
        public void RepeatingJobsRunNextAfterNow()
        {
            var now = DateTime.Now;
            var taeglich = new IntervalObject { Interval = Interval.Täglich, SettingTaglichUm = 0 };
            // A daily job at hour 0 runs next at the coming midnight.
            Assert.Equal(now.Date.AddDays(1), taeglich.GetNexttermin(true).Value.DateTime);

            var woechentlich = new IntervalObject { Interval = Interval.Wöchentlich, SettingIsMontag = true, SettingWochentlichUm = 0 };
            DateTime next = woechentlich.GetNexttermin(true).Value.DateTime;
            Assert.Equal(DayOfWeek.Monday, next.DayOfWeek);
            // Next run is a Monday strictly after now and at most seven days ahead.
            Assert.True(next > now && next <= now.Date.AddDays(7));
        }
    }
}
