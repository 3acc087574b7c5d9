/*
 * Holds one discovered action on a host instance, together with its resolved input and output
 * messages and a timeout. All values are fixed at construction.
 */
using System;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using IApplicationInstanceReference = BrariVan.Synapse.Model.References.IApplicationInstanceReference;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	internal sealed class SynapseJsDiscoveryResult
	{
		public SynapseJsDiscoveryResult(IApplicationInstanceReference host, string machineName, IActionReference actionReference, IAction action, TimeSpan timeout, IMessage inputMessage, IMessage outputMessage)
		{
			Host = host;
			MachineName = machineName;
			ActionReference = actionReference;
			Action = action;
			// The message references come from the action itself rather than from parameters, so a
			// null action makes the constructor throw.
			InputMessageReference = action.InputMessage;
			InputMessage = inputMessage;
			OutputMessageReference = action.OutputMessage;
			OutputMessage = outputMessage;
			Timeout = timeout;
		}

		public IApplicationInstanceReference Host { get; }
		public string MachineName { get; }
		public IActionReference ActionReference { get; }
		public IAction Action { get; }
		public TimeSpan Timeout { get; }
		public IMessageReference InputMessageReference { get; }
		public IMessage InputMessage { get; }
		public IMessageReference OutputMessageReference { get; }
		public IMessage OutputMessage { get; }

		public override string ToString()
		{
			// IsStreaming is computed from Action on each call rather than stored.
			return $"Host: {Host}, Action: {ActionReference}, InputMessage: {InputMessageReference}, OutputMessage: {OutputMessageReference}, IsStreaming: {Action.IsStreaming()}";
		}
	}
}
