using System;
using System.Runtime.Serialization;
using System.Windows;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about content view.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ContentViewMetadata", Namespace = "autobahn")]
    public sealed class ContentViewMetadata :
        BaseComponentPrerequisiteMetadata<IFactory<object, FrameworkElement>>
    {
        /// <summary>
        /// Returns a new <see cref="ContentViewMetadata"/> type.
        /// </summary>
        /// <param name="prerequisite">The content view prerequisite.</param>
        public ContentViewMetadata(Prerequisite<IFactory<object, FrameworkElement>> prerequisite)
            : base(prerequisite)
        {
        }

        /// <summary>
        /// Binds to the ContentViewMetadata overload; the factory turns an object into a
        /// FrameworkElement.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
