using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.FieldInfo;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo
{
    /// <summary>
    /// This class describes protobuf descriptor of some JSON message(object).
    /// 
    /// Encode method requires JSON message object as it's source value, it then iterates over fields in descriptor (<see cref="_fields"/>),
    /// selects corresponding JToken from source value and passes it to Encode method of a field.
    /// 
    /// Decode method does the opposite, it iterates over fields in stream, selects corresponding field in descriptor (<see cref="_fieldsNumDict"/>)
    /// and passes JToken being serialized to deserialized JToken tree (output message)
    /// </summary>
    internal class MessageInfo : IProtoTypeInfo
    {
        #region properies

        public string FullName { get; }

        #endregion

        #region fields

        private readonly List<FieldInfo.FieldInfo>     _fields;
        private readonly Dictionary<int, FieldInfo.FieldInfo> _fieldsNumDict;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">Full name of the message type</param>
        /// <param name="fields">Fields, preferably in the order of definition</param>
        public MessageInfo(string fullName, List<FieldInfo.FieldInfo> fields)
        {
            FullName = fullName;
            this._fields = fields;
            // ToDictionary throws on duplicate field ids, so each id must appear once per message.
            _fieldsNumDict = fields.ToDictionary(info => info.Id, info => info);
        }

        #endregion

        /// <summary>
        /// Fields are written in descriptor order, not JSON order; JSON names are matched ignoring
        /// case and fields absent from the JSON are skipped.
        /// </summary>
        public void Encode(JToken source, IEncodeContext target)
        {
            if (!(source is JObject message))
            {
                throw new Exception($"Can't parse message from {source.Type} object");
            }

            foreach (var field in _fields)
            {
                if (message.TryGetValue(field.Name, StringComparison.OrdinalIgnoreCase, out var fieldToken))
                {
                    field.Encode(fieldToken, target);
                }
            }
        }

        public WireType WireType => WireType.LengthDelimited;

        public bool IsMessageType => true;

        public JToken DefaultToken => new JObject();

        /// <summary>
        /// Reads fields until the current limit or a zero tag; unknown field numbers are skipped
        /// together with their payload.
        /// </summary>
        public JToken Decode(IDecodeContext reader)
        {
            JObject resultMessage = new JObject();
            while (!reader.IsLimitReached)
            {
                uint tag = reader.Stream.ReadTag();
                if (tag == 0)
                {
                    break;
                }

                var tagFieldNumber = WireFormat.GetTagFieldNumber(tag);
                if (_fieldsNumDict.TryGetValue(tagFieldNumber, out var field))
                {
                    field.Decode(reader, WireFormat.GetTagWireType(tag), resultMessage);
                }
                else
                {
                    reader.Stream.SkipLastField();
                }
            }

            // An empty message decodes to null unless the caller asked to keep empty objects,
            // letting callers drop the field.
            if (resultMessage.Count == 0 && !reader.IncludeEmptyObjects)
            {
                return null;
            }
            return resultMessage;
        }
    }
}
