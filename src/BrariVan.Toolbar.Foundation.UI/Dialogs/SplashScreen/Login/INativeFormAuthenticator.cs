/*
 * Runs a native-form authentication and returns the resulting ISession asynchronously.
 */
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface INativeFormAuthenticator
    {
        Task<ISession> PerformAuthentication();
    }
}
