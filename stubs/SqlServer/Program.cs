// Stand-in for Microsoft SQL Server: listens on a loopback port and serves each client connection on its own thread.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        public static string DataFolder;
        public static string BackupFolder;
        public static bool Trace;

        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SqlServer.dll <port> [<data folder>]   (port 0: any free port)");
                return 2;
            }
            DataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "SqlServerStandIn"));
            BackupFolder = Path.Combine(DataFolder, "Backup");
            Directory.CreateDirectory(BackupFolder);
            Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";
            // Binds to loopback only. SQL Server can accept connections on any network interface
            // it is configured for.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + " data " + DataFolder);
            Console.Out.Flush();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(new Session(client).Run) { IsBackground = true }.Start();
            }
        }
    }
}
