using System;

namespace Evrolor.Zeiterfassung.Data.Exceptions
{
    /// <summary>
    /// A technical failure (database, I/O). The message is a text key for the client, the
    /// original error is kept as inner exception.
    /// </summary>
    public class SystemException : Exception
    {
        public SystemException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
