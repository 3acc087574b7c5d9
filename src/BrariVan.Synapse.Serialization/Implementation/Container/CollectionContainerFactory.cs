/*
 * Makes collection containers and defines the list-backed container they return. Create(IField)
 * uses a visitor to choose the value type from the entry field. CollectionDataContainer then
 * stores each added value as its own single-entry container, in the order the values were added.
 */
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Container;

namespace BrariVan.Synapse.Serialization.Implementation.Container
{
    internal static partial class CollectionContainerFactory
    {
        public static ICollectionDataContainer<TU, TV> Create<TU, TV>(IDataType<TU, TV> marker)
            where TU : IField
        {
            return new CollectionDataContainer<TU, TV>();
        }

        public static ICollectionDataContainer Create(IField field)
        {
            var visitor = new CollectionByFieldFactory();
            field.Accept(visitor);

            return visitor.CollectionDataContainer;
        }
    }

    internal class CollectionDataContainer<TU, TV> : ICollectionDataContainer<TU, TV> where TU : IField
    {
        private readonly List<IDataReadonlyContainer> _list = new List<IDataReadonlyContainer>();
        public IList<IDataReadonlyContainer> Containers
        {
            // Returns a read-only view over the live list rather than a copy.
            get { return _list.AsReadOnly(); }
        }

        public void Add<TU1, TV1>(IDataType<TU1, TV1> marker, TU1 field, TV1 value) where TU1 : IField
        {
            // Rejects values whose static type cannot be assigned to the collection's TV. For
            // example, a TV of int accepts an EnumField add, because that add also uses int, but
            // it throws ArgumentException for a string.
            if (!typeof(TV).IsAssignableFrom(typeof(TV1)))
            {
                var msg = string.Format("Collection expects {0} type", typeof(TV));
                LogManager.GetLogger(typeof (CollectionDataContainer<TU, TV>)).Error(msg);

                throw new System.ArgumentException(msg);
            }

            // Every item goes into a fresh DataContainer. All items share the same entry field as
            // their key, and DataContainer's Dictionary.Add would throw on the second item if they
            // were stored together.
            IDataContainer container = new DataContainer();
            container.Add(marker, field, value);

            _list.Add(container);
        }
    }
}
