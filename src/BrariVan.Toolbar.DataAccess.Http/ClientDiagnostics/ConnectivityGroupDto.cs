/*
 * A connectivity group holding a nested list of items, each read as either an address or another
 * group, so the JSON can form a tree.
 */
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    internal class ConnectivityGroupDto : ConnectivityItemDto, IConnectivityGroupDto
    {
        /// <summary>
        /// Chooses the concrete item type from the JSON itself; Create(Type) is never used because
        /// ReadJson is overridden.
        /// </summary>
        private class ConnectivityItemJsonConverter : CustomCreationConverter<IConnectivityItemDto>
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var jObject = JObject.Load(reader);
                var target = Create(jObject);
                // JObject.Load consumed the original reader, so the object is filled from a fresh
                // reader over the loaded JObject.
                serializer.Populate(jObject.CreateReader(), target);

                return target;
            }

            private IConnectivityItemDto Create(JObject jObject)
            {
                // An object with a "url" property becomes an address and any other object a group,
                // so {"url":"x"} is an address and {"items":[]} is a group.
                return (jObject.Property("url") == null
                    ? (IConnectivityItemDto)new ConnectivityGroupDto()
                    : new ConnectivityAddressDto());
            }

            public override IConnectivityItemDto Create(Type objectType)
            {
                throw new NotSupportedException();
            }
        }

        [JsonProperty(PropertyName = "items", ItemConverterType = typeof(ConnectivityItemJsonConverter), Required = Required.Always)]
        public IEnumerable<IConnectivityItemDto> ConnectivityItems { get; set; }

        /// <summary>
        /// Left out of written JSON when false.
        /// </summary>
        [JsonProperty(PropertyName = "hidden", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Hidden { get; set; }
    }
}
