/*
 * Implements INameReference with a null Name, a Version of 0 and an Equals that is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.References;
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseNameReferenceContract : INameReference
    {
        string INameReference.Name
        {
            get
            {
                return null;
            }
        }

        int INameReference.Version
        {
            get
            {
                return default(int);
            }
        }

        /// <summary>
        /// Equals does not compare Name or Version, so two instances that report the same null name
        /// and version 0 still compare unequal.
        /// </summary>
        bool IEquatable<INameReference>.Equals(INameReference other)
        {
            return default(bool);
        }
    }
}
