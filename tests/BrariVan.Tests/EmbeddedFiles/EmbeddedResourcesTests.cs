using System;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Certificates;
using BrariVan.Toolbar.Foundation.Signing;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using GarlaTro.Preferences.Contracts;
using Xunit;

namespace BrariVan.Tests.EmbeddedFiles
{
    // The resources the library's non-WPF jobs read from its own assembly (resource strings and files
    // read through EmbeddedResourceHelper), each through the class that reads it.
    public class EmbeddedResourcesTests
    {
        private static readonly Assembly Library = typeof(CertificateService).Assembly;

        [Fact]
        public void A_preference_without_value_throws_its_own_message()
        {
            var error = Assert.Throws<InvalidOperationException>(() => default(Preference<int>).Value);

            Assert.Equal("Preference does not have value", error.Message);
        }

        [Fact]
        public void The_default_signing_certificate_signs_a_document_that_verifies()
        {
            var service = (IXmlDsigService)Activator.CreateInstance(Library.GetType("BrariVan.Toolbar.Foundation.Signing.XmlDsigService", true), true);
            var document = new XDocument(new XElement("token", new XElement("user", "jdoe")));

            service.AppendSignature(document);

            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.LoadXml(document.ToString(SaveOptions.DisableFormatting));
            Assert.True(Verifies(xml));
            xml.DocumentElement["user"].InnerText = "someone else";
            Assert.False(Verifies(xml));
        }

        [Fact]
        public void A_failed_download_of_the_signing_certificate_is_tried_again_at_the_next_signing()
        {
            var http = new ToolbarUpdaterTests.Fake<IHttpClientFactory>().On("Create", _ => throw new HttpRequestException("The request timed out"));
            var service = new BrariVan.Toolbar.Foundation.Model.Signing.XmlDsigService(http.Object);

            Assert.Throws<HttpRequestException>(() => service.AppendSignature(new XDocument(new XElement("token"))));
            Assert.Throws<HttpRequestException>(() => service.AppendSignature(new XDocument(new XElement("token"))));

            Assert.Equal(2, http.Args("Create").Count);
        }

        [Fact]
        public void The_web_login_gets_its_script_for_the_login_type_and_its_style()
        {
            var provider = Library.GetType("BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.JsInjectionScriptsProvider", true)
                .GetMethod("GetWebLoginJsInjection", BindingFlags.Static | BindingFlags.Public);
            var azure = (string)provider.Invoke(null, new object[] { LoginType.AzureMFA });
            var webSso = (string)provider.Invoke(null, new object[] { LoginType.Password });

            Assert.Contains("window.external", azure);
            Assert.Contains("window.external", webSso);
            Assert.NotEqual(azure, webSso);
            Assert.Equal(webSso, provider.Invoke(null, new object[] { LoginType.SecurId }));
            Assert.Contains("body", new IEScriptingObject(null, "jdoe", LoginType.Password, false, null).getCss());
        }

        private static bool Verifies(XmlDocument xml)
        {
            var signed = new SignedXml(xml);
            signed.LoadXml((XmlElement)xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            return signed.CheckSignature();
        }
    }
}
