using System;
using System.Linq;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    /// <summary>
    /// Maps runtime types to aliases through the field's LayoutInclude attributes only: a type that
    /// is not included gets no alias, and an unknown alias resolves to null (the declared type).
    /// </summary>
    internal class DefaultTypeResolver : ITypeResolver
    {
        private readonly ISerializationContext _context;

        public DefaultTypeResolver(ISerializationContext context)
        {
            _context = context;
        }

        public String GetAlias(Object value, Type declaredType, String fieldName, ILayoutSection section)
        {
            var include = _context.GetIncludes().FirstOrDefault(i => i.Type == value.GetType());
            return include == null ? null : include.Alias ?? include.Type.FullName;
        }

        public Type Resolve(String typeAlias, Type declaredType, String fieldName, ILayoutSection section)
        {
            var include = _context.GetIncludes().FirstOrDefault(i => (i.Alias ?? i.Type.FullName) == typeAlias);
            return include?.Type;
        }
    }
}
