using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Before the windows of a layout open, hands the tags saved for each area to the tagging
    /// service (the area id is the app instance id the area's app is launched with) and lets the
    /// context linkage restorer prepare the saved interop contexts.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppsMetadataRestorer : IAppsMetadataRestorer
    {
        private readonly IAppTaggingService _appTaggingService;
        private readonly IContextLinkageRestorer _contextLinkageRestorer;

        public AppsMetadataRestorer(IAppTaggingService appTaggingService, IContextLinkageRestorer contextLinkageRestorer)
        {
            _appTaggingService = appTaggingService;
            _contextLinkageRestorer = contextLinkageRestorer;
        }

        public async Task PrepareToRestoration(ICollection<WindowLayoutItem> windowLayoutItems, TimeSpan? timeout = null)
        {
            foreach (var window in windowLayoutItems)
            {
                if (window?.AreaToTagsMapping == null)
                    continue;

                foreach (var areaTags in window.AreaToTagsMapping)
                {
                    if (areaTags.Value != null && window.AreaToAppKeyMapping.TryGetValue(areaTags.Key, out var appKey))
                    {
                        _appTaggingService.PrepareTagsForRestoringApp(areaTags.Key, appKey, areaTags.Value);
                    }
                }
            }

            await _contextLinkageRestorer.PrepareToRestoration(windowLayoutItems, timeout);
        }
    }
}
