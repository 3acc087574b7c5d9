/*
 * Notifier contract for running apps. Inactivate, activate and cancel-activation each return a
 * bool, and notifying can be stopped per app. Events report activation requests and app
 * subscriptions.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    public interface IInactivityNotificator
    {
        bool Inactivate(IRunningApplication app);
        
        bool Activate(IRunningApplication app);

        bool ActivationCanceled(IRunningApplication app);

        void StopNotifying(IRunningApplication app);

        event Action<IRunningApplication> ActivationRequested;

        event Action<IRunningApplication> AppSubscribed;
    }
}
