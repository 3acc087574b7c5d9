/*
 * Uploads a user's log archive to the server as an XML document. Upload logs the request and hands
 * the work to the thread pool. The worker requires a SAML-authenticated session, reads and
 * base64-encodes the archive file, and wraps it with the user login, log type, text, a fixed
 * source tag, host name metadata as JSON, and one element per app with an issue. The XML is POSTed
 * over a client with keep-alive, a two minute timeout and retries enabled. Failures inside the
 * upload are logged as warnings rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.SendLogService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.SendLogService
{
    internal sealed class SendLogServiceClient : ISendLogServiceClient
    {
        #region Constants and Fields

        private const string UserLogsUrl = "/tbws/api/user/logs";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IFileSystem _fileSystem;
        private static readonly ILog Log = LogManager.GetLogger<SendLogServiceClient>();

        #endregion

        #region Constructors and Destructors

        public SendLogServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext, IFileSystem fileSystem)
        {
            Argument.RequireNotNull(toolbarContext, "toolbarContext");
            Argument.RequireNotNull(httpClientFactory, "httpClientFactory");
            Argument.RequireNotNull(fileSystem, "fileSystem");
            _httpClientFactory = httpClientFactory;
            _toolbarContext = toolbarContext;
            _fileSystem = fileSystem;
        }

        #endregion

        #region Public Methods and Operators

        public Task Upload(LogArchiveDto logArchiveDto, CancellationToken cancellationToken = default(CancellationToken))
        {
            Log.InfoFormat("Uploading logs: {0}.", logArchiveDto);
            // Runs the upload on the thread pool so the file read and XML building don't block the
            // caller; the token goes to both the scheduling and the HTTP post.
            return TaskHelper.RunOnThreadPool(() => this.UploadInternal(logArchiveDto, cancellationToken), cancellationToken);
        }

        #endregion

        #region Methods

        private async Task UploadInternal(LogArchiveDto logArchiveDto, CancellationToken cancellationToken)
        {
            try
            {
                // Skips the upload with a warning when there is no session or it isn't
                // SAML-authenticated, and the task still completes normally; the session supplies
                // userName below.
                if (_toolbarContext.Session == null || !_toolbarContext.AuthenticatedWithSaml)
                {
                    Log.Warn(string.Format("Failed to send logs after session expire: {0}.", logArchiveDto));
                    return;
                }

                var uri = new Uri(UserLogsUrl, UriKind.Relative);

                // The whole archive is read into memory, and base64 grows it by a third, e.g. a 3
                // MB archive becomes 4 MB of text.
                var content = Convert.ToBase64String(_fileSystem.ReadAllBytes(logArchiveDto.ArchiveFilePath));

                var metaData = new LogsRetrievalMetadata();
                metaData.ClientHostname = Environment.MachineName;
                var metaDataContent = JsonConvert.SerializeObject(metaData);
                // Element order is userName, content, type, text, source, meta, then zero or more
                // appsWithIssue elements, one per id.
                var doc = new XDocument(
                            new XElement("logData",
                                new XElement("userName", _toolbarContext.Session.UserLogin),
                                new XElement("content", content),
                                new XElement("type", logArchiveDto.ClientLogType),
                                new XElement("text", logArchiveDto.Text),
                                new XElement("source", "TOOLBAR_NG"),
                                new XElement("meta", metaDataContent),
                                logArchiveDto.AppsWithIssueIds.Select(a => new XElement("appsWithIssue", a))));

                var memoryStream = new MemoryStream();
                doc.Save(memoryStream);

                // Rewinds after Save so the post reads the XML from the start; without it the body
                // would be empty.
                memoryStream.Seek(0, SeekOrigin.Begin);

                // A new client is created for each upload.
                var result = await _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs2Min, RequestOption.EnableRetry)
                                                        .PostXmlAsync(uri, memoryStream, 1024, cancellationToken)
                                                        .ConfigureAwait(false);
                // A non-success status throws here and falls to the catch below, which logs it as
                // a warning.
                result.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                Log.Warn(string.Format("Upload logs failed: {0}.", logArchiveDto), ex);
            }
        }

        /// <summary>
        /// Serialized to JSON with a clientHostname key and sent as the text of the meta element.
        /// </summary>
        private class LogsRetrievalMetadata
        {
            #region Public Properties

            [JsonProperty("clientHostname")]
            public string ClientHostname { get; set; }

            #endregion
        }

        #endregion
    }
}
