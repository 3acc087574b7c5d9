/*
 * Factory for the splash screen Window.
 */
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface ISplashScreenWindowProvider
    {
        Window CreateSplashScreenWindow();
    }
}
