/*
 * Copies objects to and from an ILayoutSection by reflection. Serialize and Deserialize walk the
 * public read-write instance properties marked with LayoutField, build a SerializationContext for
 * each one, and pass each value through SerializeField or DeserializeField. Those two methods are
 * public, and every context is given this serializer, so nested values go through the same chain
 * of field serializers. The key in the section is the context's FieldAlias, which need not be the
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrariVan.Common;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    /// <summary>
    /// Writes the LayoutField properties of an object into a layout section and reads them back,
    /// handing each field to the first field serializer that can take its declared type (the
    /// section serializer, which takes every non-primitive, comes last).
    /// </summary>
    internal sealed class LayoutSerializer : ISerializer
    {
        /// <summary>
        /// The array order is the lookup order: the first serializer whose CanSerialize accepts a
        /// type handles it. A serializer placed after a broader one is never reached for the types
        /// both accept.
        /// </summary>
        private readonly BaseFieldSerializer[] _fieldSerializers =
        {
            new NullableFieldSerializer(),
            new StringFieldSerializer(),
            new TimeSpanFieldSerializer(),
            new UtcTimeFieldSerializer2(),
            new RectFieldSerializer(),
            new PrimitiveFieldSerializer(),
            new SectionFieldSerializer()
        };

        public void Serialize(ILayoutSection target, Object o)
        {
            // Both arguments must be non-null; Guard rejects a null target or object before any
            // property is read.
            Guard.ArgumentIsNotNull(target, nameof(target));
            Guard.ArgumentIsNotNull(o, nameof(o));

            foreach(PropertyInfo field in GetFields(o.GetType()))
            {
                var context = new SerializationContext(this, field);
                // The value is read through the property getter. A null value is still handed to
                // the chosen field serializer.
                SerializeField(context, target, field.PropertyType, context.FieldAlias, field.GetValue(o, null));
            }
        }

        public void SerializeField(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            GetFieldSerializer(context, declaredType, fieldName).Serialize(context, target, declaredType, fieldName, value);
        }

        public Object DeserializeField(ISerializationContext context, Type declaredType, ILayoutSection section, String fieldName)
        {
            return GetFieldSerializer(context, declaredType, fieldName).Deserialize(context, section, declaredType, fieldName);
        }

        public T Deserialize<T>(ILayoutSection section) where T : new()
        {
            // The new() constraint guarantees the parameterless constructor that the untyped
            // overload needs. That overload has no such check, so a type without one throws from
            // Activator.CreateInstance.
            return (T)Deserialize(typeof(T), section);
        }

        public Object Deserialize(Type type, ILayoutSection section)
        {
            Guard.ArgumentIsNotNull(type, nameof(type));
            Guard.ArgumentIsNotNull(section, nameof(section));

            // Properties without LayoutField keep whatever the parameterless constructor gave
            // them.
            Object result = Activator.CreateInstance(type);
            foreach(PropertyInfo field in GetFields(type))
            {
                var context = new SerializationContext(this, field);
                // Every marked property is assigned, even when the section has no key for it; the
                // field serializer decides the value in that case.
                field.SetValue(result, DeserializeField(context, field.PropertyType, section, context.FieldAlias), null);
            }

            return result;
        }

        private BaseFieldSerializer GetFieldSerializer(ISerializationContext context, Type declaredType, String fieldName)
        {
            // First throws InvalidOperationException when no serializer accepts the type.
            return _fieldSerializers.First(s => s.CanSerialize(context, declaredType, fieldName));
        }

        private static IEnumerable<PropertyInfo> GetFields(Type type)
        {
            // A marked property that is read-only or write-only is skipped without any error.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.CanWrite && p.IsDefined(typeof(LayoutFieldAttribute), false));
        }
    }
}
