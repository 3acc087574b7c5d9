/*
 * JSON shape of the my-apps service response. The public array properties bind to the JSON, and
 * the interface-typed getters wrap them. Each getter substitutes an empty array for null and
 * builds a new array on every read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Json;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Accessed by dependency injection")]
    internal class MyAppsResponseDto: IMyAppsResponseDto
    {
        public MyAppsResponseDto()
        {
            // The defaults cover fields missing from the JSON; an explicit JSON null still
            // overwrites them, which is why the getters also fall back. AttributesImpl has no
            // default and stays null until set.
            AppDetailsImpls = new ApplicationDetailsDto[0];
            WorkspacesImpl = new WorkspaceDto[0];
        }

        public IApplicationDetailsDto[] AppDetails => (AppDetailsImpls ?? new ApplicationDetailsDto[0]).Cast<IApplicationDetailsDto>().ToArray();

        public IWorkspaceDto[] Workspaces => (WorkspacesImpl ?? new WorkspaceDto[0]).Cast<IWorkspaceDto>().ToArray();

        public IApplicationAttributeDto[] Attributes => (AttributesImpl ?? new ApplicationAttributeDto[0]).Cast<IApplicationAttributeDto>().ToArray();

        [JsonProperty(PropertyName = "hasPendingActions")]
        public bool HasPendingActions { get; set; }

        [JsonProperty(PropertyName = "location")]
        public string ConnectedLocationName { get; set; }

        [JsonProperty(PropertyName = "myApps")]
        [JsonConverter(typeof(AppDetailsDtoConvertor))]
        public ApplicationDetailsDto[] AppDetailsImpls { get; set; }

        /// <summary>
        /// Workspaces bind directly, with no custom converter, unlike the app list.
        /// </summary>
        [JsonProperty(PropertyName = "workspaces")]
        public WorkspaceDto[] WorkspacesImpl { get; set; }

        [JsonProperty(PropertyName = "attributes")]
        public ApplicationAttributeDto[] AttributesImpl { get; set; }
    }
}
