/*
 * Lets a SynapseJsBridge run against a CEF V8 context. Initialize wraps the context in a
 * CefV8ContextAdapter, builds the bridge on that adapter and awaits the bridge's own Initialize.
 * Dispose releases the bridge first and then the adapter.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Synapse.WebBrowser.CefGlue.Internal;

using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue
{
    public sealed class CefGlueSynapseBridge : ISynapseJsBridge, IDisposable
    {
        private readonly CefV8Context _context;
        private readonly ISynapseJsOptions _options;

        private ISynapseJsBridge          _bridge;
        private CefV8ContextAdapter      _contextAdapter;


        public CefGlueSynapseBridge(CefV8Context context, ISynapseJsOptions options)
        {
            _context = context;
            _options = options;
        }

        public void Dispose()
        {
            _bridge?.Dispose();
            _contextAdapter?.Dispose();

            // Nulling both fields after disposal lets a later Initialize build fresh objects
            // instead of returning early.
            _bridge         = null;
            _contextAdapter = null;
        }

        public async Task Initialize()
        {
            // Prevent this instance being initialized more than once

            if (_bridge != null)
                return;

            _contextAdapter = new CefV8ContextAdapter(_context);
            // _bridge is set before the await, so a second Initialize call returns early even
            // while the first one is still running.
            _bridge = new SynapseJsBridge(_contextAdapter, _options);

            await _bridge.Initialize().ConfigureAwait(false);
        }
    }
}
