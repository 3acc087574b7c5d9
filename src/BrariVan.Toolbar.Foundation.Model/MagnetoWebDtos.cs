/*
 * Data contracts for browser apps passed to the Magneto Web host, plus the window state it sends
 * back. The descriptor types set everything in their constructors and keep private setters. The
 * setters let DataContractSerializer fill them on deserialization, since that serializer does not
 * call constructors. BrowserWindowStateDto is a plain mutable bag whose nullable members may each
 * be left unset.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// A launched browser app as the Magneto Web host receives it: the app, its browser and the
    /// user's login.
    /// </summary>
    [DataContract]
    public sealed class BrowserAppDescriptorDto
    {
        /// <summary>
        /// Ties one app instance, by id and app key, to its browser window and the user's login
        /// details.
        /// </summary>
        public BrowserAppDescriptorDto(int browserAppId, string appKey, BrowserDescriptorDto browser, BrowserUserLoginInfoDto userLoginInfo)
        {
            BrowserAppId = browserAppId;
            AppKey = appKey;
            Browser = browser;
            UserLoginInfo = userLoginInfo;
        }

        [DataMember] public int BrowserAppId { get; private set; }
        [DataMember] public string AppKey { get; private set; }
        [DataMember] public BrowserDescriptorDto Browser { get; private set; }
        [DataMember] public BrowserUserLoginInfoDto UserLoginInfo { get; private set; }
    }

    /// <summary>
    /// The browser window of a launched app and how the host shows it.
    /// </summary>
    [DataContract]
    public sealed class BrowserDescriptorDto
    {
        /// <summary>
        /// Width and height are only the starting size, and isInitiallyMaximized says whether the
        /// window opens maximized.
        /// </summary>
        public BrowserDescriptorDto(string browserHostAddress, int? browserId, IntPtr browserHwnd, string title,
            int initialWidth, int initialHeight, bool isResizable, bool isInitiallyMaximized, byte[] icon,
            bool isMainWindow, bool isPopup, bool isBeforeUnloadPermitted, bool isOnMicrosoftEdgeBrowserEngine)
        {
            BrowserHostAddress = browserHostAddress;
            BrowserId = browserId;
            BrowserHwnd = browserHwnd;
            Title = title;
            InitialWidth = initialWidth;
            InitialHeight = initialHeight;
            IsResizable = isResizable;
            IsInitiallyMaximized = isInitiallyMaximized;
            Icon = icon;
            IsMainWindow = isMainWindow;
            IsPopup = isPopup;
            IsBeforeUnloadPermitted = isBeforeUnloadPermitted;
            IsOnMicrosoftEdgeBrowserEngine = isOnMicrosoftEdgeBrowserEngine;
        }

        [DataMember] public string BrowserHostAddress { get; private set; }
        [DataMember] public int? BrowserId { get; private set; }
        /// <summary>
        /// A native window handle, carried as a number; it only identifies a window within the
        /// running desktop session.
        /// </summary>
        [DataMember] public IntPtr BrowserHwnd { get; private set; }
        [DataMember] public string Title { get; private set; }
        [DataMember] public int InitialWidth { get; private set; }
        [DataMember] public int InitialHeight { get; private set; }
        [DataMember] public bool IsResizable { get; private set; }
        [DataMember] public bool IsInitiallyMaximized { get; private set; }
        /// <summary>
        /// Raw icon bytes, passed through without interpretation.
        /// </summary>
        [DataMember] public byte[] Icon { get; private set; }
        [DataMember] public bool IsMainWindow { get; private set; }
        [DataMember] public bool IsPopup { get; private set; }
        [DataMember] public bool IsBeforeUnloadPermitted { get; private set; }
        [DataMember] public bool IsOnMicrosoftEdgeBrowserEngine { get; private set; }
    }

    /// <summary>
    /// The user's login name and, when known, the time of the last login.
    /// </summary>
    [DataContract]
    public sealed class BrowserUserLoginInfoDto
    {
        public BrowserUserLoginInfoDto(string userLogin, DateTimeOffset? lastLoginTime)
        {
            UserLogin = userLogin;
            LastLoginTime = lastLoginTime;
        }

        [DataMember] public string UserLogin { get; private set; }
        /// <summary>
        /// Null when no login time was given.
        /// </summary>
        [DataMember] public DateTimeOffset? LastLoginTime { get; private set; }
    }

    /// <summary>
    /// A browser window's state that the host asks the toolbar to keep as the app's default.
    /// </summary>
    [DataContract]
    public sealed class BrowserWindowStateDto
    {
        /// <summary>
        /// Null means the host did not send that part of the state.
        /// </summary>
        [DataMember] public int? Width { get; set; }
        [DataMember] public int? Height { get; set; }
        [DataMember] public bool? IsMaximized { get; set; }
        [DataMember] public string SerializedInnerLayout { get; set; }

        public override string ToString()
        {
            // Prints only the length of the layout, not its content. Width 800, Height 600 and
            // nulls elsewhere print as "Width: 800, Height: 600, IsMaximized: ,
            // SerializedInnerLayout: size=".
            return $"{nameof(Width)}: {Width}, {nameof(Height)}: {Height}, {nameof(IsMaximized)}: {IsMaximized}, {nameof(SerializedInnerLayout)}: size={SerializedInnerLayout?.Length}";
        }
    }
}
