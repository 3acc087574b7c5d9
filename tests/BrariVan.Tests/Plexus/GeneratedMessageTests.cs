/*
 * Checks generated protobuf message classes. Messages must round-trip through their binary form,
 * and their descriptors must point at the expected .proto files and fields. Building each file
 * descriptor must bind its messages to the right classes.
 */
using Generated.BrariVan;
using Google.Protobuf;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class GeneratedMessageTests
    {
        [Fact]
        public void PreferenceResponseSerializesAndParsesBack()
        {
            var message = new LoadPreferenceResponse { PreferenceKey = "layout", PreferenceData = "{\"docked\":true}" };

            // Protobuf message equality compares field values, so the parsed copy equals the
            // original only if every field survived.
            var parsed = LoadPreferenceResponse.Parser.ParseFrom(message.ToByteArray());

            Assert.Equal(message, parsed);
            Assert.Equal("{\"docked\":true}", parsed.PreferenceData);
        }

        [Fact]
        public void MessageDescriptorBindsTheFieldsOfItsServiceFile()
        {
            var message = new GetPermissionsResponse { Permissions = { "news:read" } };

            // Looks the field up by its number rather than its name, then reads it through the
            // reflection accessor instead of the property.
            var field = GetPermissionsResponse.Descriptor.FindFieldByNumber(GetPermissionsResponse.PermissionsFieldNumber);

            Assert.Equal("db/autobahn/entitlement_service.proto", GetPermissionsResponse.Descriptor.File.Name);
            // The accessor returns the repeated field as an object, hence the cast before
            // comparing sequences.
            Assert.Equal(new[] { "news:read" }, (System.Collections.Generic.IEnumerable<string>)field.Accessor.GetValue(message));
        }

        [Fact]
        public void AppListResponseSerializesAndParsesBackThroughItsServiceFile()
        {
            // Nested messages and a well-known Timestamp are set, so the round trip covers types
            // from more than one file.
            var app = new AppInfo
            {
                AppKey = "news",
                DisplayName = "News",
                DefaultWorkspace = new Workspace { Id = new WorkspaceId { Value = "ws-1" } },
                LastLoginTime = new Google.Protobuf.WellKnownTypes.Timestamp { Seconds = 1700000000 },
                AppRestrictions = new AppRestrictions { BrowserSupported = true },
            };
            var message = new GetAppListResponse { Apps = { app } };

            var parsed = GetAppListResponse.Parser.ParseFrom(message.ToByteArray());

            Assert.Equal(message, parsed);
            Assert.Equal("ws-1", parsed.Apps[0].DefaultWorkspace.Id.Value);
            Assert.True(parsed.Apps[0].AppRestrictions.BrowserSupported);
            Assert.Equal("db/autobahn/app_management_service.proto", AppInfo.Descriptor.File.Name);
            // The field's message type is resolved through the descriptor, linking the response to
            // the AppInfo message.
            Assert.Equal("AppInfo", GetAppListResponse.Descriptor.FindFieldByNumber(GetAppListResponse.AppsFieldNumber).MessageType.Name);
        }

        [Fact]
        public void EveryServiceFileBindsItsMessageClasses()
        {
            // Building a file descriptor binds each message of the file to the class and properties
            // its reflection holder names; a name the class lacks fails the type initializer.
            var files = new[]
            {
                Generated.BrariVan.Pandora.PandoraReflection.Descriptor,
                PopupReflection.Descriptor,
                AppLaunchServiceReflection.Descriptor,
                AppLaunchRibbonServiceReflection.Descriptor,
            };

            // Indexes are positions in each file's declaration order, so reordering messages in a
            // .proto file changes which name each index reads.
            Assert.Equal(new[] { "PandoraCommand", "OpenLinkRequest", "LaunchAppRequest", "NewWindowLaunchContext" },
                new[] { files[0].MessageTypes[0].Name, files[1].MessageTypes[0].Name, files[2].MessageTypes[1].Name, files[3].MessageTypes[3].Name });
            // Checks one binding all the way to the CLR class, not just the name.
            Assert.Equal(typeof(LaunchAppRequest), files[2].MessageTypes[1].ClrType);
        }
    }
}
