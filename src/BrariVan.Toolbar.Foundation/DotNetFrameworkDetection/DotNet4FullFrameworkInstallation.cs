/*
 * Reports the 4.0 Full installation from the Install flag under the v4 Full key and names it from
 * that key's Version and Servicing values, which are read anew at each access.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    internal class DotNet4FullFrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        /// <summary>
        /// The 4.5 class reads Release from this same key, while this class looks only at Install.
        /// </summary>
        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string RegistryInstall = "Install";
        private const string RegistryVersion = "Version";
        private const string RegistryServicePack = "Servicing";

        #endregion

        #region Public properties

        public bool IsInstalled
        {
            get
            {
                // A missing key gives null and a missing value gives the default 0, and both are
                // reported as not installed; the cast expects an integer.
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
                // With an empty Servicing value the SP part is an empty string, which leaves two
                // spaces before the version.
                return string.Format(".NET 4.0 Full {0} v{1}", ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")", Version);
            }
        }

        #endregion
    }
}
