using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.StatusBar.Models
{
    /// <summary>
    /// One item of the status bar: its content, its visibility and the style that decides the
    /// separators around it.
    /// </summary>
    internal interface IStatusBarItemComponent : IUiComponent, IVisibilityComponentPart, IContentComponentPart
    {
        RegionStyle Style { get; }
    }
}
