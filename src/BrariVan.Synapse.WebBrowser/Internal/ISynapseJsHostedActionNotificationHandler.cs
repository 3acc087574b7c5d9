/*
 * Receives observer-style notifications keyed by a string id: a JSON value for next, plus
 * completion and error.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal interface ISynapseJsHostedActionNotificationHandler
    {
        void NotifyOnNext(string id, JToken jsonMessage);
        void NotifyOnCompleted(string id);
        void NotifyOnError(string id, Exception error);
    }
}
