/*
 * Reports a framework as installed only when its own Install flag is 1 and the 2.0 and 3.0
 * installation classes also report installed. It formats a display name from this key's Version
 * and SP values, and each access re-reads the registry.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    internal class DotNet35FrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v3.5";
        private const string RegistryInstall = "Install";
        private const string RegistryVersion = "Version";
        private const string RegistryServicePack = "SP";

        #endregion
        #region Public properties

        public bool IsInstalled
        {
            get
            {
                var dotNet2 = new DotNet2FrameworkInstallation();
                var dotNet3 = new DotNet3FrameworkInstallation();

                var installValue = Registry.GetValue(RegistryKey, RegistryInstall, 0);

                if (installValue == null) return false;

                // The && short-circuits, so the 2.0 and 3.0 keys are only queried once this key's
                // flag equals 1; the 3.0 check itself requires 2.0 again.
                return ((int)installValue == 1) && dotNet2.IsInstalled && dotNet3.IsInstalled;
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
                // SP and Version are read afresh here, and the SP part is left out when the value
                // is empty.
                return string.Format(".NET 3.5 {0} v{1}", ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")", Version);
            }
        }

        #endregion
    }
}
