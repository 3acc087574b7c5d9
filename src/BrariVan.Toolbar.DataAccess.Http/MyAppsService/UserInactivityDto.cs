/*
 * Inactivity setting from JSON; both values are nullable and stay null when absent, and Newtonsoft
 * fills the private setters.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    public class UserInactivityDto : IUserInactivityDto
    {
        [JsonProperty(PropertyName = "required")]
        public bool? Required { get; private set; }

        [JsonProperty(PropertyName = "valueMinutes")]
        public double? ValueMinutes { get; private set; }
    }
}
