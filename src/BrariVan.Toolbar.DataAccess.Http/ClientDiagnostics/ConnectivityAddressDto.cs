/*
 * Describes one address to probe for connectivity: its URL, optional ports and check method. On
 * the wire the method is a string, mapped to CheckConnectivityMethod through a two-way table.
 */
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    internal sealed class ConnectivityAddressDto : ConnectivityItemDto, IConnectivityAddressDto
    {
        /// <summary>
        /// Each entry is used both ways: Reverse maps an enum value to its wire name on write, and
        /// the forward lookup maps a wire name to the enum on read.
        /// </summary>
        private static readonly BiDictionary<string, CheckConnectivityMethod> MethodsSerializationMap = new BiDictionary<string, CheckConnectivityMethod>
        {
            { "HEAD", CheckConnectivityMethod.Head },
            { "HEAD_IGNORE_CERTIFICATE", CheckConnectivityMethod.HeadIgnoreCertificate },
            { "GET", CheckConnectivityMethod.Get },
            { "HANDSHAKE", CheckConnectivityMethod.Handshake }
        };

        [JsonProperty(PropertyName = "url", Required = Required.Always)]
        public string Url { get; set; }

        private IEnumerable<int> _ports;
        [JsonProperty(PropertyName = "ports")]
        public IEnumerable<int> Ports
        {
            get
            {
                // A missing or null "ports" value reads back as an empty sequence, so callers
                // never see null.
                return _ports ?? new int[0];
            }
            set
            {
                _ports = value;
            }
        }

        [JsonIgnore]
        public CheckConnectivityMethod Method { get; set; }

        /// <summary>
        /// Private, but Json.NET picks it up through its JsonProperty attribute; it stands in for
        /// the ignored Method property, so "HEAD_IGNORE_CERTIFICATE" sets Method to
        /// HeadIgnoreCertificate.
        /// </summary>
        [JsonProperty(PropertyName = "method")]
        private string MethodSerialization
        {
            get
            {
                return MethodsSerializationMap.Reverse[Method];
            }
            set
            {
                Method = MethodsSerializationMap[value];
            }
        }
    }
}
