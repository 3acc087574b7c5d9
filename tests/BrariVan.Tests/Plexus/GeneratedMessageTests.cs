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

            var parsed = LoadPreferenceResponse.Parser.ParseFrom(message.ToByteArray());

            Assert.Equal(message, parsed);
            Assert.Equal("{\"docked\":true}", parsed.PreferenceData);
        }

        [Fact]
        public void MessageDescriptorBindsTheFieldsOfItsServiceFile()
        {
            var message = new GetPermissionsResponse { Permissions = { "news:read" } };

            var field = GetPermissionsResponse.Descriptor.FindFieldByNumber(GetPermissionsResponse.PermissionsFieldNumber);

            Assert.Equal("db/autobahn/entitlement_service.proto", GetPermissionsResponse.Descriptor.File.Name);
            Assert.Equal(new[] { "news:read" }, (System.Collections.Generic.IEnumerable<string>)field.Accessor.GetValue(message));
        }
    }
}
