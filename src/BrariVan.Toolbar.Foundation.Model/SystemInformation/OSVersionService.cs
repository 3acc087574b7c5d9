/*
 * Identifies the running Windows release from Environment.OSVersion, once, on first access to
 * Description. The platform chooses the branch. On Win32Windows the minor version picks among the
 * 9x releases. On Win32NT the major version is checked first and then the minor version or build.
 * Any combination not matched leaves OSVersion.Unknown, which OSDescription turns into the
 * runtime's version string. Bitness comes from the operating system, not the process, so a 32-bit
 * process on 64-bit Windows reports X64.
 */
namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    using System;
    using System.Globalization;

    public class OSVersionService : IOSVersionService
    {
        private const string Windows98SERevision = "2222A";

        /// <summary>
        /// The result is computed once per service instance; later reads of Description return the
        /// same OSDescription.
        /// </summary>
        private readonly Lazy<OSDescription> _descriptionHolder;

        public OSVersionService()
        {
            _descriptionHolder = new Lazy<OSDescription>(RetrieveOSVersion);
        }

        public OSDescription Description => _descriptionHolder.Value;

        private OSDescription RetrieveOSVersion()
        {
            var osVersionInfo = Environment.OSVersion;
            var windowsVersion = osVersionInfo.Version;
            var version = OSVersion.Unknown;
            // Stays empty except for the XP case below, and is handed to OSDescription as its
            // service pack.
            var sp = string.Empty;
            switch (osVersionInfo.Platform)
            {
                case PlatformID.Win32Windows:
                    // Minor 0, 10 and 90 name the three 9x releases; any other minor keeps
                    // Unknown.
                    switch (windowsVersion.Minor)
                    {
                        case 0:
                            version = OSVersion.Windows95;
                            break;
                        case 10:
                            // The revision is formatted with the invariant culture and compared as
                            // text with the constant to choose between Windows98SE and Windows98.
                            version = windowsVersion.Revision.ToString(CultureInfo.InvariantCulture) == Windows98SERevision
                                            ? OSVersion.Windows98SE
                                            : OSVersion.Windows98;
                            break;
                        case 90:
                            version = OSVersion.WindowsME;
                            break;
                        default:
                            break;
                    }
                    break;

                case PlatformID.Win32NT:
                    switch (windowsVersion.Major)
                    {
                        case 3:
                            version = OSVersion.WindowsNT351;
                            break;
                        case 4:
                            version = OSVersion.WindowsNT40;
                            break;
                        // Major 5 with minor 0 is Windows 2000, and any other minor is treated as
                        // XP. Only the XP branch fills sp, as " (SP x)" or as an empty string when
                        // the runtime reports no service pack.
                        case 5:
                            if (windowsVersion.Minor == 0)
                            {
                                version = OSVersion.Windows2000;
                            }
                            else
                            {
                                version = OSVersion.WindowsXP;
                                sp = string.IsNullOrEmpty(osVersionInfo.ServicePack) ? string.Empty : " (SP " + osVersionInfo.ServicePack + ")";
                            }
                            break;
                        case 6:
                            // 6.0 is Vista, 6.1 is Windows 7, 6.2 is Windows 8.0 and 6.3 is
                            // Windows 8.1; any other minor stays Unknown.
                            switch (windowsVersion.Minor)
                            {
                                case 0:
                                    version = OSVersion.WindowsVista;
                                    break;
                                case 1:
                                    version = OSVersion.Windows7;
                                    break;
                                case 2:
                                    version = OSVersion.Windows80;
                                    break;
                                case 3:
                                    version = OSVersion.Windows81;
                                    break;
                            }
                            break;
                        // Windows 10 and 11 both report 10.0, so the build number separates them.
                        // For example, 10.0.19045 gives Windows10 and 10.0.22631 gives Windows11.
                        // A 10.x with a non-zero minor stays Unknown.
                        case 10:
                            if (windowsVersion.Minor == 0)
                            {
                                if (Environment.OSVersion.Version.Build >= 22000)
                                {
                                    version = OSVersion.Windows11;
                                }
                                else
                                {
                                    version = OSVersion.Windows10;
                                }
                            }
                            break;
                    }
                    break;

                default:
                    version = OSVersion.Unknown;
                    break;
            }

            // Is64BitOperatingSystem reflects the OS, so the bitness does not depend on how the
            // calling process was built.
            return new OSDescription(version, sp, Environment.Is64BitOperatingSystem ? OSBitness.X64 : OSBitness.X86);
        }
    }
}
