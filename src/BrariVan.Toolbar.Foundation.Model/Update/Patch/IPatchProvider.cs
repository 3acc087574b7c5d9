/*
 * Internal contract that looks up patch details from a patch URI and source and target versions.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Update.Patch
{
    internal interface IPatchProvider
    {
        IPatchDetails GetPatchDetails(Uri patchUri, Version source, Version target);
    }
}
