/*
 * Holds two SAML values as SecureStrings, the decoded form that ToolbarLiteHelper.DecodeSamls
 * returns; EncodeSamls takes the same two values as separate arguments.
 */
using System.Security;


namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public class SamlCollection
    {
        public SamlCollection(SecureString webSsoSaml, SecureString cidpSaml)
        {
            WebSsoSaml = webSsoSaml;
            CidpSaml = cidpSaml;
        }

        public SecureString WebSsoSaml { get; set; }

        public SecureString CidpSaml { get; set; }
    }
}
