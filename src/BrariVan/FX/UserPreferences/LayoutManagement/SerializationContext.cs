/*
 * Context for one property of a layout class, read through reflection. The alias is computed once
 * in the constructor from the property's LayoutFieldAttribute name. Defaults and include
 * attributes are read from the property and its declaring type on each call. The type resolver is
 * created lazily and cached unless one is set from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrariVan.Common;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class SerializationContext : ISerializationContext
    {
        private readonly ISerializer _serializer;
        private readonly PropertyInfo _field;
        private readonly String _aliasName;
        private ITypeResolver _typeResolver;

        public SerializationContext(ISerializer serializer, PropertyInfo field)
        {
            _serializer = serializer;
            _field = field;
            // Must run after _field is assigned, since ObtainAliasName reads it and FieldName.
            _aliasName = ObtainAliasName();
        }

        public ISerializer Serializer => _serializer;

        public ITypeResolver TypeResolver
        {
            get { return (_typeResolver ?? (_typeResolver = new DefaultTypeResolver(this))); }
            set { _typeResolver = value; }
        }

        public string FieldName => _field.Name;

        public string FieldAlias => _aliasName;

        public Object GetDefaultValue(Func<String, Object> converter)
        {
            // First throws if the property has no LayoutFieldAttribute, so default lookups require
            // one. String defaults go through the caller's converter, e.g. "00:05:00" for a
            // TimeSpan field.
            LayoutFieldAttribute attribute = (LayoutFieldAttribute) _field.GetCustomAttributes(typeof(LayoutFieldAttribute), false).First();
            
            if(attribute.DefaultValue is String)
            {
                return converter((String)attribute.DefaultValue);
            }
                
            return attribute.DefaultValue;
        }

        /// <summary>
        /// Property-level includes are yielded before those on the declaring class, and the
        /// attributes are read lazily, only when enumeration starts.
        /// </summary>
        public IEnumerable<LayoutIncludeAttribute> GetIncludes()
        {
            // get the field attributes first
            object[] atts = _field.GetCustomAttributes(typeof(LayoutIncludeAttribute), false);

            foreach(var a in atts)
            {
                yield return (LayoutIncludeAttribute)a;
            }

            // then get the class attributes
            var cinclude = _field.DeclaringType.GetCustomAttributes(typeof(LayoutIncludeAttribute), false);
            foreach(var ci in cinclude)
            {
                yield return (LayoutIncludeAttribute)ci;
            }
        }

        private String ObtainAliasName()
        {
            Guard.IsNotNull(_field);

            // SingleOrDefault throws if more than one LayoutFieldAttribute is found; a missing
            // attribute or empty Name falls back to the property name.
            LayoutFieldAttribute attribute = (LayoutFieldAttribute)_field.GetCustomAttributes(typeof(LayoutFieldAttribute), false).SingleOrDefault();
            if(attribute == null || String.IsNullOrEmpty(attribute.Name))
            {
                return FieldName;
            }

            return attribute.Name;
        }
    }
}
