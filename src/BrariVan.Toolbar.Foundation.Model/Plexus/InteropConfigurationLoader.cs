/*
 * Keeps the interop broker's metadata directory up to date by downloading a zipped metadata
 * archive from a relative server endpoint, copying its interop.json into the metadata directory,
 * and writing an apps.json produced by a local generator. Initialize runs one forced load, once,
 * through a Lazy. After that, the base sync job calls ExecuteJobAction on its schedule, and each
 * call reloads, with every fifth call forced. A failed load publishes an analytic failure event
 * and rethrows: the initial call's task faults, while scheduled calls log the exception and ignore
 * it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    internal sealed class InteropConfigurationLoader : BaseAuthenticatedSyncJob, IInteropConfigurationLoader
    {
        private static readonly ILog Log = LogManager.GetLogger<InteropConfigurationLoader>();

        private const string InteropJsonFileName = "interop.json";
        private const string AppsJsonFileName = "apps.json";

        private static readonly Uri RelativeUri = new Uri("/tbws/api/plexus-metadata", UriKind.Relative);
        /// <summary>
        /// With the 4.5-minute Frequency, every fifth tick forces a reload, which is roughly once
        /// every 22.5 minutes.
        /// </summary>
        private const int ForceReloadPeriod = 5;

        private readonly IInteropBrokerDirectoryProvider _dirProvider;
        private readonly BrariVan.Toolbar.Foundation.Model.Download.IFileDownloadService _fileDownloadService;
        private readonly BrariVan.Toolbar.Foundation.Compression.ICompressionService _compressionService;
        private readonly IFileSystem _fileSystem;
        private readonly IToolbarDirectoriesProvider _toolbarDirProvider;
        private readonly IInteropAppsConfigGenerator _interopAppsConfigGenerator;
        private readonly IAutopushAnalyticServiceClient _analyticServiceClient;
        private readonly Lazy<Task> _initializeTask;
        /// <summary>
        /// Counts every job tick, including ticks skipped before initialization finished.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Set in a finally block, so scheduled reloads start even when the initial load threw.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// The apps.json text last written by this instance; it is compared against freshly
        /// generated text to skip rewriting an unchanged file.
        /// </summary>
        private string _currentAppsJson;

        protected override TimeSpan Frequency => TimeSpan.FromMinutes(4.5);

        protected override Task ExecuteJobAction()
        {
            // The counter advances before the initialization check, so skipped ticks still count
            // toward the force period.
            _counter++;
            if (!_initialized)
            {
                return TaskHelper.CompletedTask;
            }

            // For example, on ticks 5, 10, 15 and so on, _counter % 5 is 0 and the reload is
            // forced; on other ticks it depends on the download status.
            return TaskHelper.LogAndIgnoreExceptions(Load(_counter % ForceReloadPeriod == 0), Log, "Exception while re-loading Plexus metadata");
        }

        public InteropConfigurationLoader(
            IInteropBrokerDirectoryProvider dirProvider,
            BrariVan.Toolbar.Foundation.Model.Download.IFileDownloadService fileDownloadService,
            ICompressionService compressionService,
            IFileSystem fileSystem,
            IToolbarDirectoriesProvider toolbarDirProvider,
            IInteropAppsConfigGenerator interopAppsConfigGenerator,
            IAutopushAnalyticServiceClient analyticServiceClient,
            IToolbarContext toolbarContext)
            : base(toolbarContext)
        {
            _dirProvider = dirProvider;
            _fileDownloadService = fileDownloadService;
            _compressionService = compressionService;
            _fileSystem = fileSystem;
            _toolbarDirProvider = toolbarDirProvider;
            _interopAppsConfigGenerator = interopAppsConfigGenerator;
            _analyticServiceClient = analyticServiceClient;
            // Lazy makes repeated or concurrent Initialize calls share one task, and a faulted
            // task is cached too, so calling Initialize again does not retry.
            _initializeTask = new Lazy<Task>(InitializeInternal);
        }

        public Task Initialize()
        {
            return _initializeTask.Value;
        }

        private async Task InitializeInternal()
        {
            try
            {
                Log.Info("Initializing");
                await Load(forceReload: true).ConfigureAwait(false);
            }
            finally
            {
                // Runs even when the forced load fails, so ExecuteJobAction can retry on later
                // ticks.
                _initialized = true;
            }
        }

        private async Task Load(bool forceReload = false)
        {
            try
            {
                Log.InfoFormat("Re-loading interop metadata from {0}, force = {1}", RelativeUri, forceReload);
                // forceReload is passed through so a forced reload asks the server again
                // instead of trusting cached change information.
                var downloadResult = await _fileDownloadService.DownloadAsync(
                    new FileDownloadInfo(RelativeUri, _dirProvider.MetadataZipFile), System.Threading.CancellationToken.None, force: forceReload);

                // The archive is extracted when forced, when the download reports Ok, or when the
                // metadata directory is missing, so an already cached zip is still unpacked into a
                // fresh directory.
                if (forceReload || downloadResult.Status == BrariVan.Toolbar.DataAccess.DownloadService.DownloadStatus.Ok ||
                    !_fileSystem.DirectoryExists(_dirProvider.MetadataDir))
                {
                    Log.Info($"Interop metadata re-loaded from server. Last modified date: {downloadResult.Metadata.LastModifiedDate}, size: {downloadResult.Metadata.Length}");

                    // A unique temp directory per load keeps extractions apart, and the finally
                    // block removes it whatever happens.
                    string tempDir = _toolbarDirProvider.GetUniqueTempDirectoryPath();
                    try
                    {
                        _compressionService.DecompressDirectory(_dirProvider.MetadataZipFile, tempDir);
                        string src = Path.Combine(tempDir, InteropJsonFileName);
                        string dst = Path.Combine(_dirProvider.MetadataDir, InteropJsonFileName);

                        // Only interop.json is taken from the archive and it overwrites the
                        // existing copy; any other extracted entries are discarded with the temp
                        // directory.
                        _fileSystem.CopyFile(src, dst, true);
                        IFileInfo fileInfo = _fileSystem.GetFileInfo(dst);

                        Log.Info("Interop metadata file " + fileInfo.FullName + " successfully updated. " + FormatFileInfo(fileInfo));
                    }
                    finally
                    {
                        _fileSystem.DeleteDirectorySafe(tempDir, true);
                    }
                }
                else
                {
                    Log.TraceFormat("Interop metadata not changed");
                }

                // apps.json is regenerated on every run but written only when forced or when its
                // text differs from the last written text; object.Equals uses string value
                // equality here.
                var appsConfig = _interopAppsConfigGenerator.GenerateAppsConfig();
                if (forceReload || !object.Equals(_currentAppsJson, appsConfig))
                {
                    string dst = Path.Combine(_dirProvider.MetadataDir, AppsJsonFileName);
                    _fileSystem.WriteAllText(dst, appsConfig);
                    _currentAppsJson = appsConfig;

                    Log.InfoFormat("Interop apps metadata file " + dst + " successfully updated. " + FormatFileInfo(_fileSystem.GetFileInfo(dst)));
                }
                else
                {
                    Log.TraceFormat("Interop apps metadata not changed");
                }
            }
            catch (Exception e)
            {
                // Only the exception's type name goes into the event; the rethrow lets
                // Initialize's task fault and lets the scheduled wrapper log the error.
                _analyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(FeatureCategories.BrokerOperation, "Load metadata failed", CoreObjects.InteropConfiguration, e.GetType().Name));
                throw;
            }
        }

        /// <summary>
        /// Builds a single log fragment such as "CreationTime: …; LastWriteTime: …; Length: …;
        /// SHA1: …" for the written file.
        /// </summary>
        private string FormatFileInfo(IFileInfo fileInfo)
        {
            return string.Join("; ",
                $"{ nameof(fileInfo.CreationTime) }: { fileInfo.CreationTime }",
                $"{ nameof(fileInfo.LastWriteTime) }: { fileInfo.LastWriteTime }",
                $"{ nameof(fileInfo.Length) }: { fileInfo.Length }",
                $"SHA1: { fileInfo.GetSha1() }");
        }
    }
}
