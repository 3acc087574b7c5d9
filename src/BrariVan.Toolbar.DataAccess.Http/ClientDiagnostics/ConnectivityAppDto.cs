/*
 * A connectivity group that also names an application by key and script language; both are left
 * out of written JSON when null.
 */
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    internal class ConnectivityAppDto : ConnectivityGroupDto, IConnectivityAppDto
    {
        [JsonProperty(PropertyName = "appKey", NullValueHandling = NullValueHandling.Ignore)]
        public string AppKey { get; set; }

        [JsonProperty(PropertyName = "scriptLanguage", NullValueHandling = NullValueHandling.Ignore)]
        public string ScriptLanguage { get; set; }
    }
}
