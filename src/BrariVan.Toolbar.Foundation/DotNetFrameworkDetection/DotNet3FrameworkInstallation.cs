/*
 * Checks installation through an InstallSuccess flag in the Setup subkey and also requires the 2.0
 * installation. The version and service pack for the display name come from the parent key itself,
 * and every property access reads the registry anew.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    internal class DotNet3FrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v3.0";
        private const string RegistryInstall = "InstallSuccess";
        private const string RegistryVersion = "Version";
        private const string RegistryServicePack = "SP";

        #endregion

        #region Public properties

        public bool IsInstalled
        {
            get
            {
                var dotNet2 = new DotNet2FrameworkInstallation();

                // Constant concatenation fixes this path at compile time; only the install flag
                // lives under Setup, while Version and SP are read from the parent key.
                const string regKey = RegistryKey + @"\Setup";

                var installValue = Registry.GetValue(regKey, RegistryInstall, 0);
                if (installValue == null) return false;

                // A missing key (null) or a missing value (default 0) both give false; the 2.0
                // check only runs after the flag equals 1.
                return ((int)installValue == 1) && dotNet2.IsInstalled;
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
                return string.Format(".NET 3.0 {0} v{1}", ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")", Version);
            }
        }

        #endregion
    }
}
