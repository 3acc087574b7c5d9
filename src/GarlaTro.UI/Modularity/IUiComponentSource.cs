using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Ui Component source. Used to indicate whatever source is based on IUiComponent.
    /// </summary>
    public interface IUiComponentSource
    {
        /// <summary>
        /// Component this source is built from, for sources that wrap an IUiComponent.
        /// </summary>
        IUiComponent UiComponent { get; }
    }
}
