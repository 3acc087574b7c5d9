/*
 * Reports the 4.0 Client installation from the Install flag under the v4 Client key and names it
 * from that key's Version and Servicing values. No value is cached, so each property read queries
 * the registry.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    internal class DotNet4ClientFrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Client";
        private const string RegistryInstall = "Install";
        private const string RegistryVersion = "Version";
        /// <summary>
        /// The service pack comes from the Servicing value here, not from SP as in the 2.0 to 3.5
        /// classes.
        /// </summary>
        private const string RegistryServicePack = "Servicing";

        #endregion

        #region Public properties

        public bool IsInstalled
        {
            get
            {
                // A null result means the key is absent; an absent Install value returns the
                // default 0; both give false.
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
                return string.Format(".NET 4.0 Client {0} v{1}", ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")", Version);
            }
        }

        #endregion
    }
}
