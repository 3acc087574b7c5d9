// Stand-in for the maker's protobuf serializer DB.ProtoBuf: Serializer hands the work on to the
// protobuf-net package. Each type is described once, from its DB.ProtoBuf attributes, in a
// protobuf-net runtime type model (contract name, field numbers, data formats, required flags,
// defaults, enum values); protobuf-net then writes and reads the protobuf bytes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using ProtoBuf.Meta;

namespace DB.ProtoBuf
{
    public static class Serializer
    {
        private static readonly RuntimeTypeModel Model = CreateModel();
        private static readonly HashSet<Type> Described = new HashSet<Type>();
        private static readonly object SyncRoot = new object();

        /// <summary>Writes the instance (described by its runtime type) to the stream.</summary>
        public static void Serialize<T>(Stream destination, T instance)
        {
            if (instance == null)
            {
                return;
            }
            Describe(instance.GetType());
            Model.Serialize(destination, instance);
        }

        public static T Deserialize<T>(Stream source)
        {
            return (T)Deserialize(source, typeof(T));
        }

        public static object Deserialize(Stream source, Type type)
        {
            Describe(type);
            return Model.Deserialize(source, null, type);
        }

        private static RuntimeTypeModel CreateModel()
        {
            var model = RuntimeTypeModel.Create();
            // Only types described from DB.ProtoBuf attributes are known; protobuf-net's own
            // attribute scan would find nothing on them.
            model.AutoAddMissingTypes = false;
            return model;
        }

        private static void Describe(Type type)
        {
            lock (SyncRoot)
            {
                DescribeType(type);
            }
        }

        private static void DescribeType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (Described.Contains(type))
            {
                return;
            }
            if (type.IsEnum)
            {
                Described.Add(type);
                DescribeEnum(type);
                return;
            }
            var contract = type.GetCustomAttribute<ProtoContractAttribute>(false);
            if (contract == null)
            {
                // Primitives, strings, byte arrays and lists are protobuf-net's own business.
                return;
            }
            Described.Add(type);
            var metaType = Model.Add(type, false);
            if (!string.IsNullOrEmpty(contract.Name))
            {
                metaType.Name = contract.Name;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var member in type.GetMembers(flags))
            {
                if (member.MemberType != MemberTypes.Property && member.MemberType != MemberTypes.Field)
                {
                    continue;
                }
                var protoMember = member.GetCustomAttribute<ProtoMemberAttribute>(true);
                if (protoMember == null)
                {
                    continue;
                }
                var memberType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
                DescribeType(ItemTypeOf(memberType));

                var field = metaType.AddField(protoMember.Tag, member.Name);
                field.DataFormat = (global::ProtoBuf.DataFormat)(int)protoMember.DataFormat;
                field.IsRequired = protoMember.IsRequired;
                if (!string.IsNullOrEmpty(protoMember.Name))
                {
                    field.Name = protoMember.Name;
                }
                if (!protoMember.IsRequired)
                {
                    var defaultValue = member.GetCustomAttribute<DefaultValueAttribute>(true);
                    if (defaultValue != null)
                    {
                        field.DefaultValue = AsMemberType(defaultValue.Value, memberType);
                    }
                    else if (memberType.IsPrimitive)
                    {
                        // An optional field holding its type's zero is left off the wire.
                        field.DefaultValue = Activator.CreateInstance(memberType);
                    }
                }
            }
        }

        private static void DescribeEnum(Type type)
        {
            var metaType = Model.Add(type, false);
            var contract = type.GetCustomAttribute<ProtoContractAttribute>(false);
            if (contract != null && !string.IsNullOrEmpty(contract.Name))
            {
                metaType.Name = contract.Name;
            }
            foreach (var value in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var protoEnum = value.GetCustomAttribute<ProtoEnumAttribute>(false);
                var wireValue = protoEnum != null && protoEnum.HasValue
                    ? protoEnum.Value
                    : Convert.ToInt32(value.GetRawConstantValue());
                var field = metaType.AddField(wireValue, value.Name);
                if (protoEnum != null && !string.IsNullOrEmpty(protoEnum.Name))
                {
                    field.Name = protoEnum.Name;
                }
            }
        }

        /// <summary>
        /// A DefaultValue attribute may hold another numeric type than the member's (e.g.
        /// DefaultValue(default(ulong)) binds to the float constructor); protobuf-net wants the
        /// member's own type.
        /// </summary>
        private static object AsMemberType(object value, Type memberType)
        {
            if (value == null || memberType.IsInstanceOfType(value))
            {
                return value;
            }
            return memberType.IsEnum
                ? Enum.ToObject(memberType, value)
                : Convert.ChangeType(value, memberType, CultureInfo.InvariantCulture);
        }

        private static Type ItemTypeOf(Type type)
        {
            if (type.IsArray && type != typeof(byte[]))
            {
                return type.GetElementType();
            }
            if (type != typeof(string) && type != typeof(byte[]) && typeof(IEnumerable).IsAssignableFrom(type))
            {
                foreach (var contract in type.GetInterfaces())
                {
                    if (contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    {
                        return contract.GetGenericArguments()[0];
                    }
                }
            }
            return type;
        }
    }
}
