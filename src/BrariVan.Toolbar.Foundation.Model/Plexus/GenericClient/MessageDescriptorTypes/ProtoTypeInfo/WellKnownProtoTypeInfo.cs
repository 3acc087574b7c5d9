using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json.Linq;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo
{
    /// <summary>
    /// This type info class is designed for serializing messages of a well-known protobuf types, e. g. 
    /// `google.protobuf.timestamp` 
    /// It uses builtin .NET descriptors of these types to parse input JSON tree and write it in binary format,
    /// moreover, while deserializing it uses these types to write result deserialized json tree.
    /// </summary>
    internal class WellKnownProtoTypeInfo : IProtoTypeInfo
    {
        private readonly MessageDescriptor _messageDescriptor;
        
        /// <summary>
        /// To serialize Struct type JSON, e. g. JObject to Protobuf binary format generic parser
        /// that handles all cases is required - so the protobuf's default parser is used there,
        /// since it can accept JSON string in any form
        /// 
        /// But for other types well-known types JSON input formats are restricted.
        /// For example for `google.protobuf.Timestamp` type JSON representation
        /// is just a Json string like "1970-01-01T00:00:00Z" in ISO8601 format with YMD HH:MM:SS
        /// So instead of each time re-parsing already parsed JSON tree and selecting fields of it by names
        /// we just select fields in `Encode` method and construct a message using JValue of these
        /// -> avoid re-parsing of JSON
        /// </summary>
        private readonly Func<JValue, IMessage> _customEncoder;

        public WellKnownProtoTypeInfo(MessageDescriptor messageDescriptor, Func<JValue, IMessage> customEncoder = null)
        {
            _messageDescriptor = messageDescriptor;
            _customEncoder = customEncoder;
        }

        public string FullName => _messageDescriptor.FullName;

        public void Encode(JToken source, IEncodeContext target)
        {
            // Avoid redundant writes of Empty message
            if (_messageDescriptor.ClrType == typeof(Empty))
            {
                return;
            }

            var message = GetMessage(source);
            message.WriteTo(target.Stream);
        }

        private IMessage GetMessage(JToken source)
        {
            if (_customEncoder != null)
            {
                // A custom encoder requires the JSON to be a plain value; a cast to JValue fails
                // for objects and arrays.
                return _customEncoder((JValue) source);
            }

            var jsonString = source.ToString();
                
            // Parse message using .NET's protobuf JsonParser
            return JsonParser.Default.Parse(jsonString, _messageDescriptor);
        }

        public JToken Decode(IDecodeContext reader)
        {
            // The whole message is read as a byte[] first and then parsed by the descriptor's parser
            var messageData = reader.GetChunkTillLimit();
            var message = _messageDescriptor.Parser.ParseFrom(messageData);
            // Formatted JSON is reparsed, so the result is a fresh token tree.
            return JToken.Parse(JsonFormatter.Default.Format(message));
        }

        public WireType WireType => WireType.LengthDelimited;

        public bool IsMessageType => true;

        public JToken DefaultToken => new JObject();
    }
}
