/*
 * Stores string fields directly as section metadata under the field name. On read, a present key
 * returns its value as is; an absent key returns the field's default, passed through unchanged by
 * an identity converter.
 */
using System;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class StringFieldSerializer : BaseFieldSerializer
    {
        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType == typeof(String);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);

            target.Metadata(fieldName, (String)value);
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            if(target.Contains(fieldName))
            {
                return target.Metadata(fieldName);
            }

            return context.GetDefaultValue(s => s);
        }
    }
}
