using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// One permission with whether it is given. BerechtigungenText holds the display texts.
    /// </summary>
    public class BerechtigungenItem
    {
        public static Dictionary<Berechtigungen, string> BerechtigungenText { get; } = new Dictionary<Berechtigungen, string>();

        public static List<BerechtigungenItem> BerechtigungenList { get; } = new List<BerechtigungenItem>();

        public Berechtigungen Item { get; }

        public bool IsChecked { get; set; }

        public BerechtigungenItem(Berechtigungen item, bool isChecked)
        {
            Item = item;
            IsChecked = isChecked;
        }
    }
}
