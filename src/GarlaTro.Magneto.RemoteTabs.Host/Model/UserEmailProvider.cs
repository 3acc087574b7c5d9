/*
 * Reads the user's email once, at construction, from a command-line parameter.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public class UserEmailProvider : IUserEmailProvider
    {
        public UserEmailProvider(ICommandLineSettings commandLineSettings)
        {
            Guard.ArgumentIsNotNull(commandLineSettings, nameof(commandLineSettings));

            // If the parameter is absent, UserEmail stays null.
            if (commandLineSettings.TryGetParameterValue(LoginParam, out string email))
            {
                UserEmail = email;
            }
        }

        public string UserEmail { get; private set; }

        private const string LoginParam = "abprof.username";
    }
}
