using System;

namespace EvroLor.Common.Exceptions
{
    /// <summary>
    /// No user could be found or logged in; the message is a resource key (e.g.
    /// "MsgLoginFailUser").
    /// </summary>
    public class UnknownUserException : Exception
    {
        public UnknownUserException(string message) : base(message)
        {
        }
    }
}
