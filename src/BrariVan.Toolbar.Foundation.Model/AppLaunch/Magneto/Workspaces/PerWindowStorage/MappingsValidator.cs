/*
 * Checks a stored window's running and saved layouts for tabs whose area id has no entry in that
 * layout's area-to-app-key mapping. It returns the missing ids for each side together with the
 * window's id and title.
 */
using System;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

internal class MappingsValidator : IMappingsValidator
{
    public StorableWindowMappingsValidationResult Validate(StorableWindow storableWindow)
    {
        var missingRunning = GetMissingAppKeyToAreaMappings(storableWindow.Running);
        var missingSaved = GetMissingAppKeyToAreaMappings(storableWindow.Saved);
        // Identity comes from the running layout if there is one, otherwise from the saved one.
        // With neither, the id becomes an empty string and the title null.
        var window = storableWindow.Running?.Dto ?? storableWindow.Saved?.Dto;

        return new(window?.WindowId.ToString() ?? "",
            window?.Title,
            missingRunning,
            missingSaved);
    }

    /// <summary>
    /// A null layout yields an empty array, so a missing side never makes the result invalid.
    /// </summary>
    public string[] GetMissingAppKeyToAreaMappings(WindowLayoutItem? windowLayoutItem)
    {
        return windowLayoutItem != null
            ? windowLayoutItem.Dto.GetTabs().Where(tabDto => !windowLayoutItem.AreaToAppKeyMapping.ContainsKey(tabDto.AreaId.ToString())).Select(static tabDto => tabDto.AreaId.ToString()).ToArray()
            : Array.Empty<string>();
    }
}
