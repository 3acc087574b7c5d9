/*
 * Asynchronously loads metadata for a set of application descriptors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core.MetadataLoaders
{
    internal interface IMetadataLoader
    {
        Task LoadMetadataAsync(IEnumerable<IApplicationDescriptor> components);
    }
}
