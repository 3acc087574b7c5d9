/*
 * Initialize takes the toolbar context and the previous session's username; UserName then exposes
 * the resulting name.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation
{
    public interface IUserNameProvider
    {
        void Initialize(IToolbarContext toolbarContext, string lastSessionUsername);

        string UserName { get; }
    }
}
