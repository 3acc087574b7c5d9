/*
 * Wraps a Microsoft.Win32 RegistryKey behind IWinRegistryKey, returns new wrappers for subkeys,
 * and logs reads, writes and deletes at debug level. Subkey lookups return null instead of a
 * wrapper when the key cannot be opened. GetValue logs any exception thrown while reading and
 * returns null in its place. OpenSubKey opens subkeys read-only, while CreateSubKey opens or
 * creates them writable.
 */
using System;
using Common.Logging;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.WinRegistry
{
    class WinRegistryKey : IWinRegistryKey
    {
        private static readonly ILog Log = LogManager.GetLogger<WinRegistryKey>();
        private readonly RegistryKey _registryKey;

        public WinRegistryKey(RegistryKey registryKey)
        {
            Argument.RequireNotNull(registryKey, "registryKey");

            _registryKey = registryKey;
        }

        public IWinRegistryKey OpenSubKey(string name)
        {
            var subKey = _registryKey.OpenSubKey(name);
            if (subKey == null)
            {
                return null;
            }

            return new WinRegistryKey(subKey);
        }

        /// <summary>
        /// First tries to open the subkey for writing and creates it only if that returns null.
        /// Since RegistryKey.CreateSubKey also opens for writing, both paths give a writable
        /// wrapper, or null if nothing comes back.
        /// </summary>
        public IWinRegistryKey CreateSubKey(string name)
        {
            var subKey = _registryKey.OpenSubKey(name, true);

            if (subKey == null)
            {
                Log.DebugFormat("Creating registry key \"{0}\\{1}\"", _registryKey.Name, name);
                subKey = _registryKey.CreateSubKey(name);
            }

            if (subKey == null)
            {
                return null;
            }

            return new WinRegistryKey(subKey);
        }

        public string GetValue(string name)
        {
            try
            {
                var value = _registryKey.GetValue(name, null);
                // Non-string values are turned into text with ToString, so a DWORD of 42 is
                // returned as "42"; a missing value gives null.
                var stringValue = value != null ? value.ToString() : null;
                Log.DebugFormat("Registry value read: key='{0}', name='{1}', value='{2}'.",
                    _registryKey.Name, name, stringValue);
                return stringValue;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while reading value from registry: " +
                                "key='{0}', field='{1}'. Using null instead.", ex, _registryKey.Name, name);
                return null;
            }
        }

        /// <summary>
        /// The empty name addresses the key's unnamed default value.
        /// </summary>
        public string GetDefaultValue()
        {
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
            // A value that does not exist is ignored instead of raising an error.
            _registryKey.DeleteValue(name, throwOnMissingValue: false);
        }

        public string[] GetValueNames()
        {
            return _registryKey.GetValueNames();
        }
    }
}
