/*
 * Per-field state handed to field serializers: the serializer and type resolver to recurse with,
 * the field's name and alias, its default value through a converter, and include attributes.
 */
using System;
using System.Collections.Generic;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal interface ISerializationContext
    {
        ISerializer Serializer { get; }
        ITypeResolver TypeResolver { get; }
        string FieldName { get; }
        string FieldAlias { get; }
        Object GetDefaultValue(Func<String, Object> converter);
        IEnumerable<LayoutIncludeAttribute> GetIncludes();
    }
}
