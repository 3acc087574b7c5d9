using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using Generated.BrariVan;
using Generated.BrariVan.Alerts;
using Google.Protobuf.WellKnownTypes;
using global::Plexus.Channels;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class AlertsInteropSubscriptionTests : IDisposable
    {
        /// <summary>
        /// A fresh broker working directory per test instance keeps runs from sharing a broker.
        /// </summary>
        private readonly string _brokerDir = "plexus-test-" + Guid.NewGuid();
        private IClient _alerts;
        private ToolbarClient _toolbar;

        /// <summary>
        /// The toolbar client is disposed first, before the alerts app whose service it consumes.
        /// </summary>
        public void Dispose()
        {
            _toolbar?.Dispose();
            _alerts?.Dispose();
        }

        /// <summary>
        /// Calls the type's first reflected constructor with every argument null, giving service
        /// implementations that the test never calls.
        /// </summary>
        private static T Unbound<T>() => (T)Activator.CreateInstance(typeof(T), new object[typeof(T).GetConstructors()[0].GetParameters().Length]);

        [Fact]
        public async Task TheToolbarStreamsTheAlertsAppsUnreadCountsAndAsksItToShowAllAlerts()
        {
            // Counts the ShowAllAlerts calls that reach the alerts app's handler.
            var shown = 0;
            _alerts = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.Alerts").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir)
                .WithProvidedService(AlertsDisplayService.Id, service => service
                    .WithServerStreamingMethod<Empty, UnreadAlertsCount>(AlertsDisplayService.GetUnreadAlertsCountStreamMethodId, async (request, stream, context) =>
                    {
                        // The stream sends two counts and then ends; that end is what lets ToList
                        // below finish.
                        await stream.WriteAsync(new UnreadAlertsCount { Count = 2 });
                        await stream.WriteAsync(new UnreadAlertsCount { Count = 5 });
                    })
                    .WithUnaryMethod<Empty, Empty>(AlertsDisplayService.ShowAllAlertsMethodId, (request, context) => { shown++; return Task.FromResult(new Empty()); }))
                .Build());
            await _alerts.ConnectAsync();
            // Only AlertsDisplayService is consumed, so every service implementation is unbound.
            // Only the broker directory is configured, so the toolbar joins the alerts app's
            // broker.
            _toolbar = new ToolbarClient(
                Unbound<ToolbarClient.AppLaunchServiceImpl>(), Unbound<ToolbarClient.PreferenceServiceImpl>(), Unbound<ToolbarClient.AuthServiceImpl>(),
                Unbound<ToolbarClient.WorkspaceServiceImpl>(), Unbound<ToolbarClient.PopupServiceImpl>(), Unbound<ToolbarClient.EntitlementServiceImpl>(),
                Unbound<ToolbarClient.AppManagementServiceImpl>(), Unbound<ToolbarClient.SecondaryLoginServiceImpl>(), Unbound<ToolbarClient.WebAppAuthenticationServiceImpl>(),
                Unbound<ToolbarClient.ToolbarUIFeedbackServiceImpl>(), Unbound<ToolbarClient.AppTaggingServiceImpl>(), Unbound<ToolbarClient.UtilitiesServiceImpl>(),
                Unbound<ToolbarClient.DebuggingServiceImpl>(), Unbound<ToolbarClient.AnalyticServiceImpl>(), Unbound<ToolbarClient.CitrixServiceImpl>(),
                options => options.WithBrokerWorkingDir(_brokerDir));
            await _toolbar.ConnectAsync();
            var provider = new ToolbarUpdaterTests.Fake<IToolbarClientProvider>().On("GetToolbarClient", _ => Task.FromResult<IToolbarClient>(_toolbar));
            var subscription = new AlertsInteropSubscription(provider.Object);

            // ToList waits for the stream to complete, and Timeout fails the test after 10 seconds
            // rather than hanging if it never does.
            var counts = await subscription.GetNotificationsStreaming().ToList().Timeout(TimeSpan.FromSeconds(10));
            await subscription.ShowAllAlerts();

            Assert.Equal(new List<int> { 2, 5 }, counts);
            Assert.Equal(1, shown);
        }
    }
}
