/*
 * Normalizes a layout sequence into an array, and rebuilds a tab host window's layout from a
 * mapping of area keys to updated ambassador component layouts.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal interface ILayoutNormalizer
    {
        MissionControlComponentLayout[] Normalize(IEnumerable<MissionControlComponentLayout> layout);

        MissionControlComponentLayout UpdateTabHostWindowContentState
        (
            MissionControlComponentLayout windowLayout,
            Dictionary<UiKey, BaseAmbassadorComponentLayout> areaIdUpdateMapping
        );
    }
}
