/*
 * Per-request hooks on an HttpRequestMessage for ignoring certificate validation or stopping at
 * the handshake.
 */
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ICertificateValidatorExceptions
    { 
        void IgnoreCertificateValidation(HttpRequestMessage request);
        void ThrowStopOnHandshake(HttpRequestMessage request);
    }
}
