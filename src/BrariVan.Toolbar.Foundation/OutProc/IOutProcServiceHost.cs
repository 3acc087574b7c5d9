/*
 * Declares a disposable out-of-process service host that exposes its configuration, which carries
 * a service address and a callback address as URIs.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using GarlaTro.Core.Wcf;

namespace BrariVan.Toolbar.Foundation.OutProc
{
    public interface IOutProcServiceHost : IDisposable
    {
        IOutProcServiceHostConfig Config { get; }
    }

    public interface IOutProcServiceHostConfig
    {
        Uri Address { get; }
        Uri CallbackAddress { get; }
    }
}
