using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// Something settings and groups can be attached to: an employee or a time profile.
    /// </summary>
    public interface IKontext
    {
        ulong KtxId { get; }

        KontextTyp KtxTyp { get; }
    }
}
