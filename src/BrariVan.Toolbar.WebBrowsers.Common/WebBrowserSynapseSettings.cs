using BrariVan.Toolbar.WebBrowsers.Contracts;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Represents synapse feature settings
    /// </summary>
    public class WebBrowserSynapseSettings
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserSynapseSettings>();

        private WebBrowserSynapseSettings()
        {
        }

        /// <summary>
        /// Gets a value indicating whether feature is enable
        /// </summary>
        public bool Enable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether use EventSource transmission
        /// </summary>
        public bool UseEventSource { get; private set; }

        /// <summary>
        /// Gets web-socket endpoint
        /// </summary>
        public string Endpoint { get; private set; }

        /// <summary>
        /// Gets metadata directory path
        /// </summary>
        public string MetadataDirectory { get; private set; }

        /// <summary>
        /// Gets synapse action execute timeout in MS
        /// </summary>
        public int ActionTimeoutMs { get; private set; }

        /// <summary>
        /// Creates new instance WebBrowserSynapseSettings
        /// </summary>
        /// <param name="dto">DTO with synapse settings</param>
        /// <returns>Instance of WebBrowserSynapseSettings</returns>
        internal static WebBrowserSynapseSettings FromDto(WebBrowserSynapseSettingsDto dto)
        {
            // This trace is written before the null check, so it also appears when no settings are
            // produced.
            Log.TraceFormat("Creating Synapse settings from dto");
            // A null DTO yields null rather than an empty settings object. Callers of
            // WebBrowserHostSettings.SynapseSettings must therefore handle null.
            if (dto == null)
            {
                return null;
            }
            // The DTO's EnableEventSource maps onto UseEventSource, so the names differ between
            // the transport and this class.
            return new WebBrowserSynapseSettings
            {
                Enable = dto.Enable,
                UseEventSource = dto.EnableEventSource,
                Endpoint = dto.Endpoint,
                MetadataDirectory = dto.MetadataDirectory,
                ActionTimeoutMs = dto.ActionTimeoutMs,
            };
        }

        /// <summary>
        /// Gets string representation of object
        /// </summary>
        /// <returns>Synapse setting values</returns>
        public override string ToString()
        {
            // UseEventSource is not part of this text, so log output cannot show which
            // transmission mode is in use.
            return $"Enable: {Enable}, Endpoint: {Endpoint}, " +
                $"MetadataDirectory: {MetadataDirectory}, ActionTimeoutMs: {ActionTimeoutMs}";
        }
    }
}
