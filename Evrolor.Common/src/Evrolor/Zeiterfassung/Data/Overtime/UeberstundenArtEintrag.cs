using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Data.Overtime
{
    /// <summary>
    /// One kind of overtime entry (payout, credit, reduction, ...) as offered for choice, with its
    /// translated name.
    /// </summary>
    public class UeberstundenArtEintrag
    {
        public UberstundenEintragArt Art { get; set; }

        public string Description { get; set; }

        public UeberstundenArtEintrag(UberstundenEintragArt art, string description)
        {
            Art = art;
            Description = description;
        }

        /// <summary>
        /// The name, as a list shows it.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
