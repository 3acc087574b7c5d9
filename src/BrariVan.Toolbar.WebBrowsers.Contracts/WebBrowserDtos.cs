/*
 * Plain data contracts sent between the toolbar and its browser host processes. Mutable ones
 * expose public setters. Others are filled once through a constructor and keep private setters.
 * DataContractSerializer writes through private setters and does not run constructors when
 * reading, so received instances skip constructor logic. Property names are element names and
 * enums travel by member name, so renaming either breaks the other side. Members missing from a
 * message keep their type defaults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
    // Data passed between the toolbar and its browser host processes (WCF) and, for some of them,
    // to the page as JSON. Members are the ones both sides read and write.

    [DataContract]
    public class WebBrowserDto
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// A raw native window handle. It is meaningful only while that window exists on the same
        /// desktop.
        /// </summary>
        [DataMember] public IntPtr Hwnd { get; set; }
    }

    [DataContract]
    public class WebBrowserStartParametersDto
    {
        /// <summary>
        /// The same int BrowserId member also appears on the preload and authentication parameters.
        /// </summary>
        [DataMember] public int BrowserId { get; set; }
        [DataMember] public string Url { get; set; }
        [DataMember] public string OrigUrl { get; set; }
        [DataMember] public string AppKey { get; set; }
        [DataMember] public string AppName { get; set; }
        [DataMember] public string AppInstanceId { get; set; }
        [DataMember] public string LogFolder { get; set; }
        [DataMember] public Dictionary<string, string> EnvironmentVariables { get; set; }
        /// <summary>
        /// Nullable, so a missing zoom arrives as null, which is distinct from 0.
        /// </summary>
        [DataMember] public int? ZoomScale { get; set; }
        [DataMember] public bool AnalyticInjection { get; set; }
    }

    [DataContract]
    public class WebBrowserPreloadParametersDto
    {
        [DataMember] public int BrowserId { get; set; }
        [DataMember] public string Url { get; set; }
        [DataMember] public string LogFolder { get; set; }
        [DataMember] public string AppKey { get; set; }
    }

    [DataContract]
    public class AuthenticationParametersDto
    {
        [DataMember] public int BrowserId { get; set; }
        [DataMember] public string AuthenticatedUrl { get; set; }
        [DataMember] public string StartingUrl { get; set; }
        [DataMember] public string LogFolder { get; set; }
    }

    [DataContract]
    public class AuthenticationResult
    {
        /// <summary>
        /// Deserialization bypasses this constructor, so a received result can carry a null token.
        /// </summary>
        public AuthenticationResult(string ctToken)
        {
            CtToken = ctToken;
        }

        /// <summary>
        /// The value of the session cookie read after authentication; null when there was none.
        /// </summary>
        [DataMember] public string CtToken { get; private set; }
    }

    [DataContract]
    public class WebBrowserDialogDescriptorDto
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string Caption { get; set; }
        [DataMember] public string Content { get; set; }
        [DataMember] public WebBrowserDialogButtonType Button { get; set; }
        [DataMember] public WebBrowserDialogImageType Image { get; set; }
        [DataMember] public string YesButtonText { get; set; }
        [DataMember] public string NoButtonText { get; set; }
        [DataMember] public string CancelButtonText { get; set; }
        [DataMember] public string OkButtonText { get; set; }
        [DataMember] public WebBrowserDialogResultStatus DefaultResult { get; set; }

        /// <summary>
        /// Only Id, Title, Button and Image are printed. Caption, Content and the button labels are
        /// left out of the text.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(Title)}: {Title}, {nameof(Button)}: {Button}, {nameof(Image)}: {Image}";
        }
    }

    [DataContract]
    public class WebBrowserDialogResultDto
    {
        [DataMember] public Guid Id { get; set; }
        /// <summary>
        /// Id is the only member this result shares with the dialog descriptor.
        /// </summary>
        [DataMember] public WebBrowserDialogResultStatus Status { get; set; }
    }

    [DataContract]
    public class WebBrowserWindowFlashingDescriptorDto
    {
        [DataMember] public WebBrowserWindowFlashingOptions Options { get; set; }
        [DataMember] public int Count { get; set; }
        /// <summary>
        /// Count and PeriodMs are ints with no range checks, so 0 or negative values pass through
        /// unchanged.
        /// </summary>
        [DataMember] public int PeriodMs { get; set; }
    }

    [DataContract]
    public class WebBrowserMenuItemKeyMessageDto
    {
        [DataMember] public string Key { get; set; }
        /// <summary>
        /// A menu item is named by Key within ParentKey. The create message embeds this pair as its
        /// KeyDescriptor.
        /// </summary>
        [DataMember] public string ParentKey { get; set; }
    }

    [DataContract]
    public class WebBrowserMenuItemCreateMessageDto
    {
        [DataMember] public string ItemType { get; set; }
        [DataMember] public string Title { get; set; }
        /// <summary>
        /// The icon bytes travel whole inside the message. Null means no icon was sent.
        /// </summary>
        [DataMember] public byte[] PngIconBytes { get; set; }
        [DataMember] public WebBrowserMenuItemKeyMessageDto KeyDescriptor { get; set; }
        /// <summary>
        /// An int with no uniqueness rule here, so two items may share an Order.
        /// </summary>
        [DataMember] public int Order { get; set; }
    }

    [DataContract]
    public class WebBrowserMenuCommandExecutedDto
    {
        [DataMember] public string CommandKey { get; set; }
    }

    [DataContract]
    public class WebBrowserContainerKeyDto
    {
    }

    [DataContract]
    public class WebBrowserLoadStatusChangedDto
    {
        [DataMember] public bool Successfully { get; set; }
        [DataMember] public LoadErrorType ErrorType { get; set; }
        [DataMember] public string FailedUrl { get; set; }
        [DataMember] public string OriginalErrorCodeName { get; set; }
        [DataMember] public int OriginalErrorCode { get; set; }
        [DataMember] public string ErrorDescription { get; set; }
        [DataMember] public string AppKey { get; set; }
        [DataMember] public string AppName { get; set; }
        [DataMember] public string InitialUrl { get; set; }
        [DataMember] public string BrowserType { get; set; }
        [DataMember] public string EngineVersion { get; set; }

        public override string ToString()
        {
            // A success prints only "Successfully: True". A failure adds ErrorType, FailedUrl,
            // both original error fields and ErrorDescription, while AppKey, AppName and the URLs
            // and versions after them are never printed.
            return Successfully
                ? $"{nameof(Successfully)}: {Successfully}"
                : $"{nameof(Successfully)}: {Successfully}, {nameof(ErrorType)}: {ErrorType}, {nameof(FailedUrl)}: {FailedUrl}, " +
                  $"{nameof(OriginalErrorCodeName)}: {OriginalErrorCodeName}, {nameof(OriginalErrorCode)}: {OriginalErrorCode}, " +
                  $"{nameof(ErrorDescription)}: {ErrorDescription}";
        }
    }

    [DataContract]
    public class WebBrowserRendererCrashInfoDto
    {
        [DataMember] public string Reason { get; set; }
        [DataMember] public string FailedUrl { get; set; }
        /// <summary>
        /// An int process id. It reads 0 if the sender did not fill it.
        /// </summary>
        [DataMember] public int ProcessId { get; set; }
    }

    [DataContract]
    public class WebBrowserMisEventDto
    {
        [DataMember] public string Type { get; set; }
        /// <summary>
        /// Free-form string arguments for the event Type, with no keys fixed here.
        /// </summary>
        [DataMember] public Dictionary<string, string> Args { get; set; }
    }

    [DataContract]
    public class WebBrowserUiEventDto
    {
        [DataMember] public long Timestamp { get; set; }
        [DataMember] public IntPtr Target { get; set; }
        /// <summary>
        /// Timestamp is a long, and Target is a handle like WebBrowserDto.Hwnd. WindowsMessage is
        /// an int message id.
        /// </summary>
        [DataMember] public int WindowsMessage { get; set; }
    }

    [DataContract]
    public class ConnectivityCheckResultDto
    {
        [DataMember] public bool Succeeded { get; set; }
        [DataMember] public string Message { get; set; }
    }

    [DataContract]
    public class DownloadInfoDto
    {
        [DataMember] public string SuggestedFileName { get; set; }
        [DataMember] public string DownloadUri { get; set; }
        /// <summary>
        /// A non-nullable long, so an unknown size cannot be written as null here and a missing
        /// member reads as 0.
        /// </summary>
        [DataMember] public long TotalBytes { get; set; }
    }

    /// <summary>
    /// Value is 0 and Icon is 1 by declaration order, but the serializer sends the member names.
    /// </summary>
    public enum BadgeType
    {
        Value,
        Icon
    }

    [DataContract]
    public class BrowserBadgeDto
    {
        /// <summary>
        /// Value and Icon are both always present. Nothing in this type ties either one to Type.
        /// </summary>
        [DataMember] public BadgeType Type { get; set; }
        [DataMember] public string Tooltip { get; set; }
        [DataMember] public int Value { get; set; }
        [DataMember] public BadgeIcons Icon { get; set; }
    }

    [DataContract]
    public class OpenPopupRequestDto
    {
        /// <summary>
        /// All seven values are positional. The two ints, parent and popup browser ids, can be
        /// swapped without a compile error.
        /// </summary>
        public OpenPopupRequestDto(string url, string defaultTitle, int popupBrowserId, IntPtr popupHwnd,
            int parentBrowserId, bool maximized, byte[] icon)
        {
            Url = url;
            DefaultTitle = defaultTitle;
            PopupBrowserId = popupBrowserId;
            PopupHwnd = popupHwnd;
            ParentBrowserId = parentBrowserId;
            Maximized = maximized;
            Icon = icon;
        }

        [DataMember] public string Url { get; private set; }
        [DataMember] public string DefaultTitle { get; private set; }
        [DataMember] public int PopupBrowserId { get; private set; }
        [DataMember] public IntPtr PopupHwnd { get; private set; }
        [DataMember] public int ParentBrowserId { get; private set; }
        [DataMember] public bool Maximized { get; private set; }
        /// <summary>
        /// The icon bytes are stored by reference as given and are not copied.
        /// </summary>
        [DataMember] public byte[] Icon { get; private set; }
    }

    [DataContract]
    public class WebAppDetailsForPopupDto
    {
        /// <summary>
        /// Width comes before Height. Both are ints, so swapping them compiles silently.
        /// </summary>
        public WebAppDetailsForPopupDto(string appKey, string locationAddress, string appName, int width, int height,
            bool maximized, byte[] webAppImageData)
        {
            AppKey = appKey;
            LocationAddress = locationAddress;
            AppName = appName;
            Width = width;
            Height = height;
            Maximized = maximized;
            WebAppImageData = webAppImageData;
        }

        [DataMember] public string AppKey { get; private set; }
        [DataMember] public string LocationAddress { get; private set; }
        [DataMember] public string AppName { get; private set; }
        [DataMember] public int Width { get; private set; }
        [DataMember] public int Height { get; private set; }
        [DataMember] public bool Maximized { get; private set; }
        [DataMember] public byte[] WebAppImageData { get; private set; }
    }

    [DataContract]
    public class LaunchDetailsDto
    {
        /// <summary>
        /// Seven string parameters in a row. Any misordered argument compiles and ends up in the
        /// wrong member.
        /// </summary>
        public LaunchDetailsDto(string referrer, string referrerAppKey, string backwardCompatibleReferrerAppKey,
            string appKey, string appName, string appInstanceId, string locationName)
        {
            Referrer = referrer;
            ReferrerAppKey = referrerAppKey;
            BackwardCompatibleReferrerAppKey = backwardCompatibleReferrerAppKey;
            AppKey = appKey;
            AppName = appName;
            AppInstanceId = appInstanceId;
            LocationName = locationName;
        }

        [DataMember] public string Referrer { get; private set; }
        [DataMember] public string ReferrerAppKey { get; private set; }
        [DataMember] public string BackwardCompatibleReferrerAppKey { get; private set; }
        [DataMember] public string AppKey { get; private set; }
        [DataMember] public string AppName { get; private set; }
        [DataMember] public string AppInstanceId { get; private set; }
        [DataMember] public string LocationName { get; private set; }
    }

    /// <summary>
    /// Get, Add and Remove travel by name. AppTagsOperation pairs one of them with a single tag
    /// string.
    /// </summary>
    public enum AppTagsOperationType
    {
        Get,
        Add,
        Remove
    }

    [DataContract]
    public class AppTagsOperation
    {
        public AppTagsOperation(AppTagsOperationType operationType, string tag)
        {
            OperationType = operationType;
            Tag = tag;
        }

        [DataMember] public AppTagsOperationType OperationType { get; private set; }
        [DataMember] public string Tag { get; private set; }
    }

    [DataContract]
    public class AppTags
    {
        public AppTags(string[] tags)
        {
            Tags = tags;
        }

        /// <summary>
        /// An expression-bodied property, so each read builds a new instance with a zero-length
        /// array, never null.
        /// </summary>
        public static AppTags Empty => new AppTags(new string[0]);

        [DataMember] public string[] Tags { get; private set; }
    }

    [DataContract]
    public class PreferencesOperation
    {
        /// <summary>
        /// Both Key and Value are plain strings and are not checked here, whatever the operation
        /// type.
        /// </summary>
        public PreferencesOperation(PreferencesOperationType operationType, string key, string value)
        {
            OperationType = operationType;
            Key = key;
            Value = value;
        }

        [DataMember] public PreferencesOperationType OperationType { get; private set; }
        [DataMember] public string Key { get; private set; }
        [DataMember] public string Value { get; private set; }
    }

    [DataContract]
    public class Preferences
    {
        public Preferences(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The whole preference payload is one string.
        /// </summary>
        [DataMember] public string Value { get; private set; }
    }

    [DataContract]
    public class PreferenceUpdateDto
    {
        [DataMember] public string Key { get; set; }
        /// <summary>
        /// Unlike Preferences, this has public setters and carries a Key with its Data.
        /// </summary>
        [DataMember] public string Data { get; set; }
    }

    [DataContract]
    public class GetLayoutResponse
    {
        /// <summary>
        /// One shared instance with Success false and Layout null. Received responses are new
        /// objects, so test Success rather than comparing references with Failed.
        /// </summary>
        public static readonly GetLayoutResponse Failed = new GetLayoutResponse(false, null);

        /// <summary>
        /// Private, so in code a response comes only from Failed or CreateSuccess.
        /// </summary>
        private GetLayoutResponse(bool success, string layout)
        {
            Success = success;
            Layout = layout;
        }

        public static GetLayoutResponse CreateSuccess(string layout)
        {
            // The layout is not checked, so a success can still carry a null layout.
            return new GetLayoutResponse(true, layout);
        }

        [DataMember] public bool Success { get; private set; }
        [DataMember] public string Layout { get; private set; }
    }

    [DataContract]
    public class WebBrowserSynapseSettingsDto
    {
        [DataMember] public bool Enable { get; set; }
        [DataMember] public bool EnableEventSource { get; set; }
        /// <summary>
        /// ActionTimeoutMs is an int that defaults to 0 when not sent.
        /// </summary>
        [DataMember] public int ActionTimeoutMs { get; set; }
        [DataMember] public string Endpoint { get; set; }
        [DataMember] public string MetadataDirectory { get; set; }
    }

    [DataContract]
    public class WebBrowserInteropSettingsDto
    {
        [DataMember] public bool IsInteropEnabled { get; set; }
        /// <summary>
        /// An int port that reads 0 if the sender left it out.
        /// </summary>
        [DataMember] public int WebSocketServerPort { get; set; }
    }

    [DataContract]
    public class WebBrowserProxySettingsDto
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Domain { get; set; }
        /// <summary>
        /// Sent as the string it was given. Nothing here decrypts it.
        /// </summary>
        [DataMember] public string EncryptedPassword { get; set; }
    }

    [DataContract]
    public class RamWatchingSettingsDto
    {
        [DataMember] public bool Enabled { get; set; }
        /// <summary>
        /// The serializer carries TimeSpan values as durations, so all three periods keep their
        /// full precision.
        /// </summary>
        [DataMember] public TimeSpan LaunchGatheringPeriod { get; set; }
        [DataMember] public TimeSpan LaunchReportTimeout { get; set; }
        [DataMember] public TimeSpan RegularGatheringPeriod { get; set; }
        [DataMember] public int Accuracy { get; set; }
    }

    [DataContract]
    public class WebBrowserHostSettingsDto
    {
        /// <summary>
        /// Nested contracts are separate members. Any of them left unset arrives as null, not as an
        /// empty settings object.
        /// </summary>
        [DataMember] public WebBrowserSynapseSettingsDto SynapseSettings { get; set; }
        [DataMember] public WebBrowserInteropSettingsDto InteropSettings { get; set; }
        /// <summary>
        /// The property has the same name as its type, which C# allows. That name is also the
        /// element name on the wire.
        /// </summary>
        [DataMember] public RamWatchingSettingsDto RamWatchingSettingsDto { get; set; }
        [DataMember] public string CacheDirectory { get; set; }
        [DataMember] public WebBrowserProxyType ProxyType { get; set; }
        [DataMember] public WebBrowserProxySettingsDto ProxySettings { get; set; }
        [DataMember] public bool DisableIWA { get; set; }
        [DataMember] public int AutomationPort { get; set; }
        /// <summary>
        /// A string array. It arrives as null when not sent, not as an empty array.
        /// </summary>
        [DataMember] public string[] LocationAddresses { get; set; }
        [DataMember] public bool ChangeProcessPriorityOnPopupOpening { get; set; }
        [DataMember] public string UserDataPath { get; set; }
        [DataMember] public bool DisableSpellCheck { get; set; }
        [DataMember] public string WebAnalyticTrackerSource { get; set; }
        [DataMember] public bool JsApiAnalyticsEnabled { get; set; }
        [DataMember] public bool DisableEcoMode { get; set; }
        [DataMember] public bool IsCidpAvailable { get; set; }
        [DataMember] public bool IsWebSsoAvailable { get; set; }
    }
}
