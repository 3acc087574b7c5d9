namespace BrariVan.Toolbar
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.RunApplicationParams.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class RunApplicationParamsMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private RunApplicationParamsMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationId", 0)]
        public string ApplicationId
        {
            get;
            private set;
        }

        public static RunApplicationParamsMessage1.Builder NewBuilder()
        {
            return new RunApplicationParamsMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationId;

            public Builder()
            {
                _applicationId = "Any";
            }

            public RunApplicationParamsMessage1 Build()
            {
                return new RunApplicationParamsMessage1
                    {
                        ApplicationId=_applicationId
                    };
            }

            public RunApplicationParamsMessage1.Builder SetApplicationId(string value)
            {
                _applicationId = value;
                return this;
            }

        }


    }
}
namespace BrariVan
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Void.1")]
    public class VoidMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private VoidMessage1()
        {
        }

        // Single instance of the message class
        public static readonly VoidMessage1 Instance = new VoidMessage1 ();

        public static VoidMessage1.Builder NewBuilder()
        {
            return new VoidMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            public Builder()
            {
            }

            public VoidMessage1 Build()
            {
                var message = new VoidMessage1
                    {
                    };
                return message;
            }

        }


    }
}
namespace BrariVan.Toolbar
{
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchRequest.1")]
    public class ApplicationLaunchRequestMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private ApplicationLaunchRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationKey", 0)]
        public string ApplicationKey
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLocationName", 1)]
        public string ApplicationLocationName
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationParameters", 2)]
        public string ApplicationParameters
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLaunchMode", 3)]
        public ApplicationLaunchMode1 ApplicationLaunchMode
        {
            get;
            private set;
        }

        public static ApplicationLaunchRequestMessage1.Builder NewBuilder()
        {
            return new ApplicationLaunchRequestMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationKey;
            private string _applicationLocationName;
            private string _applicationParameters;
            private ApplicationLaunchMode1 _applicationLaunchMode;

            public Builder()
            {
                _applicationLocationName = "";
                _applicationParameters = "";
            }

            public ApplicationLaunchRequestMessage1 Build()
            {
                return new ApplicationLaunchRequestMessage1
                    {
                        ApplicationKey=_applicationKey, 
                        ApplicationLocationName=_applicationLocationName, 
                        ApplicationParameters=_applicationParameters, 
                        ApplicationLaunchMode=_applicationLaunchMode
                    };
            }

            public ApplicationLaunchRequestMessage1.Builder SetApplicationKey(string value)
            {
                _applicationKey = value;
                return this;
            }

            public ApplicationLaunchRequestMessage1.Builder SetApplicationLocationName(string value)
            {
                _applicationLocationName = value;
                return this;
            }

            public ApplicationLaunchRequestMessage1.Builder SetApplicationParameters(string value)
            {
                _applicationParameters = value;
                return this;
            }

            public ApplicationLaunchRequestMessage1.Builder SetApplicationLaunchMode(ApplicationLaunchMode1 value)
            {
                _applicationLaunchMode = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchResponse.1")]
    public class ApplicationLaunchResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private ApplicationLaunchResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 0)]
        public string ApplicationInstanceId
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsNewInstanceLaunched", 1)]
        public bool IsNewInstanceLaunched
        {
            get;
            private set;
        }

        public static ApplicationLaunchResponseMessage1.Builder NewBuilder()
        {
            return new ApplicationLaunchResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationInstanceId;
            private bool _isNewInstanceLaunched;

            public Builder()
            {
                _isNewInstanceLaunched = true;
            }

            public ApplicationLaunchResponseMessage1 Build()
            {
                return new ApplicationLaunchResponseMessage1
                    {
                        ApplicationInstanceId=_applicationInstanceId, 
                        IsNewInstanceLaunched=_isNewInstanceLaunched
                    };
            }

            public ApplicationLaunchResponseMessage1.Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }

            public ApplicationLaunchResponseMessage1.Builder SetIsNewInstanceLaunched(bool value)
            {
                _isNewInstanceLaunched = value;
                return this;
            }

        }


    }
}
namespace BrariVan.Toolbar
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchRequest.2")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class ApplicationLaunchRequestMessage2
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private ApplicationLaunchRequestMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationKey", 0)]
        public string ApplicationKey
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLocationName", 1)]
        public string ApplicationLocationName
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationParameters", 2)]
        public string ApplicationParameters
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLaunchMode", 3)]
        public ApplicationLaunchMode1 ApplicationLaunchMode
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("EnvironmentVariables", 4)]       
        public System.Collections.Generic.IEnumerable<BrariVan.Toolbar.ApplicationEnvironmentVariableMessage1> EnvironmentVariables
        {
            get;
            private set;
        }

        public static ApplicationLaunchRequestMessage2.Builder NewBuilder()
        {
            return new ApplicationLaunchRequestMessage2.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationKey;
            private string _applicationLocationName;
            private string _applicationParameters;
            private ApplicationLaunchMode1 _applicationLaunchMode;
            private System.Collections.Generic.IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

            public Builder()
            {
                _applicationLocationName = "";
                _applicationParameters = "";
                _environmentVariables = new ApplicationEnvironmentVariableMessage1[0];
            }

            public ApplicationLaunchRequestMessage2 Build()
            {
                return new ApplicationLaunchRequestMessage2
                    {
                        ApplicationKey=_applicationKey, 
                        ApplicationLocationName=_applicationLocationName, 
                        ApplicationParameters=_applicationParameters, 
                        ApplicationLaunchMode=_applicationLaunchMode, 
                        EnvironmentVariables=_environmentVariables
                    };
            }

            public ApplicationLaunchRequestMessage2.Builder SetApplicationKey(string value)
            {
                _applicationKey = value;
                return this;
            }

            public ApplicationLaunchRequestMessage2.Builder SetApplicationLocationName(string value)
            {
                _applicationLocationName = value;
                return this;
            }

            public ApplicationLaunchRequestMessage2.Builder SetApplicationParameters(string value)
            {
                _applicationParameters = value;
                return this;
            }

            public ApplicationLaunchRequestMessage2.Builder SetApplicationLaunchMode(ApplicationLaunchMode1 value)
            {
                _applicationLaunchMode = value;
                return this;
            }

            public ApplicationLaunchRequestMessage2.Builder SetEnvironmentVariables(System.Collections.Generic.IEnumerable<ApplicationEnvironmentVariableMessage1> value)
            {
                _environmentVariables = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationEnvironmentVariable.1")]
    public class ApplicationEnvironmentVariableMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private ApplicationEnvironmentVariableMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public string Name
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 1)]
        public string Value
        {
            get;
            private set;
        }

        public static ApplicationEnvironmentVariableMessage1.Builder NewBuilder()
        {
            return new ApplicationEnvironmentVariableMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _name;
            private string _value;

            public Builder()
            {
            }

            public ApplicationEnvironmentVariableMessage1 Build()
            {
                return new ApplicationEnvironmentVariableMessage1
                    {
                        Name=_name, 
                        Value=_value
                    };
            }

            public ApplicationEnvironmentVariableMessage1.Builder SetName(string value)
            {
                _name = value;
                return this;
            }

            public ApplicationEnvironmentVariableMessage1.Builder SetValue(string value)
            {
                _value = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchResponse.2")]
    public class ApplicationLaunchResponseMessage2
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private ApplicationLaunchResponseMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 0)]
        public string ApplicationInstanceId
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsNewInstanceLaunched", 1)]
        public bool IsNewInstanceLaunched
        {
            get;
            private set;
        }

        /// <summary>
        /// returns variables that will TRULY be set in the application environment!
        /// </summary>
        [BrariVan.Synapse.Client.MessageFieldAttribute("EnvironmentVariables", 2)]       
        public System.Collections.Generic.IEnumerable<BrariVan.Toolbar.ApplicationEnvironmentVariableMessage1> EnvironmentVariables
        {
            get;
            private set;
        }

        public static ApplicationLaunchResponseMessage2.Builder NewBuilder()
        {
            return new ApplicationLaunchResponseMessage2.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationInstanceId;
            private bool _isNewInstanceLaunched;
            private System.Collections.Generic.IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

            public Builder()
            {
                _isNewInstanceLaunched = true;
                _environmentVariables = new ApplicationEnvironmentVariableMessage1[0];
            }

            public ApplicationLaunchResponseMessage2 Build()
            {
                return new ApplicationLaunchResponseMessage2
                    {
                        ApplicationInstanceId=_applicationInstanceId, 
                        IsNewInstanceLaunched=_isNewInstanceLaunched, 
                        EnvironmentVariables=_environmentVariables
                    };
            }

            public ApplicationLaunchResponseMessage2.Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }

            public ApplicationLaunchResponseMessage2.Builder SetIsNewInstanceLaunched(bool value)
            {
                _isNewInstanceLaunched = value;
                return this;
            }

            public ApplicationLaunchResponseMessage2.Builder SetEnvironmentVariables(System.Collections.Generic.IEnumerable<ApplicationEnvironmentVariableMessage1> value)
            {
                _environmentVariables = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.GetApplicationStateResponse.1")]
    public class GetApplicationStateResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private GetApplicationStateResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsApplicationAvailable", 0)]
        public bool IsApplicationAvailable
        {
            get;
            private set;
        }

        public static GetApplicationStateResponseMessage1.Builder NewBuilder()
        {
            return new GetApplicationStateResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private bool _isApplicationAvailable;

            public Builder()
            {
            }

            public GetApplicationStateResponseMessage1 Build()
            {
                return new GetApplicationStateResponseMessage1
                    {
                        IsApplicationAvailable=_isApplicationAvailable
                    };
            }

            public GetApplicationStateResponseMessage1.Builder SetIsApplicationAvailable(bool value)
            {
                _isApplicationAvailable = value;
                return this;
            }

        }


    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.IsApplicationRunningRequest.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class IsApplicationRunningRequestMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private IsApplicationRunningRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationKey", 0)]
        public string ApplicationKey
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 1)]
        public string ApplicationInstanceId
        {
            get;
            private set;
        }

        public static IsApplicationRunningRequestMessage1.Builder NewBuilder()
        {
            return new IsApplicationRunningRequestMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationKey;
            private string _applicationInstanceId;

            public Builder()
            {
                _applicationInstanceId = "";
            }

            public IsApplicationRunningRequestMessage1 Build()
            {
                return new IsApplicationRunningRequestMessage1
                    {
                        ApplicationKey=_applicationKey, 
                        ApplicationInstanceId=_applicationInstanceId
                    };
            }

            public IsApplicationRunningRequestMessage1.Builder SetApplicationKey(string value)
            {
                _applicationKey = value;
                return this;
            }

            public IsApplicationRunningRequestMessage1.Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }

        }


    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.IsApplicationRunningResponse.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class IsApplicationRunningResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private IsApplicationRunningResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsApplicationRunning", 0)]
        public bool IsApplicationRunning
        {
            get;
            private set;
        }

        public static IsApplicationRunningResponseMessage1.Builder NewBuilder()
        {
            return new IsApplicationRunningResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private bool _isApplicationRunning;

            public Builder()
            {
            }

            public IsApplicationRunningResponseMessage1 Build()
            {
                return new IsApplicationRunningResponseMessage1
                    {
                        IsApplicationRunning=_isApplicationRunning
                    };
            }

            public IsApplicationRunningResponseMessage1.Builder SetIsApplicationRunning(bool value)
            {
                _isApplicationRunning = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.GetAvailableApplicationsResponse.1")]
    public class GetAvailableApplicationsResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private GetAvailableApplicationsResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Applications", 0)]       
        public System.Collections.Generic.IEnumerable<string> Applications
        {
            get;
            private set;
        }

        public static GetAvailableApplicationsResponseMessage1.Builder NewBuilder()
        {
            return new GetAvailableApplicationsResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private System.Collections.Generic.IEnumerable<string> _applications;

            public Builder()
            {
                _applications = new string[0];
            }

            public GetAvailableApplicationsResponseMessage1 Build()
            {
                return new GetAvailableApplicationsResponseMessage1
                    {
                        Applications=_applications
                    };
            }

            public GetAvailableApplicationsResponseMessage1.Builder SetApplications(System.Collections.Generic.IEnumerable<string> value)
            {
                _applications = value;
                return this;
            }

        }


    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.GetIntentsMetadataResponse.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class GetIntentsMetadataResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private GetIntentsMetadataResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Applications", 0)]       
        public System.Collections.Generic.IEnumerable<BrariVan.Toolbar.IntentsMetadataMessage1> Applications
        {
            get;
            private set;
        }

        public static GetIntentsMetadataResponseMessage1.Builder NewBuilder()
        {
            return new GetIntentsMetadataResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private System.Collections.Generic.IEnumerable<IntentsMetadataMessage1> _applications;

            public Builder()
            {
                _applications = new IntentsMetadataMessage1[0];
            }

            public GetIntentsMetadataResponseMessage1 Build()
            {
                return new GetIntentsMetadataResponseMessage1
                    {
                        Applications=_applications
                    };
            }

            public GetIntentsMetadataResponseMessage1.Builder SetApplications(System.Collections.Generic.IEnumerable<IntentsMetadataMessage1> value)
            {
                _applications = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.IntentsMetadata.1")]
    public class IntentsMetadataMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private IntentsMetadataMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public string Name
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("MetadataXml", 1)]
        public string MetadataXml
        {
            get;
            private set;
        }

        public static IntentsMetadataMessage1.Builder NewBuilder()
        {
            return new IntentsMetadataMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _name;
            private string _metadataXml;

            public Builder()
            {
                _name = "";
                _metadataXml = "";
            }

            public IntentsMetadataMessage1 Build()
            {
                return new IntentsMetadataMessage1
                    {
                        Name=_name, 
                        MetadataXml=_metadataXml
                    };
            }

            public IntentsMetadataMessage1.Builder SetName(string value)
            {
                _name = value;
                return this;
            }

            public IntentsMetadataMessage1.Builder SetMetadataXml(string value)
            {
                _metadataXml = value;
                return this;
            }

        }


    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.MisEvent.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class MisEventMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private MisEventMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationName", 0)]
        public string ApplicationName
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("EventType", 1)]
        public string EventType
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Properties", 2)]       
        public System.Collections.Generic.IEnumerable<BrariVan.Toolbar.MisPairMessage1> Properties
        {
            get;
            private set;
        }

        public static MisEventMessage1.Builder NewBuilder()
        {
            return new MisEventMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationName;
            private string _eventType;
            private System.Collections.Generic.IEnumerable<MisPairMessage1> _properties;

            public Builder()
            {
                _properties = new MisPairMessage1[0];
            }

            public MisEventMessage1 Build()
            {
                return new MisEventMessage1
                    {
                        ApplicationName=_applicationName, 
                        EventType=_eventType, 
                        Properties=_properties
                    };
            }

            public MisEventMessage1.Builder SetApplicationName(string value)
            {
                _applicationName = value;
                return this;
            }

            public MisEventMessage1.Builder SetEventType(string value)
            {
                _eventType = value;
                return this;
            }

            public MisEventMessage1.Builder SetProperties(System.Collections.Generic.IEnumerable<MisPairMessage1> value)
            {
                _properties = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.MisPair.1")]
    public class MisPairMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private MisPairMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
        public string Key
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 1)]
        public string Value
        {
            get;
            private set;
        }

        public static MisPairMessage1.Builder NewBuilder()
        {
            return new MisPairMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _key;
            private string _value;

            public Builder()
            {
            }

            public MisPairMessage1 Build()
            {
                return new MisPairMessage1
                    {
                        Key=_key, 
                        Value=_value
                    };
            }

            public MisPairMessage1.Builder SetKey(string value)
            {
                _key = value;
                return this;
            }

            public MisPairMessage1.Builder SetValue(string value)
            {
                _value = value;
                return this;
            }

        }


    }
}
namespace BrariVan.Synapse
{
    /// <summary>
    /// Contains inner message which should be sent to broker/machine identified by receiverBrokerId
    /// </summary>
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Synapse.MultiMachineMessage.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class MultiMachineMessageMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private MultiMachineMessageMessage1()
        {
        }

        /// <summary>
        /// Identifier (UUID4) of broker sending this message (so that it can filter broker back)
        /// </summary>
        [BrariVan.Synapse.Client.MessageFieldAttribute("CurrentBrokerId", 0)]
        public string CurrentBrokerId
        {
            get;
            private set;
        }

        /// <summary>
        /// Identifier (UUID4) of the broker/machine to send this message to; If is empty (""), message should be serialized to all brokers
        /// </summary>
        [BrariVan.Synapse.Client.MessageFieldAttribute("RemoteBrokerId", 1)]
        public string RemoteBrokerId
        {
            get;
            private set;
        }

        /// <summary>
        /// An inner message (topic+payload), serialized into Data field
        /// </summary>
        [BrariVan.Synapse.Client.MessageFieldAttribute("Data", 2)]
        public byte[] Data
        {
            get;
            private set;
        }

        public static MultiMachineMessageMessage1.Builder NewBuilder()
        {
            return new MultiMachineMessageMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _currentBrokerId;
            private string _remoteBrokerId;
            private byte[] _data;

            public Builder()
            {
                _remoteBrokerId = "";
                _data = new byte[0];
            }

            public MultiMachineMessageMessage1 Build()
            {
                return new MultiMachineMessageMessage1
                    {
                        CurrentBrokerId=_currentBrokerId, 
                        RemoteBrokerId=_remoteBrokerId, 
                        Data=_data
                    };
            }

            public MultiMachineMessageMessage1.Builder SetCurrentBrokerId(string value)
            {
                _currentBrokerId = value;
                return this;
            }

            public MultiMachineMessageMessage1.Builder SetRemoteBrokerId(string value)
            {
                _remoteBrokerId = value;
                return this;
            }

            public MultiMachineMessageMessage1.Builder SetData(byte[] value)
            {
                _data = value;
                return this;
            }

        }


    }
} //namespace BrariVan.Synapse
namespace BrariVan
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Bool.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class BoolMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private BoolMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 0)]
        public bool Value
        {
            get;
            private set;
        }

        public static BoolMessage1.Builder NewBuilder()
        {
            return new BoolMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private bool _value;

            public Builder()
            {
            }

            public BoolMessage1 Build()
            {
                return new BoolMessage1
                    {
                        Value=_value
                    };
            }

            public BoolMessage1.Builder SetValue(bool value)
            {
                _value = value;
                return this;
            }

        }


    }
}
namespace BrariVan.Toolbar
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.SavePreferencesRequest.1")]
    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class SavePreferencesRequestMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private SavePreferencesRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
        public string Key
        {
            get;
            private set;
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Data", 1)]
        public string Data
        {
            get;
            private set;
        }

        public static SavePreferencesRequestMessage1.Builder NewBuilder()
        {
            return new SavePreferencesRequestMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _key;
            private string _data;

            public Builder()
            {
                _data = "";
            }

            public SavePreferencesRequestMessage1 Build()
            {
                return new SavePreferencesRequestMessage1
                    {
                        Key=_key, 
                        Data=_data
                    };
            }

            public SavePreferencesRequestMessage1.Builder SetKey(string value)
            {
                _key = value;
                return this;
            }

            public SavePreferencesRequestMessage1.Builder SetData(string value)
            {
                _data = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.LoadPreferencesRequest.1")]
    public class LoadPreferencesRequestMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private LoadPreferencesRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
        public string Key
        {
            get;
            private set;
        }

        public static LoadPreferencesRequestMessage1.Builder NewBuilder()
        {
            return new LoadPreferencesRequestMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _key;

            public Builder()
            {
            }

            public LoadPreferencesRequestMessage1 Build()
            {
                return new LoadPreferencesRequestMessage1
                    {
                        Key=_key
                    };
            }

            public LoadPreferencesRequestMessage1.Builder SetKey(string value)
            {
                _key = value;
                return this;
            }

        }


    }

    [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.LoadPreferencesResponse.1")]
    public class LoadPreferencesResponseMessage1
    {
        // Private default ctor to prevent initialization except from the NewBuilder() method
        private LoadPreferencesResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Data", 0)]
        public string Data
        {
            get;
            private set;
        }

        public static LoadPreferencesResponseMessage1.Builder NewBuilder()
        {
            return new LoadPreferencesResponseMessage1.Builder();
        }

        [System.CodeDom.Compiler.GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _data;

            public Builder()
            {
                _data = "";
            }

            public LoadPreferencesResponseMessage1 Build()
            {
                return new LoadPreferencesResponseMessage1
                    {
                        Data=_data
                    };
            }

            public LoadPreferencesResponseMessage1.Builder SetData(string value)
            {
                _data = value;
                return this;
            }

        }


    }
} // namespace BrariVan.Toolbar
