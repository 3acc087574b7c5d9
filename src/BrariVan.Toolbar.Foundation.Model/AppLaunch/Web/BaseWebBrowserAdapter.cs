/*
 * Base for adapters that call a web browser service at an absolute address, with InteropAdapter
 * carrying out the calls. Every call goes through a WrapWcfCallAsync overload. Synchronous service
 * operations become completed tasks, Begin/End pairs are bridged into tasks, and a cancellation
 * token and timeout can be added on top.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Calls a browser host's IWebBrowserService at its address: closing browsers, and calls that
    /// stop waiting on cancellation or after a time limit.
    /// </summary>
    public abstract class BaseWebBrowserAdapter : InteropAdapter<IWebBrowserService>, IBaseWebBrowserAdapter
    {
        protected readonly Uri _address;

        protected BaseWebBrowserAdapter(string address)
            : base(address)
        {
            // The address must be absolute; a relative or malformed one makes the Uri constructor
            // throw, so the adapter is never built.
            _address = new Uri(address, UriKind.Absolute);
        }

        public Task<bool> CloseWebBrowser(int browserId)
        {
            // Task.Factory.FromAsync bridges the Begin/End pair; the bool is the host's answer to
            // the try-close.
            return WrapWcfCallAsync<bool>(host => Task<bool>.Factory.FromAsync(host.BeginTryCloseWebBrowser, host.EndTryCloseWebBrowser, browserId, null));
        }

        public Task ForceCloseWebBrowser(int browserId)
        {
            return WrapWcfCallAsync(host =>
            {
                host.CloseWebBrowser(browserId);
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// These forward unchanged to the base, so the base wrappers and the overloads added below
        /// form one overload set on this class.
        /// </summary>
        protected new Task WrapWcfCallAsync(Func<IWebBrowserService, Task> call)
        {
            return base.WrapWcfCallAsync(call);
        }

        protected new Task<TResult> WrapWcfCallAsync<TResult>(Func<IWebBrowserService, Task<TResult>> call)
        {
            return base.WrapWcfCallAsync(call);
        }

        protected Task WrapWcfCallAsync(Action<IWebBrowserService> call)
        {
            return WrapWcfCallAsync(host =>
            {
                call(host);
                return Task.FromResult(true);
            });
        }

        protected Task<TResult> WrapWcfCallAsync<TResult>(Func<IWebBrowserService, Task<TResult>> call,
                                                          CancellationToken cancellationToken,
                                                          TimeSpan? timeout = null)
        {
            // A token that is already cancelled throws before the call is made. Without a timeout
            // the task is returned as is, and the token is not watched after that.
            cancellationToken.ThrowIfCancellationRequested();
            var task = WrapWcfCallAsync(call);
            return timeout.HasValue ? task.TimeoutAfter(timeout.Value, cancellationToken) : task;
        }
    }
}
