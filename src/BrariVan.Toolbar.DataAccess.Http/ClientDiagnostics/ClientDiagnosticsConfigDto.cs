using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    /// <summary>
    /// The root of the diagnostics config: the per-application groups, under "items" like the
    /// groups' own items.
    /// </summary>
    internal sealed class ClientDiagnosticsConfigDto : IClientDiagnosticsConfigDto
    {
        [JsonProperty(PropertyName = "items", Required = Required.Always)]
        public ConnectivityAppDto[] Items { get; set; }

        IEnumerable<IConnectivityAppDto> IClientDiagnosticsConfigDto.ConnectivityDiagnosticItems => Items;
    }
}
