/*
 * Turns a constructor parameter into an IParameterDependency that names the prerequisite supplying
 * its value. A single PrerequisiteAttribute on the parameter selects the prerequisite class. If
 * that class is an open generic, it is closed over the parameter type and the attribute's key
 * type, then created with or without the key. Any other count of such attributes falls back to an
 * unkeyed Prerequisite of the parameter type. The role of each open generic parameter is found by
 * walking its declaring type's base chain, and the answer is cached per generic parameter.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using BrariVan.Common;
    using System;
    using System.Linq.Expressions;
    using System.Collections.Concurrent;
    using System.Reflection;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class AttributeParameterDependencyProvider : IParameterDependencyProvider
    {
        /// <summary>
        /// Shared instance, so its role cache is shared by all callers, which the concurrent
        /// dictionary allows.
        /// </summary>
        public static readonly AttributeParameterDependencyProvider Default = new AttributeParameterDependencyProvider();

        private enum GenericArgumentType
        {
            Unknown,
            PrerequisiteKey,
            PrerequisiteType
        }

        /// <summary>
        /// Maps an open generic parameter to its role and is filled by GetGenericArgumentType
        /// through GetOrAdd.
        /// </summary>
        private readonly ConcurrentDictionary<Type, GenericArgumentType> _genericArgumentTypes = new ConcurrentDictionary<Type, GenericArgumentType>();

        public IParameterDependency GetParameterDependency(ParameterInfo parameter)
        {
            Guard.ArgumentIsNotNull(parameter, nameof(parameter));

            var attributes = (PrerequisiteAttribute[])parameter.GetCustomAttributes(typeof(PrerequisiteAttribute), inherit: false);
            // Zero attributes, or more than one, skip to the default dependency below.
            if (attributes.Length == 1)
            {
                var attribute = attributes[0];
                BasePrerequisite prerequisite = this.Create(attribute, parameter.ParameterType);
                // The created prerequisite must produce exactly the parameter type, because the
                // dependency is built as PrerequisiteParameterDependency of that type and given
                // this prerequisite.
                Guard.IsTrue(prerequisite.PrerequisiteType == parameter.ParameterType, () => $"Prerequisite type should be the same as parameter type {parameter.ParameterType}.");

                return (IParameterDependency)Activator.CreateInstance(typeof(PrerequisiteParameterDependency<>).MakeGenericType(parameter.ParameterType), prerequisite);
            }

            return (IParameterDependency)Activator.CreateInstance(typeof(PrerequisiteParameterDependency<>).MakeGenericType(parameter.ParameterType));
        }

        public BasePrerequisite Create(PrerequisiteAttribute attribute, Type parameterType)
        {
            Type prerequisiteType = GetPrerequisiteType(attribute, parameterType);
            // A null key selects the parameterless constructor; otherwise the key is passed as the
            // only constructor argument.
            return attribute.Key == null ? (BasePrerequisite)Activator.CreateInstance(prerequisiteType) : (BasePrerequisite)Activator.CreateInstance(prerequisiteType, attribute.Key);
        }

        private static GenericArgumentType GetGenericArgumentType(Type genericArgument)
        {
            // Starts at the generic definition itself and climbs its base classes, and the first
            // match wins. For class P<TValue> : Prerequisite<TValue>, TValue is the Prerequisite
            // argument, so it is filled with the parameter type.
            for (Type type = genericArgument.DeclaringType; type != null; type = type.BaseType)
            {
                Type genericClassDefinition = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
                if ((genericClassDefinition == typeof (Prerequisite<>)) && (type.GetGenericArguments()[0] == genericArgument))
                    return GenericArgumentType.PrerequisiteType;

                if ((genericClassDefinition == typeof (KeyedPrerequisite<,>)) && (type.GetGenericArguments()[0] == genericArgument))
                    return GenericArgumentType.PrerequisiteKey;
            }

            return GenericArgumentType.Unknown;
        }

        private Type GetPrerequisiteType(PrerequisiteAttribute attribute, Type parameterType)
        {
            if (!attribute.PrerequisiteType.IsGenericTypeDefinition)
                return attribute.PrerequisiteType;

            // The key's runtime type fills key parameters, so a string key closes TKey as String.
            Type keyType = attribute.Key != null ? attribute.Key.GetType() : null;
            Type prerequisiteType = attribute.PrerequisiteType;
            Type[] genericArguments = prerequisiteType.GetGenericArguments();
            Type[] types = new Type[genericArguments.Length];

            for (var i = 0; i < genericArguments.Length; ++i)
            {
                GenericArgumentType genericArgumentType = _genericArgumentTypes.GetOrAdd(genericArguments[i], GetGenericArgumentType);
                switch (genericArgumentType)
                {
                    case GenericArgumentType.PrerequisiteKey:
                        types[i] = keyType;
                        break;
                    case GenericArgumentType.PrerequisiteType:
                        types[i] = parameterType;
                        break;
                    default:
                        // A generic parameter that is neither the key of a KeyedPrerequisite base
                        // nor the argument of a Prerequisite base cannot be filled.
                        throw new InvalidOperationException($"Can not construct prerequisite from type {prerequisiteType}.");
                }
            }

            return prerequisiteType.MakeGenericType(types);
        }
    }
}
