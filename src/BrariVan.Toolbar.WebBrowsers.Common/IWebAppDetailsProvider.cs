using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Провайдер деталей веб-приложения для всплывающего окна
    /// </summary>
    public interface IWebAppDetailsProvider
    {
        /// <summary>
        /// Возвращает детали веб-приложения для всплывающего окна
        /// </summary>
        /// <param name="appKey">Идентификатор веб-приложения</param>
        /// <param name="appConfig">Конфигурация для веб-приложения</param>
        /// <returns>Детали веб-приложения для всплывающего окна</returns>
        WebAppDetailsForPopupDto GetWebAppDetails(string appKey, string appConfig = null);
    }
}
