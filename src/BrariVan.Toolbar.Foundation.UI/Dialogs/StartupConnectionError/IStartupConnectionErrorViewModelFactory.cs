namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError
{
    /// <summary>
    /// Creates Dialog view model used to notify user when application
    /// could not be started due to connection issue.
    /// </summary>
    public interface IStartupConnectionErrorViewModelFactory
    {
        /// <summary>
        /// Creates an instance of IStartupConnectionErrorViewModel.
        /// If instance is already created, it will retrieve previously created instance
        /// </summary>
        /// <returns></returns>
        IStartupConnectionErrorViewModel Create();

        /// <summary>
        /// Returns instance which is opened (if none is opened, it will not be created).
        /// </summary>
        /// <returns></returns>
        IStartupConnectionErrorViewModel GetCurrent();
    }
}
