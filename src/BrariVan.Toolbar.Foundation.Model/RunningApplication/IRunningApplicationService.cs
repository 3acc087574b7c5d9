/*
 * Acts on all running or starting apps at once. Optional predicates narrow which apps are closed
 * or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    /// <summary>
    /// Acts on all running or starting applications at once.
    /// </summary>
    public interface IRunningApplicationService
    {
        IEnumerable<Task<IRunningApplication>> CloseRunningApps(AppClosingReason reason, Predicate<ILaunchable> shouldClosePredicate = null);

        Task ReauthenticateWebApps();

        Task CancelStartingApps(Func<ILaunchable, bool> shouldCancelPredicate = null);
    }
}
