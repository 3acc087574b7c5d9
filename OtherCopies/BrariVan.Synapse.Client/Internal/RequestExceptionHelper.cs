/*
 * Turns a failed action invocation into the exception handed back to callers. It builds and
 * returns that exception without throwing it, and keeps the original exception as the inner
 * exception.
 */
using System;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
	internal static class RequestExceptionHelper
	{
		public static Exception WrapInvocationException(Exception exception,
			ActionReference actionReference,
			ApplicationInstanceReference applicationInstanceReference)
		{
			var remoteProtocolException = exception as RemoteProtocolException;

			if (remoteProtocolException != null)
			{
				// Only three remote fault kinds get a specific exception. Any other fault kind
				// falls through to the general MessagingException below, as does any exception
				// that is not a RemoteProtocolException.
				switch (remoteProtocolException.RemoteFaultType)
				{
					case RemoteFaultType.BrokerNoRoute:
					case RemoteFaultType.Unreachable:
						{
							return new RequestTargetUnavailableException(string.Format(
								"Cannot execute action {0}, because the target application {1} is unavailable. It either cannot be launched or the user has no permission to launch it.",
								actionReference, applicationInstanceReference), remoteProtocolException);
						}
					case RemoteFaultType.ApplicationTimeout:
						{
							return new TimeoutException(string.Format(
								"Cannot execute action {0}, because the target application {1} is timed out.",
								actionReference, applicationInstanceReference), remoteProtocolException);
						}
				}
			}

			return new MessagingException(
				string.Format("An exception occurred while invoking action {0} hosted by {1}",
					actionReference, applicationInstanceReference), exception);
		}
	}
}
