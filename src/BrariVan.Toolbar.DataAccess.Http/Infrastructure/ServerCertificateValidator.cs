/*
 * Validates server TLS certificates for WebRequest-based connections and records the first
 * certificate it accepts. Callers mark a request with a header, either to skip validation or to
 * abort at the handshake. A chain with no system errors is accepted. A name mismatch is rejected.
 * Other failures are checked again with ExtraTrustStore, where a chain counts as trusted if every
 * element up to the first one in that store has only UntrustedRoot errors, and that store element
 * may also be expired.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Certificates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal sealed class ServerCertificateValidator : IServerCertificateValidator, ICertificateValidatorExceptions, IConnectedCertificateProvider
    {
        /// <summary>
        /// Only whether these headers are present is checked; their values are empty.
        /// </summary>
        private const string IgnoreCertificateHeader = "IgnoreCertificate";
        private const string StopOnHandshakeHeader = "StopOnHandshake";

        private static readonly ILog Log = LogManager.GetLogger<ServerCertificateValidator>();
        /// <summary>
        /// Set once, by the first successful validation, and read by GetConnectedCertificate.
        /// </summary>
        private CertificateInfo _connectedCertificate;
        public ServerCertificateValidator()
        {
            ExtraTrustStore = new X509Certificate2Collection();
        }

        /// <summary>
        /// Certificates added here are merged into each chain being checked and act as extra trust
        /// anchors.
        /// </summary>
        public X509Certificate2Collection ExtraTrustStore
        {
            get; 
            private set;
        }

        public void IgnoreCertificateValidation(HttpRequestMessage request)
        {
            // The callback reads this header from a WebRequest sender; other senders are never
            // matched.
            request.Headers.Add(IgnoreCertificateHeader, "");
        }

        public void ThrowStopOnHandshake(HttpRequestMessage request)
        {
            // The exception thrown by the callback ends up nested in an HttpRequestException,
            // where IsExpectedOnConnectivityCheck recognises it.
            request.Headers.Add(StopOnHandshakeHeader, "");
        }

        public bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var request = sender as WebRequest;

            // The ignore header is checked first, so a request that carries both headers is
            // accepted.
            if (request!=null && request.Headers.AllKeys.Contains(IgnoreCertificateHeader))
            {    
                return true;
            }

            if(request != null && request.Headers.AllKeys.Contains(StopOnHandshakeHeader))
            {
                throw new StopOnHandshakeException("Handshake happened");
            }

            var requestUri = request == null ? null : request.RequestUri;
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                Log.TraceFormat("{0}\nCertificate chain is succesffully built using SYSTEM stores:\n{1}.",
                    requestUri, FormatChain(chain));

                FillConnectedCertificate(certificate);
                return true;
            }
            
            // A host name mismatch is rejected outright; the extra trust store is not consulted
            // for it.
            if(sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
            {
                Log.ErrorFormat("{0}\nSSL validation error: {1}. Chain:\n{2}", requestUri, sslPolicyErrors, FormatChain(chain));
                return false;
            }


            // An exception thrown during validation counts as a failed validation.
            var isValidated = false;
            try
            {
                isValidated = ValidateWithExtraTrustStore(certificate, chain);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("{0}\nAn exception during certificate validation. Assuming the certificate is not valid.", e, requestUri);
            }

            if (!isValidated)
            {
                Log.WarnFormat("{0}\nInvalid certificate chain ({1}):\n{2}", requestUri, FormatChainStatus(chain.ChainStatus), FormatChain(chain));
            }
            else
            {
                Log.TraceFormat("{0}\nCertificate chain is succesffully built using PRIVATE store:\n{1}", requestUri, FormatChain(chain));
            }

            if(isValidated)
                FillConnectedCertificate(certificate);

            return isValidated;
        }

        private bool ValidateWithExtraTrustStore(X509Certificate certificate, X509Chain chain)
        {
            // This changes the chain object that was passed in, so FormatChain afterwards labels
            // extra-store certificates as PRIVATE or RECEIVED.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.ExtraStore.AddRange(ExtraTrustStore);

            if (chain.Build(new X509Certificate2(certificate)))
                return true;

            // Elements are walked leaf first, and each must pass before an extra-store certificate
            // is reached. For example, a valid leaf followed by an intermediate from the store
            // gives true.
            foreach (var element in chain.ChainElements)
            {
                if (!IsChainElementValid(element))
                    return false;

                if (ExtraTrustStore.Contains(element.Certificate))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsChainElementValid(X509ChainElement element)
        {
            var ignoreExpirationDate = ExtraTrustStore.Contains(element.Certificate);
            return element.ChainElementStatus.All(x => IsChainStatusFlagsValid(x.Status, ignoreExpirationDate));
        }

        private static bool IsChainStatusFlagsValid(X509ChainStatusFlags status, bool ignoreExpirationDate)
        {
            var okStatus = X509ChainStatusFlags.UntrustedRoot;
            if (ignoreExpirationDate)
            {
                okStatus |= X509ChainStatusFlags.NotTimeValid;
            }

            // Passes only if status has no flags outside okStatus. For example,
            // UntrustedRoot|NotTimeValid fails when ignoreExpirationDate is false and passes when
            // it is true, while NoError (0) always passes.
            return (status | okStatus) == okStatus;
        }

        private static string FormatChainStatus(IEnumerable<X509ChainStatus> chainStatus)
        {
            return string.Join(" ", chainStatus.Select(x => x.Status));
        }

        private static string FormatChain(X509Chain chain)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < chain.ChainElements.Count; i++)
            {
                var element = chain.ChainElements[i];
                bool isReceived = chain.ChainPolicy.ExtraStore.Contains(element.Certificate);
                sb.AppendLine(string.Format("----- Certificate {0}: {{ System status: {{{1}}}, Origin: {{{2}}} }}",
                    i, FormatChainStatus(element.ChainElementStatus), (isReceived ? "PRIVATE or RECEIVED" : "SYSTEM")));

                sb.AppendLine(element.Certificate.ToString(false));
            }
            return sb.ToString();
        }

        private void FillConnectedCertificate(X509Certificate certificate)
        {
            // Later validations do not replace the first recorded certificate.
            if(_connectedCertificate == null)
            {
                var certificateInfo = new CertificateInfo(certificate);
                Log.InfoFormat("Connected certificate {0}", certificateInfo);
                _connectedCertificate = certificateInfo;
            }
        }

        public ICertificateInfo GetConnectedCertificate()
        {
            if(_connectedCertificate == null)
            {
                // Throws until at least one certificate has been accepted.
                throw new InvalidOperationException("Certificate not got yet");
            }
            return _connectedCertificate;
        }
    }
}
