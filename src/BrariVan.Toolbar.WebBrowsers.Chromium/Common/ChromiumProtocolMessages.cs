/*
 * Defines typed wrappers for named CEF process messages that pass between Chromium processes. Each
 * class pairs a Name constant with ToMessage, which creates a CefProcessMessage of that name and
 * writes its fields into fixed argument slots, and TryParseMessage, which reads the same slots
 * back. TryParseMessage returns false with a null value when the incoming name differs. Sender and
 * receiver must therefore agree on the exact name string and on the index and type of every
 * argument. Most payload classes are immutable, and several are built only through a static Create
 * factory because their constructor is private.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using Xilium.CefGlue;

    /// <summary>
    /// This message class represents LoadApp method that informs renderer process to load
    /// application with a context parameters in the next available frame.
    /// </summary>
    public sealed class LoadAppMessage
    {
        /// <summary>
        /// The same string is handed to MessageConverter both when building and when recognising
        /// the message, so it alone identifies this message type.
        /// </summary>
        private const string Name = "LoadAppMessage";

        public static bool TryParseMessage(CefProcessMessage message, out LoadAppMessage value)
        {
            return MessageConverter.TryParse(message, Name, out value);
        }

        public CefProcessMessage ToMessage()
        {
            return MessageConverter.ToMessage(Name);
        }
    }

    /// <summary>
    /// This message class represents the notification about the connection to the Magneto container.
    /// </summary>
    public sealed class ConnectedToMagnetoContainerMessage
    {
        private const string Name = "ConnectedToMagnetoContainerMessage";

        /// <summary>
        /// This class has no fields to restore, so parsing only establishes that the name matched.
        /// </summary>
        public static bool TryParseMessage(CefProcessMessage message, out ConnectedToMagnetoContainerMessage value)
        {
            return MessageConverter.TryParse(message, Name, out value);
        }

        public CefProcessMessage ToMessage()
        {
            return MessageConverter.ToMessage(Name);
        }
    }

    /// <summary>
    /// Represents connection request message is issues by the web browser renderer process.
    /// </summary>
    public sealed class ConnectionRequestMessage
    {
        private const string Name = "ConnectionRequestMessage";

        /// <summary>
        /// The renderer's process id is the whole payload; ToMessage writes it as an integer into
        /// slot 0, and TryParseMessage reads it from that slot.
        /// </summary>
        public ConnectionRequestMessage(int rendererProcessId)
        {
            RendererProcessId = rendererProcessId;
        }

        public int RendererProcessId { get; }
        
        public static bool TryParseMessage(CefProcessMessage message, out ConnectionRequestMessage value)
        {
            // A different name is not an error: the method reports false with a null value, so the
            // same incoming message can be offered to other parsers in turn.
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            var rendererProcessId = message.Arguments.GetInt(0);

            value = new ConnectionRequestMessage(rendererProcessId);
            return true;
        }
        
        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            message.Arguments.SetInt(0, RendererProcessId);
            return message;
        }
    }

    /// <summary>
    /// Represents a custom web addin configuration that should be applied in web browser control.
    /// </summary>
    public sealed class AppConfigurationResponseMessage
    {
        private const string Name = "AppConfigurationResponseMessage";

        /// <summary>
        /// The constructor is private, so instances come only from Create or from TryParseMessage,
        /// which also calls Create.
        /// </summary>
        private AppConfigurationResponseMessage(
            string applicationInstanceId, string appKey, bool trackerInjection, string trackerPath, bool jsApiAnalyticsEnabled)
        {
            ApplicationInstanceId = applicationInstanceId;
            AppKey = appKey;
            TrackerInjection = trackerInjection;
            TrackerPath = trackerPath;
            JsApiAnalyticsEnabled = jsApiAnalyticsEnabled;
        }

        public string ApplicationInstanceId { get; }

        public string AppKey { get;  }

        public bool TrackerInjection { get; }

        public string TrackerPath { get; }

        public bool JsApiAnalyticsEnabled { get; }

        public static AppConfigurationResponseMessage Create(
            string applicationInstanceId, string appKey, bool trackerInjection, string trackerPath, bool jsApiAnalyticsEnabled)
        {
            return new AppConfigurationResponseMessage(applicationInstanceId, appKey, trackerInjection, trackerPath, jsApiAnalyticsEnabled);
        }

        public static bool TryParseMessage(CefProcessMessage message, out AppConfigurationResponseMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // The slot layout is 0 instance id, 1 app key, 2 tracker-injection flag, 3 tracker
            // path and 4 JS API analytics flag, mirroring ToMessage. Moving one field on only one
            // side shifts every later read.
            var applicationInstanceId = message.Arguments.GetString(index: 0);
            var appKey = message.Arguments.GetString(index: 1);
            var trackerInjection = message.Arguments.GetBool(index: 2);
            var trackerPath = message.Arguments.GetString(index: 3);
            var jsApiAnalyticsEnabled = message.Arguments.GetBool(index: 4);
            value = Create(applicationInstanceId, appKey, trackerInjection, trackerPath, jsApiAnalyticsEnabled);
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            // Writes must follow the same index order and types that TryParseMessage reads, for
            // example a bool at index 2 and a string at index 3.
            message.Arguments.SetString(index: 0, ApplicationInstanceId);
            message.Arguments.SetString(index: 1, AppKey);
            message.Arguments.SetBool(index: 2, TrackerInjection);
            message.Arguments.SetString(index: 3, TrackerPath);
            message.Arguments.SetBool(index: 4, JsApiAnalyticsEnabled);
            return message;
        }

        public override string ToString()
        {
            // The log text includes the instance id, key, injection flag and tracker path, but not
            // JsApiAnalyticsEnabled.
            return $"{Name}({nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(AppKey)}: {AppKey}, {nameof(TrackerInjection)}: {TrackerInjection}, {nameof(TrackerPath)}: {TrackerPath})";
        }
    }

    /// <summary>
    /// Represents the application's version
    /// </summary>
    public sealed class ApplicationVersionMessage
    {
        /// <summary>
        /// Unlike the other message names here, this constant is public, so code outside the class
        /// can compare a message name against it directly.
        /// </summary>
        public const string Name = "ApplicationVersionMessage";

        private ApplicationVersionMessage() { }

        public static ApplicationVersionMessage Create()
        {
            return new ApplicationVersionMessage();
        }

        /// <summary>
        /// The message carries no arguments, so parsing only checks the name and returns a new
        /// empty instance from Create.
        /// </summary>
        public static bool TryParseMessage(CefProcessMessage message, out ApplicationVersionMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            value = Create();
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            return CefProcessMessage.Create(Name);
        }
    }

    /// <summary>
    /// The message represents a response for retrieving a key.
    /// </summary>
    public sealed class ContainerKeyResponseMessage
    {
        private const string Name = "ContainerKeyResponseMessage";

        private ContainerKeyResponseMessage(string containerInstanceId, string windowInstanceId)
        {
            ContainerInstanceId = containerInstanceId;
            WindowInstanceId = windowInstanceId;
        }

        public string ContainerInstanceId { get; }

        public string WindowInstanceId { get; }

        public static ContainerKeyResponseMessage Create(string containerInstanceId, string windowInstanceId)
        {
            return new ContainerKeyResponseMessage(containerInstanceId, windowInstanceId);
        }

        public static bool TryParseMessage(CefProcessMessage message, out ContainerKeyResponseMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // Slot 0 holds the container instance id and slot 1 the window instance id, both
            // strings, in the same order ToMessage writes them.
            var containerId = message.Arguments.GetString(index: 0);
            var windowInstanceId = message.Arguments.GetString(index: 1);

            value = Create(containerId, windowInstanceId);
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            message.Arguments.SetString(index: 0, ContainerInstanceId);
            message.Arguments.SetString(index: 1, WindowInstanceId);

            return message;
        }
    }
}
