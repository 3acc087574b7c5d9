/*
 * Delivers outgoing messages by turning each one into a line of JavaScript and running it in the
 * JS context. A private visitor picks the script for each message type. Every script targets
 * synapse.contexts[id] for the message's context, and string values are quoted with single quotes.
 */
using System.Threading.Tasks;

using Newtonsoft.Json;

using BrariVan.Synapse.WebBrowser.Transport.Message;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;

namespace BrariVan.Synapse.WebBrowser.Transport
{
    internal class ScriptExecutionTransport : IOutboxTransport
    {
        private readonly IJsContext _context;

        private readonly IJsonSerializer _serialiser;

        public ScriptExecutionTransport(IJsContext context, IJsonSerializer serialiser)
        {
            _context = context;
            _serialiser = serialiser;
        }

        /// <summary>
        /// A fresh visitor per call keeps Result separate between concurrent sends. The script only
        /// runs after Accept has set Result.
        /// </summary>
        public async Task SendAsync(IResponseMessage message)
        {
            var visitor = new MessageVisitor(_serialiser);
            message.Accept(visitor);

            await _context.ExecuteScript(visitor.Result).ConfigureAwait(false);
        }

        private class MessageVisitor : IResponseMessageVisitor
        {
            private readonly IJsonSerializer _serialiser;

            public MessageVisitor(IJsonSerializer serialiser)
            {
                _serialiser = serialiser;
                this.Result = null;
            }

            public string Result { get; private set; }

            public void Visit(GenerateProxiesMessage message)
            {
                var prefix = GetScriptPrefix(message);
                this.Result = $"{prefix}.generateProxies({ToJsString(message.Payload)});";
            }

            /// <summary>
            /// Only ConnectionOpened has a script form; any other type throws before a script is
            /// built, so nothing runs.
            /// </summary>
            public void Visit(OnEventMessage message)
            {
                if (message.EventType != EventType.ConnectionOpened)
                {
                    throw new System.NotSupportedException($"Cannot process OnEventMessage with unknown type ${message.EventType}");
                }

                var prefix = GetScriptPrefix(message);
                // The doubled braces in the interpolated string produce the literal '{}' as the
                // event data.
                this.Result = $"{prefix}.eventManager.onEvent('connectionOpened', '{{}}');";
            }

            public void Visit(OnNextNotificationMessage message)
            {
                var prefix = GetScriptPrefix(message);
                this.Result = $"{prefix}.pushNotificationManager.onNext({ToJsString(message.Payload)});";
            }

            public void Visit(OnErrorNotificationMessage message)
            {
                var prefix = GetScriptPrefix(message);
                this.Result = $"{prefix}.pushNotificationManager.onError({ToJsString(message.Payload)});";
            }

            public void Visit(OnCompleteNotificationMessage message)
            {
                var prefix = GetScriptPrefix(message);
                this.Result = $"{prefix}.pushNotificationManager.onCompleted({ToJsString(message.Payload)});";
            }

            /// <summary>
            /// The action name is namespace plus action name, quoted. The version, MessageJson and
            /// Payload go in unquoted. Example: context "c1", function "invoke", namespace "ns",
            /// action "Act", version 2, MessageJson {"a":1}, id "r7", payload true gives
            /// synapse.contexts['c1'].actionHost['invoke']('ns.Act', 2, {"a":1}, 'r7', true);
            /// </summary>
            public void Visit(InvokeActionMessage message)
            {
                var prefix = GetScriptPrefix(message);
                var actionName = ToJsString($"{message.ActionReference.Namespace}.{message.Action.Name.Name}");
                this.Result = $"{prefix}.actionHost[{ToJsString(message.FunctionName)}]({actionName}, {message.ActionReference.Name.Version}, {message.MessageJson}, {ToJsString(message.Id)}, {message.Payload});";
            }

            private static string GetScriptPrefix(IResponseMessage message)
            {
                return $"synapse.contexts[{ToJsString(message.ContextId)}]";
            }

            /// <summary>
            /// Json.NET escapes the value and wraps it in single quotes, so embedded quotes cannot
            /// end the literal early; for example, it's becomes 'it\'s'.
            /// </summary>
            private static string ToJsString(string value)
            {
                return JsonConvert.ToString(value, '\'');
            }
        }
    }
}
