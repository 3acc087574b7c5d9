/*
 * Disposable per-context surface whose operations each take plain strings: configuration,
 * invocation, the discovery variants, request disposal, the three observer notifications and
 * logging. Its members mirror most request message kinds in IRequestMessageVisitor, with logging
 * split by level.
 */
using System;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal interface ISynapseJsContext : IDisposable
    {
        void Configure(string configuration);
        void Invoke(string parameters);
        void DiscoverByApplication(string parameters);
        void DiscoverByAction(string parameters);
        void DiscoverByInput(string parameters);
        void DiscoverByInputOutput(string parameters);
        void Discover(string parameters);
        void DisposeRequest(string parameters);
        void NotifyOnNext(string parameters);
        void NotifyOnError(string parameters);
        void NotifyOnCompleted(string parameters);
        void LogInfo(string message);
        void LogWarning(string message);
        void LogError(string message, string stackTrace);
    }
}
