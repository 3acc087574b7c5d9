/*
 * Fans out app launch lifecycle notifications to Rx observers. Each Report method wraps its
 * arguments in the matching event message and pushes it through one of five subjects. Each subject
 * is exposed as an IObservable property, so callers of the Report methods and subscribers such as
 * AppLaunchEventReporter are linked only through these subjects. A Subject calls its observers
 * synchronously, so subscriber work runs on the reporting thread inside the Report call. An
 * exception thrown there is caught and logged as a warning instead of reaching the caller.
 */
using System;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents
{
    [ManualRegistration]
    internal class AppLaunchEventProvider : IAppLaunchEventProvider, IAppLaunchEventListener
    {
        private static readonly ILog Log = LogManager.GetLogger<AppLaunchEventProvider>();

        /// <summary>
        /// There is one subject per lifecycle stage, created once in the constructor and never
        /// replaced. Subjects do not replay, so an observer sees only notifications reported after
        /// it subscribes.
        /// </summary>
        private readonly Subject<LaunchingEventMessage> _launchingEvents;
        private readonly Subject<LaunchedEventMessage> _launchedEvents;
        private readonly Subject<LaunchCancelledEventMessage> _launchCancelledEvents;
        private readonly Subject<LaunchFailedEventMessage> _launchFailedEvents;
        private readonly Subject<AppClosedEventMessage> _appClosedEvents;

        public AppLaunchEventProvider()
        {
            _launchingEvents = new Subject<LaunchingEventMessage>();
            _launchedEvents = new Subject<LaunchedEventMessage>();
            _launchCancelledEvents = new Subject<LaunchCancelledEventMessage>();
            _launchFailedEvents = new Subject<LaunchFailedEventMessage>();
            _appClosedEvents = new Subject<AppClosedEventMessage>();
        }

        /// <summary>
        /// Typed as IObservable so consumers are handed only the subscribe side of the subject.
        /// </summary>
        public IObservable<LaunchingEventMessage> LaunchingEvents => _launchingEvents;

        public IObservable<LaunchedEventMessage> LaunchedEvents => _launchedEvents;

        public IObservable<LaunchCancelledEventMessage> LaunchCancelledEvents => _launchCancelledEvents;

        public IObservable<LaunchFailedEventMessage> LaunchFailedEvents => _launchFailedEvents;

        public IObservable<AppClosedEventMessage> AppClosedEvents => _appClosedEvents;

        /// <summary>
        /// The null-conditional reads in the warning keep the catch block from throwing again when
        /// launchMessage is null.
        /// </summary>
        public void ReportLaunching(ILaunchMessage launchMessage)
        {
            try
            {
                _launchingEvents.OnNext(new LaunchingEventMessage(launchMessage));
            }
            catch (Exception ex)
            {
                Log.Warn("Caught exception during execution of ReportLaunching method for " +
                         $"{launchMessage?.AppKey} app with {launchMessage?.AppInstanceId} instance id", ex);
            }
        }

        public void ReportLaunched(ILaunchMessage launchMessage, IRunningApplication runningApplication)
        {
            try
            {
                _launchedEvents.OnNext(new LaunchedEventMessage(launchMessage, runningApplication));
            }
            catch (Exception ex)
            {
                Log.Warn("Caught exception during execution of ReportLaunched method for " +
                         $"{launchMessage?.AppKey} app with {launchMessage?.AppInstanceId} instance id", ex);
            }
        }

        public void ReportLaunchCancelled(ILaunchMessage launchMessage, string exMessage)
        {
            try
            {
                _launchCancelledEvents.OnNext(new LaunchCancelledEventMessage(launchMessage, exMessage));
            }
            catch (Exception ex)
            {
                Log.Warn("Caught exception during execution of ReportLaunchCancelled method for " +
                         $"{launchMessage?.AppKey} app with {launchMessage?.AppInstanceId} instance id", ex);
            }
        }

        public void ReportLaunchFailed(ILaunchMessage launchMessage, Exception exception)
        {
            try
            {
                _launchFailedEvents.OnNext(new LaunchFailedEventMessage(launchMessage, exception));
            }
            catch (Exception ex)
            {
                Log.Warn("Caught exception during execution of ReportLaunchFailed method for " +
                         $"{launchMessage?.AppKey} app with {launchMessage?.AppInstanceId} instance id", ex);
            }
        }

        /// <summary>
        /// Passes exitCode and reason through unchanged in an AppClosedEventMessage. Like every
        /// Report method here, it catches any exception from OnNext and logs it, so a failing
        /// subscriber does not break the closing path.
        /// </summary>
        public void ReportClosed(ILaunchMessage launchMessage, int exitCode, AppClosingReason reason)
        {
            try
            {
                _appClosedEvents.OnNext(new AppClosedEventMessage(launchMessage, exitCode, reason));
            }
            catch (Exception ex)
            {
                Log.Warn("Caught exception during execution of ReportClosed method for " +
                         $"{launchMessage?.AppKey} app with {launchMessage?.AppInstanceId} instance id", ex);
            }
        }
    }
}
