using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Обработчик direct-link
    /// </summary>
    public interface IDirectLinkHandler
    {
        /// <summary>
        /// Пытается применить direct-link к оригинальной ссылке
        /// </summary>
        /// <param name="originalLink">Оригинальная ссылка</param>
        /// <param name="convertedLink">Преобразованная на основе direct-link ссылка</param>
        /// <returns>Признак, были ли применены изменения на основании direct-link</returns>
        bool TryHandleDirectLink(string originalLink, out string convertedLink);

        /// <summary>
        /// Возвращает размеры, совпадающие на основании дефолтного размера в direct-link
        /// </summary>
        /// <param name="originalLink">Оригинальная ссылка</param>
        /// <param name="width">Ширина окна</param>
        /// <param name="height">Высота окна</param>
        /// <returns>Найдены ли дефолтные размеры по ссылке</returns>
        bool TryGetDefaultSizeForApplicationDirectLink(string originalLink, out int width, out int height, out WebAppDetailsForPopupDto webAppDetails);

        /// <summary>
        /// Получает детали веб-приложения из оригинальной ссылки (direct-link)
        /// </summary>
        /// <param name="originalLink">Оригинальная ссылка</param>
        /// <returns></returns>
        WebAppDetailsForPopupDto GetWebAppDetailsForLink(string originalLink);
    }
}
