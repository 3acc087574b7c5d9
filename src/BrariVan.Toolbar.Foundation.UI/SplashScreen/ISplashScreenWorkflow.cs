/*
 * Shows the given splash screen content asynchronously; the workflow is IDisposable, so its owner
 * must dispose it.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    public interface ISplashScreenWorkflow : IDisposable
    {
        Task Show(ISplashScreenContent splashScreenContent);
    }
}
