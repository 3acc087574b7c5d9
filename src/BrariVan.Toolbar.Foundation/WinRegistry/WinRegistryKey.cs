/*
 * Wraps a Microsoft.Win32 RegistryKey behind IWinRegistryKey and logs reads, writes and deletions
 * at debug level. Subkeys come back as new wrappers, or null when they can't be opened. Reads
 * catch exceptions and yield null, while exceptions from writes and deletions propagate to the
 * caller.
 */
using System;
using Common.Logging;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.WinRegistry
{
    internal class WinRegistryKey : IWinRegistryKey
    {
        private static readonly ILog Log = LogManager.GetLogger<WinRegistryKey>();
        private readonly RegistryKey _registryKey;

        public WinRegistryKey(RegistryKey registryKey)
        {
            Argument.RequireNotNull(registryKey, nameof(registryKey));

            _registryKey = registryKey;
        }

        /// <summary>
        /// Opened read-only; a subkey that does not exist gives null.
        /// </summary>
        public IWinRegistryKey OpenSubKey(string name)
        {
            RegistryKey subkey = _registryKey.OpenSubKey(name);
            if(subkey == null)
                return null;

            return new WinRegistryKey(subkey);
        }

        /// <summary>
        /// Opens an existing subkey writable and creates it only when opening found nothing, so an
        /// existing key is reused. Returns null if creation also gives null.
        /// </summary>
        public IWinRegistryKey CreateSubKey(string name)
        {
            RegistryKey subkey = _registryKey.OpenSubKey(name, writable: true);
            if(subkey == null)
            {
                Log.DebugFormat("Creating registry key \"{0}\\{1}\"", _registryKey.Name, name);
                subkey = _registryKey.CreateSubKey(name);
            }
            
            if(subkey == null)
                return null;

            return new WinRegistryKey(subkey);
        }

        public string GetValue(string name)
        {
            try
            {
                // A missing value gives null, and any other value is turned into its string form,
                // so a DWORD 5 reads as "5".
                string value = (_registryKey.GetValue(name, null)?.ToString());

                Log.DebugFormat("Registry value read: key='{0}', name='{1}', value='{2}'.", _registryKey.Name, name, value);

                return value;
            }
            catch(Exception ex)
            {
                Log.ErrorFormat("Exception while reading value from registry: key='{0}', field='{1}'. Using null instead.", ex, _registryKey.Name, name);
                return null;
            }
        }

        public string GetDefaultValue()
        {
            // The empty name addresses the key's default, unnamed value.
            return GetValue("");
        }

        public void SetValue(string name, object value)
        {
            Log.DebugFormat("Setting value of \"{0}\\{1}\" to \"{2}\"", _registryKey.Name, name, value);
            _registryKey.SetValue(name, value);
        }

        public void DeleteValue(string name)
        {
            Log.DebugFormat("Deleting value \"{0}\\{1}\"", _registryKey.Name, name);
            // A missing value is ignored rather than throwing.
            _registryKey.DeleteValue(name, throwOnMissingValue: false);
        }

        public string[] GetValueNames()
        {
            return _registryKey.GetValueNames();
        }
    }
}
