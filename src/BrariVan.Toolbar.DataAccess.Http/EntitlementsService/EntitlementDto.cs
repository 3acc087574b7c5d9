/*
 * Maps one entitlement from a JSON payload onto the IEntitlementDto contract, with each property
 * bound to a lower-camel-case JSON key by Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.EntitlementsService
{
    public class EntitlementDto : Toolbar.DataAccess.EntitlementsService.IEntitlementDto
    {
        [JsonProperty(PropertyName = "alias")]
        public string Alias
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "domainName")]
        public string DomainName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "domainAlias")]
        public string DomainAlias
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as object, so the JSON deserializer fills this with whatever shape the
        /// "attributes" value has, without a fixed schema.
        /// </summary>
        [JsonProperty(PropertyName = "attributes")]
        public object Attributes
        {
            get;
            set;
        }
    }
}
