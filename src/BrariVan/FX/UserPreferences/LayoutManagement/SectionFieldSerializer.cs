/*
 * Serializes any non-primitive declared type: the object goes into its own child section named
 * after the field, and the context's serializer writes its members there. When the runtime type
 * differs from the declared type, a type alias from the resolver is stored as section metadata, so
 * deserialization can recreate the runtime type.
 */
using System;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;


namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class SectionFieldSerializer : BaseFieldSerializer
    {
        private const String TypeAlias = "__ alias";

        #region Overrides

        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return !declaredType.IsPrimitive;
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);

            // Null writes no section; Deserialize then finds none and returns null.
            if(value == null)
            {
                return;
            }

            ILayoutSection section = target.AddSection(fieldName);

            // add an alias for the type name IF the actual type is different from the declared type.
            if(declaredType != value.GetType())
            {
                String alias = context.TypeResolver.GetAlias(value, declaredType, fieldName, section);
                if(alias != null)
                {
                    section.Metadata(TypeAlias, alias);
                }
            }

            context.Serializer.Serialize(section, value);
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            ILayoutSection section = target.Section(fieldName);
            if(section == null)
            {
                return null;
            }

            // check to see if we need to actually deserialize a specific type instead of the declared type.
            Type type = declaredType;
            if(section.Contains(TypeAlias))
            {
                String alias = section.Metadata(TypeAlias);
                // If the resolver cannot map the alias, the declared type is used instead; for
                // example, an unknown alias on a field declared as a base class yields that base
                // class.
                type = context.TypeResolver.Resolve(alias, declaredType, fieldName, section) ?? declaredType;
            }

            return context.Serializer.Deserialize(type, section);
        }

        #endregion
    }
}
