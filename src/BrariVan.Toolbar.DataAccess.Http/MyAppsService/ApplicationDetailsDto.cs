/*
 * Maps one entry of the application list: position, auto-launch, view and launch permissions and
 * default location names, plus the nested application record and its locations. Both appId and
 * application are required, so a record missing either one fails deserialization. Locations and
 * Application expose the internal deserialized members through interfaces.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;
    using System.Globalization;
    
    internal class ApplicationDetailsDto : IApplicationDetailsDto
    {
        public ApplicationDetailsDto()
        {
            // Starts as an empty array, so Locations yields no entries when allLocations is
            // absent; the getter also covers a JSON null.
            this.LocationsImpl = new LocationDto[0];
        }

        [JsonProperty(PropertyName = "appId", Required = Required.Always)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "position")]
        public int? Position { get; set; }

        [JsonProperty(PropertyName = "isAutoLaunch")]
        public bool? LaunchOnStartup { get; set; }

        [JsonProperty(PropertyName = "allowView")]
        public bool AllowView { get; set; }

        [JsonProperty(PropertyName = "canLaunch")]
        public bool AllowLaunch { get; set; }

        [JsonProperty(PropertyName = "defaultLocationName")]
        public string DefaultLocationName { get; set; }

        [JsonProperty(PropertyName = "defaultPackageLocationName")]
        public string DefaultPackageLocationName { get; set; }

        [JsonProperty(PropertyName = "hideFromMyApps")]
        public bool HideFromMyApps { get; set; }

        [JsonProperty(PropertyName = "featured")]
        public bool IsFeatured { get; set; }
        
        [JsonProperty(PropertyName = "allLocations")]
        internal IList<LocationDto> LocationsImpl { get; set; }

        [JsonProperty(PropertyName = "lastLoginTime")]
        public long? LastLoginTime { get; set; }

        /// <summary>
        /// Builds a new array on each read, so changing the returned array does not change
        /// LocationsImpl.
        /// </summary>
        public ILocationDto[] Locations => (this.LocationsImpl ?? new LocationDto[0]).Cast<ILocationDto>().ToArray();

        [JsonProperty(PropertyName = "application", Required = Required.Always)]
        internal ApplicationDto ApplicationImpl { get; set; }

        public IApplicationDto Application => ApplicationImpl;

        /// <summary>
        /// Produces for example {Id: 5, App key: abc, Position: 2}; the doubled braces in the
        /// format string print as single braces.
        /// </summary>
        public override string ToString()
        {
            // Uses the invariant culture so the number does not depend on the machine's culture
            // settings, and prints (null) when Position is unset.
            string positionAsString = this.Position == null ? "(null)" : this.Position.Value.ToString(CultureInfo.InvariantCulture);
            // Application is required only during deserialization, so a directly built instance
            // may still have it null; GeneralDetails never returns null, so only this check is
            // needed.
            string appKey = this.Application == null ? "(null)" : this.Application.GeneralDetails.AppKey;

            return string.Format("{{Id: {0}, App key: {1}, Position: {2}}}", this.Id, appKey, positionAsString);
        }
    }
}
