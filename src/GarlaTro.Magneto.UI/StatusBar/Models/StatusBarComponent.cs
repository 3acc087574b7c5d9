/*
 * Defines a status bar UI component whose only addition to its base is a title part, created once
 * in the constructor and exposed read-only.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.StatusBar.Models
{
    internal sealed class StatusBarComponent : BaseUiComponent
    {
        private readonly TitleComponentPart _titlePart;

        public StatusBarComponent(UiKey componentKey, UiKey regionKey)
            : base(componentKey, regionKey, null)
        {
            _titlePart = new TitleComponentPart();
        }

        /// <summary>
        /// Every read returns the same instance, and there is no setter to swap it.
        /// </summary>
        public override ITitleComponentPart TitlePart
        {
            get { return _titlePart; }
        }
    }
}
