using System;

namespace EvroLor.Utils.Property
{
    /// <summary>
    /// A user's stored value of a property, as text, with its expiry date and mailing job.
    /// </summary>
    public class PropertyMetaValue
    {
        public int propertyId { get; set; }

        public string value { get; set; }

        public DateTimeOffset? expiryDate { get; set; }

        public int? syncJobID { get; set; }
    }
}
