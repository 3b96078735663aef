using Evrolor.Common;
using Xunit;

namespace QuavaTor.Tests
{
    public class OverTimeOverviewItemTests
    {
        [Fact]
        public void SettingHoursNotifiesHoursString()
        {
            var item = new OverTimeOverviewItem("Saldo");
            string changed = null;
            item.PropertyChanged += (s, e) => changed = e.PropertyName;
            item.Hours = 2.5m;
            Assert.Equal("HoursString", changed);
        }
    }
}
