using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Represents browser interop settings
    /// </summary>
    public sealed class WebBrowserInteropSettings
    {
        #region Constructors

        private WebBrowserInteropSettings(bool isInteropEnabled, int webSocketServerPort)
        {
            IsInteropEnabled = isInteropEnabled;
            WebSocketServerPort = webSocketServerPort;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Создает экземпляр класса "Настройки взаимодействия с браузером" на основании dto.
        /// </summary>
        /// <param name="dto">Транспортные данные с настройками взаимодействия с браузером.</param>
        /// <returns>Экземпляр класса "Настройки взаимодействия с браузером".</returns>
        public static WebBrowserInteropSettings FromDto(WebBrowserInteropSettingsDto dto)
        {
            // dto is dereferenced with no null check, so a missing interop DTO makes FromDto throw
            // a NullReferenceException. This is unlike the synapse settings, which return null.
            var result = new WebBrowserInteropSettings(
                dto.IsInteropEnabled,
                dto.WebSocketServerPort);

            return result;
        }
        #endregion

        /// <summary>
        /// Возвращает значение признака включенности взаимодействия с продуктом браузера.
        /// </summary>
        /// <returns>Значение признака.</returns>
        public bool IsInteropEnabled { get; }

        /// <summary>
        /// Возвращает значение порта веб-сервера для взаимодействия с продуктом браузера.
        /// </summary>
        /// <returns>Значение порта.</returns>
        public int WebSocketServerPort { get; }

        /// <summary>
        /// Gets string representation of object
        /// </summary>
        /// <returns>Настройки взаимодействия с браузером</returns>
        public override string ToString()
        {
            // This lists both properties and is embedded in the host settings trace output.
            string result = $"{nameof(IsInteropEnabled)}: {IsInteropEnabled}, " +
                            $"{nameof(WebSocketServerPort)}: {WebSocketServerPort}";

            return result;
        }
    }
}
