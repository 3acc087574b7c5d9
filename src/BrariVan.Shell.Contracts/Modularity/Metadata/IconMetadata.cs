using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about icon.
    /// </summary>
    [Serializable]
    [DataContract(Name = "IconMetadata", Namespace = "autobahn")]
    public sealed class IconMetadata :
        BaseComponentPrerequisiteMetadata<IFactory<IController, object, ImageSource>>
    {
        /// <summary>
        /// Returns a new <see cref="IconMetadata"/> type.
        /// </summary>
        /// <param name="prerequisite">The icon prerequisite.</param>
        public IconMetadata(Prerequisite<IFactory<IController, object, ImageSource>> prerequisite)
            : base(prerequisite)
        {
        }

        /// <summary>
        /// Binds to the IconMetadata overload; the factory yields an ImageSource from a controller
        /// and a parameter.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
