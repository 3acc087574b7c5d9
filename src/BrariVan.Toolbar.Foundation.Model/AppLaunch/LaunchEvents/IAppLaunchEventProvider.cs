/*
 * Exposes launch lifecycle notifications as five observable streams, one for each stage:
 * launching, launched, cancelled, failed and closed. A subscriber receives only the message type
 * of the stage it subscribes to.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents
{
    public interface IAppLaunchEventProvider
    {
        IObservable<LaunchingEventMessage> LaunchingEvents { get; }

        IObservable<LaunchedEventMessage> LaunchedEvents { get; }

        IObservable<LaunchCancelledEventMessage> LaunchCancelledEvents { get; }

        IObservable<LaunchFailedEventMessage> LaunchFailedEvents { get; }

        IObservable<AppClosedEventMessage> AppClosedEvents { get; }
    }
}
