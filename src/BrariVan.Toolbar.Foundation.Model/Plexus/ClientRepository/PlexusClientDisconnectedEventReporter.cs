/*
 * Sends an analytics event through the MIS service client each time a Plexus client loses its
 * connection. The event carries the user, server address, toolbar and broker versions, the
 * reconnection counter, machine name, and the client's ids, type, connect time and lifespan. A
 * missing session or broker app falls back to fixed "Unknown" text, and the broker version is
 * looked up in the apps cache under a fixed app id.
 */
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Plexus.Interop;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository
{
    [ManualRegistration]
    internal class PlexusClientDisconnectedEventReporter : IPlexusClientDisconnectedEventReporter
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IBespokeMISServiceClient _bespokeMISServiceClient;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly IAppsCache _appsCache;


        public PlexusClientDisconnectedEventReporter(
            IToolbarContext toolbarContext,
            IBespokeMISServiceClient bespokeMISServiceClient,
            IToolbarVersionProvider toolbarVersionProvider,
            IAppsCache appsCache)
        {
            _toolbarContext = toolbarContext;
            _bespokeMISServiceClient = bespokeMISServiceClient;
            _toolbarVersionProvider = toolbarVersionProvider;
            _appsCache = appsCache;
        }


        /// <summary>
        /// reconnectionAttempt counts the disconnects already reported by the same run loop, so 0
        /// marks the first lost connection. PlexusClientRepository passes the value before
        /// incrementing it.
        /// </summary>
        public void ReportClientDisconnected(IClient client, DateTimeOffset connectionTime, TimeSpan clientLifeSpan, int reconnectionAttempt)
        {
            _bespokeMISServiceClient.RegisterEvent("TBNG", "plexus-client-disconnected", new Dictionary<string, string>
            {
                { "user-login", _toolbarContext.Session?.UserLogin ?? "Unknown user" },
                { "server-url", _toolbarContext.Location?.ToolbarServerUri?.AbsoluteUri },
                { "toolbar-version", _toolbarVersionProvider.Version },
                { "plexus-broker-version", GetPlexusBrokerVersion() },
                { "reconnection-attempt", reconnectionAttempt.ToString() },
                { "is-first-connection-lost", (reconnectionAttempt == 0).ToString() },
                { "client-hostname", Environment.MachineName },
                { "client-application-id", client.ApplicationId },
                { "client-app-instance-id", client.ApplicationInstanceId.String },
                { "client-connection-id", client.ConnectionId.String },
                { "client-type", client.GetType().Name },
                { "client-connection-time", connectionTime.ToString("g") },
                { "client-life-span", clientLifeSpan.ToString("g")},
            });
        }

        private string GetPlexusBrokerVersion()
        {
            const string plexusBrokerAppId = "PlexusBroker";
            var app = _appsCache.GetAppOrNull(plexusBrokerAppId);
            return app?.Version ?? "Unknown version";
        }
    }
}
