/*
 * Reads the Release number under the v4 Full key, treats 378389 or above as installed, and maps
 * the number onto a version label through a descending threshold ladder. The Servicing value, when
 * present, is added as an SP part. Release and ServicePack are static and uncached, so each use
 * re-reads the registry.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    public class DotNet45FrameworkInstallation : IDotNetFrameworkInstallation
    {

        #region Private constants

        /// <summary>
        /// This is the same key the 4.0 Full class uses, but that class reads its Install value
        /// instead of Release.
        /// </summary>
        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string RegistryInstall = "Release";
        private const string RegistryServicePack = "Servicing";

        #endregion


        #region Public properties

        public bool IsInstalled
        {
            get
            {
                return Release >= 378389;
            }
        }

        #endregion

        #region Private properties

        private static int Release
        {
            get
            {
                var installValue = Registry.GetValue(RegistryKey, RegistryInstall, 0);

                // A missing key gives null and a missing Release value gives 0, so in either case
                // IsInstalled is false.
                if (installValue == null) return 0;

                return (int)installValue;
            }
        }

        private static string ServicePack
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
                var r = Release;
                var sp = ServicePack == string.Empty ? string.Empty : "(SP " + ServicePack + ")";

                // Thresholds are tested from highest down, so the first match wins: r = 394802
                // fails 461808, 461308 and 460798, then matches here and yields the 4.6.2 label.
                if (r >= 461808)
                {

                    return string.Format(".NET 4.7.2 {0} release {1}", sp, r);
                }
                else if (r >= 461308)
                {

                    return string.Format(".NET 4.7.1 {0} release {1}", sp, r);
                }
                else if (r >= 460798)
                {

                    return string.Format(".NET 4.7 {0} release {1}", sp, r);
                }
                else if (r >= 394802)
                {
                    return string.Format(".NET 4.6.2 {0} release {1}", sp, r);
                }
                else if (r >= 394254)
                {
                    return string.Format(".NET 4.6.1 {0} release {1}", sp, r);
                }
                else if (r >= 393295)
                {
                    return string.Format(".NET 4.6 {0} release {1}", sp, r);
                }
                else if (r >= 379893)
                {
                    return string.Format(".NET 4.5.2 {0} release {1}", sp, r);
                }
                else if (r >= 378675)
                {
                    return string.Format(".NET 4.5.1 {0} release {1}", sp, r);
                }
                else if (r >= 378389)
                {
                    return string.Format(".NET 4.5 {0} release {1}", sp, r);
                }
                // Values below 378389, including 0, reach this line and also get the 4.5 label
                // with the raw number.
                return string.Format(".NET 4.5 {0} release {1}", sp, r);
            }
        }

        #endregion
    }
}
