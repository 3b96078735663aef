namespace EvroLor.Utils
{
    /// <summary>
    /// Which employees a search returns: active ones, passive ones, or both.
    /// </summary>
    public class MitarbeiterSuche
    {
        public bool aktiv { get; set; }

        public bool passiv { get; set; }
    }
}
