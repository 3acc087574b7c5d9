using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Common
{
    /// <summary>
    /// Provides well-known bindings of dispatchers.
    /// The main goal of all these bindings is getting all application dispatchers using one IPrerequisiteRepository.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class WellKnownDispatchers
    {
        #region dispatcher names

        /// <summary>
        /// Each value is the key of a KeyedPrerequisite below. A registration named with the same
        /// string, for example through PrerequisiteInjectionFactory, is what that prerequisite
        /// reads, so changing a value changes which registration is found.
        /// </summary>
        public const string Publisher = "Publisher";
        public const string Background = "Background";
        public const string UI = "UI";
        public const string UIApplicationIdle = "UIApplicationIdle";
        public const string UIBackground = "UIBackground";
        public const string UILoadedInQueue = "UILoadedInQueue";
        /// <summary>
        /// The Continuous names follow the same rule: only the string value is matched, never the
        /// member name.
        /// </summary>
        public const string ContinuousSingleton = "ContinuousSingleton";
        public const string ContinuousPerResolve = "ContinuousPerResolve";
        public const string ContinuousPrivate = "ContinuousPrivate";
        /// <summary>
        /// The key is this string value, which need not match the member name. Registrations must
        /// use the value itself.
        /// </summary>
        public const string UIBackgroundInQueue = "UIBackgroundUIBackgroundInQueue";
        public const string UIInQueue = "UNormalQueue";
        public const string UIRenderInQueue = "UIRenderInQueue";

        #endregion dispatcher names

        #region dispatcher prerequisites

        /// <summary>
        /// For asynchronous publish tasks.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> PublisherPrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(Publisher);

        /// <summary>
        /// For any background activities.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> BackgroundPrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(Background);

        /// <summary>
        /// For UI activities.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIPrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UI);

        /// <summary>
        /// For close-to-UI activities with DispatcherPriority.ApplicationIdle.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIApplicationIdlePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UIApplicationIdle);

        /// <summary>
        /// For very low priority activities, performed when the application is idle.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIBackgroundPrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UIBackground);

        /// <summary>
        /// For low prority UI activities, performed when the application is idle.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UILoadedInQueuePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UILoadedInQueue);


        /// <summary>
        /// For continuous tasks that must be initialized only one time during the application run.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> ContinuousSingletonPrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(ContinuousSingleton);

        /// <summary>
        /// For continuous tasks that must be initialized only one time bound to current Resolve.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> ContinuousPrivatePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(ContinuousPrivate);

        /// <summary>
        /// For cleanup activities when there is no UI.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIBackgroundInQueuePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UIBackgroundInQueue);

        /// <summary>
        /// For any UI activities.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIInQueuePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UIInQueue);

        /// <summary>
        /// For the Render operation.
        /// </summary>
        public static readonly Prerequisite<IDispatcherFacade> UIRenderInQueuePrerequisite = new KeyedPrerequisite<string, IDispatcherFacade>(UIRenderInQueue);

        #endregion dispatcher prerequisites
    }
}
