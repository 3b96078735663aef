using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvroLor.Utils.Property
{
    /// <summary>
    /// A user-defined property of the users (e.g. a certificate with an expiry date) and, when
    /// loaded for a user, that user's value. The value is held typed by DataType and stored as
    /// text (StringValue). An expiry date can be watched by a mailing job (syncJobID).
    /// </summary>
    public class Property
    {
        public int propertyId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The program the property belongs to.
        /// </summary>
        public PropertyAppType appType { get; set; }

        public PropertyDataType DataType { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Whether the property is offered as a filter.
        /// </summary>
        public bool IsFilter { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The values a List property offers.
        /// </summary>
        public List<PropertyPredefinedValue> ListPredefinedValue { get; set; } = new List<PropertyPredefinedValue>();

        public bool BoolValue { get; set; }

        public decimal NumValue { get; set; }

        public string TextValue { get; set; }

        /// <summary>
        /// The chosen value of a List property (PropertyValueId).
        /// </summary>
        public int ListValueId { get; set; }

        /// <summary>
        /// The chosen list value as an item of ListPredefinedValue, as the list control of the
        /// custom fields tab binds it; null while none is chosen.
        /// </summary>
        public PropertyPredefinedValue SelectedPredefinedValue
        {
            get { return ListPredefinedValue.Find(v => v.PropertyValueId == ListValueId); }
            set { ListValueId = value != null ? value.PropertyValueId : 0; }
        }

        public bool ValueIsChanged { get; set; }

        /// <summary>
        /// The yes/no choice of the filter control shown for the property (main window, report
        /// options); null while nothing is chosen, so the filter does not apply.
        /// </summary>
        public bool? FilterBoolValue { get; set; }

        /// <summary>
        /// Whether a filter control is shown for the property: the filter controls are built
        /// for the visible properties.
        /// </summary>
        public bool IsFilterShow
        {
            get { return IsVisible; }
        }

        public DateTimeOffset? ExpiryDate { get; set; }

        /// <summary>
        /// Mailing before the expiry date: whether it is on, the e-mail template, who gets the mail
        /// and how often it repeats (NumFrequency units of PropertyFrequencyType FrequencyType).
        /// </summary>
        public bool HasMailingActive { get; set; }

        public int MailTemplateID { get; set; }

        public int Recipient { get; set; }

        public int FrequencyType { get; set; }

        public int NumFrequency { get; set; }

        /// <summary>
        /// The mailing job of the user's value and its next date.
        /// </summary>
        public int? syncJobID { get; set; }

        public DateTimeOffset? NextTermin { get; set; }

        /// <summary>
        /// The value as it is stored, in the form it is read back in (bool and decimal text of the
        /// current culture, the text itself, the ID of the chosen list value).
        /// </summary>
        public string StringValue
        {
            get
            {
                switch (DataType)
                {
                    case PropertyDataType.Boolean:
                        return BoolValue.ToString();
                    case PropertyDataType.Number:
                        return NumValue.ToString(CultureInfo.CurrentCulture);
                    case PropertyDataType.List:
                        return ListValueId.ToString(CultureInfo.CurrentCulture);
                    default:
                        return TextValue;
                }
            }
        }
    }
}
