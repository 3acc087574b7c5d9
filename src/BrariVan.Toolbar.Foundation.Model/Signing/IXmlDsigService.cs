/*
 * Contract to append a signature to an XDocument, with a certificate argument that is optional and
 * defaults to null.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Signing
{
    public interface IXmlDsigService
    {
        void AppendSignature(XDocument xdoc, X509Certificate2 certificate = null);
    }
}
