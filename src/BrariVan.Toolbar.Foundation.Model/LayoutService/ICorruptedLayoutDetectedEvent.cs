/*
 * Raises events when a layout fails to parse. The read-caused variant carries two parsing results
 * instead of one.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public interface ICorruptedLayoutDetectedEvent
    {
        event Action<StorableWindowsParsingResult> OnCorruptedLayout;

        event Action<StorableWindowsParsingResult, StorableWindowsParsingResult> OnCorruptedLayout_CausedByRead;
    }
}
