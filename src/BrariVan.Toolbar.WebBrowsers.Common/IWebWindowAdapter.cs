using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Адаптер window интерфейсов браузера к панели [взаимодействию с панелью]
    /// </summary>
    public interface IWebWindowAdapter
    {
        /// <summary>
        /// Вызывается при изменении заголовка дочернего окна
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="title">Заголовок дочернего</param>
        void ChangeTitle(int browserId, string title);

        /// <summary>
        /// Меняет размер окна
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="width">Новая ширина окна</param>
        /// <param name="height">Новая высота окна</param>
        void Resize(int browserId, int width, int height);

        /// <summary>
        /// Закрывает браузер с переданным идентификатором
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        void Close(int browserId);

        /// <summary>
        /// Вызывается при изменении признака мигания окна
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="windowFlashingDescriptor">Описание изменения признака</param>
        void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor);

        /// <summary>
        /// Вызывается при изменении состояния окна
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="windowAction">Описание действия с окном</param>
        void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction);

        /// <summary>
        /// Вызывается после прогрузки страницы окном
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="loadStatusChangedDescription">Описание состояния</param>
        void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatusChangedDescription);

        /// <summary>
        /// Устанавливает бейдж на вкладку окна
        /// </summary>
        /// <param name="browserId">Идентификатор браузера</param>
        /// <param name="badge">Бейдж</param>
        void SetBadge(int browserId, BrowserBadgeDto badge);

        /// <summary>
        /// Sets the tab status color.
        /// </summary>
        /// <param name="browserId">The browser ID.</param>
        /// <param name="tabStatusColor">Color of the tab status.</param>
        void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor);
    }
}
