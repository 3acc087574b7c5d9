/*
 * Round-trips each Chromium process message through its ToMessage and TryParseMessage pair, the
 * way the browser host and the renderer exchange them. Each test creates a message, turns it into
 * a CefProcessMessage and parses it back with the static parser of the same type. Every field has
 * to survive the trip. A parser must refuse a message that carries another type's name, and it
 * must refuse content that is not JSON. On refusal it returns false and leaves its out value null.
 */
using System;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages;
using Xilium.CefGlue;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // Messages that the Chromium browser host and its renderer process send each other.
    public class ChromiumProtocolMessagesTests
    {
        [Fact]
        public void App_configuration_sent_by_the_host_reaches_the_renderer_whole()
        {
            // Two boolean values with opposite values are used, so swapping the two would show up
            // in the assertions.
            var sent = AppConfigurationResponseMessage.Create("instance-7", "app.key", true, "tracker/path.js", false);

            Assert.True(AppConfigurationResponseMessage.TryParseMessage(sent.ToMessage(), out var received));

            Assert.Equal("instance-7", received.ApplicationInstanceId);
            Assert.Equal("app.key", received.AppKey);
            Assert.True(received.TrackerInjection);
            Assert.Equal("tracker/path.js", received.TrackerPath);
            Assert.False(received.JsApiAnalyticsEnabled);
        }

        [Fact]
        public void Layout_reply_keeps_its_request_id_outcome_and_layout()
        {
            // A failed reply still carries a layout string, here the error text, and the parser
            // keeps it as it is.
            var sent = GetLayoutResponseMessage.Create("request-1", false, "layout unavailable");

            Assert.True(GetLayoutResponseMessage.TryParseMessage(sent.ToMessage(), out var received));

            Assert.Equal("request-1", received.MessageId);
            Assert.False(received.Success);
            Assert.Equal("layout unavailable", received.Layout);
        }

        [Fact]
        public void A_message_is_only_read_by_the_type_of_its_name()
        {
            // The wrong parsers run before the right one, so a parser that read any message would
            // fail here first.
            var setLayout = SetLayoutMessage.Create("{\"panes\":2}").ToMessage();

            Assert.False(GetLayoutResponseMessage.TryParseMessage(setLayout, out var wrong));
            Assert.Null(wrong);
            Assert.False(LoadAppMessage.TryParseMessage(setLayout, out _));
            Assert.True(SetLayoutMessage.TryParseMessage(setLayout, out var right));
            Assert.Equal("{\"panes\":2}", right.ContentState);
        }

        [Fact]
        public void Dialog_answer_travels_back_with_the_button_pressed()
        {
            var sent = ShowDialogResponseMessage.Create("dialog-3", DialogResult.No);

            Assert.True(ShowDialogResponseMessage.TryParseMessage(sent.ToMessage(), out var received));

            Assert.Equal("dialog-3", received.MessageId);
            Assert.Equal(DialogResult.No, received.DialogResult);
            Assert.False(received.Failed);
        }

        [Fact]
        public void A_failed_dialog_answer_travels_back_as_failed()
        {
            // CreateFailed takes only the message id; the tests assert no dialog result for a
            // failed answer.
            var failed = ShowDialogResponseMessage.CreateFailed("dialog-4");

            Assert.True(ShowDialogResponseMessage.TryParseMessage(failed.ToMessage(), out var received));

            Assert.Equal("dialog-4", received.MessageId);
            Assert.True(received.Failed);
        }

        [Fact]
        public void Permissions_reply_carries_its_content_as_json()
        {
            var sent = PermissionsApiMessageProvider.GetPermissionsResponse.Create("perm-1", new GetPermissionsResponse { Permissions = new[] { "clipboard", "notifications" } });
            var message = sent.ToMessage();

            // Argument 0 holds the message id, as set by hand in the next test, and argument 1
            // holds the content serialized as JSON. The property name comes out in camel case as
            // "permissions".
            Assert.Equal("{\"permissions\":[\"clipboard\",\"notifications\"]}", message.Arguments.GetString(1));
            Assert.True(PermissionsApiMessageProvider.GetPermissionsResponse.TryParseMessage(message, out var received));
            Assert.Equal("perm-1", received.MessageId);
            Assert.Equal(new[] { "clipboard", "notifications" }, received.MessageContent.Permissions);
            // The reply keeps the permissions message name of its own type, so the request parser
            // refuses it even though the content is the same.
            Assert.False(PermissionsApiMessageProvider.GetPermissionsRequest.TryParseMessage(message, out _));
        }

        [Fact]
        public void Content_that_is_not_json_is_refused()
        {
            // The message is built by hand to get past Create: it has the right name and an id,
            // but its content is not JSON.
            var message = CefProcessMessage.Create("GetPermissionsRequest");
            message.Arguments.SetString(0, "perm-2");
            message.Arguments.SetString(1, "domain=example.org");

            Assert.False(PermissionsApiMessageProvider.GetPermissionsRequest.TryParseMessage(message, out var received));
            Assert.Null(received);
        }
    }
}
