// Stand-in for the EWS Managed API: an ExchangeService whose mailboxes live in a store named by Url (a file: URL is that XML file, any other URL the file <host>.xml in EWS_STANDIN_DATA or <temp>/ExchangeStandIn); no network.
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Exchange.WebServices.Data.Store;

namespace Microsoft.Exchange.WebServices.Data
{
    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public abstract class ExchangeCredentials
    {
        internal abstract string UserName { get; }

        public static implicit operator ExchangeCredentials(NetworkCredential credentials)
        {
            return new WebCredentials(credentials.UserName, credentials.Password, credentials.Domain);
        }
    }

    public class WebCredentials : ExchangeCredentials
    {
        private readonly string userName;

        public WebCredentials(string userName, string password)
            : this(userName, password, null)
        {
        }

        /// <summary>Only the user name counts: it names the service's mailbox; the store asks for no password.</summary>
        public WebCredentials(string userName, string password, string domain)
        {
            this.userName = userName;
        }

        internal override string UserName => userName;
    }

    /// <summary>A token names no user, so the service acts for its impersonated user or the Windows user.</summary>
    public class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
        }

        internal override string UserName => null;
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class Rule
    {
        public string DisplayName { get; set; }
    }

    public class RuleCollection : System.Collections.ObjectModel.ReadOnlyCollection<Rule>
    {
        internal RuleCollection(IList<Rule> rules) : base(rules)
        {
        }
    }

    public partial class ExchangeService
    {
        public ExchangeService()
            : this(ExchangeVersion.Exchange2013_SP1)
        {
        }

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; }

        /// <summary>Names the store: a file: URL is that XML file, any other URL the file &lt;host&gt;.xml in the data folder (MailboxStore).</summary>
        public Uri Url { get; set; }

        public ExchangeCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }

        /// <summary>The mailbox the service acts for when a folder names none.</summary>
        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        public IDictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Finds the EWS address for the domain of an e-mail address (or for a bare domain):
        /// https://autodiscover.DOMAIN/EWS/Exchange.asmx, which names that domain's store.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            string domain = (emailAddress ?? "").Trim();
            int at = domain.LastIndexOf('@');
            if (at >= 0)
                domain = domain.Substring(at + 1);
            if (domain.Length == 0 || Uri.CheckHostName(domain) == UriHostNameType.Unknown)
                throw new ServiceLocalException("The Autodiscover service couldn't be located for '" + emailAddress + "'.");
            Url = new Uri("https://autodiscover." + domain.ToLowerInvariant() + "/EWS/Exchange.asmx");
        }

        /// <summary>Converts a folder id between the EWS form and the hex entry id form (the hex digits of the EWS id).</summary>
        public AlternateIdBase ConvertId(AlternateIdBase id, IdFormat destinationFormat)
        {
            var folder = id as AlternatePublicFolderId;
            if (folder == null)
                throw new ServiceLocalException("Only public folder ids can be converted.");
            string ewsId = folder.Format == IdFormat.HexEntryId ? IdCodec.FromHex(folder.FolderId) : folder.FolderId;
            if (ewsId == null)
                throw new ServiceResponseException("Id is malformed.");
            return new AlternatePublicFolderId
            {
                Format = destinationFormat,
                FolderId = destinationFormat == IdFormat.HexEntryId ? IdCodec.ToHex(ewsId) : ewsId
            };
        }

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            return FindFolders(new FolderId(parentFolderName), view);
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view)
        {
            return MailboxStore.Use(this, false, data =>
            {
                var parent = data.ResolveFolder(parentFolderId, CurrentMailbox);
                var result = new List<Folder>();
                foreach (var child in parent.Children)
                {
                    if (result.Count >= view.PageSize)
                        break;
                    result.Add(Folder.FromStore(this, child));
                }
                return new FindFoldersResults(result, parent.Children.Count);
            });
        }

        /// <summary>The inbox rules of the service's own mailbox; the store keeps none, so the list is empty.</summary>
        public RuleCollection GetInboxRules()
        {
            return MailboxStore.Use(this, false, data =>
            {
                data.Mailbox(CurrentMailbox);
                return new RuleCollection(new List<Rule>());
            });
        }

        public OofSettings GetUserOofSettings(string smtpAddress)
        {
            return MailboxStore.Use(this, false, data => OofSettings.FromStore(data.Mailbox(smtpAddress).Oof));
        }

        public void SetUserOofSettings(string smtpAddress, OofSettings oofSettings)
        {
            MailboxStore.Use(this, true, data =>
            {
                data.Mailbox(smtpAddress).Oof = oofSettings.ToStore();
                return true;
            });
        }

        /// <summary>The impersonated user, else the user of the credentials, else the Windows user.</summary>
        internal string CurrentMailbox
        {
            get
            {
                if (ImpersonatedUserId != null && !string.IsNullOrWhiteSpace(ImpersonatedUserId.Id))
                    return ImpersonatedUserId.Id.Trim();
                string user = Credentials?.UserName;
                if (!string.IsNullOrWhiteSpace(user))
                    return user.Trim();
                return Environment.UserName;
            }
        }
    }
}
