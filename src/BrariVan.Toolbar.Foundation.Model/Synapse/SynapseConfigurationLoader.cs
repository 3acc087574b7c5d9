/*
 * Fetches Synapse configuration from the configuration service and writes each returned file into
 * the Synapse metadata directory. The timestamp of the last applied response is sent back with the
 * next request. File names that would resolve outside the directory are skipped with a warning.
 * Load catches and logs every exception, so periodic callers never see a failure. The timestamp is
 * the only state that carries over between calls.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.Foundation.IO;
    using global::Common.Logging;

    internal sealed class SynapseConfigurationLoader : ISynapseConfigurationLoader
    {
        private static readonly ILog Logger = LogManager.GetLogger<SynapseConfigurationLoader>();
        private readonly IToolbarDirectoriesProvider _directoriesProvider;
        private readonly ISynapseConfigurationServiceClient _synapseConfigurationServiceClient;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Starts as null, so the first request sends no timestamp; from then on it holds the value
        /// returned by the last response whose files were all written.
        /// </summary>
        private DateTimeOffset? _timestamp;

        public SynapseConfigurationLoader(
            IToolbarDirectoriesProvider directoriesProvider,
            Func<ISynapseConfigurationServiceClient> synapseConfigurationServiceClientFactory,
            Func<IFileSystem> fileSystemFactory)
        {
            Argument.RequireNotNull(directoriesProvider, nameof(directoriesProvider));
            Argument.RequireNotNull(synapseConfigurationServiceClientFactory, nameof(synapseConfigurationServiceClientFactory));
            Argument.RequireNotNull(fileSystemFactory, nameof(fileSystemFactory));

            _directoriesProvider = directoriesProvider;
            // Each factory is invoked once here, and the same client and file system serve every
            // later load.
            _synapseConfigurationServiceClient = synapseConfigurationServiceClientFactory();
            _fileSystem = fileSystemFactory();
        }

        public async Task Load()
        {
            try
            {
                await LoadSynapseConfiguration();
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Exception while loading Interop configuration from server", ex);
            }
        }

        private async Task LoadSynapseConfiguration()
        {
            Logger.InfoFormat("Loading Interop configuration from server");
            var configuration = await _synapseConfigurationServiceClient.LoadSynapseConfiguration(_timestamp);
            // A null response writes nothing and leaves the timestamp as it was.
            if (configuration != null)
            {
                foreach (var file in configuration.Files)
                {
                    // The file name comes from the server, and a rooted name or ".." segments can
                    // make the combined path resolve outside the directory, so it is checked
                    // before writing.
                    var path = Path.Combine(_directoriesProvider.SynapseMetadataDirectory, file.Name);
                    if (!IsInsideDirectory(_directoriesProvider.SynapseMetadataDirectory, path))
                    {
                        Logger.WarnFormat("Skipping {0} because it is outside of the metadata directory", file.Name);
                        continue;
                    }

                    Logger.InfoFormat("Writing {0}", path);
                    _fileSystem.WriteAllText(path, file.Content);
                }

                // The timestamp is updated only after every file is written. If a write throws, the
                // next request asks again from the old timestamp.
                _timestamp = configuration.Timestamp;
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the base gets a trailing separator so that a sibling
        /// such as "C:\Meta2\a" does not match base "C:\Meta". Given "C:\Meta", "C:\Meta\..\x.json"
        /// normalises to "C:\x.json" and is rejected. An empty base means the current directory.
        /// The comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
