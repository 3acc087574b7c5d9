/*
 * Describes one toolbar location: its name, tier, server URIs, owning environment and web-login
 * settings. Classification flags are derived from substrings of the name, and the package location
 * name is derived from the environment. Equality is by value: server URI, case-insensitive name,
 * environment and GSLB name.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    /// <summary>
    /// Properties for a location.
    /// </summary>
    class LocationDetails : ILocation
    {
        public LocationDetails(string name, LocationTier tier, string toolbarServer, string autopushAnalyticServer, IEnvironment environment, IWebLoginConfig webLoginConfig, bool isDefaultForEnvironment = false, string gslbLocationName = null)
        {
            Argument.RequireNotNullOrEmpty(name, "name");
            Argument.RequireNotNullOrEmpty(toolbarServer, "toolbarServer");

            Name = name;
            Tier = tier;
            // Both server strings must be absolute URIs; autopushAnalyticServer is not
            // pre-checked, so null or relative text throws from the Uri constructor.
            ToolbarServerUri = new Uri(toolbarServer, UriKind.Absolute);
            AutopushAnalyticServerUri = new Uri(autopushAnalyticServer, UriKind.Absolute);
            Environment = environment;
            WebLoginConfig = webLoginConfig;
            IsDefaultForEnvironment = isDefaultForEnvironment;
            GslbLocationName = gslbLocationName;

            // Case-sensitive removal of each token anywhere in the name, in this order. For
            // example "PRODINTUK" loses "INT" to give "PRODUK", then "UK" to give "PROD".
            EnvironmentNameWithoutSuffixes = name.Replace("INT", "").Replace("EXT", "").Replace("UK", "").Replace("US", "").Replace("SG", "").Replace("GSLB", "").Replace("_AUTO", "");
            // A null environment gives "GLOBAL"; otherwise the value follows the environment's
            // IsInternal flag.
            ToolbarPackageLocationName = environment == null ? "GLOBAL" : (environment.IsInternal ? "INT" : "EXT");
        }

        public string GslbLocationName { get; }
        public IWebLoginConfig WebLoginConfig { get; }
        public string EnvironmentNameWithoutSuffixes { get; }
        public LocationTier Tier { get; }
        public IEnvironment Environment { get; }
        public bool IsInternal => Environment != null && Environment.IsInternal;
        public string ToolbarPackageLocationName { get; }
        public Uri ToolbarServerUri { get; }
        public Uri AutopushAnalyticServerUri { get; }
        /// <summary>
        /// Substring tests: "PREPROD" and "PRODCOPY" count as production-like but not production,
        /// and any RADIANZ name is production-like even without "PROD".
        /// </summary>
        public bool IsProductionLike => Name.Contains("PROD") || IsRadianz;
        public bool IsProduction => IsProductionLike && !Name.Contains("PREPROD") && !Name.Contains("PRODCOPY");
        public bool IsRadianz => Name.Contains("RADIANZ");
        public bool IsDefaultForEnvironment { get; }
        public string Name { get; }

        public override string ToString()
        {
            return $"Name: {Name}, ToolbarServerUri: {ToolbarServerUri}, Environment: {{{Environment}}}";
        }

        /// <summary>
        /// Name ignores case, while Environment uses its own Equals and GslbLocationName is
        /// compared ordinally.
        /// </summary>
        private bool Equals(LocationDetails other)
        {
            return ToolbarServerUri.Equals(other.ToolbarServerUri)
                   && string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase)
                   && object.Equals(Environment, other.Environment)
                   && string.Equals(GslbLocationName, other.GslbLocationName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals a
            // base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LocationDetails)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses only the server URI and name; locations that differ only in environment or
                // GSLB name share a hash but still compare unequal.
                return (ToolbarServerUri.GetHashCode() * 397) ^ Name.GetHashCode();
            }
        }
    }
}
