namespace EvroLor.Utils
{
    /// <summary>
    /// The status ids a calendar entry's ActualStatus holds (the ChangeID of its latest change).
    /// </summary>
    public static class absenceStates
    {
        public const string APPLICATION = "APPLICATION";
        public const string APPROVAL = "APPROVAL";
        public const string PLAN = "PLAN";
        public const string CANCELAPPLICATION = "CANCELAPPLICATION";
    }
}
