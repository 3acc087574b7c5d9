/*
 * Supplies UserName after Initialize receives the toolbar context and the previous session's
 * username.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IUserNameProvider
    {
        void Initialize(IToolbarContext toolbarContext, string lastSessionUsername);
        string UserName { get; }
    }
}
