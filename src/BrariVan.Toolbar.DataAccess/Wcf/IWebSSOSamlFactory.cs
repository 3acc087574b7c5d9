/*
 * Declares a factory whose Create method supplies a WebSSOSaml service contract instance.
 */
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Wcf {
    internal interface IWebSSOSamlFactory {
        WebSSOSaml Create();
    }
}
