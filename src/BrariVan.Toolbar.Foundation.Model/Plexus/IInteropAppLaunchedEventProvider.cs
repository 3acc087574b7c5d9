/*
 * Splits app-launch event handling in two: a listener that receives FireEvent calls, and a
 * provider that extends it with an observable of AppLaunchedEvent.
 */
using System;
using BrariVan.Toolbar.Synapse.Client;
using Generated.Interop;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

internal interface IInteropAppLaunchedEventProvider : IInteropAppLaunchedEventListener
{
    public IObservable<AppLaunchedEvent> AppLaunchedEventStream { get; }
}

internal interface IInteropAppLaunchedEventListener
{
    /// <summary>
    /// The overloads take either a launch response with its call context, or an instance id with a
    /// referrer.
    /// </summary>
    void FireEvent(string appKey, ApplicationLaunchResponseDto launchResponseDto, MethodCallContext methodCallContext);

    void FireEvent(string appKey, global::Generated.Interop.UniqueId appInstanceId, global::Generated.Interop.AppLaunchReferrer appLaunchReferrer);
}
