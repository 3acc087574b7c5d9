/*
 * Gathers a snapshot of the local machine for reporting: memory, processor, OS, culture, IE
 * version, Flash, .NET frameworks and updates, Adobe Reader versions, session type, autostart
 * state, theme and video adapter. RetrieveSystemSpecifications runs the collectors in sequence on
 * a thread-pool task and packs their results into one SystemSpecification. Most collectors catch
 * their own exceptions and log them. They then return a placeholder such as -1, "N/A", an empty
 * string or array, or null, so one unreadable source does not lose the whole snapshot. WMI queries
 * go through Query and System.Management, and registry reads go through Microsoft.Win32.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using Microsoft.Win32;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.DotNetFrameworkDetection;
using BrariVan.Toolbar.Model.Autostart;

namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec
{
    internal class ComputerSpecificationService : IComputerSpecificationService
    {
        private static readonly ILog Log = LogManager.GetLogger<ComputerSpecificationService>();

        private readonly IDetectDotNetFrameworks _detectDotNetFrameworks;
        private readonly IAutostartService _autostartService;
        private readonly IDotNetUpdatesReceiverService _dotNetUpdatesReceiverService;
        private readonly IOSVersionService _osVersionService;
        private readonly IThemeTypeService _themeTypeService;

        public ComputerSpecificationService(
            IDetectDotNetFrameworks detectDotNetFrameworks,
            IAutostartService autostartService,
            IDotNetUpdatesReceiverService dotNetUpdatesReceiverService,
            IOSVersionService osVersionService,
            IThemeTypeService themeTypeService)
        {
            if (osVersionService == null) throw new ArgumentNullException("osVersionService");
            if (themeTypeService == null) throw new ArgumentNullException("themeTypeService");
            Argument.RequireNotNull(detectDotNetFrameworks, "detectDotNetFrameworks");
            Argument.RequireNotNull(autostartService, "autostartService");
            Argument.RequireNotNull(dotNetUpdatesReceiverService, "dotNetUpdatesReceiverService");

            _detectDotNetFrameworks = detectDotNetFrameworks;
            _autostartService = autostartService;
            _dotNetUpdatesReceiverService = dotNetUpdatesReceiverService;
            _osVersionService = osVersionService;
            _themeTypeService = themeTypeService;
        }

        /// <summary>
        /// Steps that have no try of their own (the OS description, culture, theme and .NET
        /// updates) let any exception fault the returned task. JWS version and plugins are always
        /// sent as empty strings.
        /// </summary>
        public Task<ISystemSpecification> RetrieveSystemSpecifications()
        {
            return TaskHelper.ScheduleOnThreadPool<ISystemSpecification>(async () =>
            {
                bool? autostartEnabled = await RetrieveAutostartEnabledSafe();
                long availableMemoryMB = TryRetrieveAvailableMemory();
                string processor = TryRetrieveProcessor();
                string osVersion = _osVersionService.Description.HumanReadableName;
                string culture = CultureInfo.CurrentCulture.ToString();
                string defaultBrowser = RetrieveDefaultBrowser();
                string flashVersion = RetrieveFlashVersion();
                string dotNetVersion = RetrieveDotNetVersion();
                string availableJWSVersion = string.Empty;
                string availablePlugins = string.Empty;
                string sessionType = RetrieveSessionName();
                var adobeReaderVersions = RetrieveAdobeReaderVersions();
                var dotNetUpdates = RetrieveDotNetUpdates();
                var windowsTheme = _themeTypeService.GetTheme();
                // This is the only step handed to TaskHelper.RunInMainContext rather than run on
                // the pool thread. It is also the only one that reads WPF state, through
                // RenderCapability.Tier.
                VideoAdapterInfo videoAdpterInfo = await TaskHelper.RunInMainContext(GetVideoInfo);

                return new SystemSpecification(availableMemoryMB, processor, osVersion, culture, defaultBrowser,
                    flashVersion, dotNetVersion, availableJWSVersion, availablePlugins, sessionType,
                    autostartEnabled, adobeReaderVersions, dotNetUpdates, videoAdpterInfo, windowsTheme);
            });
        }

        /// <summary>
        /// Reports the first Win32_VideoController row only. If there are no rows, First throws,
        /// and the catch returns an all-"N/A" info with memory and tier set to -1.
        /// </summary>
        private VideoAdapterInfo GetVideoInfo()
        {
            try
            {
                // Win32_VideoController

                Log.Debug("Capturing information about video adapter...");

                using (var query = new ManagementObjectSearcher("SELECT AdapterRAM, Description, DriverVersion, DriverDate, VideoModeDescription FROM Win32_VideoController"))
                {
                    using (var results = query.Get())
                    {
                        
                        var adapter = results.Cast<ManagementBaseObject>().First();
                        
                        var properties = adapter.Properties;

                        // AdapterRAM is read as uint and widened to long, so -1 can still mean
                        // unknown memory. A missing value leaves -1.
                        long ram = -1;
                        uint u;
                        if (TryGetValue(properties["AdapterRAM"], out u))
                            ram = u;

                        // RenderCapability.Tier keeps the tier in its high-order word, so shifting
                        // by 16 gives 0, 1 or 2. A property of an unexpected type makes the cast
                        // in TryGetValue throw, which lands in the catch below.
                        var controller = new VideoAdapterInfo(GetValueString<string>(properties["Description"]),
                            GetValueString<string>(properties["DriverVersion"]), 
                            GetValueString<string>(properties["DriverDate"]),
                            GetValueString<string>(properties["VideoModeDescription"]), 
                            ram,
                            RenderCapability.Tier >> 16);

                        return controller;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Error happened when collecting information about video adapter", e);
                return new VideoAdapterInfo("N/A", "N/A", "N/A", "N/A", -1, -1);
            }
        }

        

        /// <summary>
        /// Turns a WMI property into text, giving "N/A" when its value is null. Otherwise it
        /// returns ToString of the value after it is cast to T.
        /// </summary>
        private static string GetValueString<T>(PropertyData data)
        {

            T value;
            if (!TryGetValue(data, out value))
                return "N/A";

            return value.ToString();
        }

        /// <summary>
        /// Returns false with default(T) for a null value. A non-null value is cast directly, so a
        /// type that does not match throws InvalidCastException instead of returning false.
        /// </summary>
        private static bool TryGetValue<T>(PropertyData data, out T value)
        {
            Argument.RequireNotNull(data, "data");

            if (data.Value == null)
            {
                value = default(T);
                return false;
            }

            value = (T)data.Value;
            return true;
        }

        /// <summary>
        /// Maps any failure of the autostart check to null. AutostartEnabled then means enabled,
        /// disabled, or unknown.
        /// </summary>
        private async Task<bool?> RetrieveAutostartEnabledSafe()
        {
            try
            {
                return await _autostartService.IsAutostartEnabledAsync();
            }
            catch (Exception e)
            {
                Log.InfoFormat("Exception during receiving autostart", e);
                return null;
            }
        }

        /// <summary>
        /// When SESSIONNAME is unset, the session is reported as "CONSOLE". A set value is
        /// upper-cased, for example "rdp-tcp#0" becomes "RDP-TCP#0".
        /// </summary>
        private string RetrieveSessionName()
        {
            try
            {
                string sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
                return (sessionName != null) ? sessionName.ToUpperInvariant() : "CONSOLE";
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving SESSIONNAME environment variable.", e);
                return "CONSOLE";
            }
        }

        private string RetrieveDotNetVersion()
        {
            try
            {
                // Joins the detected frameworks into one comma-separated string. An empty
                // detection gives an empty string.
                return string.Join(", ", _detectDotNetFrameworks.GetInstalledFrameworks());
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving .NET Framework versions information (probably user can not access corresponding registry keys)", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts the first Win32_ComputerSystem row's TotalPhysicalMemory from bytes to whole
        /// MiB. For example, 8589934592 bytes gives 8192. A null collection, no rows, or any
        /// exception gives -1.
        /// </summary>
        private static long TryRetrieveAvailableMemory()
        {
            try
            {
                ManagementObjectCollection collection = Query("Select * from Win32_ComputerSystem");
                if (collection == null)
                    return -1;

                foreach (var item in collection)
                {
                    return (int)((ulong)item["TotalPhysicalMemory"] / (1024 * 1024));
                }
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving available memory", e);
            }

            return -1;
        }

        /// <summary>
        /// The loop overwrites the result on each row, so on machines with several processor rows
        /// the last Name wins. The count is Environment.ProcessorCount, which counts logical
        /// processors, for example "Intel(R) Core(TM) i7 (8 cores)".
        /// </summary>
        private static string TryRetrieveProcessor()
        {
            try
            {
                ManagementObjectCollection collection = Query("Select * from Win32_Processor");
                if (collection == null)
                    return string.Empty;

                int coresCount = Environment.ProcessorCount;

                string processor = string.Empty;
                foreach (ManagementObject item in collection)
                {
                    processor = string.Format("{0} ({1} cores)", item["Name"], coresCount);
                }

                return processor;
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving processor information", e);
            }

            return string.Empty;
        }

        private static string RetrieveFlashVersion()
        {
            try
            {
                // Registry.GetValue yields null when the key or value is absent, and
                // ConvertToString passes that null through. So a missing Flash install reports
                // null, while a registry error reports an empty string.
                return ConvertToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Macromedia\FlashPlayer\",
                                                         "CurrentVersion", null));
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving Flash version", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// No browser association is read here. The result is always "IE " followed by the IE
        /// version, or just "IE " when that version is null or empty.
        /// </summary>
        private static string RetrieveDefaultBrowser() { return "IE " + RetrieveIEVersion(); }

        private static string RetrieveIEVersion()
        {
            try
            {
                // svcVersion is preferred, and Version is the fallback when svcVersion is null. If
                // the Internet Explorer key is missing, OpenSubKey returns null, the GetValue call
                // throws, and the catch returns an empty string.
                var version = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer").GetValue("svcVersion");
                var simpleversion = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer").GetValue("Version");
                if (version == null)
                {
                    version = simpleversion;
                }
                var result = ConvertToString(version);
                Log.InfoFormat("IE version is '{0}'", result);
                return result;
            }
            catch(Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving IE version", e);
                return string.Empty;
            }
        }

        private static string ConvertToString(object value)
        {
            return value != null ? value.ToString() : null;
        }

        /// <summary>
        /// Returns null on failure instead of throwing. Callers treat null as unknown data and
        /// return their own placeholder.
        /// </summary>
        private static ManagementObjectCollection Query(string wmiQuery)
        {
            try
            {
                var query = new ManagementObjectSearcher(wmiQuery);
                return query.Get();
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while trying to perform WMI query '" + wmiQuery
                    + "', user is probably not entitled to perform such query.", e);
                return null;
            }
        }

        /// <summary>
        /// Per-user Adobe Reader entries take precedence. The machine-wide hive is searched only
        /// when the current user's hive yields no versions.
        /// </summary>
        private static string[] RetrieveAdobeReaderVersions()
        {
            string[] adobeVersions = RetrieveAdobeReaderVersions(Registry.CurrentUser);
            if (adobeVersions.Any())
            {
                return adobeVersions;
            }

            return RetrieveAdobeReaderVersions(Registry.LocalMachine);
        }

        private string[] RetrieveDotNetUpdates()
        {
            // Only the update names are kept, with duplicates removed. The same update can appear
            // under several framework keys.
            return _dotNetUpdatesReceiverService.GetInterestingUpdates().Select(x => x.Name).Distinct().ToArray();
        }

        /// <summary>
        /// Returns the subkey names under Adobe\Acrobat Reader, or an empty array when any key on
        /// the path is missing or access fails. On a 64-bit OS the Wow6432Node branch is tried
        /// first, and plain Software\Adobe is used if that branch has no Adobe key.
        /// </summary>
        private static string[] RetrieveAdobeReaderVersions(RegistryKey baseKey)
        {
            try
            {
                var softwareKey = baseKey.OpenSubKey("Software");
                if (softwareKey != null)
                {
                    RegistryKey adobeKey = null;
                    if (Environment.Is64BitOperatingSystem)
                    {
                        var wow6432NodeKey = softwareKey.OpenSubKey("Wow6432Node");
                        if (wow6432NodeKey != null)
                        {
                            adobeKey = wow6432NodeKey.OpenSubKey("Adobe");
                        }
                    }
                    adobeKey = adobeKey ?? softwareKey.OpenSubKey("Adobe");
                    if (adobeKey != null)
                    {
                        var adobeReaderKey = adobeKey.OpenSubKey("Acrobat Reader");
                        if (adobeReaderKey != null)
                        {
                            return adobeReaderKey.GetSubKeyNames();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while trying to receive adobe reader versions for {0}", e, baseKey);
            }

            return new string[0];
        }
    }
}
