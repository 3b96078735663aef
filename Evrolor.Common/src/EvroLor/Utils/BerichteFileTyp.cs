namespace EvroLor.Utils
{
    /// <summary>
    /// File type of a report or stored file, as stored (fileTyp). The code names several of
    /// them in more than one spelling.
    /// </summary>
    public enum BerichteFileTyp
    {
        PDF = 0,
        pdf = PDF,
        EXCEL = 1,
        Excel = EXCEL,
        excel = EXCEL,
        xls = EXCEL,
        EXCELXML = 2,
        PNG = 3,
        png = PNG,
        JPG = 4,
        jpg = JPG,
        SVG = 5,
        svg = SVG,
        DOWNLOAD_TEMPLATE = 6
    }

    /// <summary>
    /// What a stored file (LargeData) is for.
    /// </summary>
    public enum BericteContextTyp
    {
        UmB = 0,
        TEMPLATE,
        MAIL_TEMPLATE,
        MANDANT,
        // the logo of the mails of the sync service, and files of the sync service (sync settings tab)
        EMAIL,
        SyncService
    }
}
