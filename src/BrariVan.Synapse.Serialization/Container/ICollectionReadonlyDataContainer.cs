/*
 * Exposes the contents of a collection as a list of read-only containers, each read through
 * IDataReadonlyContainer.Get.
 */
using System.Collections.Generic;


namespace BrariVan.Synapse.Serialization.Container
{
    public interface ICollectionReadonlyDataContainer
    {
        IList<IDataReadonlyContainer> Containers { get; }
    }
}
