namespace BrariVan
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Void.1")]
    public class VoidMessage1 {
        private VoidMessage1() {
        }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        public static readonly VoidMessage1 Instance = new VoidMessage1();
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            public Builder()
            {
            }
            public VoidMessage1 Build()
            {
                return new VoidMessage1()
                {
                };
            }
        }
    }
}
namespace BrariVan.Synapse
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    public class Broker1Client : BrariVan.Synapse.Client.ClientBase, IBroker1Client, BrariVan.Synapse.Client.ISynapseClient, System.IDisposable
    {
        private readonly BrariVan.Synapse.Client.ISynapseClient _synapseClient;
        public Broker1Client(BrariVan.Synapse.Client.ISynapseClient client) : base(client)
        {
            _synapseClient = client;
        }
        [System.Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static BrariVan.Synapse.Client.IConcreteClientFactory<IBroker1Client, IBroker1ActionHost> Factory
        {
            get
            {
                return new BrariVan.Synapse.Client.ClientBase.ConcreteFactory<IBroker1Client, IBroker1ActionHost>(new BrariVan.Synapse.Client.ApplicationReference("BrariVan.Synapse.Broker.1"), (BrariVan.Synapse.Client.ISynapseClient c) =>
                {
                    return new Broker1Client(c);
                });
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    public sealed class Broker1ClientConfig : BrariVan.Synapse.Client.ClientConfig<IBroker1Client, Broker1ClientConfig>
    {
        public Broker1ClientConfig(IBroker1ActionHost actionHost) : base(actionHost)
        {
        }
        internal Broker1ClientConfig(BrariVan.Synapse.Client.ClientOptions clientOptions) : base(clientOptions)
        {
        }
    }
}
namespace BrariVan.Synapse.Broker
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.Action.1")]
    public class ActionMessage1 {
        private ActionMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("IsStreaming", 1)]
        public bool IsStreaming { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("InputMessageReference", 2)]
        public SynapseReferenceMessage1 InputMessageReference { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("OutputMessageReference", 3)]
        public SynapseReferenceMessage1 OutputMessageReference { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private bool _isStreaming;
            private SynapseReferenceMessage1 _inputMessageReference;
            private SynapseReferenceMessage1 _outputMessageReference;
            public Builder()
            {
            }
            public ActionMessage1 Build()
            {
                return new ActionMessage1()
                {
                    Details = _details,
                    IsStreaming = _isStreaming,
                    InputMessageReference = _inputMessageReference,
                    OutputMessageReference = _outputMessageReference,
                };
            }
            public Builder SetDetails(ElementDetailsMessage1 value)
            {
                _details = value;
                return this;
            }
            public Builder SetIsStreaming(bool value)
            {
                _isStreaming = value;
                return this;
            }
            public Builder SetInputMessageReference(SynapseReferenceMessage1 value)
            {
                _inputMessageReference = value;
                return this;
            }
            public Builder SetOutputMessageReference(SynapseReferenceMessage1 value)
            {
                _outputMessageReference = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.ElementDetails.1")]
    public class ElementDetailsMessage1 {
        private ElementDetailsMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("FullName", 0)]
        public SynapseReferenceMessage1 FullName { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Description", 1)]
        public string Description { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _fullName;
            private string _description;
            public Builder()
            {
            }
            public ElementDetailsMessage1 Build()
            {
                return new ElementDetailsMessage1()
                {
                    FullName = _fullName,
                    Description = _description,
                };
            }
            public Builder SetFullName(SynapseReferenceMessage1 value)
            {
                _fullName = value;
                return this;
            }
            public Builder SetDescription(string value)
            {
                _description = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.EnumerationEntry.1")]
    public class EnumerationEntryMessage1 {
        private EnumerationEntryMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public string Name { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 1)]
        public int Value { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private string _name;
            private int _value;
            public Builder()
            {
            }
            public EnumerationEntryMessage1 Build()
            {
                return new EnumerationEntryMessage1()
                {
                    Name = _name,
                    Value = _value,
                };
            }
            public Builder SetName(string value)
            {
                _name = value;
                return this;
            }
            public Builder SetValue(int value)
            {
                _value = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.Enumeration.1")]
    public class EnumerationMessage1 {
        private EnumerationMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("PossibleValues", 1)]
        public System.Collections.Generic.IEnumerable<EnumerationEntryMessage1> PossibleValues { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private System.Collections.Generic.IEnumerable<EnumerationEntryMessage1> _possibleValues;
            public Builder()
            {
                _possibleValues = new EnumerationEntryMessage1[0];
            }
            public EnumerationMessage1 Build()
            {
                return new EnumerationMessage1()
                {
                    Details = _details,
                    PossibleValues = _possibleValues,
                };
            }
            public Builder SetDetails(ElementDetailsMessage1 value)
            {
                _details = value;
                return this;
            }
            public Builder SetPossibleValues(System.Collections.Generic.IEnumerable<EnumerationEntryMessage1> value)
            {
                _possibleValues = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    public enum Type1
    {
        BlobField = 1,
        BooleanField = 2,
        ByteField = 3,
        CollectionField = 4,
        DateTimeField = 5,
        DoubleField = 6,
        EnumField = 7,
        IntegerField = 8,
        LongField = 9,
        MessageField = 10,
        StringField = 11,
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.Field.1")]
    public class FieldMessage1 {
        private FieldMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Type", 1)]
        public Type1 Type { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("HasDefaultValue", 2)]
        public bool HasDefaultValue { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("DefaultValue", 3)]
        public string DefaultValue { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("MessageReference", 4)]
        public SynapseReferenceMessage1 MessageReference { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("EnumerationReference", 5)]
        public SynapseReferenceMessage1 EnumerationReference { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("IsCollection", 6)]
        public bool IsCollection { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private Type1 _type;
            private bool _hasDefaultValue;
            private string _defaultValue;
            private SynapseReferenceMessage1 _messageReference;
            private SynapseReferenceMessage1 _enumerationReference;
            private bool _isCollection;
            public Builder()
            {
            }
            public FieldMessage1 Build()
            {
                return new FieldMessage1()
                {
                    Details = _details,
                    Type = _type,
                    HasDefaultValue = _hasDefaultValue,
                    DefaultValue = _defaultValue,
                    MessageReference = _messageReference,
                    EnumerationReference = _enumerationReference,
                    IsCollection = _isCollection,
                };
            }
            public Builder SetDetails(ElementDetailsMessage1 value)
            {
                _details = value;
                return this;
            }
            public Builder SetType(Type1 value)
            {
                _type = value;
                return this;
            }
            public Builder SetHasDefaultValue(bool value)
            {
                _hasDefaultValue = value;
                return this;
            }
            public Builder SetDefaultValue(string value)
            {
                _defaultValue = value;
                return this;
            }
            public Builder SetMessageReference(SynapseReferenceMessage1 value)
            {
                _messageReference = value;
                return this;
            }
            public Builder SetEnumerationReference(SynapseReferenceMessage1 value)
            {
                _enumerationReference = value;
                return this;
            }
            public Builder SetIsCollection(bool value)
            {
                _isCollection = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.ImportedService.1")]
    public class ImportedServiceMessage1 {
        private ImportedServiceMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public SynapseReferenceMessage1 Name { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("ImportedActions", 1)]
        public System.Collections.Generic.IEnumerable<SynapseReferenceMessage1> ImportedActions { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _name;
            private System.Collections.Generic.IEnumerable<SynapseReferenceMessage1> _importedActions;
            public Builder()
            {
                _importedActions = new SynapseReferenceMessage1[0];
            }
            public ImportedServiceMessage1 Build()
            {
                return new ImportedServiceMessage1()
                {
                    Name = _name,
                    ImportedActions = _importedActions,
                };
            }
            public Builder SetName(SynapseReferenceMessage1 value)
            {
                _name = value;
                return this;
            }
            public Builder SetImportedActions(System.Collections.Generic.IEnumerable<SynapseReferenceMessage1> value)
            {
                _importedActions = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.Message.1")]
    public class MessageMessage1 {
        private MessageMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Fields", 1)]
        public System.Collections.Generic.IEnumerable<FieldMessage1> Fields { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private System.Collections.Generic.IEnumerable<FieldMessage1> _fields;
            public Builder()
            {
                _fields = new FieldMessage1[0];
            }
            public MessageMessage1 Build()
            {
                return new MessageMessage1()
                {
                    Details = _details,
                    Fields = _fields,
                };
            }
            public Builder SetDetails(ElementDetailsMessage1 value)
            {
                _details = value;
                return this;
            }
            public Builder SetFields(System.Collections.Generic.IEnumerable<FieldMessage1> value)
            {
                _fields = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.Service.1")]
    public class ServiceMessage1 {
        private ServiceMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public SynapseReferenceMessage1 Name { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("ImportedActions", 1)]
        public System.Collections.Generic.IEnumerable<ImportedServiceMessage1> ImportedActions { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("ExportedActions", 2)]
        public System.Collections.Generic.IEnumerable<ActionMessage1> ExportedActions { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _name;
            private System.Collections.Generic.IEnumerable<ImportedServiceMessage1> _importedActions;
            private System.Collections.Generic.IEnumerable<ActionMessage1> _exportedActions;
            public Builder()
            {
                _importedActions = new ImportedServiceMessage1[0];
                _exportedActions = new ActionMessage1[0];
            }
            public ServiceMessage1 Build()
            {
                return new ServiceMessage1()
                {
                    Name = _name,
                    ImportedActions = _importedActions,
                    ExportedActions = _exportedActions,
                };
            }
            public Builder SetName(SynapseReferenceMessage1 value)
            {
                _name = value;
                return this;
            }
            public Builder SetImportedActions(System.Collections.Generic.IEnumerable<ImportedServiceMessage1> value)
            {
                _importedActions = value;
                return this;
            }
            public Builder SetExportedActions(System.Collections.Generic.IEnumerable<ActionMessage1> value)
            {
                _exportedActions = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.SynapseMetadata.1")]
    public class SynapseMetadataMessage1 {
        private SynapseMetadataMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Messages", 0)]
        public System.Collections.Generic.IEnumerable<MessageMessage1> Messages { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Services", 1)]
        public System.Collections.Generic.IEnumerable<ServiceMessage1> Services { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Enumerations", 2)]
        public System.Collections.Generic.IEnumerable<EnumerationMessage1> Enumerations { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private System.Collections.Generic.IEnumerable<MessageMessage1> _messages;
            private System.Collections.Generic.IEnumerable<ServiceMessage1> _services;
            private System.Collections.Generic.IEnumerable<EnumerationMessage1> _enumerations;
            public Builder()
            {
                _messages = new MessageMessage1[0];
                _services = new ServiceMessage1[0];
                _enumerations = new EnumerationMessage1[0];
            }
            public SynapseMetadataMessage1 Build()
            {
                return new SynapseMetadataMessage1()
                {
                    Messages = _messages,
                    Services = _services,
                    Enumerations = _enumerations,
                };
            }
            public Builder SetMessages(System.Collections.Generic.IEnumerable<MessageMessage1> value)
            {
                _messages = value;
                return this;
            }
            public Builder SetServices(System.Collections.Generic.IEnumerable<ServiceMessage1> value)
            {
                _services = value;
                return this;
            }
            public Builder SetEnumerations(System.Collections.Generic.IEnumerable<EnumerationMessage1> value)
            {
                _enumerations = value;
                return this;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.Broker.SynapseReference.1")]
    public class SynapseReferenceMessage1 {
        private SynapseReferenceMessage1() {
        }
        [BrariVan.Synapse.Client.MessageFieldAttribute("FullName", 0)]
        public string FullName { get; private set; }
        [BrariVan.Synapse.Client.MessageFieldAttribute("Version", 1)]
        public int Version { get; private set; }
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private string _fullName;
            private int _version;
            public Builder()
            {
            }
            public SynapseReferenceMessage1 Build()
            {
                return new SynapseReferenceMessage1()
                {
                    FullName = _fullName,
                    Version = _version,
                };
            }
            public Builder SetFullName(string value)
            {
                _fullName = value;
                return this;
            }
            public Builder SetVersion(int value)
            {
                _version = value;
                return this;
            }
        }
    }
}
namespace BrariVan.Synapse
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    public interface IBroker1ActionHost {
        [BrariVan.Synapse.Client.ActionAttribute("BrariVan.Synapse.Broker.MetadataStream.1")]
        System.IObservable<Broker.SynapseMetadataMessage1> MetadataStream1(VoidMessage1 message, BrariVan.Synapse.Client.IInvocationContext invocationContext);
    }
}
