using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Certificates;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Signing;
using BrariVan.Toolbar.Foundation.ToolbarContext;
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

        [Theory]
        [InlineData("BrariVan.Toolbar.Foundation.Model.Properties.Resources")]
        [InlineData("GarlaTro.Application.Properties.Resources")]
        [InlineData("GarlaTro.UI.Properties.Resources")]
        [InlineData("GarlaTro.Preferences.Contracts.Properties.Resources")]
        [InlineData("BrariVan.Controls.Resources.Messages")]
        public void Each_string_of_a_resources_class_resolves(string designerClass)
        {
            var strings = Library.GetType(designerClass, true)
                .GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(p => p.PropertyType == typeof(string))
                .ToList();

            Assert.NotEmpty(strings);
            Assert.All(strings, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
        }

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
        public async Task Without_a_session_the_diagnostics_client_reads_its_embedded_default_config()
        {
            var type = Library.GetType("BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics.ClientDiagnosticsConfigServiceClient", true);
            var client = (IClientDiagnosticsConfigServiceClient)Activator.CreateInstance(type, new ToolbarContext(), new JsonSerializer(), null, null, null);

            var config = await client.GetFullClientDiagnosticsConfig(CancellationToken.None);

            Assert.NotNull(config);
            Assert.Empty(config.ConnectivityDiagnosticItems);
        }

        [Fact]
        public async Task The_certificate_service_finds_the_embedded_trust_store()
        {
            X509Certificate2Collection certificates = null;

            var error = await Record.ExceptionAsync(async () => certificates = await new CertificateService().GetCertificatesFromEmbeddedTrustStoreAsync(null));

            // The store is an empty serialized certificate store. Windows imports it with no
            // certificate; Mono's X509 reader has no serialized-store format and says so with a
            // CryptographicException. A missing resource would be EmbeddedResourceHelper's ArgumentException.
            if (error == null)
            {
                Assert.Empty(certificates);
            }
            else
            {
                Assert.IsAssignableFrom<CryptographicException>(error);
            }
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
