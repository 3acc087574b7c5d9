using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.AutoUpdateService
{
    /// <summary>
    /// The toolbar component manifest: the toolbar version and the version of each component
    /// package, plus what to preload before an update.
    /// </summary>
    public interface IToolbarComponentManifestDto
    {
        Version Version { get; }

        /// <summary>
        /// The version as the manifest writes it, before normalization.
        /// </summary>
        string VersionString { get; }

        IToolbarUpdatePreloadDto UpdatePreloadInfo { get; }

        IDictionary<string, IToolbarComponentVersionDto> AppKeyToVersionMap { get; }
    }

    /// <summary>
    /// The active version of one component package and its version aliases.
    /// </summary>
    public interface IToolbarComponentVersionDto
    {
        string ActiveVersion { get; }

        IDictionary<string, string> AliasToVersionMap { get; }
    }

    public interface IToolbarUpdatePreloadDto
    {
        DateTime UpdateDeadlineUtc { get; }

        Version MinAllowedPreviousVersion { get; }

        IToolbarUpdatePreloadPackageDto[] PackagesToPreload { get; }
    }

    public interface IToolbarUpdatePreloadPackageDto
    {
        string AppKey { get; }

        string Version { get; }
    }
}
