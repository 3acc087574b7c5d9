/*
 * Reflection helpers for invoking members dynamically: lookups that walk base types, per-type
 * caches of methods grouped by name and parameter count, reading explicit type arguments from the
 * C# runtime binder, and choosing the most specific overload for a set of runtime arguments. The
 * caches are filled lazily under a lock and kept for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using BrariVan.Common.Events;

namespace BrariVan.Common.Helpers
{
    internal static class ExposedUtilities
    {
        /// <summary>
        /// Found through the assembly of RuntimeBinderException, since that interface is not
        /// public.
        /// </summary>
        private static readonly Type CsharpInvokePropertyType = typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                .Assembly.GetType("Microsoft.CSharp.RuntimeBinder.ICSharpInvokeOrInvokeMemberBinder");

        private static readonly Dictionary<Type, MembersInfo> StaticMemberInfos = new Dictionary<Type, MembersInfo>();
        private static readonly Dictionary<Type, MembersInfo> MemberInfos = new Dictionary<Type, MembersInfo>();

        internal static IEnumerable<MethodInfo> GetMethodsInDepth(this Type targetType, BindingFlags bindingFlags)
        {
            Guard.ArgumentIsNotNull(targetType, nameof(targetType));

            // GetMethods on a type does not return private methods declared in its base types, so
            // each base type is queried in turn; Union drops equal entries.
            return targetType.GetMethods(bindingFlags).Union(
                targetType.BaseType != null ? GetMethodsInDepth(targetType.BaseType, bindingFlags) : Enumerable.Empty<MethodInfo>());
        }

        internal static PropertyInfo GetPropertyInDepth(this Type targetType, string name, BindingFlags bindingFlags)
        {
            Guard.ArgumentIsNotNull(name, nameof(name));

            if (targetType == null)
            {
                return null;
            }

            // The most derived declaration wins; the search ends with null after the root type.
            return targetType.GetProperty(name, bindingFlags) ?? GetPropertyInDepth(targetType.BaseType, name, bindingFlags);
        }

        internal static FieldInfo GetFieldInDepth(this Type targetType, string name, BindingFlags bindingFlags)
        {
            Guard.ArgumentIsNotNull(name, nameof(name));

            if (targetType == null)
            {
                return null;
            }

            return targetType.GetField(name, bindingFlags) ?? GetFieldInDepth(targetType.BaseType, name, bindingFlags);
        }

        internal static Type[] GetTypeArgs(InvokeMemberBinder binder)
        {
            Guard.ArgumentIsNotNull(binder, nameof(binder));

            // Binders from other languages are not that interface, and for them null is returned.
            if (!CsharpInvokePropertyType.IsInstanceOfType(binder))
            {
                return null;
            }

            // For a call written as obj.Foo<int>() this yields an array holding typeof(int).
            return ((IEnumerable<Type>)CsharpInvokePropertyType.GetProperty("TypeArguments").GetValue(binder, null))
                .ToArray();
        }

        internal static bool InvokeBestMethod(object[] args, object target, List<MethodInfo> instanceMethods, out object result)
        {
            Guard.ArgumentIsNotNull(args, nameof(args));
            Guard.ArgumentIsNotNull(instanceMethods, nameof(instanceMethods));

            // A single candidate is invoked without matching argument types; TryInvoke catches
            // only the two exception types it lists, so any other failure, such as an
            // ArgumentException from a wrong argument type, reaches the caller.
            if (instanceMethods.Count == 1)
            {
                var onlyMethod = instanceMethods[0];

                if (TryInvoke(onlyMethod, target, args, out result))
                {
                    return true;
                }
            }
            else if (instanceMethods.Count > 1)
            {
                MethodInfo bestMethod = null;
                Type[] targetTypes = null;

                // A null argument has no runtime type and is treated as object, so it matches only
                // parameters that accept an object.
                Type[] argTypes = args
                    .Select(p => p?.GetType() ?? typeof(object))
                    .ToArray();

                // True when every type in the first array is assignable from the type at the same
                // index in the second; both arrays must be at least as long as the first.
                Func<Type[], Type[], bool> allAssignableFrom = (a, b) =>
                {
                    for (int iArg = 0; iArg < a.Length; iArg++)
                    {
                        if (!a[iArg].IsAssignableFrom(b[iArg]))
                        {
                            return false;
                        }
                    }
                    return true;
                };

                foreach (var method in instanceMethods.Where(m => m.GetParameters().Length == args.Length))
                {
                    var paramTargetTypes = method.GetParameters()
                        .Select(x => x.ParameterType)
                        .ToArray();

                    if (allAssignableFrom(paramTargetTypes, argTypes))
                    {
                        // A candidate replaces the current best when its parameters are at least
                        // as specific. With args ("a", 5), Foo(object, object) is chosen first and
                        // then replaced by Foo(string, int), while Foo(string, long) never
                        // qualifies because long is not assignable from Int32. When two candidates
                        // have the same parameter types, the later one wins.
                        if (bestMethod == null || allAssignableFrom(targetTypes, paramTargetTypes))
                        {
                            bestMethod = method;
                            targetTypes = paramTargetTypes;
                        }
                    }
                }

                // If the chosen method fails, no other candidate is tried and false is returned.
                if (bestMethod != null && TryInvoke(bestMethod, target, args, out result))
                {
                    return true;
                }
            }

            result = null;
            return false;
        }

        internal static MembersInfo GetStaticMembersInfo(Type type)
        {
            MembersInfo result;
            lock (StaticMemberInfos)
            {
                // Built once per type and reused afterwards; the lock covers both the lookup and
                // the insert.
                if (!StaticMemberInfos.TryGetValue(type, out result))
                {
                    result = StaticMemberInfos[type] = new MembersInfo(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                }
            }
            return result;
        }

        internal static MembersInfo GetMembersInfo(Type type)
        {
            MembersInfo result;
            lock (MemberInfos)
            {
                if (!MemberInfos.TryGetValue(type, out result))
                {
                    result = MemberInfos[type] = new MembersInfo(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                }
            }
            return result;
        }

        private static bool TryInvoke(MethodInfo methodInfo, object target, object[] args, out object result)
        {
            Guard.ArgumentIsNotNull(methodInfo, nameof(methodInfo));
            Guard.ArgumentIsNotNull(args, nameof(args));

            try
            {
                result = methodInfo.Invoke(target, args);
                return true;
            }
            catch (TargetInvocationException)
            {
            }
            catch (TargetParameterCountException)
            {
            }
            result = null;
            return false;
        }

        internal class MembersInfo
        {
            public MembersInfo(Type type, BindingFlags bindingFlags)
            {
                // Each map goes name, then parameter count, then the list of overloads; generic
                // and non-generic methods are kept in separate maps. For Foo(int), Foo(string) and
                // Foo(int, int), Methods["Foo"][1] holds two methods and Methods["Foo"][2] holds
                // one.
                Methods = type.GetMethodsInDepth(bindingFlags)
                .Where(m => !m.IsGenericMethod).GroupBy(m => m.Name)
                .ToDictionary(p => p.Key,
                    p => p.GroupBy(r => r.GetParameters().Length).ToDictionary(r => r.Key, r => r.ToList()));

                GenMethods = type.GetMethodsInDepth(bindingFlags)
                    .Where(m => m.IsGenericMethod).GroupBy(m => m.Name)
                    .ToDictionary(p => p.Key,
                        p => p.GroupBy(r => r.GetParameters().Length).ToDictionary(r => r.Key, r => r.ToList()));
            }

            internal Dictionary<string, Dictionary<int, List<MethodInfo>>> GenMethods { get; set; }

            internal Dictionary<string, Dictionary<int, List<MethodInfo>>> Methods { get; set; }
        }
    }
}
