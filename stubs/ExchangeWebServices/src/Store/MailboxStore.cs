// Stand-in for the Exchange server: finds the mailbox store a service's Url names (the XML file of a file: URL, else the file of the Url's host in the data folder) and runs each call against it.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data.Store
{
    internal static class MailboxStore
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// The folder of the servers' store files, one &lt;host&gt;.xml per server host: the
        /// environment variable EWS_STANDIN_DATA, else &lt;temp&gt;/ExchangeStandIn.
        /// </summary>
        private static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("EWS_STANDIN_DATA");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "ExchangeStandIn") : folder;
            }
        }

        /// <summary>
        /// Runs one call against the store of the service's Url. A file store is read before the
        /// call and, when the call writes, saved after it, with the file locked meanwhile.
        /// </summary>
        public static T Use<T>(ExchangeService service, bool write, Func<StoreData, T> call)
        {
            Uri url = service.Url;
            if (url == null)
                throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
            string path = url.IsFile ? url.LocalPath : Path.Combine(DataFolder, url.Host.ToLowerInvariant() + ".xml");
            lock (Sync)
            {
                using (var file = OpenLocked(path))
                {
                    StoreData data = file.Length > 0 ? StoreXml.Read(file) : new StoreData();
                    T result = call(data);
                    if (write || data.Changed || file.Length == 0)
                    {
                        file.SetLength(0);
                        StoreXml.Write(data, file);
                    }
                    return result;
                }
            }
        }

        /// <summary>Opens the store file for this process alone, waiting while another process holds it.</summary>
        private static FileStream OpenLocked(string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 100)
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
