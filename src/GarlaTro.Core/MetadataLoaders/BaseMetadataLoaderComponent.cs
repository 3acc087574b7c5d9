using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.MetadataLoaders
{
    /// <summary>
    /// Base of the loader components: the contexts a component gives are gathered once into its
    /// composite context, whose permission contexts say whether the component may load.
    /// </summary>
    internal abstract class BaseMetadataLoaderComponent : IMetadataLoaderComponent
    {
        private CompositeMetadataContext _context;

        protected CompositeMetadataContext Context
        {
            get { return _context ?? (_context = new CompositeMetadataContext(GetContexts())); }
        }

        /// <summary>
        /// The permission of the component's contexts; the shared true expression when none is set.
        /// </summary>
        public BasePrerequisiteExpression GetPermission()
        {
            return PermissionMetadataContext.GetPermission(Context) ?? TruePrerequisite.Value;
        }

        public abstract Task ProcessAsync(IMetadataLoaderContext context);

        protected abstract IEnumerable<BaseMetadataContext> GetContexts();
    }
}
