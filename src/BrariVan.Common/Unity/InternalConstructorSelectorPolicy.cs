/*
 * Chooses which constructor Unity calls and how each of its arguments is resolved. A constructor
 * marked InjectionConstructor takes priority, whether public or not. Otherwise the public
 * constructor with the most parameters is chosen. Several marked constructors, or a tie for the
 * most parameters, throw. For the chosen constructor, each parameter gets a resolver stored in the
 * policy list under a new key, and the keys are recorded in parameter order so the build plan can
 * fetch them.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BrariVan.Common.Unity
{
    internal class InternalConstructorSelectorPolicy : IConstructorSelectorPolicy
    {
        #region IConstructorSelectorPolicy

        /// <summary>
        /// Select a constructor.
        /// </summary>
        /// <param name="context">Current build context</param>
        /// <param name="resolverPolicyDestination">Current set of policies in the builder context</param>
        /// <returns>The constructor to call.</returns>
        public SelectedConstructor SelectConstructor(IBuilderContext context, IPolicyList resolverPolicyDestination)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));
            Guard.ArgumentIsNotNull(resolverPolicyDestination, nameof(resolverPolicyDestination));

            var typeToConstruct = context.BuildKey.Type;
            // Example: with no marked constructor and public constructors taking 0, 2 and 3
            // parameters, the 3-parameter constructor is chosen.
            var ctor = FindInjectionConstructor(typeToConstruct) ?? FindLongestConstructor(typeToConstruct);

            // Null means no constructor qualifies, for example when a type has only non-public
            // constructors and none is marked.
            return ctor != null ? CreateSelectedConstructor(context, resolverPolicyDestination, ctor) : null;
        }

        #endregion IConstructorSelectorPolicy

        /// <summary>
        /// Creates an appropriate resolver for a particular contruction parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>A resolver plan for the given parameter.</returns>
        private static IDependencyResolverPolicy CreateResolver(ParameterInfo parameter)
        {
            // A DependencyResolutionAttribute on the parameter decides how it is resolved; if
            // several are returned, only the first is used.
            var attributedResolvers = parameter.GetCustomAttributes(false)
                                          .OfType<DependencyResolutionAttribute>()
                                          .ToList();

            // Without such an attribute, the parameter is resolved by its declared type under the
            // default null name.
            return attributedResolvers.Count > 0
                ? attributedResolvers[0].CreateResolver(parameter.ParameterType)
                : new NamedTypeDependencyResolverPolicy(parameter.ParameterType, null);
        }

        private static SelectedConstructor CreateSelectedConstructor(IBuilderContext context, IPolicyList resolverPolicyDestination, ConstructorInfo ctor)
        {
            var selected = new SelectedConstructor(ctor);

            foreach (var param in ctor.GetParameters())
            {
                // A new GUID for each parameter keeps keys distinct, so resolvers from different
                // parameters or builds do not overwrite each other in the shared policy list.
                var key = Guid.NewGuid().ToString();

                var resolver = CreateResolver(param);
                resolverPolicyDestination.Set(resolver, key);
                // This records the key with the tracker policy for this build key, so the resolver
                // can be found and removed together with that build key's plan.
                DependencyResolverTrackerPolicy.TrackKey(resolverPolicyDestination, context.BuildKey, key);

                // Keys are added in parameter order, and the build plan matches them to
                // constructor arguments by position.
                selected.AddParameterKey(key);
            }
            return selected;
        }

        private static ConstructorInfo FindInjectionConstructor(Type typeToConstruct)
        {
            // Unlike the fallback search, this one includes non-public instance constructors, so
            // an internal constructor is chosen when it carries InjectionConstructor.
            var constructors = typeToConstruct.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                           .Where(info => info.GetCustomAttributes(typeof(InjectionConstructorAttribute), false).Any())
                                           .ToArray();

            switch (constructors.Length)
            {
                case 0:
                    return null;

                case 1:
                    return constructors[0];

                default:
                    // Two or more marked constructors are ambiguous and stop the build.
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.MultipleInjectionConstructors,
                            typeToConstruct.Name));
            }
        }

        private static ConstructorInfo FindLongestConstructor(Type typeToConstruct)
        {
            // Get all public constructors of the target type.
            var allCtors = typeToConstruct.GetConstructors();

            // Sort by number of parameters, descending.
            Array.Sort(allCtors, new ConstructorLengthComparer());

            switch (allCtors.Length)
            {
                case 0:
                    return null;
                case 1:
                    return allCtors[0];
                default:
                    var parameters = allCtors[0].GetParameters().Length;
                    // Example: constructors with 2, 2 and 0 parameters sort to 2, 2, 0. The first
                    // two tie, so the build throws rather than picking one.
                    if (allCtors[1].GetParameters().Length == parameters)
                    {
                        throw new InvalidOperationException(
                            string.Format(CultureInfo.CurrentCulture, Properties.Resources.AmbiguousInjectionConstructor, typeToConstruct.Name, parameters));
                    }
                    return allCtors[0];
            }
        }

        /// <summary>
        /// Comparer class for sorting constructors by descending parameter counts.
        /// </summary>
        private class ConstructorLengthComparer : IComparer<ConstructorInfo>
        {
            /// <summary>
            /// Compares two constructors.
            /// </summary>
            /// <param name="x">First constructor to compare</param>
            /// <param name="y">Second constructor to compare</param>
            /// <returns>The relative ordering of the two constructors.</returns>
            public int Compare(ConstructorInfo x, ConstructorInfo y)
            {
                // Subtracting x's count from y's puts larger parameter counts first.
                return y.GetParameters().Length - x.GetParameters().Length;
            }
        }
    }
}
