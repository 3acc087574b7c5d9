/*
 * Implements IServiceActionEntry, which pairs one Application reference with a sequence of
 * IActionReference values. Both are null here, and Equals is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Aggregation;
    using BrariVan.Synapse.Model.References;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseServiceActionEntryContract : IServiceActionEntry
    {
        IApplicationReference IServiceActionEntry.Application
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IActionReference> IServiceActionEntry.Actions
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Because Equals is false, two entries for the same application never match each other.
        /// </summary>
        bool IEquatable<IServiceActionEntry>.Equals(IServiceActionEntry other)
        {
            return default(bool);
        }
    }
}
