namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// This enum matches exact argument order in `renderer_chromium.cpp`, (`GetRendererAppArguments()`)
    ///  please update this if changing order of parameters in `renderer_chromium.cpp`
    /// </summary>
    public enum ChromiumRendererArgument
    {
        /// <summary>
        /// Whether Synapse is enabled or not
        /// <br/>
        /// Value:
        /// true/false
        /// </summary>
        EnableSynapse,

        /// <summary>
        /// Network endpoint of Synapse
        /// </summary>
        SynapseEndpoint,

        /// <summary>
        /// Synapse action timeout in milliseconds
        /// </summary>
        SynapseActionTimeout,

        /// <summary>
        /// Directory path to Synapse metadata files
        /// </summary>
        SynapseMetadataDirectory,

        /// <summary>
        /// Url of Toolbar's location page 
        /// <example>https://localhost:8089/</example>
        /// </summary>
        LocationBaseUrl,
    }

    /// <summary>
    /// Constants related to passing command-line parameters
    /// </summary>
    public static class CommandLineParameters
    {
        /// <summary>
        /// Url of log folder
        /// </summary>
        public const string LogDirectory = "abprof.log_dir";

        /// <summary>
        /// Name of current environment (Preview, Packaged, Port etc.)
        /// </summary>
        public const string ToolbarEnvironment = "toolbar.environment";

        /// <summary>
        /// KnownLocation property set from command line.
        /// </summary>
        public const string ToolbarLocation = "toolbar.location";

        /// <summary>
        /// Is this an internal location (e.g. (optimus, zima, chameleon) or just generic known location. 
        /// This plus ToolbarLocation will allow us to identify that this is a zima location.
        /// </summary>
        public const string ToolbarIsInternal = "toolbar.isInternal";

        /// <summary>
        /// Network specific url
        /// </summary>
        public const string ToolbarNetworkSpecific = "toolbar.networkspecific";

        /// <summary>
        /// Main Chromium-host callback url (clear this after successful verification)
        /// </summary>
        public const string ChromiumHostCallbackUrl = "toolbar.chromiumhost.callback";

        /// <summary>
        /// Type of the child chromium process
        /// </summary>
        public const string ChromiumChildProcessType = "type";
    }
}
