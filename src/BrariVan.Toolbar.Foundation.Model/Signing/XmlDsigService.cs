/*
 * Appends an enveloped XML digital signature to an XDocument's root. Signing uses either a given
 * certificate or a default one. The default is built from two relative downloads, a certificate
 * blob and a JSON config whose property3 is used as its password, and is cached in a Lazy. The
 * signature uses RSA-SHA1 and a SHA-1 digest over the whole document, with the certificate carried
 * in KeyInfo.
 */
namespace BrariVan.Toolbar.Foundation.Model.Signing
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Xml.Linq;

    using global::Common.Logging;
    using DataAccess.Http.Infrastructure;
    using Foundation.Xml;

    internal class XmlDsigService : IXmlDsigService
    {
        private static readonly ILog Log = LogManager.GetLogger<XmlDsigService>();

        private readonly IHttpClientFactory _httpClientFactory;

        public XmlDsigService(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
            // PublicationOnly lets concurrent first callers each run the factory; the first result
            // to finish is kept for all of them.
            DefaultSigningCertificateLazy = new Lazy<X509Certificate2>(GetDefaultSigningCertificate, LazyThreadSafetyMode.PublicationOnly);
        }

        private Lazy<X509Certificate2> DefaultSigningCertificateLazy { get; }

        /// <summary>
        /// Shape for the JSON config download; only property3 is read.
        /// </summary>
        private class SigConfig
        {
            public string property3 { get; set; } = null!;
        }

        /// <summary>
        /// Downloads the certificate blob and its password config over HTTP, blocking the calling
        /// thread; the Lazy caches no exception, so this runs again at each signing until one
        /// download succeeds.
        /// </summary>
        private X509Certificate2 GetDefaultSigningCertificate()
        {
            const X509KeyStorageFlags keyFlags = X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable;
            var client = this._httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry);

            var blobUri = new Uri("/tbws/api/download/PLEXUS_CONFIG/GLOBAL/active.zip/blob2.bin", UriKind.Relative);
            var configUri = new Uri("/tbws/api/download/PLEXUS_CONFIG/GLOBAL/active.zip/config.json", UriKind.Relative);

            var blobResponse = client.GetAsync(blobUri).GetAwaiter().GetResult();
            blobResponse.EnsureSuccessStatusCode();
            var blob = blobResponse.ReadAsByteArrayAsync().GetAwaiter().GetResult();

            var configResponse = client.GetAsync(configUri).GetAwaiter().GetResult();
            configResponse.EnsureSuccessStatusCode();
            // A null body or a missing property yields an empty password string.
            var config = configResponse.ReadContentAsAsync<SigConfig>().GetAwaiter().GetResult()?.property3 ?? string.Empty;
            try
            {
                return new X509Certificate2(blob, config, keyFlags);
            }
            catch (Exception exception)
            {
                Log.Warn("Exception during default signing certificate creation in UserKeySet", exception);
                // Retries the import once in the machine key set; an exception here propagates to
                // the signing caller.
                return new X509Certificate2(blob, config, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            }
        }

        public void AppendSignature(XDocument xdoc, X509Certificate2? certificate = null)
        {
            // Checked before the certificate is resolved, so a rootless document fails without any
            // download.
            if (xdoc.Root == null)
            {
                throw new ArgumentException("Document must have root element", nameof(xdoc));
            }

            certificate = certificate ?? this.DefaultSigningCertificateLazy.Value;

            // The signature is computed over a converted XmlDocument copy, so the result has to be
            // added back to xdoc afterwards.
            var signedXml = new SignedXml(xdoc.ToXmlDocument()) { SignedInfo = { SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1" }, KeyInfo = GetCertificateKeyInfo(certificate), SigningKey = GetCertificateSigningKey(certificate) };

            // An empty Uri references the whole document; the enveloped transform leaves the
            // Signature element out of the digest, so appending it afterwards keeps the digest
            // valid.
            var reference = new Reference { Uri = string.Empty, DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1" };

            var xmlTransform = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(xmlTransform);

            signedXml.AddReference(reference);
            signedXml.ComputeSignature();

            var xmlDigitalSignature = signedXml.GetXml();
            // GetXml returns a node of the copy's DOM, so it is reparsed from text to be added to
            // the XDocument.
            xdoc.Root.Add(XElement.Parse(xmlDigitalSignature.OuterXml));
        }

        private static AsymmetricAlgorithm GetCertificateSigningKey(X509Certificate2 certificate)
        {
            // Copies the private key through an XML export into a new RSA provider; a certificate
            // without a private key fails at this point.
            var newProvider = new RSACryptoServiceProvider();
            var privateKey = certificate.PrivateKey.ToXmlString(true);
            newProvider.FromXmlString(privateKey);
            return newProvider;
        }

        private static KeyInfo GetCertificateKeyInfo(X509Certificate2 certificate)
        {
            var keyInfo = new KeyInfo();
            // Places the signing certificate in the signature so a verifier can take the public
            // key from it.
            var keyInfoX509Data = new KeyInfoX509Data(certificate);
            keyInfo.AddClause(keyInfoX509Data);
            return keyInfo;
        }
    }
}
