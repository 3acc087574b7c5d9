using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Shutdown
{
    /// <summary>
    /// Provides interface to set and get up settings for the Toolbar application on startup
    /// </summary>
    public interface IApplicationLaunchSettingProvider
    {
        /// <summary>
        /// Current layout to load on the Toolbar start up
        /// </summary>
        /// <returns>Layout selection dto or null for the default one (from the web layouts)</returns>
        Task<LayoutSelection?> GetPreselectedLayoutToLoad();

        /// <summary>
        /// Sets the layout to load on the next Toolbar start up
        /// </summary>
        /// <returns></returns>
        Task PreselectLayoutForNextLaunch(LayoutSelection layoutSelection);

        /// <summary>
        /// Returns a string ID from a toolbar setting parameter: PreferredStartupLayout
        /// </summary>
        /// <returns>Layout id or null in a case there is no such setting parameter</returns>
        Task<string> GetPreselectedLayoutIdToLoad();

        /// <summary>
        /// Sets a layout selection string identificator for PreferredStartupLayout setting parameter in a toolbar settings.
        /// This layout selection key will be read during next Toolbar start up.
        /// The layout to be applied will be selected based on this key.
        /// </summary>
        /// <param name="layoutId">Guid as a string</param>
        /// <returns></returns>
        Task PreselectLayoutIdForNextLaunch(string layoutId);
    }
}
