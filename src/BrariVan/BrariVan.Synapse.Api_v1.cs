using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using BrariVan.Synapse.Client;
using Object = System.Object;
using TaskObj = System.Threading.Tasks.Task;
using ExceptionDispatchInfo = System.Runtime.ExceptionServices.ExceptionDispatchInfo;


// ReSharper disable InconsistentNaming

namespace BrariVan
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(BlobMessage1.WireType)]
	public class BlobMessage1
	{
		const string WireType = "BrariVan.Blob.1";

		private BlobMessage1()
		{ }

		[MessageField("Data", 0)]
		public byte[] Data { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private byte[] _data;

			public Builder()
			{
				_data = new byte[0];
			}

			public BlobMessage1 Build()
			{
				return new BlobMessage1
				       {
					       	Data = _data,
					       };
			}

			public Builder SetData(byte[] value)
			{
				_data = value;
				return this;
			}
		}
	}
}

namespace BrariVan.Synapse
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(ApplicationMapMessage1.WireType)]
	public class ApplicationMapMessage1
	{
		const string WireType = "BrariVan.Synapse.ApplicationMap.1";

		private ApplicationMapMessage1()
		{ }

		[MessageField("Items", 0)]
		public IEnumerable<ApplicationMapItemMessage1> Items { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private IEnumerable<ApplicationMapItemMessage1> _items;

			public Builder()
			{
				_items = new ApplicationMapItemMessage1[0];
			}

			public ApplicationMapMessage1 Build()
			{
				return new ApplicationMapMessage1
				       {
					       	Items = _items,
					       };
			}

			public Builder SetItems(IEnumerable<ApplicationMapItemMessage1> value)
			{
				_items = value;
				return this;
			}
		}
	}

	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(ApplicationMapItemMessage1.WireType)]
	public class ApplicationMapItemMessage1
	{
		const string WireType = "BrariVan.Synapse.ApplicationMapItem.1";

		private ApplicationMapItemMessage1()
		{ }

		[MessageField("SynapseComponentId", 0)]
		public string SynapseComponentId { get; private set; }

		[MessageField("ApplicationKey", 1)]
		public string ApplicationKey { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _synapseComponentId;
			private string _applicationKey;

			public Builder()
			{
				_applicationKey = "";
			}

			public ApplicationMapItemMessage1 Build()
			{
				return new ApplicationMapItemMessage1
				       {
					       	SynapseComponentId = _synapseComponentId,
					       	ApplicationKey = _applicationKey,
					       };
			}

			public Builder SetSynapseComponentId(string value)
			{
				_synapseComponentId = value;
				return this;
			}

			public Builder SetApplicationKey(string value)
			{
				_applicationKey = value;
				return this;
			}
		}
	}

	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(EventMessage1.WireType)]
	public class EventMessage1
	{
		const string WireType = "BrariVan.Synapse.Event.1";

		private EventMessage1()
		{ }

		[MessageField("Type", 0)]
		public EventType1 Type { get; private set; }

		[MessageField("AppConnected", 1)]
		public AppConnectedEventMessage1 AppConnected { get; private set; }

		[MessageField("AppDisconnected", 2)]
		public AppDisconnectedEventMessage1 AppDisconnected { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private EventType1 _type;
			private AppConnectedEventMessage1 _appConnected;
			private AppDisconnectedEventMessage1 _appDisconnected;

			public Builder()
			{ }

			public EventMessage1 Build()
			{
				return new EventMessage1
				       {
					       	Type = _type,
					       	AppConnected = _appConnected,
					       	AppDisconnected = _appDisconnected,
					       };
			}

			public Builder SetType(EventType1 value)
			{
				_type = value;
				return this;
			}

			public Builder SetAppConnected(AppConnectedEventMessage1 value)
			{
				_appConnected = value;
				return this;
			}

			public Builder SetAppDisconnected(AppDisconnectedEventMessage1 value)
			{
				_appDisconnected = value;
				return this;
			}
		}
	}

	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(AppConnectedEventMessage1.WireType)]
	public class AppConnectedEventMessage1
	{
		const string WireType = "BrariVan.Synapse.AppConnectedEvent.1";

		private AppConnectedEventMessage1()
		{ }

		[MessageField("Connection", 0)]
		public AppConnectionDescriptorMessage1 Connection { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private AppConnectionDescriptorMessage1 _connection;

			public Builder()
			{ }

			public AppConnectedEventMessage1 Build()
			{
				return new AppConnectedEventMessage1
				       {
					       	Connection = _connection,
					       };
			}

			public Builder SetConnection(AppConnectionDescriptorMessage1 value)
			{
				_connection = value;
				return this;
			}
		}
	}

	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(AppConnectionDescriptorMessage1.WireType)]
	public class AppConnectionDescriptorMessage1
	{
		const string WireType = "BrariVan.Synapse.AppConnectionDescriptor.1";

		private AppConnectionDescriptorMessage1()
		{ }

		[MessageField("ApplicationId", 0)]
		public string ApplicationId { get; private set; }

		[MessageField("ApplicationInstanceId", 1)]
		public string ApplicationInstanceId { get; private set; }

		[MessageField("ConnectionId", 2)]
		public int ConnectionId { get; private set; }

		[MessageField("BrokerId", 3)]
		public string BrokerId { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationId;
			private string _applicationInstanceId;
			private int _connectionId;
			private string _brokerId;

			public Builder()
			{ }

			public AppConnectionDescriptorMessage1 Build()
			{
				return new AppConnectionDescriptorMessage1
				       {
					       	ApplicationId = _applicationId,
					       	ApplicationInstanceId = _applicationInstanceId,
					       	ConnectionId = _connectionId,
					       	BrokerId = _brokerId,
					       };
			}

			public Builder SetApplicationId(string value)
			{
				_applicationId = value;
				return this;
			}

			public Builder SetApplicationInstanceId(string value)
			{
				_applicationInstanceId = value;
				return this;
			}

			public Builder SetConnectionId(int value)
			{
				_connectionId = value;
				return this;
			}

			public Builder SetBrokerId(string value)
			{
				_brokerId = value;
				return this;
			}
		}
	}

	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message(AppDisconnectedEventMessage1.WireType)]
	public class AppDisconnectedEventMessage1
	{
		const string WireType = "BrariVan.Synapse.AppDisconnectedEvent.1";

		private AppDisconnectedEventMessage1()
		{ }

		[MessageField("Connection", 0)]
		public AppConnectionDescriptorMessage1 Connection { get; private set; }

		public static Builder NewBuilder()
		{
			return new Builder();
		}

		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private AppConnectionDescriptorMessage1 _connection;

			public Builder()
			{ }

			public AppDisconnectedEventMessage1 Build()
			{
				return new AppDisconnectedEventMessage1
				       {
					       	Connection = _connection,
					       };
			}

			public Builder SetConnection(AppConnectionDescriptorMessage1 value)
			{
				_connection = value;
				return this;
			}
		}
	}
}
namespace BrariVan.Synapse
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public sealed class Host1ClientConfig : ClientConfig<IHost1Client, Host1ClientConfig>
	{
		public Host1ClientConfig(IHost1ActionHost actionHost) : base (actionHost)
		{}

	  	internal Host1ClientConfig(ClientOptions clientOptions) : base (clientOptions)
		{}
	}
}
