/*
 * Builds, at runtime, a subclass of a given base type that also declares one extra interface. The
 * subclass re-exposes each eligible public base constructor with the same parameters, defaults and
 * attributes. The generated types live in one lazily created, run-only dynamic module, and each
 * base-and-interface pair is built once and then served from a cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Common.Logging;

namespace BrariVan.Synapse.Client.Internal
{
    internal static class DynamicTypeHelper
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy ensures the dynamic assembly and module are created once, on the first proxy
        /// request.
        /// </summary>
        private static readonly Lazy<ModuleBuilder> ModuleBuilder = new Lazy<ModuleBuilder>(CreateModuleBuilder);
        /// <summary>
        /// Holds Lazy&lt;Type&gt; rather than Type so that concurrent first requests for one key
        /// share a single build. GetOrAdd may create spare Lazy wrappers, but only the stored one
        /// is ever evaluated.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<Type>> Cache = new ConcurrentDictionary<string, Lazy<Type>>();

        public static Type CreateProxyWithAdditionalInterface(Type baseType, Type additionalInterface)
        {
            var key = baseType.FullName + ":" + additionalInterface.FullName;
            return Cache.GetOrAdd(key, x => new Lazy<Type>(() => CreateProxyWithAdditionalInterfaceInternal(baseType, additionalInterface))).Value;
        }

        private static Type CreateProxyWithAdditionalInterfaceInternal(Type baseType, Type additionalInterface)
        {
            // The Guid suffix keeps type names unique inside the shared module. Without it, two
            // base types with the same short Name would collide.
            var typeName = baseType.Name + "_" + additionalInterface.Name + "_" + Guid.NewGuid();
            Log.InfoFormat("Creating dynamic type: {0}", typeName);
            // No members are emitted for the interface, so CreateType succeeds only if the
            // interface's members are already satisfied by what the type inherits.
            var typeBuilder = ModuleBuilder.Value.DefineType(typeName, TypeAttributes.Class | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit, baseType, new[] { additionalInterface });
            CreatePassThroughConstructors(typeBuilder, baseType);
            return typeBuilder.CreateType();
        }

        private static ModuleBuilder CreateModuleBuilder()
        {
            var assemblyName = new AssemblyName("BrariVan.Synapse.Client.DynamicAssembly");
            // Run access means the assembly exists only in memory and is never saved.
            var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            return assemblyBuilder.DefineDynamicModule("MainModule");
        }

        private static void CreatePassThroughConstructors(TypeBuilder builder, Type baseType)
        {
            // GetConstructors returns public instance constructors only, so protected base
            // constructors get no pass-through, and every emitted constructor is public.
            foreach (var ctor in baseType.GetConstructors())
            {
                // The empty-list test comes first in the check below because Last() throws on an
                // empty array.
                var ctorParams = ctor.GetParameters();

                //Type._DefineConstructor doesn't allow paramArray (varargs) constructors
                if (ctorParams.Length == 0 || !ctorParams.Last().IsDefined(typeof(ParamArrayAttribute), false))
                {
                    var ctorParamTypes = ctorParams.Select(p => p.ParameterType).ToArray();
                    var requiredCustomModifiers = ctorParams.Select(p => p.GetRequiredCustomModifiers()).ToArray();
                    var optionalCustomModifiers = ctorParams.Select(p => p.GetOptionalCustomModifiers()).ToArray();
                    var ctorBuilder = builder.DefineConstructor(MethodAttributes.Public, ctor.CallingConvention, ctorParamTypes, requiredCustomModifiers, optionalCustomModifiers);

                    for (int i = 0; i < ctorParams.Length; i++)
                    {
                        var ctorParam = ctorParams[i];
                        // Parameter positions start at 1 because position 0 denotes the return
                        // value.
                        var paramBuilder = ctorBuilder.DefineParameter(i + 1, ctorParam.Attributes, ctorParam.Name);
                        if ((ctorParam.Attributes & ParameterAttributes.HasDefault) != 0)
                            paramBuilder.SetConstant(ctorParam.RawDefaultValue);

                        var attributeBuilders = BuildCustomAttributes(ctorParam.GetCustomAttributesData());
                        foreach (var attributeBuilder in attributeBuilders)
                        {
                            paramBuilder.SetCustomAttribute(attributeBuilder);
                        }
                    }

                    var ctorAttributeBuilders = BuildCustomAttributes(ctor.GetCustomAttributesData());
                    foreach (var attributeBuilder in ctorAttributeBuilders)
                        ctorBuilder.SetCustomAttribute(attributeBuilder);

                    // For a base constructor (string a, int b) this emits: nop, ldarg.0, ldarg 1,
                    // ldarg 2, call base ctor, ret. Each argument is forwarded unchanged.
                    var il = ctorBuilder.GetILGenerator();
                    il.Emit(OpCodes.Nop);
                    il.Emit(OpCodes.Ldarg_0);
                    for (int i = 1; i <= ctorParams.Length; i++)
                        il.Emit(OpCodes.Ldarg, i);
                    il.Emit(OpCodes.Call, ctor);
                    il.Emit(OpCodes.Ret);
                }
            }
        }

        private static CustomAttributeBuilder[] BuildCustomAttributes(IEnumerable<CustomAttributeData> customAttributes)
        {
            // Named arguments are split into property and field lists. The same filter is used for
            // infos and values, so index i of each info array pairs with index i of its value
            // array.
            return customAttributes.Select(attribute =>
            {
                var attributeArgs = attribute.ConstructorArguments.Select(a => a.Value).ToArray();
                var namedPropertyInfos = attribute.NamedArguments.Select(a => a.MemberInfo).OfType<PropertyInfo>().ToArray();
                var namedPropertyValues = attribute.NamedArguments.Where(a => a.MemberInfo is PropertyInfo).Select(a => a.TypedValue.Value).ToArray();
                var namedFieldInfos = attribute.NamedArguments.Select(a => a.MemberInfo).OfType<FieldInfo>().ToArray();
                var namedFieldValues = attribute.NamedArguments.Where(a => a.MemberInfo is FieldInfo).Select(a => a.TypedValue.Value).ToArray();
                return new CustomAttributeBuilder(attribute.Constructor, attributeArgs, namedPropertyInfos, namedPropertyValues, namedFieldInfos, namedFieldValues);
            }).ToArray();
        }
    }
}
