/*
 * Fetches the workspace list from the server's workspaces endpoint and deserializes it into
 * WorkspaceDto objects. Nothing is caught here: a non-success status or a deserialization error
 * reaches the caller.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.DataAccess.WorkspaceService;
using BrariVan.Toolbar.Foundation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.MyAppsService;
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.WorkspaceService
{
    /// <summary>
    /// Registered explicitly as a single instance in DataAccessHttpAutofacModule.
    /// </summary>
    [ManualRegistration]
    internal class WorkspacesServiceClient : IWorkspacesServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<WorkspacesServiceClient>();
        private const string WorkspacesUrl = "/tbws/api/workspaces";
        private static readonly Uri WorkspacesUri = new Uri(WorkspacesUrl, UriKind.Relative);
        private readonly IHttpClientFactory _httpClientFactory;

        public WorkspacesServiceClient(IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }

            this._httpClientFactory = httpClientFactory;
        }

        public async Task<IEnumerable<IWorkspaceDto>> GetWorkspaceDescriptions()
        {
            Log.Info("Loading workspaces from server");
            var client = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs10Sec, RequestOption.DisableRetry, true, null, null);
            var response = await client.GetAsync(WorkspacesUri, default(CancellationToken));
            // Throws on any non-2xx status, so the success log below is written only for a
            // successful response.
            response.EnsureSuccessStatusCode();
            // The concrete WorkspaceDto sequence is returned as IEnumerable<IWorkspaceDto> through
            // covariance.
            var result = await response.ReadContentAsAsync<IEnumerable<WorkspaceDto>>();
            Log.Info("Workspaces are loaded from server");
            return result;
        }
    }
}
