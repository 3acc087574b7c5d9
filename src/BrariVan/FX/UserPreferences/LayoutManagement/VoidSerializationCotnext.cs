/*
 * Context for a value with no backing property, carrying only a serializer and a field name. It
 * gives no default value and no includes, and uses the field name as its alias. It creates a fresh
 * DefaultTypeResolver on each TypeResolver read instead of caching one.
 */
using System;
using System.Collections.Generic;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class VoidSerializationCotnext : ISerializationContext
    {
        private readonly ISerializer _serializer;
        private readonly String _fieldName;

        public VoidSerializationCotnext(ISerializer serializer, string fieldName)
        {
            _serializer = serializer;
            _fieldName = fieldName;
        }

        public ISerializer Serializer => _serializer;

        public ITypeResolver TypeResolver => new DefaultTypeResolver(this);

        public string FieldName => _fieldName;

        public string FieldAlias => FieldName;

        public Object GetDefaultValue(Func<String, Object> converter)
        {
            return null;
        }

        public IEnumerable<LayoutIncludeAttribute> GetIncludes()
        {
            yield break;
        }
    }
}
