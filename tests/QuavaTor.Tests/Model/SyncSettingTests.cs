using System;
using System.Globalization;
using System.Threading;
using EvroLor.Utils.SyncService;
using Xunit;

namespace QuavaTor.Tests
{
    public class SyncSettingTests
    {
        private static SyncSetting Setting(string value)
        {
            // Type, id and name are fixed, so these tests vary only the stored value.
            return new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, 1, "X", value);
        }

        [Fact]
        public void ValuesAreReadInTheFormsTheyAreWritten()
        {
            Assert.True(Setting("True").ToBool());
            // Both "True" and "1" read as true; the argument is only the default for an unreadable
            // value.
            Assert.True(Setting("1").ToBool());
            Assert.False(Setting("0").ToBool(true));
            // Dates are read in the form yyyyMMdd, so "20240305" is 5 March 2024.
            Assert.Equal(new DateTime(2024, 3, 5), Setting("20240305").ToDateTime(DateTime.MinValue));
            Assert.Equal(12, Setting("12").ToInt(0));

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(7.5, Setting(7.5.ToString()).ToDouble(0));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MissingOrUnreadableValueGivesTheDefault()
        {
            Assert.True(Setting(null).ToBool(true));
            Assert.Equal(3, Setting("drei").ToInt(3));
            Assert.Equal(new DateTime(2025, 1, 2), Setting("").ToDateTime(new DateTime(2025, 1, 2)));

            var list = new SyncSettingsList { Setting("x") };
            // The list has no TagVonMonat setting, so ToInt gives the passed default and
            // ToMyString gives an empty string, not null.
            Assert.Equal(5, list.ToInt(SyncSettingsEnum.TagVonMonat, 5));
            Assert.Equal("", list.ToMyString(SyncSettingsEnum.TagVonMonat));
        }

        [Fact]
        public void EmailTemplatesAreBuiltFromTheirSettings()
        {
            var list = new SyncSettingsList
            {
                new SyncSetting(SyncSettingsTyp.EmailTemplate, 4, SyncSettingsEnum.EmailTemplateName.ToString(), "Erinnerung"),
                new SyncSetting(SyncSettingsTyp.EmailTemplate, 4, SyncSettingsEnum.EmailTemplateSubject.ToString(), "Betreff"),
                new SyncSetting(SyncSettingsTyp.EmailTemplate, 4, SyncSettingsEnum.EmailTemplate.ToString(), "Text"),
                new SyncSetting(SyncSettingsTyp.EWS, 5, SyncSettingsEnum.EmailTemplateName.ToString(), "kein Template")
            };

            EmailTemplate template = list.GetEmailTemplat(4);
            Assert.Equal("Erinnerung", template.Name);
            Assert.Equal("Betreff", template.SubjectTemplate);
            Assert.Equal("Text", template.Template);
            // Only settings of type EmailTemplate count, so id 5, stored as EWS, gives null.
            Assert.Null(list.GetEmailTemplat(5));
        }
    }
}
