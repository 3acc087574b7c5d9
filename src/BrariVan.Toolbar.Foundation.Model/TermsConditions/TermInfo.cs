/*
 * Data object for one terms document version, deserialized from the JSON keys id, appKey and
 * docType. ToString renders it as, for example, "TermVersionId: 5, AppKey: abc, DocType: doc".
 */
using System;
using BrariVan.Toolbar.DataAccess.TermsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
  public class TermInfo : ITermInfo
  {
    [JsonProperty("id")]
    public int TermVersionId { get; set; }

    [JsonProperty("appKey")]
    public string AppKey { get; set; }

    [JsonProperty("docType")]
    public string DocType { get; set; }

    public override string ToString()
    {
      return String.Format("{0}: {1}, {2}: {3}, {4}: {5}",
                           nameof(TermVersionId), TermVersionId,
                           nameof(AppKey), AppKey,
                           nameof(DocType), DocType);
    }
  }
}
