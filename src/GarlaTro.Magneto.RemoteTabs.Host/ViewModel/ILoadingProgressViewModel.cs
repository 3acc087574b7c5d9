/*
 * Loading progress view model. It is fed by Rx notifications carrying progress reports and exposes
 * an infinite-mode flag, text and an integer percentage.
 */
using System.Reactive;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface ILoadingProgressViewModel
    {
        bool IsInfinite { get; }
        string NotificationText { get; }
        int Percentage { get; }

        /// <summary>
        /// A System.Reactive Notification wraps one OnNext, OnError or OnCompleted event, so this
        /// single method receives all three kinds.
        /// </summary>
        void OnLoadingNotificaiton(Notification<GarlaTro.Magneto.Ambassador.Contracts.ProgressReport> progressNotification);
    }
}
