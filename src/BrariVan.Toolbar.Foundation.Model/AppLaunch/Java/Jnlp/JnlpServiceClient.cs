/*
 * Fetches a JNLP descriptor, keeps only the resources that fit Windows and the requested
 * architecture, and writes the descriptor into a local codebase folder. It then deletes stale
 * JARs, downloads missing or unversioned JARs and every native library, and unpacks native
 * archives. The result is returned as a JavaPackage. Progress runs from 0 up to
 * JnlpDownloadPercent for the descriptor and from there to 100 for the resources. JARs are queued
 * ahead of natives in one batch, and the unpack loop relies on that order to find the native
 * results by index.
 */
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal class JnlpServiceClient : IJnlpServiceClient
    {
        /// <summary>
        /// Boundary between the two progress ranges: the descriptor download reports into 0–20 and
        /// the resource batch into 20–100.
        /// </summary>
        private const int JnlpDownloadPercent = 20;
        private static readonly ILog Log = LogManager.GetLogger<JnlpServiceClient>();
        /// <summary>
        /// The two option sets differ only in their first flag; DownloadJnlp picks one from the
        /// SAML authentication state.
        /// </summary>
        private static readonly DownloadOptions JnlpDownloadOptions = new DownloadOptions(true, DownloadType.Sequential);
        private static readonly DownloadOptions JnlpDownloadOptionsWithoutWebSso = new DownloadOptions(false, DownloadType.Sequential);
        private readonly IToolbarContext _toolbarContext;
        private readonly IJnlpDeserializer _jnlpDeserializer;
        private readonly IFileDownloadService _fileDownloadService;
        private readonly IDownloadServiceClient _downloadServiceForJnlp;
        private readonly ISubProgressProvider _subProgressProvider;
        private readonly IFileSystem _fileSystem;
        private readonly IPathService _pathService;
        private readonly ICompressionService _compressionService;
        /// <summary>
        /// Used only as an anchor so relative hrefs can be parsed as URIs and their path taken
        /// apart from any query.
        /// </summary>
        private static readonly Uri BaseUri = new Uri("file://localhost/");
        private readonly ILocationProvider _locationProvider;

        public JnlpServiceClient(
            IToolbarContext toolbarContext,
            IJnlpDeserializer jnlpDeserializer,
            IFileDownloadService fileDownloadService,
            IDownloadServiceClient downloadServiceForJnlp,
            ISubProgressProvider subProgressProvider,
            IFileSystem fileSystem,
            IPathService pathService,
            ICompressionService compressionService,
            ILocationProvider locationProvider)
        {
            this._toolbarContext = toolbarContext;
            this._jnlpDeserializer = jnlpDeserializer;
            this._fileDownloadService = fileDownloadService;
            this._downloadServiceForJnlp = downloadServiceForJnlp;
            this._subProgressProvider = subProgressProvider;
            this._fileSystem = fileSystem;
            this._pathService = pathService;
            this._compressionService = compressionService;
            this._locationProvider = locationProvider;
        }

        public async Task<IJavaPackage> DownloadJavaPackage(string jnlpUrl, string targetFolder, bool isX64, IProgress<int> progress, CancellationToken cancellationToken)
        {
            progress.Report(0);

            var jnlpUri = new Uri(jnlpUrl, UriKind.Absolute);
            var jnlpParentPath = new Uri(jnlpUri, ".");

            var useWebSso = this._toolbarContext.AuthenticatedWithSaml;
            var jnlpContent = await this.DownloadJnlp(jnlpUri, progress, cancellationToken, useWebSso).ConfigureAwait(false);
            var jnlpDto = this.ExtractJnlpDto(jnlpContent, isX64);

            var codebaseUri = jnlpDto.Codebase == null ? jnlpParentPath : new Uri(jnlpDto.Codebase.TrimEnd('/') + "/");

            // Check whether or not the codebase is based off an LanriTia Server. If so there is no need to add an extra sub directory
            var environmentName = this._toolbarContext.Location?.Environment?.Name;
            // Stays false when the context has no location or environment, so such codebases
            // always get their own escaped subfolder.
            var isToBeCached = false;
            if (environmentName != null)
            {
                isToBeCached = this._locationProvider.GetLocations(environmentName).Any(x => x.ToolbarServerUri.IsBaseOf(codebaseUri));
            }

            // When the codebase belongs to a known server, files go straight into targetFolder.
            // Otherwise they go into a subfolder named after the escaped codebase URI, which keeps
            // different codebases apart.
            var codebaseFolder = isToBeCached ? targetFolder : Path.Combine(targetFolder, this._pathService.EscapePathPart(codebaseUri.ToString()));
            var jnlpFilePath = this.GetJnlpFilePath(jnlpUri, codebaseFolder);
            // On an app's first launch its folder does not exist yet.
            this._fileSystem.CreateDirectory(codebaseFolder);
            // The directory must exist before the descriptor is written into it.
            this._fileSystem.WriteAllText(jnlpFilePath, jnlpContent);

            var jarResources = jnlpDto.Resources.OfType<IJarResourceDto>().ToArray();
            try
            {
                // Failing to delete stale JARs is only logged, so the launch still goes ahead with
                // the files that remain.
                this.RemoveLegacyJars(codebaseFolder, jarResources);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Failed to remove some legacy JARs", ex);
            }

            var jarsToDownload = this.GetJarsToDownload(jarResources, codebaseFolder, codebaseUri);

            var nativesToDownload = this.GetNativesToDownload(jnlpDto.Resources.OfType<INativeLibResourceDto>().ToArray(), codebaseFolder, codebaseUri);

            // JARs come first and natives last. The unpack loop below depends on this order.
            var filesToDownload = jarsToDownload.Concat(nativesToDownload).ToArray();

            IDownloadResult[] downloadResults;
            try
            {
                Log.InfoFormat("Downloading {0} application resources...", filesToDownload.Count());
                var subProgress = this._subProgressProvider.CreateSubProgress(progress, JnlpDownloadPercent, 100);
                downloadResults = await this._fileDownloadService
                    .DownloadAsync(
                        filesToDownload,
                        cancellationToken,
                        subProgress,
                        useWebSso,
                        false)
                    .ConfigureAwait(false);

                Log.InfoFormat("Downloaded {0} application resources", filesToDownload.Count());
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex.IsDiskFull())
                {
                    throw;
                }

                throw new ApplicationException("An error occurred while downloading application files", ex);
            }

            // Native entries start right after the JARs. For example, with 3 JARs to download and
            // 2 natives, indices 3 and 4 are checked, and each result is matched to
            // filesToDownload by position.
            for (var i = jarsToDownload.Count; i < filesToDownload.Length; i++)
            {
                if (downloadResults[i].Status == DownloadStatus.Ok)
                {
                    this.UnpackNative(filesToDownload[i], codebaseFolder);
                }
            }

            // Lists every JAR resource, including those skipped because their versioned file
            // already existed, so the package describes the whole classpath.
            var downloadedResources = jarResources.Select(GetVersionedFileName);

            return new JavaPackage(jnlpDto, downloadedResources.ToArray(), codebaseFolder);
        }

        /// <summary>
        /// Deletes every .jar anywhere under codebaseFolder whose full path, compared in lower
        /// case, is not the versioned path of a JAR in the current descriptor. When the codebase
        /// folder is targetFolder itself, the scan covers that whole folder.
        /// </summary>
        private void RemoveLegacyJars(string codebaseFolder, IJarResourceDto[] jarResources)
        {
            var expectedJars = jarResources.Select(jar =>
                {
                    var versionedFileName = GetVersionedFileName(jar);
                    // GetFullPath normalises separators and relative segments so the expected
                    // paths compare equal to the enumerated ones.
                    return Path.GetFullPath(Path.Combine(codebaseFolder, versionedFileName));
                })
                .Select(p => p.ToLower());

            var existingJars = this._fileSystem.EnumerateFiles(codebaseFolder, "*.jar", SearchOption.AllDirectories)
                .Select(filePath => filePath.ToLower());
            var legacyJars = existingJars.Except(expectedJars);

            foreach (var legacyJar in legacyJars)
            {
                this._fileSystem.DeleteFileSafe(legacyJar);
            }
        }

        /// <summary>
        /// Decompresses a downloaded native into the codebase folder only when its extension is
        /// exactly ".jar". Other natives stay as downloaded. Any failure is rethrown as an
        /// ApplicationException.
        /// </summary>
        private void UnpackNative(FileDownloadInfo fileDownloadInfo, string codebaseFolder)
        {
            var targetFilePath = fileDownloadInfo.TargetFilePath;
            try
            {
                if (Path.GetExtension(targetFilePath) != ".jar")
                {
                    return;
                }

                this._compressionService.DecompressDirectory(
                    targetFilePath,
                    codebaseFolder);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("An error occurred while unpacking native files", ex);
            }
        }

        /// <summary>
        /// Builds download entries for the JARs. Each one is fetched from the codebase with a
        /// version-id query and stored under its versioned name. For example, href lib/app.jar with
        /// version 1.2 is requested as lib/app.jar?version-id=1.2 and saved as lib\1.2app.jar.
        /// </summary>
        private List<FileDownloadInfo> GetJarsToDownload(IJarResourceDto[] jars, string codebaseFolder, Uri codebaseUri)
        {
            Log.InfoFormat("There are {0} jars to download", jars.Count());
            var downloadInfos = new List<FileDownloadInfo>();
            foreach (var jar in jars)
            {
                var relativeFileUri = jar.Href;
                var fileVersion = jar.Version;
                var versionedFileName = GetVersionedFileName(jar);
                var destinationFilePath = GetPathInsideFolder(codebaseFolder, versionedFileName);

                var uri = new Uri(codebaseUri, GetVersionedFileUri(relativeFileUri, fileVersion));
                var fileDownloadInfo = new FileDownloadInfo(uri, destinationFilePath);
                // A versioned file that already exists is reused. An unversioned JAR is fetched
                // again every time because its name cannot show a change.
                if (this.FileIsNotVersionedOrIsMissing(
                    fileDownloadInfo.TargetFilePath,
                    fileVersion))
                {
                    downloadInfos.Add(fileDownloadInfo);
                }
                else
                {
                    Log.DebugFormat("Skipping JAR download: {0}", uri);
                }
            }

            return downloadInfos;
        }

        /// <summary>
        /// Natives have no version check and are always downloaded. Each is saved under its href
        /// path with the query removed.
        /// </summary>
        private List<FileDownloadInfo> GetNativesToDownload(INativeLibResourceDto[] natives, string codebaseFolder, Uri codebaseUri)
        {
            Log.InfoFormat("There are {0} natives to download", natives.Count());
            var downloadInfos = new List<FileDownloadInfo>();
            foreach (var nativeInfo in natives)
            {
                var relativeFileUri = nativeInfo.Href;
                var destinationFilePath = GetPathInsideFolder(codebaseFolder, RemoveQueryParams(relativeFileUri));

                var uri = new Uri(codebaseUri, relativeFileUri);
                var fileDownloadInfo = new FileDownloadInfo(uri, destinationFilePath);

                downloadInfos.Add(fileDownloadInfo);
            }

            return downloadInfos;
        }

        /// <summary>
        /// Rebuilds the DTO with only the resources that suit this system. Only the application
        /// description and codebase are carried over besides the filtered resources.
        /// </summary>
        private IJnlpDto ExtractJnlpDto(string jnlpContent, bool isX64)
        {
            var jnlpDto = this._jnlpDeserializer.Deserialize(jnlpContent);
            var resources = jnlpDto.Resources
                .Where(x => SuitsSystem(x, isX64))
                .ToArray();

            return new JnlpDto
                {
                    ApplicationDescription = jnlpDto.ApplicationDescription,
                    Codebase = jnlpDto.Codebase,
                    Resources = resources
                };
        }

        /// <summary>
        /// Resources that are not system-dependent are always kept. Dependent ones need Windows
        /// plus the matching architecture flag, so with isX64 true a resource with SuitsX64 false
        /// is dropped.
        /// </summary>
        private static bool SuitsSystem(IResourceDto resource, bool isX64)
        {
            var dependent = resource as ISystemDependentResourceDto;
            return dependent == null || (dependent.SuitsWindows && ((isX64 && dependent.SuitsX64) || (!isX64 && dependent.SuitsX86)));
        }

        private string GetJnlpFilePath(Uri jnlpUri, string targetFolder)
        {
            var fileName = Path.GetFileName(jnlpUri.LocalPath);
            var filePath = Path.Combine(targetFolder, fileName);

            return filePath;
        }

        /// <summary>
        /// Downloads the descriptor into memory, reporting into the 0–20 progress range. It returns
        /// the text only when the status is Ok and the MIME type is the JNLP media type. Otherwise
        /// it throws, after logging at most 1024 characters of any unexpected content.
        /// </summary>
        private async Task<string> DownloadJnlp(Uri jnlpUri, IProgress<int> progress, CancellationToken cancellationToken, bool useWebSso)
        {
            var subProgress = this._subProgressProvider.CreateSubProgress(progress, 0, JnlpDownloadPercent);

            Log.InfoFormat("Downloading JNLP file {0}", jnlpUri);
            using (var stream = new MemoryStream())
            {
                var options = useWebSso ? JnlpDownloadOptions : JnlpDownloadOptionsWithoutWebSso;

                var context = new DownloadContext(jnlpUri, stream, subProgress, null, options);
                var result = await this._downloadServiceForJnlp.DownloadAsync(context, cancellationToken).ConfigureAwait(false);
                if (result.Status == DownloadStatus.Ok)
                {
                    // The download leaves the stream at its end, so it must be rewound before
                    // reading.
                    stream.Position = 0;
                    var jnlpContent = new StreamReader(stream).ReadToEnd();
                    if (result.Metadata.MimeType != MediaType.ApplicationXJavaJnlpFile)
                    {
                        Log.DebugFormat("Improper JNLP:\n{0}", jnlpContent.TruncateLongString(1024));
                        throw new ApplicationException($"Unexpected jnlp media type: '{result.Metadata.MimeType}'.");
                    }

                    return jnlpContent;
                }

                throw new NotSupportedException(result.Status + " is not supported");
            }
        }

        /// <summary>
        /// True when the JAR has no version or its target file is absent, meaning it must be
        /// downloaded.
        /// </summary>
        private bool FileIsNotVersionedOrIsMissing(string filePath, string fileVersion)
        {
            return string.IsNullOrEmpty(fileVersion) || !this._fileSystem.FileExists(filePath);
        }

        private static string GetVersionedFileName(IJarResourceDto jar)
        {
            // Leading and trailing slashes are trimmed and the href is split on either separator
            // so the version can be prefixed to the last segment only. The parts are then joined
            // with backslashes.
            var parts = RemoveQueryParams(jar.Href).Trim('\\', '/').Split(new[] { '\\', '/' });
            var lastPartNum = parts.Length - 1;
            parts[lastPartNum] = jar.Version + parts[lastPartNum];
            return string.Join(@"\", parts);
        }

        private static string GetPathInsideFolder(string folder, string relativePath)
        {
            // The base path is normalised to end in exactly one separator. This way a sibling such
            // as C:\appsX cannot pass the prefix check for C:\apps. An empty folder falls back to
            // the current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // The combined path is fully resolved first, so hrefs climbing out with ".." are
            // caught here and rejected.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationException($"Resource path '{relativePath}' is outside the application folder.");
            }

            return fullPath;
        }

        private static string RemoveQueryParams(string relativeUri)
        {
            var fullUri = new Uri(BaseUri, relativeUri);
            // Only the path component is kept, dropping any query, and it stays percent-escaped,
            // so a space in the href appears as %20 in the file name.
            return fullUri.GetComponents(UriComponents.Path, UriFormat.UriEscaped);
        }

        private static string GetVersionedFileUri(string fileName, string fileVersion)
        {
            // An unversioned href is requested as is.
            return string.IsNullOrEmpty(fileVersion) ? fileName : fileName + "?version-id=" + fileVersion;
        }
    }
}
