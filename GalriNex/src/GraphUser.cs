/*
 * Defines the user record deserialized from Microsoft Graph JSON. Each property maps to the Graph
 * field named in its attribute, including "id" into ObjectId.
 */
using Newtonsoft.Json;

namespace GalriNex
{
    public class GraphUser
    {
        [JsonProperty("surname")]
        public string Surname { get; set; }
        [JsonProperty("givenName")]
        public string GivenName { get; set; }
        [JsonProperty("mail")]
        public string Mail { get; set; }
        [JsonProperty("userPrincipalName")]
        public string UserPrincipalName { get; set; }
        [JsonProperty("id")]
        public string ObjectId { get; set; }
    }
}
