using System;
using Autofac;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Registers what every browser host process shares: the callback channel to the main process
    /// at the given address and the click listener that reports to it.
    /// </summary>
    public class WebBrowserCommonAutofacModule : Module
    {
        private readonly Uri _callbackAddress;

        public WebBrowserCommonAutofacModule(Uri callbackAddress)
        {
            _callbackAddress = callbackAddress;
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new WebBrowserHostCallbackAdaptor(_callbackAddress))
                   .As<IWebBrowserHostCallbackAdaptor>()
                   .As<IToolbarAdaptor>()
                   .As<IAnalyticTracker>()
                   .As<IWebBrowserDownloadCallback>()
                   .As<IWebWindowAdapter>()
                   .SingleInstance();
            builder.RegisterType<WebBrowserEventsListenerFactory>()
                   .As<IWebBrowserEventsListenerFactory>()
                   .SingleInstance();
        }
    }
}
