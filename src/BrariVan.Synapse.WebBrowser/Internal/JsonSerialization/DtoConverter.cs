/*
 * Extension methods that map between the JSON DTOs and the Synapse model and client types.
 * Inbound, a discovery query DTO becomes a SynapseJsDiscoveryQuery, with nullable mode and
 * location turned into client enums and defaults filled in. Outbound, service metadata, discovery
 * results, broker references and invocation contexts become DTOs, with every strong reference
 * going through the private ToDto<T>.
 */
using BrariVan.Synapse.Model;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;
using System;
using System.Reactive.Linq;
using IEnumerationReference = BrariVan.Synapse.Model.References.IEnumerationReference;
using IMessageReference = BrariVan.Synapse.Model.References.IMessageReference;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal static class DtoConverter
    {
        /// <summary>
        /// An empty or null BrokerId yields no broker; any other value must parse as a Guid, or
        /// Guid.Parse throws FormatException. Each nested reference is mapped only when present, so
        /// a missing application, action or message stays null.
        /// </summary>
        public static SynapseJsDiscoveryQuery ToMetadataModel(this DiscoveryQueryDto dto)
        {
            var brokerReference = string.IsNullOrEmpty(dto.BrokerId) ? null : new BrokerReference(Guid.Parse(dto.BrokerId));

            return new SynapseJsDiscoveryQuery
            {
                ApplicationReference = dto.ApplicationReference?.ToMetadataModel(),
                Instance = dto.Instance,
                MachineName = dto.MachineName,
                BrokerReference = brokerReference,
                ActionReference = dto.ActionReference?.ToMetadataModel(),
                InputMessageReference = dto.InputMessageReference?.ToMetadataModel(),
                OutputMessageReference = dto.OutputMessageReference?.ToMetadataModel(),
                Location = dto.Location.ToClientModel(),
                Mode = dto.Mode.ToClientModel()
            };
        }

        /// <summary>
        /// Null means no mode was given and maps to Service plus ServiceInstances, the same as All,
        /// while Offline maps to Service alone. Only the three named values are handled, so 0 or
        /// any other bit pattern throws ArgumentOutOfRangeException.
        /// </summary>
        public static Client.DiscoveryMode ToClientModel(this DiscoveryModeDto? src)
        {
            if (src == null)
                return Client.DiscoveryMode.Service | Client.DiscoveryMode.ServiceInstances;

            switch (src.Value)
            {
                case DiscoveryModeDto.Offline:
                    return Client.DiscoveryMode.Service;

                case DiscoveryModeDto.Online:
                    return Client.DiscoveryMode.Online;

                case DiscoveryModeDto.All:
                    return Client.DiscoveryMode.Service | Client.DiscoveryMode.ServiceInstances;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A missing location defaults to Local, not All. Each named value maps to the client value
        /// of the same name; an undefined value such as 4 throws ArgumentOutOfRangeException.
        /// </summary>
        public static Client.DiscoveryLocation ToClientModel(this DiscoveryLocationDto? src)
        {
            if (src == null)
                return Client.DiscoveryLocation.Local;

            switch (src.Value)
            {
                case DiscoveryLocationDto.None:
                    return Client.DiscoveryLocation.None;

                case DiscoveryLocationDto.Local:
                    return Client.DiscoveryLocation.Local;

                case DiscoveryLocationDto.Remote:
                    return Client.DiscoveryLocation.Remote;

                case DiscoveryLocationDto.All:
                    return Client.DiscoveryLocation.All;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rebuilds the reference from the namespace and name that the DTO split out of its dotted
        /// full name, plus the version; name "a.b.Orders" with version 2 gives namespace "a.b" and
        /// NameReference("Orders", 2).
        /// </summary>
        public static IApplicationReference ToMetadataModel(this ApplicationReferenceDto src)
        {
            return new ApplicationReference(@namespace: src.Namespace,
                name: new NameReference(src.Name, src.Version));
        }

        /// <summary>
        /// A brokerId left at its default gives an instance reference with no broker; any other
        /// value is attached as a BrokerReference.
        /// </summary>
        public static IApplicationInstanceReference ToMetadataModel(this ApplicationReferenceDto src, int instance, Guid brokerId = default(Guid))
        {
            if (brokerId != default(Guid))
            {
                return new ApplicationInstanceReference(
                    application: src.ToMetadataModel(),
                    instance: instance,
                    broker: new BrokerReference(brokerId));
            }
            else
            {
                return new ApplicationInstanceReference(
                    application: src.ToMetadataModel(),
                    instance: instance);
            }
        }

        public static IActionReference ToMetadataModel(this ActionReferenceDto src)
        {
            return new ActionReference(@namespace: src.Namespace,
                name: new NameReference(src.Name, src.Version),
                description: src.Description);
        }

        public static IMessageReference ToMetadataModel(this MessageReferenceDto src)
        {
            return new MessageReference(@namespace: src.Namespace,
                name: new NameReference(src.Name, src.Version));
        }

        public static ApplicationReferenceDto ToDto(this IApplicationReference src)
        {
            return src.ToDto<ApplicationReferenceDto>();
        }

        public static ActionReferenceDto ToDto(this IActionReference src)
        {
            ActionReferenceDto ret = src.ToDto<ActionReferenceDto>();
            // ToDto<T> fills only name and version, so the action's description is copied here
            // separately.
            ret.Description = src.Description;

            return ret;
        }

        public static MessageReferenceDto ToDto(this IMessageReference src)
        {
            return src.ToDto<MessageReferenceDto>();
        }

        /// <summary>
        /// Host, the action and both message references are dereferenced without null checks, so
        /// each must be present. The streaming flag and timeout come from the action through its
        /// IsStreaming and GetTimeout extensions.
        /// </summary>
        public static ServiceDto ToDto(this SynapseJsServiceMetadata src)
        {
            return new ServiceDto
            {
                ApplicationReference = src.Host.Application.ToDto(),
                ActionReference = src.ActionReference.ToDto(),
                InputMessageReference = src.InputMessageReference.ToDto(),
                OutputMessageReference = src.OutputMessageReference.ToDto(),
                IsStreaming = src.Action.IsStreaming(),
                Timeout = src.Action.GetTimeout(300000)
            };
        }

        /// <summary>
        /// Works like the service mapping but also carries the host's instance and the machine
        /// name; Broker becomes the broker id as text, or null when the host has none, and the JSON
        /// then omits it.
        /// </summary>
        public static DiscoveryResultDto ToDto(this SynapseJsDiscoveryResult src)
        {
            return new DiscoveryResultDto
            {
                ApplicationReference = src.Host.Application.ToDto(),
                Instance = src.Host.Instance,
                Broker = src.Host.Broker?.Id.ToString(),
                MachineName = src.MachineName,
                ActionReference = src.ActionReference.ToDto(),
                InputMessageReference = src.InputMessageReference.ToDto(),
                OutputMessageReference = src.OutputMessageReference.ToDto(),
                IsStreaming = src.Action.IsStreaming(),
                Timeout = src.Action.GetTimeout(300000)
            };
        }
        
        /// <summary>
        /// Copies the broker's id as text along with its machine name.
        /// </summary>
        public static BrokerReferenceDto ToDto(this Client.BrokerReference brokerReference)
        {
            return new BrokerReferenceDto
            {
                Id = brokerReference.Id.ToString(),
                MachineName = brokerReference.MachineName
            };
        }

        /// <summary>
        /// The originator goes through MetadataModelMapper to reach its application reference,
        /// while instance and broker are read from it directly; a missing broker leaves Broker
        /// null.
        /// </summary>
        public static InvocationContextDto ToDto(this Client.IInvocationContext context)
        {
            return new InvocationContextDto
            {
                ApplicationReference = MetadataModelMapper.ToMetadataModel(context.Originator).Application.ToDto(),
                Instance = context.Originator.Instance,
                Broker = context.Originator.Broker?.ToDto()
            };
        }
        
        /// <summary>
        /// Joins namespace and name with a dot and copies the version. Assigning FullName runs the
        /// DTO's last-dot split, so namespace "a.b" and name "Orders" give FullName "a.b.Orders",
        /// with Namespace "a.b" and Name "Orders" again; a name that itself holds a dot would split
        /// differently on the way back.
        /// </summary>
        private static T ToDto<T>(this IStrongReference src) where T : StrongReferenceDto, new()
        {
            return new T()
            {
                FullName = $"{src.Namespace}.{src.Name.Name}",
                Version = src.Name.Version
            };
        }
    }
}
