/*
 * Splash screen content that also accepts progress status reports and can be paused. It exposes a
 * settable percentage and status text, an optional hint button text and command, and the progress
 * description it was built from.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    public interface ISplashScreenProgressViewModel : ISplashScreenContent, IProgress<IProgressStatus>, IPausableProgress
    {
        int ProgressPercentage { get; set; }
        /// <summary>
        /// Launch progress object that feeds updates into this view model; the mediator factory
        /// builds one from a ProgressInfo and a view model.
        /// </summary>
        ILaunchProgress ProgressMediator { get; }
        string Status { get; set; }
        string? HintButtonText { get; }
        ICommand? HintButtonCommand { get; }

        ProgressInfo ProgressInfo { get; }
        bool ShowApplicationInfo { get; }
    }
}
