/*
 * Converts a failure from invoking a remote action into an exception type that callers can tell
 * apart, keeping the original as the inner exception.
 */
using System;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
	internal static class RequestExceptionHelper
	{
		public static Exception WrapInvocationException(Exception exception, ActionReference actionReference, ApplicationInstanceReference applicationInstanceReference)
		{
			var protocolException = exception as RemoteProtocolException;
			if (protocolException != null)
			{
				// Example: a RemoteProtocolException with TargetDisconnected becomes
				// RequestTargetUnavailableException, just as RequestTargetUnavailable does. Any
				// other fault type falls through to the generic wrapper below.
				switch (protocolException.RemoteFaultType)
				{
					case RemoteFaultType.TargetTimeout:
						return new TimeoutException(string.Format("Cannot execute action {0}, because the target application {1} is timed out.", actionReference, applicationInstanceReference), protocolException);
                    case RemoteFaultType.TargetDisconnected:
					case RemoteFaultType.RequestTargetUnavailable:
						return new RequestTargetUnavailableException(string.Format("Cannot execute action {0}, because the target application {1} is unavailable. It either cannot be launched or the user has no permission to launch it.", actionReference, applicationInstanceReference), protocolException);
				}
			}
			// Reached by every non-protocol exception and by protocol faults not handled above.
			return new MessagingException(string.Format("An exception occurred while invoking action {0} hosted by {1}", actionReference, applicationInstanceReference), exception);
		}
	}
}
