using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    /// <remarks />
    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.17929")]
    [XmlType(Namespace = "BrariVan.Synapse.MetadataRepositorySchema")]
    public enum LaunchBehaviour
    {
        /// <remarks />
        LaunchIfTargetIsNotOnline,
        
        /// <remarks />
        DoNotLaunchTarget,

        /// <remarks />
        AlwaysLaunchTarget,
    }
}
