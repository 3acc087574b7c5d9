/*
 * One unit of metadata loading: it exposes a permission expression and processes itself against a
 * loader context.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.MetadataLoaders
{
    internal interface IMetadataLoaderComponent
    {
        BasePrerequisiteExpression GetPermission();

        Task ProcessAsync(IMetadataLoaderContext context);
    }
}
