/*
 * Supplies an action host that refuses every lookup with NotSupportedException, so any request to
 * a connection created with it, as MessagingFacade.Connect does, for a hosted action fails.
 */
using System;

namespace BrariVan.Toolbar.Opus.Service.Core
{
	using BrariVan.Synapse.Client;
	using BrariVan.Synapse.Client.Protocol;

	internal sealed class EmptyActionHost : IActionHost
	{
		public IHostedAction GetAction(ActionReference actionReference) { throw new NotSupportedException("Hosting of actions is not supported"); }
		public IHostedStreamingAction GetStreaming(ActionReference actionReference) { throw new NotSupportedException("Hosting of streaming actions is not supported"); }
	}
}
