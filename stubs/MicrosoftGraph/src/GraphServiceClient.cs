// Stand-in for Microsoft.Graph 4.x: the client, its authentication provider and the group requests the code builds; graph.microsoft.com can't be reached from here, so every request fails as an unreachable host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Azure.Core;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
    }

    /// <summary>The provider of a token credential; no request is ever sent, so it never asks for a token.</summary>
    internal class TokenCredentialAuthProvider : IAuthenticationProvider
    {
    }

    public class QueryOption
    {
        public QueryOption(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>A date and time with the name of its time zone, as Graph exchanges them.</summary>
    public class DateTimeTimeZone
    {
        public DateTime DateTime { get; set; }
        public string TimeZone { get; set; }
    }

    public class DirectoryObject
    {
        public string Id { get; set; }
    }

    public class Group : DirectoryObject
    {
        public string DisplayName { get; set; }
    }

    public class GraphServiceClient
    {
        internal const string BaseUrl = "https://graph.microsoft.com/v1.0";

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
        {
            AuthenticationProvider = authenticationProvider;
        }

        public GraphServiceClient(TokenCredential tokenCredential, IEnumerable<string> scopes = null)
            : this(new TokenCredentialAuthProvider())
        {
        }

        public IAuthenticationProvider AuthenticationProvider { get; }

        public GraphServiceGroupsCollectionRequestBuilder Groups => new GraphServiceGroupsCollectionRequestBuilder(BaseUrl + "/groups");

        /// <summary>Sending a request: the Graph host is out of reach here, so this fails as a missing host does.</summary>
        internal static Task<T> Send<T>(string url, IEnumerable<KeyValuePair<string, string>> query)
        {
            string full = url + (query.Any() ? "?" + string.Join("&", query.Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value))) : "");
            var failed = new TaskCompletionSource<T>();
            failed.SetException(new HttpRequestException("No such host is known: " + new Uri(full).Host + " (" + full + ")"));
            return failed.Task;
        }
    }

    public class GraphServiceGroupsCollectionRequestBuilder
    {
        private readonly string url;

        internal GraphServiceGroupsCollectionRequestBuilder(string url)
        {
            this.url = url;
        }

        public GroupRequestBuilder this[string id] => new GroupRequestBuilder(url + "/" + id);

        public GraphServiceGroupsCollectionRequest Request(IEnumerable<QueryOption> options = null)
        {
            return new GraphServiceGroupsCollectionRequest(url, options);
        }
    }

    /// <summary>A request with its query options; Filter and OrderBy add $filter and $orderby.</summary>
    public abstract class BaseRequest
    {
        internal BaseRequest(string url, IEnumerable<QueryOption> options)
        {
            Url = url;
            foreach (var option in options ?? Enumerable.Empty<QueryOption>())
                QueryOptions.Add(new KeyValuePair<string, string>(option.Name, option.Value));
        }

        internal string Url { get; }
        internal List<KeyValuePair<string, string>> QueryOptions { get; } = new List<KeyValuePair<string, string>>();
    }

    public class GraphServiceGroupsCollectionRequest : BaseRequest
    {
        internal GraphServiceGroupsCollectionRequest(string url, IEnumerable<QueryOption> options) : base(url, options)
        {
        }

        /// <summary>A header changes nothing of a request that fails before it is sent, so it is not kept.</summary>
        public GraphServiceGroupsCollectionRequest Header(string headerName, string headerValue)
        {
            return this;
        }

        public GraphServiceGroupsCollectionRequest Filter(string value)
        {
            QueryOptions.Add(new KeyValuePair<string, string>("$filter", value));
            return this;
        }

        public GraphServiceGroupsCollectionRequest OrderBy(string value)
        {
            QueryOptions.Add(new KeyValuePair<string, string>("$orderby", value));
            return this;
        }

        public Task<GraphServiceGroupsCollectionPage> GetAsync()
        {
            return GraphServiceClient.Send<GraphServiceGroupsCollectionPage>(Url, QueryOptions);
        }
    }

    public class GraphServiceGroupsCollectionPage : List<Group>
    {
    }

    public class GroupRequestBuilder
    {
        private readonly string url;

        internal GroupRequestBuilder(string url)
        {
            this.url = url;
        }

        public GroupMembersCollectionWithReferencesRequestBuilder Members => new GroupMembersCollectionWithReferencesRequestBuilder(url + "/members");
    }

    public class GroupMembersCollectionWithReferencesRequestBuilder
    {
        private readonly string url;

        internal GroupMembersCollectionWithReferencesRequestBuilder(string url)
        {
            this.url = url;
        }

        public GroupMembersCollectionWithReferencesRequest Request(IEnumerable<QueryOption> options = null)
        {
            return new GroupMembersCollectionWithReferencesRequest(url, options);
        }
    }

    public class GroupMembersCollectionWithReferencesRequest : BaseRequest
    {
        internal GroupMembersCollectionWithReferencesRequest(string url, IEnumerable<QueryOption> options) : base(url, options)
        {
        }

        public Task<GroupMembersCollectionWithReferencesPage> GetAsync()
        {
            return GraphServiceClient.Send<GroupMembersCollectionWithReferencesPage>(Url, QueryOptions);
        }
    }

    /// <summary>One page of members; NextPageRequest is null on the last page.</summary>
    public class GroupMembersCollectionWithReferencesPage : List<DirectoryObject>
    {
        public GroupMembersCollectionWithReferencesRequest NextPageRequest { get; set; }
    }
}
