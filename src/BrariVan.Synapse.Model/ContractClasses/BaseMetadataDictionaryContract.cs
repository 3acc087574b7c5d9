/*
 * Implements IMetadataDictionary, whose lookups take a reference and, for actions, messages and
 * enumerations, also a user application reference. Every lookup returns null, and so does
 * SuperUser.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Aggregation;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.References;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMetadataDictionaryContract : IMetadataDictionary
    {
        IApplicationReference IMetadataDictionary.SuperUser
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Interface callers do not reach this public GetService. C# maps
        /// IMetadataDictionary.GetService to the explicit implementation below, so this method is
        /// reached only through the class type.
        /// </summary>
        public IService GetService(IApplicationReference reference)
        {
            return null;
        }

        IAction IMetadataDictionary.GetAction(IActionReference reference, IApplicationReference user)
        {
            return null;
        }

        IMessage IMetadataDictionary.GetMessage(IMessageReference reference, IApplicationReference user)
        {
            return null;
        }

        IEnumeration IMetadataDictionary.GetEnumeration(IEnumerationReference reference, IApplicationReference user)
        {
            return null;
        }

        /// <summary>
        /// GetApplications returns null rather than an empty list.
        /// </summary>
        IEnumerable<IApplicationReference> IMetadataDictionary.GetApplications()
        {
            return null;
        }

        IService IMetadataDictionary.GetService(IApplicationReference reference)
        {
            return null;
        }
    }
}
