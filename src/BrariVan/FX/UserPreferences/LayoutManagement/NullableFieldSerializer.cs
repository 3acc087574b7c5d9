/*
 * Handles fields whose declared type is Nullable<T>. A null value is recorded as a marker in
 * section metadata, under the field name plus a suffix; a present value is unwrapped and handed
 * back to the context's serializer as the inner type T. Deserialization checks that marker first
 * and otherwise asks the serializer for the inner type under the same field name. Both directions
 * rely on the serializer dispatching the inner type to another field serializer. A private generic
 * wrapper lets the reflected Nullable<T> be inspected without knowing T at compile time.
 */
using System;
using System.IO.Compression;
using System.Windows;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class NullableFieldSerializer : BaseFieldSerializer
    {
        private const String NullValue = "the_null";
        private const String NullableNullValue = "nullable_null";
        private const string MetaValue = "_metavalue_";

        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType.IsGenericType && declaredType.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);

            // The marker key differs from the field name itself: a field Width uses
            // Width_metavalue_. This keeps it apart from anything the inner serializer writes
            // under Width.
            String localFieldName = fieldName + MetaValue;
            if(value == null)
            {
                target.Metadata(localFieldName, NullValue);
                return;
            }

            Type innerType = declaredType.GetGenericArguments()[0];

            // Builds NullableWrapper<T> for the inner type by reflection, passing the boxed value
            // as the constructor argument.
            BaseNullableWrapper nullableWrapper = (BaseNullableWrapper) Activator.CreateInstance(typeof(NullableWrapper<>).MakeGenericType(new Type[] { innerType }), new object[] { value });

            if(!nullableWrapper.HasValue)
            {
                target.Metadata(localFieldName, NullableNullValue);
                return;
            }

            Object innerValue = nullableWrapper.Value;
            context.Serializer.SerializeField(context, target, innerType, fieldName, innerValue);
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            String localName = fieldName + MetaValue;
            var metadata = target.Metadata(localName);
            if(metadata == NullValue || metadata == NullableNullValue)
            {
                return null;
            }

            Type innerType = declaredType.GetGenericArguments()[0];
            return context.Serializer.DeserializeField(context, innerType, target, fieldName);
        }

        private abstract class BaseNullableWrapper
        {
            public abstract Boolean HasValue { get; }
            public abstract Object Value { get; }
        }

        private class NullableWrapper<T> : BaseNullableWrapper
            where T : struct
        {
            private readonly Nullable<T> _nullable;

            public NullableWrapper(Nullable<T> nullable)
            {
                _nullable = nullable;
            }

            public override Boolean HasValue
            {
                get { return _nullable.HasValue; }
            }

            public override Object Value
            {
                get { return _nullable.Value; }
            }
        }
    }
}
