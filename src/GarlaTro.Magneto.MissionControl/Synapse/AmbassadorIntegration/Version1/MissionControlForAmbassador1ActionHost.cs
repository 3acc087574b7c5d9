using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Synapse.Client;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador;
using GarlaTro.Magneto.Ambassador.Contracts;
using ProgressNofification = GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration.Version1
{
    // GarlaTro.Magneto.MissionControl holds messages of the same names; these actions take the Ambassador's.
    using BooleanMessage1 = GarlaTro.Magneto.Ambassador.BooleanMessage1;
    using UiKeyMessage1 = GarlaTro.Magneto.Ambassador.UiKeyMessage1;

    /// <summary>
    /// Represents a host of Ambassador version 1 actions.
    /// </summary>
    internal sealed class MissionControlForAmbassador1ActionHost : IMissionControlForAmbassador1ActionHost
    {
        #region Fields

        private readonly IAmbassadorHostObserver _ambassadorHostObserver;
        private readonly TaskScheduler _scheduler;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MissionControlForAmbassador1ActionHost"/>
        /// class to the specified host observer.
        /// </summary>
        /// <param name="taskFactory">
        /// The task factory to be used when producing ranscheduled asynchronous operations.
        /// </param>
        /// <param name="ambassadorHostObserver">
        /// The Ambassador host observer to be used when responding to ambassador actions.
        /// </param>
        public MissionControlForAmbassador1ActionHost(TaskFactory taskFactory, IAmbassadorHostObserver ambassadorHostObserver)
        {
            // The factory is dereferenced straight away to read its scheduler, so it has to be
            // checked first.
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            // The observer is stored as given; every action and notification stream is forwarded
            // to it.
            _ambassadorHostObserver = ambassadorHostObserver;
            // Only the scheduler is kept from the factory. Every continuation that converts a
            // result into a message runs on that scheduler.
            _scheduler = taskFactory.Scheduler;
        }

        #endregion

        #region Methods

        #region IMissionControlForAmbassador1ActionHost Members

        /// <summary>
        /// Executes the 'connect' action of the Ambassador version 1.
        /// </summary>
        /// <remarks>
        /// This method is provided to alllow version 1.x of  the ambassador to
        /// function without changes. It delegates the reception of access 
        /// tokens to the hosted ambassador observer.
        /// </remarks>
        /// <param name="message">
        /// The 'connect' message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> Connect1(ApplicationMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver

                // Delegate the reception of access tokens to the hosted observer.
                .OnConnect(invocationContext.Originator, new Container<string>(message.ApplicationInstanceId))

                // Transform the ignored return value into a message.
                .ContinueWith(_ => VoidMessage1.Instance,
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'connect' action of the Ambassador version 2.
        /// </summary>
        /// <remarks>
        /// This method is provided to alllow version 1.x of  the ambassador to
        /// function without changes. It delegates the reception of access 
        /// tokens to the hosted ambassador observer.
        /// 
        /// The difference between this method and
        /// <see cref="M:IMissionControlForAmbassador1ActionHost.Connect1"/> is that,
        /// in the sepecified inbound message, the identifier of the host 
        /// application instance is optional.
        /// </remarks>
        /// <param name="message">
        /// The 'connect' message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> Connect2(ApplicationMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver

                // Delegate the reception of access tokens to the hosted observer.
                .OnConnect(invocationContext.Originator, message.HasApplicationInstanceId ? new Container<string>(message.ApplicationInstanceId) : default(Container<string>))

                // Transform the ignored return value into a message.
                .ContinueWith(_ => VoidMessage1.Instance,
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'onCloseComponent' action.
        /// </summary>
        /// <param name="message">
        /// The close component inbound message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> OnCloseComponent1(UiKeyMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            // The key is converted before the observer is called, so an empty value reaches the
            // observer as UiKey.Empty.
            var uiKey = FromMessage(message);

            return _ambassadorHostObserver

                // Delegate the closing of the component to the hosted observer.
                .OnCloseComponent(invocationContext.Originator, uiKey)

                // Transform the ignored return value into a message.
                .ContinueWith(_ => VoidMessage1.Instance,
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'onOpenComponent' action of Ambassador version 1.
        /// </summary>
        /// <param name="message">
        /// The component message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> OnOpenComponent1(ComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            var baseComponentDescriptor = FromMessage(message);

            return _ambassadorHostObserver
                .OnOpenComponent(invocationContext.Originator, baseComponentDescriptor)
                .ContinueWith(_ => VoidMessage1.Instance, _scheduler);
        }

        /// <summary>
        /// Executes the 'onOpenComponent' action of Ambassador version 2.
        /// </summary>
        /// <param name="message">
        /// The component message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> OnOpenComponent2(ComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            var baseComponentDescriptor = FromMessage(message);

            return _ambassadorHostObserver
                .OnOpenComponent(invocationContext.Originator, baseComponentDescriptor)
                .ContinueWith(_ => VoidMessage1.Instance, _scheduler);
        }

        /// <summary>
        /// Executes the 'onOpenWindowComponent' action of Ambassador version 1.
        /// </summary>
        /// <param name="message">
        /// The inbound message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<BooleanMessage1> OnOpenWindowComponent1(WindowComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            // The window, layout and handle are turned into a single descriptor before the
            // observer is asked whether to open the window.
            var componentDescriptor = FromMessage(message);

            return _ambassadorHostObserver
                .OnOpenWindowComponent(invocationContext.Originator, componentDescriptor)
                .ContinueWith(task => BooleanMessage1.NewBuilder().SetValue(task.Result).Build(),
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'onOpenWindowComponent' action of Ambassador version 2.
        /// </summary>
        /// <param name="message">
        /// The inbound message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<BooleanMessage1> OnOpenWindowComponent2(WindowComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            var componentDescriptor = FromMessage(message);

            return _ambassadorHostObserver
                .OnOpenWindowComponent(invocationContext.Originator, componentDescriptor)
                .ContinueWith(task => BooleanMessage1.NewBuilder().SetValue(task.Result).Build(),
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'onOpenWindowComponent' action of Ambassador version 3.
        /// </summary>
        /// <param name="message">
        /// The inbound message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<BooleanMessage1> OnOpenWindowComponent3(WindowComponentMessage3 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            var componentDescriptor = FromMessage(message);

            return _ambassadorHostObserver
                .OnOpenWindowComponent(invocationContext.Originator, componentDescriptor)
                .ContinueWith(task => BooleanMessage1.NewBuilder().SetValue(task.Result).Build(),
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'onSaveAndClose' action.
        /// </summary>
        /// <param name="message">
        /// The inbound message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> SaveAndClose1(EntryPointInstanceCollectionMessage1 message, IInvocationContext invocationContext)
        {
            // The inbound message is not read; only the originator of the call decides what is
            // saved and closed.
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver
                .OnSaveAndClose(invocationContext.Originator)
                .ContinueWith(_ => VoidMessage1.Instance,
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'getRelatedApplications' action of Ambassador version 1
        /// </summary>
        /// <param name="message">
        /// The component message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        Task<ComponentRelatedApplicationsMessage1> IMissionControlForAmbassador1ActionHost.GetRelatedApplications1(ComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver
                .OnGetRelatedApplications(invocationContext.Originator, FromMessage(message))
                .ContinueWith(task => ComponentRelatedApplicationsMessage1
                                          .NewBuilder()
                                          .SetGroupItems(task.Result.Select(ToMessage))
                                          .Build(),
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'getRelatedApplications' action of Ambassador version 2
        /// </summary>
        /// <param name="message">
        /// The component message.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications2(ComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver
                .OnGetRelatedApplications(invocationContext.Originator, FromMessage(message))
                .ContinueWith(task => ComponentRelatedApplicationsMessage1
                                          .NewBuilder()
                                          .SetGroupItems(task.Result.Select(ToMessage))
                                          .Build(),
                              _scheduler);
        }

        /// <summary>
        /// Executes the 'launchRelatedApplication' action.
        /// </summary>
        /// <param name="message">
        /// The inbound message that defines the application to be launched.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// A task to perform the action asynchronously.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="message"/> is <see langword="null"/>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="invocationContext"/> is <see langword="null"/>.</para>
        /// </exception>
        public Task<VoidMessage1> LaunchRelatedApplication1(RelatedApplicationIdentifierMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, "message");
            Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

            return _ambassadorHostObserver
                .OnLaunchRelatedApplication(invocationContext.Originator, message.ApplicationIdentifier)
                .ContinueWith(_ => VoidMessage1.Instance,
                              _scheduler);
        }

        /// <summary>
        /// Notifies interested clients of layout load progress notifications.
        /// </summary>
        /// <param name="message">
        /// This is a dummy parameter, which is not being used to trigger
        /// the returned observable.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// The observable sequence of layout load progress notifications.
        /// </returns>
        public IObservable<EntryPointInstanceProgressNotificationMessage1> GetEntryPointProgressNotifications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // The message argument plays no part: each call returns the observer's layout load
            // progress stream, with every notification converted on the fly.
            return _ambassadorHostObserver
                .GetEntryPointLayoutLoadProgressNotifications()
                .Select(ToMessage);
        }

        /// <summary>
        /// Notifies interested clients of application progress notifications.
        /// </summary>
        /// <param name="message">
        /// This is a dummy parameter, which is not being used to trigger
        /// the returned observable.
        /// </param>
        /// <param name="invocationContext">
        /// The synapse operation invocation context.
        /// </param>
        /// <returns>
        /// The observable sequence of application progress notifications.
        /// </returns>
        public IObservable<ApplicationInstanceProgressNotificationMessage1> GetApplicationProgressNotifications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // Application progress is not produced here. Subscribers get an empty sequence that
            // completes at once.
            return Observable.Empty<ApplicationInstanceProgressNotificationMessage1>();
        }

        #endregion

        private static IAmbassadorWindowComponentDescriptor FromMessage(WindowComponentMessage1 message)
        {
            var componentDescriptor = FromMessage(message.Component);
            var windowLayout = FromMessage(message.Window);
            // The protocol carries the window handle as a number, which is wrapped into an IntPtr
            // for the native window.
            var windowHandle = new IntPtr(message.WindowHandle);

            return new AmbassadorWindowComponentDescriptor(componentDescriptor,
                                                          windowLayout,
                                                          windowHandle);
        }

        private static IAmbassadorWindowComponentDescriptor FromMessage(WindowComponentMessage2 message)
        {
            var componentDescriptor = FromMessage(message.Component);
            var windowLayout = FromMessage(message.Window);
            // The protocol carries the window handle as a number, which is wrapped into an IntPtr
            // for the native window.
            var windowHandle = new IntPtr(message.WindowHandle);

            return new AmbassadorWindowComponentDescriptor(componentDescriptor,
                                                          windowLayout,
                                                          windowHandle);
        }

        private static IAmbassadorWindowComponentDescriptor FromMessage(WindowComponentMessage3 message)
        {
            var componentDescriptor = FromMessage(message.Component);
            var windowLayout = FromMessage(message.Window);
            // The protocol carries the window handle as a number, which is wrapped into an IntPtr
            // for the native window.
            var windowHandle = new IntPtr(message.WindowHandle);

            return new AmbassadorWindowComponentDescriptor(componentDescriptor,
                                                          windowLayout,
                                                          windowHandle);
        }

        private static WindowLayout FromMessage(WindowMessage1 message)
        {
            return new WindowLayout(message.Left,
                                    message.Top,
                                    message.Width,
                                    message.Height,
                                    message.IsActive,
                                    FromMessage(message.WindowState),
                                    message.Title,
                                    message.Screenshot,
                                    false,
                                    false,
                                    false,
                                    0,
                                    null,
                                    false);
        }

        private static WindowLayout FromMessage(WindowMessage2 message)
        {
            return new WindowLayout(message.Left,
                                    message.Top,
                                    message.Width,
                                    message.Height,
                                    message.IsActive,
                                    FromMessage(message.WindowState),
                                    message.Title,
                                    message.Screenshot,
                                    message.ShouldSkipSplashOnRestore,
                                    false,
                                    false,
                                    0,
                                    null,
                                    false);
        }

        private static System.Windows.WindowState FromMessage(WindowState1 state)
        {
            switch (state)
            {
                case WindowState1.Minimized:
                    return System.Windows.WindowState.Minimized;

                case WindowState1.Maximized:
                    return System.Windows.WindowState.Maximized;

                // Any state other than minimized or maximized, including an unknown value, becomes
                // Normal.
                default:
                    return System.Windows.WindowState.Normal;
            }
        }

        private static IAmbassadorComponentDescriptor FromMessage(ComponentMessage1 message)
        {
            return new AmbassadorComponentDescriptor(FromMessage(message.ComponentKey),
                                                     FromMessage(message.FactoryKey),
                                                     FromMessage(message.RegionKey),
                                                     FromMessage(message.OwnerKey),
                                                     FromMessage(message.CorrelationId),
                                                     UiKey.Empty,
                                                     message.IsRestoredFromLayout);
        }

        private static IAmbassadorComponentDescriptor FromMessage(ComponentMessage2 message)
        {
            return new AmbassadorComponentDescriptor(FromMessage(message.ComponentKey),
                                                     FromMessage(message.FactoryKey),
                                                     FromMessage(message.RegionKey),
                                                     FromMessage(message.OwnerKey),
                                                     FromMessage(message.CorrelationId),
                                                     FromMessage(message.RootRegionKey),
                                                     message.IsRestoredFromLayout);
        }

        private static UiKey FromMessage(UiKeyMessage1 message)
        {
            // A null or empty value maps to UiKey.Empty instead of a created key, so both are
            // treated as "no key".
            if (!string.IsNullOrEmpty(message.Value))
                return UiKey.Create(message.Value);

            return UiKey.Empty;
        }

        private static UiKeyMessage1 ToMessage(UiKey uiKey)
        {
            return UiKeyMessage1.NewBuilder()
                .SetValue(uiKey.ToString())
                .Build();
        }

        private static ComponentRelatedApplicationGroupMessage1 ToMessage(DesktopShellEntryPointRelatedApplicationGroupDescriptorDto arg)
        {
            return ComponentRelatedApplicationGroupMessage1
                .NewBuilder()
                .SetGroupTitle(arg.GroupTitle)
                .SetGroupItems(arg.Items?.Select(ToMessage) ?? Enumerable.Empty<ComponentRelatedApplicationItemMessage1>())
                .Build();
        }

        private static ComponentRelatedApplicationItemMessage1 ToMessage(DesktopShellRelatedApplicationDescriptorDto arg)
        {
            return ComponentRelatedApplicationItemMessage1
                .NewBuilder()
                .SetApplicationIdentifier(arg.AppKey)
                .SetApplicationTitle(arg.DisplayName)
                .SetIcon(arg.Icon ?? new byte[0])
                .SetSubItems(arg.SubItems?.Select(ToMessage) ?? Enumerable.Empty<ComponentRelatedApplicationGroupMessage1>())
                .Build();
        }

        #region Notification Transformations

        /// <summary>
        /// These placeholders are built once and shared by every converted notification; they hold
        /// empty strings, zero and default flags so that the protocol message can be built when a
        /// part does not apply.
        /// </summary>
        private static readonly ExceptionMessage1 DummyExceptionMessage = ExceptionMessage1
            .NewBuilder()
            .SetMessage(string.Empty)
            .SetStackTrace(string.Empty)
            .Build();

        private static readonly ProgressMessage1 DummyProgressMessage = ProgressMessage1
            .NewBuilder()
            .SetMessage(string.Empty)
            .SetIsPercentage(false)
            .SetPercentage(0)
            .SetKind(ProgressKind1.Started)
            .Build();

        private static readonly ApplicationInstanceMessage1 DummyApplicationInstanceMessage = ApplicationInstanceMessage1
            .NewBuilder()
            .SetApplicationId(string.Empty)
            .SetApplicationInstanceId(string.Empty)
            .Build();

        private static readonly UiKeyMessage1 DummyUiKeyMessage = UiKeyMessage1
            .NewBuilder()
            .SetValue(string.Empty)
            .Build();

        /// <summary>
        /// The placeholder entry point is made from the other placeholders, so it must be declared
        /// after them. Static fields are initialised in declaration order, and moving it earlier
        /// would make it read unset fields.
        /// </summary>
        private static readonly EntryPointInstanceMessage1 DummyEntryPointInstanceMessage = EntryPointInstanceMessage1
            .NewBuilder()
            .SetApplication(DummyApplicationInstanceMessage)
            .SetEntryPointId(DummyUiKeyMessage)
            .SetEntryPointId(DummyUiKeyMessage)
            .SetEntryPointInstanceId(string.Empty)
            .Build();

        private static EntryPointInstanceMessage1 ToMessage(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstanceDescriptor)
        {
            return EntryPointInstanceMessage1
                .NewBuilder()
                .SetEntryPointId(ToMessage(UiKey.Create(applicationEntryPointInstanceDescriptor.EntryPoint.EntryPointId)))
                .SetEntryPointInstanceId(applicationEntryPointInstanceDescriptor.EntryPoint.EntryPointInstanceId)
                .SetApplication(ToMessage(applicationEntryPointInstanceDescriptor.Application))
                .Build();
        }

        private static ApplicationInstanceMessage1 ToMessage(DesktopShellApplicationInstanceDto applicationInstanceDescriptor)
        {
            return ApplicationInstanceMessage1
                .NewBuilder()
                .SetApplicationId(applicationInstanceDescriptor.ApplicationId)
                .SetApplicationInstanceId(applicationInstanceDescriptor.ApplicationInstanceId)
                .Build();
        }

        private static ExceptionMessage1 ToMessage(Exception exception)
        {
            return ExceptionMessage1
                .NewBuilder()
                .SetMessage(exception.Message)
                .SetStackTrace(exception.StackTrace)
                .Build();
        }

        private static ProgressMessage1 ToMessage(DesktopShellProgressDto progressReport)
        {
            return ProgressMessage1
                .NewBuilder()
                .SetKind(ConvertKind(progressReport.Kind))
                .SetMessage(progressReport.Message)
                .SetIsPercentage(progressReport.IsPercentage)
                .SetPercentage(progressReport.Percentage ?? 0)
                .Build();
        }

        private static ProgressKind1 ConvertKind(DesktopShellProgressKind kind)
        {
            switch (kind)
            {
                case DesktopShellProgressKind.StepStarted: return ProgressKind1.Started;
                case DesktopShellProgressKind.StepUpdated: return ProgressKind1.Updated;
                case DesktopShellProgressKind.StepFinished: return ProgressKind1.Completed;

                // A progress kind with no mapping throws here, and that exception is raised while
                // the notification is being converted inside the observable's Select.
                default: throw new ArgumentException($"Unknown progress kind: {kind}", nameof(kind));
            }
        }

        private static EntryPointInstanceProgressNotificationMessage1 ToMessage(ProgressNofification.BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
        {
            // The converter's constructor sets the correlation identifier and the placeholders,
            // and Accept then dispatches to exactly one Visit overload, which sets the kind. Build
            // must come after Accept, or the kind is never set.
            var converter = new EntryPointProgressNotificationConverter(notification);
            notification.Accept(converter);
            return converter.Builder.Build();
        }

        private static ApplicationInstanceProgressNotificationMessage1 ToMessage(ProgressNofification.BaseNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
        {
            // The converter's constructor sets the correlation identifier and the placeholders,
            // and Accept then dispatches to exactly one Visit overload, which sets the kind. Build
            // must come after Accept, or the kind is never set.
            var converter = new ApplicationProgressNotificationConverter(notification);
            notification.Accept(converter);
            return converter.Builder.Build();
        }

        private sealed class EntryPointProgressNotificationConverter : ProgressNofification.IProgressNotificationVisitor<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>
        {
            /// <summary>
            /// The builder is created once per converter, so each notification needs its own
            /// converter instance; reusing one would carry fields from an earlier notification into
            /// the next message.
            /// </summary>
            public readonly EntryPointInstanceProgressNotificationMessage1.Builder Builder = EntryPointInstanceProgressNotificationMessage1.NewBuilder();

            /// <summary>
            /// Every optional part of the message is filled with a shared placeholder before the
            /// visitor runs, so the built message has a value in each part whatever the
            /// notification kind. The Visit method that matches the kind then overwrites only the
            /// part that kind carries.
            /// </summary>
            public EntryPointProgressNotificationConverter(ProgressNofification.BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetCorrelationId(ToMessage(notification.NotificationSequenceCorrelationId));
                Builder.SetEntryPoint(DummyEntryPointInstanceMessage);
                Builder.SetException(DummyExceptionMessage);
                Builder.SetProgress(DummyProgressMessage);
            }

            public void Visit(ProgressNofification.OnStartedNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.Started);
                // Only a started notification carries the subject, so later notifications in the
                // same sequence keep the placeholder entry point and are tied together by the
                // correlation identifier alone.
                Builder.SetEntryPoint(ToMessage(notification.Subject));
            }

            public void Visit(ProgressNofification.OnNextNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.OnNext);
                Builder.SetProgress(ToMessage(notification.ProgressReport));
            }

            public void Visit(ProgressNofification.OnErrorNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.OnError);
                Builder.SetException(ToMessage(notification.Exception));
            }

            public void Visit(ProgressNofification.OnCompletedNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto> notification)
            {
                // A completed notification carries no payload, so every part except the kind and
                // the correlation identifier stays a placeholder.
                Builder.SetKind(NotificationKind1.OnCompleted);
            }
        }

        private sealed class ApplicationProgressNotificationConverter : ProgressNofification.IProgressNotificationVisitor<DesktopShellApplicationInstanceDto, DesktopShellProgressDto>
        {
            public readonly ApplicationInstanceProgressNotificationMessage1.Builder Builder = ApplicationInstanceProgressNotificationMessage1.NewBuilder();

            /// <summary>
            /// Every optional part of the message is filled with a shared placeholder before the
            /// visitor runs, so the built message has a value in each part whatever the
            /// notification kind. The Visit method that matches the kind then overwrites only the
            /// part that kind carries.
            /// </summary>
            public ApplicationProgressNotificationConverter(ProgressNofification.BaseNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetCorrelationId(ToMessage(notification.NotificationSequenceCorrelationId));
                Builder.SetApplication(DummyApplicationInstanceMessage);
                Builder.SetException(DummyExceptionMessage);
                Builder.SetProgress(DummyProgressMessage);
            }

            public void Visit(ProgressNofification.OnStartedNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.Started);
                // Only a started notification carries the subject, so later notifications in the
                // same sequence keep the placeholder application and are tied together by the
                // correlation identifier alone.
                Builder.SetApplication(ToMessage(notification.Subject));
            }

            public void Visit(ProgressNofification.OnNextNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.OnNext);
                Builder.SetProgress(ToMessage(notification.ProgressReport));
            }

            public void Visit(ProgressNofification.OnErrorNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
            {
                Builder.SetKind(NotificationKind1.OnError);
                Builder.SetException(ToMessage(notification.Exception));
            }

            public void Visit(ProgressNofification.OnCompletedNotification<DesktopShellApplicationInstanceDto, DesktopShellProgressDto> notification)
            {
                // A completed notification carries no payload, so every part except the kind and
                // the correlation identifier stays a placeholder.
                Builder.SetKind(NotificationKind1.OnCompleted);
            }
        }

        #endregion

        #endregion
    }
}
