/*
 * Adapts one protobuf scalar type to JSON through a pair of delegates supplied at construction,
 * one writing a T to the output stream and one reading a T from the decode context. The wire type
 * and default value are also supplied, so a single generic class covers every scalar, and the
 * registry decides which delegate pair backs each type name.
 */
using System;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo
{
    /// <summary>
    /// Class used for reading and writing of JSON representation of protobuf primitive types.
    /// </summary>
    internal class PrimitiveProtoTypeInfo<T> : IProtoTypeInfo
    {
        #region properies

        public WireType WireType { get; }

        public bool IsMessageType => false;

        /// <summary>
        /// The default comes from the constructor and falls back to default(T), e.g. 0 for int or
        /// null for string.
        /// </summary>
        public JToken DefaultToken => new JValue(_defaultValue);

        public string FullName { get; }

        #endregion

        #region fields

        /// <summary>
        /// The encode delegate receives the raw output stream, while the decode delegate gets the
        /// whole decode context.
        /// </summary>
        private readonly Action<T, CodedOutputStream> _encode;
        private readonly Func<IDecodeContext, T>            _decode;
        private readonly T                                  _defaultValue;

        #endregion

        #region constructor

        public PrimitiveProtoTypeInfo(string typeFullName, WireType type, Action<T, CodedOutputStream> encode,
                               Func<IDecodeContext, T> decode, T defaultValue = default)
        {
            WireType = type;
            FullName = typeFullName;
            _encode = encode;
            _decode = decode;
            _defaultValue = defaultValue;
        }

        #endregion

        public void Encode(JToken source, IEncodeContext target)
        {
            // Json.NET converts the token to T here, so a JSON value of another primitive type is
            // converted and not rejected.
            var value = source.Value<T>();
            _encode(value, target.Stream);
        }

        public JToken Decode(IDecodeContext reader)
        {
            var value = _decode(reader);
            return new JValue(value);
        }
    }
}
