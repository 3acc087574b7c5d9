/*
 * Static prerequisite handles used during shell startup and UI building. The five startup stages
 * are keyed by the private StartupStage enum, and each yields an observable of module sequences.
 * The initialization gates, window size and unique-by-parameter factory are keyed by the private
 * Prerequisites enum. The rest re-export fields from WellKnownCorePrerequisites,
 * WellKnownUiPrerequisites and DeprecatedUiPrerequisites, or are plain typed prerequisites.
 * Because both key enums are private, other code reaches these prerequisites through the fields
 * below.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Common.Modularity;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using Microsoft.Practices.Unity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;

namespace BrariVan.Shell.Contracts.Prerequisites {

  public static class WellKnownPrerequisites {
    /// <summary>
    /// Each member is used as a key by exactly one field below.
    /// </summary>
    private enum Prerequisites {
      UniqueByParameterUiFactory,
      DefaultMainWindowSize,
      MainApplicationWindowInitialization,
      ApplicationInitialization,
      ApplicationInitializationGuard
    }

    public static readonly Prerequisite<IObservable<IEnumerable<IAutobahnModule>>> ModuleInitialization =
      new KeyedPrerequisite<StartupStage, IObservable<IEnumerable<IAutobahnModule>>>(StartupStage.ModuleInitialization);

    public static readonly Prerequisite<bool> UiBuildingCompleted = WellKnownUiPrerequisites
                                                                      .UiBuildingCompleted;

    public static readonly Prerequisite<IObservable<IEnumerable<IAutobahnModule>>> SequentialModuleInitialization =
      new KeyedPrerequisite<StartupStage, IObservable<IEnumerable<IAutobahnModule>>>(StartupStage.SequentialInitialization);

    public static readonly Prerequisite<IObservable<IEnumerable<IAutobahnModule>>> BackgroundModuleInitialization =
      new KeyedPrerequisite<StartupStage, IObservable<IEnumerable<IAutobahnModule>>>(StartupStage.BackgroundInitialization);

    public static readonly Prerequisite<IObservable<IEnumerable<IAutobahnModule>>> ThemeModuleInitialization =
      new KeyedPrerequisite<StartupStage, IObservable<IEnumerable<IAutobahnModule>>>(StartupStage.ThemeInitialization);

    /// <summary>
    /// This field and DefaultMainWindowSize are the only ones created with
    /// PrerequisiteOptions.Bounded.
    /// </summary>
    public static readonly Prerequisite<bool> ApplicationInitializationGuard =
      new Permission<Prerequisites>(Prerequisites.ApplicationInitializationGuard, PrerequisiteOptions.Bounded);

    /// <summary>
    /// Same Permission type as the guard above but with its own key and without the Bounded option.
    /// </summary>
    public static readonly Prerequisite<bool> ApplicationInitialization =
      new Permission<Prerequisites>(Prerequisites.ApplicationInitialization);

    public static readonly Prerequisite<bool> MainApplicationWindowInitialization =
      new KeyedPrerequisite<Prerequisites, bool>(Prerequisites.MainApplicationWindowInitialization);

    public static readonly Prerequisite<IObservable<IEnumerable<IAutobahnModule>>> LoadedInitialization =
      new KeyedPrerequisite<StartupStage, IObservable<IEnumerable<IAutobahnModule>>>(StartupStage.LoadedInitialization);

    public static readonly Prerequisite<TaskScheduler> Scheduler = WellKnownCorePrerequisites.Scheduler;

    public static readonly Prerequisite<TaskScheduler> UiScheduler = WellKnownUiPrerequisites.UiScheduler;

    public static readonly Prerequisite<InstalledTheme> Theme = WellKnownUiPrerequisites.Theme;

    /// <summary>
    /// Unkeyed, so it is identified only by its IUnityContainer value type.
    /// </summary>
    public static readonly Prerequisite<IUnityContainer> Container = new Prerequisite<IUnityContainer>();

    public static readonly Prerequisite<object> DefaultComponentSerializer = WellKnownUiPrerequisites.DefaultComponentSerializer;

    public static readonly Prerequisite<Size> DefaultMainWindowSize =
      new KeyedPrerequisite<Prerequisites, Size>(Prerequisites.DefaultMainWindowSize, PrerequisiteOptions.Bounded);

    public static readonly Prerequisite<IUiFactory> UserPreferencesViewFactory = GarlaTro.UI.Contracts.
      DeprecatedUiPrerequisites.UserPreferencesViewFactory;

    /// <summary>
    /// Internal; it uses the object parameter type, UiKey.Empty and a ValuePrerequisite holding
    /// null as its parameter.
    /// </summary>
    internal static readonly ParameterizedUiFactoryPrerequisite<object> ParameterizedUiFactoryProviderKey =
      new ParameterizedUiFactoryPrerequisite<object>(UiKey.Empty, new ValuePrerequisite<object>(null));

    internal static readonly Prerequisite<IUiFactory> UniqueByParameterUiFactoryProviderKey =
      new KeyedPrerequisite<Prerequisites, IUiFactory>(Prerequisites.UniqueByParameterUiFactory);

    /// <summary>
    /// Key for the five observable startup stage fields; each member is used by exactly one of
    /// them.
    /// </summary>
    private enum StartupStage {
      ModuleInitialization,
      SequentialInitialization,
      BackgroundInitialization,
      ThemeInitialization,
      LoadedInitialization
    }

  }

}
