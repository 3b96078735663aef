using System;

namespace EvroLor.Common.Exceptions
{
    /// <summary>
    /// The password of a login is wrong.
    /// </summary>
    public class WrongPasswordException : Exception
    {
        public WrongPasswordException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
