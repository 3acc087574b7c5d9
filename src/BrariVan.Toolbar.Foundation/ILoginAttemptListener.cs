/*
 * Callback that receives the username given in a login attempt.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface ILoginAttemptListener
    {
        void OnLoginAttempt(string loginAttemptUsername);
    }
}
