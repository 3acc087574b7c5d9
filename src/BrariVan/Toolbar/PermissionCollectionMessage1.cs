using BrariVan.Synapse.Client;
using System.Collections.Generic;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
    [Message("BrariVan.Toolbar.PermissionCollection.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class PermissionCollectionMessage1
    {
        private PermissionCollectionMessage1() { } //Use NewBuilder() call to build command
        [MessageField("Permissions", 0)]
        public IEnumerable<string> Permissions { get; private set;}

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private IEnumerable<string> _permissions;

            public Builder()
            {
                _permissions = new string[] {};
            }

            public PermissionCollectionMessage1 Build()
            {
                return new PermissionCollectionMessage1
                {
                    Permissions = _permissions
                };
            }

            public Builder SetPermissions(IEnumerable<string> value)
            {
                _permissions = value;
                return this;
            }
        }
    }
}
