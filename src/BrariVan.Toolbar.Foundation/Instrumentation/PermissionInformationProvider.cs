using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// What the current process runs as; the programs log it at startup.
    /// </summary>
    public class ProcessPermissionDescriptor
    {
        public ProcessPermissionDescriptor(string userName, bool isAdministrator, bool is64BitProcess, bool isUserInteractive)
        {
            UserName = userName;
            IsAdministrator = isAdministrator;
            Is64BitProcess = is64BitProcess;
            IsUserInteractive = isUserInteractive;
        }

        public string UserName { get; }

        /// <summary>
        /// The process token is in the built-in Administrators role.
        /// </summary>
        public bool IsAdministrator { get; }

        public bool Is64BitProcess { get; }

        public bool IsUserInteractive { get; }

        public override string ToString()
        {
            return $"UserName: {UserName}, IsAdministrator: {IsAdministrator}, Is64BitProcess: {Is64BitProcess}, IsUserInteractive: {IsUserInteractive}";
        }
    }

    public static class PermissionInformationProvider
    {
        /// <summary>
        /// Reads the permissions on the thread pool, so startup is not held up.
        /// </summary>
        public static Task<ProcessPermissionDescriptor> GetProcessPermissions()
        {
            return Task.Run(() =>
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    var principal = new WindowsPrincipal(identity);
                    return new ProcessPermissionDescriptor(
                        identity.Name,
                        principal.IsInRole(WindowsBuiltInRole.Administrator),
                        Environment.Is64BitProcess,
                        Environment.UserInteractive);
                }
            });
        }
    }
}
