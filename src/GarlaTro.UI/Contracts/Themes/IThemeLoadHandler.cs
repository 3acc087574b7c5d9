/*
 * Asynchronous handler that receives an installed theme when it loads.
 */
using BrariVan.Controls.ThemeSupport;
using System.Threading.Tasks;

namespace GarlaTro.UI.Contracts.Themes
{
    public interface IThemeLoadHandler
    {
        Task HandleAsync(InstalledTheme theme);
    }
}
