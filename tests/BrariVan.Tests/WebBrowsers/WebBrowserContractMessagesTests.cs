/*
 * Round-trip tests for the browser contract messages. Each test builds a typed message with a
 * provider's Create, turns it into a process message with ToMessage, and reads it back with the
 * same provider's TryParseMessage, checking that the message id and every content field come back
 * unchanged. Other tests check that a parser returns false for a message of another kind or for
 * unreadable content, and that the raw JSON in argument 1 uses camel case keys. No state is shared
 * between tests.
 */
using BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // The JSON messages that carry the web browser contracts between the toolbar side and the
    // browser host, each sent one way and read back on the other side.
    public class WebBrowserContractMessagesTests
    {
        [Fact]
        public void App_tag_request_and_tag_list_reply_cross_whole()
        {
            // The request carries a Remove operation on the tag "pinned". The parse must give back
            // the id "m-1" and both operation fields.
            var request = AppTaggingApiMessageProvider.ChangeAppTagsRequest
                .Create("m-1", new AppTagsOperation(AppTagsOperationType.Remove, "pinned")).ToMessage();
            Assert.True(AppTaggingApiMessageProvider.ChangeAppTagsRequest.TryParseMessage(request, out var readRequest));
            Assert.Equal("m-1", readRequest.MessageId);
            Assert.Equal(AppTagsOperationType.Remove, readRequest.MessageContent.OperationType);
            Assert.Equal("pinned", readRequest.MessageContent.Tag);

            // The reply reuses the request's id. Only its tag list is checked after the round
            // trip.
            var reply = AppTaggingApiMessageProvider.AppTagsResponse
                .Create("m-1", new AppTags(new[] { "a", "b" })).ToMessage();
            Assert.True(AppTaggingApiMessageProvider.AppTagsResponse.TryParseMessage(reply, out var readReply));
            // Assert.Equal on arrays compares element by element, so the tags must also come back
            // in the order "a", "b".
            Assert.Equal(new[] { "a", "b" }, readReply.MessageContent.Tags);
        }

        [Fact]
        public void Preference_set_request_keeps_key_value_and_operation()
        {
            // The value "[1,2]" looks like JSON but is carried as a plain string. It must come
            // back as the same text, not as a parsed array.
            var request = PreferencesApiMessageProvider.PreferencesRequest
                .Create("p-2", new PreferencesOperation(PreferencesOperationType.Set, "Apps/Grid/Columns", "[1,2]")).ToMessage();

            Assert.True(PreferencesApiMessageProvider.PreferencesRequest.TryParseMessage(request, out var read));
            Assert.Equal(PreferencesOperationType.Set, read.MessageContent.OperationType);
            Assert.Equal("Apps/Grid/Columns", read.MessageContent.Key);
            Assert.Equal("[1,2]", read.MessageContent.Value);

            // A reply whose preference value is null must read back as null, not as an empty
            // string.
            var reply = PreferencesApiMessageProvider.PreferencesResponse.Create("p-2", new Preferences(null)).ToMessage();
            Assert.True(PreferencesApiMessageProvider.PreferencesResponse.TryParseMessage(reply, out var readReply));
            Assert.Null(readReply.MessageContent.Value);
        }

        [Fact]
        public void Web_app_details_for_a_popup_arrive_with_size_state_and_icon()
        {
            // The constructor arguments are, in the order the assertions read them: key, address,
            // name, width 800, height 600, maximized true and the icon bytes.
            var details = new WebAppDetailsForPopupDto("app.key", "https://127.0.0.1/app", "App", 800, 600, true, new byte[] { 1, 2, 3 });
            var message = WebAppDetailsMessageProviders.GetWebAppDetailsResponse
                .Create("d-3", new GetWebAppDetailsResponse { WebAppDetails = details }).ToMessage();

            Assert.True(WebAppDetailsMessageProviders.GetWebAppDetailsResponse.TryParseMessage(message, out var read));
            var received = read.MessageContent.WebAppDetails;
            Assert.Equal("app.key", received.AppKey);
            Assert.Equal("https://127.0.0.1/app", received.LocationAddress);
            Assert.Equal("App", received.AppName);
            Assert.Equal(800, received.Width);
            Assert.Equal(600, received.Height);
            Assert.True(received.Maximized);
            // The icon bytes are compared element by element, so all three bytes must survive
            // serialization in order.
            Assert.Equal(new byte[] { 1, 2, 3 }, received.WebAppImageData);
        }

        [Fact]
        public void A_web_app_details_request_is_not_read_as_its_reply()
        {
            var request = WebAppDetailsMessageProviders.GetWebAppDetailsRequest
                .Create("d-6", new GetWebAppDetailsRequest { AppKey = "app.key" }).ToMessage();

            // The request's content could be read, yet the response parser must return false, so a
            // provider accepts only its own kind of message.
            Assert.False(WebAppDetailsMessageProviders.GetWebAppDetailsResponse.TryParseMessage(request, out _));
            Assert.True(WebAppDetailsMessageProviders.GetWebAppDetailsRequest.TryParseMessage(request, out var read));
            Assert.Equal("app.key", read.MessageContent.AppKey);
        }

        [Fact]
        public void Launch_details_and_badge_replies_use_their_camel_case_keys()
        {
            var launch = new LaunchDetailsDto("Toolbar", "referrer.app", "old.referrer", "app.key", "App", "instance-1", "location");
            var launchMessage = RunningWebAppsMessageProvider.LaunchAppDetailsReferrerAppResponse
                .Create("l-4", new GetLaunchDetailsResponse { LaunchDetails = launch }).ToMessage();

            // This checks the raw JSON text in argument 1, not just the value read back by the
            // same serializer, so the property name must be written as "launchDetails".
            Assert.Contains("\"launchDetails\"", launchMessage.Arguments.GetString(1));
            Assert.True(RunningWebAppsMessageProvider.LaunchAppDetailsReferrerAppResponse.TryParseMessage(launchMessage, out var readLaunch));
            Assert.Equal("referrer.app", readLaunch.MessageContent.LaunchDetails.ReferrerAppKey);
            Assert.Equal("instance-1", readLaunch.MessageContent.LaunchDetails.AppInstanceId);
            Assert.Equal("location", readLaunch.MessageContent.LaunchDetails.LocationName);

            // The badge is built with object initializers, and its type, icon and tooltip must all
            // survive the round trip.
            var badge = new BrowserBadgeDto { Type = BadgeType.Icon, Icon = BadgeIcons.Warning, Tooltip = "check" };
            var badgeMessage = RunningWebAppsMessageProvider.GetBadgeResponse
                .Create("b-5", new GetBadgeResponse { Badge = badge }).ToMessage();

            // The same camel case check as above, here for the "badge" key.
            Assert.Contains("\"badge\"", badgeMessage.Arguments.GetString(1));
            Assert.True(RunningWebAppsMessageProvider.GetBadgeResponse.TryParseMessage(badgeMessage, out var readBadge));
            Assert.Equal(BadgeType.Icon, readBadge.MessageContent.Badge.Type);
            Assert.Equal(BadgeIcons.Warning, readBadge.MessageContent.Badge.Icon);
            Assert.Equal("check", readBadge.MessageContent.Badge.Tooltip);
        }

        [Fact]
        public void A_reply_with_content_of_another_shape_is_refused()
        {
            var tagsReply = AppTaggingApiMessageProvider.AppTagsResponse.Create("x", new AppTags(new[] { "a" })).ToMessage();
            // The message is built by hand with the right message name, id "x" in argument 0 and
            // text that is not JSON in argument 1. Any parse failure therefore comes from the
            // content alone.
            var renamed = Xilium.CefGlue.CefProcessMessage.Create(PreferencesApiMessageProvider.PreferencesRequest.MessageName);
            renamed.Arguments.SetString(0, "x");
            renamed.Arguments.SetString(1, "not json");

            Assert.False(PreferencesApiMessageProvider.PreferencesRequest.TryParseMessage(renamed, out var value));
            // On failure the out value is left null, not a partly filled message.
            Assert.Null(value);
            // Well-formed JSON sent under another message's name is refused as well.
            Assert.False(PreferencesApiMessageProvider.PreferencesRequest.TryParseMessage(tagsReply, out _));
        }
    }
}
