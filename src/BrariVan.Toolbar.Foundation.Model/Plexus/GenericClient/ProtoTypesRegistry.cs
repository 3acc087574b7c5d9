/*
 * Maps protobuf type names to type descriptions that can write and read protobuf values, for
 * message types defined in an interop JSON file. The constructor seeds scalar and well-known
 * types, then Refresh reads the JSON file and walks its nested definitions recursively, keeping a
 * stack of names for the current nesting path. Messages and enums found on the way are registered.
 * Fields name other types, which may be defined later in the walk, so those names are first stored
 * with a null placeholder and filled in when that type is reached. Field descriptions hold a
 * reference back to the registry and look types up through the indexer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorsDto;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.FieldInfo;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plexus.Interop.Protobuf;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    internal class ProtoTypesRegistry
    {
        private readonly string _interopJsonFilePath;
        /// <summary>
        /// Keyed by full type name. A null value marks a name that a field has referenced but whose
        /// definition has not yet been registered.
        /// </summary>
        private Dictionary<string, IProtoTypeInfo> _types;
        /// <summary>
        /// Built once in the constructor and copied into _types on every Refresh.
        /// </summary>
        private List<IProtoTypeInfo> _baseTypes;

        /// <summary>
        /// CreateBaseTypes has to run first because Refresh copies _baseTypes. The JSON file is
        /// read here, so any file or parse error is thrown by the constructor.
        /// </summary>
        public ProtoTypesRegistry(string interopJsonFilePath)
        {
            _interopJsonFilePath = interopJsonFilePath;
            CreateBaseTypes();
            Refresh();
        }

        public void Refresh()
        {
            // Starting again from the base types drops every type loaded earlier, so a definition
            // removed from the file is gone after a refresh. ToDictionary throws if two base types
            // share a FullName.
            _types = _baseTypes.ToDictionary(info => info.FullName, info => info);

            var json = File.ReadAllText(_interopJsonFilePath);
            var root = JsonConvert.DeserializeObject<RegistryDto>(json);

            // The stack starts empty. Each nested definition pushes its own key onto it, so the
            // stack always holds the path to the definition being visited.
            FillTypesRegistry(root.MessageDto, new Stack<string>());
        }

        private void CreateBaseTypes()
        {
            // Each scalar pairs its protobuf name with a wire type, a writer, a reader and a
            // default value. Bytes values are handled as base64 strings: "AQI=" is written as the
            // two bytes 0x01 0x02 and read back as "AQI=". Timestamp gets a converter that builds
            // the value from a JSON token.
            _baseTypes = new List<IProtoTypeInfo>
            {
                new PrimitiveProtoTypeInfo<bool>("bool",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteBool(val),
                    context => context.Stream.ReadBool(),
                    false),
                new PrimitiveProtoTypeInfo<int>("int32",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteInt32(val),
                    context => context.Stream.ReadInt32(),
                    0),
                new PrimitiveProtoTypeInfo<long>("int64",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteInt64(val),
                    context => context.Stream.ReadInt64(),
                    0L),
                new PrimitiveProtoTypeInfo<uint>("uint32",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteUInt32(val),
                    context => context.Stream.ReadUInt32(),
                    0),
                new PrimitiveProtoTypeInfo<ulong>("uint64",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteUInt64(val),
                    context => context.Stream.ReadUInt64(),
                    0L),
                new PrimitiveProtoTypeInfo<int>("sint32",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteSInt32(val),
                    context => context.Stream.ReadSInt32(),
                    0),
                new PrimitiveProtoTypeInfo<long>("sint64",
                    WireFormat.WireType.Varint,
                    (val, stream) => stream.WriteSInt64(val),
                    context => context.Stream.ReadSInt64(),
                    0L),
                new PrimitiveProtoTypeInfo<uint>("fixed32",
                    WireFormat.WireType.Fixed32,
                    (val, stream) => stream.WriteFixed32(val),
                    context => context.Stream.ReadFixed32(),
                    0),
                new PrimitiveProtoTypeInfo<int>("sfixed32",
                    WireFormat.WireType.Fixed32,
                    (val, stream) => stream.WriteSFixed32(val),
                    context => context.Stream.ReadSFixed32(),
                    0),
                new PrimitiveProtoTypeInfo<float>("float",
                    WireFormat.WireType.Fixed32,
                    (val, stream) => stream.WriteFloat(val),
                    context => context.Stream.ReadFloat(),
                    0f),
                new PrimitiveProtoTypeInfo<ulong>("fixed64",
                    WireFormat.WireType.Fixed64,
                    (val, stream) => stream.WriteFixed64(val),
                    context => context.Stream.ReadFixed64(),
                    0UL),
                new PrimitiveProtoTypeInfo<long>("sfixed64",
                    WireFormat.WireType.Fixed64,
                    (val, stream) => stream.WriteSFixed64(val),
                    context => context.Stream.ReadSFixed64(),
                    0L),
                new PrimitiveProtoTypeInfo<double>("double",
                    WireFormat.WireType.Fixed64,
                    (val, stream) => stream.WriteDouble(val),
                    context => context.Stream.ReadDouble(),
                    0d),
                new PrimitiveProtoTypeInfo<string>("string",
                    WireFormat.WireType.LengthDelimited,
                    (val, stream) => stream.WriteString(val),
                    context => context.Stream.ReadString(),
                    string.Empty),
                new PrimitiveProtoTypeInfo<string>("bytes",
                    WireFormat.WireType.LengthDelimited,
                    (val, stream) => stream.WriteBytes(ByteString.FromBase64(val)),
                    context => context.Stream.ReadBytes().ToBase64(),
                    string.Empty),
                new WellKnownProtoTypeInfo(Any.Descriptor),
                new WellKnownProtoTypeInfo(Api.Descriptor),
                new WellKnownProtoTypeInfo(Duration.Descriptor),
                new WellKnownProtoTypeInfo(Empty.Descriptor),
                new WellKnownProtoTypeInfo(Timestamp.Descriptor, token => Timestamp.FromDateTime(ExtractDateTime(token))),
                new WellKnownProtoTypeInfo(FieldMask.Descriptor),
                new WellKnownProtoTypeInfo(SourceContext.Descriptor),
                new WellKnownProtoTypeInfo(Struct.Descriptor),
                new WellKnownProtoTypeInfo(Google.Protobuf.WellKnownTypes.Type.Descriptor),
                new WellKnownProtoTypeInfo(StringValue.Descriptor),
                new WellKnownProtoTypeInfo(UniqueId.Descriptor)
            };
        }

        /// <summary>
        /// Returns a JSON date token as it is. A string is parsed with RoundtripKind, so a trailing
        /// "Z" gives a Utc DateTime and a string with no offset gives Unspecified. Any other token
        /// type throws.
        /// </summary>
        private DateTime ExtractDateTime(JValue token)
        {
            if (token.Type == JTokenType.Date)
            {
                return (DateTime)token.Value;
            }

            if (token.Type == JTokenType.String)
            {
                return DateTime.Parse(token.ToString(), null, System.Globalization.DateTimeStyles.RoundtripKind);
            }

            throw new Exception("Unsupported format of DateTime");
        }

        private void FillTypesRegistry(MessageDto messageDto, Stack<string> levels)
        {
            // A definition counts as a message only if it carries this option. The option's value
            // becomes the registry key, not the nesting path. The factory runs only when that key
            // is still unregistered, so the first definition seen wins and later ones are never
            // built.
            if (messageDto.Options?.TryGetValue("(.interop.message_id)",out var id) == true)
            {
                TryRegisterType((string)id, () =>
                {
                    // Fields are ordered by field number. A message with no Fields gets an empty
                    // list. Building the fields can add placeholders to _types through
                    // CreateFieldInfo.
                    var fields = messageDto.Fields?
                        .Select(pair => CreateFieldInfo(pair.Key, pair.Value, levels))
                        .OrderBy(info => info.Id)
                        .ToList() ?? new List<FieldInfo>();

                    var oneOfs = new List<OneOfInfo>();
                    if (messageDto.OneOfs != null)
                    {
                        foreach (var oneOfDto in messageDto.OneOfs)
                        {
                            oneOfs.Add(new OneOfInfo(oneOfDto.Key, oneOfDto.Value.Fields));
                        }
                    }

                    return new MessageInfo((string)id, fields);
                });
            }
            else if (messageDto.Values != null)
            {
                // Enums have no message id and are keyed by their nesting path. For example,
                // pushing "pkg", "Outer" and "Color" gives "pkg.Outer.Color".
                string typeId = GetTypeName(levels);
                TryRegisterType(typeId, () => new EnumProtoTypeInfo(typeId, messageDto.Values));
            }

            if (messageDto.Nested != null)
            {
                foreach (var pair in messageDto.Nested)
                {
                    // Push and Pop around the recursive call keep the path correct for the next
                    // sibling.
                    levels.Push(pair.Key);
                    FillTypesRegistry(pair.Value, levels);
                    levels.Pop();
                }
            }
        }

        private bool IsTypeNotYetRegistered(string id)
        {
            // True when the id is absent or holds only a null placeholder: the condition
            // TryRegisterType uses to decide whether to build the type.
            return !_types.TryGetValue(id, out var info) || info == null;
        }

        private bool TryRegisterType(string id, Func<IProtoTypeInfo> typeInfo)
        {
            if (IsTypeNotYetRegistered(id))
            {
                // The factory runs before the assignment. Any placeholders it adds are already in
                // place when this entry overwrites the one for id.
                _types[id] = typeInfo();
                return true;
            }

            return false;
        }

        private FieldInfo CreateFieldInfo(string fieldName, FieldDto fieldDto, Stack<string> levels)
        {
            int id = fieldDto.Id;
            // The type is resolved and marked as a dependency before the field kind is chosen. The
            // key type of a map gets the same treatment.
            string fieldTypeId = GetTypeFullName(fieldDto.Type, levels);
            MarkDependedType(fieldTypeId);

            FieldInfo fieldInfo = null;
            // A key type makes the field a map whatever its Rule says. "repeated" is matched
            // exactly and is case-sensitive.
            if (fieldDto.KeyType != null)
            {
                string keyTypeId = GetTypeFullName(fieldDto.KeyType, levels);
                MarkDependedType(keyTypeId);
                fieldInfo = new MapFieldInfo(keyTypeId, fieldTypeId, id, fieldName);
            }
            else if ("repeated".Equals(fieldDto.Rule))
            {
                fieldInfo = new RepeatedFieldInfo(fieldTypeId, id, fieldName);
            }
            else
            {
                fieldInfo = new SingleFieldInfo(fieldTypeId, id, fieldName);
            }

            // This back-reference lets a field look up its types at the time it is used. By then
            // the placeholders should have been replaced.
            fieldInfo.TypesRegistry = this;
            return fieldInfo;
        }

        /// <summary>
        /// Resolution depends on what is already in _types, so the result can depend on the order
        /// in which definitions are walked. A name already registered is returned as is. Leading
        /// dots are stripped and the name is tried again. Any other dotted name is kept as written.
        /// </summary>
        private string GetTypeFullName(string typeName, Stack<string> levels)
        {
            if (_types.ContainsKey(typeName))
            {
                return typeName;
            }

            if (typeName.StartsWith("."))
            {
                return GetTypeFullName(typeName.TrimStart('.'), levels);
            }

            if (typeName.Contains('.'))
            {
                return typeName;
            }

            // A Stack enumerates from the top, so Skip(1) drops the message being built and
            // Reverse puts the outermost level first. With "root", "pkg", "Outer" pushed, "Inner"
            // resolves to "root.pkg.Inner", the same level as Outer.
            return string.Join(".", levels.Skip(1).Reverse()) + "." + typeName;
        }

        private void MarkDependedType(string dependedType)
        {
            // The check keeps an already registered type from being replaced by a placeholder.
            if (!_types.ContainsKey(dependedType))
            {
                _types[dependedType] = null;
            }
        }

        private string GetTypeName(Stack<string> levels)
        {
            // Reverse turns the stack's top-first order into outermost-first before the names are
            // joined.
            string typeName = string.Join(".", levels.Reverse());
            return typeName;
        }

        /// <summary>
        /// An unknown name throws. A name holding a placeholder returns null instead of throwing.
        /// </summary>
        public IProtoTypeInfo this[string typeId] =>
            _types.TryGetValue(typeId, out var info) ? info : throw new Exception($"{typeId} proto type is not registered");
    }
}
