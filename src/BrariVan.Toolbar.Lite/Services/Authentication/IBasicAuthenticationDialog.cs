/*
 * Declares an awaitable call that takes the previous ISession and yields an ISession.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.Authentication
{
    interface IBasicAuthenticationDialog
    {
        Task<ISession> Authenticate(ISession lastSession);
    }
}
