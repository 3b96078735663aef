namespace QuavaTor.Common
{
    /// <summary>
    /// The ranges the list of extended day definitions can be limited to. 1 to 3 hide
    /// definitions older than the range, 101 to 103 those later than it; the others show all.
    /// </summary>
    public enum ErwTagesdefinitionFilter
    {
        vonAnfang = 0,
        AnfangDiesenMonats = 1,
        AnfangDiesenQuartals = 2,
        AnfangDiesenJahres = 3,
        bisEnde = 100,
        EndeDiesenMonats = 101,
        EndeDiesenQuartals = 102,
        EndeDiesenJahres = 103
    }
}
