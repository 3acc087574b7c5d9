using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.WorkspaceId.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class WorkspaceIdMessage1
    {
        private WorkspaceIdMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 0)]
        public string Value { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _value;

            public Builder()
            {
            }

            public WorkspaceIdMessage1 Build()
            {
                return new WorkspaceIdMessage1
                {
                    Value = _value,
                };
            }

            public Builder SetValue(string value)
            {
                _value = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.OpenWorkspaceRequest.2")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class OpenWorkspaceRequestMessage2
    {
        private OpenWorkspaceRequestMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("SerializedWorkspace", 0)]
        public string SerializedWorkspace { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("SerializedAreaMapping", 1)]
        public string SerializedAreaMapping { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("SerializedAreaLayouts", 2)]
        public string SerializedAreaLayouts { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _serializedWorkspace;
            private string _serializedAreaMapping;
            private string _serializedAreaLayouts;

            public Builder()
            {
            }

            public OpenWorkspaceRequestMessage2 Build()
            {
                return new OpenWorkspaceRequestMessage2
                {
                    SerializedWorkspace = _serializedWorkspace,
                    SerializedAreaMapping = _serializedAreaMapping,
                    SerializedAreaLayouts = _serializedAreaLayouts,
                };
            }

            public Builder SetSerializedWorkspace(string value)
            {
                _serializedWorkspace = value;
                return this;
            }

            public Builder SetSerializedAreaMapping(string value)
            {
                _serializedAreaMapping = value;
                return this;
            }

            public Builder SetSerializedAreaLayouts(string value)
            {
                _serializedAreaLayouts = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.WorkspaceStatus.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class WorkspaceStatusMessage1
    {
        private WorkspaceStatusMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("WorkspaceStatus", 0)]
        public WorkspaceStatus1 WorkspaceStatus { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private WorkspaceStatus1 _workspaceStatus;

            public Builder()
            {
            }

            public WorkspaceStatusMessage1 Build()
            {
                return new WorkspaceStatusMessage1
                {
                    WorkspaceStatus = _workspaceStatus,
                };
            }

            public Builder SetWorkspaceStatus(WorkspaceStatus1 value)
            {
                _workspaceStatus = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.WorkspaceStatus.2")]
    public class WorkspaceStatusMessage2
    {
        private WorkspaceStatusMessage2()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("WorkspaceStatus", 0)]
        public WorkspaceStatus1 WorkspaceStatus { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("WorkspaceWindowStates", 1)]
        public string WorkspaceWindowStates { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private WorkspaceStatus1 _workspaceStatus;
            private string _workspaceWindowStates;

            public Builder()
            {
            }

            public WorkspaceStatusMessage2 Build()
            {
                return new WorkspaceStatusMessage2
                {
                    WorkspaceStatus = _workspaceStatus,
                    WorkspaceWindowStates = _workspaceWindowStates,
                };
            }

            public Builder SetWorkspaceStatus(WorkspaceStatus1 value)
            {
                _workspaceStatus = value;
                return this;
            }

            public Builder SetWorkspaceWindowStates(string value)
            {
                _workspaceWindowStates = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.WindowId.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class WindowIdMessage1
    {
        private WindowIdMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 0)]
        public string Value { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _value;

            public Builder()
            {
            }

            public WindowIdMessage1 Build()
            {
                return new WindowIdMessage1
                {
                    Value = _value,
                };
            }

            public Builder SetValue(string value)
            {
                _value = value;
                return this;
            }
        }
    }
}
