/*
 * Minimal UI component for a view region, exposing a title part created once and kept for its
 * lifetime.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class ViewRegionComponent : BaseUiComponent
    {
        private readonly TitleComponentPart _titlePart;

        public ViewRegionComponent(UiKey componentKey, UiKey regionKey)
            : base(componentKey, regionKey, null)
        {
            _titlePart = new TitleComponentPart();
        }

        #region Overrides of BaseUiComponent

        public override ITitleComponentPart TitlePart
        {
            get { return _titlePart; }
        }

        #endregion
    }
}
