/*
 * Callbacks passed to PerformWebLogin, covering sizing, initialization progress, failure,
 * switching login type, contacts and help.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    public interface IWebLoginBrowserCallback
    {
        void SetHeight(int height);

        void Initialized();

        void Failed();

        void Initializing();

        /// <summary>
        /// message is optional and defaults to null.
        /// </summary>
        void ChangeLoginType(LoginType loginType, string message = null);

        void OpenContacts();

        void ShowNortenoHelp(string userName);
    }
}
