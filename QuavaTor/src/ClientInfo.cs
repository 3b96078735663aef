using System;
using System.Reflection;

namespace QuavaTor
{
    public static class ClientInfo
    {
        public static Version ClientVersion
        {
            // This is the version of the assembly containing ClientInfo, which need not be the
            // started executable.
            get { return typeof(ClientInfo).Assembly.GetName().Version; }
        }

        // https://msdn.microsoft.com/de-de/library/77ttkc09.aspx
        public static string ApplicationInfoDescription
        {
            get
            {
                AssemblyName assemblyName = typeof(ClientInfo).Assembly.GetName();
                return $"{assemblyName.Name} v{assemblyName.Version.ToString()}";
            }
        }
    }
}
