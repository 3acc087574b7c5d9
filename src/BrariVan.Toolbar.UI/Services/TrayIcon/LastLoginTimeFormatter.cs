using System;
using System.Globalization;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

/// <summary>
/// Writes the last login time for the tray toasts: the user's local time, in the current culture's
/// short date and time.
/// </summary>
internal static class LastLoginTimeFormatter
{
    public static string FormatDateTime(DateTimeOffset lastLoginTimeUtc)
    {
        return lastLoginTimeUtc.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
    }
}
