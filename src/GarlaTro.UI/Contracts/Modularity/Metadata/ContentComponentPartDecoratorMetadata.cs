/*
 * Metadata that carries a prerequisite for a factory typed over IUiComponent,
 * IContentComponentPart and Task<IContentComponentPart>. AcceptCore calls visitor.Visit(this), so
 * overload resolution picks the visitor method for this exact metadata type.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Contracts.Modularity.Metadata
{
    public class ContentComponentPartDecoratorMetadata : BaseComponentPrerequisiteMetadata<
        IFactory<IUiComponent, IContentComponentPart, Task<IContentComponentPart>>>
    {
        public ContentComponentPartDecoratorMetadata(Prerequisite<IFactory<IUiComponent, IContentComponentPart, Task<IContentComponentPart>>> prerequisite)
            : base(prerequisite)
        {
        }

        protected override void AcceptCore(IUiMetadataVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
