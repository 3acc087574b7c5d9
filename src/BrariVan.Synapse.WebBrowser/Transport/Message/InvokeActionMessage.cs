/*
 * Outgoing request to run a hosted action inside a script context. It carries the function to
 * call, the action reference and definition, the request id, and two JSON fragments.
 */
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class InvokeActionMessage : BaseOutputtMessage, IResponseMessage
    {
        /// <summary>
        /// ScriptExecutionTransport quotes functionName and id, but it inserts messageJson and
        /// payload into the script as they are. Those two must therefore already be valid
        /// JavaScript expressions.
        /// </summary>
        public InvokeActionMessage(string contextId, string id, string functionName, string messageJson, IActionReference actionReference, IAction action, string payload)
            : base(contextId, payload)
        {
            this.FunctionName = functionName;
            this.ActionReference = actionReference;
            this.Action = action;
            this.MessageJson = messageJson;
            this.Id = id;
        }

        public string FunctionName { get; }

        public IActionReference ActionReference { get; }

        public IAction Action { get; }

        public string MessageJson { get; }

        public string Id { get; }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
