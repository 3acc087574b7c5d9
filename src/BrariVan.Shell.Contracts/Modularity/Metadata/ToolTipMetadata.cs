using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about tooltip.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ToolTipMetadata", Namespace = "autobahn")]
    public sealed class ToolTipMetadata :
        BaseComponentPrerequisiteMetadata<IFactory<IController, object, object>>
    {
        /// <summary>
        /// Returns a new <see cref="ToolTipMetadata"/> type.
        /// </summary>
        /// <param name="prerequisite">The tooltip prerequisite.</param>
        public ToolTipMetadata(Prerequisite<IFactory<IController, object, object>> prerequisite)
            : base(prerequisite)
        {
        }

        /// <summary>
        /// Binds to the ToolTipMetadata overload, since ContentMetadata takes the same factory type
        /// and only the visit tells them apart.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
