/*
 * Lets a fluent chain apply Maximized from a flag instead of branching, returning the same builder
 * either way.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public static class WorkspaceBuilderExtensions
    {
        public static WindowBuilder Maximized(this WindowBuilder builder, bool isMaximized)
        {
            if (isMaximized)
            {
                builder.Maximized();
            }

            return builder;
        }
    }
}
