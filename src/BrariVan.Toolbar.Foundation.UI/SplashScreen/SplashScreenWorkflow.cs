/*
 * Swaps the content of the splash window and hides or unhides it, running each change through
 * TaskHelper.RunInMainContext. The content present at construction is remembered, and Dispose puts
 * it back, so the window returns to what it showed before this workflow was created.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    internal class SplashScreenWorkflow : ISplashScreenWorkflow, IDisposable
    {
        private readonly ISplashScreenWindowViewModel _splashScreenWindowViewModel;
        private readonly ISplashScreenContent _originalContent;

        public SplashScreenWorkflow(ISplashScreenWindowViewModel splashScreenWindowViewModel)
        {
            _originalContent = splashScreenWindowViewModel.CurrentContent;
            _splashScreenWindowViewModel = splashScreenWindowViewModel;
        }

        public async Task Show(ISplashScreenContent splashScreenContent)
        {
            await TaskHelper.RunInMainContext(() => _splashScreenWindowViewModel.CurrentContent = splashScreenContent);
        }

        public async Task Hide()
        {
            await TaskHelper.RunInMainContext(() => _splashScreenWindowViewModel.HideCommand.Execute(null));
        }

        public async Task Unhide()
        {
            await TaskHelper.RunInMainContext(() => _splashScreenWindowViewModel.UnhideCommand.Execute(null));
        }

        public void Dispose()
        {
            // Unlike the other members, this assignment runs on the calling thread without
            // RunInMainContext.
            _splashScreenWindowViewModel.CurrentContent = _originalContent;
        }
    }
}
