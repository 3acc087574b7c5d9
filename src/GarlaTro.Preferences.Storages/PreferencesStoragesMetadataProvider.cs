/*
 * Registers the two preference-backed storages with the prerequisite system. Each registration
 * resolves its dependencies from the repository into an anonymous context, builds the storage from
 * that context, and declares which UI prerequisite it handles. Both keys share the GarlaTro level,
 * but only the theme key is marked public.
 */
namespace GarlaTro.Preferences.Storages;

using System;
using System.Collections.Generic;
using BrariVan.Controls.ThemeSupport;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;
using GarlaTro.UI.Contracts;
using GarlaTro.Preferences.Contracts;
using GarlaTro.Application.Contracts;

internal sealed class PreferencesStoragesMetadataProvider : IMetadataProvider
{
    /// <summary>
    /// Because this is an iterator, nothing is built until the caller enumerates it, and the keys
    /// are recreated on each enumeration.
    /// </summary>
    public IEnumerable<BaseMetadata> GetMetadata()
    {
        var layoutPreferenceKey = new PreferenceKeyBuilder()
            .AddLevel("GarlaTro")
            .AddKey("Layout")
            .Build();

        var themePreferenceKey = new PreferenceKeyBuilder()
            .AddLevel("GarlaTro")
            .AddKey("Theme")
            .AsPublic()
            .Build();

        yield return new PrerequisiteBuilder().WithContext(repository => new
        {
            Storage = repository.Get(new PreferenceStoragePrerequisite<string>(layoutPreferenceKey))
        }).WithInstance(context => new LayoutStorage(context.Storage))
            .Handles(WellKnownUiPrerequisites.LayoutStoragePlugins)
            .Build();

        // The configured default theme string goes through Enum.Parse, which is case-sensitive. It
        // must name an InstalledTheme member or hold a numeric value; any other text throws while
        // the instance is being built. The suppressed strategy resolved here is where ThemeStorage
        // sends its errors.
        yield return new PrerequisiteBuilder().WithContext(repository => new
        {
            Storage = repository.Get(new PreferenceStoragePrerequisite<InstalledTheme>(themePreferenceKey)),
            DefaultTheme = repository.Get(WellKnownApplicationPrerequisites.DefaultTheme),
            ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
            Scheduler = repository.Get(WellKnownCorePrerequisites.Scheduler)
        }).WithInstance(context => new ThemeStorage(
                (InstalledTheme)Enum.Parse(typeof(InstalledTheme), context.DefaultTheme),
                context.Storage,
                context.ExceptionStrategy,
                context.Scheduler)
            ).Handles(WellKnownUiPrerequisites.ThemeStoragePlugins)
            .Build();
    }
}
