/*
 * Converts window info into a WindowLayoutItem, and per-window stream units into a
 * PerWindowLayoutResponse.
 */
using System;
using System.Runtime.CompilerServices;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Shell.Contracts.Modularity;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;

internal interface IPerWindowLayoutConverter
{
    WindowLayoutItem Convert(WindowInfo windowItemWindowInfo);
    /// <summary>
    /// Takes a PerWindowLayoutStreamUnit, unlike Convert, which reads a single WindowInfo.
    /// </summary>
    PerWindowLayoutResponse ConvertSafe(PerWindowLayoutStreamUnit state);
}
