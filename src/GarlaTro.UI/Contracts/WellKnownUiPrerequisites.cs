/*
 * Declares the shared prerequisite tokens through which UI modules supply and request services and
 * startup signals: schedulers, factories, repositories, layout and theme storage, mouse wrappers
 * and settings-driven switches. Each token is a static readonly instance, so producers and
 * consumers must use these same fields. Keyed tokens carry a UiPrerequisites or private
 * MousePrerequisites member, tokens flagged Multiple collect any number of values, and the
 * settings tokens are tied to boolean settings.
 */
namespace GarlaTro.UI.Contracts
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;

    using BrariVan;
    using BrariVan.Common;
    using BrariVan.Controls.ThemeSupport;
    using BrariVan.Shell.Contracts;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Prerequisites;
    using BrariVan.Shell.Core.Modularity;
    
    using GarlaTro.Application.Settings;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.UI;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.UI.Contracts.Modularity.ComponentFactories;
    using GarlaTro.UI.Contracts.Themes;
    using GarlaTro.UI.Contracts.Windows;
    using GarlaTro.UI.Modularity;
    using GarlaTro.UI.WinAPI;

    using System.Windows.Media;

    public static class WellKnownUiPrerequisites
    {
        #region Constants and Fields

        /// <summary>
        /// UiScheduler and UiTaskFactory are both keyed without an explicit member and differ only
        /// by value type, TaskScheduler versus TaskFactory.
        /// </summary>
        public static readonly Prerequisite<TaskScheduler> UiScheduler = new KeyedPrerequisite<UiPrerequisites, TaskScheduler>();

        public static readonly Prerequisite<TaskFactory> UiTaskFactory = new KeyedPrerequisite<UiPrerequisites, TaskFactory>();

        /// <summary>
        /// Supplies a factory that yields the UI thread asynchronously, not the thread itself.
        /// </summary>
        public static readonly Prerequisite<IFactory<Task<IUiThread>>> UiThreadFactory = new Prerequisite<IFactory<Task<IUiThread>>>();

        // Ui Available Prerequisites
        public static readonly Prerequisite<bool> UiBuildingCompleted = new KeyedPrerequisite<UiPrerequisites, bool>(UiPrerequisites.UiBuildingCompleted);

        /// <summary>
        /// Unlike UiBuildingCompleted just above, which is a keyed bool prerequisite, this
        /// completion signal is a Permission keyed by its own UiPrerequisites member.
        /// </summary>
        public static readonly Prerequisite<bool> UiFactoriesBuildingCompleted = new Permission<UiPrerequisites>(UiPrerequisites.UiFactoriesBuildingCompleted);

        public static readonly Prerequisite<IUiRepository> UiRepository = new Prerequisite<IUiRepository>();

        public static readonly Prerequisite<InstalledTheme> Theme = new Prerequisite<InstalledTheme>();
        
        // Layout Prerequisites
        public static readonly Prerequisite<ILayoutController> LayoutController = new Prerequisite<ILayoutController>();

        /// <summary>
        /// Multiple lets startup continue when no module supplies a layout source (read with ToMultiple).
        /// </summary>
        public static readonly Prerequisite<IObservable<UiComponentLayout[]>> ComponentLayoutSource = 
            new KeyedPrerequisite<UiPrerequisites, IObservable<UiComponentLayout[]>>(
                UiPrerequisites.Default,
                PrerequisiteOptions.Multiple);

        /// <summary>
        /// Multiple: several handlers may be registered and all of them are kept.
        /// </summary>
        public static readonly Prerequisite<IUiComponentHandler> UiComponentHandler =
            new Prerequisite<IUiComponentHandler>(PrerequisiteOptions.Multiple);

        /// <summary>
        /// Nothing carries no value; this prerequisite only marks a stage, and Multiple means
        /// it need not be supplied (read with ToMultiple).
        /// </summary>
        public static readonly Prerequisite<Nothing> UiBuidling = 
            new KeyedPrerequisite<UiPrerequisites, Nothing>(
                UiPrerequisites.UiBuidling, 
                PrerequisiteOptions.Multiple);

        /// <summary>
        /// Typed as object, so consumers must cast the serializer to the type they expect.
        /// </summary>
        public static readonly Prerequisite<object> DefaultComponentSerializer = new KeyedPrerequisite<UiPrerequisites, object>();

        /// <summary>
        /// Plugins are collected under the Default key with Multiple, separately from the
        /// single LayoutStorage below.
        /// </summary>
        public static readonly Prerequisite<ILayoutStorage> LayoutStoragePlugins =
            new KeyedPrerequisite<UiPrerequisites, ILayoutStorage>(UiPrerequisites.Default, PrerequisiteOptions.Multiple);

        /// <summary>
        /// The single ILayoutStorage, told apart from LayoutStoragePlugins by being unkeyed and not
        /// Multiple, so a module supplying storage must pick the right one of the two.
        /// </summary>
        public static readonly Prerequisite<ILayoutStorage> LayoutStorage = new Prerequisite<ILayoutStorage>();

        // Theme Prerequisites
        public static readonly Prerequisite<IThemeStorage> ThemeStoragePlugins =
            new KeyedPrerequisite<UiPrerequisites, IThemeStorage>(UiPrerequisites.Default, PrerequisiteOptions.Multiple);

        /// <summary>
        /// Specify icon which will be used in <see cref="IWindow.Icon"/> property of all windows by default.
        /// </summary>
        public static readonly Prerequisite<ImageSource> ApplicationIcon =
            new KeyedPrerequisite<UiPrerequisites, ImageSource>();

        public static readonly Prerequisite<IFactory<IUiComponentPartBuilder>> UiComponentPartBuilderFactory =
            new Prerequisite<IFactory<IUiComponentPartBuilder>>();

        /// <summary>
        /// Holds a region builder director despite its name; the part builder factory is the token
        /// above.
        /// </summary>
        public static readonly Prerequisite<IUiComponentRegionBuilderDirector> UiComponentPartFactory = 
            new Prerequisite<IUiComponentRegionBuilderDirector>();
        /// <summary>
        /// Same pairing as layout storage: one unkeyed ThemeStorage next to the Multiple,
        /// Default-keyed ThemeStoragePlugins.
        /// </summary>
        public static readonly Prerequisite<IThemeStorage> ThemeStorage = new Prerequisite<IThemeStorage>();

        /// <summary>
        /// Multiple, so any number of theme load handlers can be registered.
        /// </summary>
        public static readonly Prerequisite<IThemeLoadHandler> ThemeHandler =
            new Prerequisite<IThemeLoadHandler>(PrerequisiteOptions.Multiple);

        /// <summary>
        /// The three mouse tokens share the value type IMouseWrapper and differ only by key.
        /// MousePrerequisites is private, so no other code can build a token with these keys.
        /// </summary>
        public static readonly Prerequisite<IMouseWrapper> WpfMouse = new KeyedPrerequisite<MousePrerequisites, IMouseWrapper>(MousePrerequisites.WpfMouse);

        public static readonly Prerequisite<IMouseWrapper> Win32SyncMouse = new KeyedPrerequisite<MousePrerequisites, IMouseWrapper>(MousePrerequisites.Win32SyncMouse);

        public static readonly Prerequisite<IMouseWrapper> Win32AsyncMouse = new KeyedPrerequisite<MousePrerequisites, IMouseWrapper>(MousePrerequisites.Win32AsyncMouse);

        public static readonly Prerequisite<IWindowsApi> DefaultWinApi = new Prerequisite<IWindowsApi>();

        /// <summary>
        /// Each switch is a bool prerequisite tied to one named boolean setting, so changing a name
        /// string stops it from reading values already stored under the old name.
        /// </summary>
        public static readonly Prerequisite<bool> ForceSoftwareRenderingPrerequisite = new SettingsPermission(new BooleanSettingsKey("softwareRendering", false));

        public static readonly Prerequisite<bool> EnableGesturesPrerequisite = new SettingsPermission(new BooleanSettingsKey("enableGestures", false));

        public static readonly Prerequisite<bool> EnableAvalonDockHookPrerequisite = new SettingsPermission(new BooleanSettingsKey("enableAvalonDockHook", false));
        
        #endregion

        #region Methods
        /// <summary>
        /// Internal, so only this assembly can register or resolve the parameterized UI factory
        /// provider through this key.
        /// </summary>
        internal static readonly ParameterizedUiFactoryPrerequisite<object> ParameterizedUiFactoryProviderKey =
            new ParameterizedUiFactoryPrerequisite<object>(
                UiKey.Empty, 
                new ValuePrerequisite<object>(null));

        /// <summary>
        /// Keyed by UniqueByParameterUiFactory and, like the key above, internal to this assembly.
        /// </summary>
        internal static readonly Prerequisite<IUiFactory> UniqueByParameterUiFactoryProviderKey = 
            new KeyedPrerequisite<UiPrerequisites, IUiFactory>(UiPrerequisites.UniqueByParameterUiFactory);

        #endregion

        private enum MousePrerequisites
        {
            WpfMouse,
            Win32SyncMouse,
            Win32AsyncMouse
        }
    }
}
