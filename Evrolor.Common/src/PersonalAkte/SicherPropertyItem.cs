using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// An area of the personnel files with its display text.
    /// </summary>
    public class SicherPropertyItem
    {
        public static List<SicherPropertyItem> SicherPropertyList { get; } = new List<SicherPropertyItem>();

        public SicherProperty Item { get; }

        public string Text { get; }

        public SicherPropertyItem(SicherProperty item, string text)
        {
            Item = item;
            Text = text;
        }
    }
}
