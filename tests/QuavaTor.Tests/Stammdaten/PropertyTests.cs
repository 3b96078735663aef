/*
 * Tests employee properties through PropertyDB. A property is stored and values are attached to
 * user 0, and a value with an expiry date is linked to a sync job id. NeueProperty writes the
 * returned id onto the object, and every later call uses that id.
 */
using System;
using System.Linq;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Property;
using Xunit;

namespace QuavaTor.Tests.Stammdaten
{
    [Collection("Database")]
    public class PropertyTests
    {
        private static Property NeueProperty(string name, PropertyDataType typ)
        {
            Property property = new Property { Name = name, appType = PropertyAppType.Mitarbeiter, DataType = typ, IsVisible = true };
            property.propertyId = PropertyDB.SaveNewProperty(property);
            return property;
        }

        [Fact]
        public void EmployeePropertyIsSavedAndRead()
        {
            Property property = NeueProperty("Führerschein", PropertyDataType.Text);

            // As PropertyService.SavePropertyValue(userId, propertyId, value): the old value goes first.
            PropertyDB.DeleteValueOfProperty(0, property.propertyId);
            // Deleting before each add leaves only the second value, so the Single lookup below
            // finds one entry, "Klasse BE".
            PropertyDB.AddValueOfProperty(0, property.propertyId, "Klasse B");
            PropertyDB.DeleteValueOfProperty(0, property.propertyId);
            PropertyDB.AddValueOfProperty(0, property.propertyId, "Klasse BE");

            Assert.Contains(PropertyDB.GetPropertys(PropertyAppType.Mitarbeiter), p => p.propertyId == property.propertyId && p.Name == "Führerschein");
            // The property was saved with the Mitarbeiter app type, so it must not show up under
            // another app type.
            Assert.DoesNotContain(PropertyDB.GetPropertys(PropertyAppType.EvroLorPortable), p => p.propertyId == property.propertyId);
            Assert.Equal("Klasse BE", PropertyDB.GetMetaValueOfUser(0).Single(v => v.propertyId == property.propertyId).value);
        }

        [Fact]
        public void ExpiryDateValueKeepsItsMailingJobWhenChanged()
        {
            Property property = NeueProperty("Ersthelfer", PropertyDataType.Text);
            DateTimeOffset ablauf = new DateTimeOffset(2030, 5, 1, 0, 0, 0, TimeSpan.FromHours(2));

            // No value yet: nothing to link the job to.
            Assert.False(PropertyDB.AddSyncJobID2Property(0, property.propertyId, 77));

            Assert.True(PropertyDB.AddOrUpdateValueOfProperty(0, property.propertyId, "Kurs 2024", ablauf));
            Assert.True(PropertyDB.AddSyncJobID2Property(0, property.propertyId, 77));
            // Updating the existing value must keep the job link made after the first save, so job
            // 77 still leads to the changed text and date.
            Assert.True(PropertyDB.AddOrUpdateValueOfProperty(0, property.propertyId, "Kurs 2026", ablauf.AddYears(2)));

            PropertyMetaValue wert = PropertyDB.GetMetaValueOfSyncJob(77);
            Assert.Equal(property.propertyId, wert.propertyId);
            Assert.Equal("Kurs 2026", wert.value);
            Assert.Equal(ablauf.AddYears(2), wert.expiryDate);
            // A job id that was never linked gives null.
            Assert.Null(PropertyDB.GetMetaValueOfSyncJob(78));
        }
    }
}
