using Evrolor.Common.Core.Zeiterfassung;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The logged-in user as the time tracking takes it over from the absence management.
    /// </summary>
    public class Benutzer : ZeiterfassungUser
    {
    }
}
