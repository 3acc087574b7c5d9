/*
 * Hides how the entry assembly is obtained behind a single method.
 */
using System.Reflection;

namespace BrariVan.Toolbar.Foundation
{
    public interface IEntryAssemblyProvider
    {
        Assembly GetEntryAssembly();
    }
}
