/*
 * Wraps a Type so that dynamic code can read, write and call its static members, including
 * non-public ones. The constructor caches the type's static method table, grouped by name and then
 * by argument count, and TryInvokeMember uses that table. Property and field access instead look
 * members up by name on every call. From accepts either a Type or a type name, which is resolved
 * by Type.GetType.
 */
using System;
using System.Reflection;
using System.Dynamic;

namespace BrariVan.Common
{
    using System.Linq.Expressions;

    using BrariVan.Common.Helpers;

    /// <summary>
    /// Instances are created only through the From factories.
    /// </summary>
    public class ExposedClass : PureDynamicObject
    {
        private readonly Type _type;
        private readonly ExposedUtilities.MembersInfo _membersInfo;

        private ExposedClass(Type type)
        {
            Guard.ArgumentIsNotNull(type, "type");
            _type = type;
            _membersInfo = ExposedUtilities.GetStaticMembersInfo(_type);
        }

        public static object From(string typeName)
        {
            Guard.ArgumentIsNotNull(typeName, "typeName");
            // Type.GetType returns null for a name it cannot resolve, and the constructor's guard
            // then rejects that null.
            return new ExposedClass(Type.GetType(typeName));
        }

        public static object From(Type type)
        {
            Guard.ArgumentIsNotNull(type, "type");
            return new ExposedClass(type);
        }

        #region Overriden PureDynamicObject members

        /// <summary>
        /// Provides getting operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="result">Member value.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            Guard.ArgumentIsNotNull(binder, "binder");

            // Properties are tried before fields, so a property hides a field of the same name;
            // null is the target because the member is static.
            PropertyInfo pr = _type.GetPropertyInDepth(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (pr != null)
            {
                result = pr.GetValue(null, null);
                return true;
            }

            FieldInfo fi = _type.GetFieldInDepth(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (fi != null)
            {
                result = fi.GetValue(null);
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Provides invoking operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="args">Array of arguments for member to invoke.</param>
        /// <param name="result">Invokation result.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Guard.ArgumentIsNotNull(binder, "binder");
            Guard.ArgumentIsNotNull(args, "args");

            // A call with an empty type-argument list is treated as one with none.
            Type[] typeArgs = ExposedUtilities.GetTypeArgs(binder);
            if (typeArgs != null && typeArgs.Length == 0)
            {
                typeArgs = null;
            }

            // Non-generic overloads are tried only when no type arguments were given, and only
            // from the bucket keyed by args.Length.
            if (typeArgs == null &&
                _membersInfo.Methods.ContainsKey(binder.Name) && _membersInfo.Methods[binder.Name].ContainsKey(args.Length) &&
                ExposedUtilities.InvokeBestMethod(args, null, _membersInfo.Methods[binder.Name][args.Length], out result))
            {
                return true;
            }

            // Generic candidates come from the same name and argument-count bucket and are closed
            // over the given type arguments when their generic arity matches; for example,
            // Parse<int>(s) closes each Parse with one parameter and one type parameter over int,
            // and InvokeBestMethod then picks among them.
            if (_membersInfo.GenMethods.ContainsKey(binder.Name) && _membersInfo.GenMethods[binder.Name].ContainsKey(args.Length))
            {
                var instantiatedMethodsToCall = new System.Collections.Generic.List<MethodInfo>();
                foreach (MethodInfo mi in _membersInfo.GenMethods[binder.Name][args.Length])
                {
                    if (mi.GetGenericArguments().Length == (!ReferenceEquals(typeArgs, null) ? typeArgs.Length : 0))
                    {
                        instantiatedMethodsToCall.Add(!ReferenceEquals(typeArgs, null)
                                                      ? mi.MakeGenericMethod(typeArgs)
                                                      : mi.MakeGenericMethod(Type.EmptyTypes));
                    }
                }
                if (ExposedUtilities.InvokeBestMethod(args, null, instantiatedMethodsToCall, out result))
                {
                    return true;
                }
            }

            // False tells the caller that no member matched.
            result = null;
            return false;
        }

        /// <summary>
        /// Provides set operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="value">Value to set member to.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Setting mirrors TryGetMember: property first, then field, both static with null as
            // target, and false when neither exists.
            Guard.ArgumentIsNotNull(binder, "binder");

            PropertyInfo pr = _type.GetPropertyInDepth(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (pr != null)
            {
                pr.SetValue(null, value, null);
                return true;
            }

            FieldInfo fi = _type.GetFieldInDepth(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (fi != null)
            {
                fi.SetValue(null, value);
                return true;
            }

            return false;
        }

        #endregion

    }
}
