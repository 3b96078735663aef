namespace QuavaTor.Common
{
    /// <summary>
    /// One choice of a range filter (ErwTagesdefinitionFilter as ID) with its text.
    /// </summary>
    public class ErwTagesdefinitionFilterElement
    {
        public int ID { get; set; }

        public string Label { get; set; }

        public ErwTagesdefinitionFilterElement(int id)
        {
            ID = id;
        }

        public ErwTagesdefinitionFilterElement(int id, string label) : this(id)
        {
            Label = label;
        }
    }
}
