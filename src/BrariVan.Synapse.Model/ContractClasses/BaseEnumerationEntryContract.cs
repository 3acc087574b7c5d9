/*
 * Implements IEnumerationEntry so that Name and Description are null, Value is 0 and Equals
 * returns false for any other entry.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Entities;
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseEnumerationEntryContract : IEnumerationEntry
    {
        string IEnumerationEntry.Name
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// default(int) gives 0, so every instance reports the same numeric value.
        /// </summary>
        int IEnumerationEntry.Value
        {
            get
            {
                return default(int);
            }
        }

        string IEnumerationEntry.Description
        {
            get
            {
                return null;
            }
        }

        bool IEquatable<IEnumerationEntry>.Equals(IEnumerationEntry other)
        {
            return default(bool);
        }
    }
}
