/*
 * Disposable bridge whose setup runs asynchronously through Initialize.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.WebBrowser
{
    public interface ISynapseJsBridge : IDisposable
    {
        Task Initialize();
    }
}
