using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using EvroLor.Utils.Data.BL;

namespace Evrolor.Common
{
    /// <summary>
    /// Reads the update information of a product (an XML file on the update server with the
    /// newest version and the link to its installer) and tells whether it is newer than the
    /// running program.
    /// </summary>
    public class UpdateChecker
    {
        public delegate void UpdateHandler(bool update);

        /// <summary>
        /// Raised when the update information was read: true when the offered version is newer.
        /// </summary>
        public event UpdateHandler OnUpdate;

        private readonly Uri updateInfoUri;

        /// <summary>
        /// The newest version offered ("1.2.3.4"), once read.
        /// </summary>
        public string g_sUpdateVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Where the installer of that version can be downloaded, once read.
        /// </summary>
        public string g_sUpdateLink { get; private set; } = string.Empty;

        /// <summary>
        /// The address of the update information; an invalid address throws (UriFormatException).
        /// </summary>
        public UpdateChecker(string updateInfoUrl)
        {
            updateInfoUri = new Uri(updateInfoUrl);
        }

        /// <summary>
        /// Reads the update information, e.g. &lt;Update&gt;&lt;Version&gt;4.2.0.0&lt;/Version&gt;&lt;Link&gt;https://…/Setup.exe&lt;/Link&gt;&lt;/Update&gt;,
        /// and raises OnUpdate. When it cannot be read (no network, no such file, no version in
        /// it) nothing is raised and the failure is logged.
        /// </summary>
        public void RunUpdateCheck()
        {
            Version offered;
            try
            {
                string xml;
                using (WebClient client = new WebClient())
                {
                    xml = client.DownloadString(updateInfoUri);
                }
                XDocument doc = XDocument.Parse(xml);
                g_sUpdateVersion = ElementValue(doc, "Version");
                g_sUpdateLink = ElementValue(doc, "Link");
                offered = Version.Parse(g_sUpdateVersion);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, "Update check " + updateInfoUri);
                return;
            }
            OnUpdate?.Invoke(offered > RunningVersion());
        }

        private static string ElementValue(XDocument doc, string name)
        {
            XElement element = doc.Descendants().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            return element != null ? element.Value.Trim() : string.Empty;
        }

        private static Version RunningVersion()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return program.GetName().Version;
        }
    }
}
