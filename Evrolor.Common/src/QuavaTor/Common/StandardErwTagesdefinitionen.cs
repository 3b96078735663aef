namespace QuavaTor.Common
{
    /// <summary>
    /// The defaults of the extended day definitions: whether they are on and the range filters
    /// the list starts with.
    /// </summary>
    public class StandardErwTagesdefinitionen
    {
        public bool ErwTagesdefinitionenAktiv { get; set; }

        public ErwTagesdefinitionFilter SelectedStandardfilterErwTagesdefVon { get; set; }

        public ErwTagesdefinitionFilter SelectedStandardfilterErwTagesdefBis { get; set; }
    }
}
