/*
 * Checks how toolbar settings are written to and read from XML attributes. The login-type
 * serializer turns each login type into a fixed stored name and back. Both serializers remove the
 * attribute instead of writing an empty value. Each test works on a bare XAttribute or on an
 * XElement and checks the attribute left behind.
 */
using System.Xml.Linq;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.UserSettings;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class ToolbarSettingsSerializerTests
    {
        /// <summary>
        /// Each row pairs a login type with the exact text it must produce. The stored name need
        /// not match the enum member's name: Password is stored as "WebSSO".
        /// </summary>
        [Theory]
        [InlineData(LoginType.Password, "WebSSO")]
        [InlineData(LoginType.NorteNo, "NorteNo")]
        [InlineData(LoginType.AzureMFA, "AzureMFA")]
        public void A_login_type_is_stored_under_its_fixed_name_and_read_back(LoginType loginType, string stored)
        {
            // The attribute starts out empty, so its value after the call can only have come from
            // the serializer.
            var serializer = new LoginTypeCustomSerializer();
            var element = new XElement("ToolbarSettings", new XAttribute("LoginType", ""));

            serializer.SerializeToAttribute(loginType, element.Attribute("LoginType"));

            Assert.Equal(stored, element.Attribute("LoginType").Value);
            // Reading back the value just written must give the same login type, so the stored
            // names map one to one.
            Assert.Equal(loginType, serializer.DeserializeFromAttribute(element.Attribute("LoginType")));
        }

        /// <summary>
        /// A numeric string such as "2" also reads as null, so stored names are not parsed as enum
        /// numbers.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("Kerberos")]
        [InlineData("2")]
        public void An_empty_or_unknown_stored_name_reads_back_as_no_login_type(string stored)
        {
            Assert.Null(new LoginTypeCustomSerializer().DeserializeFromAttribute(new XAttribute("LoginType", stored)));
        }

        [Fact]
        public void No_login_type_and_an_empty_feature_branch_leave_no_attribute_and_read_back_as_null()
        {
            // Both attributes start with a value, so their removal shows that the serializers took
            // them off the element rather than leaving an empty string.
            var element = new XElement("ToolbarSettings", new XAttribute("LoginType", "x"), new XAttribute("FeatureBranchKey", "x"));

            new LoginTypeCustomSerializer().SerializeToAttribute(null, element.Attribute("LoginType"));
            new DontSerializeEmptyStringSerializer().SerializeToAttribute("", element.Attribute("FeatureBranchKey"));

            // Serializing null or "" removes the attribute from its parent, so the element ends
            // with no attributes at all.
            Assert.False(element.HasAttributes);
            // An empty stored value reads back as null rather than "", while a non-empty value
            // comes back unchanged.
            Assert.Null(new DontSerializeEmptyStringSerializer().DeserializeFromAttribute(new XAttribute("FeatureBranchKey", "")));
            Assert.Equal("feature-x", new DontSerializeEmptyStringSerializer().DeserializeFromAttribute(new XAttribute("FeatureBranchKey", "feature-x")));
        }
    }
}
