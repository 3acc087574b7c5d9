/*
 * Shares window layouts through a snapshot service. Windows, either running or from a saved
 * layout, are translated into layout items, serialized to JSON, compressed and stored as a
 * snapshot, and the caller gets back a URL with the encoded snapshot id plus a map of area icons.
 * The reverse path fetches a snapshot by its numeric id, picks a decoder by the snapshot's schema
 * name and returns layout items. Both create methods differ only in how windows are translated,
 * then share BuildSharedLayoutResponse. Failures while packing or extracting are logged and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.LayoutSharing
{
    [ManualRegistration]
    public class LayoutSharingService : ILayoutSharingService
    {
        public LayoutSharingService(ICompressionService compressionService, 
            ISnapshotServiceClient snapshotServiceClient,
            IToolbarContext toolbarContext,
            IWindowsLayoutController windowsLayoutController,
            IWorkspaceToPerWindowLayoutConverter workspaceToPerWindowLayoutConverter,
            IAppsCache appsCache)
        {
            _compressionService = compressionService;
            _snapshotServiceClient = snapshotServiceClient;
            _toolbarContext = toolbarContext;
            _windowsLayoutController = windowsLayoutController;
            _workspaceToPerWindowLayoutConverter = workspaceToPerWindowLayoutConverter;
            _appsCache = appsCache;
        }

        public async Task<ShareLayoutResponse> CreateSharedLayoutResponse(WindowLayoutData[] runningWindowsToShare)
        {
            var workspaceData = await ConvertWindowsLayoutDataToWorkspace(runningWindowsToShare).ConfigureAwait(false);
            return await BuildSharedLayoutResponse(workspaceData);
        }

        public async Task<ShareLayoutResponse> CreateShareSavedLayoutResponse(WindowLayoutData[] savedLayoutWindowsToShare, UiKey layoutId)
        {
            var workspaceData = await ConvertSavedLayoutWindowsToWorkspace(savedLayoutWindowsToShare, layoutId).ConfigureAwait(false);
            return await BuildSharedLayoutResponse(workspaceData);
        }

        /// <summary>
        /// Icons are collected before the snapshot is created, so a failing app lookup or cast
        /// stops the share before anything is stored.
        /// </summary>
        private async Task<ShareLayoutResponse> BuildSharedLayoutResponse(WindowLayoutItem[] workspaceData)
        {
            var icons = CreateIconsMap(workspaceData);
            var url = await CreateSharedLayoutUrl(workspaceData);
            return new ShareLayoutResponse
            {
                Url = url,
                AreaIcons = icons
            };
        }

        private async Task<string> CreateSharedLayoutUrl(WindowLayoutItem[] workspaceData)
        {
            // A null session means not authenticated, and the check runs before any packing or
            // service call, so nothing is uploaded without a user.
            var authStatus = _toolbarContext.Session;
            if (authStatus == null)
            {
                throw new InvalidOperationException("Toolbar is not authenticated");
            }
            
            var schema = _toolbarContext.Location.Environment.UriSchemaName;
            // The user's login becomes the snapshot name.
            var snapshotTitle = authStatus.UserLogin;
                                     
            var packedContentBytes = await this.PackContent(workspaceData).ConfigureAwait(false);
            // New snapshots are always written under the current schema name, so
            // ExtractLayoutContent later reads them through the WindowLayoutItem[] branch.
            var snapshotId = await _snapshotServiceClient.CreateSnapshot(packedContentBytes, CurrentSharedLayoutSchema, snapshotTitle, true).ConfigureAwait(false);
            // The id is mixed with random bytes, so sharing the same snapshot twice yields
            // different strings that still decode to the same id.
            var encodedSnapshotId = SimpleLongObfuscator.EncodeLong(snapshotId);
            
            // The encoded id is 24 base64 characters ending in "==" and may contain '+' or '/',
            // all of which would be misread in a query string, hence the escaping.
            var url = $"{schema}:shareLayout?layoutId={Uri.EscapeDataString(encodedSnapshotId)}";
            
            return url;
        }

        private Dictionary<UiKey, byte[]> CreateIconsMap(WindowLayoutItem[] workspaceData)
        {
            var icons = new Dictionary<UiKey, byte[]>();
            foreach (var layoutItem in workspaceData)
            {
                foreach (var areaAppMapping in layoutItem.AreaToAppKeyMapping)
                {
                    // Areas from all layout items share one dictionary, so when two items map the
                    // same area the later item's icon overwrites the earlier one.
                    var area = UiKey.Create(areaAppMapping.Key);
                    var appKey = areaAppMapping.Value;
                    var app = _appsCache.GetAppOrNull(appKey);

                    // A missing app gives a null icon that is still stored for the area, while an
                    // app that is not ILaunchable makes the cast throw InvalidCastException.
                    var icon = ((ILaunchable)app)?.ImageData;

                    icons[area] = icon;
                }
            }

            return icons;
        }

        /// <summary>
        /// layoutId is the numeric snapshot id, and no URL decoding happens here.
        /// </summary>
        public async Task<GenericSnapshotDto<WindowLayoutItem[]>> GetSharedLayout(long layoutId)
        {
            var snapshot = await _snapshotServiceClient.GetSnapshot(layoutId).ConfigureAwait(false);
            var workspaceData = await ExtractLayoutContent(snapshot.Schema, snapshot.ContentBase64, layoutId).ConfigureAwait(false);

            return new GenericSnapshotDto<WindowLayoutItem[]>(snapshot.Id, snapshot.Owner, snapshot.Name, snapshot.Shared, workspaceData);
        }

        private async Task<WindowLayoutItem[]> ExtractLayoutContent(string schema, string snapshotContentBase64, long layoutId)
        {
            try
            {
                // Schema names compare case-insensitively. Old snapshots hold a partial workspace
                // DTO that the converter turns into per-window items, current ones hold the items
                // directly, and any other schema throws and is logged below with the id.
                if (String.Equals(schema, OldSharedLayoutSchema, StringComparison.InvariantCultureIgnoreCase))
                {
                    var layoutData = await this.ExtractContent<PartialWorkspaceDto>(snapshotContentBase64).ConfigureAwait(false);
                    var windowsLayoutData = _workspaceToPerWindowLayoutConverter.Convert(layoutData.WorkspaceDto, layoutData.AreaToAppKeysMapping, layoutData.AreaToInnerLayoutsMapping);
                    return windowsLayoutData.ToArray();
                }
                else if (String.Equals(schema, CurrentSharedLayoutSchema, StringComparison.InvariantCultureIgnoreCase))
                {
                    var workspaceData = await this.ExtractContent<WindowLayoutItem[]>(snapshotContentBase64).ConfigureAwait(false);
                    return workspaceData;
                }
                else
                {
                    throw new Exception("invalid snapshot schema");
                }
            }
            catch (Exception e)
            {
                // The bare throw keeps the original stack trace after logging the snapshot id and
                // schema.
                Log.Error($"Error while extracting content from snapshot {layoutId}. Schema: '{schema}'", e);
                throw;
            }
        }

        private async Task<WindowLayoutItem[]> ConvertWindowsLayoutDataToWorkspace(WindowLayoutData[] windows)
        {
            return (await _windowsLayoutController.TranslateRunningWindows(windows)).ToArray();
        }

        private async Task<WindowLayoutItem[]> ConvertSavedLayoutWindowsToWorkspace(WindowLayoutData[] windows, UiKey layoutId)
        {
            return (await _windowsLayoutController.TranslateSavedLayoutWindows(windows, layoutId)).ToArray();
        }

        /// <summary>
        /// The snapshot service takes the compressed bytes as they are, while reads return base64
        /// text that ExtractContent decodes before decompressing.
        /// </summary>
        private async Task<byte[]> PackContent<T>(T content)
        {
            try
            {
                var serializedContent = JsonConvert.SerializeObject(content);
                return await _compressionService.CompressString(serializedContent).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error("Error while packing content for layout sharing snapshot", e);
                throw;
            }
        }

        private async Task<T> ExtractContent<T>(string snapshotContentBase64)
        {
            // Invalid base64 throws FormatException here, and ExtractLayoutContent's catch logs
            // it.
            var contentBytes = Convert.FromBase64String(snapshotContentBase64);
            var serializedContent = await _compressionService.DecompressString(contentBytes).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(serializedContent);
        }
        
        /// <summary>
        /// Extraction matches on these stored names, so renaming either one would leave existing
        /// snapshots of that schema unreadable.
        /// </summary>
        private const string OldSharedLayoutSchema = "shared-layout";
        private const string CurrentSharedLayoutSchema = "shared-layout-v2";
        private readonly ICompressionService _compressionService;
        private readonly ISnapshotServiceClient _snapshotServiceClient;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly IWorkspaceToPerWindowLayoutConverter _workspaceToPerWindowLayoutConverter;
        private readonly IAppsCache _appsCache;
        private static readonly ILog Log = LogManager.GetLogger<LayoutSharingService>();
    }
}
