namespace Evrolor.Common
{
    /// <summary>
    /// Order of the employees in a report (the report parameter "UserSortBy"). The report window
    /// sends it by the user's sort settings; the code names it in two spellings.
    /// </summary>
    public enum UserSortBy
    {
        /// <summary>The order the employees were selected in.</summary>
        None = 0,
        TIMETRACKING_ID = None,
        FirstName,
        LastName,
        SURNAME = LastName,
        PersonelNumber,
        NUMBER = PersonelNumber,
        Position,
        DEPARTMENT
    }
}
