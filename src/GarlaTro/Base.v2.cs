using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using BrariVan.Synapse.Client;

namespace GarlaTro
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    public sealed class PreferencesService1ClientConfig
      : ClientConfig<IPreferencesService1Client, PreferencesService1ClientConfig>
    {
      public PreferencesService1ClientConfig() { }

      internal PreferencesService1ClientConfig(ClientOptions clientOptions) : base( clientOptions ) {}
    }
}

// VoidMessage1 (BrariVan.Void.1) builds from src/BrariVan/BrariVan.Synapse.BrokerService.Generated.cs

namespace BrariVan.Toolbar
{
    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.SavePreferencesRequest.1" )]
    public class SavePreferencesRequestMessage1
    {
        private SavePreferencesRequestMessage1() {}

        [MessageField( "Key", 0 )]
        public string Key { get; private set; }

        [MessageField( "Data", 1 )]
        public string Data { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string  _key;
            private string  _data;

            public Builder()
            {
                _data  = "";
            }

            public SavePreferencesRequestMessage1 Build()
            {
                var message = new SavePreferencesRequestMessage1
                {
                    Key  = _key,
                    Data  = _data
                };
                return message;
            }

            public Builder SetKey( string value )
            {
                _key = value;
                return this;
            }

            public Builder SetData( string value )
            {
                _data = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    [Message( "BrariVan.Toolbar.LoadPreferencesRequest.1" )]
    public class LoadPreferencesRequestMessage1
    {
        private LoadPreferencesRequestMessage1() {}

        [MessageField( "Key", 0 )]
        public string Key { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string  _key;

            public Builder() {}

            public LoadPreferencesRequestMessage1 Build()
            {
                var message = new LoadPreferencesRequestMessage1
                {
                    Key  = _key
                };
                return message;
            }

            public Builder SetKey( string value )
            {
                _key = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.LoadPreferencesResponse.1" )]
    public class LoadPreferencesResponseMessage1
    {
        private LoadPreferencesResponseMessage1() {}

        [MessageField( "Data", 0 )]
        public string Data { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string  _data;

            public Builder()
            {
                _data  = "";
            }

            public LoadPreferencesResponseMessage1 Build()
            {
                var message = new LoadPreferencesResponseMessage1
                {
                    Data  = _data
                };
                return message;
            }

            public Builder SetData( string value )
            {
                _data = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.SnapshotReference.1" )]
    public class SnapshotReferenceMessage1
    {
        private SnapshotReferenceMessage1() {}

        [MessageField( "Id", 0 )]
        public long Id { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private long  _id;

            public Builder() {}

            public SnapshotReferenceMessage1 Build()
            {
                var message = new SnapshotReferenceMessage1
                {
                    Id  = _id
                };
                return message;
            }

            public Builder SetId( long value )
            {
                _id = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.SnapshotContent.1" )]
    public class SnapshotContentMessage1
    {
        private SnapshotContentMessage1() {}

        [MessageField( "Content", 0 )]
        public string Content { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string  _content;

            public Builder() {}

            public SnapshotContentMessage1 Build()
            {
                var message = new SnapshotContentMessage1
                {
                    Content  = _content
                };
                return message;
            }

            public Builder SetContent( string value )
            {
                _content = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.UpdateSnapshotRequest.1" )]
    public class UpdateSnapshotRequestMessage1
    {
        private UpdateSnapshotRequestMessage1() {}

        [MessageField( "Reference", 0 )]
        public SnapshotReferenceMessage1 Reference { get; private set; }

        [MessageField( "NewName", 1 )]
        public string NewName { get; private set; }

        [MessageField( "ShareWithOthers", 2 )]
        public bool ShareWithOthers { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private SnapshotReferenceMessage1  _reference;
            private string                      _newName;
            private bool                        _shareWithOthers;

            public Builder() {}

            public UpdateSnapshotRequestMessage1 Build()
            {
                var message = new UpdateSnapshotRequestMessage1
                {
                    Reference  = _reference,
                    NewName  = _newName,
                    ShareWithOthers  = _shareWithOthers
                };
                return message;
            }

            public Builder SetReference( SnapshotReferenceMessage1 value )
            {
                _reference = value;
                return this;
            }

            public Builder SetNewName( string value )
            {
                _newName = value;
                return this;
            }

            public Builder SetShareWithOthers( bool value )
            {
                _shareWithOthers = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.CreateSnapshotRequest.1" )]
    public class CreateSnapshotRequestMessage1
    {
        private CreateSnapshotRequestMessage1() {}

        [MessageField( "Path", 0 )]
        public string Path { get; private set; }

        [MessageField( "Name", 1 )]
        public string Name { get; private set; }

        [MessageField( "ShareWithOthers", 2 )]
        public bool ShareWithOthers { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string   _path;
            private string   _name;
            private bool     _shareWithOthers;

            public Builder() {}

            public CreateSnapshotRequestMessage1 Build()
            {
                var message = new CreateSnapshotRequestMessage1
                {
                    Path  = _path,
                    Name  = _name,
                    ShareWithOthers  = _shareWithOthers
                };
                return message;
            }

            public Builder SetPath( string value )
            {
                _path = value;
                return this;
            }

            public Builder SetName( string value )
            {
                _name = value;
                return this;
            }

            public Builder SetShareWithOthers( bool value )
            {
                _shareWithOthers = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.GetSnapshotsRequest.1" )]
    public class GetSnapshotsRequestMessage1
    {
        private GetSnapshotsRequestMessage1() {}

        [MessageField( "Path", 0 )]
        public string Path { get; private set; }

        [MessageField( "OnlyCurrentUsers", 1 )]
        public bool OnlyCurrentUsers { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private string  _path;
            private bool    _onlyCurrentUsers;

            public Builder()
            {
                _path  = "";
            }

            public GetSnapshotsRequestMessage1 Build()
            {
                var message = new GetSnapshotsRequestMessage1
                {
                    Path  = _path,
                    OnlyCurrentUsers  = _onlyCurrentUsers
                };
                return message;
            }

            public Builder SetPath( string value )
            {
                _path = value;
                return this;
            }

            public Builder SetOnlyCurrentUsers( bool value )
            {
                _onlyCurrentUsers = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.GetSnapshotsResponse.1" )]
    public class GetSnapshotsResponseMessage1
    {
        private GetSnapshotsResponseMessage1() {}

        [MessageField( "Snapshots", 0 )]
        public IEnumerable<SnapshotDescriptionMessage1> Snapshots { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private IEnumerable<SnapshotDescriptionMessage1>    _snapshots;

            public Builder()
            {
                _snapshots  = new SnapshotDescriptionMessage1[0];
            }

            public GetSnapshotsResponseMessage1 Build()
            {
                var message = new GetSnapshotsResponseMessage1
                {
                    Snapshots  = _snapshots
                };
                return message;
            }

            public Builder SetSnapshots( IEnumerable<SnapshotDescriptionMessage1> value )
            {
                _snapshots = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }

    [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
    [Message( "BrariVan.Toolbar.SnapshotDescription.1" )]
    public class SnapshotDescriptionMessage1
    {
        private SnapshotDescriptionMessage1() {}

        [MessageField( "Id", 0 )]
        public long Id { get; private set; }

        [MessageField( "Path", 1 )]
        public string Path { get; private set; }

        [MessageField( "Owner", 2 )]
        public string Owner { get; private set; }

        [MessageField( "Name", 3 )]
        public string Name { get; private set; }

        [MessageField( "Shared", 4 )]
        public bool Shared { get; private set; }

        [GeneratedCode( "Synapse.CodeGeneration.CSharp", "4.2.2.0" )]
        public class Builder
        {
            private long   _id;
            private string _path;
            private string _owner;
            private string _name;
            private bool   _shared;

            public Builder() {}

            public SnapshotDescriptionMessage1 Build()
            {
                var message = new SnapshotDescriptionMessage1
                {
                    Id  = _id,
                    Path  = _path,
                    Owner  = _owner,
                    Name  = _name,
                    Shared  = _shared
                };
                return message;
            }

            public Builder SetId( long value )
            {
                _id = value;
                return this;
            }

            public Builder SetPath( string value )
            {
                _path = value;
                return this;
            }

            public Builder SetOwner( string value )
            {
                _owner = value;
                return this;
            }

            public Builder SetName( string value )
            {
                _name = value;
                return this;
            }

            public Builder SetShared( bool value )
            {
                _shared = value;
                return this;
            }
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }
    }
}
