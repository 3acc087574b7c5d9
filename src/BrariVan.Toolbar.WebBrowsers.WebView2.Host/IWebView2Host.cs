/*
 * Contract for a disposable host around a WPF WebView2 control and its window handle, both also
 * settable as properties. It is initialized with host settings, sets and reads cookies by Cookie
 * or by URL, navigates, takes preference updates and shuts down.
 */
using System;
using System.Net;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.Common;
using Microsoft.Web.WebView2.Wpf;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal interface IWebView2Host : IDisposable
    {
        void Initialize(WebBrowserHostSettings settings, Microsoft.Web.WebView2.Wpf.WebView2 iWebView2, IntPtr hWnd);
        void SetCookie(Cookie cookie);
        void SetCookie(string url, string value);
        string GetCookies(string url);
        IntPtr Navigate(string url);
        string GetSessionCookie(string url);
        void NotifyPreferenceUpdated(PreferenceUpdateDto update);
        void Shutdown();
        IntPtr HWND { get; set; }
        Microsoft.Web.WebView2.Wpf.WebView2 WebView2 { get; set; }
    }
}
