/*
 * Calls netapi32's NetServerEnum for level-100 records of the local domain and copies each
 * record's name into an ArrayList. It frees the native buffer in every case. A failing call, a
 * missing library or a missing entry point yields an empty list instead of an exception.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace QuavaTor
{
    /// <summary>
    /// The computers the Windows network browser lists in the machine's domain or workgroup
    /// (NetServerEnum); empty where the network browser is not available.
    /// </summary>
    public static class NetworkBrowser
    {
        /// <summary>
        /// With -1 as the preferred length, the API allocates a buffer large enough for all
        /// entries.
        /// </summary>
        private const int MAX_PREFERRED_LENGTH = -1;
        private const uint SV_TYPE_WORKSTATION = 0x00000001;
        private const uint SV_TYPE_SERVER = 0x00000002;
        private const int NERR_Success = 0;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVER_INFO_100
        {
            public int sv100_platform_id;
            public string sv100_name;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetServerEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen,
            out int entriesRead, out int totalEntries, uint serverType, string domain, IntPtr resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// The names of the servers (onlyServers) or of all computers.
        /// </summary>
        public static ArrayList GetNetworkComputers(bool onlyServers)
        {
            ArrayList computers = new ArrayList();
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int entriesRead;
                int totalEntries;
                // Worked value: onlyServers true gives 0x2; false gives 0x1 | 0x2 = 0x3, which
                // matches workstations as well as servers.
                uint type = onlyServers ? SV_TYPE_SERVER : SV_TYPE_WORKSTATION | SV_TYPE_SERVER;
                // A null server name queries the local computer and a null domain the primary
                // domain. Any non-zero result returns the still-empty list.
                if (NetServerEnum(null, 100, out buffer, MAX_PREFERRED_LENGTH, out entriesRead, out totalEntries, type, null, IntPtr.Zero) != NERR_Success)
                    return computers;
                int size = Marshal.SizeOf(typeof(SERVER_INFO_100));
                for (int i = 0; i < entriesRead; i++)
                {
                    // Records lie back to back. Record i starts i * size bytes after the buffer
                    // start; with 16-byte records on 64-bit, the third begins at offset 32.
                    SERVER_INFO_100 info = (SERVER_INFO_100)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(SERVER_INFO_100));
                    computers.Add(info.sv100_name);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
            finally
            {
                // Runs after a failed call too; the names were already copied into managed
                // strings.
                if (buffer != IntPtr.Zero)
                    NetApiBufferFree(buffer);
            }
            return computers;
        }
    }
}
