/*
 * Opens a registry key under a given root, or under the current-user hive, and wraps it as
 * IWinRegistryKey. A key that does not exist gives null and a debug log entry instead of an
 * exception. Keys open read-only unless writable is set.
 */
using Common.Logging;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.WinRegistry
{
	internal class WinRegistryService : IWinRegistryService
    {
        private static readonly ILog Log = LogManager.GetLogger<WinRegistryService>();

        public IWinRegistryKey OpenUserRegistryKey(string key, bool writable = false)
        {
            return OpenRegistryKey(Registry.CurrentUser, key, writable);
        }

        public IWinRegistryKey OpenRegistryKey(RegistryKey baseRegistryKey, string key,
            bool writable = false)
        {
            var registryKey = baseRegistryKey.OpenSubKey(key, writable);
            if (registryKey == null)
            {
                Log.DebugFormat("Registry key not found: key='{0}'", key);
                return null;
            }
            Log.DebugFormat("Registry key read: key='{0}' value='{1}'", key, registryKey.ToString());

            return new WinRegistryKey(registryKey);
        }
    }
}
