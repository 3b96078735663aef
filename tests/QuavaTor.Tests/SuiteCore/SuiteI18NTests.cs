/*
 * Checks SuiteI18N.Res. Under a German UI culture a known key gives its German text and an unknown
 * key comes back unchanged, and a language passed as an argument is expected to give the same
 * German text.
 */
using System.Globalization;
using System.Threading;
using Evrolor.Suite.Core.Services;
using Xunit;

namespace QuavaTor.Tests.SuiteCore
{
    public class SuiteI18NTests
    {
        [Fact]
        public void ResReadsTheLanguageFileOfTheUILanguageAndGivesBackUnknownKeys()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // LoadUserSettings switches the UI culture to the stored language.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Ja", SuiteI18N.Res("YesNoControlJa"));
                Assert.Equal("DialogKeinSolcherText", SuiteI18N.Res("DialogKeinSolcherText"));
            }
            finally
            {
                // Restores the earlier culture even when an assert fails, so later tests on this
                // thread are not left in German.
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void LanguageWithoutFileUsesTheDefaultLanguage()
        {
            Assert.Equal("Nein", SuiteI18N.Res("YesNoControlNein", "en-US"));
        }
    }
}
