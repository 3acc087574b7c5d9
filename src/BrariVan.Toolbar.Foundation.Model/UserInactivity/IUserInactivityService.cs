/*
 * Contract returning an observable of Unit for user inactivity after a given period.
 */
using System;
using System.Reactive;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    public interface IUserInactivityService
    {
        IObservable<Unit> ObserveUserInactivityAfter(TimeSpan inactivityPeriod);
    }
}
