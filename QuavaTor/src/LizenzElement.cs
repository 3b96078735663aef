namespace QuavaTor
{
    /// <summary>
    /// One row of the licence list of WndLizenzen: a product (master row) or one of its user
    /// counts or modules.
    /// </summary>
    public class LizenzElement
    {
        public string Produkt { get; set; }

        public string Beschreibung { get; set; }

        public string GueltigBis { get; set; }

        public string ErstelltDatum { get; set; }

        public string AnzahlPasiveUser { get; set; }

        public bool IsMasterProdukt { get; set; }
    }

    /// <summary>
    /// One row of the user counts of WndLizenzen: licensed, in use and still free.
    /// </summary>
    public class LizenzDetailElement
    {
        public string Bezeichnung { get; set; }

        public int Anzahl { get; set; }

        public int InBenutzung { get; set; }

        public int Rest { get; set; }
    }
}
