namespace QuavaTor.MWTabs
{
    /// <summary>
    /// An entry of a choice list: the text shown and the value it stands for.
    /// </summary>
    public class LabelValueObject
    {
        public LabelValueObject(string label, object value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Label;
        }
    }
}
