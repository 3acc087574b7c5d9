/*
 * Session expiry contract: ExpireSession runs asynchronously, SessionExpired and
 * SessionReauthenticated notify listeners, and the active re-login splash screen view model can be
 * fetched.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    public interface ISessionExpiryService
    {
        Task ExpireSession();
        event Action SessionExpired;
        event Action SessionReauthenticated;
        ISplashScreenWindowViewModel GetActiveReloginSplashScreen();

    }
}
