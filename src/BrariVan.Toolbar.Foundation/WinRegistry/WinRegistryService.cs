/*
 * Opens registry keys, under the current user hive or any given base key, and wraps them in
 * WinRegistryKey. A missing key is logged at debug level and yields null instead of an exception.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Win32;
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

        public IWinRegistryKey OpenRegistryKey(RegistryKey baseRegistryKey, string key, bool writable = false)
        {
            // Opened read-only unless writable is true, which the wrapper's SetValue and
            // DeleteValue need.
            RegistryKey registryKey = baseRegistryKey.OpenSubKey(key, writable);
            if(registryKey == null)
            {
                Log.DebugFormat("Registry key not found: key='{0}'", key);

                return null;
            }
            Log.DebugFormat("Registry key read: key='{0}' value='{1}'", key, registryKey.ToString());
            
            return new WinRegistryKey(registryKey);
        }
    }
}
