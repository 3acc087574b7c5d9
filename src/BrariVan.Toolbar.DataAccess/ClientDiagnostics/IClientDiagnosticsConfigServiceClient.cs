using System.Threading.Tasks;
using System.Threading;

namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public interface IClientDiagnosticsConfigServiceClient
    {
        /// <summary>
        /// Returns the full config.
        /// </summary>
        Task<IClientDiagnosticsConfigDto> GetFullClientDiagnosticsConfig(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns the part of config specific to apps. Others are missing.
        /// </summary>
        Task<IClientDiagnosticsConfigDto> GetClientDiagnosticsConfig(string[] appKeys);
    }
}
