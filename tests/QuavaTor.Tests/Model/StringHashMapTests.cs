using System.Linq;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests
{
    public class StringHashMapTests
    {
        [Fact]
        public void FirstValueOfAKeyStaysUntilTheKeyIsRemoved()
        {
            // The settings reader adds the newest dated row first; later rows must not win.
            var map = new StringHashMap();
            map.Add("ZuschlagAktivMA", "True");
            // A second Add for a key already present keeps the first value.
            map.Add("ZuschlagAktivMA", "False");
            Assert.Equal("True", map.Value("ZuschlagAktivMA"));

            // Only after Remove can a later Add set the key again.
            map.Remove("ZuschlagAktivMA");
            map.Add("ZuschlagAktivMA", "False");
            Assert.Equal("False", map.Value("ZuschlagAktivMA"));
        }

        [Fact]
        public void MissingKeyGivesNullAndKeysKeepTheirOrder()
        {
            var map = new StringHashMap();
            map.Add("title", "Titel");
            map.Add("header", 7);
            map.Add("footer", null);

            Assert.Null(map.Value("Worktype"));
            Assert.False(map.ContainsKey("Worktype"));
            Assert.True(map.ContainsKey("footer"));
            // Keys and entries come back in insertion order, and a key added with a null value
            // still counts as present.
            Assert.Equal(new[] { "title", "header", "footer" }, map.GetKeys());
            Assert.Equal(new object[] { "Titel", 7, null }, map.GetList().Select(e => e.Value));
        }
    }
}
