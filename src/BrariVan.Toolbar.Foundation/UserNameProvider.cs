/*
 * Resolves the current user name. It prefers the live session's login, then the name from the last
 * session, then the latest login attempt, and finally a machine-derived anonymous id. Initialize
 * supplies the context and the last-session name, and OnLoginAttempt updates the attempted name.
 * UserName is recomputed on each read.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Common.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation
{
    [ManualRegistration]
    public class UserNameProvider : ILoginAttemptListener, IUserNameProvider
    {
        public void Initialize(IToolbarContext toolbarContext, string lastSessionUsername)
        {
            _toolbarContext = toolbarContext;
            _lastSessionUsername = lastSessionUsername;
        }

        /// <summary>
        /// Only null falls through, so an empty login stops the chain as an empty name.
        /// </summary>
        public string UserName => _toolbarContext?.Session?.UserLogin ??
                                  _lastSessionUsername ??
                                  _lastAttemtedUsername ??
                                  _staticAnonymousUsernameProvider.Value;

        // Generate a guid based on the MachineName.  Full workstations with no users will all be assigned the same guid.
        // however with multi-user RDS environments this will still prevent users from seeing each others records.
        private static string GenerateStaticGuid()
        {
            try
            {
                Guid staticMachineGuid;
                using (var md5 = MD5.Create())
                {
                    // MD5 yields 16 bytes, the length the Guid constructor needs, so the same
                    // machine name always gives the same anon-<guid>.
                    var hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    staticMachineGuid = new Guid(hashBytes);
                }

                return $"anon-{staticMachineGuid}";
            }
            catch (Exception ex)
            {
                Log.Error("Failed to generate static Guid", ex);
                // This fallback is random per process; the Lazy keeps it fixed for this instance
                // once made.
                return $"anon-{Guid.NewGuid()}";
            }
        }

        public void OnLoginAttempt(string loginAttemptUsername)
        {
            _lastAttemtedUsername = loginAttemptUsername;
        }

        private static ILog Log = LogManager.GetLogger<UserNameProvider>();

        /// <summary>
        /// Generated only when every other source is null, and at most once per instance.
        /// </summary>
        private Lazy<string> _staticAnonymousUsernameProvider = new Lazy<string>(GenerateStaticGuid);

        private IToolbarContext _toolbarContext;

        private string _lastAttemtedUsername;

        private string _lastSessionUsername;
    }
}
