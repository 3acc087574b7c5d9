/*
 * Factory interface whose Create supplies a session-expiry dialog view model.
 */
namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    public interface ISessionExpiryViewModelFactory
    {
        ISessionExpiryViewModel Create();
    }
}
