namespace EvroLor.Utils.Wawi
{
    /// <summary>
    /// A price table of the merchandise database offered for a price change, and whether its
    /// prices are changed by a percentage (else by typed values).
    /// </summary>
    public class WawiSqlTable
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsPercent { get; set; } = true;

        public WawiSqlTable(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
