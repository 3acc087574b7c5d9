using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.UI.Screens.MainWindow;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The main window's alerts badge over the alerts app's unread-count stream: loading until the
    // first count, enabled while counts come, disabled when the stream fails; its command shows
    // the alerts.
    public class AlertsIndicatorTests
    {
        [Fact]
        public async Task The_badge_follows_the_unread_count_stream_and_turns_off_when_it_fails()
        {
            var counts = new Subject<int>();
            var alerts = new ToolbarUpdaterTests.Fake<IAlertsInteropSubscription>().Returns("GetNotificationsStreaming", counts);
            var indicator = new AlertsIndicatorViewModel(alerts.Object);

            indicator.Initialize();
            Assert.True(indicator.IsLoading);
            Assert.False(indicator.Enabled);

            counts.OnNext(4);
            Assert.Equal(4, indicator.UnreadAlertsCount);
            Assert.True(indicator.Enabled);
            Assert.False(indicator.IsLoading);

            await indicator.ShowElectronAlertsCommand.ExecuteAsync(null);
            Assert.Contains("ShowAllAlerts", alerts.Calls);

            counts.OnError(new InvalidOperationException("alerts app not running"));
            Assert.False(indicator.Enabled);
            Assert.False(indicator.IsLoading);
        }
    }
}
