/*
 * Abstract base for collection containers, excluded from code-coverage measurement, that leaves
 * Get and Add to subclasses.
 */
using System.Collections.Generic;


using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Container;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseCollectionDataContainer : ICollectionDataContainer
    {
        public abstract TV Get<TU,TV>(IDataType<TU,TV> marker, TU field) where TU : IField;
        public abstract void Add<TU,TV>(IDataType<TU,TV> marker, TU field, TV value) where TU : IField;

        /// <summary>
        /// This getter is not virtual and always returns null, so code that enumerates Containers
        /// on this type must handle null.
        /// </summary>
        public IList<IDataReadonlyContainer> Containers {
            get { return null; }
        }
    }    
}
