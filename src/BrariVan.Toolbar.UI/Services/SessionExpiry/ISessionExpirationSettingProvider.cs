/*
 * Async store for two layout selections, a highlighted one and a remembered choice; both reads may
 * return null, but only the remembered choice can be cleared with null.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    public interface ISessionExpirationSettingProvider
    {
        Task<LayoutSelection?> GetHighlightedLayout();
        Task SetHighlightedLayout(LayoutSelection highlightedLayout);
        
        Task<LayoutSelection?> GetRememberedLayoutChoice();
        Task SetRememberedLayoutChoice(LayoutSelection? rememberedLayout);
    }
}
