/*
 * A single alias entry of a package location, bound from the JSON "alias" property;
 * PackageLocationDto holds an array of these.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public sealed class PackageAliasDto : IPackageAliasDto
    {
        [JsonProperty(PropertyName = "alias")]
        [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
        public string Alias { get; set; }
    }
}
