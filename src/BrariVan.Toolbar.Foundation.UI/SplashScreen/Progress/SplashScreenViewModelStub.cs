/*
 * Stands in for a splash-screen progress view model with fixed values: an initialising status, 30
 * percent, application info shown and a sample progress info. Reports and pauses are ignored,
 * while writing status or percentage throws NotSupportedException.
 */
namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    using System;
    using System.Reactive.Disposables;
    using Applications.Contracts;
    using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
    using BrariVan.Toolbar.Foundation.UI.Common.Commands;
    using Model;
    using Model.AppLaunch;

    internal sealed class SplashScreenViewModelStub : ISplashScreenProgressViewModel
    {
        public string Status
        {
            get => "Initialising...";
            set => throw new NotSupportedException();
        }

        public string HintButtonText
        {
            get => null;
        }

        public int ProgressPercentage
        {
            get => 30;
            set => throw new NotSupportedException();
        }

        public bool ShowApplicationInfo => true;

        public ILaunchProgress ProgressMediator { get; } =
            NoOpLaunchProgress.Instance;

        /// <summary>
        /// A new ProgressInfo is created on each read.
        /// </summary>
        public ProgressInfo ProgressInfo => new ProgressInfo("Application Title", "1.0.0.99", AppImageViewModel.DefaultGray, global::BrariVan.Toolbar.Applications.Contracts.ProgressType.ToolbarStartup);

        public void Close() {}

        public void Report(IProgressStatus value) {}

        public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction) { return Disposable.Empty; }

        /// <summary>
        /// Executing the hint command does nothing.
        /// </summary>
        public System.Windows.Input.ICommand HintButtonCommand { get; } =
            new ActionCommand(() => { });
    }
}
