/*
 * Converts between the client's reference and enumeration types and the ProtocolV1 message types,
 * in both directions, as extension methods named ToDto and FromDto that are picked by argument
 * type. Simple references copy Namespace, Name and Version field by field. The
 * application-instance mapping nests the application and broker mappings, so a round trip rebuilds
 * the same parts. Enumerations map case by case, and an unmapped value throws instead of passing
 * through.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using ProtocolV1 = BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
	/// <summary>
	/// A type that maps internal objects to protocol DTO objects.
	/// </summary>
	internal static class ProtocolDtoMapper
	{
		public static ApplicationReferenceMessage ToDto(this ApplicationReference applicationReference)
		{
			return new ApplicationReferenceMessage
			{
				Namespace = applicationReference.Namespace,
				Name = applicationReference.Name,
				Version = applicationReference.Version
			};
		}

		public static ApplicationReference FromDto(this ApplicationReferenceMessage applicationReferenceMessage)
		{
			return new ApplicationReference(applicationReferenceMessage.Namespace, applicationReferenceMessage.Name, applicationReferenceMessage.Version);
		}

		public static MessageReferenceMessage ToDto(this MessageReference messageReference)
		{
			return new MessageReferenceMessage
			{
				Namespace = messageReference.Namespace,
				Name = messageReference.Name,
				Version = messageReference.Version
			};
		}

		public static MessageReference FromDto(this MessageReferenceMessage messageReferenceMessage)
		{
			return new MessageReference(messageReferenceMessage.Namespace, messageReferenceMessage.Name, messageReferenceMessage.Version);
		}

		public static ActionReferenceMessage ToDto(this ActionReference actionReference)
		{
			return new ActionReferenceMessage
			{
				Namespace = actionReference.Namespace,
				Name = actionReference.Name,
				Version = actionReference.Version
			};
		}

		public static ActionReference FromDto(this ActionReferenceMessage actionReferenceMessage)
		{
			return new ActionReference(actionReferenceMessage.Namespace, actionReferenceMessage.Name, actionReferenceMessage.Version);
		}

		/// <summary>
		/// Id goes through Convert, the same call used on the message Id when FromDto rebuilds the
		/// broker below.
		/// </summary>
		public static ProtocolV1.BrokerReference ToDto(this BrokerReference brokerReference)
		{
			return new ProtocolV1.BrokerReference
			{
				Id = brokerReference.Id.Convert(),
				MachineName = brokerReference.MachineName
			};
		}

		public static ApplicationInstanceMessage ToDto(this ApplicationInstanceReference applicationInstanceReference)
		{
			var applicationInstanceMessage = new ApplicationInstanceMessage
			{
				ApplicationReference = applicationInstanceReference.Application.ToDto(),
				ApplicationInstance = applicationInstanceReference.Instance
			};
			// Broker is set on the message only when the reference has one, and FromDto maps an
			// absent broker back to null.
			if (applicationInstanceReference.Broker != null)
				applicationInstanceMessage.Broker = applicationInstanceReference.Broker.ToDto();

			return applicationInstanceMessage;
		}

		public static ApplicationInstanceReference FromDto(this ApplicationInstanceMessage applicationInstanceMessage)
		{
			// The broker is rebuilt inline here and stays null when the message carries none,
			// matching the optional broker that ToDto writes.
			BrokerReference brokerReference = null;
			if (applicationInstanceMessage.Broker != null)
				brokerReference = new BrokerReference(applicationInstanceMessage.Broker.Id.Convert(), applicationInstanceMessage.Broker.MachineName);

			return new ApplicationInstanceReference(applicationInstanceMessage.ApplicationReference.FromDto(), applicationInstanceMessage.ApplicationInstance, brokerReference);
		}

		/// <summary>
		/// Only the four fault kinds listed are mapped; any other value throws
		/// NotSupportedException, whose message names the value.
		/// </summary>
		public static RemoteFaultType FromDto(this FaultType faultType)
		{
			switch (faultType)
			{
				case FaultType.InternalError:
					return RemoteFaultType.InternalError;
				case FaultType.RequestTargetUnavailable:
					return RemoteFaultType.RequestTargetUnavailable;
				case FaultType.TargetDisconnected:
					return RemoteFaultType.TargetDisconnected;
				case FaultType.TargetTimeout:
					return RemoteFaultType.TargetTimeout;
				default:
					throw new System.NotSupportedException(string.Format("{0} not supported", faultType));
			}
		}

		/// <summary>
		/// Each of the four client locations maps to the protocol value of the same name; a value
		/// outside them, such as an integer cast to the enum, throws ArgumentOutOfRangeException.
		/// </summary>
		public static ProtocolV1.DiscoveryLocation ToDto(this DiscoveryLocation location)
		{
			switch (location)
			{
				case DiscoveryLocation.None:
					return ProtocolV1.DiscoveryLocation.None;
				case DiscoveryLocation.Local:
					return ProtocolV1.DiscoveryLocation.Local;
				case DiscoveryLocation.Remote:
					return ProtocolV1.DiscoveryLocation.Remote;
				case DiscoveryLocation.All:
					return ProtocolV1.DiscoveryLocation.All;
				default:
					throw new System.ArgumentOutOfRangeException("location");
			}
		}
	}
}
