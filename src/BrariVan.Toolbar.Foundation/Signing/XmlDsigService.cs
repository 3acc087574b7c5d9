/*
 * Appends an enveloped XML digital signature to an XDocument's root, signing with the given
 * certificate or, when none is passed, with a certificate loaded from an embedded PFX resource.
 * The document is converted to an XmlDocument for SignedXml, a whole-document reference is signed
 * with RSA-SHA1 and a SHA-1 digest, and the resulting Signature element is parsed back and added
 * under the root.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using BrariVan.Toolbar.Foundation.Xml;

namespace BrariVan.Toolbar.Foundation.Signing
{
    public interface IXmlDsigService
    {
        void AppendSignature(XDocument xdoc, X509Certificate2 certificate = null);
    }

    internal class XmlDsigService : IXmlDsigService
    {
        /// <summary>
        /// Lazy defers reading the PFX until the first call that passes no certificate, then reuses
        /// that one instance for all later calls.
        /// </summary>
        private static readonly Lazy<X509Certificate2> DefaultSigningCertificateLazy = new Lazy<X509Certificate2>(() =>
        {
            return new X509Certificate2(
                EmbeddedResourceHelper.GetFileBytes(@"Signing.DefaultSigningCertificate.pfx", true),
                "<pfx-password>", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet);
        });

        public void AppendSignature(XDocument xdoc, X509Certificate2 certificate = null)
        {
            if (xdoc.Root == null)
            {
                throw new ArgumentException(@"Document must have root element", nameof(xdoc));
            }

            certificate = certificate ?? DefaultSigningCertificateLazy.Value;

            var signedXmlReport = new SignedXml(xdoc.ToXmlDocument())
            {
                SignedInfo =
                {
                    // Might be the only standard signature method allowed by the viewer component
                    SignatureMethod = SignedXml.XmlDsigRSASHA1Url
                },
                KeyInfo = GetCertificateKeyInfo(certificate),
                SigningKey = GetCertificateSigningKey(certificate)
            };

            // An empty Uri refers to the whole document that will contain the signature.
            var reference = new Reference
            {
                Uri = string.Empty,
                // Might be the only standard digest method allowed by the viewer component
                DigestMethod = SignedXml.XmlDsigSHA1Url
            };

            // Leaves the Signature element out of the digest, so adding it inside the signed
            // document afterwards does not change what was signed.
            var transformDescriptor = new XmlDsigEnvelopedSignatureTransform();

            reference.AddTransform(transformDescriptor);

            signedXmlReport.AddReference(reference);
            
            signedXmlReport.ComputeSignature();

            XmlElement xmlDigitalSignature = signedXmlReport.GetXml();

            // Added as the root's last child only after ComputeSignature has run, so it is not
            // part of the computed digest.
            xdoc.Root.Add(XElement.Parse(xmlDigitalSignature.OuterXml));
        }
        
        private static AsymmetricAlgorithm GetCertificateSigningKey(X509Certificate2 certificate)
        {
            var privateKey = new RSACryptoServiceProvider();
            // Round-trips the private key, including private parameters, through its XML form,
            // which needs an exportable key; the default certificate is loaded with the Exportable
            // flag.
            privateKey.FromXmlString(certificate.PrivateKey.ToXmlString(true));
            return privateKey;
        }

        private static KeyInfo GetCertificateKeyInfo(X509Certificate2 certificate)
        {
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            return keyInfo;
        }
    }
}
