// Stand-in for the EWS Managed API: the errors the mailbox store answers with.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>An error the server reports, e.g. an item or folder that is not in the store.</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message) : base(message)
        {
        }
    }

    /// <summary>An error found before anything is sent, e.g. a service without Url.</summary>
    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message)
        {
        }
    }

    /// <summary>Reading a property of a new item that was never assigned.</summary>
    public class ServiceObjectPropertyException : Exception
    {
        public ServiceObjectPropertyException(string message) : base(message)
        {
        }
    }
}
