/*
 * Combines pausable progress and disposal with a reference to the splash screen's window context.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ISplashScreenProgressTracker : IDisposable, IPausableProgress
    {
        IWindowContextReference WindowContext { get; }
    }
}
