/*
 * Identifies one terms document version, read from the JSON fields id, appKey and docType.
 * ToString lists all three values.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.TermsService
{
    public class TermInfo : ITermInfo
    {
        [JsonProperty("id")] public int TermVersionId { get; set; }

        [JsonProperty("appKey")] public string AppKey { get; set; }

        [JsonProperty("docType")] public string DocType { get; set; }

        public override string ToString()
        {
            return $"{nameof(TermVersionId)}: {TermVersionId}, {nameof(AppKey)}: {AppKey}, {nameof(DocType)}: {DocType}";
        }
    }
}
