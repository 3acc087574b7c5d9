/*
 * Maps a runtime value to a type alias string and back, given the declared type, field name and
 * section.
 */
using System;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal interface ITypeResolver
    {
        String GetAlias(Object value, Type declaredType, String fieldName, ILayoutSection section);
        Type Resolve(String typeAlias, Type declaredType, String fieldName, ILayoutSection section);
    }
}
