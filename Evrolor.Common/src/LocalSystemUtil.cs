using System.Net;
using System.Net.Sockets;

namespace Evrolor.Common
{
    /// <summary>
    /// Name and address of this machine, recorded for the sync service and the client logins.
    /// </summary>
    public static class LocalSystemUtil
    {
        public static string GetLocalHostName()
        {
            return Dns.GetHostName();
        }

        /// <summary>
        /// The first IPv4 address of this host, or an empty string when it has none.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            foreach (IPAddress adresse in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (adresse.AddressFamily == AddressFamily.InterNetwork)
                {
                    return adresse.ToString();
                }
            }
            return "";
        }
    }
}
