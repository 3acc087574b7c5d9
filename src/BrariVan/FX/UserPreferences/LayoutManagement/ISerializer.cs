/*
 * Entry points the field serializers call back into: whole-object serialization into a layout
 * section, and per-field serialization and deserialization given a declared type and a context.
 */
using System;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal interface ISerializer
    {
        void Serialize(ILayoutSection target, Object o);
        void SerializeField(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value);
        Object DeserializeField(ISerializationContext context, Type declaredType, ILayoutSection section, String fieldName);

        T Deserialize<T>(ILayoutSection section) where T : new();
        Object Deserialize(Type type, ILayoutSection section);
    }
}
