/*
 * Builds, at run time, a subclass of a given type that also declares an extra interface. Generated
 * types are defined in a single dynamic module and are cached per pair of base type and interface,
 * so each pair is built once. The subclass adds only public constructors, one for each public base
 * constructor. Each one forwards its arguments unchanged and copies the parameter names, default
 * values and attributes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Common.Logging;

namespace BrariVan.Synapse.Client.Internal
{
	internal static class DynamicTypeHelper
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(DynamicTypeHelper));

		/// <summary>
		/// Lazy, so the dynamic assembly is defined only when the first proxy type is needed.
		/// </summary>
		private static readonly Lazy<ModuleBuilder> ModuleBuilder = new Lazy<ModuleBuilder>(CreateModuleBuilder);

		private static readonly ConcurrentDictionary<string, Lazy<Type>> Cache = new ConcurrentDictionary<string, Lazy<Type>>();

		public static Type CreateProxyWithAdditionalInterface(Type baseType, Type additionalInterface)
		{
			var key = baseType.FullName + ":" + additionalInterface.FullName;

			// Under contention GetOrAdd may run its factory more than once, but only one Lazy is
			// stored. Its Value builds the type, so concurrent callers for the same key get the
			// same Type.
			var lazy = Cache.GetOrAdd(key, x => new Lazy<Type>(() => CreateProxyWithAdditionalInterfaceInternal(baseType, additionalInterface)));

			return lazy.Value;
		}

		private static Type CreateProxyWithAdditionalInterfaceInternal(Type baseType, Type additionalInterface)
		{
			// A new Guid in the name keeps type names in the shared module distinct.
			var name = baseType.Name + "_" + additionalInterface.Name + "_" + Guid.NewGuid();

			Log.InfoFormat("Creating dynamic type: {0}", name);

			var builder = ModuleBuilder.Value.DefineType(name, TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit, baseType, new[] { additionalInterface });

			CreatePassThroughConstructors(builder, baseType);

			return builder.CreateType();
		}

		private static ModuleBuilder CreateModuleBuilder()
		{
			var assemblyName = new AssemblyName("BrariVan.Synapse.Client.DynamicAssembly");
			// With Run access the assembly exists only in memory and is never saved.
			var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			return assemblyBuilder.DefineDynamicModule("MainModule");
		}

		private static void CreatePassThroughConstructors(TypeBuilder builder, Type baseType)
		{
			foreach (var constructor in baseType.GetConstructors())
			{
				var constructorParameters = constructor.GetParameters();

				// Constructors whose last parameter is a params array are skipped and get no
				// counterpart.
				if (constructorParameters.Length != 0 &&
					constructorParameters.Last().IsDefined(typeof(ParamArrayAttribute), false))
				{
					continue;
				}

				var parameterTypes = constructorParameters.Select(p => p.ParameterType).ToArray();
				var requiredCustomModifiers = constructorParameters.Select(p => p.GetRequiredCustomModifiers()).ToArray();
				var optionalCustomModifiers = constructorParameters.Select(p => p.GetOptionalCustomModifiers()).ToArray();

				var constructorBuilder = builder.DefineConstructor(
					MethodAttributes.Public,
					constructor.CallingConvention,
					parameterTypes,
					requiredCustomModifiers,
					optionalCustomModifiers);
				for (var i = 0; i < constructorParameters.Length; i++)
				{
					var parameter = constructorParameters[i];
					// Parameter positions start at 1 because position 0 stands for the return
					// value.
					var parameterBuilder = constructorBuilder.DefineParameter(
						i + 1,
						parameter.Attributes,
						parameter.Name);
					if ((parameter.Attributes & ParameterAttributes.HasDefault) != 0)
					{
						// Copies the base parameter's default value, so optional arguments still
						// work against the generated constructor.
						parameterBuilder.SetConstant(parameter.RawDefaultValue);
					}

					foreach (var attributeBuilder in BuildCustomAttributes(
						parameter.GetCustomAttributesData()))
					{
						parameterBuilder.SetCustomAttribute(attributeBuilder);
					}
				}
				foreach (var attributeBuilder in BuildCustomAttributes(
					constructor.GetCustomAttributesData()))
				{
					constructorBuilder.SetCustomAttribute(attributeBuilder);
				}

				var ilGenerator = constructorBuilder.GetILGenerator();

				ilGenerator.Emit(OpCodes.Nop);

				// Load "this" and call base constructor with all arguments
				ilGenerator.Emit(OpCodes.Ldarg_0);
				// Argument 0 is this, so the base constructor gets arguments 1 through the
				// parameter count, loaded in order.
				for (var i = 1; i <= constructorParameters.Length; i++)
				{
					ilGenerator.Emit(OpCodes.Ldarg, i);
				}
				ilGenerator.Emit(OpCodes.Call, constructor);

				ilGenerator.Emit(OpCodes.Ret);
			}
		}

		private static CustomAttributeBuilder[] BuildCustomAttributes(
			System.Collections.Generic.IEnumerable<CustomAttributeData> customAttributes) =>
			customAttributes.Select(attribute =>
			{
				// Rebuilds an attribute from its recorded data: constructor argument values plus
				// named property and field assignments, each kept apart. Names and values come
				// from the same filtered sequence, so they stay paired by position.
				var constructorArgs = attribute.ConstructorArguments
					.Select(a => a.Value).ToArray();

				var namedProperties = attribute.NamedArguments.Select(a => a.MemberInfo)
					.OfType<PropertyInfo>().ToArray();

				var propertyValues = attribute.NamedArguments.Where(a => a.MemberInfo is PropertyInfo)
					.Select(a => a.TypedValue.Value).ToArray();

				var namedFields = attribute.NamedArguments.Select(a => a.MemberInfo)
					.OfType<FieldInfo>().ToArray();

				var fieldValues = attribute.NamedArguments.Where(a => a.MemberInfo is FieldInfo)
					.Select(a => a.TypedValue.Value).ToArray();

				return new CustomAttributeBuilder(attribute.Constructor, constructorArgs,
					namedProperties, propertyValues, namedFields, fieldValues);
			}).ToArray();
	}
}
