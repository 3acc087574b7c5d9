/*
 * Shared state key, version 1 with a fixed Guid, that identifies ILayoutSection state.
 */
using System;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts
{
    public static class WellKnownShellContractStateKeys
    {
        public static readonly StateKey<ILayoutSection> LayoutSectionStateKeyV1 = new StateKey<ILayoutSection>(1, Guid.Parse("09FE9B70-5423-43B5-958C-4EA63B584FAB"));
    }
}
