/*
 * Field descriptors that translate one JSON property to and from its protobuf wire form, used by
 * MessageInfo, which matches the fields to JSON names on encode and picks them by tag number on
 * decode. Three kinds exist: single values, repeated values as JSON arrays, and maps as JSON
 * objects. Each field names its value type as a string and resolves it through TypesRegistry on
 * every use, so the registry must be assigned before the first Encode or Decode. Decode is called
 * after the caller has already read the field's tag and merges its result into the message object
 * under construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using static Google.Protobuf.WireFormat;

// Protocol network format reference:
// https://developers.google.com/protocol-buffers/docs/encoding

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.FieldInfo
{
    /// <summary>
    /// Descriptor of a single message field, supports 
    /// - a single field (both native types and well-known ones)
    /// - arrays of any of these types
    /// - decoding/encoding of maps of type `map&lt;keyType, valueType&gt;`
    /// </summary>
    internal abstract class FieldInfo
    {
        /// <summary>
        /// Stripping underscores turns "user_id" into "userid"; MessageInfo then compares names
        /// case-insensitively, so a JSON property "userId" matches it.
        /// </summary>
        protected FieldInfo(int id, string name) {
            Id         = id;
            Name       = name.Replace("_", string.Empty);
        }

        /// <summary>
        /// Field number used in the protobuf tag
        /// </summary>
        public int    Id { get;  }

        /// <summary>
        /// Field's name without underscores, used to find the field in JSON
        /// </summary>
        public string Name { get;  }

        /// <summary>
        /// Assigned after construction; every type lookup below dereferences it, so an unset
        /// registry surfaces as a NullReferenceException on first use.
        /// </summary>
        public ProtoTypesRegistry TypesRegistry { get; set; }

        /// <summary>
        /// The field number always goes with the length-delimited wire type, e.g. Id 3 gives (3
        /// &lt;&lt; 3) | 2 = 26.
        /// </summary>
        protected uint Tag => WireFormat.MakeTag(Id, WireFormat.WireType.LengthDelimited);

        public abstract void Encode(JToken source, IEncodeContext target);
        /// <summary>
        /// The wire type comes from the tag the caller already consumed; implementations add their
        /// value into target rather than returning it.
        /// </summary>
        public abstract void Decode(IDecodeContext source, WireType wireType, JObject target);
    }

    /// <summary>
    /// On the wire a map is a series of entries under the map's field number, each an embedded
    /// message whose field 1 is the key and field 2 is the value.
    /// </summary>
    internal class MapFieldInfo : FieldInfo
    {
        #region fields

        private readonly string _keyType;
        private readonly string _valueType;

        #endregion

        #region constructor

        public MapFieldInfo(string keyType, string valueType, int id, string name) : base(id, name)
        {
            _keyType = keyType;
            _valueType = valueType;
        }

        #endregion

        public override void Encode(JToken source, IEncodeContext target)
        {
            // Only a JSON object is accepted, and its property names become the map keys.
            if (!(source is JObject jsonObject))
            {
                throw new Exception($"Unexpected JSON input of type {source.Type} for protobuf map type");
            }

            // Each property becomes its own entry under the map's field number, and
            // EncodeValuePair writes the entry's body.
            foreach (var pair in jsonObject)
            {
                target.Stream.WriteTag(Id, WireType.LengthDelimited);
                target.WriteWithLength(context => { EncodeValuePair(pair, context); });
            }
        }

        /// <summary>
        /// Looked up on every access, so both depend on TypesRegistry already being set.
        /// </summary>
        private IProtoTypeInfo KeyTypeInfo => TypesRegistry[_keyType];
        private IProtoTypeInfo ValueTypeInfo => TypesRegistry[_valueType];

        private void EncodeValuePair(KeyValuePair<string, JToken> valuePair, IEncodeContext target)
        {
            // The key is written from the JSON property name, which is always a string, so the key
            // type's encoder must accept a string token.
            target.Stream.WriteTag(1, KeyTypeInfo.WireType);
            KeyTypeInfo.Encode(valuePair.Key, target);

            target.Stream.WriteTag(2, ValueTypeInfo.WireType);
            ValueTypeInfo.Encode(valuePair.Value, target);
        }

        public override void Decode(IDecodeContext source, WireType wireType, JObject target)
        {
            if (wireType != WireType.LengthDelimited)
            {
                var newMap = new JObject();
                source.ReadLengthAsLimit();
                while (!source.IsLimitReached)
                {
                    var jsonKey = (JValue) KeyTypeInfo.Decode(source);
                    var jsonValue = ValueTypeInfo.Decode(source);
                    newMap[jsonKey] = jsonValue;
                }

                source.PopLimit();
                return;
            }

            // One call decodes one entry. A map with three pairs arrives as three tagged entries,
            // so MessageInfo.Decode calls this three times and each pair is merged into the same
            // JObject below.
            JValue key = null;
            JToken value = null;
            // The entry's length prefix becomes the read limit, so the loop stops at the end of
            // this entry and not the enclosing message.
            source.ReadLengthAsLimit();
            while (!source.IsLimitReached)
            {
                uint fieldTag = source.Stream.ReadTag();
                // A zero tag ends the entry early.
                if (fieldTag == 0)
                {
                    break;
                }

                var fieldNumber = WireFormat.GetTagFieldNumber(fieldTag);
                var fieldWireType = WireFormat.GetTagWireType(fieldTag);

                if (fieldNumber == 1)
                {
                    if (fieldWireType != KeyTypeInfo.WireType)
                    {
                        throw new Exception(
                            $"Unexpected WireType {fieldWireType} for key of {Name} field ({KeyTypeInfo.WireType} expected)");
                    }

                    key = (JValue) KeyTypeInfo.Decode(source);
                }
                else if (fieldNumber == 2)
                {
                    if (fieldWireType != ValueTypeInfo.WireType)
                    {
                        throw new Exception(
                            $"Unexpected WireType {fieldWireType} for value of {Name} field ({ValueTypeInfo.WireType} expected)");
                    }

                    // Message values carry their own length prefix, so a nested limit is pushed
                    // and popped around the decode; otherwise MessageInfo.Decode would read on
                    // into the following data.
                    if (ValueTypeInfo.IsMessageType)
                    {
                        source.ReadLengthAsLimit();
                        value = ValueTypeInfo.Decode(source);
                        source.PopLimit();
                    }
                    else
                    {
                        value = ValueTypeInfo.Decode(source);
                    }
                }
            }

            // The entry's limit is popped before validation, restoring the outer message's limit.
            source.PopLimit();
            if (key == null)
            {
                throw new Exception("Key is null while reading " + Name + " map field");
            }

            // An entry without field 2 gets the value type's default, e.g. 0 for an enum or an
            // empty object for a message, while a missing key is an error.
            if (value == null)
            {
                value = ValueTypeInfo.DefaultToken;
            }

            // The first entry creates the JObject under Name and later entries add to it; a
            // repeated key keeps the last value.
            if (!target.TryGetValue(Name, out var mapToken))
            {
                mapToken = new JObject();
                target[Name] = mapToken;
            }

            mapToken[key.Value] = value;
        }
    }

    /// <summary>
    /// A repeated field is a JSON array on the JSON side, with each element encoded and decoded
    /// through the element type named at construction.
    /// </summary>
    internal class RepeatedFieldInfo : FieldInfo
    {
        #region fields       

        private readonly string _type;

        #endregion

        #region constructor

        public RepeatedFieldInfo(string type, int id, string name) : base(id, name)
        {
            _type = type;
        }

        #endregion

        public override void Encode(JToken source, IEncodeContext target)
        {
            // Any non-array token fails the cast. An empty array writes nothing, so on decode it
            // is indistinguishable from an absent field.
            var value = (JArray) source;
            if (!value.Any())
            {
                return;
            }

            // Each element is written under its own copy of the field's tag rather than packed
            // together.
            foreach (var item in value)
            {
                target.Stream.WriteTag(Tag);
                target.Write(ValueType, item);
            }
        }

        private IProtoTypeInfo ValueType => TypesRegistry[_type];

        public override void Decode(IDecodeContext source, WireType wireType, JObject target)
        {
            if (wireType != WireType.LengthDelimited)
            {
                source.ReadLengthAsLimit();
                var array = new JArray();
                while (!source.IsLimitReached)
                {
                    array.Add(ValueType.Decode(source));
                }

                source.PopLimit();
                target[Name] = array;
                return;
            }

            // The caller has already consumed the first tag. The loop reads that element and then
            // keeps consuming identical tags, so elements written back to back are read in one
            // call, e.g. three adjacent elements become one array of three.
            JArray repeatedData = new JArray();
            do
            {
                var entry = ReadEntry(source);
                repeatedData.Add(entry);
            } while (!source.IsLimitReached && source.Stream.MaybeConsumeTag(Tag));

            if (repeatedData.Count == 0)
            {
                return;
            }

            // Elements of the same field split up by other fields arrive in separate calls and are
            // appended to the existing array, keeping their wire order.
            if (target.TryGetValue(Name, out var existing))
            {
                foreach (var item in repeatedData)
                {
                    ((JArray) existing).Add(item);
                }
            }
            else
            {
                target[Name] = repeatedData;
            }
        }

        /// <summary>
        /// Message elements are framed by their own length, so a limit is pushed around the decode
        /// exactly as for single message fields.
        /// </summary>
        private JToken ReadEntry(IDecodeContext source)
        {
            JToken entry;
            if (ValueType.IsMessageType)
            {
                source.ReadLengthAsLimit();
                entry = ValueType.Decode(source);
                source.PopLimit();
            }
            else
            {
                entry = ValueType.Decode(source);
            }

            return entry;
        }
    }

    /// <summary>
    /// Holds one non-repeated value whose type name is resolved through the registry.
    /// </summary>
    internal class SingleFieldInfo : FieldInfo
    {
        public string Type { get; }
     
        private IProtoTypeInfo TypeInfo => TypesRegistry[Type];

        public SingleFieldInfo(string type, int id, string name) : base(id, name)
        {
            Type = type;
        }

        public override void Encode(JToken value, IEncodeContext writer)
        {
            // The tag uses the value type's own wire type, e.g. Id 2 with a varint type gives (2
            // << 3) | 0 = 16.
            writer.Stream.WriteTag(Id, TypeInfo.WireType);
            writer.Write(TypeInfo, value);
        }

        public override void Decode(IDecodeContext source, WireType wireType, JObject target)
        {
            var typeInfo = TypesRegistry[Type];
            // A wire-type mismatch throws rather than skipping the field, so a schema disagreement
            // stops decoding.
            if (typeInfo.WireType != wireType)
            {
                throw new Exception(
                    $"Unexpected WireType {wireType} while reading {Name} field of {typeInfo.FullName}");
            }

            JToken value;
            if (typeInfo.IsMessageType)
            {
                source.ReadLengthAsLimit();
                value = typeInfo.Decode(source);
                source.PopLimit();
            }
            else
            {
                value = typeInfo.Decode(source);
            }

            // MessageInfo.Decode returns null for an empty message when empty objects are not
            // wanted, and the property is then left out instead of set to null.
            if (value != null)
            {
                target[Name] = value;
            }
        }
    }
}
