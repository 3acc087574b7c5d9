/*
 * Probe methods: HEAD, HEAD ignoring the certificate, GET, or handshake.
 */
namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public enum CheckConnectivityMethod
    {
        Head,
        HeadIgnoreCertificate,
        Get,
        Handshake
    }
}
