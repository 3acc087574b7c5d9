using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchRequest.2")]
    public class ApplicationLaunchRequestMessage2
    {
        private ApplicationLaunchRequestMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationKey", 0)]
        public string ApplicationKey { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLocationName", 1)]
        public string ApplicationLocationName { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationParameters", 2)]
        public string ApplicationParameters { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationLaunchMode", 3)]
        public ApplicationLaunchMode1 ApplicationLaunchMode { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("EnvironmentVariables", 4)]
        public IEnumerable<ApplicationEnvironmentVariableMessage1> EnvironmentVariables { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationKey;
            private string _applicationLocationName;
            private string _applicationParameters;
            private ApplicationLaunchMode1 _applicationLaunchMode;
            private IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

            public Builder()
            {
                _applicationLocationName = "";
                _applicationParameters = "";
                _environmentVariables = new ApplicationEnvironmentVariableMessage1[] {};
            }

            public ApplicationLaunchRequestMessage2 Build()
            {
                return new ApplicationLaunchRequestMessage2
                {
                    ApplicationKey = _applicationKey,
                    ApplicationLocationName = _applicationLocationName,
                    ApplicationParameters = _applicationParameters,
                    ApplicationLaunchMode = _applicationLaunchMode,
                    EnvironmentVariables = _environmentVariables,
                };
            }

            public Builder SetApplicationKey(string value)
            {
                _applicationKey = value;
                return this;
            }

            public Builder SetApplicationLocationName(string value)
            {
                _applicationLocationName = value;
                return this;
            }

            public Builder SetApplicationParameters(string value)
            {
                _applicationParameters = value;
                return this;
            }

            public Builder SetApplicationLaunchMode(ApplicationLaunchMode1 value)
            {
                _applicationLaunchMode = value;
                return this;
            }

            public Builder SetEnvironmentVariables(IEnumerable<ApplicationEnvironmentVariableMessage1> value)
            {
                _environmentVariables = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationEnvironmentVariable.1")]
    public class ApplicationEnvironmentVariableMessage1
    {
        private ApplicationEnvironmentVariableMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Name", 0)]
        public string Name { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 1)]
        public string Value { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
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
                    Name = _name,
                    Value = _value,
                };
            }

            public Builder SetName(string value)
            {
                _name = value;
                return this;
            }

            public Builder SetValue(string value)
            {
                _value = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchResponse.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class ApplicationLaunchResponseMessage1
    {
        private ApplicationLaunchResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 0)]
        public string ApplicationInstanceId { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsNewInstanceLaunched", 1)]
        public bool IsNewInstanceLaunched { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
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
                    ApplicationInstanceId = _applicationInstanceId,
                    IsNewInstanceLaunched = _isNewInstanceLaunched,
                };
            }

            public Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }

            public Builder SetIsNewInstanceLaunched(bool value)
            {
                _isNewInstanceLaunched = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.ApplicationLaunchResponse.2")]
    public class ApplicationLaunchResponseMessage2
    {
        private ApplicationLaunchResponseMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 0)]
        public string ApplicationInstanceId { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsNewInstanceLaunched", 1)]
        public bool IsNewInstanceLaunched { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("EnvironmentVariables", 2)]
        public IEnumerable<ApplicationEnvironmentVariableMessage1> EnvironmentVariables { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationInstanceId;
            private bool _isNewInstanceLaunched;
            private IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

            public Builder()
            {
                _isNewInstanceLaunched = true;
                _environmentVariables = new ApplicationEnvironmentVariableMessage1[] {};
            }

            public ApplicationLaunchResponseMessage2 Build()
            {
                return new ApplicationLaunchResponseMessage2
                {
                    ApplicationInstanceId = _applicationInstanceId,
                    IsNewInstanceLaunched = _isNewInstanceLaunched,
                    EnvironmentVariables = _environmentVariables,
                };
            }

            public Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }

            public Builder SetIsNewInstanceLaunched(bool value)
            {
                _isNewInstanceLaunched = value;
                return this;
            }

            public Builder SetEnvironmentVariables(IEnumerable<ApplicationEnvironmentVariableMessage1> value)
            {
                _environmentVariables = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.IsApplicationRunningRequest.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class IsApplicationRunningRequestMessage1
    {
        private IsApplicationRunningRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationKey", 0)]
        public string ApplicationKey { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationInstanceId", 1)]
        public string ApplicationInstanceId { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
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
                    ApplicationKey = _applicationKey,
                    ApplicationInstanceId = _applicationInstanceId,
                };
            }

            public Builder SetApplicationKey(string value)
            {
                _applicationKey = value;
                return this;
            }

            public Builder SetApplicationInstanceId(string value)
            {
                _applicationInstanceId = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.IsApplicationRunningResponse.1")]
    public class IsApplicationRunningResponseMessage1
    {
        private IsApplicationRunningResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("IsApplicationRunning", 0)]
        public bool IsApplicationRunning { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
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
                    IsApplicationRunning = _isApplicationRunning,
                };
            }

            public Builder SetIsApplicationRunning(bool value)
            {
                _isApplicationRunning = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.GetAvailableApplicationsResponse.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class GetAvailableApplicationsResponseMessage1
    {
        private GetAvailableApplicationsResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Applications", 0)]
        public IEnumerable<string> Applications { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private IEnumerable<string> _applications;

            public Builder()
            {
                _applications = new string[] {};
            }

            public GetAvailableApplicationsResponseMessage1 Build()
            {
                return new GetAvailableApplicationsResponseMessage1
                {
                    Applications = _applications,
                };
            }

            public Builder SetApplications(IEnumerable<string> value)
            {
                _applications = value;
                return this;
            }
        }
    }
}
