/*
 * Declares how ComponentMetadata is built for menu parts: separated group regions, drop-down
 * submenus and command items, each placed under a parent region key.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.Ambassador.RelatedApplications
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    internal interface IMenuComponentMetadataFactory
    {
        /// <summary>
        /// The title defaults to null when the caller leaves it out.
        /// </summary>
        ComponentMetadata CreateSeparatedGroupRegion(UiKey parentRegionKey, string title = null);

        ComponentMetadata CreateDropDownSubMenu(UiKey parentRegionKey, string displayName, byte[] icon);

        ComponentMetadata CreateCommandMenuItem(UiKey parentRegionKey, string appKey, string displayName, byte[] icon);
    }
}
