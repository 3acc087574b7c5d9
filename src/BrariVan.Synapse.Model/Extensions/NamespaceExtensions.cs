/*
 * Reads privacy from a namespace's attributes. A namespace is private when it has a
 * private-namespace attribute, and that attribute carries the applications allowed to use it.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Extensions
{
    public static class NamespaceExtensions
    {
        public static bool IsPrivate(this INamespace @namespace)
        {
            return @namespace.Attributes.OfType<IPrivateNamespaceAttribute>().Any();
        }

        public static IEnumerable<IApplicationReference> GetAllowedApplications(this INamespace @namespace)
        {
            // SingleOrDefault throws if more than one private-namespace attribute is present. With
            // none, an empty sequence is returned rather than null.
            var privateNamespace = @namespace.Attributes
                                             .OfType<IPrivateNamespaceAttribute>()
                                             .SingleOrDefault();
            if (privateNamespace != null)
            {
                return privateNamespace.Applications;
            }
            return Enumerable.Empty<IApplicationReference>();
        }
    }
}
