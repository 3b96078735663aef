namespace EvroLor.Utils.Wawi
{
    /// <summary>
    /// Article number and names of an article of the merchandise database; every price row
    /// shows them.
    /// </summary>
    public abstract class WawiArtikelBasis
    {
        /// <summary>
        /// The article's id (WaWi_Artikel.ID).
        /// </summary>
        public int ID { get; set; }

        public string Artikelnummer { get; set; }

        public string Bezeichnungkurz { get; set; }

        public string bezeichnunglang { get; set; }
    }

    /// <summary>
    /// A row of WaWi_Artikel with its sales prices.
    /// </summary>
    public class WawiArtikel : WawiArtikelBasis
    {
        public WawiPriceChange ArtikelVK1 { get; set; } = new WawiPriceChange();

        public WawiPriceChange ArtikelVK2 { get; set; } = new WawiPriceChange();

        public WawiPriceChange ArtikelVK3 { get; set; } = new WawiPriceChange();

        public WawiPriceChange Sonderpreis { get; set; } = new WawiPriceChange();

        public WawiPriceChange ArtikelVK1Brutto { get; set; } = new WawiPriceChange();
    }

    /// <summary>
    /// A row of WaWi_ArtikelStaffelpreise: the graduated prices of an article from a quantity on.
    /// </summary>
    public class WawiArtikelStaffelpreise : WawiArtikelBasis
    {
        public decimal? abMenge { get; set; }

        public WawiPriceChange VKPreis1 { get; set; } = new WawiPriceChange();

        public WawiPriceChange VKPreis2 { get; set; } = new WawiPriceChange();

        public WawiPriceChange VKPreis3 { get; set; } = new WawiPriceChange();
    }

    /// <summary>
    /// A row of WaWi_PreislistenArtikel: the price of an article in a price list.
    /// </summary>
    public class WawiPreislistenArtikel : WawiArtikelBasis
    {
        public string Preisliste { get; set; }

        public WawiPriceChange Preis { get; set; } = new WawiPriceChange();
    }

    /// <summary>
    /// A row of WaWi_KontoArtikelListe: the price of an article for one customer account.
    /// </summary>
    public class WawiKontoArtikelListe : WawiArtikelBasis
    {
        public int? KontokorrentID { get; set; }

        public WawiPriceChange VKpreis { get; set; } = new WawiPriceChange();
    }

    /// <summary>
    /// A row of WaWi_KontoArtikelStaffelpreise: a graduated price of an article for one customer
    /// account.
    /// </summary>
    public class WawiKontoArtikelStaffelpreise : WawiArtikelBasis
    {
        public decimal? abMenge { get; set; }

        public int? KontokorrentID { get; set; }

        public WawiPriceChange VkPreis1 { get; set; } = new WawiPriceChange();
    }
}
