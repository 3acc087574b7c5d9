using System.Diagnostics.CodeAnalysis;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// Defines well-known factory keys for magneto components.
/// </summary>
[SuppressMessage("Design", "CA1052:Static holder types should be Static or NotInheritable", Justification = "Container for well-known keys")]
public static class WellKnownMagnetoFactoryKeys {
#pragma warning disable CA1810
    /// <summary>
    /// These names are constants so the keys below and any code that looks up a factory by name use
    /// exactly the same string.
    /// </summary>
    internal const string DetachedTabLessWindowFactoryKeyName = "DetachedTabLessMagnetoWindowFactory";
    internal const string DefaultTabLessWindowFactoryKeyName = "DefaultTabLessWindowFactory";
    /// <summary>
    /// The name drops the "KeyName" suffix the other two use, yet it is used the same way as they
    /// are.
    /// </summary>
    internal const string TabbedWindowFactoryName = "TabbedWindowFactory";
#pragma warning restore CA1810

    /// <summary>
    /// Gets the well-known factory key for the detached tab-less window component factory.
    /// </summary>
    public static readonly UiKey DetachedTabLessWindowFactoryKey = UiKey.Create(DetachedTabLessWindowFactoryKeyName);

    /// <summary>
    /// Gets the well-known factory key for the default tab-less window component factory.
    /// </summary>
    public static readonly UiKey DefaultTabLessWindowFactoryKey = UiKey.Create(DefaultTabLessWindowFactoryKeyName);

    /// <summary>
    /// Gets the well-known factory key for the tabbed window component factory.
    /// </summary>
    public static readonly UiKey TabbedWindowFactoryKey = UiKey.Create(TabbedWindowFactoryName);

    /// <summary>
    /// Gets the well-known factory key for tab control region members.
    /// </summary>
    public static readonly UiKey TabControlRegionComponentFactoryKey = UiKey.Create("TabControlRegionComponentFactoryKey");
}
