/*
 * Gives the version as a string and as a System.Version, plus a dev-build flag.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    public interface IToolbarVersionProvider
    {
        string Version { get; }

        bool IsDevVersion { get; }

        Version AssemblyVersion { get; }
    }
}
