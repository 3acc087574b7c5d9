using BrariVan.Toolbar.WebBrowsers.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Адаптер интерфейсов браузера к панели [взаимодействию с панелью]
    /// </summary>
    public interface IToolbarAdaptor : IAnalyticTracker
    {
        /// <summary>
        /// Вызывается при добавлении нового приложения
        /// </summary>
        /// <param name="appId">Идентификатор приложения</param>
        void AppAdded(string appId);

        /// <summary>
        /// Вызывается при удалении приложения
        /// </summary>
        /// <param name="appId">Идентификатор удаленного приложения</param>
        void AppDeleted(string appId);

        /// <summary>
        /// Вызывается при изменении стартовой страницы
        /// </summary>
        /// <param name="newFavoritesList">Список новых стартовых приложений</param>
        void FavoritesChanged(string newFavoritesList);

        /// <summary>
        /// Вызывается при запросе перезапуска приложения
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        void ReloadApp(int browserId);

        /// <summary>
        /// Запускает приложение по его идентификатору
        /// </summary>
        /// <param name="appKey">Идентификатор приложения</param>
        /// <param name="parameters">
        /// Параметры запуска приложения, если они есть.
        /// Передаются как дополнительное свойство startParams в атрибут tag-а.
        /// Они должны быть доступны приложению при запуске.
        /// </param>
        void LaunchApp(string appKey, LaunchAppParameters parameters = null);

        /// <summary>
        /// Вызывается при просьбе системы показать оркестратор
        /// </summary>
        void OpenAppMarket();

        /// <summary>
        /// Вызывается при изменении текущего SAML
        /// </summary>
        /// <param name="saml">SAML</param>
        void SamlChanged(string saml);

        /// <summary>
        /// Вызывается после выполнения проверки доступности ресурса
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="result">Описание результата</param>
        void ConnectivityChecked(int browserId, ConnectivityCheckResultDto result);

        /// <summary>
        /// Вызывается после того как js обработчик диалога подтвердил свою готовность показа, но перед самым отображением диалога
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="dialogDescriptor">Описание созданного и готового к отображению диалога</param>
        /// <returns>Разрешить (true) / отменить (false) загрузку диалога</returns>
        bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor);

        /// <summary>
        /// Вызывается после того как js обработчик создаваемого меню подтвердил свою готовность показа, но перед самым отображением меню
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="itemCreateMessage">Описание создаваемого меню</param>
        /// <returns>Разрешить (true) / отменить (false) загрузку меню</returns>
        bool TryCreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemCreateMessage);

        /// <summary>
        /// Вызывается до того как подтверждается удаление какого либо меню
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="items">Список удаляемых меню</param>
        /// <returns>Разрешить (true) / отменить (false) удаление меню</returns>
        bool TryRemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items);

        /// <summary>
        /// Вызывается при клике по клиентской области браузера
        /// </summary>
        void OnClientClicked(WebBrowserUiEvent eventData);

        /// <summary>
        /// Вызывается когда отображаемая страничка завершила работу
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="rendererCrashInfo">Подробности и URL-адрес результата сбоя</param>
        void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto rendererCrashInfo);
        /// <summary>
        /// Сохранение масштаба в настройках для конкретного приложения
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="scale">Масштаб</param>

        void SaveZoomScale(int browserId, int scale);

        /// <summary>
        /// Возвращает идентификатор браузера всплывающего окна
        /// </summary>
        int GetPopupBrowserId();

        /// <summary>
        /// Возвращает детали приложения, к которому будет получен доступ нативным кодом
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appConfig"></param>
        WebAppDetailsForPopupDto GetWebAppDetails(string appKey, string appConfig);

        /// <summary>
        /// Gets host settings
        /// </summary>
        /// <returns>Browser host settings</returns>
        WebBrowserHostSettings GetHostSettings();

        /// <summary>
        /// Returns, whether events propagation to user API should be run
        /// </summary>
        /// <returns>Flag whether events propagation to user API is enabled</returns>
        Task<bool> IsBrowserUiEventPropagationEnabled();

        /// <summary>
        /// Performs operation with tags by specific app
        /// </summary>
        /// <param name="browserId">Browser ID which requested operation</param>
        /// <param name="tagsOperation">Operation which is required to perform</param>
        /// <returns>Tags of specific app if adding tag action was requested</returns>
        Task<AppTags> PerformAppTagsOperation(int browserId, AppTagsOperation tagsOperation);

        /// <summary>
        /// Performs operation with user preferences
        /// </summary>
        /// <param name="browserId">Browser ID which requested operation</param>
        /// <param name="preferencesOperation">Operation which is required to perform</param>
        /// <returns>The user preferences list on get operation if requested</returns>
        Task<Preferences> PerformPreferencesOperation(int browserId, PreferencesOperation preferencesOperation);

        /// <summary>
        /// Returns the launch app details by requested browser
        /// </summary>
        /// <param name="browserId">Id of browser for which app details is required</param>
        /// <returns>The details for specific app launch</returns>
        Task<LaunchDetailsDto> GetLaunchAppDetails(int browserId);

        /// <summary>
        /// Returns the badge information for the specific browser
        /// </summary>
        /// <param name="browserId">Browser ID for which badge information must be returned</param>
        /// <returns>The badge information</returns>
        Task<BrowserBadgeDto> GetBadge(int browserId);

        /// <summary>
        /// Opens the support contacts page
        /// </summary>
        /// <param name="browserId">Id of browser who required contacts page opening</param>
        void OpenSupportContacts(int browserId);

        /// <summary>
        /// Returns permissions for specified domain. If domain is null will be return full list.
        /// </summary>
        /// <param name="domain">Domain to find match with permissions allowed host.</param>
        ///<returns> Returns permissions for specified domain </returns>
        Task<string[]> GetPermissions(string domain);
    }
}
