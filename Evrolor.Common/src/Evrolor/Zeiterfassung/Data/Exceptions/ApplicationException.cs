using System;

namespace Evrolor.Zeiterfassung.Data.Exceptions
{
    /// <summary>
    /// A rule of the application was broken. The message is a text key for the client;
    /// Parameter holds the value the text names (e.g. the profile that cannot be deleted).
    /// </summary>
    public class ApplicationException : Exception
    {
        public string Parameter { get; }

        public ApplicationException(string message) : base(message)
        {
        }

        public ApplicationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ApplicationException(string message, string parameter) : base(message)
        {
            Parameter = parameter;
        }
    }
}
