/*
 * Callback contract that receives the username entered on each login attempt.
 */
namespace BrariVan.Toolbar.Foundation.Model
{
    public interface ILoginAttemptListener
    {
        void OnLoginAttempt(string loginAttemptUsername);
    }
}
