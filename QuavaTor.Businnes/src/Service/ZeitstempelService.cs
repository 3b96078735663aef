using EvroLor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Service für Zeitstempel
    /// </summary>
    public class ZeitstempelService
    {
    }
}
