/*
 * Carries an attachment's name, content type and bytes; Json.NET writes its type tag under
 * "@odata.type".
 */
using Newtonsoft.Json;

namespace GalriNex
{
    public class FileAttachmentModel
    {
        [JsonProperty("@odata.type")]
        public string ODataType { get; set; }
        public byte[] ContentBytes { get; set; }
        public string ContentType { get; set; }
        public string Name { get; set; }
    }
}
