// Stand-in for the Plexus interop client library: ClientOptions and ClientOptionsBuilder.
using System;
using System.Collections.Generic;

namespace Plexus.Interop
{
    public sealed class ClientOptions
    {
        internal ClientOptions(string applicationId, UniqueId applicationInstanceId, string brokerWorkingDir, IMarshallerProvider marshaller, IReadOnlyList<ProvidedServiceDefinition> providedServices)
        {
            ApplicationId = applicationId;
            ApplicationInstanceId = applicationInstanceId;
            BrokerWorkingDir = brokerWorkingDir;
            Marshaller = marshaller;
            ProvidedServices = providedServices;
        }

        public string ApplicationId { get; }
        public UniqueId ApplicationInstanceId { get; }
        public string BrokerWorkingDir { get; }
        public IMarshallerProvider Marshaller { get; }
        public IReadOnlyList<ProvidedServiceDefinition> ProvidedServices { get; }
    }

    public sealed class ClientOptionsBuilder
    {
        private readonly List<ProvidedServiceDefinition> _providedServices = new List<ProvidedServiceDefinition>();
        private string _applicationId;
        private UniqueId _applicationInstanceId = UniqueId.Generate();
        private string _brokerWorkingDir;
        private IMarshallerProvider _marshaller = ProtobufMarshallerProvider.Instance;

        public ClientOptionsBuilder WithApplicationId(string applicationId)
        {
            _applicationId = applicationId;
            return this;
        }

        public ClientOptionsBuilder WithAppInstanceId(UniqueId applicationInstanceId)
        {
            _applicationInstanceId = applicationInstanceId;
            return this;
        }

        /// <summary>Defaults: protobuf marshalling and the broker of the working directory.</summary>
        public ClientOptionsBuilder WithDefaultConfiguration()
        {
            _marshaller = ProtobufMarshallerProvider.Instance;
            _brokerWorkingDir = _brokerWorkingDir ?? Environment.GetEnvironmentVariable("PLEXUS_BROKER_WORKING_DIR") ?? Environment.CurrentDirectory;
            return this;
        }

        public ClientOptionsBuilder WithBrokerWorkingDir(string brokerWorkingDir)
        {
            _brokerWorkingDir = brokerWorkingDir;
            return this;
        }

        public ClientOptionsBuilder WithMarshaller(IMarshallerProvider marshaller)
        {
            _marshaller = marshaller;
            return this;
        }

        public ClientOptionsBuilder WithProvidedService(string serviceId, Func<ProvidedServiceDefinition.Builder, ProvidedServiceDefinition.Builder> setup)
            => WithProvidedService(serviceId, null, setup);

        public ClientOptionsBuilder WithProvidedService(string serviceId, string serviceAlias, Func<ProvidedServiceDefinition.Builder, ProvidedServiceDefinition.Builder> setup)
        {
            _providedServices.Add(setup(new ProvidedServiceDefinition.Builder(serviceId, serviceAlias)).Build());
            return this;
        }

        public ClientOptions Build()
        {
            if (string.IsNullOrEmpty(_applicationId))
            {
                throw new InvalidOperationException("Application id is not set");
            }
            return new ClientOptions(_applicationId, _applicationInstanceId, _brokerWorkingDir, _marshaller, _providedServices.ToArray());
        }
    }
}
