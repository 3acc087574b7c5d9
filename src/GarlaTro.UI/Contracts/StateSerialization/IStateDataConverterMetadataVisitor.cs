/*
 * Visits typed converter metadata whose prerequisite is a factory that turns a source into an
 * asynchronously produced target.
 */
using BrariVan.Common;
using System.Threading.Tasks;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    public interface IStateDataConverterMetadataVisitor
    {
        void Visit<TSource, TTarget, TPrerequisite>(StateDataConverterMetadata<TSource, TTarget, TPrerequisite> typedMetadata) where TPrerequisite : IFactory<TSource, Task<TTarget>>;
    }
}
