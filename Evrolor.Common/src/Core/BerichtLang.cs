namespace Evrolor.Common.Core
{
    /// <summary>
    /// Keys of report texts in a report's language map. Each key is its own name.
    /// </summary>
    public static class BerichtLang
    {
        public const string MA0020_NurAnwesendAbwesendSichtbar = "MA0020_NurAnwesendAbwesendSichtbar";
        public const string Urlaub_UrlaubsmanagerLServiceBerichtBerichtService_DatenNichtVerfuegbar = "Urlaub_UrlaubsmanagerLServiceBerichtBerichtService_DatenNichtVerfuegbar";
    }
}
