/*
 * Maps a system-requirement prerequisite that lists OS versions from the versions array. Versions
 * returns the deserialized list itself, or an empty sequence when it is absent.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using BrariVan.Toolbar.Foundation;
    using Newtonsoft.Json;

    public class BlacklistedOSVersionsPrerequisiteDto : IBlacklistedOSVersionsPrerequisiteDto, ISystemRequirementPrerequisiteDto
    {
        [JsonProperty(PropertyName = "versions")]
        public IList<OSVersion> VersionsImpl { get; set; }

        public IEnumerable<OSVersion> Versions => this.VersionsImpl ?? Enumerable.Empty<OSVersion>();
    }
}
