/*
 * Holds the settings of one server location: the constructor requires a name and toolbar server,
 * parses both server addresses as absolute URIs, and derives a suffix-stripped name and a package
 * location label. Production flags are read from substrings of the name. Equality compares toolbar
 * URI, case-insensitive name, environment and GSLB name, while the hash uses only the URI and
 * name, so equal objects always hash alike.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Configuration.Locations
{
    /// <summary>
    ///     Class to represent a Toolbar server location.
    /// </summary>
    internal class LocationDetails : ILocation
    {
        public LocationDetails(string name, string toolbarServer, string autopushAnalyticServer,
            IEnvironment environment, IWebLoginConfig webLoginConfig, bool isDefaultForEnvironment = false, string gslbLocationName = null)
        {
            // autopushAnalyticServer is not checked here, so a null or relative value fails in the
            // Uri constructor instead.
            Argument.RequireNotNullOrEmpty(name, "name");
            Argument.RequireNotNullOrEmpty(toolbarServer, "toolbarServer");
            Name = name;
            ToolbarServerUri = new Uri(toolbarServer, UriKind.Absolute);
            AutopushAnalyticServerUri = new Uri(autopushAnalyticServer, UriKind.Absolute);
            Environment = environment;
            WebLoginConfig = webLoginConfig;
            IsDefaultForEnvironment = isDefaultForEnvironment;
            GslbLocationName = gslbLocationName;
            // Each token is removed wherever it appears, case-sensitively, and separators stay, so
            // "PROD_UK_INT" becomes "PROD__".
            EnvironmentNameWithoutSuffixes = name.Replace("INT", "").Replace("EXT", "")
                .Replace("UK", "").Replace("US", "")
                .Replace("SG", "").Replace("GSLB", "")
                .Replace("_AUTO", "");
            // Using concrete environment INT / EXT to make package names compliant with Chef naming conventions.
            // Using global when no environment exists.
            ToolbarPackageLocationName = environment == null ? "GLOBAL" : environment.IsInternal ? "INT" : "EXT";
        }

        public string GslbLocationName { get; }
        public IWebLoginConfig WebLoginConfig { get; }

        public string EnvironmentNameWithoutSuffixes { get; }

        public IEnvironment Environment { get; }
        public bool IsInternal => Environment != null && Environment.IsInternal;

        public string ToolbarPackageLocationName { get; }

        public Uri ToolbarServerUri { get; }

        public Uri AutopushAnalyticServerUri { get; }

        /// <summary>
        /// Checks are case-sensitive substrings: "PREPROD_UK" is production-like but not
        /// production, and a name containing "RADIANZ" counts as production-like without "PROD".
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
        
        private bool Equals(LocationDetails other)
        {
            // Environment goes through static object.Equals, so two null environments match; the
            // GSLB name is compared ordinally, unlike Name.
            return ToolbarServerUri.Equals(other.ToolbarServerUri) &&
                   String.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase) &&
                   Equals(Environment, other.Environment) &&
                   String.Equals(GslbLocationName, other.GslbLocationName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type matching means an instance of a derived class never equals a
            // LocationDetails.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((LocationDetails) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashing only a subset of the fields Equals compares keeps equal objects on the
                // same hash; unchecked lets the multiplication wrap on overflow instead of
                // throwing.
                return (ToolbarServerUri.GetHashCode()*397) ^ (StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name));
            }
        }
    }
}
