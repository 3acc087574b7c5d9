/*
 * System requirement from JSON with a message, hint, learn-more link, severity and a list of
 * prerequisites. SystemRequirementPrerequisitesConverter parses that list into typed entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class SystemRequirementDto : ISystemRequirementDto
    {
        /// <summary>
        /// An absent "prerequisites" property leaves PrerequisitesImpl null, so this getter
        /// supplies an empty sequence.
        /// </summary>
        public IEnumerable<ISystemRequirementPrerequisiteDto> Prerequisites => PrerequisitesImpl ?? Enumerable.Empty<ISystemRequirementPrerequisiteDto>();

        [JsonProperty(PropertyName = "hint")]
        public string Hint { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "learnMoreUrl")]
        public string LearnMoreURL { get; set; }

        [JsonProperty(PropertyName = "severity")]
        public SystemRequirementSeverity Severity { get; set; }

        [JsonProperty(PropertyName = "prerequisites")]
        [JsonConverter(typeof(SystemRequirementPrerequisitesConverter))]
        public IEnumerable<ISystemRequirementPrerequisiteDto> PrerequisitesImpl { get; set; }
    }
}
