/*
 * Declares the contract for collecting a system snapshot and the immutable carriers that hold it.
 * IComputerSpecificationService produces an ISystemSpecification, implemented by
 * SystemSpecification, which embeds a VideoAdapterInfo for the display adapter.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;

namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec
{
    public interface IComputerSpecificationService
    {
        Task<ISystemSpecification> RetrieveSystemSpecifications();
    }

    /// <summary>
    /// A read-only view of the snapshot. Unknown values appear as placeholders rather than
    /// exceptions.
    /// </summary>
    public interface ISystemSpecification
    {
        /// <summary>
        /// Total physical memory in MiB, or -1 when it could not be read.
        /// </summary>
        long AvailableMemoryMB { get; }
        string Processor { get; }
        string OSVersion { get; }
        string Culture { get; }
        string DefaultBrowser { get; }
        string FlashVersion { get; }
        string DotNetVersion { get; }
        /// <summary>
        /// ComputerSpecificationService always fills this and AvailablePlugins with empty strings.
        /// </summary>
        string AvailableJWSVersion { get; }
        string AvailablePlugins { get; }
        /// <summary>
        /// The SESSIONNAME environment value in upper case, or "CONSOLE" when it is unset.
        /// </summary>
        string OSSession { get; }
        /// <summary>
        /// Null means the autostart state could not be determined.
        /// </summary>
        bool? AutostartEnabled { get; }
        string[] AdobeReaderVersions { get; }
        string[] DotNetUpdates { get; }
        VideoAdapterInfo VideoAdapterInfo { get; }
        string WindowsTheme { get; }
    }
    
    /// <summary>
    /// All values are set once in the constructor and cannot be changed from outside. The arrays
    /// are stored as passed, not copied.
    /// </summary>
    public class SystemSpecification : ISystemSpecification
    {
        public long AvailableMemoryMB { get; private set; }
        public string Processor { get; private set; }
        public string OSVersion { get; private set; }
        public string Culture { get; private set; }
        public string DefaultBrowser { get; private set; }
        public string FlashVersion { get; private set; }
        public string DotNetVersion { get; private set; }
        public string AvailableJWSVersion { get; private set; }
        public string AvailablePlugins { get; private set; }
        public string OSSession { get; private set; }
        public bool? AutostartEnabled { get; private set; }
        public string[] AdobeReaderVersions { get; private set; }
        public string[] DotNetUpdates { get; private set; }
        public VideoAdapterInfo VideoAdapterInfo { get; private set; }
        public string WindowsTheme { get; private set; }

        public SystemSpecification(long availableMemoryMB, string processor, string osVersion, string culture,
            string defaultBrowser, string flashVersion, string dotNetVersion, string availableJWSVersion,
            string availablePlugins, string osSessionType, bool? autostartEnabled, string[] adobeReaderVersions, string[] dotNetUpdates,
            VideoAdapterInfo videoAdapterInfo, string windowsTheme)
        {
            AvailableMemoryMB = availableMemoryMB;
            Processor = processor;
            OSVersion = osVersion;
            Culture = culture;
            DefaultBrowser = defaultBrowser;
            FlashVersion = flashVersion;
            DotNetVersion = dotNetVersion;
            AvailableJWSVersion = availableJWSVersion;
            AvailablePlugins = availablePlugins;
            OSSession = osSessionType;
            AutostartEnabled = autostartEnabled;
            AdobeReaderVersions = adobeReaderVersions;
            DotNetUpdates = dotNetUpdates;
            VideoAdapterInfo = videoAdapterInfo;
            WindowsTheme = windowsTheme;
        }

        
    }

    /// <summary>
    /// Describes one display adapter. Text fields hold "N/A" when unknown, and the numeric fields
    /// hold -1.
    /// </summary>
    public class VideoAdapterInfo : IVideoAdapterInfo
    {

        public VideoAdapterInfo(string videoAdapterName, string videoDriverVersion, string videoDriverDate,
            string videoMode, long videoMemory, int wpfRenderingTier)
        {
            VideoAdapterName = videoAdapterName;
            VideoDriverVersion = videoDriverVersion;
            VideoDriverDate = videoDriverDate;
            VideoMode = videoMode;
            // Adapter memory in bytes as WMI reports it, or -1 when it is unknown.
            VideoMemory = videoMemory;
            // WPF rendering tier from 0 to 2, or -1 when collection failed.
            WpfRenderingTier = wpfRenderingTier;
        }

        public string VideoAdapterName { get; private set; }
        public string VideoDriverVersion { get; private set; }
        public string VideoDriverDate { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so it can be changed after construction.
        /// </summary>
        public string VideoMode { get; set; }
        public long VideoMemory { get; private set; }
        public int WpfRenderingTier { get; private set; }
       
       
        
    }
}
