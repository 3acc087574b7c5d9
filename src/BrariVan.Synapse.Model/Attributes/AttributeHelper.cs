/*
 * Helpers for inspecting action attributes. A visitor-based checker reports whether any attribute
 * in a set has a given interface type, and an extension method reads the single attribute of a
 * type from an action. MetadataDictionary uses the checker to sort actions into streaming and
 * point lists.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using System;
    using System.Linq;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.Visitors;

    public static class AttributeHelper {
        public static IAttributeChecker CreateAttributeExistsChecker<T>()
            where T : IActionAttribute {
            return new Checker<T>();
        }

        public static T ReadActionAttribute<T>(this IAction action)
            where T : IActionAttribute {
            // Returns default when the action has no such attribute and throws
            // InvalidOperationException when it has more than one.
            return action.Attributes.OfType<T>().SingleOrDefault();
        }

        /// <summary>
        /// Each Visit overload compares T with exactly the interface it handles, so T must be one
        /// of those interfaces itself; a concrete class such as StreamingActionAttribute used as T
        /// never matches.
        /// </summary>
        private class Checker<T> : IAttributeChecker, IAttributeVisitor
            where T : IActionAttribute {
            private readonly Type _type;
            private bool _result;

            public Checker() {
                _type = typeof(T);
            }

            public void Visit(IActionObsoleteAttribute attribute) {
                _result = _type == typeof(IActionObsoleteAttribute);
            }

            public void Visit(IActionTimeoutAttribute attribute) {
                _result = _type == typeof(IActionTimeoutAttribute);
            }

            public void Visit(IStreamingActionAttribute attribute) {
                _result = _type == typeof(IStreamingActionAttribute);
            }

            public void Visit(IPrivateNamespaceAttribute attribute) {
                _result = _type == typeof(IPrivateNamespaceAttribute);
            }

            public void Visit(ILaunchBehaviourAttribute attribute) {
                _result = _type == typeof(ILaunchBehaviourAttribute);
            }

            public bool Check(IActionAttribute attribute) {
                attribute.Accept(this);
                return _result;
            }

            /// <summary>
            /// Any stops at the first match and yields false for an empty array.
            /// </summary>
            public bool Check(params IActionAttribute[] attributes) {
                return attributes.Any(Check);
            }
        }
    }
}
