/*
 * Metadata for the prerequisite of a factory that takes a controller and an object and returns the
 * content object. The base class keeps and serializes the prerequisite; this class only sends a UI
 * visitor to its own Visit overload.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents content metadata.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ContentMetadata", Namespace = "autobahn")]
    public sealed class ContentMetadata :
        BaseComponentPrerequisiteMetadata<IFactory<IController, object, object>>
    {
        /// <summary>
        /// Returns a new <see cref="ContentMetadata"/> type.
        /// </summary>
        /// <param name="prerequisite">The content prerequisite.</param>
        public ContentMetadata(Prerequisite<IFactory<IController, object, object>> prerequisite)
            : base(prerequisite)
        {
        }

        /// <summary>
        /// The compiler picks the ContentMetadata overload of Visit from the static type of this.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
