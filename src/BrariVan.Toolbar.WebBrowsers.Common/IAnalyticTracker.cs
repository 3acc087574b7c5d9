using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.Contracts.Analytic;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Интерфейс регистратора web аналитики
    /// </summary>
    public interface IAnalyticTracker
    {
        /// <summary>
        /// Регистрирует клиентское событие MIS
        /// </summary>
        /// <param name="browserId">Id браузера</param>
        /// <param name="eventData">Описание события</param>
        void RegisterMisEvent(int browserId, WebBrowserMisEventDto eventData);

        /// <summary>
        /// Регистрирует клиентское аналитическое событие
        /// </summary>
        /// <param name="eventData">Описание события</param>
        void RegisterAnalyticEvent(string eventData);

        /// <summary>
        /// Регистрирует js-api событие web ресурса
        /// </summary>
        /// <param name="object">Объект</param>
        /// <param name="context">Контекст</param>
        void RegisterAPIAnalyticEvent(string @object, string context);

        /// <summary>
        /// Регистрирует событие статистики использования ОП приложений 
        /// </summary>
        /// <param name="ramUsageStatInfoDto"></param>
        void RegisterRamUsageReportEvent(RamUsageStatInfoDto ramUsageStatInfoDto);

        /// <summary>
        /// Регистрирует событие запуска всплывающего окна
        /// </summary>
        /// <param name="appLaunchEventDto"></param>
        void RegisterPopupLaunch(AppLaunchEventDto appLaunchEventDto);

        /// <summary>
        /// Регистрирует событие закрытия всплывающего окна
        /// </summary>
        /// <param name="appLaunchEventDto"></param>
        void RegisterPopupClosed(AppClosedEventDto appLaunchEventDto);
    }
}
