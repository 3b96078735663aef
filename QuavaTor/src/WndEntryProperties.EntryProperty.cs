using System;

namespace QuavaTor
{
    public enum EntryPropertyRowTyp
    {
        Caption,
        Item
    }

    /// <summary>
    /// One row of WndEntryProperties: a section caption (with its image) or an item with its value.
    /// </summary>
    public class EntryProperty
    {
        public EntryPropertyRowTyp RowTyp { get; private set; }

        public string Caption { get; private set; }

        public string Value { get; private set; }

        public Uri ImageUri { get; private set; }

        public EntryProperty(EntryPropertyRowTyp rowTyp, string caption, string value, Uri imageUri)
        {
            RowTyp = rowTyp;
            Caption = caption;
            Value = value;
            ImageUri = imageUri;
        }
    }
}
