using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    /// <summary>
    /// Creates specific type with the logic to show progress information to the user
    /// This class provides a central point for showing progress to the user.
    /// </summary>
    public interface IProgressMediatorFactory
    {
        /// <summary>
        /// Links the progress data to a splash screen view model.
        /// </summary>
        ILaunchProgress Create(ProgressInfo progressInfo, ISplashScreenProgressViewModel splashScreenViewModel);
    }
}
