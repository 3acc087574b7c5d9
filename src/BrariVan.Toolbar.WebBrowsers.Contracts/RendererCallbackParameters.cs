/*
 * Enumerations shared by the browser contracts for dialog results, buttons and icons, window
 * flashing, load errors, preference operations, window actions and proxy modes.
 */
using System;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.WebBrowsers.Contracts.Analytic;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	public enum WebBrowserDialogResultStatus
	{
		None = 0,
		Ok = 1,
		Cancel = 2,
		Yes = 6,
		No = 7
	}

	public enum WebBrowserDialogButtonType
	{
		Ok = 0,
		OkCancel = 1,
		YesNo = 3,
		YesNoCancel = 4
	}

	public enum WebBrowserDialogImageType
	{
        None = 0x0,
        Error = 0x10,
        Question = 0x20,
        Warning = 0x30,
        Information = 0x40
    }

	/// <summary>
	/// Flags combine: CaptionAndTray is Caption | Tray (0x1 | 0x2 = 0x3), and
	/// UntilCounterOrForeground is 0x4 | 0x8 = 0xc. Stop has no bits, so HasFlag(Stop) is true for
	/// every value.
	/// </summary>
	[Flags]
	public enum WebBrowserWindowFlashingOptions
	{
        Stop = 0,
        Caption = 0x1,
        Tray = 0x2,
        CaptionAndTray = 0x3,
        UntilCounter = 0x4,
        UntilForeground = 0x8,
        UntilCounterOrForeground = 0xc
    }

	/// <summary>
	/// Values are implicit, 0 to 9 in declaration order, so inserting a member shifts every value
	/// after it, while appending keeps existing values.
	/// </summary>
	public enum LoadErrorType
	{
        SystemRelated,
        ConnectionRelated,
        Certificate,
        HTTP,
        Cache,
        Unexpected,
        FTP,
        CertificateManager,
        DnsResolution,
        Renderer
    }

	public enum PreferencesOperationType
	{
		Get,
		Set,
        OnPreferenceChanged
	}

	public enum WebBrowserWindowAction
	{
		Activate,
		ActivateContainer,
		ShowInactive,
		Minimize,
		Maximize,
		CloseApp,
	}

	public enum WebBrowserProxyType
	{
		System,
		None,
		Manual
	}
}
