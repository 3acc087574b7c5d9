/*
 * Returns a new UpdateSessionClass object as IUpdateSession3 on every call, so no two callers
 * share a session.
 */
using WUApiInterop;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    internal sealed class UpdateSessionFactory : IUpdateSessionFactory
    {
        public IUpdateSession3 CreateUpdateSession()
        {
            return new UpdateSessionClass();
        }
    }
}
