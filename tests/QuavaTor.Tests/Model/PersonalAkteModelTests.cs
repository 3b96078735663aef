using System.Collections.Generic;
using Evrolor.Common.PersonalAkte;
using Xunit;

namespace QuavaTor.Tests
{
    public class PersonalAkteModelTests
    {
        [Fact]
        public void ContextChecksOnlyThePermissionsStoredForIt()
        {
            // BerechtigungenList and AllKontext are static and shared by every test in the
            // process, so both are cleared before use and again in finally.
            BerechtigungenItem.BerechtigungenList.Clear();
            BerechtigungenItem.BerechtigungenList.Add(new BerechtigungenItem(Berechtigungen.Lesen, false));
            BerechtigungenItem.BerechtigungenList.Add(new BerechtigungenItem(Berechtigungen.Loschen, false));
            var gespeichert = new List<BerechtigungenTemp>
            {
                new BerechtigungenTemp { SicherGruppeId = 3, Property = SicherProperty.Property, KontextId = 7, Berechtigung = Berechtigungen.Lesen },
                new BerechtigungenTemp { SicherGruppeId = 3, Property = SicherProperty.Property, KontextId = 8, Berechtigung = Berechtigungen.Loschen }
            };
            try
            {
                // Only stored rows whose KontextId matches PropertyId 7 count, so Loschen, stored
                // for context 8 of the same group, stays unchecked.
                var kontext = new KontextItem(3, new Property { PropertyId = 7, Name = "Abteilung" }, gespeichert);

                Assert.Contains(kontext, KontextItem.AllKontext);
                Assert.True(kontext.BerechtigungenValue.Find(b => b.Item == Berechtigungen.Lesen).IsChecked);
                Assert.False(kontext.BerechtigungenValue.Find(b => b.Item == Berechtigungen.Loschen).IsChecked);
            }
            finally
            {
                KontextItem.AllKontext.Clear();
                BerechtigungenItem.BerechtigungenList.Clear();
            }
        }
    }
}
