/*
 * Workspace key and name read from JSON. MyAppsResponseDto holds an array of these and exposes
 * them through its Workspaces getter.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    internal sealed class WorkspaceDto : IWorkspaceDto
    {
        #region Json properties
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        #endregion Json properties
    }
}
