/*
 * Internal patch description: an availability flag, a relative URI, and the source and target
 * versions.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Update.Patch
{
    internal interface IPatchDetails
    {
        bool IsPatchAvailable { get; }

        Uri RelativeUri { get; }

        Version SourceVersion { get; }

        Version Targetversion { get; }
    }
}
