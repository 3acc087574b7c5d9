/*
 * Builds a Mission Control metadata snapshot from the apps held in the desktop shell apps cache.
 * Apps are converted to application metadata DTOs and grouped by application id. Each group
 * becomes a bundle that carries a one-minute empty-bundle shutdown timeout. Any exception along
 * the way is logged and replaced by the empty metadata value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Logging;

using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Foundation.Model.LayoutService;

using MissionControlContracts = GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    [ManualRegistration]
    internal sealed class DesktopShellMetadataRetriever : IDesktopShellMetadataRetriever
    {
        private static readonly TimeSpan EmptyBundleShutDownTimeout = TimeSpan.FromMinutes(1);

        private static readonly ILog Log = LogManager.GetLogger<DesktopShellMetadataRetriever>();

        private readonly IDesktopShellAppsCache _desktopShellAppsCache;

        public DesktopShellMetadataRetriever (IDesktopShellAppsCache desktopShellAppsCache)
        {
            _desktopShellAppsCache = desktopShellAppsCache;
        }

        public MissionControlContracts.DesktopShellMetadataDto RetrieveMetadata ()
        {
            try
            {
                Log.Trace("Retrieving desktop shell bundle metadata");
                var metadata = new MissionControlContracts.DesktopShellMetadataDto(RetrieveDesktopShellAppsMetadata());
                Log.TraceFormat("Found metadata for {0} desktop shell bundles: {1}", metadata.Bundles.Length, metadata);
                return metadata;
            }
            catch (Exception e)
            {
                Log.Error("Exception while retrieving desktop shell bundle metadata. Returning empty metadata instead.", e);
                // The caller never sees an exception from this method. A failure yields Empty,
                // which then goes through change detection like any other snapshot.
                return MissionControlContracts.DesktopShellMetadataDto.Empty;
            }
        }

        private IEnumerable<MissionControlContracts.DesktopShellBundleMetadataDto> RetrieveDesktopShellAppsMetadata ()
        {
            Log.Trace("Retrieving desktop shell applications metadata");
            // Apps keyed MagnetoWeb are left out. The array is built here so the trace log and the
            // grouping below read the same list.
            MissionControlContracts.DesktopShellApplicationMetadataDto[] apps = _desktopShellAppsCache.GetBundleApps()
                                                                                                      .Where(x => x.AppKey != "MagnetoWeb")
                                                                                                      .Select(x => new MissionControlContracts.DesktopShellApplicationMetadataDto(x.AppKey, x.Metadata))
                                                                                                      .ToArray();
            // The guard avoids building the joined string when trace logging is off.
            if (Log.IsTraceEnabled)
            {
                Log.TraceFormat("Found metadata for {0} desktop shell applications: {1}", apps.Length, string.Join(", ", apps.AsEnumerable()));
            }
            // GroupBy keeps the order in which ids first appear. For example, three apps with ids
            // A, B, A give two bundles: A with two apps and B with one, both with the same
            // one-minute timeout.
            return apps.GroupBy(x => x.ApplicationId, y => y)
                       .Select(
                               x => new MissionControlContracts.DesktopShellBundleMetadataDto(x.Key, new MissionControlContracts.ToolbarApplicationBundleSettings(EmptyBundleShutDownTimeout), x));
        }
    }
}
