namespace EvroLor.Utils
{
    /// <summary>
    /// Why a month can or cannot be closed.
    /// </summary>
    public class MonatAbschliessbarInfo
    {
    }
}
