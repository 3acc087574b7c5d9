/*
 * Represents a named app location with a URL, a custom URL, an editable flag, a position and a
 * linked version, and maps most of them to Newtonsoft JSON property names. Sorting puts
 * non-editable locations first, then orders by Order, Name, Url and LinkedAppVersion. Equality and
 * hashing use those same five fields.
 */
using System;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public class AppLocation : IComparable<AppLocation>, ILocationDto
    {
        /// <param name="linkedAppVersion">The version of the package that this location represents</param>
        public AppLocation(string name, string url, int order, bool isEditable = false, string linkedAppVersion = null)
            : this(name, url, url, order, isEditable, linkedAppVersion)
        {
        }

        /// <param name="linkedAppVersion">The version of the package that this location represents</param>
        public AppLocation(
            string name,
            string url,
            string customLocationUrl,
            int order,
            bool isEditable = false,
            string linkedAppVersion = null)
        {
            this.Name = name;
            this.Url = url;
            this.CustomLocationUrl = customLocationUrl;
            this.IsEditable = isEditable;
            // An editable location always stores Order -1 whatever was passed, so (isEditable:
            // true, order: 5) stores -1 and sorts by the editable rule first.
            this.Order = isEditable ? -1 : order;
            this.LinkedAppVersion = linkedAppVersion;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; private set; }

        /// <summary>
        /// Url has no JsonProperty attribute, and the JSON name "url" belongs to CustomLocationUrl,
        /// which the shorter constructor sets to the same value as Url.
        /// </summary>
        public string Url { get; private set; }

        [JsonProperty(PropertyName = "url")]
        public string CustomLocationUrl { get; private set; }

        [JsonProperty(PropertyName = "editable")]
        public bool IsEditable { get; private set; }

        [JsonProperty(PropertyName = "position")]
        public int Order { get; private set; }

        [JsonProperty(PropertyName = "linkedAppVersion")]
        public string LinkedAppVersion { get; private set; }

        public int CompareTo(AppLocation other)
        {
            var value = 0;

            // Editability decides first, so an editable location sorts after every non-editable
            // one whatever their Order. Precondition: other must be non-null, since its fields are
            // read directly.
            if (this.IsEditable && !other.IsEditable)
            {
                value = 1;
            }
            else if (!this.IsEditable && other.IsEditable)
            {
                value = -1;
            }

            if (value == 0)
            {
                value = this.Order.CompareTo(other.Order);
            }

            if (value == 0)
            {
                // Ordinal ties break on raw character codes, so "B" sorts before "a".
                value = string.CompareOrdinal(this.Name, other.Name);
            }

            if (value == 0)
            {
                value = string.CompareOrdinal(this.Url, other.Url);
            }

            if (value == 0)
            {
                value = string.CompareOrdinal(LinkedAppVersion, other.LinkedAppVersion);
            }

            return value;
        }

        private bool Equals(AppLocation other)
        {
            // CustomLocationUrl is left out of both Equals and CompareTo, so two locations that
            // differ only in custom URL are equal.
            return string.Equals(this.Name, other.Name) && 
                string.Equals(this.Url, other.Url) && 
                this.IsEditable.Equals(other.IsEditable) && 
                this.Order == other.Order && 
                string.Equals(this.LinkedAppVersion, other.LinkedAppVersion);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact runtime type means an AppLocation never equals a PackageLocation
            // with the same field values.
            return obj.GetType() == this.GetType() && this.Equals((AppLocation)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same five fields Equals compares, multiplying by 397 between each step.
            return (((((((this.Name != null ? this.Name.GetHashCode() : 0) * 397) ^ 
                (this.Url != null ? this.Url.GetHashCode() : 0)) * 397) ^
                this.IsEditable.GetHashCode()) * 397) ^
                this.Order) * 397 ^
                (this.LinkedAppVersion != null ? this.LinkedAppVersion.GetHashCode() : 0);
        }
    }
}
