using System;

namespace EvroLor.Common.Exceptions
{
    /// <summary>
    /// No user has the Windows account (SID) of the login.
    /// </summary>
    public class UnknownNtsidException : Exception
    {
        public UnknownNtsidException(string message) : base(message)
        {
        }

        public UnknownNtsidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
