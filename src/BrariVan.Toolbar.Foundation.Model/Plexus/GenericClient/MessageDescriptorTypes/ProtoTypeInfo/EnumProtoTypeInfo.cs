/*
 * Maps a protobuf enum to JSON. On encode it accepts either an enum name, looked up in the
 * supplied name-to-number table, or a raw integer. On decode it always yields the number, so an
 * enum sent as "RED" comes back as its numeric value. Values travel as varints.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo
{
    internal class EnumProtoTypeInfo : IProtoTypeInfo
    {
        #region fields

        private readonly Dictionary<string, int> _strToVals;
        private readonly Dictionary<int, string> _valsToStr = new Dictionary<int, string>();

        #endregion

        public EnumProtoTypeInfo(string fullName, Dictionary<string, int> values)
        {
            _strToVals = values;
            foreach (var pair in values)
            {
                if (!_valsToStr.ContainsKey(pair.Value))
                {
                    _valsToStr[pair.Value] = pair.Key;
                }
            }

            FullName = fullName;
        }

        public string FullName { get; }

        /// <summary>
        /// Json.NET tokens are cast to JValue here, so an object or array token fails the cast
        /// before the type check runs.
        /// </summary>
        public void Encode(JToken source, IEncodeContext target)
        {
            var value = GetEnumValue((JValue) source);
            target.Stream.WriteInt32(value);
        }

        private int GetEnumValue(JValue valueToken)
        {
            // An unknown name throws KeyNotFoundException from the dictionary.
            if (valueToken.Type == JTokenType.String)
            {
                var value = valueToken.Value<string>();
                return _strToVals[value];
            }

            // Integers are passed through without checking that they belong to the enum.
            if (valueToken.Type == JTokenType.Integer)
            {
                return valueToken.Value<int>();
            }

            throw new Exception($"Unexpected type of jToken for enum value {valueToken.Type}");
        }

        public JToken Decode(IDecodeContext reader)
        {
            var value = reader.Stream.ReadInt32();
            return new JValue(value);
        }

        public WireType WireType => WireType.Varint;

        public bool IsMessageType => false;

        /// <summary>
        /// Zero is used when a map entry lacks its value.
        /// </summary>
        public JToken DefaultToken => new JValue(0);
    }
}
