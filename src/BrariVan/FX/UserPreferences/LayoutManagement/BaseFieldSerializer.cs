using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    /// <summary>
    /// One field serializer: says which declared types it handles, and writes or reads a field of
    /// such a type into a layout section.
    /// </summary>
    internal abstract class BaseFieldSerializer
    {
        public abstract Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName);

        public abstract void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value);

        public abstract Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName);

        protected void AssertCanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            Guard.IsTrue(CanSerialize(context, declaredType, fieldName),
                         () => String.Format("{0} cannot serialize field {1} of type {2}.", GetType().Name, fieldName, declaredType));
        }
    }
}
