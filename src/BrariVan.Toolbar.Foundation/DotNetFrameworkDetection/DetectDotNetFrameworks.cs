using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.DotNetFrameworkDetection
{
    /// <summary>
    /// One .NET Framework version as the registry reports it.
    /// </summary>
    public interface IDotNetFrameworkInstallation
    {
        bool IsInstalled { get; }

        string DisplayName { get; }
    }

    public interface IDetectDotNetFrameworks
    {
        /// <summary>
        /// The display names of the installed .NET Framework versions, oldest first.
        /// </summary>
        IEnumerable<string> GetInstalledFrameworks();
    }

    public class DetectDotNetFrameworks : IDetectDotNetFrameworks
    {
        private static readonly IDotNetFrameworkInstallation[] KnownInstallations =
        {
            new DotNet2FrameworkInstallation(),
            new DotNet3FrameworkInstallation(),
            new DotNet35FrameworkInstallation(),
            new DotNet4ClientFrameworkInstallation(),
            new DotNet4FullFrameworkInstallation(),
            new DotNet45FrameworkInstallation()
        };

        public IEnumerable<string> GetInstalledFrameworks()
        {
            return KnownInstallations.Where(installation => installation.IsInstalled)
                                     .Select(installation => installation.DisplayName)
                                     .ToArray();
        }
    }
}
