/*
 * Reads one registry key to report whether a framework is installed and to build its display name
 * from the key's Version and SP values. Nothing is cached, so each property access queries the
 * registry again.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    internal class DotNet2FrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v2.0.50727";
        private const string RegistryInstall = "Install";
        private const string RegistryVersion = "Version";
        private const string RegistryServicePack = "SP";

        #endregion
        #region Public properties

        public bool IsInstalled
        {
            get
            {
                // A missing key yields null and a missing Install value yields the default 0, so
                // both report not installed; the unboxing cast expects an integer value.
                var installValue = Registry.GetValue(RegistryKey, RegistryInstall, 0);

                if (installValue == null) return false;

                return (int)installValue == 1;
            }
        }

        #endregion

        #region Private properties

        private string Version
        {
            get
            {
                return Registry.GetValue(RegistryKey, RegistryVersion, string.Empty).ToString();
            }
        }

        private string ServicePack
        {
            get
            {
                return Registry.GetValue(RegistryKey, RegistryServicePack, string.Empty).ToString();
            }
        }

        #endregion

        #region Implementation of IDotNetFrameworkInstallation

        public string DisplayName
        {
            get
            {
                // An empty SP drops the parenthesised part, while SP 1 gives "(SP 1)" ahead of the
                // version; ServicePack is read twice here, once for the test and once for the
                // text.
                return string.Format(".NET 2.0 {0} v{1}", ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")", Version);
            }
        }

        #endregion
    }
}
