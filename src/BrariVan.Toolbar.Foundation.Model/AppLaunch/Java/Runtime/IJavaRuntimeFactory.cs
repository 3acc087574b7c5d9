/*
 * Builds an IJavaRuntime from a runtime package.
 */
using BrariVan.Toolbar.Foundation.Model.Packages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    internal interface IJavaRuntimeFactory
    {
        IJavaRuntime Create(IPackage runtimePackage);
    }
}
