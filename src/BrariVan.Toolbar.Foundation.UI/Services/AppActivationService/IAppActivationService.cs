namespace BrariVan.Toolbar.Foundation.UI.Services.AppActivationService
{
    /// <summary>
    /// Answers the inactivity service when a locked app must be activated again or restarted.
    /// </summary>
    public interface IAppActivationService
    {
    }
}
