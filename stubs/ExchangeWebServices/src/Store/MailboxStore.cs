// Stand-in for the Exchange server: finds the mailbox store a service's Url names (an XML file for a file: URL, else one kept in this process) and runs each call against it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data.Store
{
    internal static class MailboxStore
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, StoreData> InMemory = new Dictionary<string, StoreData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs one call against the store of the service's Url. A file store is read before the
        /// call and, when the call writes, saved after it, with the file locked meanwhile.
        /// </summary>
        public static T Use<T>(ExchangeService service, bool write, Func<StoreData, T> call)
        {
            Uri url = service.Url;
            if (url == null)
                throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
            lock (Sync)
            {
                if (!url.IsFile)
                {
                    string key = url.GetLeftPart(UriPartial.Path).TrimEnd('/');
                    if (!InMemory.TryGetValue(key, out StoreData data))
                    {
                        data = new StoreData();
                        InMemory[key] = data;
                    }
                    return call(data);
                }
                using (var file = OpenLocked(url.LocalPath))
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
